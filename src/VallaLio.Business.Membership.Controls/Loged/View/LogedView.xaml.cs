/*
 * Code-behind for the logged-in view; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace VallaLio.Business.Membership.Loged.View
{
	public partial class LogedView : UserControl
	{
		public LogedView()
		{
			InitializeComponent();
		}
	}
}
