using System;
using System.Windows;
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
            // The dialog gets the main window as its owner only after that window has been
            // initialized.
            ExceptionDialog.ShowDialog(MainWindow.IsInitialized ? MainWindow : null, (Exception)e.ExceptionObject);
        }

        #endregion
    }

}
