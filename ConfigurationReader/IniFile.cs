/*
 * A per-user INI file read into memory as its lines, in managed code. Sections are lines such as
 * [Options] and entries are key=value lines below them; section and key names compare without
 * regard to case, as INI files do on Windows. WriteString changes only the lines in memory, and
 * Flush writes them back to the file. A file that does not exist yet reads as empty.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ConfigurationReader
{
    public class IniFile
    {
      private readonly string _path;
      private readonly List<string> _lines = new List<string>();

      public IniFile(string path)
      {
        _path = path;
        if (File.Exists(path))
        {
          _lines.AddRange(File.ReadAllLines(path));
        }
      }

      /// <summary>
      /// The raw key=value entries of a section in file order; empty where the section is missing.
      /// </summary>
      public List<string> GetAllSettingsInSection(string section)
      {
        List<string> entries = new List<string>();
        int start = FindSection(section);
        if (start >= 0)
        {
          for (int i = start + 1; i < _lines.Count && !IsSectionHeader(_lines[i]); i++)
          {
            if (_lines[i].Trim().Length > 0)
            {
              entries.Add(_lines[i].Trim());
            }
          }
        }
        return entries;
      }

      public string GetValue(string section, string key, string defaultValue)
      {
        int index = FindKey(FindSection(section), key);
        if (index < 0)
        {
          return defaultValue;
        }
        string line = _lines[index];
        return line.Substring(line.IndexOf('=') + 1).Trim();
      }

      /// <summary>
      /// Replaces the key's entry, or adds it after the section's last entry, adding the section at
      /// the end of the file where it is missing.
      /// </summary>
      public void WriteString(string section, string key, string value)
      {
        string entry = string.Format("{0}={1}", key, value);
        int start = FindSection(section);
        if (start < 0)
        {
          _lines.Add(string.Format("[{0}]", section));
          _lines.Add(entry);
          return;
        }
        int index = FindKey(start, key);
        if (index >= 0)
        {
          _lines[index] = entry;
          return;
        }
        int last = start;
        for (int i = start + 1; i < _lines.Count && !IsSectionHeader(_lines[i]); i++)
        {
          if (_lines[i].Trim().Length > 0)
          {
            last = i;
          }
        }
        _lines.Insert(last + 1, entry);
      }

      public void Flush()
      {
        File.WriteAllLines(_path, _lines);
      }

      private static bool IsSectionHeader(string line)
      {
        string trimmed = line.Trim();
        return trimmed.StartsWith("[") && trimmed.EndsWith("]");
      }

      private int FindSection(string section)
      {
        for (int i = 0; i < _lines.Count; i++)
        {
          string trimmed = _lines[i].Trim();
          if (IsSectionHeader(trimmed) &&
            string.Equals(trimmed.Substring(1, trimmed.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
          {
            return i;
          }
        }
        return -1;
      }

      private int FindKey(int sectionStart, string key)
      {
        if (sectionStart < 0)
        {
          return -1;
        }
        for (int i = sectionStart + 1; i < _lines.Count && !IsSectionHeader(_lines[i]); i++)
        {
          int equals = _lines[i].IndexOf('=');
          if (equals > 0 && string.Equals(_lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
          {
            return i;
          }
        }
        return -1;
      }
    }
}
