/*
 * Main launcher window: it finds game installs on disk, lists each mod folder inside them, and
 * starts the game for the chosen mod, after a JoiningDialog when keep-trying is on. The
 * constructor gets install paths from the registry or from the settings dialog, and
 * RefreshInstallDirs then fills the mod list. The list's selection drives UpdateToolStates and the
 * stored defaultMod. Most user input is written straight to Properties.Settings.Default and saved
 * at once, so that settings object is the state the handlers share, and it carries over to the
 * next start. Tool buttons call Tools and then re-read their on/off state from the mod's files.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using BririRel.UI.Window;
using BririRel.UI.Dialog;
using BririRel.Model;

namespace BririRel {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        #region Variables

        /// <summary>
        /// Each row holds a subkey under HKLM\SOFTWARE, read in the 32-bit registry view, and the
        /// name of the value that holds that install's path; rows are probed in order during
        /// auto-detection.
        /// </summary>
        private static readonly string[,] swatRegistryPaths = new string[,] { { "GOG.com\\Games\\1409964317", "PATH" },
                                                                              { "Sierra\\SWAT 4", "InstallPath" },
                                                                              { "Sierra\\SWAT 4 - The Stetchkov Syndicate", "InstallPath" } };

        #endregion
        #region Launcher

        public MainWindow() {
            // The settings collections are made non-null first, because the detection below and
            // the later handlers call Count, Contains, Add and Remove on them.
            if (Properties.Settings.Default.customIPs == null) {
                Properties.Settings.Default.customIPs = new System.Collections.ObjectModel.ObservableCollection<CustomServer>();
            }
            if (Properties.Settings.Default.SwatInstallPaths == null) {
                Properties.Settings.Default.SwatInstallPaths = new System.Collections.ObjectModel.ObservableCollection<string>();
            }

            // -Auto detection for the UE1 and TSS Swat4 installations (same as OpenSWAT4Browser)
            if (Properties.Settings.Default.SwatInstallPaths.Count == 0) {
                // Each row is probed on its own, and a missing key or value skips only that row.
                for (int k = 0; k < swatRegistryPaths.GetLength(0); k++) {
                    // Any exception while one registry entry is read is swallowed, so one failing
                    // row never stops the rows after it.
                    try {
                        using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)) {
                            using (RegistryKey swatRegKey = hklm.OpenSubKey($"SOFTWARE\\{swatRegistryPaths[k, 0]}")) {
                                if (swatRegKey != null) {
                                    var regValue = swatRegKey.GetValue(swatRegistryPaths[k, 1]);
                                    if (regValue != null) {
                                        // Trimming the trailing separator turns "C:\Games\X\" and
                                        // "C:\Games\X" into the same string, so the Contains check
                                        // below catches the duplicate.
                                        var swatInstallPath = Path.TrimEndingDirectorySeparator(regValue.ToString());
                                        // A path is kept only if the folder exists and holds the
                                        // game executable under Content\System.
                                        if (Directory.Exists(swatInstallPath) && File.Exists(Path.Combine(swatInstallPath, "Content", "System", "Swat4.exe")) && !Properties.Settings.Default.SwatInstallPaths.Contains(swatInstallPath)) {
                                            Properties.Settings.Default.SwatInstallPaths.Add(swatInstallPath);
                                        }
                                    }
                                }
                            }
                        }
                    } catch (Exception) {
                    }
                }

                // -If Swat4.ini check does not guarantee a correct installation then the settings menu
                //  should open when a mod gets validated, not here.
                if (Properties.Settings.Default.SwatInstallPaths.Count == 0 && !SettingsDialog.ShowDialog(null)) {
                    // -Doing "this.Close();" here results in crash, thus kill app via an Environment.Exit()
                    Environment.Exit(0);
                    return;
                }
            }

            // This is set before InitializeComponent, so bindings created while the markup loads
            // resolve against this window.
            DataContext = this;

            // The controls used below exist only after this call.
            InitializeComponent();

            // Filling the mod list sets its selection, which also fires
            // CmbInstallDir_SelectionChanged.
            RefreshInstallDirs();

            // Null settings become empty text.
            cmbCustomIP.Text = Properties.Settings.Default.directIP ?? "";
            txtNickname.Text = Properties.Settings.Default.nickname ?? "";
            chkKeepTrying.IsChecked = Properties.Settings.Default.keepTrying;
            // A default SortDescription has no property name and ascending order, so the server
            // list is sorted by comparing the items themselves.
            cmbCustomIP.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription());

            // The banner shows only for news newer than the last seen id, and that id is saved at
            // once. With seenNews 3 and a latest id of 5, the banner shows now and stays hidden at
            // the next start. LatestNews is fetched anew on each read.
            TopNotification.Visibility = Properties.Settings.Default.seenNews < LatestNews.id ? Visibility.Visible : Visibility.Collapsed;
            if (TopNotification.Visibility == Visibility.Visible) {
                Properties.Settings.Default.seenNews = LatestNews.id;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Rebuilds the mod list from every immediate subfolder of every saved install path, then
        /// reselects the mod named by defaultMod, or else the first item.
        /// </summary>
        private void RefreshInstallDirs() {
            string defaultMod   = Properties.Settings.Default.defaultMod;

            cmbInstallDir.Items.Clear();
            int selectIndex = 0;
            foreach (string installDir in Properties.Settings.Default.SwatInstallPaths) {
                // A saved path that no longer exists adds no mods.
                foreach (var dir in Directory.Exists(installDir) ? Directory.GetDirectories(installDir, "*", SearchOption.TopDirectoryOnly) : new string[0]) {
                    try {
                        // Folders that the InstallDir constructor rejects with a file-not-found or
                        // directory-not-found error are skipped by the catch below.
                        var instDir = new InstallDir(dir);
                        cmbInstallDir.Items.Add(instDir);

                        // If two installs hold a mod with the same name, the later one is
                        // selected, because the loop does not stop at a match.
                        if (defaultMod != null && defaultMod == instDir.name) {        // -If defaultMod is null do nothing because a fresh SwatInstallPath has been set,
                            selectIndex = cmbInstallDir.Items.Count - 1;               //  otherwise select the default mod from the list
                        }

                    //  If exception is thrown then it tries to resolve the wrong directory (e.g. hidden directories or missings like Content/system/Swat4.ini)
                    //  It is a fairly relaxed approach, but that's what most launchers do:
                    //  -MarkSwat launcher, when DefaultMod and DefaultModVersion detection fails, starts the game by just not appending a "?Mod=[name]".
                    //  -ReSwat launcher, since it keeps track of a single com.sierra.swat4 install, does the same thing as MarkSwat but no versionning check exists.
                    } catch (IOException ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException) { }
                }
            }
            // This runs after all items are added, so the index refers to the finished list.
            cmbInstallDir.SelectedIndex = selectIndex;
        }
        #endregion
        #region News

        /// <summary>
        /// The value is not cached: each read calls News.GetNews(false) and takes its latest item.
        /// </summary>
        public NewsItem LatestNews {
            get { return Model.News.GetNews(false).GetLatest(); }
        }

        /// <summary>
        /// The link target is carried in the clicked element's Tag.
        /// </summary>
        private void Img_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            OpenURL((string)((FrameworkElement)sender).Tag);
        }
        #endregion
        #region Launcher UI Behavior

        private void BtnAddIP_Click(object sender, RoutedEventArgs e) {
            var newServer = AddServerDialog.ShowDialog(this);
            // A null result from the dialog adds nothing; otherwise the server is stored and saved
            // at once.
            if (newServer != null) {
                Properties.Settings.Default.customIPs.Add(new CustomServer(newServer.name, newServer.address));
                Properties.Settings.Default.Save();
            }
        }

        private void BtnRemoveIP_Click(object sender, RoutedEventArgs e) {
            if (cmbCustomIP.SelectedIndex == -1) {
                MessageBox.Show(this, "There is no IP address on the list to remove.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            } else {
                // -The removal animation makes something off with the current selected index causing the need
                //  to temporely store the value before the animation is done:
                int temp = cmbCustomIP.SelectedIndex - 1;

                Properties.Settings.Default.customIPs.Remove((CustomServer)cmbCustomIP.SelectedItem);
                Properties.Settings.Default.Save();

                // Selection moves to the entry before the removed one: removing index 2 selects
                // index 1, and removing index 0 gives -1, so nothing is selected.
                cmbCustomIP.SelectedIndex = temp;
            }
        }

        /// <summary>
        /// A null selection, such as while RefreshInstallDirs clears the list, is ignored, so
        /// defaultMod keeps its last value.
        /// </summary>
        private void CmbInstallDir_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var installDir = (InstallDir)cmbInstallDir.SelectedItem;
            if (installDir != null) {
                Properties.Settings.Default.defaultMod = installDir.name;
                Properties.Settings.Default.Save();

                UpdateToolStates(installDir);
            }
        }

        /// <summary>
        /// With no argument the current selection is used; with no selection both toggles show as
        /// off.
        /// </summary>
        private void UpdateToolStates(InstallDir installDir = null) {
            if (installDir == null) {
                installDir = (InstallDir)cmbInstallDir.SelectedItem;
            }

            if (installDir != null) {
                var systemFolder = Path.Combine(installDir.directory, "System");
                // tss mods keep their settings in Swat4X.ini and other mods in Swat4.ini, both in
                // the mod's System folder.
                SwatIniFile sif = new SwatIniFile(Path.Combine(systemFolder, installDir.tss ? "Swat4X.ini" : "Swat4.ini"));
                // Only the exact text True in AllowDownloads of the IpDrv.TcpNetDriver section
                // counts as on.
                btnToggleAutoDownload.IsChecked = sif["IpDrv.TcpNetDriver"]["AllowDownloads"] == "True";

                // The antics toggle shows only whether antics_v1.u is present.
                btnToggleAntics.IsChecked = File.Exists(Path.Combine(systemFolder, "antics_v1.u"));
            } else {
                btnToggleAutoDownload.IsChecked = false;
                btnToggleAntics.IsChecked = false;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            OpenURL(e.Uri.ToString());
        }

        private void BtnSStoPNG_Click(object sender, RoutedEventArgs e) {
            Tools.ConvertScreenshots((InstallDir)cmbInstallDir.SelectedItem);
        }

        private void BtnInstallAMC_Click(object sender, RoutedEventArgs e) {
            // tss and non-tss installs link to different mod pages; with no mod selected, nothing
            // opens.
            if (cmbInstallDir.SelectedItem is InstallDir mod) {
                OpenURL($"https://www.markmods.com/The_Mods/viewmod&modcatID=3&modID={(mod.tss ? "55" : "54")}/");
            }
        }

        private void BtnToggleAutoDownload_Click(object sender, RoutedEventArgs e) {
            // The state is read again from the mod's files after the toggle instead of being
            // flipped in place, so the button matches the files after the change.
            Tools.ToggleAutoDownload((InstallDir)cmbInstallDir.SelectedItem);
            UpdateToolStates();
        }

        private void BtnToggleAntics_Click(object sender, RoutedEventArgs e) {
            Tools.ToggleAntics((InstallDir)cmbInstallDir.SelectedItem);
            UpdateToolStates();
        }

        /// <summary>
        /// Nothing happens when no mod is selected.
        /// </summary>
        private void BtnRun_Click(object sender, RoutedEventArgs e) {
            var mod = (InstallDir)cmbInstallDir.SelectedItem;

            if (mod != null) {
                string ip = cmbCustomIP.Text.Trim();
                string password = pwPassword.Password.Trim();
                string nickname = txtNickname.Text.Trim();

                // Blank fields become null, so Tools.LaunchGame gets no value for them.
                nickname = nickname == "" ? null : nickname;
                ip = ip == "" ? null : ip;
                password = password == "" ? null : password;
                bool? dialogResult = true;

                // The join dialog appears only when keep-trying is on and an address is given;
                // otherwise dialogResult stays true and the game starts at once.
                if (chkKeepTrying.IsChecked.Value && ip != null) {
                    string[] split = ip.Split(':', 2);
                    string host = ip;
                    int port = 10481;                                                         // -Swat4 default query port (game port + 1)
                    if (split.Length == 2) {
                        host = split[0];
                        // An empty or non-numeric port keeps the default query port.
                        if (int.TryParse(split[1], out int gamePort)) {
                            port = gamePort + 1;
                        }
                    }
                    dialogResult = new JoiningDialog(this, host, port).ShowDialog();
                }

                // A null or false result from the join dialog cancels the launch.
                if (dialogResult == true) {
                    Tools.LaunchGame(mod, ip, password, nickname);
                }
            }
        }
        #endregion
        #region HtmlHelpers

        public static void OpenURL(string url) {
            // Null, empty and the literal text "null" are ignored; any other value is passed in
            // quotes to explorer.exe to open.
            if (!string.IsNullOrEmpty(url) && url != "null") {
                Process.Start("explorer.exe", $"\"{url}\"");
            }
        }
        #endregion
        #region Callbacks

        private void BtnServers_Click(object sender, RoutedEventArgs e) {
            UI.Window.Servers serversWindow = new UI.Window.Servers() { Owner = this };
            // The server window's choice takes effect only when the window closes with a true
            // result.
            bool? result = serversWindow.ShowDialog();

            // -Update server IP after window is closed instead of each time selection changes
            if (result.HasValue && result.Value) {
                // -Get selected server
                Server selectedServer = (Server)serversWindow.dataGridServers.SelectedItem;
                if (selectedServer != null) {
                    // -Copy IP
                    cmbCustomIP.Text = selectedServer.address;

                    // -Select mod installation based on selected server's data
                    int modIndex = -1;
                    // The first installed mod whose name and version equal the server's gamename
                    // and gamever is chosen; selecting it also saves it as defaultMod through the
                    // selection handler.
                    for (int i = 0; i < cmbInstallDir.Items.Count; ++i) {
                        var installDir = (InstallDir)cmbInstallDir.Items[i];
                        if (selectedServer.status.gamename.Equals(installDir.name) && selectedServer.status.gamever.Equals(installDir.version)) {
                            modIndex = i;
                            break;
                        }
                    }
                    if (modIndex != -1) {
                        cmbInstallDir.SelectedIndex = modIndex;
                    } else {
                        MessageBox.Show(this, $"Failed to find an installed mod that matches the selected server's mod: {selectedServer.Mod}", "Mod Selection Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }

        }

        private void BtnNews_Click(object sender, RoutedEventArgs e) {
            UI.Window.News newsWindow = new UI.Window.News() { Owner = this };
            newsWindow.ShowDialog();
        }

        private void BtnDownloads_Click(object sender, RoutedEventArgs e) {
            UI.Window.Downloads downloads = new UI.Window.Downloads() { Owner = this };
            downloads.ShowDialog();
        }

        private void TxtIP_TextChanged(object sender, TextChangedEventArgs e) {
            // The value is saved on every text change, so it persists even if the app closes
            // without a launch.
            Properties.Settings.Default.directIP = cmbCustomIP.Text;
            Properties.Settings.Default.Save();
        }

        private void TxtNickname_TextChanged(object sender, TextChangedEventArgs e) {
            Properties.Settings.Default.nickname = txtNickname.Text;
            Properties.Settings.Default.Save();
        }

        private void ChkKeepTrying_Click(object sender, RoutedEventArgs e) {
            Properties.Settings.Default.keepTrying = chkKeepTrying.IsChecked.Value;
            Properties.Settings.Default.Save();
        }

        private void FileExit_Click(object sender, RoutedEventArgs e) {
            Application.Current.Shutdown();
        }

        private void MenuSocial_Click(object sender, RoutedEventArgs e) {
            OpenURL((string)((FrameworkElement)sender).Tag);
        }

        private void TopNotificationClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            TopNotification.Visibility = Visibility.Collapsed;
            // The banner hides on any click; only a click on the element tagged
            // CloseTopNotification keeps the news window from opening.
            if (e.Source is FrameworkElement element && element.Tag is string s && s == "CloseTopNotification") {
                return;
            }
            BtnNews_Click(sender, e);
        }

        private void FileSettings_Click(object sender, RoutedEventArgs e) {
            // After the settings are confirmed, the current mod is stored again as the default and
            // its tool states are read again.
            if (SettingsDialog.ShowDialog(this)) {
                var mod = (InstallDir)cmbInstallDir.SelectedItem;

                if (mod != null) {
                    Properties.Settings.Default.defaultMod = mod.name;
                    Properties.Settings.Default.Save();

                    UpdateToolStates(mod);
                }
            }
        }
        #endregion

    }

}
