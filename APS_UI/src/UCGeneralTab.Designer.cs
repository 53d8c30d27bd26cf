namespace APS_UI
{
    partial class UCGeneralTab
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCGeneralTab));
            this.amT_GroupBox18 = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.amT_RadioButton1 = new AMT_SW_GUI.AMT_RadioButton(this.components);
            this.amT_RadioButton2 = new AMT_SW_GUI.AMT_RadioButton(this.components);
            this.amT_GroupBox5 = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.amT_GroupBox20 = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.amT_small_Button14 = new AMT_SW_GUI.AMT_small_Button(this.components);
            this.amT_GroupBox7 = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.amT_small_Button3 = new AMT_SW_GUI.AMT_small_Button(this.components);
            this.grpUSBSwitch = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.rdbUsb2 = new AMT_SW_GUI.AMT_RadioButton(this.components);
            this.rdbUsb1 = new AMT_SW_GUI.AMT_RadioButton(this.components);
            this.grpExtenrnals = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.extInfoLabel = new System.Windows.Forms.Label();
            this.tblExt = new System.Windows.Forms.TableLayoutPanel();
            this.grpPowerSource = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.btnAC = new AMT_SW_GUI.AMT_CheckedButton(this.components);
            this.btnACDC = new AMT_SW_GUI.AMT_CheckedButton(this.components);
            this.btnDC = new AMT_SW_GUI.AMT_CheckedButton(this.components);
            this.btnG3 = new AMT_SW_GUI.AMT_CheckedButton(this.components);
            this.grpPowerOperations = new AMT_SW_GUI.AMT_GroupBox(this.components);
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.btnPower = new AMT_SW_GUI.AMT_InnerButton(this.components);
            this.btnStrongPower = new AMT_SW_GUI.AMT_WideInnerButton(this.components);
            this.btnCMOS = new AMT_SW_GUI.AMT_InnerButton(this.components);
            this.btnReset = new AMT_SW_GUI.AMT_InnerButton(this.components);
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.amT_GroupBox18.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.amT_GroupBox20.SuspendLayout();
            this.amT_GroupBox7.SuspendLayout();
            this.grpUSBSwitch.SuspendLayout();
            this.grpExtenrnals.SuspendLayout();
            this.grpPowerSource.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.grpPowerOperations.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // amT_GroupBox18
            // 
            this.amT_GroupBox18.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.amT_GroupBox18.BackgroundGradientColor = System.Drawing.Color.White;
            this.amT_GroupBox18.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.amT_GroupBox18.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(191)))), ((int)(((byte)(217)))));
            this.amT_GroupBox18.BorderThickness = 1F;
            this.amT_GroupBox18.Controls.Add(this.amT_RadioButton1);
            this.amT_GroupBox18.Controls.Add(this.amT_RadioButton2);
            this.amT_GroupBox18.CustomGroupBoxColor = System.Drawing.Color.White;
            this.amT_GroupBox18.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.amT_GroupBox18.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.amT_GroupBox18.GroupImage = null;
            this.amT_GroupBox18.GroupTitle = "The Grouper";
            this.amT_GroupBox18.Location = new System.Drawing.Point(-117, 257);
            this.amT_GroupBox18.Name = "amT_GroupBox18";
            this.amT_GroupBox18.PaintGroupBox = false;
            this.amT_GroupBox18.RoundCorners = 10;
            this.amT_GroupBox18.ShadowColor = System.Drawing.Color.DarkGray;
            this.amT_GroupBox18.ShadowControl = false;
            this.amT_GroupBox18.ShadowThickness = 3;
            this.amT_GroupBox18.Size = new System.Drawing.Size(385, 57);
            this.amT_GroupBox18.TabIndex = 18;
            this.amT_GroupBox18.TabStop = false;
            this.amT_GroupBox18.Text = "USB Switch";
            // 
            // amT_RadioButton1
            // 
            this.amT_RadioButton1.AutoSize = true;
            this.amT_RadioButton1.BackColor = System.Drawing.Color.Transparent;
            this.amT_RadioButton1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("amT_RadioButton1.BackgroundImage")));
            this.amT_RadioButton1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.amT_RadioButton1.Font = new System.Drawing.Font("Arial", 9F);
            this.amT_RadioButton1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(82)))), ((int)(((byte)(134)))));
            this.amT_RadioButton1.Location = new System.Drawing.Point(126, 26);
            this.amT_RadioButton1.Name = "amT_RadioButton1";
            this.amT_RadioButton1.Size = new System.Drawing.Size(67, 19);
            this.amT_RadioButton1.TabIndex = 78;
            this.amT_RadioButton1.Text = "USB #2";
            this.amT_RadioButton1.UseVisualStyleBackColor = false;
            // 
            // amT_RadioButton2
            // 
            this.amT_RadioButton2.AutoSize = true;
            this.amT_RadioButton2.BackColor = System.Drawing.Color.Transparent;
            this.amT_RadioButton2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("amT_RadioButton2.BackgroundImage")));
            this.amT_RadioButton2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.amT_RadioButton2.Font = new System.Drawing.Font("Arial", 9F);
            this.amT_RadioButton2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(82)))), ((int)(((byte)(134)))));
            this.amT_RadioButton2.Location = new System.Drawing.Point(26, 26);
            this.amT_RadioButton2.Name = "amT_RadioButton2";
            this.amT_RadioButton2.Size = new System.Drawing.Size(67, 19);
            this.amT_RadioButton2.TabIndex = 79;
            this.amT_RadioButton2.Text = "USB #1";
            this.amT_RadioButton2.UseVisualStyleBackColor = false;
            // 
            // amT_GroupBox5
            // 
            this.amT_GroupBox5.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.amT_GroupBox5.BackgroundGradientColor = System.Drawing.Color.White;
            this.amT_GroupBox5.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.amT_GroupBox5.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(191)))), ((int)(((byte)(217)))));
            this.amT_GroupBox5.BorderThickness = 1F;
            this.amT_GroupBox5.CustomGroupBoxColor = System.Drawing.Color.White;
            this.amT_GroupBox5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.amT_GroupBox5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.amT_GroupBox5.GroupImage = null;
            this.amT_GroupBox5.GroupTitle = "The Grouper";
            this.amT_GroupBox5.Location = new System.Drawing.Point(0, 0);
            this.amT_GroupBox5.Name = "amT_GroupBox5";
            this.amT_GroupBox5.PaintGroupBox = false;
            this.amT_GroupBox5.RoundCorners = 10;
            this.amT_GroupBox5.ShadowColor = System.Drawing.Color.DarkGray;
            this.amT_GroupBox5.ShadowControl = false;
            this.amT_GroupBox5.ShadowThickness = 3;
            this.amT_GroupBox5.Size = new System.Drawing.Size(200, 100);
            this.amT_GroupBox5.TabIndex = 0;
            this.amT_GroupBox5.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Controls.Add(this.amT_GroupBox20, 2, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(200, 100);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // amT_GroupBox20
            // 
            this.amT_GroupBox20.BackgroundColor = System.Drawing.Color.White;
            this.amT_GroupBox20.BackgroundGradientColor = System.Drawing.Color.White;
            this.amT_GroupBox20.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.amT_GroupBox20.BorderColor = System.Drawing.Color.Black;
            this.amT_GroupBox20.BorderThickness = 1F;
            this.amT_GroupBox20.Controls.Add(this.amT_small_Button14);
            this.amT_GroupBox20.CustomGroupBoxColor = System.Drawing.Color.White;
            this.amT_GroupBox20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.amT_GroupBox20.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.amT_GroupBox20.GroupImage = null;
            this.amT_GroupBox20.GroupTitle = "The Grouper";
            this.amT_GroupBox20.Location = new System.Drawing.Point(103, 3);
            this.amT_GroupBox20.Name = "amT_GroupBox20";
            this.amT_GroupBox20.PaintGroupBox = false;
            this.amT_GroupBox20.RoundCorners = 10;
            this.amT_GroupBox20.ShadowColor = System.Drawing.Color.DarkGray;
            this.amT_GroupBox20.ShadowControl = false;
            this.amT_GroupBox20.ShadowThickness = 3;
            this.amT_GroupBox20.Size = new System.Drawing.Size(44, 39);
            this.amT_GroupBox20.TabIndex = 54;
            this.amT_GroupBox20.TabStop = false;
            this.amT_GroupBox20.Text = "Ext 3";
            // 
            // amT_small_Button14
            // 
            this.amT_small_Button14.BackColor = System.Drawing.Color.White;
            this.amT_small_Button14.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("amT_small_Button14.BackgroundImage")));
            this.amT_small_Button14.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.amT_small_Button14.FlatAppearance.BorderSize = 0;
            this.amT_small_Button14.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.amT_small_Button14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.amT_small_Button14.Location = new System.Drawing.Point(8, 16);
            this.amT_small_Button14.Name = "amT_small_Button14";
            this.amT_small_Button14.Size = new System.Drawing.Size(38, 20);
            this.amT_small_Button14.TabIndex = 36;
            this.amT_small_Button14.Text = "On";
            this.amT_small_Button14.UseVisualStyleBackColor = false;
            // 
            // amT_GroupBox7
            // 
            this.amT_GroupBox7.BackgroundColor = System.Drawing.Color.White;
            this.amT_GroupBox7.BackgroundGradientColor = System.Drawing.Color.White;
            this.amT_GroupBox7.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.amT_GroupBox7.BorderColor = System.Drawing.Color.Black;
            this.amT_GroupBox7.BorderThickness = 1F;
            this.amT_GroupBox7.Controls.Add(this.amT_small_Button3);
            this.amT_GroupBox7.CustomGroupBoxColor = System.Drawing.Color.White;
            this.amT_GroupBox7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.amT_GroupBox7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.amT_GroupBox7.GroupImage = null;
            this.amT_GroupBox7.GroupTitle = "The Grouper";
            this.amT_GroupBox7.Location = new System.Drawing.Point(94, 3);
            this.amT_GroupBox7.Name = "amT_GroupBox7";
            this.amT_GroupBox7.PaintGroupBox = false;
            this.amT_GroupBox7.RoundCorners = 10;
            this.amT_GroupBox7.ShadowColor = System.Drawing.Color.DarkGray;
            this.amT_GroupBox7.ShadowControl = false;
            this.amT_GroupBox7.ShadowThickness = 3;
            this.amT_GroupBox7.Size = new System.Drawing.Size(57, 39);
            this.amT_GroupBox7.TabIndex = 53;
            this.amT_GroupBox7.TabStop = false;
            this.amT_GroupBox7.Text = "Ext 2";
            // 
            // amT_small_Button3
            // 
            this.amT_small_Button3.BackColor = System.Drawing.Color.White;
            this.amT_small_Button3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("amT_small_Button3.BackgroundImage")));
            this.amT_small_Button3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.amT_small_Button3.FlatAppearance.BorderSize = 0;
            this.amT_small_Button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.amT_small_Button3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.amT_small_Button3.Location = new System.Drawing.Point(8, 16);
            this.amT_small_Button3.Name = "amT_small_Button3";
            this.amT_small_Button3.Size = new System.Drawing.Size(38, 20);
            this.amT_small_Button3.TabIndex = 36;
            this.amT_small_Button3.Text = "On";
            this.amT_small_Button3.UseVisualStyleBackColor = false;
            // 
            // grpUSBSwitch
            // 
            this.grpUSBSwitch.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.grpUSBSwitch.BackgroundGradientColor = System.Drawing.Color.White;
            this.grpUSBSwitch.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.grpUSBSwitch.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(191)))), ((int)(((byte)(217)))));
            this.grpUSBSwitch.BorderThickness = 1F;
            this.grpUSBSwitch.Controls.Add(this.rdbUsb2);
            this.grpUSBSwitch.Controls.Add(this.rdbUsb1);
            this.grpUSBSwitch.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grpUSBSwitch.Font = new System.Drawing.Font("Arial", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.grpUSBSwitch.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.grpUSBSwitch.GroupImage = null;
            this.grpUSBSwitch.GroupTitle = "The Grouper";
            this.grpUSBSwitch.Location = new System.Drawing.Point(5, 446);
            this.grpUSBSwitch.Margin = new System.Windows.Forms.Padding(5);
            this.grpUSBSwitch.Name = "grpUSBSwitch";
            this.grpUSBSwitch.PaintGroupBox = false;
            this.grpUSBSwitch.RoundCorners = 10;
            this.grpUSBSwitch.ShadowColor = System.Drawing.Color.DarkGray;
            this.grpUSBSwitch.ShadowControl = false;
            this.grpUSBSwitch.ShadowThickness = 3;
            this.grpUSBSwitch.Size = new System.Drawing.Size(403, 45);
            this.grpUSBSwitch.TabIndex = 18;
            this.grpUSBSwitch.TabStop = false;
            this.grpUSBSwitch.Text = "USB Switch";
            // 
            // rdbUsb2
            // 
            this.rdbUsb2.AutoSize = true;
            this.rdbUsb2.BackColor = System.Drawing.Color.Transparent;
            this.rdbUsb2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rdbUsb2.BackgroundImage")));
            this.rdbUsb2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.rdbUsb2.Font = new System.Drawing.Font("Arial", 9F);
            this.rdbUsb2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(82)))), ((int)(((byte)(134)))));
            this.rdbUsb2.Location = new System.Drawing.Point(122, 19);
            this.rdbUsb2.Name = "rdbUsb2";
            this.rdbUsb2.Size = new System.Drawing.Size(67, 19);
            this.rdbUsb2.TabIndex = 78;
            this.rdbUsb2.Text = "USB #2";
            this.rdbUsb2.UseVisualStyleBackColor = false;
            this.rdbUsb2.CheckedChanged += new System.EventHandler(this.usb2_RadioButton_CheckedChanged);
            // 
            // rdbUsb1
            // 
            this.rdbUsb1.AutoSize = true;
            this.rdbUsb1.BackColor = System.Drawing.Color.Transparent;
            this.rdbUsb1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rdbUsb1.BackgroundImage")));
            this.rdbUsb1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.rdbUsb1.Checked = true;
            this.rdbUsb1.Font = new System.Drawing.Font("Arial", 9F);
            this.rdbUsb1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(82)))), ((int)(((byte)(134)))));
            this.rdbUsb1.Location = new System.Drawing.Point(26, 19);
            this.rdbUsb1.Name = "rdbUsb1";
            this.rdbUsb1.Size = new System.Drawing.Size(67, 19);
            this.rdbUsb1.TabIndex = 79;
            this.rdbUsb1.TabStop = true;
            this.rdbUsb1.Text = "USB #1";
            this.rdbUsb1.UseVisualStyleBackColor = false;
            this.rdbUsb1.CheckedChanged += new System.EventHandler(this.usb1_RadioButton_CheckedChanged);
            // 
            // grpExtenrnals
            // 
            this.grpExtenrnals.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpExtenrnals.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.grpExtenrnals.BackgroundGradientColor = System.Drawing.Color.White;
            this.grpExtenrnals.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.grpExtenrnals.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(191)))), ((int)(((byte)(217)))));
            this.grpExtenrnals.BorderThickness = 1F;
            this.grpExtenrnals.Controls.Add(this.extInfoLabel);
            this.grpExtenrnals.Controls.Add(this.tblExt);
            this.grpExtenrnals.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grpExtenrnals.Font = new System.Drawing.Font("Arial", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.grpExtenrnals.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.grpExtenrnals.GroupImage = null;
            this.grpExtenrnals.GroupTitle = "The Grouper";
            this.grpExtenrnals.Location = new System.Drawing.Point(5, 68);
            this.grpExtenrnals.Margin = new System.Windows.Forms.Padding(5);
            this.grpExtenrnals.Name = "grpExtenrnals";
            this.grpExtenrnals.PaintGroupBox = false;
            this.grpExtenrnals.RoundCorners = 10;
            this.grpExtenrnals.ShadowColor = System.Drawing.Color.DarkGray;
            this.grpExtenrnals.ShadowControl = false;
            this.grpExtenrnals.ShadowThickness = 3;
            this.grpExtenrnals.Size = new System.Drawing.Size(403, 294);
            this.grpExtenrnals.TabIndex = 19;
            this.grpExtenrnals.TabStop = false;
            this.grpExtenrnals.Text = "Extensions";
            // 
            // extInfoLabel
            // 
            this.extInfoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.extInfoLabel.BackColor = System.Drawing.Color.Transparent;
            this.extInfoLabel.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.extInfoLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(82)))), ((int)(((byte)(134)))));
            this.extInfoLabel.Location = new System.Drawing.Point(0, 225);
            this.extInfoLabel.Name = "extInfoLabel";
            this.extInfoLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.extInfoLabel.Size = new System.Drawing.Size(100, 66);
            this.extInfoLabel.TabIndex = 55;
            this.extInfoLabel.Text = "This {0}th extension needs an addtional external relay. \nFor more details please" +
                " contact APS team.";
            this.extInfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.extInfoLabel.UseCompatibleTextRendering = true;
            this.extInfoLabel.Visible = false;
            // 
            // tblExt
            // 
            this.tblExt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tblExt.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.tblExt.ColumnCount = 5;
            this.tblExt.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblExt.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblExt.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblExt.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblExt.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblExt.Location = new System.Drawing.Point(19, 18);
            this.tblExt.Name = "tblExt";
            this.tblExt.RowCount = 4;
            this.tblExt.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblExt.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblExt.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblExt.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblExt.Size = new System.Drawing.Size(370, 270);
            this.tblExt.TabIndex = 52;
            // 
            // grpPowerSource
            // 
            this.grpPowerSource.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.grpPowerSource.BackgroundGradientColor = System.Drawing.Color.White;
            this.grpPowerSource.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.grpPowerSource.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(191)))), ((int)(((byte)(217)))));
            this.grpPowerSource.BorderThickness = 1F;
            this.grpPowerSource.Controls.Add(this.tableLayoutPanel3);
            this.grpPowerSource.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grpPowerSource.Font = new System.Drawing.Font("Arial", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.grpPowerSource.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.grpPowerSource.GroupImage = null;
            this.grpPowerSource.GroupTitle = "The Grouper";
            this.grpPowerSource.Location = new System.Drawing.Point(5, 372);
            this.grpPowerSource.Margin = new System.Windows.Forms.Padding(5);
            this.grpPowerSource.Name = "grpPowerSource";
            this.grpPowerSource.PaintGroupBox = false;
            this.grpPowerSource.RoundCorners = 10;
            this.grpPowerSource.ShadowColor = System.Drawing.Color.DarkGray;
            this.grpPowerSource.ShadowControl = false;
            this.grpPowerSource.ShadowThickness = 3;
            this.grpPowerSource.Size = new System.Drawing.Size(403, 64);
            this.grpPowerSource.TabIndex = 17;
            this.grpPowerSource.TabStop = false;
            this.grpPowerSource.Text = "Power Source";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 9;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel3.Controls.Add(this.btnAC, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.btnACDC, 3, 0);
            this.tableLayoutPanel3.Controls.Add(this.btnDC, 5, 0);
            this.tableLayoutPanel3.Controls.Add(this.btnG3, 7, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(4, 19);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(391, 35);
            this.tableLayoutPanel3.TabIndex = 5;
            // 
            // btnAC
            // 
            this.btnAC.BackColor = System.Drawing.Color.White;
            this.btnAC.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAC.BackgroundImage")));
            this.btnAC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnAC.Checked = false;
            this.btnAC.FlatAppearance.BorderSize = 0;
            this.btnAC.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnAC.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnAC.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnAC.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnAC.Image = global::APS_UI.Properties.Resources.AC;
            this.btnAC.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAC.Location = new System.Drawing.Point(23, 3);
            this.btnAC.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
            this.btnAC.Name = "btnAC";
            this.btnAC.Size = new System.Drawing.Size(70, 25);
            this.btnAC.TabIndex = 1;
            this.btnAC.Text = "AC  ";
            this.btnAC.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnAC.UseVisualStyleBackColor = true;
            this.btnAC.Click += new System.EventHandler(this.btnAC_Click);
            // 
            // btnACDC
            // 
            this.btnACDC.BackColor = System.Drawing.Color.White;
            this.btnACDC.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnACDC.BackgroundImage")));
            this.btnACDC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnACDC.Checked = false;
            this.btnACDC.FlatAppearance.BorderSize = 0;
            this.btnACDC.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnACDC.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnACDC.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnACDC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnACDC.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnACDC.Image = global::APS_UI.Properties.Resources.ACDC;
            this.btnACDC.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnACDC.Location = new System.Drawing.Point(119, 3);
            this.btnACDC.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
            this.btnACDC.Name = "btnACDC";
            this.btnACDC.Size = new System.Drawing.Size(70, 25);
            this.btnACDC.TabIndex = 2;
            this.btnACDC.Text = "ACDC  ";
            this.btnACDC.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnACDC.UseVisualStyleBackColor = true;
            this.btnACDC.Click += new System.EventHandler(this.btnACDC_Click);
            // 
            // btnDC
            // 
            this.btnDC.BackColor = System.Drawing.Color.White;
            this.btnDC.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDC.BackgroundImage")));
            this.btnDC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnDC.Checked = false;
            this.btnDC.FlatAppearance.BorderSize = 0;
            this.btnDC.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnDC.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnDC.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnDC.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnDC.Image = global::APS_UI.Properties.Resources.DC;
            this.btnDC.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDC.Location = new System.Drawing.Point(215, 3);
            this.btnDC.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
            this.btnDC.Name = "btnDC";
            this.btnDC.Size = new System.Drawing.Size(70, 25);
            this.btnDC.TabIndex = 3;
            this.btnDC.Text = "DC  ";
            this.btnDC.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnDC.UseVisualStyleBackColor = true;
            this.btnDC.Click += new System.EventHandler(this.btnDC_Click);
            // 
            // btnG3
            // 
            this.btnG3.BackColor = System.Drawing.Color.White;
            this.btnG3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnG3.BackgroundImage")));
            this.btnG3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnG3.Checked = false;
            this.btnG3.FlatAppearance.BorderSize = 0;
            this.btnG3.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnG3.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnG3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnG3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnG3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnG3.Image = global::APS_UI.Properties.Resources.G3;
            this.btnG3.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnG3.Location = new System.Drawing.Point(311, 3);
            this.btnG3.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
            this.btnG3.Name = "btnG3";
            this.btnG3.Size = new System.Drawing.Size(70, 25);
            this.btnG3.TabIndex = 4;
            this.btnG3.Text = "G3  ";
            this.btnG3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnG3.UseVisualStyleBackColor = true;
            this.btnG3.Click += new System.EventHandler(this.btnG3_Click);
            // 
            // grpPowerOperations
            // 
            this.grpPowerOperations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPowerOperations.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.grpPowerOperations.BackgroundGradientColor = System.Drawing.Color.White;
            this.grpPowerOperations.BackgroundGradientMode = AMT_SW_GUI.AMT_GroupBox.GroupBoxGradientMode.None;
            this.grpPowerOperations.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(191)))), ((int)(((byte)(217)))));
            this.grpPowerOperations.BorderThickness = 1F;
            this.grpPowerOperations.Controls.Add(this.tableLayoutPanel4);
            this.grpPowerOperations.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grpPowerOperations.Font = new System.Drawing.Font("Arial", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.grpPowerOperations.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(86)))), ((int)(((byte)(137)))));
            this.grpPowerOperations.GroupImage = null;
            this.grpPowerOperations.GroupTitle = "The Grouper";
            this.grpPowerOperations.Location = new System.Drawing.Point(5, 5);
            this.grpPowerOperations.Margin = new System.Windows.Forms.Padding(5);
            this.grpPowerOperations.Name = "grpPowerOperations";
            this.grpPowerOperations.PaintGroupBox = false;
            this.grpPowerOperations.RoundCorners = 10;
            this.grpPowerOperations.ShadowColor = System.Drawing.Color.DarkGray;
            this.grpPowerOperations.ShadowControl = false;
            this.grpPowerOperations.ShadowThickness = 3;
            this.grpPowerOperations.Size = new System.Drawing.Size(403, 53);
            this.grpPowerOperations.TabIndex = 16;
            this.grpPowerOperations.TabStop = false;
            this.grpPowerOperations.Text = "Power Operations";
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel4.ColumnCount = 9;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel4.Controls.Add(this.btnPower, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnStrongPower, 7, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnCMOS, 5, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnReset, 3, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(6, 18);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(391, 29);
            this.tableLayoutPanel4.TabIndex = 4;
            // 
            // btnPower
            // 
            this.btnPower.BackColor = System.Drawing.Color.White;
            this.btnPower.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPower.BackgroundImage")));
            this.btnPower.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnPower.CanBeWide = false;
            this.btnPower.FlatAppearance.BorderSize = 0;
            this.btnPower.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnPower.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnPower.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPower.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnPower.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnPower.Location = new System.Drawing.Point(8, 3);
            this.btnPower.Name = "btnPower";
            this.btnPower.Size = new System.Drawing.Size(75, 22);
            this.btnPower.TabIndex = 0;
            this.btnPower.Text = "Power On";
            this.btnPower.UseVisualStyleBackColor = true;
            this.btnPower.Click += new System.EventHandler(this.btnPower_Click);
            // 
            // btnStrongPower
            // 
            this.btnStrongPower.BackColor = System.Drawing.Color.White;
            this.btnStrongPower.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnStrongPower.BackgroundImage")));
            this.btnStrongPower.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnStrongPower.FlatAppearance.BorderSize = 0;
            this.btnStrongPower.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnStrongPower.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnStrongPower.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnStrongPower.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnStrongPower.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnStrongPower.Location = new System.Drawing.Point(266, 3);
            this.btnStrongPower.Name = "btnStrongPower";
            this.btnStrongPower.Size = new System.Drawing.Size(115, 22);
            this.btnStrongPower.TabIndex = 3;
            this.btnStrongPower.Text = "Unconditional Power";
            this.btnStrongPower.UseVisualStyleBackColor = true;
            this.btnStrongPower.Click += new System.EventHandler(this.btnStrongPower_Click);
            // 
            // btnCMOS
            // 
            this.btnCMOS.BackColor = System.Drawing.Color.White;
            this.btnCMOS.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCMOS.BackgroundImage")));
            this.btnCMOS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCMOS.CanBeWide = false;
            this.btnCMOS.FlatAppearance.BorderSize = 0;
            this.btnCMOS.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnCMOS.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnCMOS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCMOS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnCMOS.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnCMOS.Location = new System.Drawing.Point(180, 3);
            this.btnCMOS.Name = "btnCMOS";
            this.btnCMOS.Size = new System.Drawing.Size(75, 22);
            this.btnCMOS.TabIndex = 2;
            this.btnCMOS.Text = "Clear CMOS";
            this.btnCMOS.UseVisualStyleBackColor = true;
            this.btnCMOS.Click += new System.EventHandler(this.btnCMOS_Click);
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.Color.White;
            this.btnReset.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnReset.BackgroundImage")));
            this.btnReset.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnReset.CanBeWide = false;
            this.btnReset.FlatAppearance.BorderSize = 0;
            this.btnReset.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnReset.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnReset.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.btnReset.Location = new System.Drawing.Point(94, 3);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 22);
            this.btnReset.TabIndex = 1;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.grpUSBSwitch, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.grpPowerOperations, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.grpPowerSource, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.grpExtenrnals, 0, 1);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(9, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 4;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(413, 500);
            this.tableLayoutPanel2.TabIndex = 80;
            // 
            // UCGeneralTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "UCGeneralTab";
            this.Size = new System.Drawing.Size(430, 500);
            this.amT_GroupBox18.ResumeLayout(false);
            this.amT_GroupBox18.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.amT_GroupBox20.ResumeLayout(false);
            this.amT_GroupBox7.ResumeLayout(false);
            this.grpUSBSwitch.ResumeLayout(false);
            this.grpUSBSwitch.PerformLayout();
            this.grpExtenrnals.ResumeLayout(false);
            this.grpPowerSource.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.grpPowerOperations.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        #region Component Designer Objects

        /// <summary>
        /// Required designer variable to insert new componnents of this component
        /// </summary>
        private AMT_SW_GUI.AMT_GroupBox amT_GroupBox18;
        private AMT_SW_GUI.AMT_RadioButton amT_RadioButton1;
        private AMT_SW_GUI.AMT_RadioButton amT_RadioButton2;
        private AMT_SW_GUI.AMT_GroupBox amT_GroupBox5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private AMT_SW_GUI.AMT_GroupBox amT_GroupBox20;
        private AMT_SW_GUI.AMT_small_Button amT_small_Button14;
        private AMT_SW_GUI.AMT_GroupBox amT_GroupBox7;
        private AMT_SW_GUI.AMT_small_Button amT_small_Button3;
        private AMT_SW_GUI.AMT_GroupBox grpUSBSwitch;
        private AMT_SW_GUI.AMT_RadioButton rdbUsb2;
        private AMT_SW_GUI.AMT_RadioButton rdbUsb1;
        private AMT_SW_GUI.AMT_GroupBox grpExtenrnals;
        private System.Windows.Forms.TableLayoutPanel tblExt;
        private AMT_SW_GUI.AMT_GroupBox grpPowerSource;
        private AMT_SW_GUI.AMT_CheckedButton btnG3;
        private AMT_SW_GUI.AMT_CheckedButton btnDC;
        private AMT_SW_GUI.AMT_CheckedButton btnAC;
        private AMT_SW_GUI.AMT_CheckedButton btnACDC;
        private AMT_SW_GUI.AMT_GroupBox grpPowerOperations;
        private AMT_SW_GUI.AMT_InnerButton btnCMOS;
        private AMT_SW_GUI.AMT_WideInnerButton btnStrongPower;
        private AMT_SW_GUI.AMT_InnerButton btnReset;
        private AMT_SW_GUI.AMT_InnerButton btnPower;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Label extInfoLabel;

        #endregion
    }

}
