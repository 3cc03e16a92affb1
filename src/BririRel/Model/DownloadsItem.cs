/*
 * Describes one entry of the downloads list as deserialized from JSON, with read-only properties
 * that flatten the nested file link and author fields.
 */
namespace BririRel.Model
{
    public class DownloadsItem
    {
#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
        // parsed externally
        public int id;
        public string name;
        public string description;
        public DownloadsFile file;
        public Author author;
        // getter only properties
        public string Name => name;
        public string Description => description;
        /// <summary>
        /// These getters read through the nested file and author objects, so both must have been
        /// filled by deserialization.
        /// </summary>
        public string URL => file.url;
        public string Author => author.username;
        public string AuthorUrl => author.profile_url;
#pragma warning restore CS0649 // Field is never assigned to, and will always have its default value null
    }
}
