using System;
using System.Windows;
using System.Windows.Threading;
using BririRel.UI.Dialog;

namespace BririRel {

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        #region Constructor

        public App() {
            // This handler sees exceptions left unhandled on any thread. The runtime still ends
            // the process once it returns.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppUnhandledException);
        }

        private void AppUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            // The dialog is shown on the UI thread, and gets the main window as its owner only after
            // that window has been created and initialized.
            Dispatcher.Invoke(() => ExceptionDialog.ShowDialog(MainWindow?.IsInitialized == true ? MainWindow : null, (Exception)e.ExceptionObject));
        }

        #endregion
        #region Startup

        /// <summary>
        /// The update check runs once, before the main window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);

            // The update dialogs must not end the application when they close.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Updater.Check();

            // A shutdown that Check asked for is queued at a higher priority and runs first, and
            // then this never does: no main window opens.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                ShutdownMode = ShutdownMode.OnLastWindowClose;
                MainWindow = new MainWindow();
                MainWindow.Show();
            }));
        }

        #endregion
    }

}
