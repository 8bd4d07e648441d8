/*
 * Reads a key from an INI file ([section] and key=value lines; names compare without case).
 */
using System;
using System.IO;

namespace SCADA.Drive.Siemens.CNC840DA.Da
{
    public class IniFile
    {
        private readonly string path;

        public IniFile(string iniPath)
        {
            // The path is made absolute once, against the working directory at construction time,
            // so later directory changes do not affect it.
            path = new FileInfo(iniPath).FullName;
        }

        /// <summary>
        /// 文件、节或键不存在时返回 ""
        /// </summary>
        public string Read(string key, string section)
        {
            // The file is read again on every call; nothing is cached between reads.
            if (!File.Exists(path))
            {
                return "";
            }
            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                // Lines before the first section header leave current null, so they match only
                // when section is null.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                {
                    // Splits on the first '=' only, so "url=a=b" yields the value "a=b".
                    string[] parts = line.Split(new[] { '=' }, 2);
                    if (string.Equals(parts[0].Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        // The first matching key in the section wins; later duplicates are never
                        // seen.
                        return parts[1].Trim();
                    }
                }
            }
            return "";
        }
    }
}
