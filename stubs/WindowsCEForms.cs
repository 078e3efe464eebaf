// Stand-in for Microsoft.WindowsCE.Forms, the phone's screen rotation service. This machine has
// no rotating screen: SystemSettings keeps the orientation it is given. Its values are those of
// the desktop's System.Windows.Forms.ScreenOrientation (Angle0, Angle90, ...), which the
// program's "using System.Windows.Forms" already names.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public static class SystemSettings
	{
		private static ScreenOrientation orientation = ScreenOrientation.Angle0;

		public static ScreenOrientation ScreenOrientation
		{
			get { return orientation; }
			set { orientation = value; System.Console.WriteLine("SystemSettings: screen orientation " + value); }
		}
	}
}
