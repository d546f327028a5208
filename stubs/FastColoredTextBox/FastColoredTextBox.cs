// Stand-in for the FastColoredTextBox code editor (not served here): only the members that the
// core's CodeTextboxHost calls. A plain WinForms TextBox does the text work (lines ending in CRLF,
// selection, insertion, an undo history); a gutter on its left, LeftPadding wide, is painted line
// by line through PaintLine. No syntax colouring: the highlighting members leave the text as it is.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public enum Language { Custom, CSharp, VB, HTML, XML, SQL, PHP, JS, Lua }

    public enum BracketsHighlightStrategy { Strategy1, Strategy2 }

    /// <summary>A position in the text: zero-based char in line and line.</summary>
    public struct Place
    {
        public int iChar;
        public int iLine;

        public Place(int iChar, int iLine)
        {
            this.iChar = iChar;
            this.iLine = iLine;
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }

    public class PaintLineEventArgs : PaintEventArgs
    {
        public PaintLineEventArgs(int lineIndex, Rectangle lineRect, Graphics graphics, Rectangle clipRect) : base(graphics, clipRect)
        {
            LineIndex = lineIndex;
            LineRect = lineRect;
        }

        public int LineIndex { get; }
        public Rectangle LineRect { get; }
    }

    public class ToolTipNeededEventArgs : EventArgs
    {
        public ToolTipNeededEventArgs(Place place, string hoveredWord)
        {
            Place = place;
            HoveredWord = hoveredWord;
        }

        public Place Place { get; }
        public string HoveredWord { get; }
        public string ToolTipTitle { get; set; }
        public string ToolTipText { get; set; }
    }

    /// <summary>The text between two places. The editor's Selection range moves the caret when set.</summary>
    public class Range
    {
        private readonly FastColoredTextBox tb;
        private readonly bool isSelection;
        private Place start;
        private Place end;
        private int updating;

        public Range(FastColoredTextBox tb, Place start, Place end)
        {
            this.tb = tb;
            this.start = start;
            this.end = end;
        }

        internal Range(FastColoredTextBox tb, Place start, Place end, bool isSelection) : this(tb, start, end)
        {
            this.isSelection = isSelection;
        }

        /// <summary>Setting Start moves both ends there (an empty range at that place).</summary>
        public Place Start
        {
            get { return start; }
            set { start = end = value; Apply(); }
        }

        public Place End
        {
            get { return end; }
            set { end = value; Apply(); }
        }

        public string Text
        {
            get
            {
                int a = tb.PlaceToPosition(start), b = tb.PlaceToPosition(end);
                return tb.Text.Substring(Math.Min(a, b), Math.Abs(b - a));
            }
        }

        /// <summary>The run of characters around Start that each match the pattern.</summary>
        public Range GetFragment(string allowedCharPattern)
        {
            var regex = new Regex(allowedCharPattern);
            string text = tb.Text;
            int from = tb.PlaceToPosition(start), to = from;
            // '\r' belongs to the line break, which the pattern knows as '\n'
            while (from > 0 && text[from - 1] != '\r' && regex.IsMatch(text[from - 1].ToString()))
                from--;
            while (to < text.Length && text[to] != '\r' && regex.IsMatch(text[to].ToString()))
                to++;
            return new Range(tb, tb.PositionToPlace(from), tb.PositionToPlace(to));
        }

        /// <summary>
        /// The body is empty and takes no styles, so nothing is ever cleared here, whereas
        /// FastColoredTextBox removes the given styles from the range.
        /// </summary>
        public void ClearStyle()
        {
        }

        public void BeginUpdate() => updating++;

        public void EndUpdate()
        {
            if (updating > 0 && --updating == 0)
                Apply();
        }

        private void Apply()
        {
            if (isSelection && updating == 0)
                tb.Select(start, end);
        }
    }

    public class SyntaxHighlighter
    {
        /// <summary>
        /// Leaves the range as it is in this stub, whereas FastColoredTextBox colours the
        /// JavaScript keywords, strings and comments in it.
        /// </summary>
        public void JScriptSyntaxHighlight(Range range)
        {
        }
    }

    public class FastColoredTextBox : UserControl
    {
        private const int MaxUndo = 100;
        private readonly EditBox box;
        private readonly Gutter gutter;
        private readonly Stack<KeyValuePair<string, int>> undo = new Stack<KeyValuePair<string, int>>();
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Timer hoverTimer = new Timer { Interval = 500 };
        private string lastText = "";
        private int lastCaret;
        private int lastSelStart, lastSelLength;
        private bool undoing;
        private int updating;
        private bool changedWhileUpdating;
        private Point lastMouse;

        public FastColoredTextBox()
        {
            box = new EditBox(this) { Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, HideSelection = false };
            gutter = new Gutter(this) { Dock = DockStyle.Left, Width = 0 };
            Controls.Add(box);
            Controls.Add(gutter);
            box.TextChanged += Box_TextChanged;
            box.KeyDown += (s, e) => OnKeyDown(e);
            box.KeyPress += (s, e) => OnKeyPress(e);
            box.KeyUp += Box_KeyUp;
            box.MouseUp += (s, e) => CheckSelection();
            foreach (Control c in new Control[] { box, gutter })
            {
                c.Click += (s, e) => OnClick(e);
                c.MouseClick += (s, e) => OnMouseClick(ToOwn(s, e));
                c.MouseDoubleClick += (s, e) => OnMouseDoubleClick(ToOwn(s, e));
                c.MouseMove += (s, e) => OnMouseMove(ToOwn(s, e));
                c.MouseLeave += (s, e) => OnMouseLeave(e);
            }
            hoverTimer.Tick += HoverTimer_Tick;
        }

        public new event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler<PaintLineEventArgs> PaintLine;
        public event EventHandler<ToolTipNeededEventArgs> ToolTipNeeded;

        /// <summary>
        /// From here to AutoIndentExistingLines, each property is only stored, and only AutoIndent
        /// is read (by Box_KeyUp), whereas FastColoredTextBox acts on them for bracket completion
        /// and highlighting, language colouring, layout, selection colour and zoom.
        /// </summary>
        public char[] AutoCompleteBracketsList { get; set; } = new char[0];
        public string AutoIndentCharsPatterns { get; set; }
        public Brush BackBrush { get; set; }
        public BracketsHighlightStrategy BracketsHighlightStrategy { get; set; }
        public int CharHeight { get; set; }
        public int CharWidth { get; set; }
        public Color DisabledColor { get; set; }
        public bool IsReplaceMode { get; set; }
        public Language Language { get; set; }
        public char LeftBracket { get; set; }
        public char LeftBracket2 { get; set; }
        public char RightBracket { get; set; }
        public char RightBracket2 { get; set; }
        public Padding Paddings { get; set; }
        public Color SelectionColor { get; set; }
        public int Zoom { get; set; } = 100;
        public bool AutoIndent { get; set; }
        public bool AutoIndentExistingLines { get; set; }
        public SyntaxHighlighter SyntaxHighlighter { get; } = new SyntaxHighlighter();

        /// <summary>Width of the gutter left of the text, where PaintLine draws.</summary>
        public int LeftPadding
        {
            get { return gutter.Width; }
            set { gutter.Width = value; }
        }

        public override string Text
        {
            get { return box.Text; }
            set { box.Text = ToCrLf(value ?? ""); }
        }

        public IList<string> Lines => box.Text.Split(new[] { "\r\n" }, StringSplitOptions.None);

        public int LinesCount => Lines.Count;

        public string SelectedText
        {
            get { return box.SelectedText; }
            set { box.SelectedText = ToCrLf(value ?? ""); CheckSelection(); }
        }

        public Range Selection
        {
            get { return new Range(this, PositionToPlace(box.SelectionStart), PositionToPlace(box.SelectionStart + box.SelectionLength), true); }
            set { Select(value.Start, value.End); }
        }

        /// <summary>The lines shown in the box, whole.</summary>
        public Range VisibleRange
        {
            get
            {
                int first = FirstVisibleLine;
                int last = Math.Min(LinesCount - 1, first + Math.Max(1, box.ClientSize.Height / LineHeight));
                return new Range(this, new Place(0, first), new Place(Lines[last].Length, last));
            }
        }

        public string GetLineText(int iLine) => Lines[iLine];

        public Range GetLine(int iLine) => new Range(this, new Place(0, iLine), new Place(Lines[iLine].Length, iLine));

        /// <summary>Replaces the selection with the text and puts the caret after it.</summary>
        public void InsertText(string text, bool jumpToCaret)
        {
            box.SelectedText = ToCrLf(text ?? "");
            if (jumpToCaret)
                box.ScrollToCaret();
            CheckSelection();
        }

        public void BeginUpdate() => updating++;

        public void EndUpdate()
        {
            if (updating > 0 && --updating == 0 && changedWhileUpdating)
            {
                changedWhileUpdating = false;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        /// <summary>Indents the line by the braces open above it (four spaces each); a line that
        /// starts with '}' closes one.</summary>
        public void DoAutoIndent(int iLine)
        {
            // Only braces are counted here, four spaces per level, and Language,
            // AutoIndentCharsPatterns and AutoIndentExistingLines play no part, whereas
            // FastColoredTextBox takes the indent from its language rules and its AutoIndentNeeded
            // event.
            var lines = Lines;
            int depth = 0;
            for (int i = 0; i < iLine; i++)
                foreach (char ch in lines[i])
                    depth += ch == '{' ? 1 : ch == '}' ? -1 : 0;
            string body = lines[iLine].TrimStart();
            if (body.StartsWith("}"))
                depth--;
            string wanted = new string(' ', 4 * Math.Max(0, depth)) + body;
            if (wanted == lines[iLine])
                return;
            var caret = Selection;
            Select(new Place(0, iLine), new Place(lines[iLine].Length, iLine));
            box.SelectedText = wanted;
            int shift = wanted.Length - lines[iLine].Length;
            Select(Shift(caret.Start, iLine, shift), Shift(caret.End, iLine, shift));
        }

        public Place PointToPlace(Point point)
        {
            int x = point.X - box.Left;
            var place = PositionToPlace(box.GetCharIndexFromPosition(new Point(Math.Max(1, x), point.Y - box.Top)));
            return x <= 0 ? new Place(0, place.iLine) : place;
        }

        public void Undo()
        {
            // Each call restores a whole earlier text and puts back a bare caret, taken from the
            // snapshots that Box_TextChanged keeps (at most MaxUndo of them); FastColoredTextBox
            // instead undoes recorded commands and also offers Redo, which this stub lacks.
            if (undo.Count == 0)
                return;
            var state = undo.Pop();
            undoing = true;
            box.Text = state.Key;
            box.SelectionStart = Math.Min(state.Value, box.TextLength);
            undoing = false;
            lastText = box.Text;
            CheckSelection();
        }

        public void Clear()
        {
            box.Clear();
            undo.Clear();
        }

        public new bool Focus() => box.Focus();

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            gutter.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Location != lastMouse)
            {
                lastMouse = e.Location;
                toolTip.Hide(this);
                hoverTimer.Stop();
                hoverTimer.Start();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hoverTimer.Stop();
        }

        internal void Select(Place start, Place end)
        {
            int a = PlaceToPosition(start), b = PlaceToPosition(end);
            box.Select(Math.Min(a, b), Math.Abs(b - a));
            CheckSelection();
        }

        public int PlaceToPosition(Place place)
        {
            var lines = Lines;
            int line = Math.Max(0, Math.Min(place.iLine, lines.Count - 1));
            int pos = 0;
            for (int i = 0; i < line; i++)
                pos += lines[i].Length + 2;
            return pos + Math.Max(0, Math.Min(place.iChar, lines[line].Length));
        }

        /// <summary>Where the place's character is drawn, in this control's coordinates.</summary>
        public Point PlaceToPoint(Place place)
        {
            var p = box.GetPositionFromCharIndex(PlaceToPosition(place));
            return new Point(p.X + box.Left, p.Y + box.Top);
        }

        public Place PositionToPlace(int position)
        {
            var lines = Lines;
            int line = 0;
            while (line < lines.Count - 1 && position > lines[line].Length)
            {
                position -= lines[line].Length + 2;
                line++;
            }
            return new Place(Math.Max(0, Math.Min(position, lines[line].Length)), line);
        }

        private int LineHeight => Math.Max(1, box.Font.Height);

        /// <summary>The top of the line beside the text, in this control's coordinates.</summary>
        private int LineTop(int line)
        {
            int index = box.GetFirstCharIndexFromLine(line);
            if (index >= 0 && index < box.TextLength)
                return box.GetPositionFromCharIndex(index).Y + box.Top;
            return line <= 0 ? box.Top : LineTop(line - 1) + LineHeight;
        }

        private int FirstVisibleLine => box.GetLineFromCharIndex(box.GetCharIndexFromPosition(new Point(1, 1)));

        private static Place Shift(Place p, int iLine, int shift) => p.iLine == iLine ? new Place(Math.Max(0, p.iChar + shift), iLine) : p;

        private static string ToCrLf(string text) => text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");

        private MouseEventArgs ToOwn(object sender, MouseEventArgs e)
        {
            var c = (Control)sender;
            return new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
        }

        private void Box_TextChanged(object sender, EventArgs e)
        {
            if (!undoing && box.Text != lastText)
            {
                undo.Push(new KeyValuePair<string, int>(lastText, lastCaret));
                if (undo.Count > MaxUndo)
                {
                    var keep = undo.ToArray();
                    undo.Clear();
                    for (int i = MaxUndo - 1; i >= 0; i--)
                        undo.Push(keep[i]);
                }
            }
            lastText = box.Text;
            gutter.Invalidate();
            if (updating > 0)
                changedWhileUpdating = true;
            else
                TextChanged?.Invoke(this, new TextChangedEventArgs());
        }

        private void Box_KeyUp(object sender, KeyEventArgs e)
        {
            if (AutoIndent && e.KeyCode == Keys.Enter && !e.Control)
                DoAutoIndent(Selection.Start.iLine);
            OnKeyUp(e);
            CheckSelection();
        }

        /// <summary>Raises SelectionChanged when the caret or selection moved since the last check.</summary>
        private void CheckSelection()
        {
            lastCaret = box.SelectionStart;
            if (box.SelectionStart == lastSelStart && box.SelectionLength == lastSelLength)
                return;
            lastSelStart = box.SelectionStart;
            lastSelLength = box.SelectionLength;
            gutter.Invalidate();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            hoverTimer.Stop();
            if (ToolTipNeeded == null || lastMouse.X < box.Left)
                return;
            var place = PointToPlace(lastMouse);
            string line = Lines[place.iLine];
            int from = place.iChar, to = place.iChar;
            while (from > 0 && IsWordChar(line[from - 1]))
                from--;
            while (to < line.Length && IsWordChar(line[to]))
                to++;
            var args = new ToolTipNeededEventArgs(place, line.Substring(from, to - from));
            ToolTipNeeded(this, args);
            if (!string.IsNullOrEmpty(args.ToolTipText))
            {
                toolTip.ToolTipTitle = args.ToolTipTitle ?? "";
                toolTip.Show(args.ToolTipText, this, lastMouse.X + 10, lastMouse.Y + LineHeight, 3000);
            }
        }

        private static bool IsWordChar(char ch) => char.IsLetterOrDigit(ch) || ch == '_';

        private void OnPaintGutter(PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            int count = LinesCount;
            for (int i = FirstVisibleLine, y = LineTop(i); i < count && y < gutter.Height; y = LineTop(++i))
                PaintLine?.Invoke(this, new PaintLineEventArgs(i, new Rectangle(0, y, gutter.Width - 1, LineHeight), e.Graphics, e.ClipRectangle));
        }

        private sealed class EditBox : TextBox
        {
            private readonly FastColoredTextBox owner;

            public EditBox(FastColoredTextBox owner)
            {
                this.owner = owner;
            }

            protected override void WndProc(ref Message m)
            {
                base.WndProc(ref m);
                // scrolling (WM_VSCROLL, WM_MOUSEWHEEL) moves the lines the gutter stands beside
                if (m.Msg == 0x115 || m.Msg == 0x20A)
                    owner.gutter.Invalidate();
            }
        }

        private sealed class Gutter : Control
        {
            private readonly FastColoredTextBox owner;

            public Gutter(FastColoredTextBox owner)
            {
                this.owner = owner;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            }

            protected override void OnPaint(PaintEventArgs e) => owner.OnPaintGutter(e);
        }
    }
}
