using System;

namespace BririRel.UI.Dialog
{
    /// <summary>
    /// Interaction logic for ExceptionDialog.xaml
    /// </summary>
    public partial class ExceptionDialog : System.Windows.Window
    {
        public ExceptionDialog(Exception exception)
        {
            InitializeComponent();
            txtMessage.Text = exception.Message;
            // The whole text, read-only, so that it can be copied.
            txtException.Text = exception.ToString();
        }

        /// <summary>
        /// owner may be null.
        /// </summary>
        public static void ShowDialog(System.Windows.Window owner, Exception exception)
        {
            new ExceptionDialog(exception) { Owner = owner }.ShowDialog();
        }
    }
}
