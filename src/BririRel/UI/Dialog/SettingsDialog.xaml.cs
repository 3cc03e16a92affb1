/*
 * Lets the user manage the list of installation folders kept in the application settings. Add,
 * edit and remove change Settings.Default.SwatInstallPaths directly, and OK saves the settings
 * only when the list holds at least one path; otherwise an error is shown and the dialog stays
 * open.
 */
using BririRel.Properties;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace BririRel.UI.Dialog
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : System.Windows.Window
    {
        public SettingsDialog()
        {
            InitializeComponent();
        }
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (Settings.Default.SwatInstallPaths.Count > 0)
            {
                Settings.Default.Save();
                DialogResult = true;
                return;
            }

            MessageBox.Show(this, "SWAT 4 Installation Path must contain at least one path.", "Invalid settings.", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        public static bool ShowDialog(System.Windows.Window parent)
        {
            // Returns true only when the dialog closed through OK; a null DialogResult, as from
            // closing the window, becomes false.
            return new SettingsDialog { Owner = parent }.ShowDialog().GetValueOrDefault();
        }

        private void SwatInstallPathsAdd_Click(object sender, RoutedEventArgs e)
        {
            string selectedPath = SelectSwatInstallPath();
            // Null means the user cancelled the folder picker, so nothing is added.
            if (selectedPath != null)
            {
                Settings.Default.SwatInstallPaths.Add(selectedPath);
            }
        }

        private void SwatInstallPathsEdit_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = lstSwatInstallPaths.SelectedIndex;
            // An index of -1 means no row is selected.
            if (selectedIndex != -1)
            {
                string selectedPath = SelectSwatInstallPath(Settings.Default.SwatInstallPaths[selectedIndex]);
                if (selectedPath != null)
                {
                    // Replacing by index keeps the edited path at the same position in the list.
                    Settings.Default.SwatInstallPaths[selectedIndex] = selectedPath;
                }
            }
        }

        private void SwatInstallPathsRemove_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = lstSwatInstallPaths.SelectedIndex;
            if (selectedIndex != -1)
            {
                Settings.Default.SwatInstallPaths.RemoveAt(selectedIndex);
            }
        }

        private void LstSwatInstallPaths_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Edit and Remove are enabled only while a row is selected.
            ctxSwatInstallPathsEdit.IsEnabled = ctxSwatInstallPathsRemove.IsEnabled = lstSwatInstallPaths.SelectedIndex > -1;
        }

        private string SelectSwatInstallPath(string currentPath = null)
        {
            // Loops so an invalid choice reopens the picker, starting again at currentPath, until
            // a valid folder is chosen or the picker is cancelled.
            while (true)
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    UseDescriptionForTitle = true,
                    SelectedPath = currentPath ?? "",
                    Description = "Select Swat 4 Installation Directory",
                };

                System.Windows.Forms.DialogResult found = dialog.ShowDialog(this);
                if (found == System.Windows.Forms.DialogResult.OK)
                {
                    // Validation expects Content\System\Swat4.exe under the chosen folder; for
                    // folder F it checks F\Content\System\Swat4.exe.
                    string exeFile = Path.Combine(dialog.SelectedPath, "Content", "System", "Swat4.exe");

                    if (File.Exists(exeFile))
                    {
                        return dialog.SelectedPath;
                    }

                    MessageBox.Show($"The selected installation directory isn't valid.\nThe selected folder must contain \"Content\\System\\Swat4.exe\"\nFor example: \"{exeFile}\".", "Error");
                    continue;
                }

                // exit
                break;
            }

            // Reached only when the picker was not confirmed with OK.
            return null;
        }
    }
}
