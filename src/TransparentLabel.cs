using System.Windows.Forms;

namespace GpsTest
{
	/// <summary>
	/// Label of the main screen. Its text is drawn over the colour that BackColor gives it.
	/// </summary>
	public class TransparentLabel : Label
	{
	}
}
