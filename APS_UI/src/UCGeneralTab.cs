/*
 * Drives a tab of power operations, power source buttons, a grid of extension buttons and a USB
 * switch, all backed by the IApsManager in _apsManager. The constructor builds the designer layout
 * and the extension grid, then subscribes to GuiEventManager events that push connection, setting,
 * power state and manager changes into the controls. Update methods that touch controls check
 * InvokeRequired and re-post themselves with BeginInvoke, so events raised on any thread end up on
 * the UI thread. Clicks call the manager directly or, for power, reset, unconditional power down
 * and Clear CMOS, run it inside a modal ProgressWindow and report any caught exception.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AMT_SW_GUI;
using APSCommon.General;
using log4net;
using PowerDataStructure;

namespace APS_UI
{
    internal partial class UCGeneralTab : UserControl
    {
        //Delegates
        #region UserControl Delegates
        private delegate void ProgressDelegate(BackgroundWorker worker, DoWorkEventArgs e, object[] obj);

        #endregion
        #region Private members

        /// <summary>
        /// Size of _extList and the bound of every loop over it, so indices 0 to 18 are valid. With
        /// tblExt's 4 rows this fills 19 of the 20 grid cells; column 4, row 3 stays empty.
        /// </summary>
        private const int MAX_EXTENSIONS = 19;

        private readonly ILog _logger = LogManager.GetLogger(typeof(UCGeneralTab));
        private IApsManager _apsManager;

        /// <summary>
        /// Starts with 19 null slots; CreateExBtnsUCs fills every slot, which
        /// DisplayRelevantExternals relies on when it touches each entry without a null check.
        /// </summary>
        private UCExternalButton[] _extList = new UCExternalButton[MAX_EXTENSIONS];

        #endregion

        /// <summary>
        /// _apsManager must be set before CreateExBtnsUCs, which reads its Settings, and the
        /// designer controls must exist before tblExt is filled. The events are subscribed last, so
        /// no handler runs before the controls and the grid are in place.
        /// </summary>
        internal UCGeneralTab(IApsManager apsManager, GuiEventManager guiEventManager)
        {
            _apsManager = apsManager;
            InitializeComponent();
            
            CreateExBtnsUCs();
            guiEventManager.PowerStateChangedEvent += UpdatePowerButton;
            guiEventManager.SettingChangedEvent += DisplayRelevantControls;
            guiEventManager.InfrequentSettingsChangedEvent += DisplayInfrequentSettingsChanges;
            guiEventManager.ApsManagerChangedEvent += ApsManagerChangeEventHandler;
        }

        private void ApsManagerChangeEventHandler(IApsManager newManager)
        {
            // Event handlers and button clicks read _apsManager when they run, so they use the new
            // manager from the next call on; the extension buttons keep theirs, so they are rebuilt.
            _apsManager = newManager;
            UpdateExBtnsUCs();
        }

        /// <summary>
        /// Runs on the infrequent settings event: the extension grid is rebuilt from the current
        /// RelaysEx, then the USB switch is read back from the device or disabled.
        /// </summary>
        private void DisplayInfrequentSettingsChanges(bool isConnected)
        {
            UpdateExBtnsUCs();
            UpdateActiveUsbSwitchOut(isConnected);
        }

        /// <summary>
        /// The last line of the prompt comes from the settings, so it reflects the current
        /// manager's Clear CMOS sequence each time the dialog is shown.
        /// </summary>
        private string GetClearComsWarningMessage()
        {
            return @"Would you like to perform Clear CMOS?" + Environment.NewLine +
                                  "Clear CMOS sequence will perform the following:" + Environment.NewLine +
                                  _apsManager.Settings.GetClearCmosMessage();
        }

        #region UCs building methods

        /// <summary>
        /// Called from ApsManagerChangeEventHandler and DisplayInfrequentSettingsChanges, whose
        /// events may come from another thread; disposing and creating controls has to happen on
        /// the thread that owns tblExt.
        /// </summary>
        private void UpdateExBtnsUCs()
        {
            //To add a condition on invoke and runing on UI thread
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => { UpdateExBtnsUCs(); }));
                return;
            }

            // The old buttons must leave the table before the rebuild, or the new set would be
            // added next to them, and are disposed. After the rebuild all buttons are disabled
            // until the next DisplayRelevantExternals.
            foreach (var extButton in _extList.Where(b => b != null))
                extButton.Dispose();
            tblExt.Controls.Clear();
            _extList = new UCExternalButton[MAX_EXTENSIONS];
            CreateExBtnsUCs();
        }
     
        private void CreateExBtnsUCs()
        {
            // ToArray takes a copy of the relay list before the loop, so the loop works on the set
            // as it was at this moment.
            var relaysEx = _apsManager.Settings.RelaysEx.ToArray();
            foreach (var relay in relaysEx)
            {
                // The relay's own Index chooses the slot, not its position in the list; if two
                // relays share an Index, the later one overwrites the slot.
                var idx = relay.Index;

                //check to no listed enabled connectors we do not choose out of range connectors.
                if (idx >= _extList.Length)
                {
                    continue;
                }

                // Each button keeps the manager it was built with. After an
                // ApsManagerChangedEvent, the rebuild through UpdateExBtnsUCs hands it the new
                // one.
                _extList[idx] = new UCExternalButton(_apsManager, idx, relay.CustomName,
                    SetExtensionLabelUpdateCallback(idx));
            }

            for (int i = 0; i < _extList.Length; i++)
            {
                // Slots with no configured relay still get a button with an empty name, so the
                // grid always holds 19 buttons and later loops never meet a null.
                if (_extList[i] == null)
                    _extList[i] = new UCExternalButton(_apsManager, i, string.Empty,
                        SetExtensionLabelUpdateCallback(i));

                _extList[i].Enabled = false;
                // The buttons fill the grid's 4 rows column by column: i=0 goes to column 0, row 0;
                // i=3 to column 0, row 3; i=4 to column 1, row 0. Nineteen buttons need the 5
                // columns tblExt has.
                tblExt.Controls.Add(_extList[i], i / tblExt.RowCount, i % tblExt.RowCount);
            }
        }

        private Action<bool, bool> SetExtensionLabelUpdateCallback(int index)
        {
            return null;
        }
        #endregion
        
        #region General Update methods

        /// <summary>
        /// Raised on the setting changed event. When disconnected, currentRalaysBytes stays 0 and
        /// no manager call is made; DisplayRelevantExternals then only disables the buttons and
        /// ignores the value. Any exception is logged rather than shown, leaving the controls as
        /// they were.
        /// </summary>
        private void DisplayRelevantControls(bool isConnected)
        {
            uint currentRalaysBytes = 0;
            try
            {
                if (isConnected)
                {
                    // The relay bytes are read once and shared by the power source decoding and
                    // every extension button's state, so all of them reflect the same snapshot.
                    currentRalaysBytes = _apsManager.GetApsRelaysBytes();
                    var platformSignals = _apsManager.GetPlatformSignals();
                    //Update power source
                    SetActualPowerSource(currentRalaysBytes);
                    //Update power button
                    UpdatePowerButton(_apsManager.GetState<SystemState>(platformSignals));
                }

                
                UpdatePowerButtonsEnablement(isConnected);
                DisplayRelevantExternals(isConnected, currentRalaysBytes);

                // Power source control
                DisplayRelevantPowerSources();
            }
            catch (Exception ex)
            {
                _logger.Error("Error displaying relevant controls", ex);
            }
        }

        /// <summary>
        /// Disconnecting greys out both the power operation and power source groups together; the
        /// USB switch and extension grid are handled by their own methods.
        /// </summary>
        private void UpdatePowerButtonsEnablement(bool isConnected)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => { UpdatePowerButtonsEnablement(isConnected);}));
                return;
            }

            grpPowerOperations.Enabled = isConnected;
            grpPowerSource.Enabled = isConnected;
        }

    
        private void DisplayRelevantPowerSources()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(DisplayRelevantPowerSources));
                return;
            }

            // Only runs on the UI thread; ApplyBatterySettings has no invoke check of its own and
            // relies on this caller.
            ApplyBatterySettings(_apsManager.IsPlatformWithBattary);
        }

        private void SetActualPowerSource(uint currentRalaysBytes)
        {
            try
            {
                // If decoding the bytes throws, the catch shows Unknown, which matches none of the
                // four buttons and leaves all of them unchecked.
                var powerSource = _apsManager.GetPowerSource(currentRalaysBytes);
                SetActualPowerSource(powerSource);
            }
            catch (Exception ex)
            {
                _logger.Warn("Failed to set power source " + ex.Message, ex);
                SetActualPowerSource(PowerSource.Unknown);
            }
        }

        /// <summary>
        /// Set actual power source radio button
        /// </summary>
        /// <param name="powerSource">actual power source</param>
        private void SetActualPowerSource(PowerSource powerSource)
        {
            // Also called from ClearCmos on the progress worker thread; the check moves that call
            // onto the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => { SetActualPowerSource(powerSource); }));
                return;
            }

            try
            {
                // Without a battery the two battery modes are shown as their plain form:
                // AcOrBattery becomes Ac and DcOrBattery becomes G3. For example, DcOrBattery on a
                // platform without battery leaves btnDC unchecked and checks btnG3.
                if (powerSource == PowerSource.AcOrBattery) powerSource = _apsManager.IsPlatformWithBattary ? PowerSource.AcOrBattery : PowerSource.Ac;
             
                if (powerSource == PowerSource.DcOrBattery) powerSource = _apsManager.IsPlatformWithBattary ? PowerSource.DcOrBattery : PowerSource.G3;

                // Exactly one button is checked for a known source; setting all four each time
                // clears whichever was checked before.
                btnAC.Checked = powerSource == PowerSource.Ac;
                btnACDC.Checked = powerSource == PowerSource.AcOrBattery;
                btnDC.Checked = powerSource == PowerSource.DcOrBattery;
                btnG3.Checked = powerSource == PowerSource.G3;
            }
            catch (Exception ex)
            {
                _logger.Error("Error Setting actual power source" + ex.Message, ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }
        }


        private void DisplayRelevantExternals(bool isConnected, uint currentRalaysBytes)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => { DisplayRelevantExternals(isConnected, currentRalaysBytes); }));
                return;
            }

            // Disconnected: every button is disabled, including ones whose connector is enabled.
            if (!isConnected)
            {
                for (int i = 0; i < MAX_EXTENSIONS; i++)
                    _extList[i].Enabled = false;

                return;
            }

            for (int i = 0; i < MAX_EXTENSIONS; i++)
            {
                // Relies on the connector values following EXT1 in order: i = 2 checks EXT1 + 2,
                // which matches the button in slot 2.
                if (_apsManager.IsConnectorEnabled(APSConnector.EXT1 + i))
                {
                    _extList[i].Enabled = true;
                    // The button decodes its own state from the shared relay bytes before it
                    // redraws.
                    _extList[i].CurrentState = _extList[i].GetCurrentState(currentRalaysBytes);
                    _extList[i].UpdateButtonState();
                }
                else
                {
                    _extList[i].Enabled = false;
                }
            }
        }

        private void UpdateActiveUsbSwitchOut(bool isConnected)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => { UpdateActiveUsbSwitchOut(isConnected); }));
                return;
            }

            // Disconnecting only disables the group; its visibility is left as the last successful
            // or failed read set it.
            if (!isConnected)
            {
                grpUSBSwitch.Enabled = false;
                return;
            }

            try
            {
                var activeUsb = _apsManager.GetActiveUsbSwitchOut();
                // Visible is set again on every successful read, so a group hidden earlier by
                // NotSupportedException comes back once the device answers.
                grpUSBSwitch.Visible = true;
                grpUSBSwitch.Enabled = true;

                // Any value other than USB_1 or USB_2 leaves both radio buttons as they were.
                switch (activeUsb)
                {
                    case UsbSwitchOut.USB_2:
                        // Setting Checked raises CheckedChanged, whose handler sends the same
                        // value back through SetActiveUsbSwitchOut while connected.
                        rdbUsb2.Checked = true;
                        break;
                    case UsbSwitchOut.USB_1:
                        rdbUsb1.Checked = true;
                        break;
                }
            }
            catch (NotSupportedException ex)
            {
                // NotSupportedException hides the switch entirely; any other failure below only
                // disables it, so it stays visible.
                _logger.Warn("Making unvisible USB switch", ex);
                grpUSBSwitch.Visible = false;
            }
            catch (Exception ex)
            {
                _logger.Warn("Disabling USB switch", ex);
                grpUSBSwitch.Enabled = false;
            }
        }


        /// <summary>
        /// update power source radio buttons according to battery presence
        /// </summary>
        /// <param name="hasBattery">true if battery exist</param>
        private void ApplyBatterySettings(bool hasBattery)
        {
            // Without a battery only AC and G3 can be chosen, matching the mapping in
            // SetActualPowerSource that never checks ACDC or DC on such a platform.
            btnACDC.Enabled = hasBattery;
            btnDC.Enabled = hasBattery;
        }

        /// <summary>
        /// Update power button label
        /// </summary>
        private void UpdatePowerButton(SystemState systemState)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => { UpdatePowerButton(systemState); }));
                return;
            }

            // Off shows "Power", On shows "Power off", and every other state shows "Power on". The
            // text is also the message passed to the progress window in btnPower_Click.
            switch (systemState)
            {
                case SystemState.Off:
                    btnPower.Text = "Power";
                    break;
                case SystemState.On:
                    btnPower.Text = "Power off";
                    break;
                default:
                    btnPower.Text = "Power on";
                    break;
            }
        }

        /// <summary>
        /// short press on power button
        /// </summary>
        private void btnPower_Click(object sender, EventArgs e)
        {
            try
            {
                // When not connected the click does nothing and shows no message.
                if (_apsManager.IsConnected)
                {
                    using (var progress = new ProgressWindow(new ProgressDelegate(Power), null, "Intel® APS Power operation", btnPower.Text, true, false))
                    {
                        progress.ShowDialog(this);

                        // Errors from the operation inside the progress window do not reach the
                        // catch below; they are only reported through ExceptionCaught after the
                        // dialog closes.
                        if (progress.ExceptionCaught != null)
                        {
                            MessageManager.ShowErrorMessage(progress.ExceptionCaught.Message, "Error");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error executing power operation", ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Runs as the progress window's work; the worker, event args and object array are not
        /// used.
        /// </summary>
        private void Power(BackgroundWorker worker, DoWorkEventArgs e, object[] obj)
        {
            _apsManager.PressPower(0);
        }

        /// <summary>
        /// Press reset
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            try
            {
                if (_apsManager.IsConnected)
                {
                    using (var progress = new ProgressWindow(new ProgressDelegate(Reset), null, "Intel® APS Reset", "Reset", true, false))
                    {
                        progress.ShowDialog(this);
                        if (progress.ExceptionCaught != null)
                        {
                            MessageManager.ShowErrorMessage(progress.ExceptionCaught.Message, "Error");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error executin Reset", ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }
        }

        private void Reset(BackgroundWorker worker, DoWorkEventArgs e, object[] obj)
        {
            _apsManager.PressReset(0);
        }

        /// <summary>
        /// Press on unconditional power down button
        /// </summary>
        private void btnStrongPower_Click(object sender, EventArgs e)
        {
            try
            {
                if (_apsManager.IsConnected)
                {
                    using (var progress = new ProgressWindow(new ProgressDelegate(UnconditionalPowerDown), null, "Intel® APS Unconditional Power Down", "Unconditional Power Down", true, false))
                    {
                        progress.ShowDialog(this);

                        if (progress.ExceptionCaught != null)
                        {
                            MessageManager.ShowErrorMessage(progress.ExceptionCaught.Message, "Error");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error executing unconditional power down", ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }            
        }

        private void UnconditionalPowerDown(BackgroundWorker worker, DoWorkEventArgs e, object[] obj)
        {
            _apsManager.UnconditionalPowerDown();
        }

        /// <summary>
        /// Clear com press method
        /// </summary>
        private void btnCMOS_Click(object sender, EventArgs e)
        {
            try
            {
                // The question dialog is only shown when connected; answering anything but Yes
                // skips the operation.
                if (_apsManager.IsConnected
                    && MessageManager.ShowQuestionMessage(GetClearComsWarningMessage(),
                        "Intel® APS Clear CMOS") == DialogResult.Yes)
                {
                    using (var progress = new ProgressWindow(new ProgressDelegate(ClearCmos), null,
                        "Intel® APS Clear CMOS", "Clear CMOS", true, false))
                    {
                        progress.ShowDialog(this);

                        if (progress.ExceptionCaught != null)
                        {
                            MessageManager.ShowErrorMessage(progress.ExceptionCaught.Message, "Error");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error executing clear CMOS",ex);
                MessageManager.ShowErrorMessage(ex.Message,"Error");
            }
        }

        /// <summary>
        /// Runs inside the progress window, off the UI thread. Only the four power source buttons
        /// change after the CMOS clear; no SetPowerSource call is made here.
        /// </summary>
        private void ClearCmos(BackgroundWorker worker, DoWorkEventArgs e, object[] obj)
        {
            _apsManager.ClearCmos();
            // Back the cmos settings in APS to AC power.
            SetActualPowerSource(PowerSource.Ac);
        }

        /// <summary>
        /// Set the power source to battary
        /// </summary>
        private void btnDC_Click(object sender, EventArgs e)
        {
            try
            {
                if (_apsManager.IsConnected)
                {
                    // The device is set first; if SetPowerSource throws, the buttons keep their
                    // previous state and the error is shown.
                    _apsManager.SetPowerSource(PowerSource.DcOrBattery);
                    // btnDC is disabled on platforms without battery, so this path only runs where
                    // DcOrBattery is kept as it is and btnDC is the one checked.
                    SetActualPowerSource(PowerSource.DcOrBattery);                    
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error setting DC powerSource", ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Set the power source to G3
        /// </summary>
        private void btnG3_Click(object sender, EventArgs e)
        {
            try
            {
                if (_apsManager.IsConnected)
                {
                    _apsManager.SetPowerSource(PowerSource.G3);
                    SetActualPowerSource(PowerSource.G3);                   
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error setting G3 powerSource", ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Set the power source to AcDcV
        /// </summary>
        private void btnACDC_Click(object sender, EventArgs e)
        {
            try
            {
                if (_apsManager.IsConnected)
                {
                    _apsManager.SetPowerSource(PowerSource.AcOrBattery);
                    // Reaches here only when btnACDC is enabled, that is on a platform with
                    // battery, so ACDC stays checked.
                    SetActualPowerSource(PowerSource.AcOrBattery);                    
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error setting ACDC powerSource", ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Set the power source to Ac
        /// </summary>
        private void btnAC_Click(object sender, EventArgs e)
        {
            try
            {
                if (_apsManager.IsConnected)
                {
                    _apsManager.SetPowerSource(PowerSource.Ac);
                    SetActualPowerSource(PowerSource.Ac);                    
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error setting AC power source ", ex);
                MessageManager.ShowErrorMessage(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Set USB switch to USB 1
        /// </summary>
        private void usb1_RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The handler also runs when this button is unchecked as the other one is
                // selected; the Checked test keeps that case from sending a command.
                if (rdbUsb1.Checked && _apsManager.IsConnected)
                {
                    _apsManager.SetActiveUsbSwitchOut(UsbSwitchOut.USB_1);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error checking Usb2 radio button changes", ex);
                // A failure disables the whole USB switch group until UpdateActiveUsbSwitchOut
                // next succeeds.
                grpUSBSwitch.Enabled = false;
            }
        }

        /// <summary>
        /// Set USB switch to USB 2
        /// </summary>
        private void usb2_RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Same guard as for USB 1: only the newly checked button sends its output to the
                // device.
                if (rdbUsb2.Checked && _apsManager.IsConnected)
                {
                    _apsManager.SetActiveUsbSwitchOut(UsbSwitchOut.USB_2);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error checking Usb1 radio button changes", ex);
                grpUSBSwitch.Enabled = false;
            }
        }
        #endregion
    }
}
