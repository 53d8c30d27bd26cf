/*
 * Shows one external connector as a named toggle switch and drives that connector through the
 * IApsManager. A click flips the switch picture, then UCExternalButtonPressedFunc connects or
 * disconnects connector EXT1 + _index, depending on CurrentState, and records the new state. The
 * owner can set CurrentState from GetCurrentState for a relay word and then call UpdateButtonState
 * to redraw the switch. Clicking the label opens a text box, and Enter or leaving the box saves
 * the text as this index's custom name in the manager's RelaysEx settings.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using APSCommon.General;
using APS_UI.User_Controls;
using log4net;
using APS_UI.Properties;

namespace APS_UI
{
    /// <summary>
    /// UC external button
    /// </summary>
    internal class UCExternalButton : UserControl
    {
        #region MemberVariables
        /// <summary>
        /// The default label when no name is given, with a one-based number, so indexer 0 gives
        /// "Ext 1".
        /// </summary>
        private const string EXTERNAL_STRING = "Ext {0}";
        private readonly IApsManager _apsMgr;
        private ILog _logger = LogManager.GetLogger(typeof(UCExternalButton));
        private string _extName;
        /// <summary>
        /// Decides which way the next click goes and is what UpdateButtonState draws; the
        /// constructor starts it at Clear.
        /// </summary>
        private State _currentState;
        private int _index;

        private IContainer components;
        private UCSwitch ucSwitch1;
        private Label lblName;
        private Panel panel1;
        private TextBox txtName;
        private ToolTip generalToolTip;

        #endregion

        #region Properties
        internal State CurrentState
        {
            // The getter is private, so outside code can only set the state and must then call
            // UpdateButtonState to make the switch show it.
            private get { return _currentState; }
            set
            {
                _currentState = value;
            }
        }

        private string ExtensionName
        {
            get { return _extName; }
            set
            {
                _extName = value;
                // The setter writes to lblName, so the label must already exist when this runs.
                lblName.Text = _extName;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UCExternalButton"/> class.
        /// </summary>
        /// <param name="apsMgr">The aps manager.</param>
        /// <param name="indexer">The index value.</param>
        /// <param name="name">The name.</param>
        /// <param name="mouseEnterLeave"></param>
        internal UCExternalButton(IApsManager apsMgr, int indexer, string name,Action<bool,bool> mouseEnterLeave)
        {
            // InitializeComponent has to come before Update, because Update's ExtensionName setter
            // writes to lblName, which this call creates.
            InitializeComponent(mouseEnterLeave);
            _apsMgr = apsMgr;
            Update(indexer, name);

            Dock = DockStyle.Fill;
            _currentState = State.Clear;
            // The switch starts off, to match the Clear state set just above.
            ucSwitch1.IsOn = false;
        }

        #region methods
        /// <summary>
        /// Updates the specified indexer.
        /// </summary>
        /// <param name="indexer">The indexer.</param>
        /// <param name="name">The name.</param>
        internal void Update(int indexer,string name)
        {
            // Only the exact empty string falls back to the default, so indexer 2 with name ""
            // gives "Ext 3"; a null name is not equal to string.Empty and goes to the label as it
            // is.
            ExtensionName = (name != string.Empty) ? name : string.Format(EXTERNAL_STRING, (indexer + 1));
            // _index is also the key for the connector offset and for the matching RelaysEx entry.
            _index = indexer;
        }

        /// <summary>
        /// handles press events
        /// </summary>
        private void UCExternalButtonPressedFunc()
        {
            // If the manager call throws, CurrentState is left as it was, the switch shows it
            // again and the error is logged.
            try
            {
                if (CurrentState == State.Set)
                {
                    // _index counts from EXT1, so _index 0 maps to EXT1 and _index 2 to EXT3. The
                    // same offset is used for connect, disconnect and the read-back.
                    _apsMgr.DisconnectConnector(APSConnector.EXT1 + _index);
                    // The state changes only after the manager call has returned without throwing.
                    CurrentState = State.Clear;
                }
                else
                {
                    _apsMgr.ConnectConnector(APSConnector.EXT1 + _index);
                    CurrentState = State.Set;
                }
                
            }
            catch (Exception e)
            {
                _logger.Error("Erorr connecting/disconnecting User Control Switch", e);
                UpdateButtonState();
            }

        }

        /// <summary>
        /// This function should be called by the owner (the panel/form holding this Internal Control) after each play operation,
        /// </summary>
        internal void UpdateButtonState()
        {
            switch (CurrentState)
            {
                case State.Set:
                    ucSwitch1.IsOn = true;
                    break;
                case State.Clear:
                    ucSwitch1.IsOn = false;
                    break;
                default:
                    // Any State value other than Set or Clear throws, and the switch is left as it
                    // was.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// This function should be called by the owner (the panel/form holding this Internal Control) after each play operation,
        /// </summary>
        internal State GetCurrentState(uint relayBytes)
        {
            try
            {
                // This must use the same EXT1 + _index mapping as UCExternalButtonPressedFunc, or the
                // switch would show a different relay than the one it drives.
                return _apsMgr.IsConnectorSet(APSConnector.EXT1 + _index, relayBytes) ? State.Set : State.Clear;
            }
            catch(Exception ex)
            {
                // A failed read is reported as Clear instead of throwing, so the caller cannot
                // tell it apart from an open connector; CurrentState itself is not changed here.
                _logger.Warn("Failed to retrieve connector value", ex);
                return State.Clear;
            }
        }

        #endregion

        #region events

        #region ExternalButtonClick
        /// <summary>
        /// handles external button Click events
        /// </summary>
        private void UCExternalButton_Click(object sender, EventArgs e)
        {
            // A disabled control ignores the click, and both the switch and the connector stay as
            // they were.
            if (!Enabled) return;

            // The switch is flipped before the manager call, so it shows the target state; if the
            // call fails, the catch in UCExternalButtonPressedFunc redraws it from the unchanged
            // CurrentState.
            ucSwitch1.IsOn = !ucSwitch1.IsOn;
            UCExternalButtonPressedFunc();
        }
        #endregion

        #region LabelNameClick
        /// <summary>
        /// handles LabelName Click events
        /// </summary>
        private void LabelName_Click(object sender, EventArgs e)
        {
            // Editing starts from the current label text, so an unchanged commit keeps the same
            // name.
            txtName.Text = lblName.Text;
            txtName.Visible = true;
        }
        #endregion

        private void HandleNameChange()
        {
            txtName.Visible = false;
            // The label is written directly rather than through ExtensionName, so _extName keeps
            // its earlier value.
            lblName.Text = txtName.Text;

            var foundMatch = false;
            // Every RelaysEx entry with this index gets the new name; if none exists, one is
            // added, so renaming index 4 with no entry appends RelayEx(4, text).
            foreach (var rex in _apsMgr.Settings.RelaysEx.Where(t => t.Index == _index))
            {
                rex.CustomName = txtName.Text;
                foundMatch = true;
            }

            if (!foundMatch)
                _apsMgr.Settings.RelaysEx.Add(new RelayEx(_index, txtName.Text));
        }

        #region TextNameLeave
        /// <summary>
        /// handles TextName Leave events
        /// </summary>
        private void TextName_Leave(object sender, EventArgs e)
        {
            // Moving focus away from the text box commits the edit just as Enter does.
            HandleNameChange();
        }
        #endregion

        #region TextNameKeyPress
        /// <summary>
        /// handles TextName KeyPress events
        /// </summary>
        private void TextName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is the carriage return sent by the Enter key; all other keys only edit
            // the text.
            if (e.KeyChar == 13)
            {
                HandleNameChange();
            }
        }
        #endregion

        private void TextName_MouseHover(object sender, EventArgs e)
        {
            // Names of 6 characters or fewer set no tooltip. The tooltip goes on the hovered
            // control, the label or the text box, with its own text.
            var hovered = (Control)sender;
            if (hovered.Text.Length > 6)
            {
                generalToolTip.SetToolTip(hovered, hovered.Text);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip and is also passed to the switch, so disposing it here
            // releases them together with this control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// mouseEnterLeave is passed only to the UCSwitch constructor; this control does not use it
        /// itself.
        /// </summary>
        private void InitializeComponent(Action<bool, bool> mouseEnterLeave)
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCExternalButton));
            this.panel1 = new System.Windows.Forms.Panel();
            this.ucSwitch1 = new APS_UI.User_Controls.UCSwitch(this.components, mouseEnterLeave);
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.generalToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = Resources.ExternalBgrnd;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Controls.Add(this.txtName);
            this.panel1.Controls.Add(this.ucSwitch1);
            this.panel1.Controls.Add(this.lblName);
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(33, 56);
            this.panel1.TabIndex = 48;
            // 
            // txtName
            // 
            this.txtName.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Bold);
            this.txtName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.txtName.Location = new System.Drawing.Point(-1, 1);
            this.txtName.Margin = new System.Windows.Forms.Padding(0);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(35, 18);
            this.txtName.TabIndex = 46;
            this.txtName.Visible = false;
            this.txtName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextName_KeyPress);
            this.txtName.Leave += new System.EventHandler(this.TextName_Leave);
            this.txtName.MouseHover += new System.EventHandler(this.TextName_MouseHover);
            // 
            // ucSwitch1
            // 
            this.ucSwitch1.BackColor = System.Drawing.Color.Transparent;
            this.ucSwitch1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucSwitch1.BackgroundImage")));
            this.ucSwitch1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ucSwitch1.FlatAppearance.BorderSize = 0;
            this.ucSwitch1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.ucSwitch1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.ucSwitch1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ucSwitch1.Location = new System.Drawing.Point(7, 13);
            this.ucSwitch1.Margin = new System.Windows.Forms.Padding(0);
            this.ucSwitch1.Name = "ucSwitch1";
            this.ucSwitch1.Size = new System.Drawing.Size(19, 39);
            this.ucSwitch1.TabIndex = 47;
            this.ucSwitch1.UseVisualStyleBackColor = true;
            this.ucSwitch1.Click += new System.EventHandler(this.UCExternalButton_Click);
            // 
            // lblName
            // 
            this.lblName.BackColor = System.Drawing.Color.Transparent;
            this.lblName.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.lblName.Location = new System.Drawing.Point(2, 1);
            this.lblName.Margin = new System.Windows.Forms.Padding(0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(35, 12);
            this.lblName.TabIndex = 46;
            this.lblName.Text = "Ext10";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblName.Click += new System.EventHandler(this.LabelName_Click);
            this.lblName.MouseHover += new System.EventHandler(this.TextName_MouseHover);
            // 
            // UCExternalButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "UCExternalButton";
            this.Size = new System.Drawing.Size(38, 59);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
