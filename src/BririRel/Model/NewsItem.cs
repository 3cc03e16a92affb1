/*
 * Holds one deserialized news entry and exposes display properties, combining its separate date
 * and time strings into a DateTime.
 */
using System;
using System.Globalization;

namespace BririRel.Model
{
    public class NewsItem
    {
#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
        // parsed externally
        public int id;
        public string name;
        public string description;
        public string posted_date;
        public string posted_time;
        public Author author;

        // getter only properties
        public string Title => name;
        public string Text => description;
        public string Author => author.username;
        public string AuthorUrl => author.profile_url;
        /// <summary>
        /// Joins the strings as dd.MM.yyyyTHH:mm:ssZ; the Z marks the time as UTC, which ParseExact
        /// converts to local time, and any other layout throws FormatException.
        /// </summary>
        public DateTime Posted => DateTime.ParseExact(posted_date + "T" + posted_time + "Z", "dd'.'MM'.'yyyy'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);
#pragma warning restore CS0649 // Field is never assigned to, and will always have its default value null
    }
}
