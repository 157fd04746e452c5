using System;
using System.Collections.Generic;
using System.IO;

namespace InstallerUtil
{
    /// <summary>
    /// Reads and writes INI files in managed code; section and key names match without regard to
    /// case, as Windows' profile-string calls do.
    /// </summary>
    public static class IniUtil
    {
        /// <summary>
        /// Sets key=value in [section], adding the section or key where absent; a null value
        /// deletes the key. False when the file can't be written.
        /// </summary>
        public static bool WriteINIString(string section, string key, string value, string path)
        {
            try
            {
                List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
                int end;
                int start = FindSection(lines, section, out end);
                int keyLine = (start < 0) ? -1 : FindKey(lines, start, end, key);

                if (keyLine >= 0 && value == null)
                {
                    lines.RemoveAt(keyLine);
                }
                else if (keyLine >= 0)
                {
                    lines[keyLine] = key + "=" + value;
                }
                else if (value != null && start >= 0)
                {
                    // After the section's last entry, before any blank lines that end it.
                    while (end > start + 1 && lines[end - 1].Trim().Length == 0)
                    {
                        end--;
                    }
                    lines.Insert(end, key + "=" + value);
                }
                else if (value != null)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }

                File.WriteAllLines(path, lines.ToArray());
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the key's value, or defaultValue where the file, section or key is absent.
        /// </summary>
        public static string GetIniString(string path, string section, string key, string defaultValue)
        {
            if (!File.Exists(path))
            {
                return defaultValue;
            }

            List<string> lines = new List<string>(File.ReadAllLines(path));
            int end;
            int start = FindSection(lines, section, out end);
            int keyLine = (start < 0) ? -1 : FindKey(lines, start, end, key);
            if (keyLine < 0)
            {
                return defaultValue;
            }

            string line = lines[keyLine];
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        // Index of the [section] line, or -1; end is the index of the next section's line or the count.
        private static int FindSection(List<string> lines, string section, out int end)
        {
            int start = -1;
            end = lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (start >= 0)
                    {
                        end = i;
                        break;
                    }
                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    {
                        start = i;
                    }
                }
            }
            return start;
        }

        private static int FindKey(List<string> lines, int start, int end, string key)
        {
            for (int i = start + 1; i < end; i++)
            {
                int equals = lines[i].IndexOf('=');
                if (equals > 0 && string.Equals(lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
