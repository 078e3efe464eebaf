// Stand-in for the phone's power manager in coredll.dll (SetPowerRequirement,
// ReleasePowerRequirement, SystemIdleTimerReset), which this machine lacks. It keeps the power
// requirements it hands out and tells on standard output what it was asked.
using System;
using System.Collections.Generic;

public static class coredll
{
	private static List<IntPtr> requirements = new List<IntPtr>();
	private static int nextHandle = 1;

	public static IntPtr SetPowerRequirement(string pvDevice, int deviceState, int deviceFlags, IntPtr pvSystemState, int stateFlags)
	{
		lock (requirements)
		{
			IntPtr handle = new IntPtr(nextHandle++);
			requirements.Add(handle);
			Console.WriteLine("coredll: SetPowerRequirement(" + pvDevice + ", D" + deviceState + ") = " + handle);
			return handle;
		}
	}

	public static int ReleasePowerRequirement(IntPtr handle)
	{
		lock (requirements)
		{
			Console.WriteLine("coredll: ReleasePowerRequirement(" + handle + ")");
			// ERROR_SUCCESS, or ERROR_INVALID_PARAMETER for a handle it did not give out.
			return requirements.Remove(handle) ? 0 : 87;
		}
	}

	public static void SystemIdleTimerReset()
	{
		Console.WriteLine("coredll: SystemIdleTimerReset at " + DateTime.Now.ToString("HH:mm:ss"));
	}
}
