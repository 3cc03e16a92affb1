/*
 * Shows a downloads entry and hands both its hyperlinks and its download button to
 * MainWindow.OpenURL.
 */
using BririRel.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace BririRel.UI.Control
{
    /// <summary>
    /// Interaction logic for DownloadsControl.xaml
    /// </summary>
    public partial class DownloadsControl : UserControl
    {
        public DownloadsControl()
        {
            InitializeComponent();
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            MainWindow.OpenURL(e.Uri.ToString());
        }
        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            // The download link comes from the button's Tag, which must hold a string for this
            // cast.
            MainWindow.OpenURL((string)btnDownload.Tag);
        }
    }
}
