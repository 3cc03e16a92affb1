using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BririRel
{
    /// <summary>
    /// Reads the game's ini files: ini[section][key] gives the value as written after '=', quotes
    /// kept, or null when the key is missing. A missing section or file reads as empty.
    /// </summary>
    class SwatIniFile
    {
        private readonly Dictionary<string, Section> sections = new Dictionary<string, Section>(StringComparer.OrdinalIgnoreCase);

        public SwatIniFile(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            Section section = null;
            foreach (string line in File.ReadAllLines(path, Encoding.Latin1))
            {
                string sectionName = SectionName(line);
                if (sectionName != null)
                {
                    // A section that appears twice is read as one.
                    if (!sections.TryGetValue(sectionName, out section))
                    {
                        section = sections[sectionName] = new Section();
                    }
                }
                else if (section != null && KeyName(line) is string key)
                {
                    // Keys repeat in these files (ServerPackages=, Paths= …): the first one counts.
                    section.values.TryAdd(key, line.Substring(line.IndexOf('=') + 1));
                }
            }
        }

        public Section this[string section] => sections.TryGetValue(section, out Section found) ? found : new Section();

        /// <summary>
        /// The name of a "[Section]" line, or null for any other line.
        /// </summary>
        internal static string SectionName(string line)
        {
            line = line.Trim();
            return line.StartsWith('[') && line.EndsWith(']') ? line.Substring(1, line.Length - 2) : null;
        }

        /// <summary>
        /// The key of a "Key=Value" line, or null for any other line.
        /// </summary>
        internal static string KeyName(string line)
        {
            int equals = line.IndexOf('=');
            return equals > 0 ? line.Substring(0, equals).Trim() : null;
        }

        public class Section
        {
            internal readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public string this[string key] => values.TryGetValue(key, out string value) ? value : null;
        }
    }
}
