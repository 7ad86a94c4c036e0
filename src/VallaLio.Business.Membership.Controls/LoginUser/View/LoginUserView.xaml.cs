/*
 * Code-behind for the LoginUserView control. Its constructor only loads the XAML markup through
 * InitializeComponent and adds no other logic.
 */
using System.Windows.Controls;
using System.Windows;
using VallaLio.Business.Membership.LoginUser.ViewModel;

namespace VallaLio.Business.Membership.LoginUser.View
{
    /// <summary>
    /// Interaction logic for LoginUserView.xaml
    /// </summary>
    public partial class LoginUserView : UserControl
    {
        public LoginUserView()
        {
            InitializeComponent();
        }
    }
}
