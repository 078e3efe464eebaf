// Stand-in for OpenNETCF.Tapi and the phone radio behind it, which this machine lacks. The
// device's IMEI is the environment variable IMEI; without it lineGetGeneralInfo fails, as on a
// device with no phone radio.
using System;
using System.Text;

namespace OpenNETCF.Tapi
{
	public enum LINEMEDIAMODE
	{
		INTERACTIVEVOICE = 0x00000004
	}

	public enum LINECALLPRIVILEGE
	{
		MONITOR = 0x00000002
	}

	public class Line
	{
		public IntPtr hLine;

		internal Line(IntPtr hLine)
		{
			this.hLine = hLine;
		}
	}

	public class Tapi
	{
		private bool initialized = false;

		public void Initialize()
		{
			initialized = true;
		}

		public Line CreateLine(int deviceID, LINEMEDIAMODE mediaMode, LINECALLPRIVILEGE privilege)
		{
			if (!initialized) throw new InvalidOperationException("TAPI is not initialized");
			return new Line(new IntPtr(deviceID + 1));
		}

		public void Shutdown()
		{
			initialized = false;
		}
	}

	public static class CellTSP
	{
		private const int LINEERR_OPERATIONUNAVAIL = unchecked((int)0x80000048);
		private const int LINEERR_STRUCTURETOOSMALL = unchecked((int)0x8000004D);
		// LINEGENERALINFO: dwTotalSize, dwNeededSize, dwUsedSize, then size/offset pairs for the
		// manufacturer, model, revision, serial number (36/40) and subscriber number, strings after.
		private const int fixedSize = 52;

		public static int lineGetGeneralInfo(IntPtr hLine, byte[] lpLineGeneralInfo)
		{
			string imei = Environment.GetEnvironmentVariable("IMEI");
			if (hLine == IntPtr.Zero || String.IsNullOrEmpty(imei)) return LINEERR_OPERATIONUNAVAIL;
			byte[] serial = Encoding.Unicode.GetBytes(imei + "\0");
			int total = BitConverter.ToInt32(lpLineGeneralInfo, 0);
			BitConverter.GetBytes(fixedSize + serial.Length).CopyTo(lpLineGeneralInfo, 4);
			if (total < fixedSize + serial.Length) return LINEERR_STRUCTURETOOSMALL;
			BitConverter.GetBytes(fixedSize + serial.Length).CopyTo(lpLineGeneralInfo, 8);
			BitConverter.GetBytes(serial.Length).CopyTo(lpLineGeneralInfo, 36);
			BitConverter.GetBytes(fixedSize).CopyTo(lpLineGeneralInfo, 40);
			serial.CopyTo(lpLineGeneralInfo, fixedSize);
			return 0;
		}
	}
}
