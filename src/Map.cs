/*
 * Shows a map image of Form1's current latitude and longitude, fetched once over HTTP while the
 * form loads, or a message saying why there is none. A request is made only when Options.internet
 * is on and the position is not exactly 0,0. Any failure of the request or of reading the image
 * ends in the label text "Map not available." and an err23 log line.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using GpsTest;

namespace GpsSample
{
	/// <summary>
	/// Options -> Map: a map of the current position, fetched as an image while Options.internet
	/// is on.
	/// </summary>
	public class Map : Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem closeMenuItem;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblMessage;

		public Map()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.closeMenuItem = new System.Windows.Forms.MenuItem();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.closeMenuItem);
			// 
			// closeMenuItem
			// 
			this.closeMenuItem.Text = "Close";
			this.closeMenuItem.Click += new System.EventHandler(this.closeMenuItem_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(480, 480);
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblMessage.ForeColor = System.Drawing.Color.SteelBlue;
			this.lblMessage.Location = new System.Drawing.Point(5, 490);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(468, 40);
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Map
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(480, 536);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.pictureBox1);
			this.Menu = this.mainMenu1;
			this.Name = "Map";
			this.Text = "Map";
			this.Load += new System.EventHandler(this.Map_Load);
			this.ResumeLayout(false);
		}

		private void Map_Load(object sender, EventArgs e)
		{
			try
			{
				if (!Options.internet)
				{
					this.lblMessage.Text = "\"Use internet connection\" is disabled!";
					return;
				}
				if (Form1.latituda == 0 && Form1.longituda == 0)
				{
					this.lblMessage.Text = "No GPS position yet.";
					return;
				}
				// ToString follows the current culture, so a comma used as decimal separator
				// becomes a dot: 45,81 and 15,97 give "45.81,15.97" as both center and marker.
				string polozaj = Form1.latituda.ToString().Replace(",", ".") + "," + Form1.longituda.ToString().Replace(",", ".");
				string serviceUrl = "http://maps.google.com/staticmap?center=" + polozaj + "&zoom=15&size=" + pictureBox1.Width + "x" + pictureBox1.Height + "&markers=" + polozaj + "&key=YOUR_API_KEY";
				WebRequest wrGETURL = WebRequest.Create(serviceUrl);
				wrGETURL.Timeout = 30000;
				MemoryStream slika = new MemoryStream();
				using (WebResponse objResponse = wrGETURL.GetResponse())
				{
					objResponse.GetResponseStream().CopyTo(slika);
				}
				this.pictureBox1.Image = new Bitmap(slika);
				this.lblMessage.Text = polozaj;
				Other.upisLog("Map loaded = " + polozaj);
			}
			catch (Exception ex)
			{
				this.lblMessage.Text = "Map not available.";
				Other.upisLog("err23: " + ex.Message + "\n" + ex.StackTrace);
			}
		}

		private void closeMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
