using System.Windows.Forms;

namespace GpsTest
{
	/// <summary>
	/// Base of the program's screens.
	/// </summary>
	public class FormBase : Form
	{
	}
}
