using System.Windows;
using System.Windows.Input;

namespace BririRel.UI.Window
{
    /// <summary>
    /// Interaction logic for Servers.xaml
    /// </summary>
    public partial class Servers
    {
        public Servers()
        {
            InitializeComponent();
            // Fetched afresh on each opening, as the player counts change.
            dataGridServers.ItemsSource = Model.Servers.GetServers(true).servers;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// A double-click on a row picks that server, as OK does.
        /// </summary>
        private void Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
        }
    }
}
