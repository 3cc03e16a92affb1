/*
 * Shows a news entry and forwards any clicked hyperlink in it to MainWindow.OpenURL instead of
 * navigating inside the control.
 */
using BririRel.Model;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace BririRel.UI.Control
{
    /// <summary>
    /// Interaction logic for NewsControl.xaml
    /// </summary>
    public partial class NewsControl : UserControl
    {
        public NewsControl()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            MainWindow.OpenURL(e.Uri.ToString());
        }
    }
}
