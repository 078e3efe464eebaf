using System;
using System.Globalization;
using System.IO.Ports;
using System.Threading;

namespace GpsTest
{
	/// <summary>
	/// Reads a GPS on a serial port (Options.port): NMEA 0183 sentences at 4800 baud, on a
	/// background thread. Form1 reads the fields each second (timer3).
	/// </summary>
	public static class GPSdirect
	{
		public static double latitude = 0;
		public static double longitude = 0;
		public static int satellitesInUse = 0;
		public static int satellitesInView = 0;
		public static int satellitesCount = 0;
		/// <summary>
		/// Speed in km/h, altitude in metres, angle (the course) in degrees.
		/// </summary>
		public static float speed = 0;
		public static float altitude = 0;
		public static float angle = 0;
		private static SerialPort serialPort;
		private static Thread citac;
		private static int satelitiSaSignalom = 0;

		public static void openGPS(string port)
		{
			closeGPS();
			serialPort = new SerialPort(port, 4800);
			serialPort.ReadTimeout = 1000;
			serialPort.Open();
			citac = new Thread(new ThreadStart(citanje));
			citac.IsBackground = true;
			citac.Start();
		}

		/// <summary>
		/// Stops reading and closes the port. Does nothing when it was never opened.
		/// </summary>
		public static void closeGPS()
		{
			SerialPort zatvori = serialPort;
			serialPort = null;
			if (zatvori != null && zatvori.IsOpen) zatvori.Close();
			if (citac != null) citac.Join(2000);
			citac = null;
		}

		private static void citanje()
		{
			SerialPort port = serialPort;
			while (port != null && port == serialPort && port.IsOpen)
			{
				try
				{
					obradiRecenicu(port.ReadLine());
				}
				catch (TimeoutException) { }
				catch (Exception ex) { if (port == serialPort) Other.upisLog("err21: " + ex.Message + "\n" + ex.StackTrace); }
			}
		}

		/// <summary>
		/// Takes the fields of one GGA, RMC or GSV sentence, of any talker.
		/// </summary>
		private static void obradiRecenicu(string recenica)
		{
			recenica = recenica.Trim();
			int zvjezdica = recenica.IndexOf('*');
			if (zvjezdica >= 0) recenica = recenica.Substring(0, zvjezdica);
			string[] f = recenica.Split(',');
			if (f[0].Length != 6 || f[0][0] != '$') return;
			switch (f[0].Substring(3))
			{
				case "GGA":
					// $--GGA,time,lat,N/S,lon,E/W,quality,satellites in use,hdop,altitude,M,...
					if (f.Length < 10 || f[6] == "" || f[6] == "0") { satellitesInUse = 0; return; }
					latitude = stupnjevi(f[2], f[3]);
					longitude = stupnjevi(f[4], f[5]);
					satellitesInUse = int.Parse(f[7], CultureInfo.InvariantCulture);
					if (f[9] != "") altitude = float.Parse(f[9], CultureInfo.InvariantCulture);
					break;
				case "RMC":
					// $--RMC,time,A/V,lat,N/S,lon,E/W,speed in knots,course,date,...
					if (f.Length < 9 || f[2] != "A") return;
					latitude = stupnjevi(f[3], f[4]);
					longitude = stupnjevi(f[5], f[6]);
					if (f[7] != "") speed = (float)(double.Parse(f[7], CultureInfo.InvariantCulture) * 1.852);
					if (f[8] != "") angle = float.Parse(f[8], CultureInfo.InvariantCulture);
					break;
				case "GSV":
					// $--GSV,messages,message number,satellites in view,{prn,elevation,azimuth,snr}...
					if (f.Length < 4) return;
					if (f[2] == "1") satelitiSaSignalom = 0;
					for (int i = 7; i < f.Length; i += 4)
						if (f[i] != "") satelitiSaSignalom++;
					if (f[1] == f[2])
					{
						satellitesCount = int.Parse(f[3], CultureInfo.InvariantCulture);
						satellitesInView = satelitiSaSignalom;
					}
					break;
			}
		}

		/// <summary>
		/// ddmm.mmmm (or dddmm.mmmm) with its hemisphere, to signed decimal degrees.
		/// </summary>
		private static double stupnjevi(string vrijednost, string hemisfera)
		{
			double v = double.Parse(vrijednost, CultureInfo.InvariantCulture);
			double d = Math.Floor(v / 100) + (v % 100) / 60;
			return (hemisfera == "S" || hemisfera == "W") ? -d : d;
		}
	}
}
