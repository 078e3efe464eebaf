using System;
using System.IO;
using System.Data.SqlServerCe;

namespace GpsTest
{
	/// <summary>
	/// The local track store, the log file and the phone's power requirements.
	/// </summary>
	public static class Other
	{
		public static SqlCeConnection conn;
		public static Boolean logEnabled = false;
		private static StreamWriter logFile;
		private static object logLock = new object();
		private static IntPtr gpsPower = IntPtr.Zero;
		private static string programFolder = Path.GetDirectoryName(typeof(Other).Assembly.Location);
		// D0 is full power; POWER_NAME says that the device is named.
		private const int D0 = 0;
		private const int POWER_NAME = 1;

		/// <summary>
		/// Opens the local database in the program's folder, and creates it with its Data table
		/// when it is missing.
		/// </summary>
		public static void spajanjeNaLokalnuBazu()
		{
			try
			{
				string file = Path.Combine(programFolder, "GpsTracker.sdf");
				string connectionString = "Data Source=" + file;
				Boolean nova = !File.Exists(file);
				if (nova) new SqlCeEngine(connectionString).CreateDatabase();
				if (conn != null) conn.Close();
				conn = new SqlCeConnection(connectionString);
				conn.Open();
				if (nova) new SqlCeCommand("CREATE TABLE Data (Id INTEGER PRIMARY KEY AUTOINCREMENT, Data NTEXT)", conn).ExecuteNonQuery();
			}
			catch (Exception ex) { upisLog("err15: " + ex.Message + "\n" + ex.StackTrace); }
		}

		public static void openLogFile()
		{
			try
			{
				lock (logLock)
				{
					if (logFile != null) logFile.Close();
					logFile = new StreamWriter(Path.Combine(programFolder, "GpsTracker.log"), true);
					logFile.AutoFlush = true;
				}
			}
			catch (Exception) { /* no log without its file */ }
		}

		public static void closeLogFile()
		{
			lock (logLock)
			{
				if (logFile != null) logFile.Close();
				logFile = null;
			}
		}

		/// <summary>
		/// Appends a line with the time to the log file while the log is on. Called from the UI
		/// thread and from the upload thread.
		/// </summary>
		public static void upisLog(string tekst)
		{
			lock (logLock)
			{
				try
				{
					if (logEnabled && logFile != null) logFile.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + tekst);
				}
				catch (Exception) { /* the log cannot log its own fault */ }
			}
		}

		/// <summary>
		/// true holds one power requirement that keeps the GPS device powered, false releases it.
		/// </summary>
		public static void keepGPSAlive(Boolean ukljuci)
		{
			try
			{
				if (ukljuci && gpsPower == IntPtr.Zero)
				{
					gpsPower = coredll.SetPowerRequirement("gpd0:", D0, POWER_NAME, IntPtr.Zero, 0);
				}
				else if (!ukljuci && gpsPower != IntPtr.Zero)
				{
					coredll.ReleasePowerRequirement(gpsPower);
					gpsPower = IntPtr.Zero;
				}
			}
			catch (Exception ex) { upisLog("err16: " + ex.Message + "\n" + ex.StackTrace); }
		}

		/// <summary>
		/// Resets the system's idle timer, so the phone does not suspend.
		/// </summary>
		public static void preventSleep()
		{
			try
			{
				coredll.SystemIdleTimerReset();
			}
			catch (Exception ex) { upisLog("err17: " + ex.Message + "\n" + ex.StackTrace); }
		}
	}
}
