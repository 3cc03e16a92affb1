/*
 * Downloads the update record as JSON and returns its latest entry, or shows a message box and
 * returns null on any failure. LatestUpdate keeps the raw string fields and derives normalized
 * text, a Version and an upload time from them.
 */
using System;
using System.Globalization;
using System.Net;
using System.Windows;
using Newtonsoft.Json;

namespace BririRel.Model
{
    public class Update
    {
        public string status;
        public LatestUpdate latest;

        /// <summary>
        /// Returns the latest update object or null (message box on exception)
        /// </summary>
        public static LatestUpdate GetLatestUpdate()
        {
            try
            {
                using (WebClient webClient = new WebClient())
                    return JsonConvert.DeserializeObject<Update>(webClient.DownloadString("https://launcher-updates.example/api/launcher/")).latest;
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to check for updates.\n" + e.Message);
                return null;
            }
        }

        public class LatestUpdate
        {
            public int id;
            public string name;
            public string description;
            public string uploaded_date;
            public string uploaded_time;
            public string file;

            /// <summary>
            /// The \r\n replacement must run first; otherwise each \r\n would turn into two line
            /// breaks.
            /// </summary>
            public string Description => description.Replace("\r\n", "\n").Replace("\r", "\n");
            /// <summary>
            /// Throws if name is not a dotted number such as 1.2.3.
            /// </summary>
            public Version Version => Version.Parse(name);
            /// <summary>
            /// Date and time are joined with T, and a Z is appended. K reads the Z as UTC, and text
            /// that does not fit the pattern throws FormatException.
            /// </summary>
            public DateTime Uploaded => DateTime.ParseExact(uploaded_date + "T" + uploaded_time + "Z", "dd'.'MM'.'yyyy'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);
        }
    }
}
