/*
 * Parses INI text into a section-to-key-to-value dictionary and writes such a dictionary back as
 * INI text. The Load overloads pass a path, file or stream down to the TextReader version, and
 * each disposes what it opened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Bribelia.StarterPack
{
    class IniReader
    {
        /// <summary>
        /// A line counts as a comment only when this is its first non-blank character; text after a
        /// value on the same line is kept as part of the value.
        /// </summary>
        public char CommentIndicator { get; set; }

        public IniReader()
        {
            CommentIndicator = ';';
        }

        public Dictionary<string, Dictionary<string, string>> Load(string filename)
        {
            return Load(new FileInfo(filename));
        }

        public Dictionary<string, Dictionary<string, string>> Load(FileInfo file)
        {
            using (var stream = file.OpenRead())
            {
                return Load(stream);
            }
        }

        public Dictionary<string, Dictionary<string, string>> Load(Stream stream)
        {
            using (TextReader reader = new StreamReader(stream))
            {
                return Load(reader);
            }
        }

        public Dictionary<string, Dictionary<string, string>> Load(TextReader reader)
        {
            var result = new Dictionary<string, Dictionary<string, string>>();

            string line, current_section = null;

            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (string.IsNullOrEmpty(line) || line.First() == CommentIndicator)
                    continue;

                if (line.First() == '[' && line.Last() == ']')
                {
                    // Brackets are stripped but the inner text is not trimmed; repeating a section
                    // merges its pairs into the existing dictionary.
                    current_section = line.Substring(1, line.Length - 2);
                    if (!result.ContainsKey(current_section))
                        result[current_section] = new Dictionary<string, string>();
                }
                else
                {
                    int eq;
                    if ((eq = line.IndexOf('=')) >= 0)
                    {
                        // Key and value are split at the first '=' and neither is trimmed, so "a =
                        // b=c" gives key "a " and value " b=c".
                        string key = line.Substring(0, eq);

                        // Pairs that appear before any header, or under "[]", go into the ""
                        // section.
                        if (string.IsNullOrEmpty(current_section))
                        {
                            current_section = "";
                            if (!result.ContainsKey(current_section))
                                result[current_section] = new Dictionary<string, string>();
                        }

                        // A repeated key appends to its value instead of replacing it: "x=1"
                        // followed by "x=2" gives "12".
                        if (result[current_section].ContainsKey(key))
                            result[current_section][key] += line.Substring(eq + 1);
                        else
                            result[current_section][key] = line.Substring(eq + 1);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Hides object.ToString with a static overload. Every section gets a header and a trailing
        /// blank line, so the "" section is written as "[]", which Load reads back into "" again.
        /// </summary>
        public static new string ToString(Dictionary<string, Dictionary<string, string>> ini)
        {
            var sb = new StringBuilder();

            foreach (var section in ini.Keys)
            {
                sb.AppendFormat("[{0}]", section);
                sb.AppendLine();
                foreach (var keyvalue in ini[section])
                {
                    sb.AppendFormat("{0}={1}", keyvalue.Key, keyvalue.Value);
                    sb.AppendLine();
                }
                sb.AppendLine();
            }

            return sb.ToString();
        }
    }
}
