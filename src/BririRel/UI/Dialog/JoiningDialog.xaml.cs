using BririRel.Model;
using OpenGSQ;
using System;
using System.Windows;
using System.Windows.Threading;

namespace BririRel.UI.Dialog
{
    /// <summary>
    /// Interaction logic for JoiningDialog.xaml
    /// </summary>
    public partial class JoiningDialog : System.Windows.Window
    {
        System.Threading.CancellationTokenSource joinServerCancel;
        /// <summary>
        /// Polls ip:port over GameSpy2 on a worker thread. DialogResult becomes true once
        /// numplayers is below maxplayers, and false on cancel, on close, after repeated failed
        /// queries or on any other error.
        /// </summary>
        public JoiningDialog(System.Windows.Window window, string ip, int port)
        {
            // set the window as parent
            Owner = window;

            InitializeComponent();

            // wait until the server has a free slot
            joinServerCancel = new System.Threading.CancellationTokenSource();
            // The token passed to Task.Run only stops a task that has not started yet. The checks
            // inside the loop end one that is already running.
            System.Threading.Tasks.Task.Run(() => {
                try
                {
                    joinServerCancel.Token.ThrowIfCancellationRequested();
                    // create the GameSpy query
                    var gamespy = new GameSpy2(ip, port, 5000);
                    int tries = 0;
                    // keep trying until
                    // max number of attempts is met
                    while (true)
                    {
                        // A full server adds one, and a failed query caps tries at 5 and then
                        // subtracts one. From 0, a single failure ends the loop; after five or
                        // more full polls it takes six, e.g. 7 → 4, 3, 2, 1, 0, -1. A full server
                        // alone never ends it.
                        if (tries < 0)
                        {
                            // DialogResult must be set on the UI thread, and setting it closes the
                            // dialog.
                            Application.Current.Dispatcher.Invoke(() => {
                                DialogResult = false;
                                MessageBox.Show("Attempt to query the server has failed.\nServer is probably offline or changing maps.", "Query failed.", MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                            break;
                        }
                        // Cancelling throws OperationCanceledException, which the outer catch
                        // absorbs, so no result is set here.
                        joinServerCancel.Token.ThrowIfCancellationRequested();
                        try
                        {
                            var gamespyinfo = gamespy.GetStatus(GameSpy2.Request.Info).Info;

                            if (int.TryParse(gamespyinfo["numplayers"], out int numplayers) &&
                                int.TryParse(gamespyinfo["maxplayers"], out int maxplayers))
                            {
                                if (numplayers < maxplayers)
                                {
                                    Application.Current.Dispatcher.Invoke(() => {
                                        DialogResult = true;
                                    });
                                    break;
                                }
                                else
                                {
                                    tries += 1; // because a restriction was not met
                                }
                            }
                            else
                            {
                                // don't let the error count exceed 5
                                tries = Math.Min(tries, 5) - 1;
                            }
                        }
                        catch (System.Net.Sockets.SocketException)
                        {
                            // don't let the error count exceed 5
                            tries = Math.Min(tries, 5) - 1;
                        }
                        // One poll per second, on top of the query's own wait.
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                catch (OperationCanceledException)
                {
                    // cancelled: do nothing, the dialog result will be false by default
                }
                catch (Exception ex)
                {
                    // e.g. an unknown host name, or a reply without numplayers
                    Application.Current.Dispatcher.Invoke(() => {
                        DialogResult = false;
                        MessageBox.Show("Attempt to query the server has failed.\n" + ex.Message, "Query failed.", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
                finally
                {
                    // On the UI thread, so the button and Closing never cancel a disposed source.
                    // Nulling it turns their later ?.Cancel calls into no-ops.
                    Application.Current.Dispatcher.Invoke(() => {
                        joinServerCancel.Dispose();
                        joinServerCancel = null;
                    });
                }
            }, joinServerCancel.Token);
        }
        /// <summary>
        /// Setting DialogResult closes the window, which also runs Window_Closing.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // end the process upon cancel clicked
            joinServerCancel?.Cancel();

            // then handle the result
            DialogResult = false;
        }

        /// <summary>
        /// Covers closing from the title bar, where no Cancel click happens.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // trigger cancellation if window is closed
            joinServerCancel?.Cancel();
        }
    }
}
