/*
 * Code-behind for the MemberUserView control. The constructor only calls InitializeComponent to
 * build the elements declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using VallaLio.Business.Membership.RegisterUser.ViewModel;

namespace VallaLio.Business.Membership.RegisterUser.View
{
    /// <summary>
    /// Interaction logic for MemberUserView.xaml
    /// </summary>
    public partial class MemberUserView : UserControl
    {
        public MemberUserView()
        {
            InitializeComponent();
        }
    }
}
