using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;

namespace EvriNia.User
{
    /// <summary>
    /// The sign-in (SignInViewModel): user name, password and a button.
    /// </summary>
    public partial class SignInView : UserControl
    {
        public SignInView()
        {
            InitializeComponent();
            ViewModelBinder.Bind(new SignInViewModel(), this, null);
        }

        /// <summary>
        /// A PasswordBox has no password to bind: the model gets it here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((SignInViewModel)DataContext).Password = PasswordBox.Password;
        }
    }
}
