/*
 * Holds a news or download author's user name and profile link, filled by JSON deserialization
 * elsewhere.
 */
namespace BririRel.Model
{
    public class Author
    {
#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
        // parsed externally
        public string username;
        public string profile_url;
#pragma warning restore CS0649 // Field is never assigned to, and will always have its default value null
    }
}
