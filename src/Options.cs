using System;
using System.Data.SqlServerCe;
using Microsoft.Win32;

namespace GpsTest
{
	/// <summary>
	/// The options of the options dialog, kept in the registry under
	/// HKEY_CURRENT_USER\Software\GpsTracker.
	/// </summary>
	public static class Options
	{
		/// <summary>
		/// null selects the phone's GPS driver, a serial port name selects GPSdirect.
		/// </summary>
		public static string port = null;
		public static Boolean internet = true;
		public static Boolean clearData = false;
		private const string kljuc = "Software\\GpsTracker";

		public static void getOptions()
		{
			try
			{
				port = null;
				internet = true;
				clearData = false;
				RegistryKey postavke = Registry.CurrentUser.OpenSubKey(kljuc);
				if (postavke == null) return;
				string p = (string)postavke.GetValue("port", "");
				if (p != "") port = p;
				internet = (int)postavke.GetValue("internet", 1) != 0;
				clearData = (int)postavke.GetValue("clearData", 0) != 0;
				postavke.Close();
			}
			catch (Exception ex) { Other.upisLog("err18: " + ex.Message + "\n" + ex.StackTrace); }
		}

		public static void setOptions()
		{
			try
			{
				RegistryKey postavke = Registry.CurrentUser.CreateSubKey(kljuc);
				postavke.SetValue("port", port == null ? "" : port);
				postavke.SetValue("internet", internet ? 1 : 0);
				postavke.SetValue("clearData", clearData ? 1 : 0);
				postavke.Close();
			}
			catch (Exception ex) { Other.upisLog("err19: " + ex.Message + "\n" + ex.StackTrace); }
		}

		/// <summary>
		/// Deletes every row of the local Data table.
		/// </summary>
		public static void clearLocalDatabase()
		{
			try
			{
				new SqlCeCommand("DELETE FROM Data", Other.conn).ExecuteNonQuery();
			}
			catch (Exception ex) { Other.upisLog("err20: " + ex.Message + "\n" + ex.StackTrace); }
		}
	}
}
