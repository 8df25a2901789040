using System.Windows;
using System.Windows.Controls;

namespace EvriNia.Routes.PreTraining
{
    public partial class PartnerGoalSelectView : UserControl
    {
        public PartnerGoalSelectView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box has no binding: its password goes to the model as it is typed.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PartnerGoalSelectViewModel)DataContext).Password = PasswordBox.Password;
        }
    }
}
