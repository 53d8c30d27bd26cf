using System.Windows;

namespace APS_UI.CLI
{
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class RelayOut : global::System.Configuration.ApplicationSettingsBase
    {

        private static RelayOut defaultInstance = ((RelayOut)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new RelayOut())));

        public static RelayOut Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
