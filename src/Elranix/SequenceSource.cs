/*
 * Stores a script as an ordered list of Statements, each a command followed by tab-separated
 * arguments. Text is loaded line by line, dropping blank and comment lines and turning spaces
 * outside quotes into tabs. CSV is loaded record by record, with each record's fields joined by
 * tabs. Every load appends to the list, which the interpreter reads by index and Length.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Elranix
{
    public class SequenceSource
    {

        [SerializeField]
        List<Statement> data;


        public SequenceSource()
        {
            data = new List<Statement>();
        }

        public Statement this[int ptr]
        {
            get { return data[ptr]; }
        }

        public void Insert(int ptr, string line)
        {
            data.Insert(ptr, new Statement(line));
        }

        public void Load(TextAsset textAsset)
        {
            Load(textAsset.text);
        }

        /// <summary>
        /// Only '\n' splits lines; leading tabs or spaces and a trailing '\r' are trimmed, and
        /// lines starting with '#' or '//' are skipped.
        /// </summary>
        public void Load(string textAsset)
        {
            string[] lines = textAsset.Split('\n');
            foreach (string line in lines)
            {
                string line_trimed = line.TrimStart('\t', ' ').TrimEnd('\r');
                if (line_trimed.Length < 1)
                {
                    continue;
                }
                // Never true after the split on '\n'.
                if (line_trimed[0] == '\n')
                {
                    continue;
                }
                if (line_trimed[0] == '#')
                {
                    continue;
                }
                if (line_trimed.StartsWith("//"))
                {
                    continue;
                }
                // Strips whitespace around a run that begins with ':', continues with operator
                // characters and ends at a quote, so that run is not split into separate arguments
                // below.
                line_trimed = Regex.Replace(line_trimed, "\\s*(:[&\\|\\+\\-\\*/%~<>=!.\\,\\(\\)\\[\\]]+?\")\\s*", "$1");
                bool quote = false;
                // Each unquoted space becomes one tab without changing the length, so the loop
                // index stays valid; two spaces in a row give an empty argument between them.
                for (int i = 0; i < line_trimed.Length; i++)
                {
                    if (line_trimed[i] == '\"')
                    {
                        quote = !quote;
                    }
                    if (!quote && line_trimed[i] == ' ')
                    {
                        line_trimed = line_trimed.Remove(i, 1);
                        line_trimed = line_trimed.Insert(i, "\t");
                    }
                }
                Statement state = new Statement(line_trimed);
                data.Add(state);
            }
        }

        /// <summary>
        /// Example: "a,b\nc" gives the statements "a\tb" and "c". Each field parser leaves i on the
        /// separator or at the end, and the loop's i++ steps past it; a carriage return is not
        /// stripped and stays in the last field.
        /// </summary>
        public void LoadCSV(string text)
        {
            List<string> record = new List<string>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\"')
                {
                    i++;
                    record.Add(ParseQuate(text, ref i));
                }
                else
                {
                    record.Add(ParsePlane(text, ref i));
                }

                // A record ending with a comma at the last character gains an empty trailing field
                // before it is flushed.
                if (i + 1 == text.Length && text[i] == ',')
                {
                    record.Add(string.Empty);
                    i++;
                }

                if (i == text.Length || text[i] == '\n')
                {
                    Statement state = new Statement(string.Join("\t", record.ToArray()));
                    data.Add(state);
                    record.Clear();
                }
            }
        }

        /// <summary>
        /// Starts after the opening quote. A doubled quote adds one quote. The closing quote must
        /// be followed by a comma, a newline or the end, and i is left there; any other character
        /// after a quote, or no closing quote, throws UnityException.
        /// </summary>
        string ParseQuate(string text, ref int i)
        {
            string ret = string.Empty;
            while (i < text.Length)
            {
                if (text[i] == '\"')
                {
                    if (i + 1 == text.Length || (text[i + 1] == ',' || text[i + 1] == '\n'))
                    {
                        i++;
                        return ret;
                    }
                    else if (text[i + 1] == '\"')
                    {
                        i++;
                        ret += text[i];
                    }
                    else
                    {
                        throw new UnityException("CSV Parse error");
                    }
                }
                else
                {
                    ret += text[i];
                }
                i++;
            }
            throw new UnityException("CSV Parse error");
        }

        string ParsePlane(string text, ref int i)
        {
            string ret = string.Empty;
            while (i < text.Length)
            {
                if (text[i] == ',' || text[i] == '\n')
                {
                    return ret;
                }
                ret += text[i];
                i++;
            }
            return ret;
        }

        public override string ToString()
        {
            string ret = string.Empty;
            foreach (Statement state in data)
            {
                ret += state.ToString() + "\n";
            }
            return ret;
        }

        public int Length()
        {
            return data.Count;
        }
    }
}
