// Stand-in for the NRtfTree library (not served here): only the members that the core's HelpText
// calls. It writes a real RTF document: a font table and a colour table gathered from the text
// runs, one \par per paragraph, and each run with its font, size, colour, bold, italic, underline.
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace Net.Sgoliver.NRtfTree.Util
{
    public class RtfCharFormat
    {
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public Color Color { get; set; } = Color.Black;
        public string Font { get; set; } = "Arial";
        public int Size { get; set; } = 10;
    }

    public class RtfDocument
    {
        private readonly List<string> fonts = new List<string>();
        private readonly List<Color> colors = new List<Color>();
        private readonly StringBuilder body = new StringBuilder();
        private bool hasParagraph;

        /// <summary>Starts a new paragraph; the first call starts the first one.</summary>
        public void AddNewParagraph()
        {
            if (hasParagraph)
                body.Append("\\par\r\n");
            body.Append("\\pard ");
            hasParagraph = true;
        }

        public void AddText(string text, RtfCharFormat format)
        {
            if (!hasParagraph)
                AddNewParagraph();
            body.Append("{\\f").Append(IndexOf(fonts, format.Font ?? "Arial"))
                .Append("\\fs").Append(format.Size * 2)
                .Append("\\cf").Append(IndexOf(colors, Color.FromArgb(format.Color.R, format.Color.G, format.Color.B)) + 1);
            if (format.Bold) body.Append("\\b");
            if (format.Italic) body.Append("\\i");
            if (format.Underline) body.Append("\\ul");
            body.Append(' ').Append(Escape(text)).Append('}');
        }

        /// <summary>The whole document as RTF text.</summary>
        public string Rtf
        {
            get
            {
                var rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl");
                for (int i = 0; i < fonts.Count; i++)
                    rtf.Append("{\\f").Append(i).Append("\\fnil ").Append(Escape(fonts[i])).Append(";}");
                rtf.Append("}{\\colortbl ;");
                foreach (var c in colors)
                    rtf.Append("\\red").Append(c.R).Append("\\green").Append(c.G).Append("\\blue").Append(c.B).Append(';');
                rtf.Append("}\r\n").Append(body);
                if (hasParagraph)
                    rtf.Append("\\par");
                return rtf.Append("\r\n}").ToString();
            }
        }

        private static int IndexOf<T>(List<T> list, T item)
        {
            int i = list.IndexOf(item);
            if (i >= 0)
                return i;
            list.Add(item);
            return list.Count - 1;
        }

        private static string Escape(string text)
        {
            var sb = new StringBuilder();
            foreach (char ch in text ?? "")
            {
                if (ch == '\\' || ch == '{' || ch == '}')
                    sb.Append('\\').Append(ch);
                else if (ch == '\n')
                    sb.Append("\\line ");
                else if (ch == '\r')
                    continue;
                else if (ch == '\t')
                    sb.Append("\\tab ");
                else if (ch > 127)
                    sb.Append("\\u").Append((int)(short)ch).Append('?');
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
