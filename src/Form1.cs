/*
 * Reads GPS fixes, shows speed, heading, altitude, satellites and travelled distance, and stores
 * track points as query strings in the local SQL CE table Data, then uploads them to a tracking
 * server. Fixes arrive in one of two ways. With no Options.port, the Gps object raises events that
 * run UpdateData on the UI thread through Invoke. With a port set, timer3 polls GPSdirect once a
 * second through UpdateDataDirect. A point is written on a heading change above 15°, after a
 * distance threshold, every ten minutes and on exit. Every 30 s timer2 starts TheThread1, which
 * sends the stored rows and reverse-geocodes the position. The static fields and konekcijaNaBazu
 * are shared with that thread, and slanjeLock and Other.conn serialize access to the table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Drawing;
using System.Threading;
using System.Data.SqlServerCe;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;

namespace GpsTest
{
	public class Form1 : Form
	{
		/// <summary>
		/// Event-driven GPS source, used only when Options.port is null; its handlers are attached
		/// in Form1_Load.
		/// </summary>
		private Gps gps = new Gps();
        /// <summary>
        /// Filled by getIMEI and sent by getIdObjekta to look up the object id; it stays "" when
        /// the TAPI query fails.
        /// </summary>
        private string IMEIUredjaja = "";
        /// <summary>
        /// Server-side object id. Empty means it was not fetched yet or the last fetch failed, so
        /// every upisuBazu pass asks again.
        /// </summary>
        private string idObjekta = "";
        /// <summary>
        /// Count of satellites in the solution, kept as text because it is written into rows as is.
        /// Writes happen only when it parses above 2.
        /// </summary>
        private string sateliti = "0";
        private string vrijeme = "0";
        private string kutKretanja = "0";
        /// <summary>
        /// Time of the last row the server accepted, shown in lblDataUpdate; changed only by
        /// upisuBazu.
        /// </summary>
        private string slanjeuBazu = "No update";
        /// <summary>
        /// Start time of the form; elapsed time since then is shown in lblVrijeme on each refresh.
        /// </summary>
        private DateTime dtStart = DateTime.Now;
        private string startup = "";
        /// <summary>
        /// Last known position, shared with TheThread1. A value of 0 in either coordinate is
        /// treated as "no fix yet" throughout.
        /// </summary>
        public static double latituda = 0;
        public static double longituda = 0;
        /// <summary>
        /// Speed as shown and written; UpdateData sets it to twice position.Speed, while
        /// UpdateDataDirect copies GPSdirect.speed unchanged.
        /// </summary>
        public static float brzina = 0;
        /// <summary>
        /// Reverse-geocoded text set by TheThread1 and copied into lblLocation on the UI thread.
        /// </summary>
        public static string lokacija = "";
        /// <summary>
        /// True while TheThread1 runs, so timer2 does not start a second upload thread.
        /// </summary>
        private static Boolean AktivnostThreada1 = false;
        /// <summary>
        /// Held for a whole upisuBazu pass, so only one pass reads and deletes rows at a time.
        /// </summary>
        private static object slanjeLock = new object();
        private System.Windows.Forms.MenuItem exitMenuItem;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem2;
        /// <summary>
        /// Flag appended to the next row written, then reset to 0. It is set to 1 on load and
        /// before the exit point, so those rows are marked.
        /// </summary>
        private int eventIO = 0;
        /// <summary>
        /// Delegate passed to Invoke by both GPS event handlers; it must exist before the handlers
        /// are attached.
        /// </summary>
        private System.EventHandler updateDataHandler;
        private GpsDeviceState device;
        private GpsPosition position;
        /// <summary>
        /// Position of the last distance-triggered write. At 0 the first distance check always
        /// passes, because any fix is far from (0,0).
        /// </summary>
        private double latitudaUpisa = 0;
        private double longitudaUpisa = 0;
        /// <summary>
        /// Anchor for the odometer; distance from it is added to distanceFromStart once it exceeds
        /// the threshold.
        /// </summary>
        private double latitudaDistance = 0;
        private double longitudaDistance = 0;
        private float visina = 0;
        /// <summary>
        /// Fires every 600000 ms, i.e. 10 minutes, to write a point even when standing still.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Heading at the last angle-triggered write. It starts at 0, so the first valid heading
        /// above 15° writes a point.
        /// </summary>
        private float zadnjiKutKretanja = 0;
        /// <summary>
        /// Set by the upload code on the background thread and read on the UI thread to swap
        /// pictureBox7 and pictureBox8.
        /// </summary>
        private Boolean konekcijaNaBazu = false;
        /// <summary>
        /// 1 after startGpsMenuItem, 0 after stopGpsMenuItem. It gates all writes and is written
        /// into each row as din1.
        /// </summary>
        private int gpsUkljucen = 0;
        /// <summary>
        /// Accumulated distance in kilometres, built from steps rounded to two decimals.
        /// </summary>
        private double distanceFromStart = 0;
        /// <summary>
        /// Rows written locally and rows accepted by the server since start, shown as
        /// "(server/local)" in lblData.
        /// </summary>
        private double upisRedauDatoteku = 0;
        private double upisRedaNaServer = 0;
        private TransparentLabel TransparentLabel1;
        private TransparentLabel TransparentLabel4;
        private TransparentLabel lblVrijeme;
        private TransparentLabel lblIMEI;
        private TransparentLabel lblCoordinates;
        private TransparentLabel lblsatellites;
        private TransparentLabel lblSpeed;
        private TransparentLabel lblAltitude;
        private TransparentLabel lblAngle;
        private TransparentLabel lblLocation;
        private TransparentLabel lblDataUpdate;
        /// <summary>
        /// Fires every 30000 ms, i.e. 30 s, to keep the device awake and start the upload thread.
        /// </summary>
        private System.Windows.Forms.Timer timer2;
        private TransparentLabel lblDistance;
        private TransparentLabel TransparentLabel9;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private TransparentLabel lblData;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private TransparentLabel TransparentLabel10;
        private TransparentLabel TransparentLabel11;
        private TransparentLabel TransparentLabel12;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.PictureBox pictureBox6;
        private TransparentLabel TransparentLabel6;
        private System.Windows.Forms.PictureBox pictureBox7;
        private TransparentLabel TransparentLabel2;
        private System.Windows.Forms.PictureBox pictureBox8;
        private System.Windows.Forms.PictureBox pictureBox9;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.Label lblSearching;
        /// <summary>
        /// Polls GPSdirect every 1000 ms. It starts disabled and is enabled only when a serial port
        /// is configured.
        /// </summary>
        private System.Windows.Forms.Timer timer3;
        private System.Windows.Forms.MenuItem menuItem6;

		/// <summary>
		/// Builds the controls only; the GPS, database and options are set up in Form1_Load.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the base class is disposed here; the GPS device is closed in Form1_Closed.
			base.Dispose( disposing );
		}

		/// <summary>
		/// timer1 and timer2 start enabled at once, while timer3 starts disabled. pictureBox7 and
		/// pictureBox8 sit at the same spot and are swapped to show whether the server answered.
		/// menuItem5 is disabled, so logging is switched only from code.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.exitMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.timer1 = new System.Windows.Forms.Timer();
            this.TransparentLabel1 = new GpsTest.TransparentLabel();
            this.TransparentLabel4 = new GpsTest.TransparentLabel();
            this.lblVrijeme = new GpsTest.TransparentLabel();
            this.lblIMEI = new GpsTest.TransparentLabel();
            this.lblCoordinates = new GpsTest.TransparentLabel();
            this.lblsatellites = new GpsTest.TransparentLabel();
            this.lblSpeed = new GpsTest.TransparentLabel();
            this.lblAltitude = new GpsTest.TransparentLabel();
            this.lblAngle = new GpsTest.TransparentLabel();
            this.lblLocation = new GpsTest.TransparentLabel();
            this.lblDataUpdate = new GpsTest.TransparentLabel();
            this.timer2 = new System.Windows.Forms.Timer();
            this.lblDistance = new GpsTest.TransparentLabel();
            this.TransparentLabel9 = new GpsTest.TransparentLabel();
            this.lblData = new GpsTest.TransparentLabel();
            this.TransparentLabel10 = new GpsTest.TransparentLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.TransparentLabel6 = new GpsTest.TransparentLabel();
            this.TransparentLabel11 = new GpsTest.TransparentLabel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.TransparentLabel12 = new GpsTest.TransparentLabel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.TransparentLabel2 = new GpsTest.TransparentLabel();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.pictureBox9 = new System.Windows.Forms.PictureBox();
            this.lblSearching = new System.Windows.Forms.Label();
            this.timer3 = new System.Windows.Forms.Timer();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.exitMenuItem);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Text = "Exit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem1);
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuItem5);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.MenuItems.Add(this.menuItem6);
            this.menuItem2.Text = "Options";
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Prevent sleep";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Landscape";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Enabled = false;
            this.menuItem5.Text = "Log";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Options";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 600000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // TransparentLabel1
            // 
            this.TransparentLabel1.BackColor = System.Drawing.Color.White;
            this.TransparentLabel1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.TransparentLabel1.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel1.Location = new System.Drawing.Point(3, 0);
            this.TransparentLabel1.Name = "TransparentLabel1";
            this.TransparentLabel1.Size = new System.Drawing.Size(67, 28);
            this.TransparentLabel1.TabIndex = 26;
            this.TransparentLabel1.Text = "IMEI";
            this.TransparentLabel1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // TransparentLabel4
            // 
            this.TransparentLabel4.BackColor = System.Drawing.Color.White;
            this.TransparentLabel4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.TransparentLabel4.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel4.Location = new System.Drawing.Point(3, 508);
            this.TransparentLabel4.Name = "TransparentLabel4";
            this.TransparentLabel4.Size = new System.Drawing.Size(84, 28);
            this.TransparentLabel4.TabIndex = 25;
            this.TransparentLabel4.Text = "Point";
            // 
            // lblVrijeme
            // 
            this.lblVrijeme.BackColor = System.Drawing.Color.White;
            this.lblVrijeme.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblVrijeme.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblVrijeme.Location = new System.Drawing.Point(330, 0);
            this.lblVrijeme.Name = "lblVrijeme";
            this.lblVrijeme.Size = new System.Drawing.Size(148, 28);
            this.lblVrijeme.TabIndex = 24;
            this.lblVrijeme.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblIMEI
            // 
            this.lblIMEI.BackColor = System.Drawing.Color.White;
            this.lblIMEI.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblIMEI.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblIMEI.Location = new System.Drawing.Point(70, 0);
            this.lblIMEI.Name = "lblIMEI";
            this.lblIMEI.Size = new System.Drawing.Size(260, 28);
            this.lblIMEI.TabIndex = 23;
            this.lblIMEI.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblCoordinates
            // 
            this.lblCoordinates.BackColor = System.Drawing.Color.White;
            this.lblCoordinates.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblCoordinates.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblCoordinates.Location = new System.Drawing.Point(86, 508);
            this.lblCoordinates.Name = "lblCoordinates";
            this.lblCoordinates.Size = new System.Drawing.Size(391, 28);
            this.lblCoordinates.TabIndex = 22;
            // 
            // lblsatellites
            // 
            this.lblsatellites.BackColor = System.Drawing.Color.White;
            this.lblsatellites.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblsatellites.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblsatellites.Location = new System.Drawing.Point(45, 384);
            this.lblsatellites.Name = "lblsatellites";
            this.lblsatellites.Size = new System.Drawing.Size(130, 28);
            this.lblsatellites.TabIndex = 12;
            this.lblsatellites.Text = "0/0 (0)";
            this.lblsatellites.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblSpeed
            // 
            this.lblSpeed.BackColor = System.Drawing.Color.White;
            this.lblSpeed.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Bold);
            this.lblSpeed.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblSpeed.Location = new System.Drawing.Point(5, 37);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new System.Drawing.Size(468, 80);
            this.lblSpeed.TabIndex = 17;
            this.lblSpeed.Text = "0.0";
            this.lblSpeed.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblAltitude
            // 
            this.lblAltitude.BackColor = System.Drawing.Color.White;
            this.lblAltitude.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblAltitude.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblAltitude.Location = new System.Drawing.Point(45, 460);
            this.lblAltitude.Name = "lblAltitude";
            this.lblAltitude.Size = new System.Drawing.Size(130, 28);
            this.lblAltitude.TabIndex = 15;
            this.lblAltitude.Text = "0 m";
            this.lblAltitude.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblAngle
            // 
            this.lblAngle.BackColor = System.Drawing.Color.White;
            this.lblAngle.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblAngle.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblAngle.Location = new System.Drawing.Point(45, 422);
            this.lblAngle.Name = "lblAngle";
            this.lblAngle.Size = new System.Drawing.Size(130, 28);
            this.lblAngle.TabIndex = 13;
            this.lblAngle.Text = "N/A";
            this.lblAngle.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblLocation
            // 
            this.lblLocation.BackColor = System.Drawing.Color.White;
            this.lblLocation.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblLocation.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblLocation.Location = new System.Drawing.Point(5, 314);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(468, 64);
            this.lblLocation.TabIndex = 21;
            this.lblLocation.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblDataUpdate
            // 
            this.lblDataUpdate.BackColor = System.Drawing.Color.White;
            this.lblDataUpdate.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblDataUpdate.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblDataUpdate.Location = new System.Drawing.Point(232, 422);
            this.lblDataUpdate.Name = "lblDataUpdate";
            this.lblDataUpdate.Size = new System.Drawing.Size(236, 28);
            this.lblDataUpdate.TabIndex = 7;
            this.lblDataUpdate.Text = "No update";
            this.lblDataUpdate.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // timer2
            // 
            this.timer2.Enabled = true;
            this.timer2.Interval = 30000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // lblDistance
            // 
            this.lblDistance.BackColor = System.Drawing.Color.White;
            this.lblDistance.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblDistance.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblDistance.Location = new System.Drawing.Point(5, 196);
            this.lblDistance.Name = "lblDistance";
            this.lblDistance.Size = new System.Drawing.Size(468, 58);
            this.lblDistance.TabIndex = 1;
            this.lblDistance.Text = "0.0";
            this.lblDistance.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // TransparentLabel9
            // 
            this.TransparentLabel9.BackColor = System.Drawing.Color.White;
            this.TransparentLabel9.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.TransparentLabel9.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel9.Location = new System.Drawing.Point(5, 105);
            this.TransparentLabel9.Name = "TransparentLabel9";
            this.TransparentLabel9.Size = new System.Drawing.Size(468, 28);
            this.TransparentLabel9.TabIndex = 16;
            this.TransparentLabel9.Text = "km/h";
            this.TransparentLabel9.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblData
            // 
            this.lblData.BackColor = System.Drawing.Color.White;
            this.lblData.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblData.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblData.Location = new System.Drawing.Point(330, 384);
            this.lblData.Name = "lblData";
            this.lblData.Size = new System.Drawing.Size(138, 28);
            this.lblData.TabIndex = 8;
            this.lblData.Text = "(0/0)";
            this.lblData.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // TransparentLabel10
            // 
            this.TransparentLabel10.BackColor = System.Drawing.Color.White;
            this.TransparentLabel10.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Italic);
            this.TransparentLabel10.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel10.Location = new System.Drawing.Point(45, 37);
            this.TransparentLabel10.Name = "TransparentLabel10";
            this.TransparentLabel10.Size = new System.Drawing.Size(76, 28);
            this.TransparentLabel10.TabIndex = 5;
            this.TransparentLabel10.Text = "Speed";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(7, 33);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // TransparentLabel6
            // 
            this.TransparentLabel6.BackColor = System.Drawing.Color.White;
            this.TransparentLabel6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.TransparentLabel6.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel6.Location = new System.Drawing.Point(5, 245);
            this.TransparentLabel6.Name = "TransparentLabel6";
            this.TransparentLabel6.Size = new System.Drawing.Size(468, 28);
            this.TransparentLabel6.TabIndex = 9;
            this.TransparentLabel6.Text = "km";
            this.TransparentLabel6.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // TransparentLabel11
            // 
            this.TransparentLabel11.BackColor = System.Drawing.Color.White;
            this.TransparentLabel11.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Italic);
            this.TransparentLabel11.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel11.Location = new System.Drawing.Point(45, 165);
            this.TransparentLabel11.Name = "TransparentLabel11";
            this.TransparentLabel11.Size = new System.Drawing.Size(182, 28);
            this.TransparentLabel11.TabIndex = 18;
            this.TransparentLabel11.Text = "Distance";
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(7, 161);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // TransparentLabel12
            // 
            this.TransparentLabel12.BackColor = System.Drawing.Color.White;
            this.TransparentLabel12.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Italic);
            this.TransparentLabel12.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel12.Location = new System.Drawing.Point(45, 289);
            this.TransparentLabel12.Name = "TransparentLabel12";
            this.TransparentLabel12.Size = new System.Drawing.Size(98, 28);
            this.TransparentLabel12.TabIndex = 14;
            this.TransparentLabel12.Text = "Location";
            // 
            // pictureBox3
            // 
            this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(7, 285);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(32, 32);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // pictureBox6
            // 
            this.pictureBox6.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox6.Image")));
            this.pictureBox6.Location = new System.Drawing.Point(7, 456);
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Size = new System.Drawing.Size(32, 32);
            this.pictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // pictureBox5
            // 
            this.pictureBox5.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new System.Drawing.Point(7, 418);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(32, 32);
            this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // pictureBox4
            // 
            this.pictureBox4.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
            this.pictureBox4.Location = new System.Drawing.Point(7, 380);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(32, 32);
            this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // TransparentLabel2
            // 
            this.TransparentLabel2.BackColor = System.Drawing.Color.White;
            this.TransparentLabel2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Italic);
            this.TransparentLabel2.ForeColor = System.Drawing.Color.SteelBlue;
            this.TransparentLabel2.Location = new System.Drawing.Point(233, 384);
            this.TransparentLabel2.Name = "TransparentLabel2";
            this.TransparentLabel2.Size = new System.Drawing.Size(98, 28);
            this.TransparentLabel2.TabIndex = 2;
            this.TransparentLabel2.Text = "Database";
            // 
            // pictureBox8
            // 
            this.pictureBox8.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox8.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox8.Image")));
            this.pictureBox8.Location = new System.Drawing.Point(195, 380);
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.Size = new System.Drawing.Size(32, 32);
            this.pictureBox8.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox8.Visible = false;
            // 
            // pictureBox7
            // 
            this.pictureBox7.BackColor = System.Drawing.Color.White;
            this.pictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox7.Image")));
            this.pictureBox7.Location = new System.Drawing.Point(195, 380);
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.Size = new System.Drawing.Size(32, 32);
            this.pictureBox7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // pictureBox9
            // 
            this.pictureBox9.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox9.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox9.Image")));
            this.pictureBox9.Location = new System.Drawing.Point(195, 418);
            this.pictureBox9.Name = "pictureBox9";
            this.pictureBox9.Size = new System.Drawing.Size(32, 32);
            this.pictureBox9.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // lblSearching
            // 
            this.lblSearching.BackColor = System.Drawing.Color.SteelBlue;
            this.lblSearching.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblSearching.ForeColor = System.Drawing.Color.White;
            this.lblSearching.Location = new System.Drawing.Point(195, 460);
            this.lblSearching.Name = "lblSearching";
            this.lblSearching.Size = new System.Drawing.Size(273, 28);
            this.lblSearching.Text = "Searching for GPS device...";
            // 
            // timer3
            // 
            this.timer3.Interval = 1000;
            this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "Map";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.lblSearching);
            this.Controls.Add(this.pictureBox9);
            this.Controls.Add(this.lblDistance);
            this.Controls.Add(this.TransparentLabel2);
            this.Controls.Add(this.pictureBox6);
            this.Controls.Add(this.pictureBox8);
            this.Controls.Add(this.TransparentLabel10);
            this.Controls.Add(this.pictureBox5);
            this.Controls.Add(this.lblDataUpdate);
            this.Controls.Add(this.lblData);
            this.Controls.Add(this.TransparentLabel6);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblsatellites);
            this.Controls.Add(this.lblAngle);
            this.Controls.Add(this.TransparentLabel12);
            this.Controls.Add(this.lblAltitude);
            this.Controls.Add(this.TransparentLabel9);
            this.Controls.Add(this.lblSpeed);
            this.Controls.Add(this.TransparentLabel11);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.lblLocation);
            this.Controls.Add(this.lblCoordinates);
            this.Controls.Add(this.lblIMEI);
            this.Controls.Add(this.lblVrijeme);
            this.Controls.Add(this.TransparentLabel4);
            this.Controls.Add(this.TransparentLabel1);
            this.Controls.Add(this.pictureBox7);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "GpsTracker";
            this.Closed += new System.EventHandler(this.Form1_Closed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }

		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the form closes or exitMenuItem_Click kills the process.
			Application.Run(new Form1());
		}

		/// <summary>
		/// After confirmation, stops the direct GPS, writes a final point and runs one upload pass
		/// on the UI thread. It then ends the process directly instead of closing the form.
		/// </summary>
		private void exitMenuItem_Click(object sender, System.EventArgs e)
		{
            Other.upisLog("method exit_Click");
			if( MessageBox.Show("Are you sure you want to exit?","Exit program",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1) == DialogResult.Yes)
			{
                try
                {
                    GPSdirect.closeGPS();
                    // With the GPS stopped by the user, no final point or upload is made.
                    if (gpsUkljucen != 0)
                    {
                        // eventIO = 1 marks this exit point, and din1 is passed as "0" rather than
                        // gpsUkljucen.
                        if (latituda != 0 && longituda != 0)
                        {
                            this.eventIO = 1;
                            this.upisUDatoteku(DotNetToUnix(DateTime.Now).ToString(), latituda.ToString().Replace(",", "."), longituda.ToString().Replace(",", "."), Math.Round(visina, 0).ToString(), kutKretanja, sateliti, brzina.ToString().Replace(",", "."), "0");
                        }
                        // Runs synchronously and may wait up to 30 s per stored row while the UI
                        // is frozen.
                        this.upisuBazu();
                        // Lets pending UI messages run before the process is killed.
                        Application.DoEvents();
                    }
                }
                catch (Exception ex) { Other.upisLog("err1: " + ex.Message + "\n" + ex.StackTrace); }
                System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
		}

        /// <summary>
        /// The order matters. Settings and the local database come first, then logging is switched
        /// on before the first upisLog here. Next the IMEI, the handlers and finally the GPS
        /// device. Any exception stops the remaining steps and is only logged.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            try
            {
                this.eventIO = 1;
                // Shows the form and pumps messages before the slower setup below, so the window
                // appears first.
                this.Visible = true;
                Application.DoEvents();
                this.revealGPSIcon();
                Other.spajanjeNaLokalnuBazu();
                Options.getOptions();
                // When Options.clearData is set, stored rows are discarded before any new point is
                // written.
                if (Options.clearData) Options.clearLocalDatabase();
                // menuItem5 starts unchecked, so this call checks it, opens the log file and
                // enables logging.
                this.menuItem5_Click(sender, e);
                Other.upisLog("method Form1_Load");
                // Must run before uploads start, since getIdObjekta sends IMEIUredjaja. The first
                // upload comes at timer2's first tick, 30 s later.
                this.getIMEI();
                // Created before the handlers are attached, because both handlers Invoke it as
                // soon as the device reports.
                this.updateDataHandler = new EventHandler(this.UpdateData);
                gps.DeviceStateChanged += new DeviceStateChangedEventHandler(gps_DeviceStateChanged);
                gps.LocationChanged += new LocationChangedEventHandler(gps_LocationChanged);
                this.startGpsMenuItem();
            }
            catch (Exception ex) { Other.upisLog("err2: " + ex.Message + "\n" + ex.StackTrace); }
        }

        private void GPSdirect_Changed(EventArgs e)
        {
            
        }

		/// <summary>
		/// Keeps the new position and runs UpdateData on the UI thread through Invoke, which waits
		/// until UpdateData returns.
		/// </summary>
		protected void gps_LocationChanged(object sender, LocationChangedEventArgs args)
		{
            try
            {
                this.position = args.Position;
                this.Invoke(this.updateDataHandler);
            }
            catch (Exception ex) { Other.upisLog("err3: " + ex.Message + "\n" + ex.StackTrace); }
		}

		/// <summary>
		/// Stores the device state and triggers the same UI refresh as a location change.
		/// </summary>
		private void gps_DeviceStateChanged(object sender, DeviceStateChangedEventArgs args)
		{
            try
            {
                this.device = args.DeviceState;
                this.Invoke(this.updateDataHandler);
            }
            catch (Exception ex) { Other.upisLog("err4: " + ex.Message + "\n" + ex.StackTrace); }
		}

		/// <summary>
		/// First refreshes the status labels, which do not need a fix. Then, while gps is open and
		/// a position exists, it copies the valid readings into the shared fields. Last come three
		/// write triggers in order: heading change, distance from the last write, and the odometer
		/// step. All of them share the latituda/longituda just set.
		/// </summary>
		private void UpdateData(object sender, EventArgs args)
		{
            
            this.lblVrijeme.Text = (DateTime.Now-dtStart).ToString();
            if (!lblLocation.Text.Equals(lokacija)) lblLocation.Text = lokacija;
            if (konekcijaNaBazu)
            {
                this.pictureBox7.Visible = false;
                this.pictureBox8.Visible = true;
            }
            else
            {
                this.pictureBox7.Visible = true;
                this.pictureBox8.Visible = false;
            }
            this.lblDataUpdate.Text = slanjeuBazu;
            this.lblData.Text = "(" + upisRedaNaServer + "/" + upisRedauDatoteku + ")";
			try
			{
                if (gps.Opened)
                {
                    if (position != null)
                    {
                        // An invalid coordinate keeps the previous value, so a brief loss of fix
                        // still reports the last position.
                        if (position.LatitudeValid)
                            latituda = position.Latitude;
                        if (position.LongitudeValid)
                            longituda = position.Longitude;

                        // Decimal commas are replaced by dots. This gives the same "45.5, 16.25"
                        // form in any culture, and the rows use the same form.
                        this.lblCoordinates.Text = latituda.ToString().Replace(",",".") + ", " + longituda.ToString().Replace(",", ".");
                        
                        // All three flags must be valid; otherwise the count is taken as 0, which
                        // blocks every write until satellites are known.
                        if (position.SatellitesInSolutionValid && position.SatellitesInViewValid && position.SatelliteCountValid)
                        {
                            if (position.GetSatellitesInSolution().Length < 2)
                            {
                                this.lblSearching.Text = "Searching for satellites...";
                                this.lblSearching.Visible = false;
                                this.lblSearching.Visible = true;
                            }
                            else
                            {
                                this.lblSearching.Text = "";
                                this.lblSearching.Visible = false;
                            }

                            // GetSatellitesInSolution is called again for each use; the length
                            // becomes the text written into rows.
                            this.sateliti = position.GetSatellitesInSolution().Length.ToString();
                            
                            this.lblsatellites.Text = position.GetSatellitesInSolution().Length + "/" + position.GetSatellitesInView().Length + " (" + position.SatelliteCount + ")";
                        }
                        else
                        {
                            this.lblSearching.Text = "Searching for satellites...";
                            this.lblSearching.Visible = false;
                            this.lblSearching.Visible = true;

                            this.sateliti = "0";
                            this.lblsatellites.Text = "0/0 (0)";
                        }
                        
                        if (position.SpeedValid)
                        {
                            brzina = position.Speed * 2;
                            this.lblSpeed.Text = brzina.ToString("0.0").Replace(",", ".");
                        }
                        else
                        {
                            // With no valid speed, brzina is 0, so rows written now carry speed 0.
                            brzina = 0;
                            this.lblSpeed.Text = "0.0";
                        }

                        if (position.SeaLevelAltitudeValid)
                        {
                            visina = position.SeaLevelAltitude;
                            this.lblAltitude.Text = visina.ToString("0") + " m";
                        }
                        else
                        {
                            // An invalid altitude is stored as 0 and written as alt=0.
                            visina = 0;
                            this.lblAltitude.Text = "0 m";
                        }

                        if (position.HeadingValid)
                        {
                            // The reference heading moves only when a point is written. A turn
                            // made without a fix, or while the GPS is switched off, still fires
                            // once a fix is held. The difference is taken around the circle, so
                            // 355° against 5° counts as 10°.
                            this.kutKretanja = position.Heading.ToString();
                            // Example: a reference of 0° and a heading of 20° give
                            // IEEERemainder(-20, 360) = -20. The absolute value is 20, which is
                            // above 15, so a point is written.
                            if (Math.Abs(Math.IEEERemainder(zadnjiKutKretanja - position.Heading, 360)) > 15)
                            {
                                if (latituda != 0 && longituda != 0 && gpsUkljucen != 0)
                                {
                                    zadnjiKutKretanja = position.Heading;
                                    // din1 carries gpsUkljucen, which is "1" here because of the
                                    // check above.
                                    this.upisUDatoteku(DotNetToUnix(DateTime.Now).ToString(), latituda.ToString().Replace(",", "."), longituda.ToString().Replace(",", "."), Math.Round(visina, 0).ToString(), kutKretanja, sateliti, brzina.ToString().Replace(",", "."), gpsUkljucen.ToString());
                                    Other.upisLog("EVENT: angle > 15");
                                }
                            }
                            this.lblAngle.Text = position.Heading.ToString("0") + " °";
                        }
                        else
                        {
                            this.kutKretanja = "0";
                            this.lblAngle.Text = "N/A";
                        }
                        
                        // The distance threshold is 0.25 km. Because latitudaUpisa starts at 0,
                        // the first fix with more than 2 satellites is far from (0,0) and writes
                        // at once. int.Parse can throw on a non-numeric count, which ends the
                        // refresh in the catch below.
                        if (distance(latitudaUpisa, longitudaUpisa, latituda, longituda) > 0.25 && gpsUkljucen != 0 && !this.sateliti.Equals("") && int.Parse(this.sateliti) > 2)
                        {
                            this.upisUDatoteku(DotNetToUnix(DateTime.Now).ToString(), latituda.ToString().Replace(",", "."), longituda.ToString().Replace(",", "."), Math.Round(visina, 0).ToString(), kutKretanja, sateliti, brzina.ToString().Replace(",", "."), gpsUkljucen.ToString());
                            Other.upisLog("EVENT: distance > 250 m");
                            latitudaUpisa = latituda;
                            longitudaUpisa = longituda;
                            // The first distance write also seeds the odometer anchor, so counting
                            // starts from that point.
                            if (latitudaDistance == 0 || longitudaDistance == 0)
                            {
                                latitudaDistance = latituda;
                                longitudaDistance = longituda;
                            }
                        }

                        //brojac za izmjerenu daljinu
                        if (distance(latitudaDistance, longitudaDistance, latituda, longituda) > 0.25)
                        {
                            // When the anchor is still 0, the jump from (0,0) is huge but is not
                            // added; the anchor just moves to the current fix.
                            if (latitudaDistance != 0 && longitudaDistance != 0 && latituda != 0 && longituda != 0)
                            {
                                // Each step is rounded to two decimals through a string round
                                // trip. For example 0.2567 becomes "0.26" and then 0.26. Format
                                // and Parse both use the current culture, so the comma/dot form
                                // matches.
                                distanceFromStart = distanceFromStart + double.Parse(distance(latitudaDistance, longitudaDistance, latituda, longituda).ToString("0.00"));
                            }
                            latitudaDistance = latituda;
                            longitudaDistance = longituda;
                            // The odometer can move first, so it also seeds the write anchor when
                            // that is still 0.
                            if (latitudaUpisa == 0 || longitudaUpisa == 0)
                            {
                                latitudaUpisa = latituda;
                                longitudaUpisa = longituda;
                            }
                        }
                        this.lblDistance.Text = distanceFromStart.ToString("0.0").Replace(",", ".");
                    }
                }
            }
			catch (Exception ex) { Other.upisLog("err5: " + ex.Message + "\n" + ex.StackTrace); }
		}

		/// <summary>
		/// Closes only the event-driven GPS; the direct port is closed in exitMenuItem_Click and
		/// menuItem4_Click.
		/// </summary>
		private void Form1_Closed(object sender, System.EventArgs e)
		{
            try
            {
                if (gps.Opened)
                {
                    gps.Close();
                    Other.upisLog("GPS stopped...");
                }
            }
            catch (Exception ex) { Other.upisLog("err6: " + ex.Message + "\n" + ex.StackTrace); }
		}

		private void stopGpsMenuItem()
		{
            try
            {
                Other.keepGPSAlive(false);
                this.gpsUkljucen = 0;
                if (gps.Opened)
                {
                    gps.Close();
                    this.lblSearching.Visible = true;
                    this.lblSearching.Text = "GPS closed...";
                    Other.upisLog("GPS closed...");
                }
            }
            catch (Exception ex) { Other.upisLog("err7: " + ex.Message + "\n" + ex.StackTrace); }
		}

		/// <summary>
		/// Turns the GPS on and sets gpsUkljucen to 1 before opening, so the flag is 1 even if
		/// opening throws. A null Options.port selects the event-driven Gps object. Any other value
		/// opens GPSdirect on that port and starts timer3 polling.
		/// </summary>
		private void startGpsMenuItem()
		{
            try
            {
                Other.keepGPSAlive(true);
                this.gpsUkljucen = 1;
                if (Options.port == null)
                {
                    if (!gps.Opened)
                    {
                        gps.Open();
                        this.lblSearching.Text = "GPS opened...";
                        Other.upisLog("GPS opened...");
                    }
                }
                else
                {
                    GPSdirect.openGPS(Options.port);
                    this.timer3.Enabled = true;
                    this.lblSearching.Text = "GPS opened...";
                    Other.upisLog("GPS opened...");
                }
            }
            catch (Exception ex) { Other.upisLog("err8: " + ex.Message + "\n" + ex.StackTrace); }
		}

        /// <summary>
        /// Reads the device's general line info through TAPI and takes the IMEI from it. Any
        /// failure is logged and leaves IMEIUredjaja as "". The TAPI instance is shut down in every
        /// case.
        /// </summary>
        private void getIMEI()
        {
            OpenNETCF.Tapi.Tapi tapi = null;
            try
            {
                tapi = new OpenNETCF.Tapi.Tapi();
                tapi.Initialize();
                OpenNETCF.Tapi.Line line = tapi.CreateLine(0, OpenNETCF.Tapi.LINEMEDIAMODE.INTERACTIVEVOICE, OpenNETCF.Tapi.LINECALLPRIVILEGE.MONITOR);
                byte[] data = new byte[512];
                // The first four bytes carry the buffer's total size, which the call reads to
                // learn how much it may fill.
                BitConverter.GetBytes(data.Length).CopyTo(data, 0);
                int ret = OpenNETCF.Tapi.CellTSP.lineGetGeneralInfo(line.hLine, data);

                // A nonzero result is turned into an exception, so control goes to the catch and
                // the label stays empty.
                if (ret != 0)
                {
                    throw new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), "TAPI Error: " + System.Runtime.InteropServices.Marshal.GetLastWin32Error().ToString("X"));
                }
                // The byte offset of the string is read from position 40 and its byte length from
                // position 36. That range is decoded as UTF-16.
                string sResult = System.Text.Encoding.Unicode.GetString(data, BitConverter.ToInt32(data, 40), BitConverter.ToInt32(data, 36));
                // Text is cut at the first NUL. If none is present, IndexOf returns -1, Substring
                // throws, and the catch logs it.
                sResult = sResult.Substring(0, sResult.IndexOf(Convert.ToChar(0)));

                IMEIUredjaja = sResult;
                lblIMEI.Text = this.IMEIUredjaja;
                Other.upisLog("Get IMEI = " + this.IMEIUredjaja);
            }
            catch (Exception ex) { Other.upisLog("err9: " + ex.Message + "\n" + ex.StackTrace); }
            finally { if (tapi != null) tapi.Shutdown(); }
        }
		
		private void status_ParentChanged(object sender, EventArgs e)
		{
			
		}

        /// <summary>
        /// Ten-minute point, written only with a fix and with the GPS switched on.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (latituda != 0 && longituda != 0 && gpsUkljucen != 0)
            {
                this.upisUDatoteku(DotNetToUnix(DateTime.Now).ToString(), latituda.ToString().Replace(",", "."), longituda.ToString().Replace(",", "."), Math.Round(visina, 0).ToString(), kutKretanja, sateliti, brzina.ToString().Replace(",", "."), gpsUkljucen.ToString());
                Other.upisLog("EVENT: timer1 tick");
            }
        }

        /// <summary>
        /// Convert a long into a .net datetime instance
        /// </summary>
        /// <param name="unixTimestamp">A long containing a unix timestamp</param>
        /// <returns>A new datetime instance containing the result of the convertion</returns>
        public static DateTime UnixToDotNet(long unixTimestamp)
        {
            //Create a new instance
            DateTime day = DateTime.Parse("1/1/1970");

            //Return the conversion DST
            if (DateTime.Now.IsDaylightSavingTime())
            {
                // The offset depends on DateTime.Now, not on the timestamp. During DST 7200 s is
                // added, so 0 becomes 1970-01-01 02:00.
                return day.AddSeconds(unixTimestamp + 7200); 
            }
            // Outside DST 3600 s is added, so 0 becomes 1970-01-01 01:00.
            return day.AddSeconds(unixTimestamp + 3600);

        }

        /// <summary>
        /// Convert a .net datetime instance into a long
        /// </summary>
        /// <param name="datum">A datetime instance to be converted</param>
        /// <returns>The new long containing a unix timestamp</returns>
        public static int DotNetToUnix(DateTime datum)
        {
            //Convert to unix DST
            if (DateTime.Now.IsDaylightSavingTime())
            {
                // Inverse of UnixToDotNet; subtracts 7200 s during DST, so 1970-01-01 02:00 gives
                // 0.
                TimeSpan span = datum - new DateTime(1970, 1, 1);
                return ((int)span.TotalSeconds - 7200);
            }
            // Outside DST 1970-01-01 01:00:00 gives 3600 - 3600 = 0. The seconds are truncated by
            // the int cast.
            return (int)(datum - new DateTime(1970, 1, 1)).TotalSeconds - 3600;

        }

        /// <summary>
        /// Convert a long into a .net datetime instance
        /// </summary>
        /// <param name="unixTimestamp">A long containing a unix timestamp</param>
        /// <returns>A new datetime instance containing the result of the convertion</returns>
        public static DateTime UnixToDotNetGMT(long unixTimestamp)
        {
            //Create a new instance
            DateTime day = DateTime.Parse("1/1/1970");
            //Return the conversion GMT+0
            return day.AddSeconds(unixTimestamp);
        }

        /// <summary>
        /// Runs on the background thread started by timer2. It first uploads, then updates
        /// lokacija. The flag is cleared after the catch, so a failed pass still lets the next tick
        /// start a new thread.
        /// </summary>
        private void TheThread1()
        {
            Other.upisLog("Thread1 start");
            AktivnostThreada1 = true;
            try
            {
                //upis u bazu
                this.upisuBazu();
                //geocoding reverse
                if (latituda != 0 && longituda != 0)
                {
                    // Geocoding runs only with a fix, because 0 in either coordinate means none.
                    string result = GeocodeAddress(latituda.ToString().Replace(",", "."), longituda.ToString().Replace(",", "."));
                    // An empty result means the lookup failed and keeps the old text. A status
                    // code or the "disabled" message is non-empty, so it replaces the location.
                    if (!result.Equals("") && !lokacija.Equals(result))
                    {
                        lokacija = result;
                        Other.upisLog("Reverse location geocoding - " + Form1.lokacija);
                    }
                }
            }
            catch(Exception err) { Other.upisLog("err10: " + err.StackTrace); konekcijaNaBazu = false; }
            AktivnostThreada1 = false; Other.upisLog("Thread1 end");
        }

        /// <summary>
        /// When Options.internet is on, requests the address for lat,lng as XML. DataSet.ReadXml
        /// turns each element into a table. Status 200 returns the first Placemark address, else
        /// the first postal code, else "". Any other status is returned as its number. With
        /// internet off a fixed message comes back, and any exception returns "".
        /// </summary>
        public static string GeocodeAddress(string lat, string lng)
        {
            try
            {
                if (Options.internet)
                {
                    string serviceUrl = "http://maps.google.com/maps/geo?q=" + lat + "," + lng + "&output=xml&hl=us&oe=utf-8&key=YOUR_API_KEY";

                    System.Net.WebRequest wrGETURL;

                    wrGETURL = WebRequest.Create(serviceUrl);
                    // Waits up to 60 s; the thread calling this is held that long.
                    wrGETURL.Timeout = 60000;
                    wrGETURL.Method = "POST";
                    string Parametar = "This is a test that posts this string to a Web server.";

                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Parametar);

                    wrGETURL.ContentType = "application/x-www-form-urlencoded";
                    wrGETURL.ContentLength = bytes.Length;

                    Stream objStream = wrGETURL.GetRequestStream();

                    objStream.Write(bytes, 0, bytes.Length);

                    objStream.Close();

                    System.Net.WebResponse objResponse = wrGETURL.GetResponse();

                    objStream = objResponse.GetResponseStream();

                    System.IO.StreamReader objReader = new System.IO.StreamReader(objStream, System.Text.Encoding.UTF8);

                    string sLine = objReader.ReadToEnd();

                    wrGETURL.Abort();

                    System.IO.StringReader xmlStream = new System.IO.StringReader(sLine);
                    DataSet ds = new DataSet();
                    ds.ReadXml(xmlStream);

                    // The code is read from the first row of the Status table. A missing table or
                    // column throws and ends in the catch, returning "".
                    int status = int.Parse((string)ds.Tables["Status"].Rows[0]["code"]);

                    wrGETURL = null;

                    if (status == 200)
                    {
                        if (ds.Tables["Placemark"] != null)
                            return (string)ds.Tables["Placemark"].Rows[0]["address"];
                        else if (ds.Tables["PostalCode"] != null)
                            return (string)ds.Tables["PostalCode"].Rows[0]["PostalCodeNumber"];
                        else return "";
                    }
                    else return status.ToString();
                }
                else return "\"Use internet connection\" is disabled!";
            }
            catch (Exception err) { Other.upisLog("err11: " + err.Message + "\n" + err.StackTrace); return ""; }
        }

        /// <summary>
        /// Asks the server for the object id that belongs to IMEIUredjaja. A non-empty body is
        /// taken as the id and marks the connection as up. An empty body, internet off or any error
        /// sets konekcijaNaBazu to false and returns "".
        /// </summary>
        public string getIdObjekta()
        {
            try
            {
                if (Options.internet)
                {
                    string serviceUrl = "http://tracker.example/mobid.asp?IMEI=" + IMEIUredjaja;

                    System.Net.WebRequest wrGETURL;

                    wrGETURL = WebRequest.Create(serviceUrl);
                    // Waits up to 20 s for the id lookup.
                    wrGETURL.Timeout = 20000;
                    wrGETURL.Method = "POST";
                    string Parametar = "This is a test that posts this string to a Web server.";

                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Parametar);

                    wrGETURL.ContentType = "application/x-www-form-urlencoded";
                    wrGETURL.ContentLength = bytes.Length;

                    Stream objStream = wrGETURL.GetRequestStream();

                    objStream.Write(bytes, 0, bytes.Length);

                    objStream.Close();

                    System.Net.WebResponse objResponse = wrGETURL.GetResponse();

                    objStream = objResponse.GetResponseStream();

                    System.IO.StreamReader objReader = new System.IO.StreamReader(objStream, System.Text.Encoding.UTF8);

                    string sLine = objReader.ReadToEnd();

                    wrGETURL.Abort();
                    // The body is used exactly as received, including any surrounding whitespace.
                    if (!sLine.Equals(""))
                    {
                        konekcijaNaBazu = true;
                        Other.upisLog("Object ID = " + sLine);
                        return sLine;
                    }
                }
            }
            catch (Exception err) { Other.upisLog("err12: " + err.Message + "\n" + err.StackTrace); }
            konekcijaNaBazu = false;
            return "";
        }

        /// <summary>
        /// Called by TheThread1 and by exitMenuItem_Click. Each stored row's query string is
        /// appended to the server URL. A row the server answers with an empty body is marked
        /// deleted and counted. One Update then removes those rows, and the rest wait for the next
        /// pass. It returns true only when a full pass finished.
        /// </summary>
        public Boolean upisuBazu()
        {
            if (idObjekta.Equals(""))
            {
                // With no id, the call below goes to the server again, so each pass retries until
                // an id is known.
                idObjekta = getIdObjekta();
            }
            // One pass at a time, so the upload thread and the exit path never send the same rows.
            // Other.conn is locked only for each use, so the UI thread still writes rows meanwhile.
            lock (slanjeLock)
            if (Options.internet && !idObjekta.Equals(""))
            {
                SqlCeDataAdapter da = new SqlCeDataAdapter("SELECT * FROM Data", Other.conn);
                // Loads the table's primary key, which the command builder needs to generate the
                // DELETE used by Update.
                da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // Registering the builder with the adapter lets da.Update produce the delete
                // commands.
                SqlCeCommandBuilder cb = new SqlCeCommandBuilder(da);
                DataTable dt = new DataTable();
                dt.Clear();
                // Only the fill holds the connection. Rows the UI inserts during the pass are not
                // in dt and are sent on the next pass.
                lock (Other.conn) da.Fill(dt);
                try
                {
                    foreach (DataRow drTemp in dt.Rows)
                    {
                        // Each row already holds "sat_time=...&lat=...&eventIO=0", so the request
                        // carries idObjekta followed by that string.
                        string serviceUrl = "http://tracker.example/mobupis.asp?idObjekta=" + idObjekta + "&" + drTemp["Data"].ToString();

                        System.Net.WebRequest wrGETURL;

                        wrGETURL = WebRequest.Create(serviceUrl);
                        wrGETURL.Timeout = 30000;
                        wrGETURL.Method = "POST";
                        string Parametar = "This is a test that posts this string to a Web server.";

                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Parametar);

                        wrGETURL.ContentType = "application/x-www-form-urlencoded";
                        wrGETURL.ContentLength = bytes.Length;

                        Stream objStream = wrGETURL.GetRequestStream();

                        objStream.Write(bytes, 0, bytes.Length);

                        objStream.Close();

                        System.Net.WebResponse objResponse = wrGETURL.GetResponse();

                        objStream = objResponse.GetResponseStream();

                        System.IO.StreamReader objReader = new System.IO.StreamReader(objStream, System.Text.Encoding.UTF8);

                        string sLine = objReader.ReadToEnd();

                        wrGETURL.Abort();
                        // An empty body counts as accepted. A non-empty body leaves the row in
                        // place to be sent again later.
                        if (sLine.Equals(""))
                        {
                            konekcijaNaBazu = true;
                            slanjeuBazu = DateTime.Now.ToString();
                            Other.upisLog("Server write = " + drTemp["Data"].ToString());
                            // Delete only marks the row; it is removed from the table when
                            // da.Update runs.
                            drTemp.Delete();
                            upisRedaNaServer++;
                        }
                    }
                    // Commits all deletions from the pass at once.
                    lock (Other.conn) da.Update(dt);
                    return true;
                }
                catch (Exception err)
                {
                    Other.upisLog("err13: " + err.Message + "\n" + err.StackTrace);
                    konekcijaNaBazu = false;
                }
                // Reached after an error. Rows accepted before the failure are still deleted here,
                // so they are not sent twice.
                lock (Other.conn) da.Update(dt);
            }
            return false;
        }

        /// <summary>
        /// Inserts one point as a query string into the local Data table. It only does so when
        /// brSat parses above 2. FillSchema loads the columns but no rows, so Update inserts just
        /// the new row. It returns false when skipped or on any error.
        /// </summary>
        private Boolean upisUDatoteku(string sat_time, string lat, string lon, string alt, string angle, string brSat, string speed, string din1)
        {
            try
            {
                // An empty count returns false. A non-numeric count throws and also ends as false.
                if (!brSat.Equals("") && int.Parse(brSat) > 2)
                {
                    SqlCeDataAdapter da = new SqlCeDataAdapter("SELECT * FROM Data", Other.conn);
                    da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    SqlCeCommandBuilder cb = new SqlCeCommandBuilder(da);
                    DataTable dt = new DataTable();
                    dt.Clear();
                    lock (Other.conn) da.FillSchema(dt, SchemaType.Source);

                    // Example:
                    // "sat_time=1200000000&lat=45.5&lon=16.25&alt=120&angle=90&brSat=5&speed=36&din1=1&eventIO=0".
                    // This text is sent later unchanged.
                    string zapis = "sat_time=" + sat_time + "&lat=" + lat + "&lon=" + lon + "&alt=" + alt +
                         "&angle=" + angle + "&brSat=" + brSat + "&speed=" + speed + "&din1=" + din1 + "&eventIO=" + eventIO;
                    // Reset as soon as it is copied into the string, so only one row carries the
                    // flag.
                    this.eventIO = 0;

                    DataRow newDataRow = dt.NewRow();
                    newDataRow["Data"] = zapis;
                    dt.Rows.Add(newDataRow);
                    lock (Other.conn) da.Update(dt);

                    upisRedauDatoteku++;
                    Other.upisLog("Local write = " + zapis);
                    return true;
                }
            }
            catch (Exception err) { Other.upisLog("err14: " + err.Message + "\n" + err.StackTrace); }
            return false;
        }

        /// <summary>
        /// Great-circle distance in kilometres by the spherical law of cosines. The central angle
        /// in degrees times 60 gives nautical miles, times 1.1515 gives statute miles, and times
        /// 1.609344 gives km. One degree of latitude therefore gives about 111.2 km.
        /// </summary>
        private double distance(double lat1, double lon1, double lat2, double lon2)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515 * 1.609344;
            // For identical points, rounding can push the cosine just above 1, and Acos then
            // returns NaN; that case is reported as 0.
            if (double.IsNaN(dist))
            {
                return 0;
            }
            return (dist);
        }

        private double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Every 30 s, keeps the GPS alive or prevents sleep, depending on the menu. It also
        /// refreshes the connection icon and starts an upload thread when none is running.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            if (!preventSleep)
            {
                Other.keepGPSAlive(true);
            }
            else
            {
                Other.preventSleep();
            }
            if (konekcijaNaBazu)
            {
                this.pictureBox7.Visible = false;
                this.pictureBox8.Visible = true;
            }
            else
            {
                this.pictureBox7.Visible = true;
                this.pictureBox8.Visible = false;
            }
            // With no fix yet, UpdateData is called here, so elapsed time and counters still
            // refresh on this timer.
            if (latituda == 0 && longituda == 0)
            {
                this.UpdateData(sender, e);
            }
            if (AktivnostThreada1 == false)
            {
                Thread objThread1 = new Thread(new ThreadStart(TheThread1));
                // The upload thread runs at highest priority. Its network waits happen there, not
                // on the UI thread.
                objThread1.Priority = ThreadPriority.Highest;
                objThread1.Start();
            }
        }

        /// <summary>
        /// Toggled by menuItem1; read by timer2_Tick to choose between keepGPSAlive and
        /// preventSleep.
        /// </summary>
        Boolean preventSleep = false;
        private void menuItem1_Click(object sender, EventArgs e)
        {
            if (menuItem1.Checked)
            {
                menuItem1.Checked = false;
                preventSleep = false;
            }
            else
            {
                menuItem1.Checked = true;
                preventSleep = true;
            }
        }

        /// <summary>
        /// Removes the Hide and Redirect values under the GPS settings key. If the key is missing,
        /// GetValue on null throws. That exception, and any other here, is swallowed.
        /// </summary>
        private void revealGPSIcon()
        {
            try
            {
                RegistryKey GPSSetting = Registry.LocalMachine.OpenSubKey("ControlPanel\\GPS Settings", true);
                if (GPSSetting.GetValue("Hide") != null)
                {
                    GPSSetting.DeleteValue("Hide");
                }
                if (GPSSetting.GetValue("Redirect") != null)
                {
                    GPSSetting.DeleteValue("Redirect");
                }
                GPSSetting.Close();
            }
            catch (Exception) { /* no admin rights*/ }
        }

        /// <summary>
        /// Toggles between portrait and 90° landscape and repaints; OnPaint then widens the
        /// centered labels.
        /// </summary>
        private void menuItem3_Click(object sender, EventArgs e)
        {
            if (menuItem3.Checked)
            {
                menuItem3.Checked = false;
                SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
            }
            else
            {
                menuItem3.Checked = true;
                SystemSettings.ScreenOrientation = ScreenOrientation.Angle90;
            }
            this.Refresh();
        }

        /// <summary>
        /// Compares Options.port before and after the dialog. A change from null to a port only
        /// asks for a restart, because the Gps object stays open. A change from one port to
        /// another, or to null, closes GPSdirect and timer3 and reopens on the new source. An
        /// unchanged port does nothing.
        /// </summary>
        private void menuItem4_Click(object sender, EventArgs e)
        {
            Options.getOptions();
            string port = Options.port;
            GpsSample.frmOptions frmOpt = new GpsSample.frmOptions();
            frmOpt.ShowDialog();
            string portAfter = Options.port;
            if (port == null)
            {
                if (portAfter != null)
                {
                    MessageBox.Show("For the changes to take effect, please restart application.", "GPS settings change");
                }
            }
            else if (!port.Equals(portAfter))
            {
                timer3.Enabled = false;
                GPSdirect.closeGPS();
                this.lblSearching.Visible = true;
                this.lblSearching.Text = "GPS closed...";
                Other.upisLog("GPS closed...");
                if (portAfter == null)
                {
                    if (!gps.Opened)
                    {
                        gps.Open();
                        this.lblSearching.Visible = true;
                        this.lblSearching.Text = "GPS opened...";
                        Other.upisLog("GPS opened...");
                    }
                }
                else
                {
                    GPSdirect.openGPS(portAfter);
                    this.timer3.Enabled = true;
                    this.lblSearching.Text = "GPS opened...";
                    Other.upisLog("GPS opened...");
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // On every paint, the wide labels are stretched to the screen width so their centered
            // text follows rotation.
            base.OnPaint(e);
                this.lblSpeed.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                this.TransparentLabel9.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                this.lblDistance.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                this.TransparentLabel6.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                this.lblLocation.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
        }

        /// <summary>
        /// Turning off clears logEnabled before the file is closed. Turning on opens the file
        /// before logEnabled is set. Either way logEnabled is true only while the file is open.
        /// </summary>
        private void menuItem5_Click(object sender, EventArgs e)
        {
            if (menuItem5.Checked)
            {
                menuItem5.Checked = false;
                Other.logEnabled = false;
                Other.closeLogFile();
            }
            else
            {
                menuItem5.Checked = true;
                Other.openLogFile();
                Other.logEnabled = true;
            }
        }

        /// <summary>
        /// Same flow as UpdateData, but for the serial-port source. Values are taken without
        /// validity flags, speed is not doubled, and the write and odometer thresholds are 0.1 km
        /// instead of 0.25 km.
        /// </summary>
        private void UpdateDataDirect(EventArgs args)
        {
            this.lblVrijeme.Text = (DateTime.Now - dtStart).ToString();
            if (!lblLocation.Text.Equals(lokacija)) lblLocation.Text = lokacija;
            if (konekcijaNaBazu)
            {
                this.pictureBox7.Visible = false;
                this.pictureBox8.Visible = true;
            }
            else
            {
                this.pictureBox7.Visible = true;
                this.pictureBox8.Visible = false;
            }
            this.lblDataUpdate.Text = slanjeuBazu;
            this.lblData.Text = "(" + upisRedaNaServer + "/" + upisRedauDatoteku + ")";
            try
            {
                // No validity check applies, so whatever GPSdirect holds, including 0, becomes the
                // shared position.
                latituda = GPSdirect.latitude;
                longituda = GPSdirect.longitude;
                this.lblCoordinates.Text = latituda.ToString().Replace(",", ".") + ", " + longituda.ToString().Replace(",", ".");
                if (GPSdirect.satellitesInUse < 2)
                {
                    this.lblSearching.Text = "Searching for satellites...";
                    this.lblSearching.Visible = false;
                    this.lblSearching.Visible = true;
                }
                else
                {
                    this.lblSearching.Text = "";
                    this.lblSearching.Visible = false;
                }
                this.sateliti = GPSdirect.satellitesInUse.ToString();
                this.lblsatellites.Text = GPSdirect.satellitesInUse + "/" + GPSdirect.satellitesInView + " (" + GPSdirect.satellitesCount + ")";
                brzina = GPSdirect.speed;
                this.lblSpeed.Text = brzina.ToString("0.0").Replace(",", ".");
                visina = GPSdirect.altitude;
                this.lblAltitude.Text = visina.ToString("0") + " m";
                this.kutKretanja = GPSdirect.angle.ToString();
                // The same wrap-around comparison as in UpdateData; a turn from 350° to 10° counts
                // as 20° and writes a point.
                if (Math.Abs(Math.IEEERemainder(zadnjiKutKretanja - GPSdirect.angle, 360)) > 15)
                {
                    if (latituda != 0 && longituda != 0 && gpsUkljucen != 0)
                    {
                        zadnjiKutKretanja = GPSdirect.angle;
                        this.upisUDatoteku(DotNetToUnix(DateTime.Now).ToString(), latituda.ToString().Replace(",", "."), longituda.ToString().Replace(",", "."), Math.Round(visina, 0).ToString(), kutKretanja, sateliti, brzina.ToString().Replace(",", "."), gpsUkljucen.ToString());
                        Other.upisLog("EVENT: angle > 15");
                    }
                }
                this.lblAngle.Text = GPSdirect.angle.ToString("0") + " °";

                //EVENT '3': Upis svakih 100 m
                if (distance(latitudaUpisa, longitudaUpisa, latituda, longituda) > 0.1 && gpsUkljucen != 0 && !this.sateliti.Equals("") && int.Parse(this.sateliti) > 2)
                {
                    // Fires when the fix is more than 0.1 km from the last write and more than 2
                    // satellites are in use.
                    this.upisUDatoteku(DotNetToUnix(DateTime.Now).ToString(), latituda.ToString().Replace(",", "."), longituda.ToString().Replace(",", "."), Math.Round(visina, 0).ToString(), kutKretanja, sateliti, brzina.ToString().Replace(",", "."), gpsUkljucen.ToString());
                    Other.upisLog("EVENT: distance > 100 m");
                    latitudaUpisa = latituda;
                    longitudaUpisa = longituda;
                    if (latitudaDistance == 0 || longitudaDistance == 0)
                    {
                        latitudaDistance = latituda;
                        longitudaDistance = longituda;
                    }
                }

                //brojac za izmjerenu daljinu
                if (distance(latitudaDistance, longitudaDistance, latituda, longituda) > 0.1)
                {
                    // Just as in UpdateData, the first step from a zero anchor only sets the
                    // anchor and adds nothing.
                    if (latitudaDistance != 0 && longitudaDistance != 0 && latituda != 0 && longituda != 0)
                    {
                        distanceFromStart = distanceFromStart + double.Parse(distance(latitudaDistance, longitudaDistance, latituda, longituda).ToString("0.00"));
                    }
                    latitudaDistance = latituda;
                    longitudaDistance = longituda;
                    if (latitudaUpisa == 0 || longitudaUpisa == 0)
                    {
                        latitudaUpisa = latituda;
                        longitudaUpisa = longituda;
                    }
                }
                this.lblDistance.Text = distanceFromStart.ToString("0.0").Replace(",", ".");

            }
            catch (Exception ex) { Other.upisLog("err5: " + ex.Message + "\n" + ex.StackTrace); }
        }

        /// <summary>
        /// Runs once a second while a serial port is in use; the direct GPS has no events of its
        /// own here.
        /// </summary>
        private void timer3_Tick(object sender, EventArgs e)
        {
            UpdateDataDirect(e);
        }

        /// <summary>
        /// Opens the map form without a modal wait, so tracking and timers continue.
        /// </summary>
        private void menuItem6_Click(object sender, EventArgs e)
        {
            GpsSample.Map mapForm = new GpsSample.Map();
            mapForm.Show();
        }
	}
}
