/*
 * Implements an on/off switch as a button whose state is shown only through its background image.
 * It uses normal on and off images, hover variants while the pointer is over it, and a disabled
 * image that also forces the state off. Mouse enter and leave are reported to an optional callback
 * along with the enabled state. Re-enabling reuses the leave handler to restore the normal image.
 * The container constructor registers the control before InitializeComponent hooks up the
 * handlers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace APS_UI.User_Controls
{
    internal class UCSwitch : Button
    {
        private bool _isOn = false;

        private System.ComponentModel.IContainer components = null;

        internal bool IsOn
        {
            get { return _isOn; }
            set
            {
                bool changed = _isOn != value;
                _isOn = value;

                // Repaints only on a real change of an enabled switch. Setting the same value again
                // keeps any hover image in place, and a disabled switch keeps its disabled image.
                if (changed && this.Enabled)
                {
                    SetSwitchBackgroundImage();
                }
            }
        }

        /// <summary>
        /// Optional callback. The first argument is true on mouse enter and false on leave, and the
        /// second is Enabled at that moment. It is null when the parameterless constructor is used.
        /// </summary>
        Action<bool, bool> _mouseEnterLeave = null;

        internal UCSwitch()
        {
            InitializeComponent();
        }

        internal UCSwitch(System.ComponentModel.IContainer container, Action<bool, bool> mouseEnterLeave)
        {
            container.Add(this);
            _mouseEnterLeave = mouseEnterLeave;
            InitializeComponent();
            this.BackColor = Color.Transparent;
        }

        private void UCSwitch_MouseEnter(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                
                    if (IsOn)
                    {
                        this.BackgroundImage = global::APS_UI.Properties.Resources.Switch_On_Over;
                    }
                    else
                    {
                        this.BackgroundImage = global::APS_UI.Properties.Resources.Switch_Off_Over;
                    }
            }

            // The callback runs even for a disabled switch, which passes false as the second
            // argument.
            if (_mouseEnterLeave != null)
            {
                _mouseEnterLeave(true, this.Enabled);
            }
        }

        private void UCSwitch_EnabledChanged(object sender, EventArgs e)
        {
            // A disabled switch is left out of the tab order.
            this.TabStop = this.Enabled;
            if (this.Enabled)
            {
                // Passing nulls reuses the leave logic to draw the normal on/off image, and this
                // also calls the callback with (false, true).
                UCSwitch_MouseLeave(null, null);
            }
            else
            {
                this.BackgroundImage = global::APS_UI.Properties.Resources.Switch_Disabled_Clear;
                // The field is set directly rather than through IsOn, so no repaint replaces the
                // disabled image; after re-enabling, the switch therefore shows off.
                _isOn = false;
            }
        }

        private void UCSwitch_MouseLeave(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                SetSwitchBackgroundImage();
            }

            if (_mouseEnterLeave != null)
            {
                _mouseEnterLeave(false, this.Enabled);
            }
        }

        private void SetSwitchBackgroundImage()
        {
            if (IsOn)
            {
                this.BackgroundImage = global::APS_UI.Properties.Resources.Switch_On;
            }
            else
            {
                this.BackgroundImage = global::APS_UI.Properties.Resources.Switch_Off;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = Color.Transparent;
            this.BackgroundImage = global::APS_UI.Properties.Resources.Switch_Off;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.Name = "UCSwitch";
            this.Size = new Size(10, 10);
            this.MouseLeave += new EventHandler(this.UCSwitch_MouseLeave);
            this.EnabledChanged += new EventHandler(this.UCSwitch_EnabledChanged);
            this.MouseEnter += new EventHandler(this.UCSwitch_MouseEnter);
            this.ResumeLayout(false);
        }
    }
}
