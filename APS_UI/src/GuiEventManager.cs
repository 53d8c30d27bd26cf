/*
 * Relays manager and device notifications to GUI subscribers through four events; each On method
 * raises its event only when something is subscribed.
 */
using APSCommon.Drivers;

namespace APS_UI
{
    class GuiEventManager
    {

        public event SettingChangedEventHandler SettingChangedEvent;
        public event SettingChangedEventHandler InfrequentSettingsChangedEvent;
        public event PowerStateChangedEventHandler PowerStateChangedEvent;
        public event ApsManagerChangedEventHandler ApsManagerChangedEvent;


        public void OnPowerStateChanges(PowerDataStructure.SystemState systemState)
        {
            if (PowerStateChangedEvent != null)
                PowerStateChangedEvent(systemState);
        }

        public void OnFrequentChanges(bool isConnected)
        {
            if (SettingChangedEvent != null)
                SettingChangedEvent(isConnected);
        }

        public void OnInfrequentChanges(bool isConnected)
        {
            if (InfrequentSettingsChangedEvent != null)
                InfrequentSettingsChangedEvent(isConnected);
            // Infrequent changes also raise the frequent event afterwards, so SettingChangedEvent
            // subscribers see both kinds and infrequent subscribers are told first.
            OnFrequentChanges(isConnected);
        }

        /// <summary>
        /// Raised by ApsManagerFactory after it assigns a new manager and its settings.
        /// </summary>
        public void OnApsManagerChanges(IApsManager newManager)
        {
            if (ApsManagerChangedEvent != null)
                ApsManagerChangedEvent(newManager);
        }
    }
}
