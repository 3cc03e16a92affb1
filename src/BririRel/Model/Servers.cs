/*
 * Downloads the public server list, wraps the returned JSON array in an object so it maps onto the
 * servers field, and caches the result statically. Each Server exposes flattened, formatted
 * properties for display and sorting, reading most of them from its nested status object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;

namespace BririRel.Model
{
    public class Servers
    {
        public List<Server> servers;

        // instance singleton
        private static Servers instance;

        // get method singleton
        internal static Servers GetServers(bool refresh = false)
        {

            // get the server list from the web server
            if (instance == null || refresh)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        // Prefixing {"servers": and appending } turns a top-level array reply into
                        // an object with one servers member.
                        instance = JsonConvert.DeserializeObject<Servers>("{\"servers\":" + client.DownloadString("https://dev.swat4stats.com/api/servers/") + "}");
                    }
                }
                catch (Exception e)
                {
                    // On failure an empty list is cached, so the next call without refresh shows
                    // no servers rather than retrying.
                    MessageBox.Show($"Failed to get servers.\n{e.Message}");
                    instance = new Servers
                    {
                        servers = new List<Server>()
                    };
                }
            }

            return instance;
        }
    }

    [JsonObject]
    public class Server
    {
        /* UI properties */

        public string Passworded => status.passworded ? "🔒" : " ";
        public string Name => name_clean;
        public string Players => $"{status.player_num} / {status.player_max}";
        public string Mode => status.gametype;
        public string Map => status.mapname;
        public string Address => address;
        public string Mod => $"{status.gamename} {status.gamever}";
        public string Country => country;
        public string FriendlyCountry => country_human;

        /* Sorting properties */

        // 800/800
        // 003/800
        // 123/486
        public string SortPlayers => $"{status.player_num:000}/{status.player_max:000}";

        [JsonProperty("id")]
        public int id;

        [JsonProperty("pinned")]
        public bool pinned;

        [JsonProperty("country")]
        public string country;

        [JsonProperty("country_human")]
        public string country_human;

        [JsonProperty("hostname")]
        public string hostname;

        [JsonProperty("name_clean")]
        public string name_clean;

        /// <summary>
        /// The UI properties above read through this nested object, so it must be present for them
        /// to work.
        /// </summary>
        [JsonProperty("status")]
        public ServerStatus status;

        [JsonProperty("address")]
        public string address;

        [JsonProperty("ip")]
        public string ip;

        [JsonProperty("port")]
        public int port;
    }
    public class ServerStatus
    {
        public string hostname;
        public string hostname_html;
        public string hostname_clean;
        public int port;
        public bool passworded;
        public string gamename;
        public string gamever;
        public string gametype;
        public string gametype_slug;
        public string mapname;
        public int player_num;
        public int player_max;
        public int? round_num;
        public int? round_max;
        public string mapname_slug;
        public string mapname_background;
    }
}
