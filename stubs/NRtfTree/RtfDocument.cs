/*
 * Stand-in for the NRtfTree RTF library (not served by any package registry here): a small
 * working RTF writer with only the members the tester's report (028 TestsDocxReportHandler) calls.
 * It keeps the document as a list of formatted text runs, lets a run be replaced (placeholders),
 * and writes real RTF text (font table, colour table, \fs/\b/\ul/\cf runs, \par, \page) on Close.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace NRtfTree.Util
{
    /// <summary>
    /// The format of a text run: size in points, bold, underline and colour.
    /// </summary>
    public class RtfTextFormat
    {
        public int size = 12;
        public bool bold;
        public bool underline;
        public Color color = Color.Black;

        internal bool SameAs(RtfTextFormat other)
        {
            return other != null && size == other.size && bold == other.bold && underline == other.underline && color.ToArgb() == other.color.ToArgb();
        }
    }

    public class RtfDocument
    {
        private class Run
        {
            public string Text;
            public RtfTextFormat Format;
            public string ControlWord;
        }

        private readonly string m_Path;
        private readonly List<Run> m_Runs = new List<Run>();

        public RtfDocument(string path)
        {
            m_Path = path;
        }

        /// <summary>
        /// Adds text in the given format. Backslashes pass as they are (RTF control words such as
        /// @"\tab"; callers double a literal backslash themselves).
        /// </summary>
        public void AddText(string text, RtfTextFormat format)
        {
            m_Runs.Add(new Run { Text = text ?? "", Format = Copy(format) });
        }

        public void AddNewLine()
        {
            m_Runs.Add(new Run { ControlWord = @"\par" });
        }

        public void AddPageBreak()
        {
            m_Runs.Add(new Run { ControlWord = @"\page" });
        }

        /// <summary>
        /// Replaces every run whose text and format equal (searchText, searchFormat) by
        /// (newText, newFormat).
        /// </summary>
        public void ReplaceText(string searchText, RtfTextFormat searchFormat, string newText, RtfTextFormat newFormat)
        {
            foreach (Run run in m_Runs)
            {
                if (run.Text == searchText && run.Format.SameAs(searchFormat))
                {
                    run.Text = newText;
                    run.Format = Copy(newFormat);
                }
            }
        }

        /// <summary>
        /// Writes the document to its file.
        /// </summary>
        public void Close()
        {
            List<int> colors = new List<int>();
            StringBuilder body = new StringBuilder();
            foreach (Run run in m_Runs)
            {
                if (run.ControlWord != null)
                {
                    body.Append(run.ControlWord).Append(' ');
                    continue;
                }
                int argb = run.Format.color.ToArgb();
                if (!colors.Contains(argb))
                    colors.Add(argb);
                body.Append("{\\fs").Append(run.Format.size * 2);
                if (run.Format.bold) body.Append("\\b");
                if (run.Format.underline) body.Append("\\ul");
                body.Append("\\cf").Append(colors.IndexOf(argb) + 1).Append(' ');
                body.Append(Escape(run.Text)).Append('}');
            }

            StringBuilder rtf = new StringBuilder();
            rtf.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}");
            rtf.Append("{\\colortbl ;");
            foreach (int argb in colors)
            {
                Color color = Color.FromArgb(argb);
                rtf.Append("\\red").Append(color.R).Append("\\green").Append(color.G).Append("\\blue").Append(color.B).Append(';');
            }
            rtf.Append("}\r\n").Append(body).Append("}\r\n");
            File.WriteAllText(m_Path, rtf.ToString(), Encoding.ASCII);
        }

        private static string Escape(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '{' || c == '}') escaped.Append('\\').Append(c);
                else if (c == '\t') escaped.Append("\\tab ");
                else if (c == '\n') escaped.Append("\\par ");
                else if (c == '\r') { }
                else if (c > 127) escaped.Append("\\u").Append((int)(short)c).Append('?');
                else escaped.Append(c);
            }
            return escaped.ToString();
        }

        private static RtfTextFormat Copy(RtfTextFormat format)
        {
            if (format == null) return new RtfTextFormat();
            return new RtfTextFormat { size = format.size, bold = format.bold, underline = format.underline, color = format.color };
        }
    }
}
