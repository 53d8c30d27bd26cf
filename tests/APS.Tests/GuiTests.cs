using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using APS_UI;
using AMT_SW_GUI;
using APS_UI.User_Controls;
using APSCommon.General;
using PowerDataStructure;
using Xunit;

namespace APS.Tests
{
    /// <summary>The main window's actions, the window as the program makes it, each step on its UI thread.</summary>
    [Collection("Service")]
    public class GuiTests
    {
        private const string Board = "APSTEST1";
        private const string Relays = "01";
        private readonly ServiceFixture _fixture;

        public GuiTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            Directory.CreateDirectory(fixture.BoardDir(Board)); // the stand-in makes it on first use; tests set registers before
        }

        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>The main window for board 1 as a run of the program opens it; messages are recorded, questions get Answer.</summary>
        private sealed class Window : IDisposable
        {
            public readonly List<string> Messages = new List<string>();
            public DialogResult Answer = DialogResult.No;
            /// <summary>One STA thread runs every window in turn: Mono's WindowsFormsSynchronizationContext posts (e.g.
            /// BackgroundWorker completions) to the thread that first used it, as in the program with its one thread.</summary>
            private static readonly BlockingCollection<Action> UiThread = StartUiThread();
            private readonly ManualResetEventSlim _closed = new ManualResetEventSlim();
            private APSAppForm _form;
            private Exception _error;

            public Window(Action<APSUISettings> configure = null, bool connected = true)
            {
                // The window reads the selected board from the settings list, loaded once per process.
                var settings = new APSUISettings { DeviceID = ServiceFixture.Board1, SelectedAPS = true };
                configure?.Invoke(settings);
                APSSettingsList.Me.Clear();
                APSSettingsList.Me.Add(settings);
                ResetManager();
                MessageManager.MessageHandler = (text, caption) => { lock (Messages) Messages.Add(caption + ": " + text); return Answer; };

                var shown = new ManualResetEventSlim();
                UiThread.Add(() =>
                {
                    ThreadExceptionEventHandler onError = (s, e) => { lock (Messages) Messages.Add("Exception: " + e.Exception); };
                    Application.ThreadException += onError;
                    try
                    {
                        Application.EnableVisualStyles();
                        _form = new APSAppForm();
                        _form.Shown += (s, e) => shown.Set();
                        Application.Run(_form);
                    }
                    catch (Exception ex) { _error = ex; shown.Set(); }
                    finally { Application.ThreadException -= onError; _closed.Set(); }
                });
                Assert.True(shown.Wait(30000), "the window did not show");
                Assert.Null(_error);
                WaitFor(() => Status.StartsWith(connected ? "Connected" : "Not connected"), "status");
                // Steps start once the first poll has refreshed the whole tab.
                WaitFor(() => Field<object>(_form, "_lastStates") != null, "the first poll");
            }

            public UCGeneralTab Tab => Field<UCGeneralTab>(_form, "_generalTab");
            public IApsManager Manager => Field<IApsManager>(_form, "_apsManager");
            /// <summary>The status label's text; on the UI thread only.</summary>
            public string Status => Field<Label>(_form, "_lblStatus").Text;
            public Label[] States => Field<Label[]>(_form, "_stateLabels");
            public T Control<T>(string name) => Field<T>(Tab, name);
            public UCExternalButton[] Switches => Control<UCExternalButton[]>("_extList");

            public T On<T>(Func<T> step)
            {
                var call = _form.BeginInvoke(step);
                Assert.True(call.AsyncWaitHandle.WaitOne(60000), "the UI thread did not answer");
                return (T)_form.EndInvoke(call);
            }
            public void Do(Action step) => On(() => { step(); return 0; });
            /// <summary>The factory makes a new manager and raises the change, as when another APS version is chosen.</summary>
            public IApsManager NewManager() => On(() => { ResetManager(); return ApsManagerFactory.SetApsDriverType(APSVersion.APS3, Field<GuiEventManager>(_form, "_guiEventManager")); });
            public void Click(string name) => Do(() => Control<Control>(name).GetType().GetMethod("PerformClick").Invoke(Control<Control>(name), null));
            public void WaitFor(Func<bool> condition, string what)
            {
                for (int i = 0; i < 200 && !On(condition); i++) Thread.Sleep(100);
                Assert.True(On(condition), "waiting for " + what);
            }

            public void Dispose()
            {
                Do(() => _form.Close());
                Assert.True(_closed.Wait(30000), "the window did not close");
                ResetManager();
                MessageManager.MessageHandler = null;
                Assert.DoesNotContain(Messages, m => m.StartsWith("Error") || m.StartsWith("Exception"));
            }

            private static BlockingCollection<Action> StartUiThread()
            {
                var jobs = new BlockingCollection<Action>();
                var thread = new Thread(() => { foreach (var job in jobs.GetConsumingEnumerable()) job(); }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                return jobs;
            }

            /// <summary>The factory keeps its manager, bound to the window it was made for; a new run makes a new one.</summary>
            private static void ResetManager() =>
                typeof(ApsManagerFactory).GetField("_currentApsManager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>Clicks a control of the tab and returns the relay register then.</summary>
        private string Press(Window w, string control) { w.Click(control); return _fixture.Register(Board, Relays); }

        [Fact]
        public void TheWindowOpensConnectedAndShowsTheStates()
        {
            _fixture.SetRegister(Board, "81", "05003F");
            _fixture.SetRegister(Board, "82", "00BEEF");
            using (var w = new Window())
            {
                Func<string> power = () => w.Control<Control>("btnPower").Text;
                Assert.Equal("Connected to " + ServiceFixture.Board1, w.On(() => w.Status));
                Assert.True(w.On(() => w.Control<Control>("grpPowerOperations").Enabled && w.Control<Control>("grpPowerSource").Enabled));
                w.WaitFor(() => w.States[0].Text == "On", "system state On");
                Assert.Equal(new[] { "On", "M0", "Good", "NotDeepSx", "S0i3", "BEEF", "High", "Low", "High", "Low", "Low" },
                    w.On(() => w.States.Select(l => l.Text).ToArray()));
                Assert.Equal("Power off", w.On(power));

                _fixture.SetRegister(Board, "81", "000000");
                w.WaitFor(() => w.States[0].Text == "Off" && power() == "Power", "system state Off and Power");
            }
        }

        [Fact]
        public void PowerResetAndUnconditionalPowerDownPressTheirButtons()
        {
            using (var w = new Window())
            {
                var log = _fixture.StubLog.Length;
                w.Click("btnPower");
                w.Click("btnReset");
                w.Click("btnStrongPower");
                var presses = _fixture.Writes(ServiceFixture.Board1, "02", log);
                Assert.Equal(new[] { "000001", "000000", "000002", "000000", "000001", "000000" }, presses.Select(p => p.Item2));
                Assert.InRange(presses[1].Item1 - presses[0].Item1, 500, 1300);
                Assert.InRange(presses[5].Item1 - presses[4].Item1, 4000, 4800);
            }
        }

        [Fact]
        public void ClearCmosAsksFirstAndRunsOnYes()
        {
            _fixture.SetRegister(Board, Relays, "000000");
            using (var w = new Window())
            {
                w.Manager.Settings.ClearCmosDelayAfterFirstG3 = 100;
                w.Manager.Settings.ClearCmosDelayAfterSecondG3 = 100;
                var log = _fixture.StubLog.Length;
                w.Click("btnCMOS");
                Assert.Contains("Would you like to perform Clear CMOS?", Assert.Single(w.Messages));
                Assert.Empty(_fixture.Writes(ServiceFixture.Board1, Relays, log));

                w.Answer = DialogResult.Yes;
                w.Click("btnCMOS"); // about 10 s: the hold time and the wait after AC are fixed
                Assert.Equal(new[] { "000000", "000004", "000000", "000000", "000001" }, _fixture.Writes(ServiceFixture.Board1, Relays, log).Select(x => x.Item2));
                w.WaitFor(() => w.Control<AMT_CheckedButton>("btnAC").Checked, "AC shown");
            }
        }

        [Fact]
        public void PowerSourcesAreSwitchedAndShownDcOnlyForMobile()
        {
            _fixture.SetRegister(Board, Relays, "000000");
            var buttons = new[] { "btnAC", "btnACDC", "btnDC", "btnG3" };
            Func<Window, string> enabled = w => w.On(() => string.Join(" ", buttons.Where(b => w.Control<Control>(b).Enabled)));
            Func<Window, string> shown = w => w.On(() => string.Join(" ", buttons.Where(b => w.Control<AMT_CheckedButton>(b).Checked)));
            using (var w = new Window())
            {
                Assert.Equal("btnAC btnG3", enabled(w));
                Assert.Equal("btnG3", shown(w));
                Assert.Equal("000001 btnAC", Press(w, "btnAC") + " " + shown(w));
                Assert.Equal("000000 btnG3", Press(w, "btnG3") + " " + shown(w));
            }
            using (var w = new Window(s => s.PlatformType = PlatformType.Mobile))
            {
                Assert.Equal("btnAC btnACDC btnDC btnG3", enabled(w));
                Assert.Equal("000002 btnDC", Press(w, "btnDC") + " " + shown(w));
                Assert.Equal("000003 btnACDC", Press(w, "btnACDC") + " " + shown(w));
                Assert.Equal("000001 btnAC", Press(w, "btnAC") + " " + shown(w));
            }
        }

        [Fact]
        public void ExternalSwitchesToggleTheirRelaysAndKeepTheirNames()
        {
            _fixture.SetRegister(Board, Relays, "000010");
            using (var w = new Window())
            {
                var switches = w.On(() => w.Switches);
                Func<int, UCSwitch> switchOf = i => Field<UCSwitch>(switches[i], "ucSwitch1");
                Func<int, string> toggle = i =>
                {
                    w.Do(() => switchOf(i).PerformClick());
                    return _fixture.Register(Board, Relays) + " " + w.On(() => switchOf(i).IsOn);
                };
                Assert.Equal(19, switches.Length);
                Assert.Equal(new TableLayoutPanelCellPosition(0, 3), w.On(() => w.Control<TableLayoutPanel>("tblExt").GetCellPosition(switches[3])));
                Assert.True(w.On(() => switches.All(s => s.Enabled)));
                Assert.Equal(Enumerable.Range(1, 19).Select(i => "Ext " + i), w.On(() => switches.Select(s => Field<Label>(s, "lblName").Text).ToArray()));
                Assert.Equal(Enumerable.Range(0, 19).Select(i => i == 1), w.On(() => switches.Select((s, i) => switchOf(i).IsOn).ToArray()));
                Assert.Equal("000000 False", toggle(1));
                for (int i = 0; i < 19; i++)
                {
                    Assert.Equal((1 << (3 + i)).ToString("X6") + " True", toggle(i));
                    Assert.Equal("000000 False", toggle(i));
                }

                var fifth = switches[4];
                var txtName = Field<TextBox>(fifth, "txtName");
                w.Do(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Field<Label>(fifth, "lblName"), new object[] { EventArgs.Empty }));
                Assert.True(w.On(() => txtName.Visible && txtName.Text == "Ext 5"));
                w.Do(() =>
                {
                    txtName.Text = "Lamp";
                    fifth.GetType().GetMethod("HandleNameChange", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fifth, null);
                });
                Assert.Equal("Lamp False", w.On(() => Field<Label>(fifth, "lblName").Text + " " + txtName.Visible));

                var old = w.Manager;
                var fresh = w.NewManager();
                Assert.True(w.On(() => w.Switches.All(s => Field<IApsManager>(s, "_apsMgr") == fresh)));
                old.Dispose();
            }

            // Closing the window saved the name in the settings file that the command line reads.
            Assert.Equal(Path.Combine(_fixture.DataHome, "APS", "APSSettings.xml"), APSSettingsList.FilePath);
            Assert.Contains("<CustomName>Lamp</CustomName>", File.ReadAllText(APSSettingsList.FilePath));
            var connect = ServiceFixture.RunUi("connect", "Lamp");
            Assert.True(connect.Item1 == 0, connect.Item2);
            Assert.Equal("000080", _fixture.Register(Board, Relays));
            Assert.Equal(0, ServiceFixture.RunUi("disconnect", "lamp").Item1);
            Assert.Equal("000000", _fixture.Register(Board, Relays));
        }

        [Fact]
        public void TheUsbSwitchIsSetAndShown()
        {
            _fixture.SetRegister(Board, Relays, "400000");
            using (var w = new Window())
            {
                Func<string> shown = () => w.On(() => w.Control<RadioButton>("rdbUsb1").Checked ? "USB_1" : w.Control<RadioButton>("rdbUsb2").Checked ? "USB_2" : "none");
                Assert.True(w.On(() => w.Control<Control>("grpUSBSwitch").Enabled));
                Assert.Equal("USB_2", shown());
                Assert.Equal("000000 USB_1", Press(w, "rdbUsb1") + " " + shown());
                Assert.Equal("400000 USB_2", Press(w, "rdbUsb2") + " " + shown());
                Assert.Equal("000000 USB_1", Press(w, "rdbUsb1") + " " + shown());
            }
        }

        [Fact]
        public void WithTheServiceDownTheWindowOpensWithItsControlsDisabled()
        {
            _fixture.StopHost();
            try
            {
                using (var w = new Window(connected: false))
                {
                    w.WaitFor(() => new[] { "grpPowerOperations", "grpPowerSource", "grpUSBSwitch" }.All(g => !w.Control<Control>(g).Enabled)
                        && w.Switches.All(s => !s.Enabled), "disabled controls");
                    Assert.Equal("N/A", w.On(() => w.States[0].Text));
                }
            }
            finally { _fixture.StartHost(); }
        }
    }
}
