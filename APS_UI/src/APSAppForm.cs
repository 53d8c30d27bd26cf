using System;
using System.Drawing;
using System.Windows.Forms;
using APSCommon.General;
using log4net;

namespace APS_UI
{
    /// <summary>
    /// Signature for handlers given the APS manager that replaced the previous one.
    /// </summary>
    delegate void ApsManagerChangedEventHandler(IApsManager newManager);

    /// <summary>
    /// Main window: connects the default manager to the selected board, holds the general tab and
    /// polls the board states once a second on the UI thread, so a refresh of the tab and a click
    /// on it never interleave.
    /// </summary>
    internal class APSAppForm : Form
    {
        private static readonly string[] StateNames =
            { "System state", "ME", "PG", "DeepSx", "S0Ix", "Post code", "INEX1", "INEX2", "INEX3", "INEX4", "INEX5" };

        private readonly ILog _logger = LogManager.GetLogger(typeof(APSAppForm));
        private readonly GuiEventManager _guiEventManager = new GuiEventManager();
        private readonly Label[] _stateLabels = new Label[StateNames.Length];
        private readonly Label _lblStatus;
        private readonly Timer _pollTimer = new Timer { Interval = 1000 };
        private IApsManager _apsManager;
        private UCGeneralTab _generalTab;
        private ApsUIStateContainer _lastStates;
        private bool _isConnected;
        /// <summary>
        /// Makes the next poll refresh the tab even when the states did not change.
        /// </summary>
        private volatile bool _refreshRequested;

        internal APSAppForm()
        {
            Text = "Intel® APS";
            BackColor = Color.FromArgb(250, 249, 249);
            ClientSize = new Size(640, 526);

            _lblStatus = new Label { Dock = DockStyle.Bottom, Height = 22, TextAlign = ContentAlignment.MiddleLeft, Text = "Connecting..." };
            var grpStates = new GroupBox { Text = "States", Dock = DockStyle.Right, Width = 200 };
            for (int i = 0; i < StateNames.Length; i++)
            {
                grpStates.Controls.Add(new Label { Text = StateNames[i], Location = new Point(10, 24 + i * 24), Size = new Size(85, 20) });
                _stateLabels[i] = new Label { Location = new Point(100, 24 + i * 24), Size = new Size(90, 20) };
                GUIUtils.setLCDFont(_stateLabels[i]);
                _stateLabels[i].Text = "N/A";
                grpStates.Controls.Add(_stateLabels[i]);
            }

            // The factory gives null when the stored settings name an APS version it has no
            // manager for.
            _apsManager = ApsManagerFactory.GetDefaultApsManager(_guiEventManager);
            if (_apsManager != null)
            {
                _generalTab = new UCGeneralTab(_apsManager, _guiEventManager) { Dock = DockStyle.Fill };
                Controls.Add(_generalTab);
                // The tab's layout grows with the system font; the window follows it.
                var tabSize = _generalTab.PreferredSize;
                ClientSize = new Size(Math.Max(tabSize.Width, 430) + grpStates.Width, Math.Max(tabSize.Height, 500) + _lblStatus.Height);
            }
            else
            {
                _lblStatus.Text = "No manager for the selected APS version";
            }
            Controls.Add(grpStates);
            Controls.Add(_lblStatus);

            _guiEventManager.ApsManagerChangedEvent += newManager => _apsManager = newManager;
            _pollTimer.Tick += PollTimer_Tick;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_apsManager == null)
                return;
            Connect();
            _pollTimer.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel)
                return;
            _pollTimer.Stop();
            _pollTimer.Dispose();
            if (_apsManager == null)
                return;

            try
            {
                // Also saves the settings list to its file.
                APSSettingsList.Me.AddSettingsIfNotExists(_apsManager.Settings);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to save the APS settings", ex);
            }
            _apsManager.Dispose();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Mono disables this window while a dialog (e.g. ProgressWindow) is shown, and a
            // disabled UCSwitch forgets its state; the next poll reads it back from the board.
            if (Enabled)
                _refreshRequested = true;
        }

        private void PollTimer_Tick(object sender, EventArgs e)
        {
            Poll();
        }

        private void Connect()
        {
            try
            {
                // Raises the infrequent-change event itself, which enables or disables the tab.
                _isConnected = _apsManager.InitializeAndConfigureDevice();
                SetStatus(ConnectionText());
            }
            catch (Exception ex)
            {
                // The window stays open with its controls disabled; polling keeps trying.
                _logger.Warn("Failed to connect to the APS", ex);
                _isConnected = false;
                SetStatus("Not connected: " + ex.Message);
                _guiEventManager.OnInfrequentChanges(false);
            }
        }

        private void Poll()
        {
            try
            {
                var states = _apsManager.GetCurrentStates();
                var values = new[] { states.SystemStateStr, states.MeStateStr, states.PgStateStr, states.DeepSxStr,
                    states.S0IxStateStr, states.SystemPostCodeStr, states.Inex1Str, states.Inex2Str,
                    states.Inex3Str, states.Inex4Str, states.Inex5Str };
                OnUi(() =>
                {
                    for (int i = 0; i < values.Length; i++)
                        _stateLabels[i].Text = values[i];
                });

                if (_lastStates != null && states.IsSameAs(_lastStates) && !_refreshRequested)
                    return;
                _refreshRequested = false;

                bool isConnected = _apsManager.IsConnected;
                if (isConnected != _isConnected)
                {
                    // The board came or went: the extension buttons and USB switch are rebuilt too.
                    _isConnected = isConnected;
                    SetStatus(ConnectionText());
                    _guiEventManager.OnInfrequentChanges(isConnected);
                }
                else
                {
                    _guiEventManager.OnFrequentChanges(isConnected);
                }

                if (states.IsSystemStateChanged || (_lastStates != null && _lastStates.SystemState != states.SystemState))
                    _guiEventManager.OnPowerStateChanges(states.SystemState);
                _lastStates = states;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to poll the APS states", ex);
            }
        }

        private string ConnectionText()
        {
            if (!_isConnected)
                return "Not connected";
            var name = _apsManager.Settings.DeviceFullName;
            return string.IsNullOrEmpty(name) ? "Connected" : "Connected to " + name;
        }

        private void SetStatus(string text)
        {
            OnUi(() => _lblStatus.Text = text);
        }

        private void OnUi(Action action)
        {
            try
            {
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The window closed meanwhile.
            }
        }
    }
}
