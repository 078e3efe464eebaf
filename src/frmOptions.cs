/*
 * Edits the three Options values in a dialog. The constructor loads them into the controls. OK
 * writes them to Options and, through setOptions, to the registry. Cancel sets only the dialog
 * result, so Options stays as it was.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using GpsTest;

namespace GpsSample
{
	/// <summary>
	/// Options -> Options: the GPS source, internet use and clearing the data at start. OK saves
	/// them; closing it any other way changes nothing.
	/// </summary>
	public class frmOptions : Form
	{
		/// <summary>
		/// This entry in the port list stands for Options.port = null, the phone's GPS driver.
		/// </summary>
		private const string gpsDriver = "GPS driver";
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem okMenuItem;
		private System.Windows.Forms.MenuItem cancelMenuItem;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.ComboBox cmbPort;
		private System.Windows.Forms.CheckBox chkInternet;
		private System.Windows.Forms.CheckBox chkClearData;

		public frmOptions()
		{
			InitializeComponent();
			this.cmbPort.Items.Add(gpsDriver);
			try
			{
				// If the ports cannot be listed, the error is logged and the list holds only the
				// driver entry.
				foreach (string ime in SerialPort.GetPortNames()) this.cmbPort.Items.Add(ime);
			}
			catch (Exception ex) { Other.upisLog("err22: " + ex.Message + "\n" + ex.StackTrace); }
			this.cmbPort.Text = Options.port == null ? gpsDriver : Options.port;
			this.chkInternet.Checked = Options.internet;
			this.chkClearData.Checked = Options.clearData;
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.okMenuItem = new System.Windows.Forms.MenuItem();
			this.cancelMenuItem = new System.Windows.Forms.MenuItem();
			this.lblPort = new System.Windows.Forms.Label();
			this.cmbPort = new System.Windows.Forms.ComboBox();
			this.chkInternet = new System.Windows.Forms.CheckBox();
			this.chkClearData = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.okMenuItem);
			this.mainMenu1.MenuItems.Add(this.cancelMenuItem);
			// 
			// okMenuItem
			// 
			this.okMenuItem.Text = "OK";
			this.okMenuItem.Click += new System.EventHandler(this.okMenuItem_Click);
			// 
			// cancelMenuItem
			// 
			this.cancelMenuItem.Text = "Cancel";
			this.cancelMenuItem.Click += new System.EventHandler(this.cancelMenuItem_Click);
			// 
			// lblPort
			// 
			this.lblPort.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblPort.ForeColor = System.Drawing.Color.SteelBlue;
			this.lblPort.Location = new System.Drawing.Point(5, 10);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(468, 28);
			this.lblPort.Text = "GPS (the GPS driver or a serial port)";
			// 
			// cmbPort
			// 
			this.cmbPort.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.cmbPort.Location = new System.Drawing.Point(5, 42);
			this.cmbPort.Name = "cmbPort";
			this.cmbPort.Size = new System.Drawing.Size(468, 30);
			this.cmbPort.TabIndex = 0;
			// 
			// chkInternet
			// 
			this.chkInternet.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkInternet.Location = new System.Drawing.Point(5, 90);
			this.chkInternet.Name = "chkInternet";
			this.chkInternet.Size = new System.Drawing.Size(468, 30);
			this.chkInternet.TabIndex = 1;
			this.chkInternet.Text = "Use internet connection";
			// 
			// chkClearData
			// 
			this.chkClearData.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkClearData.Location = new System.Drawing.Point(5, 130);
			this.chkClearData.Name = "chkClearData";
			this.chkClearData.Size = new System.Drawing.Size(468, 30);
			this.chkClearData.TabIndex = 2;
			this.chkClearData.Text = "Clear data at start";
			// 
			// frmOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(480, 536);
			this.Controls.Add(this.chkClearData);
			this.Controls.Add(this.chkInternet);
			this.Controls.Add(this.cmbPort);
			this.Controls.Add(this.lblPort);
			this.Menu = this.mainMenu1;
			this.Name = "frmOptions";
			this.Text = "Options";
			this.ResumeLayout(false);
		}

		private void okMenuItem_Click(object sender, EventArgs e)
		{
			string izbor = this.cmbPort.Text.Trim();
			// The combo's text is used, not its selected item, so a typed port name is kept too;
			// blank or the driver entry gives null.
			Options.port = (izbor == "" || izbor == gpsDriver) ? null : izbor;
			Options.internet = this.chkInternet.Checked;
			Options.clearData = this.chkClearData.Checked;
			Options.setOptions();
			Other.upisLog("Options saved: port = " + Options.port + ", internet = " + Options.internet + ", clearData = " + Options.clearData);
			this.DialogResult = DialogResult.OK;
		}

		private void cancelMenuItem_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
