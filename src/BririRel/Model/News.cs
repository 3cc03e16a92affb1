/*
 * Fetches the news feed from the launcher web API, caches it in a static instance the same way as
 * the downloads list, and picks the latest item.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;

namespace BririRel.Model
{
    public class News
    {
        public string status;
        public int total_items;
        public Dictionary<string, NewsItem> items;

        // instance singleton
        private static News instance;

        /// <summary>
        /// Treats the item count as the key of the newest entry, e.g. total_items 3 reads key "3";
        /// with no items it returns a placeholder whose id is -1.
        /// </summary>
        public NewsItem GetLatest()
        {
            return total_items > 0
                ? items[total_items.ToString()]
                : new NewsItem
                {
                    id = -1,
                    name = "N/A",
                    description = "N/A",
                    posted_date = "01.01.0001",
                    posted_time = "00:00:00",
                    author = new Author
                    {
                        username = "",
                        profile_url = ""
                    }
                };
        }

        // get method singleton
        public static News GetNews(bool refresh = false)
        {

            // get the news from the web server
            if (instance == null || refresh)
            {
                // Any failure shows a message and caches an empty error-status feed, so GetLatest
                // then returns the placeholder until a later refresh replaces it.
                try
                {
                    using (var client = new WebClient())
                    {
                        instance = JsonConvert.DeserializeObject<News>(client.DownloadString("https://launcher-api.example/api/news/"));
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show($"Failed to get news.\n{e.Message}");
                    instance = new News
                    {
                        status = "error",
                        total_items = 0,
                        items = new Dictionary<string, NewsItem>(),
                    };
                }
            }

            return instance;
        }
    }
}
