/*
 * Provides a Windows Forms control for setting up and using a serial port. Combo boxes hold the
 * port, baud rate, parity, data bits, stop bits, flow control, instrument and model, and a rich
 * text box and a send box carry the data. The owner fills the instrument lists through the
 * getters, then calls SetDefaults and LoadControl. It reads the settings either as one
 * tab-separated string from GetPortData or one control at a time from GetCurrentControl. Open,
 * Close and Send clicks and instrument changes all reach the owner through the single ButtonClick
 * event, and AllowFunctionsOrChanges switches which controls can be used.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CommonSettings;
using ControlBase;

namespace ControlLib
{
	/// <summary>
	/// Summary description for DtrPor.
	/// </summary>
	public class DtrPor : System.Windows.Forms.UserControl
	{
        // layout of the control:
        //          A10
        //            COM Port, Baud Rate, Parity, Data bits, Stop bits,
        //            Flow Control, Instrument, Model, Receive Wait
        //
        //          B20
        //            Receive Data Text Box, Send Data Text box
        //                    

		private MCUserControl   UC;
		private System.Windows.Forms.GroupBox DtrPor_gbA10;
		private System.Windows.Forms.GroupBox DtrPor_gbB20;
		private System.Windows.Forms.Label    DtrPor_labelFlowControl;
		private System.Windows.Forms.ComboBox cmbFlowControl;
		private System.Windows.Forms.Label    DtrPor_labelComPort;
		private System.Windows.Forms.ComboBox cmbPortName;
		private System.Windows.Forms.Label    DtrPor_labelStopBits;
		private System.Windows.Forms.ComboBox cmbBaudRate;
		private System.Windows.Forms.ComboBox cmbStopBits;
		private System.Windows.Forms.Label    DtrPor_labelBaudRate;
		private System.Windows.Forms.Label    DtrPor_labelDataBits;
		private System.Windows.Forms.ComboBox cmbParity;
		private System.Windows.Forms.ComboBox cmbDataBits;
		private System.Windows.Forms.Label    DtrPor_labelParity;
		private System.Windows.Forms.CheckBox DtrPor_cbShowData;
		/// <summary>
		/// Hidden in the designer along with both of its radio buttons, so the Text or Hex mode is
		/// set from code, not by the user.
		/// </summary>
		private System.Windows.Forms.GroupBox DtrPor_gbMode;
		private System.Windows.Forms.RadioButton DtrPor_rbB10;
		private System.Windows.Forms.RadioButton DtrPor_rbB20;
		private System.Windows.Forms.RichTextBox DtrPor_rtfReceiveData;
		private System.Windows.Forms.Label  DtrPor_labelSend;
		private System.Windows.Forms.Button DtrPor_btnSend;
		private System.Windows.Forms.Button btnOpenPort;
		/// <summary>
		/// Raised for clicks on Open Port, Close Port and Send, and for instrument selection
		/// changes; subscribers tell the source apart by the sender argument.
		/// </summary>
		public event EventHandler ButtonClick;
        private System.Windows.Forms.Label    DtrPor_labelReceiveWait;
        private DelayTextBox                  DtrPor_tbReceiveWait;
        private DelayTextBox                  DtrPor_tbSendData;
		private System.Windows.Forms.ComboBox cmbInstrumentModel;
		private System.Windows.Forms.ComboBox cmbInstrument;
		private System.Windows.Forms.Label    DtrPor_labelModel;
		private System.Windows.Forms.Label    DtrPor_labelInstrument;
		private System.Windows.Forms.Button   btnClosePort;
		/// <summary>
		/// When checked, AllowFunctionsOrChanges keeps Send disabled whatever state is asked for,
		/// and IsInstrumentDisabled reports it to the owner.
		/// </summary>
		private System.Windows.Forms.CheckBox DtrPor_cbInstrumentDisabled;
		private System.Windows.Forms.CheckBox DtrPor_cbManualClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Builds the designer controls first, because the port list filled below needs cmbPortName
		/// to exist.
		/// </summary>
		public DtrPor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            UC = new MCUserControl(this);

            // Port names run from COM1 to COM256: index i gives COM{i+1}, so 0 becomes COM1 and
            // 255 becomes COM256.
            object[] buff = new object[256];
            for (int i=0; i<256; i++)
            {
                    buff[i] = string.Format("COM{0}", i+1);
            }
			cmbPortName.Items.AddRange(buff);
		}

        //
        //  External interface to UserControl  
        //  Get component references ---------------------------------------
        //
		public void LoadControl()
		{
			// rbB10 and rbB20 share the gbMode container, so checking Text here leaves Hex
			// unchecked.
			DtrPor_rbB10.Checked = true;                       // note: Text is the default
		}

		public void UnLoadControl()
		{
		}

        //
        //  External interface to UserControl  
        //  Set Defaults  --------------------------------------------------
        //
        /// <summary>
        /// initialize control
        /// </summary>
        public void SetDefaults()
        {
            // An empty port name is taken to mean no saved settings, so every field gets a
            // default. Each default text matches an item already in its DropDownList combo, for
            // example 4800 in the baud list.
            if (String.IsNullOrEmpty(cmbPortName.Text))
            {
                cmbPortName.Text                = "COM1";
                cmbBaudRate.Text                = "4800";
				cmbParity.Text                  = "None";
				cmbDataBits.Text                = "8";
				cmbStopBits.Text                = "1";
				cmbFlowControl.Text             = "Hardware";
                DtrPor_tbReceiveWait.Text       = "10";
                // Needs at least five instrument items, which the owner adds through
                // GetInstrumentCombo before this call; with fewer items the ComboBox throws
                // ArgumentOutOfRangeException. Changing the index also raises
                // SelectedIndexChanged, so ButtonClick fires with cmbInstrument as sender.
                cmbInstrument.SelectedIndex     = 4;
                DtrPor_rbB10.Checked            = true;
                DtrPor_cbShowData.Checked       = true;
                DtrPor_cbManualClose.Checked    = false;
            }
            else
            {
                // When a port is already set, only a missing receive wait triggers a repair, and
                // then Show Data and Text mode are reset as well; all other fields are kept.
                if (string.IsNullOrEmpty(DtrPor_tbReceiveWait.Text))
                {
                    DtrPor_tbReceiveWait.Text   = "10";
                    DtrPor_cbShowData.Checked   = true;
                    DtrPor_rbB10.Checked        = true;
                }
            }
        }
        /// <summary>
        /// Get the port settings for the Log file
        /// </summary>
        /// <returns>the port settings as tab separated name:value pairs</returns>
        public string GetPortData()
        {
            string getData;
            // With the defaults this gives port:COM1, baud:4800, parity:None, databits:8,
            // stopbits:1, flowcontrol:Hardware, receivewait:10, instrumentdisabled:False and
            // manualclose:False. The pairs are joined by tabs with no trailing tab; instrument and
            // model are not included.
            getData = "port:"   + cmbPortName.Text           + "\t" +
                      "baud:"   + cmbBaudRate.Text           + "\t" +
                      "parity:" + cmbParity.Text             + "\t" +
                      "databits:" + cmbDataBits.Text         + "\t" +
                      "stopbits:" + cmbStopBits.Text         + "\t" +
                      "flowcontrol:" + cmbFlowControl.Text   + "\t" +
                      "receivewait:" + DtrPor_tbReceiveWait.Text       + "\t" +
                      "instrumentdisabled:" + DtrPor_cbInstrumentDisabled.Checked.ToString() + "\t" +
                      "manualclose:"      + DtrPor_cbManualClose.Checked.ToString();
      
            return getData;
        }
        /// <summary>
        /// parse the control properties by the index number
        /// </summary>
        /// <param name="ix">control number</param>
        /// <returns>reference to the control</returns>
        public virtual Control GetCurrentControl(int ix)
        {
            // Numbers 1 to 8 follow the tab order of the A10 group (TabIndex plus one), and 9 to
            // 15 cover the receive wait, the two mode buttons, Show Data, the send text and the
            // two check boxes. Any other number returns null, so callers must check the result.
            // Because the method is virtual, a derived control may remap the numbers.
            Control c = null;
            switch(ix)
            {
                case 1:
                    c = cmbPortName;          // ix = 1
                    break;
                case 2:
                    c = cmbBaudRate;          // ix = 2
                    break;
                case 3:
                    c = cmbParity;            // ix = 3
                    break;
                case 4:
                    c = cmbDataBits;          // ix = 4
                    break;
                case 5:
                    c = cmbStopBits;          // ix = 5
                    break;
                case 6:
                    c = cmbFlowControl;       // ix = 6
                    break;
                case 7:
                    c = cmbInstrument;        // ix = 7
                    break;
                case 8:
                    c = cmbInstrumentModel;   // ix = 8
                    break;
                case 9:
                    c = DtrPor_tbReceiveWait;   // ix = 9
                    break;
                case 10:
                    c = DtrPor_rbB10;           // ix = 10
                    break;
                case 11:
                    c = DtrPor_rbB20;           // ix = 11
                    break;
                case 12:
                    c = DtrPor_cbShowData;      // ix = 12
                    break;
                case 13:
                    c = DtrPor_tbSendData;      // ix = 13
                    break;
                case 14:
                    c = DtrPor_cbInstrumentDisabled; // ix=14
                    break;
                case 15:
                    c = DtrPor_cbManualClose; // ix = 15
                    break;
            }
            return c;
        }
        /// <summary>
        /// returns the instrument combo box so the owner can fill it
        /// </summary>
        public System.Windows.Forms.ComboBox GetInstrumentCombo()
        {
            return cmbInstrument;
        }
        public System.Windows.Forms.ComboBox GetInstrumentModelCombo()
        {
            return cmbInstrumentModel;
        }
        //
        //  External interface to UserControl  return the receive data box
        // ---------------------------------------------------------------
        //
        public System.Windows.Forms.RichTextBox GetDataLog()
        {
            // Hands out the receive box itself rather than its text, so the caller works on the
            // live control.
            return DtrPor_rtfReceiveData;
        }
        //
        //  External interface to UserControl
        //  Show Data is a user declared option.
        //
        public bool ShowData()
        {
            return DtrPor_cbShowData.Checked;
        }
        //
        //  External interface to UserControl
        //
        public bool IsInstrumentDisabled() 
        {
            return DtrPor_cbInstrumentDisabled.Checked;
        }
        //
        //  External interface to UserControl: Enable controls for open, close, settings
        //
        public void AllowFunctionsOrChanges(bool enable)
        {
            // only go to button status as an override
            if (!enable)
            {
                // When enable is false and the instrument is disabled, only Send is turned off,
                // and the settings group and Open Port keep their current state. Otherwise Send is
                // turned on while the settings group and Open Port are locked, so settings cannot
                // change while sending is possible.
                if (DtrPor_cbInstrumentDisabled.Checked)
                {
                    DtrPor_btnSend.Enabled = false;                 // don't send 
                }
                else
                {
                    DtrPor_btnSend.Enabled = !enable;               
                    DtrPor_gbA10.Enabled = enable;
                    btnOpenPort.Enabled = enable;
                }

            }
            else
            {
                // When enable is true, Open Port is on unless Instrument Disabled is checked, and
                // Send is off in both cases. The settings group is enabled either way. Close Port
                // is not changed anywhere in this method.
                if (DtrPor_cbInstrumentDisabled.Checked)
                {
                    btnOpenPort.Enabled = false;
                    DtrPor_btnSend.Enabled = false;
                }
                else
                {
                    btnOpenPort.Enabled = enable;
                    DtrPor_btnSend.Enabled = !enable;
                }
                DtrPor_gbA10.Enabled = enable;
            }
        }
        /// <summary>
        /// passes the click of the open, close and send buttons on to the owner
        /// </summary>
        private void DtrPor_Button_Click(System.Object sender, System.EventArgs e)
        {
            // Open, Close and Send all route here, so the event carries the clicked button as
            // sender; with no subscribers the click is dropped.
            if (ButtonClick != null) ButtonClick(sender, e);
        }

        private void cmbInstrument_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Passes fresh EventArgs rather than e, so the owner sees the combo as sender through
            // the same event used for button clicks.
            if (ButtonClick != null) ButtonClick(sender, new EventArgs());
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Nothing in the designer code assigns components, so it stays null here and only base
            // disposal runs unless something else fills it.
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
            this.DtrPor_gbA10 = new System.Windows.Forms.GroupBox();
            this.DtrPor_cbManualClose = new System.Windows.Forms.CheckBox();
            this.DtrPor_cbInstrumentDisabled = new System.Windows.Forms.CheckBox();
            this.cmbInstrumentModel = new System.Windows.Forms.ComboBox();
            this.cmbInstrument = new System.Windows.Forms.ComboBox();
            this.DtrPor_labelModel = new System.Windows.Forms.Label();
            this.DtrPor_labelInstrument = new System.Windows.Forms.Label();
            this.DtrPor_tbReceiveWait = new ControlLib.DelayTextBox();
            this.DtrPor_labelReceiveWait = new System.Windows.Forms.Label();
            this.DtrPor_labelFlowControl = new System.Windows.Forms.Label();
            this.cmbFlowControl = new System.Windows.Forms.ComboBox();
            this.DtrPor_labelComPort = new System.Windows.Forms.Label();
            this.cmbPortName = new System.Windows.Forms.ComboBox();
            this.DtrPor_labelStopBits = new System.Windows.Forms.Label();
            this.cmbBaudRate = new System.Windows.Forms.ComboBox();
            this.cmbStopBits = new System.Windows.Forms.ComboBox();
            this.DtrPor_labelBaudRate = new System.Windows.Forms.Label();
            this.DtrPor_labelDataBits = new System.Windows.Forms.Label();
            this.cmbParity = new System.Windows.Forms.ComboBox();
            this.cmbDataBits = new System.Windows.Forms.ComboBox();
            this.DtrPor_labelParity = new System.Windows.Forms.Label();
            this.btnOpenPort = new System.Windows.Forms.Button();
            this.DtrPor_gbB20 = new System.Windows.Forms.GroupBox();
            this.DtrPor_tbSendData = new ControlLib.DelayTextBox();
            this.DtrPor_cbShowData = new System.Windows.Forms.CheckBox();
            this.DtrPor_gbMode = new System.Windows.Forms.GroupBox();
            this.DtrPor_rbB10 = new System.Windows.Forms.RadioButton();
            this.DtrPor_rbB20 = new System.Windows.Forms.RadioButton();
            this.DtrPor_rtfReceiveData = new System.Windows.Forms.RichTextBox();
            this.DtrPor_labelSend = new System.Windows.Forms.Label();
            this.DtrPor_btnSend = new System.Windows.Forms.Button();
            this.btnClosePort = new System.Windows.Forms.Button();
            this.DtrPor_gbA10.SuspendLayout();
            this.DtrPor_gbB20.SuspendLayout();
            this.DtrPor_gbMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // DtrPor_gbA10
            // 
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_cbManualClose);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_cbInstrumentDisabled);
            this.DtrPor_gbA10.Controls.Add(this.cmbInstrumentModel);
            this.DtrPor_gbA10.Controls.Add(this.cmbInstrument);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelModel);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelInstrument);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_tbReceiveWait);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelReceiveWait);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelFlowControl);
            this.DtrPor_gbA10.Controls.Add(this.cmbFlowControl);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelComPort);
            this.DtrPor_gbA10.Controls.Add(this.cmbPortName);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelStopBits);
            this.DtrPor_gbA10.Controls.Add(this.cmbBaudRate);
            this.DtrPor_gbA10.Controls.Add(this.cmbStopBits);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelBaudRate);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelDataBits);
            this.DtrPor_gbA10.Controls.Add(this.cmbParity);
            this.DtrPor_gbA10.Controls.Add(this.cmbDataBits);
            this.DtrPor_gbA10.Controls.Add(this.DtrPor_labelParity);
            this.DtrPor_gbA10.Location = new System.Drawing.Point(4, -1);
            this.DtrPor_gbA10.Name = "DtrPor_gbA10";
            this.DtrPor_gbA10.Size = new System.Drawing.Size(475, 142);
            this.DtrPor_gbA10.TabIndex = 0;
            this.DtrPor_gbA10.TabStop = false;
            this.DtrPor_gbA10.Text = "A10";
            // 
            // DtrPor_cbManualClose
            // 
            this.DtrPor_cbManualClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrPor_cbManualClose.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.DtrPor_cbManualClose.Location = new System.Drawing.Point(166, 114);
            this.DtrPor_cbManualClose.Name = "DtrPor_cbManualClose";
            this.DtrPor_cbManualClose.Size = new System.Drawing.Size(108, 21);
            this.DtrPor_cbManualClose.TabIndex = 9;
            this.DtrPor_cbManualClose.Text = "Manual Close";
            this.DtrPor_cbManualClose.UseVisualStyleBackColor = true;
            // 
            // DtrPor_cbInstrumentDisabled
            // 
            this.DtrPor_cbInstrumentDisabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrPor_cbInstrumentDisabled.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.DtrPor_cbInstrumentDisabled.Location = new System.Drawing.Point(24, 115);
            this.DtrPor_cbInstrumentDisabled.Name = "DtrPor_cbInstrumentDisabled";
            this.DtrPor_cbInstrumentDisabled.Size = new System.Drawing.Size(125, 21);
            this.DtrPor_cbInstrumentDisabled.TabIndex = 8;
            this.DtrPor_cbInstrumentDisabled.Text = "Instrument Disabled";
            this.DtrPor_cbInstrumentDisabled.UseVisualStyleBackColor = true;
            // 
            // cmbInstrumentModel
            // 
            this.cmbInstrumentModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInstrumentModel.FormattingEnabled = true;
            this.cmbInstrumentModel.Location = new System.Drawing.Point(87, 87);
            this.cmbInstrumentModel.Name = "cmbInstrumentModel";
            this.cmbInstrumentModel.Size = new System.Drawing.Size(203, 21);
            this.cmbInstrumentModel.TabIndex = 7;
            // 
            // cmbInstrument
            // 
            this.cmbInstrument.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInstrument.FormattingEnabled = true;
            this.cmbInstrument.Location = new System.Drawing.Point(87, 60);
            this.cmbInstrument.Name = "cmbInstrument";
            this.cmbInstrument.Size = new System.Drawing.Size(203, 21);
            this.cmbInstrument.TabIndex = 6;
            this.cmbInstrument.SelectedIndexChanged += new System.EventHandler(this.cmbInstrument_SelectedIndexChanged);
            // 
            // DtrPor_labelModel
            // 
            this.DtrPor_labelModel.AutoSize = true;
            this.DtrPor_labelModel.Location = new System.Drawing.Point(9, 90);
            this.DtrPor_labelModel.Name = "DtrPor_labelModel";
            this.DtrPor_labelModel.Size = new System.Drawing.Size(36, 13);
            this.DtrPor_labelModel.TabIndex = 26;
            this.DtrPor_labelModel.Text = "Model";
            // 
            // DtrPor_labelInstrument
            // 
            this.DtrPor_labelInstrument.AutoSize = true;
            this.DtrPor_labelInstrument.Location = new System.Drawing.Point(9, 64);
            this.DtrPor_labelInstrument.Name = "DtrPor_labelInstrument";
            this.DtrPor_labelInstrument.Size = new System.Drawing.Size(56, 13);
            this.DtrPor_labelInstrument.TabIndex = 25;
            this.DtrPor_labelInstrument.Text = "Instrument";
            // 
            // DtrPor_tbReceiveWait
            // 
            this.DtrPor_tbReceiveWait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrPor_tbReceiveWait.HideOnEnter = false;
            this.DtrPor_tbReceiveWait.Location = new System.Drawing.Point(402, 114);
            this.DtrPor_tbReceiveWait.Name = "DtrPor_tbReceiveWait";
            this.DtrPor_tbReceiveWait.Size = new System.Drawing.Size(57, 20);
            this.DtrPor_tbReceiveWait.TabIndex = 10;
            this.DtrPor_tbReceiveWait.UpperCase = false;
            // 
            // DtrPor_labelReceiveWait
            // 
            this.DtrPor_labelReceiveWait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrPor_labelReceiveWait.AutoSize = true;
            this.DtrPor_labelReceiveWait.Location = new System.Drawing.Point(290, 116);
            this.DtrPor_labelReceiveWait.Name = "DtrPor_labelReceiveWait";
            this.DtrPor_labelReceiveWait.Size = new System.Drawing.Size(105, 13);
            this.DtrPor_labelReceiveWait.TabIndex = 24;
            this.DtrPor_labelReceiveWait.Text = "Receive Wait (Secs)";
            // 
            // DtrPor_labelFlowControl
            // 
            this.DtrPor_labelFlowControl.AutoSize = true;
            this.DtrPor_labelFlowControl.Location = new System.Drawing.Point(367, 19);
            this.DtrPor_labelFlowControl.Name = "DtrPor_labelFlowControl";
            this.DtrPor_labelFlowControl.Size = new System.Drawing.Size(68, 13);
            this.DtrPor_labelFlowControl.TabIndex = 23;
            this.DtrPor_labelFlowControl.Text = "Flow Control:";
            // 
            // cmbFlowControl
            // 
            this.cmbFlowControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFlowControl.FormattingEnabled = true;
            this.cmbFlowControl.Items.AddRange(new object[] {
            "Hardware",
            "Xon-Xoff (Software)",
            "Both",
            "None"});
            this.cmbFlowControl.Location = new System.Drawing.Point(370, 33);
            this.cmbFlowControl.Name = "cmbFlowControl";
            this.cmbFlowControl.Size = new System.Drawing.Size(97, 21);
            this.cmbFlowControl.TabIndex = 5;
            // 
            // DtrPor_labelComPort
            // 
            this.DtrPor_labelComPort.AutoSize = true;
            this.DtrPor_labelComPort.Location = new System.Drawing.Point(11, 19);
            this.DtrPor_labelComPort.Name = "DtrPor_labelComPort";
            this.DtrPor_labelComPort.Size = new System.Drawing.Size(56, 13);
            this.DtrPor_labelComPort.TabIndex = 12;
            this.DtrPor_labelComPort.Text = "COM Port:";
            // 
            // cmbPortName
            // 
            this.cmbPortName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPortName.FormattingEnabled = true;
            this.cmbPortName.Location = new System.Drawing.Point(11, 33);
            this.cmbPortName.Name = "cmbPortName";
            this.cmbPortName.Size = new System.Drawing.Size(67, 21);
            this.cmbPortName.TabIndex = 0;
            // 
            // DtrPor_labelStopBits
            // 
            this.DtrPor_labelStopBits.AutoSize = true;
            this.DtrPor_labelStopBits.Location = new System.Drawing.Point(296, 19);
            this.DtrPor_labelStopBits.Name = "DtrPor_labelStopBits";
            this.DtrPor_labelStopBits.Size = new System.Drawing.Size(52, 13);
            this.DtrPor_labelStopBits.TabIndex = 20;
            this.DtrPor_labelStopBits.Text = "Stop Bits:";
            // 
            // cmbBaudRate
            // 
            this.cmbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaudRate.FormattingEnabled = true;
            this.cmbBaudRate.Items.AddRange(new object[] {
            "300",
            "600",
            "1200",
            "2400",
            "4800",
            "9600",
            "14400",
            "19200",
            "28800",
            "36000",
            "38400",
            "57600",
            "115200",
            "128000"});
            this.cmbBaudRate.Location = new System.Drawing.Point(87, 33);
            this.cmbBaudRate.Name = "cmbBaudRate";
            this.cmbBaudRate.Size = new System.Drawing.Size(71, 21);
            this.cmbBaudRate.TabIndex = 1;
            // 
            // cmbStopBits
            // 
            this.cmbStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStopBits.FormattingEnabled = true;
            this.cmbStopBits.Items.AddRange(new object[] {
            "1",
            "1.5",
            "2"});
            this.cmbStopBits.Location = new System.Drawing.Point(296, 33);
            this.cmbStopBits.Name = "cmbStopBits";
            this.cmbStopBits.Size = new System.Drawing.Size(65, 21);
            this.cmbStopBits.TabIndex = 4;
            // 
            // DtrPor_labelBaudRate
            // 
            this.DtrPor_labelBaudRate.AutoSize = true;
            this.DtrPor_labelBaudRate.Location = new System.Drawing.Point(87, 19);
            this.DtrPor_labelBaudRate.Name = "DtrPor_labelBaudRate";
            this.DtrPor_labelBaudRate.Size = new System.Drawing.Size(61, 13);
            this.DtrPor_labelBaudRate.TabIndex = 14;
            this.DtrPor_labelBaudRate.Text = "Baud Rate:";
            // 
            // DtrPor_labelDataBits
            // 
            this.DtrPor_labelDataBits.AutoSize = true;
            this.DtrPor_labelDataBits.Location = new System.Drawing.Point(230, 19);
            this.DtrPor_labelDataBits.Name = "DtrPor_labelDataBits";
            this.DtrPor_labelDataBits.Size = new System.Drawing.Size(53, 13);
            this.DtrPor_labelDataBits.TabIndex = 18;
            this.DtrPor_labelDataBits.Text = "Data Bits:";
            // 
            // cmbParity
            // 
            this.cmbParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbParity.FormattingEnabled = true;
            this.cmbParity.Items.AddRange(new object[] {
            "None",
            "Even",
            "Odd",
            "Mark",
            "Space"});
            this.cmbParity.Location = new System.Drawing.Point(164, 33);
            this.cmbParity.Name = "cmbParity";
            this.cmbParity.Size = new System.Drawing.Size(60, 21);
            this.cmbParity.TabIndex = 2;
            // 
            // cmbDataBits
            // 
            this.cmbDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDataBits.FormattingEnabled = true;
            this.cmbDataBits.Items.AddRange(new object[] {
            "4",
            "5",
            "6",
            "7",
            "8"});
            this.cmbDataBits.Location = new System.Drawing.Point(230, 33);
            this.cmbDataBits.Name = "cmbDataBits";
            this.cmbDataBits.Size = new System.Drawing.Size(60, 21);
            this.cmbDataBits.TabIndex = 3;
            // 
            // DtrPor_labelParity
            // 
            this.DtrPor_labelParity.AutoSize = true;
            this.DtrPor_labelParity.Location = new System.Drawing.Point(164, 19);
            this.DtrPor_labelParity.Name = "DtrPor_labelParity";
            this.DtrPor_labelParity.Size = new System.Drawing.Size(36, 13);
            this.DtrPor_labelParity.TabIndex = 16;
            this.DtrPor_labelParity.Text = "Parity:";
            // 
            // btnOpenPort
            // 
            this.btnOpenPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenPort.Location = new System.Drawing.Point(488, 6);
            this.btnOpenPort.Name = "btnOpenPort";
            this.btnOpenPort.Size = new System.Drawing.Size(70, 23);
            this.btnOpenPort.TabIndex = 6;
            this.btnOpenPort.Text = "&Open Port";
            this.btnOpenPort.Click += new System.EventHandler(this.DtrPor_Button_Click);
            // 
            // DtrPor_gbB20
            // 
            this.DtrPor_gbB20.Controls.Add(this.DtrPor_tbSendData);
            this.DtrPor_gbB20.Controls.Add(this.DtrPor_cbShowData);
            this.DtrPor_gbB20.Controls.Add(this.DtrPor_gbMode);
            this.DtrPor_gbB20.Controls.Add(this.DtrPor_rtfReceiveData);
            this.DtrPor_gbB20.Controls.Add(this.DtrPor_labelSend);
            this.DtrPor_gbB20.Controls.Add(this.DtrPor_btnSend);
            this.DtrPor_gbB20.Location = new System.Drawing.Point(5, 145);
            this.DtrPor_gbB20.Name = "DtrPor_gbB20";
            this.DtrPor_gbB20.Size = new System.Drawing.Size(550, 155);
            this.DtrPor_gbB20.TabIndex = 1;
            this.DtrPor_gbB20.TabStop = false;
            this.DtrPor_gbB20.Text = "B20";
            // 
            // DtrPor_tbSendData
            // 
            this.DtrPor_tbSendData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrPor_tbSendData.HideOnEnter = false;
            this.DtrPor_tbSendData.Location = new System.Drawing.Point(89, 129);
            this.DtrPor_tbSendData.Name = "DtrPor_tbSendData";
            this.DtrPor_tbSendData.Size = new System.Drawing.Size(359, 20);
            this.DtrPor_tbSendData.TabIndex = 1;
            this.DtrPor_tbSendData.UpperCase = false;
            // 
            // DtrPor_cbShowData
            // 
            this.DtrPor_cbShowData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrPor_cbShowData.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.DtrPor_cbShowData.Location = new System.Drawing.Point(455, 15);
            this.DtrPor_cbShowData.Name = "DtrPor_cbShowData";
            this.DtrPor_cbShowData.Size = new System.Drawing.Size(75, 35);
            this.DtrPor_cbShowData.TabIndex = 3;
            this.DtrPor_cbShowData.Text = "Show Data";
            this.DtrPor_cbShowData.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.DtrPor_cbShowData.UseVisualStyleBackColor = true;
            // 
            // DtrPor_gbMode
            // 
            this.DtrPor_gbMode.Controls.Add(this.DtrPor_rbB10);
            this.DtrPor_gbMode.Controls.Add(this.DtrPor_rbB20);
            this.DtrPor_gbMode.Location = new System.Drawing.Point(461, 58);
            this.DtrPor_gbMode.Name = "DtrPor_gbMode";
            this.DtrPor_gbMode.Size = new System.Drawing.Size(83, 62);
            this.DtrPor_gbMode.TabIndex = 2;
            this.DtrPor_gbMode.TabStop = false;
            this.DtrPor_gbMode.Text = "Data &Mode";
            this.DtrPor_gbMode.Visible = false;
            // 
            // DtrPor_rbB10
            // 
            this.DtrPor_rbB10.AutoSize = true;
            this.DtrPor_rbB10.Location = new System.Drawing.Point(12, 18);
            this.DtrPor_rbB10.Name = "DtrPor_rbB10";
            this.DtrPor_rbB10.Size = new System.Drawing.Size(46, 17);
            this.DtrPor_rbB10.TabIndex = 0;
            this.DtrPor_rbB10.TabStop = true;
            this.DtrPor_rbB10.Text = "Text";
            this.DtrPor_rbB10.Visible = false;
            // 
            // DtrPor_rbB20
            // 
            this.DtrPor_rbB20.AutoSize = true;
            this.DtrPor_rbB20.Location = new System.Drawing.Point(12, 38);
            this.DtrPor_rbB20.Name = "DtrPor_rbB20";
            this.DtrPor_rbB20.Size = new System.Drawing.Size(44, 17);
            this.DtrPor_rbB20.TabIndex = 1;
            this.DtrPor_rbB20.TabStop = true;
            this.DtrPor_rbB20.Text = "Hex";
            this.DtrPor_rbB20.Visible = false;
            // 
            // DtrPor_rtfReceiveData
            // 
            this.DtrPor_rtfReceiveData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrPor_rtfReceiveData.Location = new System.Drawing.Point(6, 15);
            this.DtrPor_rtfReceiveData.Name = "DtrPor_rtfReceiveData";
            this.DtrPor_rtfReceiveData.Size = new System.Drawing.Size(440, 108);
            this.DtrPor_rtfReceiveData.TabIndex = 0;
            this.DtrPor_rtfReceiveData.Text = "";
            this.DtrPor_rtfReceiveData.WordWrap = false;
            // 
            // DtrPor_labelSend
            // 
            this.DtrPor_labelSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrPor_labelSend.AutoSize = true;
            this.DtrPor_labelSend.Location = new System.Drawing.Point(11, 129);
            this.DtrPor_labelSend.Name = "DtrPor_labelSend";
            this.DtrPor_labelSend.Size = new System.Drawing.Size(71, 13);
            this.DtrPor_labelSend.TabIndex = 9;
            this.DtrPor_labelSend.Text = "&Data to send:";
            // 
            // DtrPor_btnSend
            // 
            this.DtrPor_btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrPor_btnSend.Location = new System.Drawing.Point(455, 125);
            this.DtrPor_btnSend.Name = "DtrPor_btnSend";
            this.DtrPor_btnSend.Size = new System.Drawing.Size(89, 23);
            this.DtrPor_btnSend.TabIndex = 4;
            this.DtrPor_btnSend.Text = "Send";
            this.DtrPor_btnSend.Click += new System.EventHandler(this.DtrPor_Button_Click);
            // 
            // btnClosePort
            // 
            this.btnClosePort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClosePort.Location = new System.Drawing.Point(486, 35);
            this.btnClosePort.Name = "btnClosePort";
            this.btnClosePort.Size = new System.Drawing.Size(72, 23);
            this.btnClosePort.TabIndex = 7;
            this.btnClosePort.Text = "&Close Port";
            this.btnClosePort.Click += new System.EventHandler(this.DtrPor_Button_Click);
            // 
            // DtrPor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.btnClosePort);
            this.Controls.Add(this.DtrPor_gbB20);
            this.Controls.Add(this.DtrPor_gbA10);
            this.Controls.Add(this.btnOpenPort);
            this.Name = "DtrPor";
            this.Size = new System.Drawing.Size(562, 306);
            this.DtrPor_gbA10.ResumeLayout(false);
            this.DtrPor_gbA10.PerformLayout();
            this.DtrPor_gbB20.ResumeLayout(false);
            this.DtrPor_gbB20.PerformLayout();
            this.DtrPor_gbMode.ResumeLayout(false);
            this.DtrPor_gbMode.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
