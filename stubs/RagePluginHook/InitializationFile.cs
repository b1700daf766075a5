// Stand-in for RAGE Plugin Hook's InitializationFile: reads and writes a real INI file.
using System;
using System.Globalization;
using System.IO;

namespace Rage
{
    public class InitializationFile
    {
        private readonly string path;

        public InitializationFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Makes an empty file where there is none.
        /// </summary>
        public void Create()
        {
            if (!File.Exists(path))
            {
                File.WriteAllText(path, "");
            }
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (equals > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            return defaultValue;
        }

        public bool ReadBoolean(string section, string key, bool defaultValue)
        {
            string value = ReadString(section, key, null);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public int ReadInt32(string section, string key, int defaultValue)
        {
            string value = ReadString(section, key, null);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
