/*
 * Drives Form1, frmOptions and Map from NUnit on the test thread, with the stubs steered by
 * environment variables (IMEI, GPS_FIXES) and a Python test server that writes each received
 * upload line to a file. Private members are reached by name through reflection (Call, Field,
 * Nmea), so renaming a field or handler breaks these tests at run time, not at build. Clean gives
 * every test an empty registry key, log, database and received file; Until and WhenShown let the
 * UI thread handle timers, background results and modal dialogs while a test waits.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using NUnit.Framework;
using GpsSample;
using GpsTest;

namespace GpsTracker.Tests
{
	/// <summary>
	/// The jobs of the main screen, run through Form1 as Main joins it, with the stand-ins and the
	/// server stand-in (started here, reached as http_proxy).
	/// </summary>
	[TestFixture]
	public class TrackerTests
	{
		const string Imei = "356938035643809";
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		static readonly string testDir = AppDomain.CurrentDomain.BaseDirectory;
		/// <summary>
		/// The folder of the program's assembly, where Other keeps GpsTracker.log and
		/// GpsTracker.sdf.
		/// </summary>
		static readonly string programDir = Path.GetDirectoryName(typeof(Other).Assembly.Location);
		string received;
		Process server;
		Form1 form;

		[TestFixtureSetUp]
		public void StartServer()
		{
			// Binding port 0 lets the system choose a free port, which is read and released so the
			// test server can bind it.
			TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			received = Path.Combine(Path.GetTempPath(), "received-" + port + ".txt");
			ProcessStartInfo psi = new ProcessStartInfo("python3", "\"" + Path.Combine(testDir, "../../../stubs/server.py") + "\" " + port + " \"" + received + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardError = true;
			server = Process.Start(psi);
			// Standard error is drained asynchronously, so the server's messages cannot fill the
			// pipe.
			server.BeginErrorReadLine();
			Assert.IsTrue(Until(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } }, 10000), "server stand-in");
			// Mono sends HTTP requests through the proxy in http_proxy, so the program's uploads,
			// geocoding and map requests reach the test server; child processes inherit it.
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		}

		[TestFixtureTearDown]
		public void StopServer()
		{
			server.Kill();
		}

		[SetUp]
		public void Clean()
		{
			// The log is switched off and its file closed first, because Other keeps the file open
			// for appending.
			Other.logEnabled = false;
			Other.closeLogFile();
			File.Delete(Path.Combine(programDir, "GpsTracker.log"));
			File.Delete(Path.Combine(programDir, "GpsTracker.sdf"));
			File.Delete(received);
			// false lets the delete pass when the key is missing; getOptions below then keeps its
			// defaults: port null, internet on, clearData off.
			Registry.CurrentUser.DeleteSubKeyTree("Software\\GpsTracker", false);
			Environment.SetEnvironmentVariable("IMEI", Imei);
			// Without GPS_FIXES the GPS stub raises no fix, so a position comes only from Fix, a
			// fixes file or NMEA.
			Environment.SetEnvironmentVariable("GPS_FIXES", null);
			Form1.latituda = 0;
			Form1.longituda = 0;
			Form1.lokacija = "";
			// Zeroes every public static field of GPSdirect; Convert.ChangeType turns the int 0
			// into the 0.0 or 0f that each double or float field needs.
			foreach (FieldInfo f in typeof(GPSdirect).GetFields()) f.SetValue(null, Convert.ChangeType(0, f.FieldType));
			Options.getOptions();
		}

		[TearDown]
		public void Close()
		{
			if (form != null) form.Close();
			form = null;
			// closeGPS does nothing when no port was opened, so it can follow every test.
			GPSdirect.closeGPS();
		}

		[Test]
		public void StartShowsMainScreenWithLogDatabaseAndGps()
		{
			Start();
			Assert.IsTrue(form.Visible);
			Assert.AreEqual("Exit", form.Menu.MenuItems[0].Text);
			Assert.AreEqual("Prevent sleep,Landscape,Log,Options,Map", string.Join(",", form.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Select(m => m.Text)));
			Assert.IsTrue(((MenuItem)Field(form, "menuItem5")).Checked);
			StringAssert.Contains("method Form1_Load", Log());
			Assert.IsTrue(((Gps)Field(form, "gps")).Opened);
			Assert.AreEqual(0, Rows().Length);
		}

		[Test]
		public void ImeiShownOrErr9WithoutRadio()
		{
			Start();
			// The Tapi stub returns the IMEI variable as the serial number; with the variable
			// cleared it returns an error, lblIMEI stays empty and err9 is logged.
			Assert.AreEqual(Imei, Text("lblIMEI"));
			form.Close();
			Environment.SetEnvironmentVariable("IMEI", null);
			Start();
			Assert.AreEqual("", Text("lblIMEI"));
			StringAssert.Contains("err9: TAPI Error", Log());
		}

		[Test]
		public void DriverFixesShownAndStoredOnFirstFixDistanceAndTurn()
		{
			// Fields per line: latitude, longitude, speed in knots, altitude, heading, satellites
			// in solution, satellites in view. The first line has one satellite in solution, under
			// the stub's three, so its position is not valid.
			Environment.SetEnvironmentVariable("GPS_FIXES", Fixes(
				"45.80500 15.97850 0.0 120 0 1 4",
				"45.80500 15.97850 5.0 121 0 4 7",
				"45.80800 15.97850 12.5 125 0 6 9",
				"45.80950 15.97850 12.5 125 0 6 9",
				"45.80950 15.97850 12.5 125 90 6 9"));
			Start();
			// The format is in solution/in view (count); the stub makes the count equal to the
			// satellites in view.
			Assert.IsTrue(Until(() => Text("lblsatellites") == "1/4 (4)", 5000));
			Assert.AreEqual("Searching for satellites...", Text("lblSearching"));
			Assert.IsTrue(Until(() => Text("lblAngle") == "90 °" && Text("lblData") == "(0/3)", 10000));
			string[] rows = Rows();
			// Three rows are expected: the first valid fix (eventIO=1), then 45.808, 0.003° or
			// about 334 m on, then the turn to heading 90 at 45.8095; 45.8095 at heading 0 adds
			// none.
			Assert.AreEqual(3, rows.Length, string.Join("\n", rows));
			StringAssert.Contains("&lat=45.805&lon=15.9785&alt=121&angle=0&brSat=4&speed=10&din1=1&eventIO=1", rows[0]);
			StringAssert.Contains("&lat=45.808&lon=15.9785&alt=125&angle=0&brSat=6&speed=25&din1=1&eventIO=0", rows[1]);
			StringAssert.Contains("&lat=45.8095&lon=15.9785&alt=125&angle=90&", rows[2]);
			Assert.AreEqual("45.8095, 15.9785", Text("lblCoordinates"));
			Assert.AreEqual("6/9 (9)", Text("lblsatellites"));
			Assert.AreEqual("25.0", Text("lblSpeed"));
			Assert.AreEqual("125 m", Text("lblAltitude"));
			Assert.AreEqual("0.3", Text("lblDistance"));
		}

		[Test]
		public void SerialNmeaShownAndStoredEvery100mAndOnTurns()
		{
			string dir = TempDir();
			// socat links two pseudo-terminals: the program opens dir/gps as its serial port, and
			// what the test writes to dir/feed comes out there.
			Process socat = Process.Start("socat", "pty,raw,echo=0,link=" + dir + "/gps pty,raw,echo=0,link=" + dir + "/feed");
			try
			{
				Assert.IsTrue(Until(() => File.Exists(dir + "/gps") && File.Exists(dir + "/feed"), 5000));
				Options.port = dir + "/gps";
				Options.setOptions();
				Start();
				StringAssert.DoesNotContain("err8", Log());
				using (StreamWriter feed = new StreamWriter(dir + "/feed"))
				{
					feed.NewLine = "\r\n";
					feed.AutoFlush = true;
					// One write, so that one poll of timer3 sees the whole fix.
					feed.Write("$GPGGA,120000,4548.3000,N,01558.7100,E,1,06,0.9,130.0,M,42.0,M,,*4F\r\n" +
						"$GPRMC,120000,A,4548.3000,N,01558.7100,E,10.0,90.0,131226,,,A*62\r\n" +
						"$GPGSV,2,1,08,01,40,083,46,02,17,308,41,12,07,344,39,14,22,228,45*75\r\n" +
						"$GPGSV,2,2,08,15,10,100,,16,20,200,30,17,30,300,,18,40,050,20*7A\r\n");
					// GGA gives 6 in use; the GSV messages carry an SNR on 4 and then 2 of their
					// satellites, so 6 in view, and the total 8 from the last message: 6/6 (8).
					Assert.IsTrue(Until(() => Text("lblsatellites") == "6/6 (8)", 5000), Text("lblsatellites"));
					// 4548.3000 is 45 + 48.3/60 = 45.805; 01558.7100 is 15 + 58.71/60 = 15.9785.
					Assert.AreEqual("45.805, 15.9785", Text("lblCoordinates"));
					// 10.0 knots × 1.852 = 18.52 km/h, shown as 18.5.
					Assert.AreEqual("18.5", Text("lblSpeed"));
					Assert.AreEqual("130 m", Text("lblAltitude"));
					Assert.AreEqual("90 °", Text("lblAngle"));
					feed.WriteLine("$GPGGA,120010,4548.3300,N,01558.7100,E,1,06,0.9,130.0,M,42.0,M,,*4F");
					// 4548.3300 gives 45.8055, only 0.0005° or about 56 m past the first fix.
					Assert.IsTrue(Until(() => Text("lblCoordinates") == "45.8055, 15.9785", 5000));
					feed.WriteLine("$GPGGA,120020,4548.4000,N,01558.7100,E,1,06,0.9,130.0,M,42.0,M,,*4F");
					// 4548.4000 gives 45.80667, about 185 m past the first fix.
					Assert.IsTrue(Until(() => Text("lblCoordinates").StartsWith("45.8066"), 5000));
				}
				string[] rows = Rows();
				Assert.AreEqual(3, rows.Length, string.Join("\n", rows));
				StringAssert.Contains("&lat=45.805&lon=15.9785&alt=130&angle=90&brSat=6&speed=18.52&din1=1&eventIO=1", rows[0]);
				StringAssert.Contains("&lat=45.805&", rows[1]);
				StringAssert.Contains("&lat=45.8066", rows[2]);
			}
			finally { socat.Kill(); }
		}

		[Test]
		public void NmeaHemispheresAndVoidFixes()
		{
			// 3351.0000 S gives −(33 + 51/60) = −33.85 and 15112.6000 W gives −(151 + 12.6/60) =
			// −151.21. The text after * is cut off unread, so *00 serves as a checksum.
			Nmea("$GPGGA,120000,3351.0000,S,15112.6000,W,1,05,0.9,12.0,M,,M,,*00");
			Assert.AreEqual(-33.85, GPSdirect.latitude, 1e-9);
			Assert.AreEqual(-151.21, GPSdirect.longitude, 1e-9);
			Assert.AreEqual(5, GPSdirect.satellitesInUse);
			// An RMC with status V is dropped whole: neither its position nor its course 180 is
			// taken.
			Nmea("$GPRMC,120001,V,0000.000,N,00000.000,E,50.0,180.0,131226,,,N*00");
			Assert.AreEqual(-33.85, GPSdirect.latitude, 1e-9);
			Assert.AreNotEqual(180f, GPSdirect.angle);
			// GGA quality 0 zeroes satellitesInUse but keeps the last position.
			Nmea("$GPGGA,120002,,,,,0,00,,,M,,M,,*00");
			Assert.AreEqual(0, GPSdirect.satellitesInUse);
			Assert.AreEqual(-33.85, GPSdirect.latitude, 1e-9);
		}

		[Test]
		public void TimerRowOnlyWithFix()
		{
			Start();
			Call("timer1_Tick", null, EventArgs.Empty);
			Assert.AreEqual(0, Rows().Length);
			Fix();
			Call("timer1_Tick", null, EventArgs.Empty);
			string[] rows = Rows();
			Assert.AreEqual(1, rows.Length);
			StringAssert.Contains("&lat=45.81&lon=15.97&", rows[0]);
			StringAssert.Contains("EVENT: timer1 tick", Log());
		}

		[Test]
		public void UploadSendsAcceptedRowsKeepsRefusedAndNeedsAKnownImei()
		{
			Start();
			Fix();
			Call("timer1_Tick", null, EventArgs.Empty);
			// Adds a row whose latitude is x; the upload is expected to send only the timer's row
			// and leave this one.
			Call("upisUDatoteku", "1", "x", "15.97", "100", "0", "5", "0", "1");
			Assert.IsTrue(form.upisuBazu());
			string[] sent = File.ReadAllLines(received);
			Assert.AreEqual(1, sent.Length);
			StringAssert.StartsWith("idObjekta=17&sat_time=", sent[0]);
			StringAssert.Contains("&lat=45.81&lon=15.97&", sent[0]);
			Assert.AreEqual(1, Rows().Length);
			StringAssert.Contains("&lat=x&", Rows()[0]);
			Call("UpdateData", null, EventArgs.Empty);
			Assert.AreEqual("(1/2)", Text("lblData"));
			Assert.AreNotEqual("No update", Text("lblDataUpdate"));
			// The upload thread and the exit path at once: each row is sent once.
			for (int i = 0; i < 20; i++) Call("timer1_Tick", null, EventArgs.Empty);
			Call("timer2_Tick", null, EventArgs.Empty);
			Assert.IsTrue(form.upisuBazu());
			Assert.IsTrue(Until(() => Log().Contains("Thread1 end") && !(bool)Field(form, "AktivnostThreada1"), 30000));
			Assert.AreEqual(21, File.ReadAllLines(received).Length);
			Assert.AreEqual(1, Rows().Length);
			form.Close();

			// With another IMEI upisuBazu returns false and neither the table nor the received
			// file changes.
			Environment.SetEnvironmentVariable("IMEI", "111111111111111");
			Start();
			Assert.IsFalse(form.upisuBazu());
			Assert.AreEqual(1, Rows().Length);
			Assert.AreEqual(21, File.ReadAllLines(received).Length);
		}

		[Test]
		public void LocationFromGeocoderAfterUploadPass()
		{
			Start();
			Fix();
			// Run on the test thread, so the location is set before the next line.
			Call("TheThread1");
			Assert.AreEqual("Trg bana Jelacica, 10000 Zagreb, Croatia", Form1.lokacija);
			Call("UpdateData", null, EventArgs.Empty);
			Assert.AreEqual(Form1.lokacija, Text("lblLocation"));
			Assert.AreEqual("601", Form1.GeocodeAddress("x", "15.97"));
		}

		[Test]
		public void OptionsDialogSavesAndTheyApplyAtNextStart()
		{
			Start();
			Fix();
			Call("timer1_Tick", null, EventArgs.Empty);
			form.Close();
			Assert.IsNull(Options.port);
			Assert.IsTrue(Options.internet);
			Assert.IsFalse(Options.clearData);

			// Never shown; the constructor alone loads Options into the controls.
			frmOptions dialog = new frmOptions();
			Assert.AreEqual("GPS driver", ((ComboBox)Field(dialog, "cmbPort")).Text);
			Assert.IsTrue(((CheckBox)Field(dialog, "chkInternet")).Checked);
			((ComboBox)Field(dialog, "cmbPort")).Text = "/dev/ttyS9";
			((CheckBox)Field(dialog, "chkInternet")).Checked = false;
			((MenuItem)Field(dialog, "cancelMenuItem")).PerformClick();
			// Cancel wrote nothing, so the registry still gives the defaults.
			Options.getOptions();
			Assert.IsNull(Options.port);
			Assert.IsTrue(Options.internet);

			dialog = new frmOptions();
			((ComboBox)Field(dialog, "cmbPort")).Text = "/dev/ttyS9";
			((CheckBox)Field(dialog, "chkInternet")).Checked = false;
			((CheckBox)Field(dialog, "chkClearData")).Checked = true;
			((MenuItem)Field(dialog, "okMenuItem")).PerformClick();
			Assert.AreEqual(DialogResult.OK, dialog.DialogResult);
			// Cleared first, so the assert proves the value came back from the registry.
			Options.port = null;
			Options.getOptions();
			Assert.AreEqual("/dev/ttyS9", Options.port);
			Assert.IsFalse(Options.internet);
			Assert.IsTrue(Options.clearData);

			// With clearData saved, this start empties the table the first start filled; with
			// internet off nothing is uploaded and geocoding returns the message.
			Start();
			Assert.AreEqual(0, Rows().Length);
			Fix();
			Call("timer1_Tick", null, EventArgs.Empty);
			Assert.IsFalse(form.upisuBazu());
			Assert.AreEqual(1, Rows().Length);
			Assert.IsFalse(File.Exists(received));
			Assert.AreEqual("\"Use internet connection\" is disabled!", Form1.GeocodeAddress("45.81", "15.97"));
		}

		[Test]
		public void OptionsSwitchTheGpsSource()
		{
			Options.port = "/dev/ttyNONE";
			Options.setOptions();
			form = new Form1();
			// Set before the call, because menuItem4_Click shows the dialog modally and returns
			// only after OK closes it.
			WhenShown<frmOptions>("Options", d => { ((ComboBox)Field(d, "cmbPort")).Text = "GPS driver"; ((MenuItem)Field(d, "okMenuItem")).PerformClick(); });
			Call("menuItem4_Click", null, EventArgs.Empty);
			Assert.IsNull(Options.port);
			Assert.IsTrue(((Gps)Field(form, "gps")).Opened);
			Assert.IsFalse(((System.Windows.Forms.Timer)Field(form, "timer3")).Enabled);

			bool restartAsked = false;
			WhenShown<frmOptions>("Options", d => { ((ComboBox)Field(d, "cmbPort")).Text = "/dev/ttyNONE"; ((MenuItem)Field(d, "okMenuItem")).PerformClick(); });
			// Choosing a serial port is expected to bring up a window titled "GPS settings
			// change"; timer3 stays off.
			WhenShown<Form>("GPS settings change", m => { restartAsked = true; m.Close(); });
			Call("menuItem4_Click", null, EventArgs.Empty);
			Assert.IsTrue(restartAsked);
			Assert.AreEqual("/dev/ttyNONE", Options.port);
			Assert.IsFalse(((System.Windows.Forms.Timer)Field(form, "timer3")).Enabled);
		}

		[Test]
		public void MapOfCurrentPositionOrWhyNot()
		{
			Fix();
			Map map = new Map();
			// Show raises Load, which fetches the image from the test server before returning.
			map.Show();
			Assert.IsNotNull(((PictureBox)Field(map, "pictureBox1")).Image);
			Assert.AreEqual("45.81,15.97", ((Label)Field(map, "lblMessage")).Text);
			map.Close();
			Options.internet = false;
			map = new Map();
			map.Show();
			Assert.IsNull(((PictureBox)Field(map, "pictureBox1")).Image);
			Assert.AreEqual("\"Use internet connection\" is disabled!", ((Label)Field(map, "lblMessage")).Text);
			map.Close();
			Options.internet = true;
			Form1.latituda = 0;
			Form1.longituda = 0;
			map = new Map();
			map.Show();
			Assert.AreEqual("No GPS position yet.", ((Label)Field(map, "lblMessage")).Text);
			map.Close();
		}

		[Test]
		public void PreventSleepResetsIdleTimerInsteadOfKeepingGps()
		{
			Start();
			TextWriter console = Console.Out;
			StringWriter said = new StringWriter();
			// The coredll stub reports each call on standard output, captured here.
			Console.SetOut(said);
			try
			{
				// Before menuItem1 is checked this tick must reset nothing; after it, exactly one
				// reset and no power requirement.
				Call("timer2_Tick", null, EventArgs.Empty);
				((MenuItem)Field(form, "menuItem1")).PerformClick();
				Assert.IsTrue(((MenuItem)Field(form, "menuItem1")).Checked);
				Call("timer2_Tick", null, EventArgs.Empty);
			}
			finally { Console.SetOut(console); }
			Assert.AreEqual(1, said.ToString().Split('\n').Count(l => l.Contains("SystemIdleTimerReset")), said.ToString());
			StringAssert.DoesNotContain("SetPowerRequirement", said.ToString());
			((MenuItem)Field(form, "menuItem1")).PerformClick();
			Assert.IsFalse(((MenuItem)Field(form, "menuItem1")).Checked);
			Assert.IsTrue(Until(() => Log().Contains("Thread1 end") && !(bool)Field(form, "AktivnostThreada1"), 30000));
		}

		[Test]
		public void LandscapeTogglesOrientation()
		{
			Start();
			MenuItem landscape = (MenuItem)Field(form, "menuItem3");
			landscape.PerformClick();
			Assert.IsTrue(landscape.Checked);
			Assert.AreEqual(ScreenOrientation.Angle90, SystemSettings.ScreenOrientation);
			landscape.PerformClick();
			Assert.IsFalse(landscape.Checked);
			Assert.AreEqual(ScreenOrientation.Angle0, SystemSettings.ScreenOrientation);
		}

		[Test]
		public void LogWritesOnlyWhileOn()
		{
			Start();
			Other.upisLog("first line");
			// The log is on after Start and each call toggles it, so only the second line is
			// missing.
			Call("menuItem5_Click", null, EventArgs.Empty);
			Other.upisLog("second line");
			Call("menuItem5_Click", null, EventArgs.Empty);
			Other.upisLog("third line");
			string log = Log();
			StringAssert.IsMatch(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d first line", log);
			StringAssert.DoesNotContain("second line", log);
			StringAssert.Contains("third line", log);
		}

		[Test]
		public void ClosingTheWindowClosesTheGps()
		{
			Start();
			Gps gps = (Gps)Field(form, "gps");
			form.Close();
			// Cleared so that TearDown does not close the form again.
			form = null;
			Assert.IsFalse(gps.Opened);
			StringAssert.Contains("GPS stopped...", Log());
		}

		[Test]
		public void ExitStoresAndUploadsTheLastRowAndEnds()
		{
			string dir = TempDir();
			// A fresh folder gives this process its own log and database, apart from the test's.
			File.Copy(Path.Combine(testDir, "GpsTracker.exe"), Path.Combine(dir, "GpsTracker.exe"));
			File.Copy(Path.Combine(testDir, "Stubs.dll"), Path.Combine(dir, "Stubs.dll"));
			// The child inherits this process's environment, including http_proxy and IMEI, plus
			// its own GPS_FIXES with one valid fix.
			ProcessStartInfo psi = new ProcessStartInfo("mono", dir + "/GpsTracker.exe");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["GPS_FIXES"] = Fixes("45.80500 15.97850 5.0 121 0 4 7");
			Process program = Process.Start(psi);
			program.BeginOutputReadLine();
			try
			{
				Assert.IsTrue(Until(() => File.Exists(dir + "/GpsTracker.log") && File.ReadAllText(dir + "/GpsTracker.log").Contains("Local write"), 20000));
				// Mono's menu bar may take the first click only to start tracking the menu.
				Assert.IsTrue(Until(() => { Xdotool("search --onlyvisible --name ^GpsTracker$ mousemove --window %1 15 10 click 1"); Thread.Sleep(1000); return Xdotool("search --onlyvisible --name ^Exit.program$") == 0; }, 20000));
				Assert.AreEqual(0, Xdotool("search --onlyvisible --name ^Exit.program$ mousemove --window %1 60 40 key Return"));
				Assert.IsTrue(program.WaitForExit(20000));
			}
			finally { if (!program.HasExited) program.Kill(); }
			string[] sent = File.ReadAllLines(received);
			// The second line is the fix sent with din1=0 on exit; the program's table must then
			// be empty.
			Assert.AreEqual(2, sent.Length);
			StringAssert.Contains("&lat=45.805&lon=15.9785&alt=121&angle=0&brSat=4&speed=10&din1=0&eventIO=1", sent[1]);
			SqlCeConnection conn = new SqlCeConnection("Data Source=" + dir + "/GpsTracker.sdf");
			conn.Open();
			DataTable dt = new DataTable();
			new SqlCeDataAdapter("SELECT * FROM Data", conn).Fill(dt);
			conn.Close();
			Assert.AreEqual(0, dt.Rows.Count);
		}

		void Start()
		{
			form = new Form1();
			form.Show();
		}

		void Fix()
		{
			Form1.latituda = 45.81;
			Form1.longituda = 15.97;
			if (form != null) Field(form, "sateliti", "5");
		}

		string Text(string label)
		{
			return ((Control)Field(form, label)).Text;
		}

		object Call(string method, params object[] args)
		{
			return typeof(Form1).GetMethod(method, Any).Invoke(form, args);
		}

		static object Field(object o, string name, object value = null)
		{
			FieldInfo f = o.GetType().GetField(name, Any);
			// A null value means read only, so Field cannot set a field to null.
			if (value != null) f.SetValue(o, value);
			return f.GetValue(o);
		}

		static void Nmea(string sentence)
		{
			typeof(GPSdirect).GetMethod("obradiRecenicu", Any).Invoke(null, new object[] { sentence });
		}

		static string[] Rows()
		{
			DataTable dt = new DataTable();
			new SqlCeDataAdapter("SELECT * FROM Data ORDER BY Id", Other.conn).Fill(dt);
			return dt.Rows.Cast<DataRow>().Select(r => r["Data"].ToString()).ToArray();
		}

		static string Log()
		{
			string path = Path.Combine(programDir, "GpsTracker.log");
			if (!File.Exists(path)) return "";
			// FileShare.ReadWrite lets the log be read while Other holds it open for writing.
			using (StreamReader r = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return r.ReadToEnd();
		}

		static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "gpstracker-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		static string Fixes(params string[] lines)
		{
			string file = Path.Combine(TempDir(), "fixes.txt");
			File.WriteAllLines(file, lines);
			return file;
		}

		static int Xdotool(string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("xdotool", args);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			Process x = Process.Start(psi);
			x.StandardOutput.ReadToEnd();
			x.WaitForExit();
			// Callers test the exit code; for the search commands 0 means a window matched.
			return x.ExitCode;
		}

		/// <summary>
		/// Pumps the UI thread's messages until the condition holds or the time is up.
		/// </summary>
		static bool Until(Func<bool> condition, int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!condition())
			{
				if (DateTime.Now > end) return false;
				// Runs this thread's pending messages, so Windows Forms timers and calls
				// marshalled to the UI thread happen during the wait.
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		/// <summary>
		/// Acts on a modal form once it is open, from inside its message loop.
		/// </summary>
		static void WhenShown<T>(string title, Action<T> act) where T : Form
		{
			// A Windows Forms timer ticks on the UI thread, also inside a modal dialog's message
			// loop, while the code that opened the dialog is blocked.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += (s, e) =>
			{
				T open = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Text == title && f.Visible);
				if (open == null) return;
				// Stopped before act, so no second tick can act on the same form.
				timer.Stop();
				act(open);
			};
			timer.Start();
		}
	}
}
