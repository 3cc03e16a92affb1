using BririRel.Model;
using System.Windows;

namespace BririRel.UI.Dialog
{
    /// <summary>
    /// Interaction logic for AddServerDialog.xaml
    /// </summary>
    public partial class AddServerDialog : System.Windows.Window
    {
        public string ServerName { get; set; } = "";
        public string ServerAddress { get; set; } = "";

        public AddServerDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Returns the server that was entered, or null when the dialog is cancelled.
        /// </summary>
        public static CustomServer ShowDialog(System.Windows.Window owner)
        {
            var dialog = new AddServerDialog { Owner = owner };
            return dialog.ShowDialog() == true ? new CustomServer(dialog.ServerName.Trim(), dialog.ServerAddress.Trim()) : null;
        }
    }
}
