using System;
using System.Collections.Generic;
using System.IO;

namespace BLSoft
{
    /// <summary>
    /// A plain INI file: "[Section]" lines, each followed by its "Key=Value" lines.
    /// </summary>
    public class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The default stands in for a missing file, section or key, or a value of another type.
        /// </summary>
        public T ReadValue<T>(string section, string key, T defaultValue)
        {
            List<string> lines = ReadLines();
            int end, at = Find(lines, section, key, out end);
            try
            {
                return at < 0 ? defaultValue : (T)Convert.ChangeType(lines[at].Substring(lines[at].IndexOf('=') + 1).Trim(), typeof(T));
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return defaultValue;
            }
        }

        public void WriteValue(string section, string key, object value)
        {
            List<string> lines = ReadLines();
            int end, at = Find(lines, section, key, out end);
            if (end < 0)
            {
                lines.Add("[" + section + "]");
                end = lines.Count;
            }
            if (at < 0) lines.Insert(end, key + "=" + value);
            else lines[at] = key + "=" + value;
            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        /// <summary>
        /// The key's line, or -1; end is after the section's last line, or -1 with no such section.
        /// </summary>
        private static int Find(List<string> lines, string section, string key, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                    inSection = line == "[" + section + "]";
                else if (line == "")
                    continue;
                else if (inSection && line.Split('=')[0].Trim() == key)
                    return i;
                if (inSection) end = i + 1;
            }
            return -1;
        }
    }
}
