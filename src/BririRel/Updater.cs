/*
 * Runs at startup to either finish a self-update or look for one. With -update <path>, this copy
 * overwrites the file at path, retrying while it is locked, then restarts it and shuts down.
 * Otherwise it fetches the latest release and asks the user. It then downloads the new build to
 * the temp folder and starts it elevated, with -update pointing back at this executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using BririRel.UI.Window;

namespace BririRel
{
    class Updater
    {
        internal static void Check()
        {
            // parse args into Array and Dict
            var args = Environment.GetCommandLineArgs();
            // "-name value" is stored under key name. Any other argument, including an option
            // followed by another option, is stored under its running position. For example,
            // app.exe -update C:\x gives "0" = app.exe and "update" = C:\x.
            var dict = new Dictionary<string, string>();
            int idx = 0;
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i].StartsWith('-'))
                {
                    // option with/without arg
                    if (i + 1 < args.Length && !args[i + 1].StartsWith('-'))
                    {
                        dict.Add(args[i].Substring(1), args[i + 1]);
                        ++i;
                    }
                    else dict.Add((idx++).ToString(), args[i]);
                }
                else dict.Add((idx++).ToString(), args[i]);
            }

            // get our name and file name
            string myPath = Process.GetCurrentProcess().MainModule.FileName;
            // Used both to check that the -update target has the same file name and to name the
            // download in the temp folder.
            string myFileName = Path.GetFileName(myPath);

            // if we were passed the update param, overwrite passed file
            if (dict.TryGetValue("update", out string updatePath) && File.Exists(updatePath) && Path.GetFileName(updatePath) == myFileName)
            {
                bool success = false;
                var sw = new Stopwatch();
                sw.Start();
                // Retries every 500 ms for up to 30 seconds, because the old executable may still
                // be shutting down and holding its file open.
                while (!success && sw.ElapsedMilliseconds < 30 * 1000)
                {
                    try
                    {
                        File.Copy(myPath, updatePath, true);
                        success = true;
                    }
                    catch { Thread.Sleep(500); }
                }
                sw.Stop();

                string AppName = Application.ResourceAssembly.ManifestModule.Assembly.GetName().Name;
                if (success)
                {
                    MessageBox.Show(AppName + " will now restart.", "Update Complete", MessageBoxButton.OK, MessageBoxImage.Information);
                    Process.Start(updatePath);
                }
                else MessageBox.Show("Please close all " + AppName + " windows, then try again.", "Update Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                // Shuts down whether or not the copy worked, so the temp copy does not go on into
                // a normal session.
                Application.Current.Shutdown();
                return;
            }

            // check for updates
            Model.Update.LatestUpdate latest = Model.Update.GetLatestUpdate();
            if (latest != null)
            {
                var current = Application.ResourceAssembly.ManifestModule.Assembly.GetName().Version;
                // Compares System.Version values, so 1.10.0 counts as newer than 1.9.0.
                if (latest.Version > current)
                {
                    // prompt user
                    if (new Update(latest).ShowDialog().Value == true)
                    {
                        // write update to temp; a failed or cancelled download starts nothing
                        string tempPath = Path.GetTempPath() + myFileName;
                        if (new UpdateProgress(latest.file, tempPath).ShowDialog() != true)
                        {
                            return;
                        }

                        // spawn as admin and exit
                        try
                        {
                            // RunAs requests elevation to overwrite the installed file. The quotes
                            // keep a path containing spaces as one argument.
                            Process.Start(new ProcessStartInfo()
                            {
                                FileName = tempPath,
                                Arguments = "-update \"" + myPath + "\"",
                                Verb = "RunAs",
                                UseShellExecute = true
                            });
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                            // the administrator prompt was declined: this version keeps running
                            return;
                        }
                        // Exits only after the elevated copy has started, freeing this executable
                        // so the copy can overwrite it.
                        Application.Current.Shutdown();
                    }
                }
            }
        }
    }
}
