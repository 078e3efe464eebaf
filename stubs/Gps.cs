// Stand-in for the phone's GPS driver (GPS Intermediate Driver), which this machine lacks. Its
// fixes come from the text file named by the environment variable GPS_FIXES, one fix a line:
// latitude longitude speed(knots) altitude heading satellites-in-solution satellites-in-view.
// They are raised one a second from a background thread; without the file it gives no fix.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GpsTest
{
	public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);
	public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs args);

	public class LocationChangedEventArgs : EventArgs
	{
		private GpsPosition position;
		public LocationChangedEventArgs(GpsPosition position) { this.position = position; }
		public GpsPosition Position { get { return position; } }
	}

	public class DeviceStateChangedEventArgs : EventArgs
	{
		private GpsDeviceState deviceState;
		public DeviceStateChangedEventArgs(GpsDeviceState deviceState) { this.deviceState = deviceState; }
		public GpsDeviceState DeviceState { get { return deviceState; } }
	}

	public class GpsDeviceState
	{
	}

	public class GpsPosition
	{
		public double Latitude;
		public double Longitude;
		public float Speed;
		public float SeaLevelAltitude;
		public float Heading;
		public int SatelliteCount;
		private int[] inSolution;
		private int[] inView;

		// A position needs three satellites in the solution; the satellite counts are always valid.
		public bool LatitudeValid { get { return inSolution.Length >= 3; } }
		public bool LongitudeValid { get { return inSolution.Length >= 3; } }
		public bool SpeedValid { get { return inSolution.Length >= 3; } }
		public bool SeaLevelAltitudeValid { get { return inSolution.Length >= 3; } }
		public bool HeadingValid { get { return inSolution.Length >= 3; } }
		public bool SatellitesInSolutionValid { get { return true; } }
		public bool SatellitesInViewValid { get { return true; } }
		public bool SatelliteCountValid { get { return true; } }
		public int[] GetSatellitesInSolution() { return inSolution; }
		public int[] GetSatellitesInView() { return inView; }

		internal static GpsPosition Parse(string line)
		{
			string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (f.Length < 7 || f[0].StartsWith("#")) return null;
			GpsPosition p = new GpsPosition();
			p.Latitude = double.Parse(f[0], CultureInfo.InvariantCulture);
			p.Longitude = double.Parse(f[1], CultureInfo.InvariantCulture);
			p.Speed = float.Parse(f[2], CultureInfo.InvariantCulture);
			p.SeaLevelAltitude = float.Parse(f[3], CultureInfo.InvariantCulture);
			p.Heading = float.Parse(f[4], CultureInfo.InvariantCulture);
			p.inSolution = new int[int.Parse(f[5])];
			p.inView = new int[int.Parse(f[6])];
			p.SatelliteCount = p.inView.Length;
			return p;
		}
	}

	public class Gps
	{
		public event LocationChangedEventHandler LocationChanged;
		public event DeviceStateChangedEventHandler DeviceStateChanged;
		private volatile bool opened = false;

		public bool Opened { get { return opened; } }

		public void Open()
		{
			if (opened) return;
			opened = true;
			Thread thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Start();
		}

		public void Close()
		{
			opened = false;
		}

		private void Run()
		{
			if (DeviceStateChanged != null) DeviceStateChanged(this, new DeviceStateChangedEventArgs(new GpsDeviceState()));
			string file = Environment.GetEnvironmentVariable("GPS_FIXES");
			if (String.IsNullOrEmpty(file) || !File.Exists(file)) return;
			GpsPosition position = null;
			string[] lines = File.ReadAllLines(file);
			// After the last line the last fix is raised on, as the driver does for a parked vehicle.
			for (int i = 0; opened; i++)
			{
				if (i < lines.Length)
				{
					GpsPosition next = GpsPosition.Parse(lines[i]);
					if (next == null) continue;
					position = next;
				}
				if (position == null) return;
				Thread.Sleep(1000);
				if (opened && LocationChanged != null) LocationChanged(this, new LocationChangedEventArgs(position));
			}
		}
	}
}
