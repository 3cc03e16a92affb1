/*
 * Fetches the downloads catalogue as JSON from the launcher web API and caches it in a static
 * instance, so repeated calls reuse one download unless refresh is requested.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;

namespace BririRel.Model
{
    public class Downloads
    {
        public string status;
        public int total_items;
        public Dictionary<string, DownloadsItem> items;

        // instance singleton
        private static Downloads instance;

        // get method singleton
        public static Downloads GetDownloads(bool refresh = false)
        {

            // get the downloads from the web server
            if (instance == null || refresh)
            {
                // On any failure the user is told and an empty error-status catalogue is cached in
                // its place, so later calls without refresh return it instead of retrying.
                try
                {
                    using (var client = new WebClient())
                    {
                        instance = JsonConvert.DeserializeObject<Downloads>(client.DownloadString("https://launcher-api.example/api/downloads/"));
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show($"Failed to get downloads.\n{e.Message}");
                    instance = new Downloads
                    {
                        status = "error",
                        total_items = 0,
                        items = new Dictionary<string, DownloadsItem>(),
                    };
                }
            }

            return instance;
        }
    }
}
