/*
 * Holds the display name and link of one downloadable file, filled in when a downloads entry is
 * deserialized.
 */
namespace BririRel.Model
{
    public class DownloadsFile
    {
#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
        // parsed externally
        public string name;
        public string url;
#pragma warning restore CS0649 // Field is never assigned to, and will always have its default value null
    }
}
