using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using PowerDataStructure;

namespace APSCommon.General
{
    /// <summary>
    /// One board's configuration as the UI keeps it.
    /// </summary>
    public class APSUISettings
    {
        private const string NAME_SEPARATOR = " - ";
        private string _deviceFullName;

        public APSUISettings()
            : this(APSVersion.APS3)
        {
        }

        public APSUISettings(APSVersion apsVersion)
        {
            ApsVersion = apsVersion;
            DeviceID = string.Empty;
            PlatformType = PlatformType.Desktop;
            ShortPowerHoldTime = 500;
            ShortResetHoldTime = 500;
            ClearCmosDelayAfterFirstG3 = 10000;
            ClearCmosDelayAfterSecondG3 = 10000;
            RelaysEx = new List<RelayEx>();
        }

        public APSVersion ApsVersion { get; set; }

        /// <summary>
        /// The board's id; empty for the first board the service lists.
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// "id" or "id - name", as the service lists it; setting it also sets DeviceID.
        /// </summary>
        public string DeviceFullName
        {
            get { return string.IsNullOrEmpty(_deviceFullName) ? DeviceID : _deviceFullName; }
            set
            {
                _deviceFullName = value;
                int separator = (value ?? string.Empty).IndexOf(NAME_SEPARATOR, StringComparison.Ordinal);
                DeviceID = separator >= 0 ? value.Substring(0, separator) : (value ?? string.Empty);
            }
        }

        public bool SelectedAPS { get; set; }
        public PlatformType PlatformType { get; set; }
        public int ShortPowerHoldTime { get; set; }
        public int ShortResetHoldTime { get; set; }
        public int ClearCmosDelayAfterFirstG3 { get; set; }
        public int ClearCmosDelayAfterSecondG3 { get; set; }
        public List<RelayEx> RelaysEx { get; set; }

        /// <summary>
        /// Describes the sequence that the driver's ClearCmos runs with these settings.
        /// </summary>
        public string GetClearCmosMessage()
        {
            return "1. Disconnect all power sources (G3) and wait " + ClearCmosDelayAfterFirstG3 + " ms." + Environment.NewLine +
                   "2. Connect the clear CMOS jumper for 8000 ms, then release it." + Environment.NewLine +
                   "3. Stay in G3 and wait " + ClearCmosDelayAfterSecondG3 + " ms." + Environment.NewLine +
                   "4. Connect AC power and wait 2000 ms.";
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine("Device ID: " + DeviceID);
            result.AppendLine("Selected: " + SelectedAPS);
            result.AppendLine("Platform type: " + PlatformType);
            result.AppendLine("Power button hold time (ms): " + ShortPowerHoldTime);
            result.AppendLine("Reset button hold time (ms): " + ShortResetHoldTime);
            result.AppendLine("Clear CMOS delay after first G3 (ms): " + ClearCmosDelayAfterFirstG3);
            result.AppendLine("Clear CMOS delay after second G3 (ms): " + ClearCmosDelayAfterSecondG3);
            foreach (var relay in RelaysEx)
            {
                result.AppendLine("Relay " + (APSConnector.EXT1 + relay.Index) + " name: " + relay.CustomName);
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// A custom name for the external switch Index (0 is EXT1).
    /// </summary>
    public class RelayEx
    {
        public RelayEx()
        {
        }

        public RelayEx(int index, string customName)
        {
            Index = index;
            CustomName = customName;
        }

        public int Index { get; set; }
        public string CustomName { get; set; }
    }

    /// <summary>
    /// The settings of every board the UI has used, kept in the file that the appSettings key
    /// "ApsSettingsFile" names (environment variables expanded), so the selected board lasts across runs.
    /// </summary>
    public class APSSettingsList : List<APSUISettings>
    {
        private static APSSettingsList _me;

        public static APSSettingsList Me
        {
            get { return _me ?? (_me = Load()); }
        }

        public static string FilePath
        {
            get
            {
                var path = ConfigurationManager.AppSettings["ApsSettingsFile"];
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "APS", "APSSettings.xml")
                    : Environment.ExpandEnvironmentVariables(path);
            }
        }

        private static APSSettingsList Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new APSSettingsList();
            }
            using (var file = File.OpenRead(path))
            {
                return (APSSettingsList)new XmlSerializer(typeof(APSSettingsList)).Deserialize(file);
            }
        }

        public APSUISettings GetSelectedOrFirstDevice()
        {
            return this.FirstOrDefault(s => s.SelectedAPS) ?? this.FirstOrDefault();
        }

        public APSUISettings FindApsSettings(APSVersion apsVersion)
        {
            return this.FirstOrDefault(s => s.ApsVersion == apsVersion);
        }

        /// <summary>
        /// The stored settings of the same version and board, if any.
        /// </summary>
        public APSUISettings FindApsSettings(APSUISettings settings)
        {
            return this.FirstOrDefault(s => s.ApsVersion == settings.ApsVersion &&
                                            string.Equals(s.DeviceID, settings.DeviceID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the settings unless stored already, leaves them the only selected ones when selected,
        /// and saves the list.
        /// </summary>
        public void AddSettingsIfNotExists(APSUISettings settings)
        {
            if (!Contains(settings))
            {
                Add(settings);
            }
            if (settings.SelectedAPS)
            {
                ForEach(s => s.SelectedAPS = s == settings);
            }
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var file = File.Create(path))
            {
                new XmlSerializer(typeof(APSSettingsList)).Serialize(file, this);
            }
        }
    }
}
