/*
 * Reads and writes settings stored as [section] headers and key=value lines in one text file
 * beside the program. Every public call reads the whole file into a list of lines and finds the
 * section header. It then scans the lines after the header, up to the next header, and writes the
 * whole list back if anything changed. Nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CalvoVel
{
    /// <summary>
    /// The program's settings, kept as [section] and key=value lines in CalvoVel.ini in the
    /// program's folder.
    /// </summary>
    public static class INI
    {
        /// <summary>
        /// Built once from the application's base directory.
        /// </summary>
        private static readonly string ini_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalvoVel.ini");

        // 读取：文件、节或键不存在时返回""
        public static string ReadIni(string section, string key)
        {
            List<string> lines = Read_Lines();
            int end;
            // A missing section gives start -1, which makes Find_Key return -1 without scanning.
            int index = Find_Key(lines, Find_Section(lines, section), key, out end);
            if (index < 0)
            {
                return "";
            }
            // The value is everything after the first '=', trimmed; for "a = b=c" it is "b=c".
            return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        // 写入：没有的文件、节或键会被新建，已有的值被替换
        public static void WriteIni(string section, string key, string value)
        {
            List<string> lines = Read_Lines();
            int start = Find_Section(lines, section);
            if (start < 0)
            {
                // A new section is added at the end of the file.
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
            }
            int end;
            int index = Find_Key(lines, start, key, out end);
            if (index < 0)
            {
                // A new key goes right after the section's last line, before the next header; for
                // a section at index 0 with two keys, end is 3.
                lines.Insert(end, key + "=" + value);
            }
            else
            {
                lines[index] = key + "=" + value;
            }
            File.WriteAllLines(ini_path, lines);
        }

        // 删除一个节及其所有键
        public static void DeleteSection(string section)
        {
            List<string> lines = Read_Lines();
            int start = Find_Section(lines, section);
            if (start < 0)
            {
                return;
            }
            int end;
            // A null key only measures the section, because no trimmed key equals null.
            Find_Key(lines, start, null, out end);
            // Removes the header and every line up to the next header, blank lines included.
            lines.RemoveRange(start, end - start);
            File.WriteAllLines(ini_path, lines);
        }

        private static List<string> Read_Lines()
        {
            if (!File.Exists(ini_path))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(ini_path));
        }

        private static int Find_Section(List<string> lines, string section)
        {
            // Whitespace around the header is ignored; the name must match exactly, case included.
            return lines.FindIndex(line => line.Trim() == "[" + section + "]");
        }

        /// <summary>
        /// Looks for key in the section whose header is at start; end is set to the line after
        /// the section's last line. Returns -1 when the section or the key is missing.
        /// </summary>
        private static int Find_Key(List<string> lines, int start, string key, out int end)
        {
            int found = -1;
            end = start + 1;
            // Stops at the first line that starts with '[' once trimmed, or at the end of the
            // list.
            while (start >= 0 && end < lines.Count && !lines[end].Trim().StartsWith("["))
            {
                int equal = lines[end].IndexOf('=');
                // Only the first match counts; lines with no '=', or with '=' first, are skipped.
                if (found < 0 && equal > 0 && lines[end].Substring(0, equal).Trim() == key)
                {
                    found = end;
                }
                end++;
            }
            return found;
        }
    }
}
