/*
 * Keeps one process-wide manager for the GUI. The version comes from the selected or first stored
 * device settings, or from a default APSUISettings when the list is empty. A cached manager whose
 * version already matches is returned as is, without reassigning settings or raising events.
 */
using System;
using APSCommon.General;

namespace APS_UI
{
    static class ApsManagerFactory
    {
        private static IApsManager _currentApsManager = null;

        public static IApsManager GetDefaultApsManager(GuiEventManager eventManager)
        {
            APSUISettings settings = APSSettingsList.Me.Count > 0 ? APSSettingsList.Me.GetSelectedOrFirstDevice() : null;
            APSVersion apsversion = settings == null ? new APSUISettings().ApsVersion : settings.ApsVersion;
            return SetApsDriverType(apsversion,eventManager);
        }

        public static IApsManager SetApsDriverType(APSVersion apsVersion, GuiEventManager eventManager)
        {
            if (_currentApsManager != null && _currentApsManager.Version == apsVersion)
                return _currentApsManager;
            switch (apsVersion)
            {
                // APS3 is the only version that builds a manager here.
                case APSVersion.APS3:
                    _currentApsManager = new Aps3Manager(eventManager);
                    break;
                default:
                    break;
            }
            if (_currentApsManager == null)
                return null;

            // The selected device's settings are used only if their version matches. Otherwise the
            // first stored settings of that version, or the manager's defaults, are assigned
            // before subscribers are told of the change.
            APSUISettings settings = APSSettingsList.Me.GetSelectedOrFirstDevice();
            if(settings == null || settings.ApsVersion != apsVersion)
            {
                settings = APSSettingsList.Me.FindApsSettings(apsVersion) ?? _currentApsManager.CreateDefaultApsUISettings();
            }
            _currentApsManager.Settings = settings;
            if(eventManager!=null)
                eventManager.OnApsManagerChanges(_currentApsManager);
            return _currentApsManager;
        }
    }
}
