/*
 * Json.NET binding targets for a server listing: S4SServers wraps an array of S4SServer records,
 * and each public field is filled from the JSON key named in its attribute, not from the field's
 * own name.
 */
using Newtonsoft.Json;
namespace BririRel.Model
{
    [JsonObject]
    public class S4SServers
    {
        /// <summary>
        /// The array is read from the JSON key "id", the same key S4SServer uses for its number.
        /// </summary>
        [JsonProperty("id")]
        public S4SServer[] servers;
    }

    [JsonObject]
    public class S4SServer
    {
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
        [JsonProperty("status")]
        public ServerStatus status;
        [JsonProperty("address")]
        public string address;
        [JsonProperty("ip")]
        public string ip;
        [JsonProperty("port")]
        public int port;
    }
}
