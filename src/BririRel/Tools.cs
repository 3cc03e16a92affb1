using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using BririRel.Model;

namespace BririRel
{
    /// <summary>
    /// The entries of the Tools menu and Run. With no mod selected (null), each does nothing.
    /// </summary>
    static class Tools
    {
        private const string NetDriverSection = "IpDrv.TcpNetDriver";
        private const string AllowDownloadsKey = "AllowDownloads";

        /// <summary>
        /// Flips AllowDownloads between True and False in the ini that UpdateToolStates reads. Only
        /// that line is written: these files repeat keys, so every other line stays as it was.
        /// </summary>
        public static void ToggleAutoDownload(InstallDir mod)
        {
            if (mod == null)
            {
                return;
            }

            string path = Path.Combine(mod.directory, "System", mod.tss ? "Swat4X.ini" : "Swat4.ini");
            string newLine = AllowDownloadsKey + "=" + (new SwatIniFile(path)[NetDriverSection][AllowDownloadsKey] == "True" ? "False" : "True");
            var lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path, Encoding.Latin1) : new string[0]);

            int section = lines.FindIndex(line => NetDriverSection.Equals(SwatIniFile.SectionName(line), StringComparison.OrdinalIgnoreCase));
            if (section == -1)
            {
                lines.Add("[" + NetDriverSection + "]");
                lines.Add(newLine);
            }
            else
            {
                int end = lines.FindIndex(section + 1, line => SwatIniFile.SectionName(line) != null);
                int count = (end == -1 ? lines.Count : end) - section - 1;
                // The first one counts, as SwatIniFile reads it.
                int key = lines.FindIndex(section + 1, count, line => AllowDownloadsKey.Equals(SwatIniFile.KeyName(line), StringComparison.OrdinalIgnoreCase));
                if (key == -1)
                {
                    lines.Insert(section + 1, newLine);
                }
                else
                {
                    lines[key] = newLine;
                }
            }

            File.WriteAllLines(path, lines, Encoding.Latin1);
        }

        /// <summary>
        /// Antics is on while System\antics_v1.u exists: writes the package when absent, deletes it
        /// when present.
        /// </summary>
        public static void ToggleAntics(InstallDir mod)
        {
            if (mod == null)
            {
                return;
            }

            string path = Path.Combine(mod.directory, "System", "antics_v1.u");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllBytes(path, Properties.Resources.antics_v1);
            }
        }

        /// <summary>
        /// Starts the mod's exe from its own folder. The address, the nickname and the password
        /// make one URL, e.g. 1.2.3.4:10480?Name=Rose?Password=secret; a null value is left out.
        /// </summary>
        public static void LaunchGame(InstallDir mod, string ip, string password, string nickname)
        {
            if (mod == null)
            {
                return;
            }

            var url = new StringBuilder(ip ?? "");
            if (nickname != null)
            {
                url.Append("?Name=").Append(nickname);
            }
            if (password != null)
            {
                url.Append("?Password=").Append(password);
            }
            // An exe taken from the sibling Content or ContentExpansion folder needs the mod named.
            if (mod.exe != Path.Combine(mod.directory, "System", Path.GetFileName(mod.exe)))
            {
                url.Append("?Mod=").Append(mod.name);
            }

            var startInfo = new ProcessStartInfo(mod.exe) { WorkingDirectory = Path.GetDirectoryName(mod.exe) };
            if (url.Length > 0)
            {
                startInfo.ArgumentList.Add(url.ToString());
            }
            Process.Start(startInfo);
        }

        /// <summary>
        /// Each .bmp in the mod's ScreenShots folder becomes a .png of the same name; the .bmp is
        /// removed once the .png is written.
        /// </summary>
        public static void ConvertScreenshots(InstallDir mod)
        {
            if (mod == null)
            {
                return;
            }

            string folder = Path.Combine(mod.directory, "ScreenShots");
            int converted = 0;
            foreach (string bmp in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.bmp") : new string[0])
            {
                using (var input = File.OpenRead(bmp))
                using (var output = File.Create(Path.ChangeExtension(bmp, ".png")))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(input, BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
                    encoder.Save(output);
                }
                File.Delete(bmp);
                converted++;
            }

            MessageBox.Show($"Converted {converted} screenshot(s) to PNG.", "Convert screenshots", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
