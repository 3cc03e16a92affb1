using System.ComponentModel;
using System.Net;
using System.Windows;

namespace BririRel.UI.Window
{
    /// <summary>
    /// Interaction logic for UpdateProgress.xaml
    /// </summary>
    public partial class UpdateProgress
    {
        /// <summary>
        /// Downloads file from <paramref name="address"/> and saves as <paramref name="fileName"/>. Displays a progress bar.
        /// ShowDialog returns true only when the download finished without error.
        /// </summary>
        public UpdateProgress(string address, string fileName)
        {
            InitializeComponent();
            DataContext = this;

            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
                // Not awaited, so the constructor returns at once. Progress and completion arrive
                // through the event handlers, which WebClient raises on the UI thread that created
                // it.
                webClient.DownloadFileTaskAsync(address, fileName);
            }
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A window that the user closed first has already returned false.
            if (IsVisible)
            {
                // A cancelled download closes without a message. Only an error is shown.
                if (e.Error != null)
                {
                    MessageBox.Show(this, "Failed to download the update.\n" + e.Error.Message);
                }
                // Setting DialogResult also closes the window and ends ShowDialog.
                DialogResult = e.Error == null && !e.Cancelled;
            }
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;
        }
    }
}
