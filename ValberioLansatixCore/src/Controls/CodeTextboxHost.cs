/*
 * Hosts a FastColoredTextBox inside WPF and sets it up as a script editor with JavaScript
 * highlighting, an autocomplete menu of "smd" and Math members plus control-flow snippets, and RTF
 * help text for hovered items. The WPF Text dependency property and the inner box's text are
 * copied into each other on change. Breakpoints live in the breakpoint list of the first script in
 * vm.Selected: gutter clicks toggle real ones, hovering adds a grey "ghost" preview, and edits
 * prune or re-indent them. StoredLine remembers a caret place where PlaceCode and PlaceSnippet
 * insert text. vm must be assigned before the user edits, clicks the gutter or the box paints,
 * because those handlers dereference it.
 */
using AutocompleteMenuNS;
using FastColoredTextBoxNS;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Wpf.Scripting;
using Point = System.Drawing.Point;

namespace Valberio.Lansatix.Core.Controls
{
    /// <summary>
    /// WPF element whose only child is a FastColoredTextBox, so every editing feature below is
    /// wired to that inner WinForms control in the constructor.
    /// </summary>
    public class CodeTextboxHost : WindowsFormsHost
    {
        /// <summary>
        /// Reads and writes the dependency property below; the change callback copies the value
        /// into the inner box.
        /// </summary>
        public new string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Registers Text with an empty-string default, and its change callback pushes each new
        /// value into the inner FastColoredTextBox.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CodeTextboxHost), new PropertyMetadata("", (d, e) =>
            {
                // The callback can run before the field initializers and constructor have wired
                // the inner box, and a null Text is never copied into the box.
                if (d is CodeTextboxHost host && host._innerTextbox != null && host.Text != null)
                    host._innerTextbox.Text = host.GetValue(e.Property) as string;
            }));

        /// <summary>
        /// Forwards to the inner box's undo stack; text inserted by PlaceCode and PlaceSnippet goes
        /// through InsertText, so it is undone from the same stack.
        /// </summary>
        public void Undo() => _innerTextbox.Undo();
        public event EventHandler<EventArgs> AddBreakpointLine;
        public event EventHandler<EventArgs> RemoveBreakpointLine;
        public event EventHandler HelpTextAdded;
        public event EventHandler SelectionCaretChanged;
        /// <summary>
        /// The actual editor; its events drive all breakpoint, tooltip, highlight and Text-sync
        /// behavior in this class.
        /// </summary>
        readonly FastColoredTextBox _innerTextbox = new FastColoredTextBox();
        readonly AutocompleteMenu autocompleteMenu1 = new AutocompleteMenu();
        readonly ImageList imageList1 = new ImageList();
        /// <summary>
        /// Autocomplete source, filled and then sorted by AddAutocompliteItems; the tooltip handler
        /// also scans it to find help for the hovered line.
        /// </summary>
        List<AutocompleteItem> items = new List<AutocompleteItem>();
        /// <summary>
        /// Supplies engine State and the selected scripts; most handlers read vm.Selected.First(),
        /// which throws when no script is selected.
        /// </summary>
        public ScriptingViewModel vm;
        /// <summary>
        /// Paints one highlighted line of a FastColoredTextBox from inside its PaintLine event;
        /// Line is zero-based and -1 means no line is highlighted.
        /// </summary>
        public class LineHighlight
        {
            public enum LineHighlightType
            {
                None,
                ExecutionPaused,
                Focused
            }

            FastColoredTextBox tb;
            /// <summary>
            /// Zero-based index of the highlighted line, compared against
            /// PaintLineEventArgs.LineIndex on each repaint.
            /// </summary>
            public int Line;
            public LineHighlightType HighlightType;
            /// <summary>
            /// Scale factor from the host's screen measurement; multiplies the marker size so it
            /// grows with display scaling.
            /// </summary>
            double DPI;

            /// <summary>
            /// Subscribes to PaintLine straight away, so the highlight is drawn on every repaint
            /// once Line is set; it stays subscribed for the text box's lifetime.
            /// </summary>
            public LineHighlight(FastColoredTextBox fctb, LineHighlightType lht, double dpi)
            {
                tb = fctb;
                Line = -1;
                tb.PaintLine += Tb_PaintLine;
                HighlightType = lht;
                DPI = dpi;
            }
            /// <summary>
            /// Runs for each painted line and draws only when that line is the stored Line,
            /// choosing the style from HighlightType; None draws nothing.
            /// </summary>
            private void Tb_PaintLine(object sender, PaintLineEventArgs e)
            {
                if (Line == e.LineIndex)
                {
                    switch (HighlightType)
                    {
                        case LineHighlightType.ExecutionPaused:
                            {
                                // Marker size in pixels, 14 scaled by DPI; at DPI 1.5 this gives
                                // round(21.0) = 21.
                                var halfTextHeight = (int)Math.Round( 14 * DPI );
                                Point[] point = new Point[3];
                                point[0] = new Point(1, e.LineRect.Top);
                                point[1] = new Point(1, halfTextHeight + e.LineRect.Top);
                                point[2] = new Point(1 + halfTextHeight, halfTextHeight / 2 + e.LineRect.Top);
                                // Fills a triangle pointing right with corners (1, top), (1, top +
                                // h) and (1 + h, top + h/2); with h = 14 that is (1,T), (1,T+14),
                                // (15,T+7). Both gradient ends are orange, so the fill is uniform.
                                using (var brush = new LinearGradientBrush
                                (new Rectangle(e.LineRect.Left, e.LineRect.Top, 1, 1),
                                Color.Orange, Color.Orange, 45))//pen background
                                    e.Graphics.FillPolygon(brush, point);//draw background
                                // Fills the whole line rectangle gold after the triangle, so the
                                // gold is drawn over any part of the triangle inside LineRect.
                                e.Graphics.FillRectangle(Brushes.Gold, e.LineRect);
                            }
                            break;
                        case LineHighlightType.Focused:
                            {
                                // Focused lines get a pale blue-violet fill with a light grey
                                // border; both GDI objects are disposed after the two draw calls.
                                using (Brush brush = new SolidBrush(ColorTranslator.FromHtml("#E8E8FF")))
                                using (Pen pen = new Pen(Brushes.LightGray, 1.0f))
                                {
                                    e.Graphics.FillRectangle(brush, e.LineRect);
                                    e.Graphics.DrawRectangle(pen, e.LineRect);
                                }
                                break;
                            }
                    }
                }
            }

            /// <summary>
            /// Setting -1 makes the PaintLine comparison fail for every line; Invalidate forces the
            /// repaint that removes the old highlight.
            /// </summary>
            public void Clear()
            {
                Line = -1;
                tb.Invalidate();
            }

            /// <summary>
            /// Takes a one-based line number and stores it zero-based;
            /// _innerTextbox_SelectionChanged passes iLine + 1, so both ends agree.
            /// </summary>
            public void Set(int line)
            {
                int theTBLine = line - 1;
                // Indices above LinesCount are ignored and the previous highlight stays; an index
                // equal to LinesCount still passes this test.
                if (theTBLine > tb.LinesCount)
                    return;
                Line = theTBLine;
                tb.Invalidate();
            }
        }
        /// <summary>
        /// Value type stored in the script's breakpoint list; List.Remove and Find match it by
        /// field values because it is a struct.
        /// </summary>
        public struct BreakPoint
        {
            /// <summary>
            /// Ghost breakpoints are hover previews; they are painted grey, ignored by
            /// RealBreakpointExistsAtPlace and removed in bulk by RemoveGhostBreakpoints.
            /// </summary>
            public bool IsGhost;
            public int lineIndexZeroBased;
            public int outputLine;
            public int columnStart;
            public BreakPoint(int Line, int columnStart)
            {
                IsGhost = false;
                lineIndexZeroBased = Line;
                // One-based copy of the line; the Enter/Delete handler drops breakpoints whose
                // outputLine exceeds LinesCount.
                outputLine = Line + 1;
                this.columnStart = columnStart;
            }
            /// <summary>
            /// Changes only the copy it is called on, so a breakpoint already in the list needs
            /// replacing instead, as the key handler does.
            /// </summary>
            public void SetColumnStart(int s) => columnStart = s;
        }
        /// <summary>
        /// Follows the caret line; set from _innerTextbox_SelectionChanged.
        /// </summary>
        private LineHighlight lineHighlightCurrentlyFocusedLine;
        /// <summary>
        /// Public so outside code can mark the line where script execution paused;
        /// InnerTextbox_TextChanged clears it when the engine is Idle.
        /// </summary>
        public LineHighlight LineHighlightExecutionPausedLine;

        /// <summary>
        /// Caret place remembered for later insertion; updated on every selection change and by
        /// StoreCurrentLine, and read by PlaceCode and PlaceSnippet.
        /// </summary>
        public Place StoredLine;
        private readonly double resHeight;
        private readonly double actualHeight;
        private readonly double ratio;
        private readonly double dpi;

        public CodeTextboxHost()
        {
            Child = _innerTextbox;

            // Screen height in pixels from WinForms against WPF's device-independent height; for
            // example 2160 / 1440 gives dpi 1.5 and ratio 0.667.
            resHeight = Screen.PrimaryScreen.Bounds.Height;
            actualHeight = SystemParameters.PrimaryScreenHeight;
            ratio = actualHeight / resHeight;
            dpi = resHeight / actualHeight;
            
            // Opening and closing characters are listed in pairs, so typing one inserts its
            // partner; quote characters pair with themselves.
            _innerTextbox.AutoCompleteBracketsList = new[] {	'(',')','{','}','[',']',
                                                                '\"','\"',
                                                                '\'','\''};

            // Regex for FastColoredTextBox char alignment: in lines like "x = 5;" the named range
            // groups mark the '=' and the right-hand side, so these parts line up across
            // neighboring assignment lines.
            _innerTextbox.AutoIndentCharsPatterns = @"
^\s*[\w\.]+(\s\w+)?\s*(?<range>=)\s*(?<range>[^;]+);
";
            // Pixel sizes here are scaled by dpi and rounded; Math.Round uses banker's rounding,
            // so 22 * 1.25 = 27.5 becomes 28.
            _innerTextbox.AutoScrollMinSize = new System.Drawing.Size((int)Math.Round( 35 * dpi), (int)Math.Round(22 * dpi));
            _innerTextbox.BackBrush = null;
            _innerTextbox.BracketsHighlightStrategy = BracketsHighlightStrategy.Strategy1;
            // Fixed character cell of 22 by 12 units before scaling, e.g. 33 by 18 pixels at dpi
            // 1.5.
            _innerTextbox.CharHeight = (int)Math.Round(22 * dpi);
            _innerTextbox.CharWidth = (int)Math.Round(12 * dpi);
            _innerTextbox.Cursor = System.Windows.Forms.Cursors.IBeam;
            _innerTextbox.DisabledColor = Color.FromArgb(100, 180, 180, 180);
            _innerTextbox.Font = new System.Drawing.Font("Consolas", 9.75F);
            _innerTextbox.IsReplaceMode = false;
            _innerTextbox.Language = FastColoredTextBoxNS.Language.JS;
            _innerTextbox.LeftBracket = '(';
            _innerTextbox.LeftBracket2 = '{';
            _innerTextbox.Location = new System.Drawing.Point(0, 0);
            _innerTextbox.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            _innerTextbox.Name = "_innerTextbox";
            _innerTextbox.Paddings = new System.Windows.Forms.Padding(0);
            _innerTextbox.RightBracket = ')';
            _innerTextbox.RightBracket2 = '}';
            _innerTextbox.SelectionColor = Color.FromArgb(60, 0, 0, 255);
            _innerTextbox.Size = new System.Drawing.Size(800, 450);
            _innerTextbox.TabIndex = 0;
            _innerTextbox.Zoom = 100;
            _innerTextbox.ToolTipNeeded += new EventHandler<ToolTipNeededEventArgs>(this.fastColoredTextBox1_ToolTipNeeded);
            _innerTextbox.TextChanged += new EventHandler<TextChangedEventArgs>(this.fastColoredTextBox1_TextChanged);
            _innerTextbox.Click += new EventHandler(this.fastColoredTextBox1_Click);
            _innerTextbox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fastColoredTextBox1_KeyDown);
            _innerTextbox.AutoIndent = true;
            _innerTextbox.AutoIndentExistingLines = true;

            // Images are indexed from 0 in the order added here; autocomplete items choose one
            // through ImageIndex, e.g. Math entries use 0 and the control-flow snippets use 1.
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.Math);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.Conditional_statements);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.smd3);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.motor);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.status_flags);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.error_flags);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.profile);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.sd_icon);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.bake_icon_transparent);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.general);//general
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.start_script);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.home_icon);
            imageList1.Images.Add(global::Valberio.Lansatix.Core.Properties.Resources.stop);
            autocompleteMenu1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            // Starts empty; the real list is supplied later by SetAutocompleteItems inside
            // AddAutocompliteItems.
            autocompleteMenu1.Items = new string[0];
            autocompleteMenu1.MaximumSize = new System.Drawing.Size((int)Math.Round( 250 * dpi), (int)Math.Round(200 * dpi));
            autocompleteMenu1.TargetControlWrapper = null;
            autocompleteMenu1.ImageList = imageList1;
            autocompleteMenu1.Hovered += AutocompleteMenu1_Hovered;
            // Attaches the menu to the inner box, so typing there filters items through their
            // Compare overrides.
            autocompleteMenu1.SetAutocompleteMenu(_innerTextbox, autocompleteMenu1);
            autocompleteMenu1.AllowsTabKey = true;
            // Must run after the menu and image list are set up, because it ends by handing the
            // sorted items to the menu.
            AddAutocompliteItems();

            // 22-pixel gutter on the left of each line; breakpoint clicks and hover previews are
            // only accepted when the mouse X lies in 0..22.
            _innerTextbox.LeftPadding = 22;
            _innerTextbox.TextChanged += InnerTextbox_TextChanged;
            _innerTextbox.MouseDoubleClick += InnerTextbox_MouseDoubleClick;
            _innerTextbox.MouseClick += _innerTextbox_MouseClick;
            _innerTextbox.PaintLine += InnerTextbox_PaintLine;
            _innerTextbox.SelectionChanged += _innerTextbox_SelectionChanged;
            _innerTextbox.MouseMove += _innerTextbox_MouseMove;
            _innerTextbox.MouseLeave += _innerTextbox_MouseLeave;
            // Replaces the 9.75-point font set above, so 10.5-point Consolas is the font in
            // effect.
            _innerTextbox.Font = new System.Drawing.Font("Consolas", 10.5F);

            // Both highlighters subscribe to PaintLine after InnerTextbox_PaintLine, so in each
            // repaint they draw after the breakpoint circles.
            lineHighlightCurrentlyFocusedLine = new LineHighlight(_innerTextbox, LineHighlight.LineHighlightType.Focused, dpi);
            LineHighlightExecutionPausedLine = new LineHighlight(_innerTextbox, LineHighlight.LineHighlightType.ExecutionPaused, dpi);

        }

        /// <summary>
        /// Keeps StoredLine at the selection end so snippets land where the user last was, tells
        /// listeners the caret moved, and moves the focus highlight.
        /// </summary>
        private void _innerTextbox_SelectionChanged(object sender, EventArgs e)
        {
            StoredLine = _innerTextbox.Selection.End;
            SelectionCaretChanged?.Invoke(this, new EventArgs());
            // Set expects a one-based line, hence +1; a caret on index 4 becomes Set(5) and
            // highlights index 4.
            lineHighlightCurrentlyFocusedLine.Set(_innerTextbox.Selection.Start.iLine + 1);
        }

        #region Events
        /// <summary>
        /// Looks up help for the hovered line and sets the tooltip to the Ctrl+K hint in some
        /// cases; help goes out through AddHelpText and HelpTextAdded rather than the tooltip text.
        /// </summary>
        private void fastColoredTextBox1_ToolTipNeeded(object sender, ToolTipNeededEventArgs e)
        {
            bool textAdded = false;

            if (!string.IsNullOrEmpty(e.HoveredWord))
            {
                // A fragment whose pattern matches any character but newline expands both ways
                // from the place, giving the whole hovered line.
                var txt = new Range(sender as FastColoredTextBox, e.Place, e.Place).GetFragment("[^\n]").Text;
                // A trailing dot is dropped, so a line "smd." is searched as "smd".
                if (txt.Last() == '.')
                    txt = txt.Remove(txt.Length - 1);
                // First pass: the first item, in sorted list order, whose Text contains the line;
                // for the line "smd.Lo" that is "smd.Load", which sorts before "smd.Log".
                foreach (var item in items)
                    if (item.Text.Contains(txt))
                        if (AddHelpText(item))
                        {
                            textAdded = true;
                            break;
                        }
                // Second pass: every item whose Text appears in the line gets its help added, so
                // the last match in list order wins; for "x = smd.Serial;" both "smd" and then
                // "smd.Serial" match.
                if (!textAdded)
                    foreach (var item in items)
                        if (txt.Contains(item.Text))
                            AddHelpText(item);
            }
            else
            {
                // No word under the mouse: the hint is shown for empty lines and lines not ending
                // in '.', and for lines ending in '.' only when the line is exactly "smd.".
                var txt = new Range(sender as FastColoredTextBox, e.Place, e.Place).GetFragment("[^\n]").Text;
                if (txt != null && txt != "")
                {
                    if (txt.Last() != '.')
                    {
                        e.ToolTipTitle = "Press ctrl + k";
                        e.ToolTipText = "Show autocomplete menu.";
                    }
                    else if (txt == "smd.")
                    {
                        e.ToolTipTitle = "Press ctrl + k";
                        e.ToolTipText = "Show autocomplete menu.";
                    }
                }
                else
                {
                    e.ToolTipTitle = "Press ctrl + k";
                    e.ToolTipText = "Show autocomplete menu.";
                }
            }

            // The hint is also set when the first pass found help; when only the second pass found
            // help, no tooltip text is set here.
            if (textAdded)
            {
                e.ToolTipTitle = "Press ctrl + k";
                e.ToolTipText = "Show autocomplete menu.";
            }
        }

        private void fastColoredTextBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            //NO-OP
        }
        /// <summary>
        /// Zero-based caret line, from the selection start rather than its end.
        /// </summary>
        public int GetLinePosition()
        {
            return _innerTextbox.Selection.Start.iLine;
        }
        public int GetCharPosition()
        {
            return _innerTextbox.Selection.Start.iChar;
        }
        /// <summary>
        /// Ctrl+K opens the autocomplete menu; line-changing keys re-check breakpoints; and a line
        /// that assigns to smd is deleted with a warning.
        /// </summary>
        private void fastColoredTextBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            //Show autocomplete menu
            if (e.KeyData == (Keys.Control | Keys.K))
            {
                autocompleteMenu1.Show(_innerTextbox, true);
                e.Handled = true;
            }

            // Keys.Return and Keys.Enter have the same value, so the last test repeats the first.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete || (e.KeyCode == Keys.Return))
            {
                // Drops breakpoints whose one-based line now lies past the last line, so the Lines
                // lookup on the next line stays in range.
                vm.Selected.First().breakPoints = vm.Selected.First().breakPoints.Where(x => x.outputLine <= _innerTextbox.LinesCount).ToList();
                // Drops breakpoints sitting on empty lines; a line holding only spaces is not ""
                // and keeps its breakpoint.
                vm.Selected.First().breakPoints = vm.Selected.First().breakPoints.Where( x=> _innerTextbox.Lines[x.lineIndexZeroBased] != "").ToList();
                // Looks for the first breakpoint whose stored indent no longer matches its line's
                // leading whitespace.
                foreach (BreakPoint bp in vm.Selected.First().breakPoints)
                {
                    string str = _innerTextbox.Lines[bp.lineIndexZeroBased];
                    string result = str.TrimStart();
                    int indentCount = (str.Length - result.Length);

                    // The struct in the list cannot be edited in place, so a new breakpoint with
                    // the current indent is added and the stale one removed by value equality.
                    if (bp.columnStart != indentCount)
                    {
                        var bptmp = new BreakPoint(bp.lineIndexZeroBased, indentCount);
                        vm.Selected.First().breakPoints.Add(bptmp);
                        vm.Selected.First().breakPoints.Remove(bp);
                        // The list has just been changed, so iteration stops; continuing would
                        // make the enumerator throw, and at most one breakpoint is re-indented per
                        // keypress.
                        break;
                    }
                }
            }

            // Matches "smd =" not preceded by a word character, '$' or '.', and not followed by
            // another '='; "smd = 5;" matches, "smd == 5", "mysmd = 1" and "smd=5" do not.
            if (Regex.IsMatch(_innerTextbox.GetLineText(_innerTextbox.Selection.Start.iLine), @"(?<![\w$.])smd =(?!=)"))
            {
                // Selects the whole caret line and replaces it with an empty string, deleting the
                // assignment before the warning is shown.
                _innerTextbox.Selection = _innerTextbox.GetLine(_innerTextbox.Selection.Start.iLine);
                _innerTextbox.SelectedText = string.Empty;
                Mk_MessageBox.Show("Failed to assign value to device.", Mk_MessageBox.MessageBoxIcons.Warning, "");
            }

        }

        private void fastColoredTextBox1_Click(object sender, EventArgs e)
        {
            //NO-OP
        }
        #endregion

        /// <summary>
        /// Returns this host itself, not the inner FastColoredTextBox.
        /// </summary>
        public CodeTextboxHost GetTextBox()
        {
            return this;
        }

        /// <summary>
        /// Copies the selection end into StoredLine, the same value the selection-changed handler
        /// stores.
        /// </summary>
        public void StoreCurrentLine()
        {
            StoredLine = _innerTextbox.Selection.End;
        }

        /// <summary>
        /// Moves the selection start to StoredLine and inserts the pieces joined with no separator
        /// plus one newline, so { "a", "b" } inserts "ab\n".
        /// </summary>
        public void PlaceCode(string[] codeLine)
        {
            _ = StoredLine;

            _innerTextbox.Selection.Start = StoredLine;

            _innerTextbox.InsertText(string.Concat(codeLine) + "\n", true);
        }

        /// <summary>
        /// Single-string form; "x" inserts "x\n" at StoredLine.
        /// </summary>
        public void PlaceCode(string codeLine) => PlaceCode(new[] { codeLine });

        /// <summary>
        /// Inserts snippet pieces at StoredLine, rehighlights and reindents, then moves the caret
        /// two lines below the stored place; any exception ends with a message instead of
        /// propagating.
        /// </summary>
        public void PlaceSnippet(string[] snippet)
        {
            try
            {
                // Both update scopes are opened here and closed on both the normal and the
                // exception path, so the box is never left in update mode.
                _innerTextbox.BeginUpdate();
                _innerTextbox.Selection.BeginUpdate();
                _innerTextbox.Selection.Start = StoredLine;

                for (int xi = 0; xi < snippet.Length; xi++)
                {
                    // Pieces are inserted one after another with no added newlines; each piece
                    // must carry its own line breaks.
                    _innerTextbox.InsertText(snippet[xi], true);
                }

                // Only the visible range is restyled: old styles are cleared, then the JScript
                // highlighter reapplies them.
                var r = _innerTextbox.VisibleRange;
                r.ClearStyle();
                _innerTextbox.SyntaxHighlighter.JScriptSyntaxHighlight(r);

                for (int xi = 0; xi < r.End.iLine; xi++)
                {
                    _innerTextbox.DoAutoIndent(xi);
                }

                StoredLine.iLine += 2;
                _innerTextbox.Selection.Start = StoredLine;
                _innerTextbox.Focus();

                _innerTextbox.Selection.EndUpdate();
                _innerTextbox.EndUpdate();
            }
            catch (Exception)
            {
                // Closes the update scopes opened at the top before showing the message.
                _innerTextbox.Selection.EndUpdate();
                _innerTextbox.EndUpdate();
                Mk_MessageBox.Show("Insert point for snippet is not valid. Place the cursor at the desired insert point in the file and try again.", Mk_MessageBox.MessageBoxIcons.Info, "");
            }
        }

        /// <summary>
        /// Draws each breakpoint as a circle at the left edge of its line: grey gradient for
        /// ghosts, pink-to-brown for real ones.
        /// </summary>
        private void InnerTextbox_PaintLine(object sender, PaintLineEventArgs e)
        {
            // Circle diameter is 14 scaled by dpi; at dpi 1.5 it is 21 pixels.
            var halfTextHeight = (int)Math.Round( ((12 + 2) * dpi) );
            // Skips drawing when no script is selected, since the breakpoint list lives on the
            // first selected script.
            if (vm.Selected.Count() > 0)
            {
                using (var brush = new LinearGradientBrush
                 (new Rectangle(0, e.LineRect.Top, halfTextHeight, halfTextHeight),
                 Color.Pink, Color.Brown, 45))//pen background
                {
                    using (var gray = new LinearGradientBrush
                        (new Rectangle(0, e.LineRect.Top, halfTextHeight, halfTextHeight),
                        Color.Gray, Color.DarkGray, 45))//pen background
                    {
                        // Only the first breakpoint on a line is drawn, so list order decides the
                        // color when a ghost and a real one share a line.
                        var bp = vm.Selected.First().breakPoints.Where(x => x.lineIndexZeroBased == e.LineIndex);
                        if (bp.Count() > 0)
                        {
                            var breakPoint = bp.First();
                            e.Graphics.FillEllipse(breakPoint.IsGhost ? gray : brush, 0, e.LineRect.Top, halfTextHeight, halfTextHeight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Real breakpoint test for a line; ghosts are excluded so a hover preview never counts as
        /// an existing breakpoint.
        /// </summary>
        private bool RealBreakpointExistsAtPlace(Place place)
        {
            var exists = vm.Selected.First().breakPoints.Any(x => x.lineIndexZeroBased == place.iLine && !x.IsGhost);
            return exists;
        }

        /// <summary>
        /// Gutter test: the mouse X must be within 0..LeftPadding and the engine not Running; the
        /// line test passes for every index when LinesCount is at least 0, so X and engine state
        /// decide.
        /// </summary>
        private bool CanEditBreakpointsHere(Point p)
        {
            var place = _innerTextbox.PointToPlace(p);
            return (p.X >= 0 && p.X <= _innerTextbox.LeftPadding) //Mouseover toolbar
                   && vm.State != ScriptingEngineService.EngineState.Running
                   && (place.iLine > 0 || place.iLine <= _innerTextbox.LinesCount);
        }
        /// <summary>
        /// Builds a breakpoint for the place's line with the line's leading whitespace as
        /// columnStart and appends it to the first selected script.
        /// </summary>
        private void AddBreakpoint(Place place, bool isGhost = false)
        {
            // Splits on "\r\n" only; the indexing below assumes the text uses CRLF line ends.
            string[] lines = ((Control)_innerTextbox).Text.Split(new[] { "\r\n" }, StringSplitOptions.None);

            var str = lines[place.iLine];
            string result = str.TrimStart();
            // Indent is the length lost by TrimStart; "    smd.Stop();" gives 4.
            int indentCount = (str.Length - result.Length);
            BreakPoint bp = new BreakPoint(place.iLine, indentCount)
            {
                IsGhost = isGhost
            };
            vm.Selected.First().breakPoints.Add(bp);
        }
        /// <summary>
        /// Removes the first breakpoint on the place's line, whether ghost or real; Find returns a
        /// default struct when none matches.
        /// </summary>
        private void RemoveBreakpoint(Place place)
        {
            BreakPoint existingBreakpoint = vm.Selected.First().breakPoints.Find(x => x.lineIndexZeroBased == place.iLine);
            vm.Selected.First().breakPoints.Remove(existingBreakpoint);
        }

        /// <summary>
        /// If is Ghost property of any breakpoint in ScriptViewModel list is true removes it
        /// </summary>
        private bool RemoveGhostBreakpoints()
        {
            // Returns false with no selected script, so callers skip the repaint.
            var script = vm.Selected.FirstOrDefault();

            if (script == null)
                return false;

            // True only when at least one ghost was removed, which callers use to avoid needless
            // Invalidate calls.
            var removed = script.breakPoints.RemoveAll(x => x.IsGhost == true);
            return removed > 0;
        }

        private bool BreakpointValidAtPlace(Place place)
        {
            var str = _innerTextbox.Lines[place.iLine].Trim();
            return !string.IsNullOrWhiteSpace(str) && !StringIsComment(str);
        }
        /// <summary>
        /// Gutter click toggle: removes a real breakpoint on the line if one exists, otherwise adds
        /// one when the line is valid.
        /// </summary>
        private void ContextualAddOrRemoveBreakpoint(Point p)
        {
            Place place = _innerTextbox.PointToPlace(p);
            // Outside the gutter, or while the engine runs, clicks change nothing.
            if (CanEditBreakpointsHere(new Point(p.X, p.Y)))
            {
                // A hover ghost on this line does not count, so clicking over the grey preview
                // adds a real breakpoint.
                if (RealBreakpointExistsAtPlace(place))
                {
                    RemoveBreakpoint(place);
                    _innerTextbox.Invalidate();
                }
                else
                {
                    var str = _innerTextbox.Lines[place.iLine].Trim();
                    if (BreakpointValidAtPlace(place))
                    {
                        // Ghosts go first: the hover ghost sits earlier in the list, and the
                        // painter draws only the first match, which would show the new real
                        // breakpoint grey.
                        RemoveGhostBreakpoints();
                        AddBreakpoint(place);
                        _innerTextbox.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Tests the raw string's first characters; callers that do not trim first miss indented
        /// comments.
        /// </summary>
        private bool StringIsComment(string str)
        {
            return str.StartsWith("//") || str.StartsWith("/*");
        }

        #region Mouse interactions
        /// <summary>
        /// Every mouse click is routed to the toggle, which ignores clicks outside the gutter.
        /// </summary>
        private void _innerTextbox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ContextualAddOrRemoveBreakpoint(new Point(e.X, e.Y));
        }           
        private void InnerTextbox_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //NO-OP
        }
        /// <summary>
        /// Shows a single grey preview on the gutter line under the mouse and removes it when the
        /// mouse leaves the gutter or moves onto a real breakpoint.
        /// </summary>
        private void _innerTextbox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Place place = _innerTextbox.PointToPlace(e.Location);
            if (CanEditBreakpointsHere(new Point(e.X, e.Y)))
            { // Will only produce a breakpoint at the current location if there are no "real" breakpoints at this line, otherwise this breakpoint would be immediately removed when the mouse is clicked
                // Existing ghosts are replaced and the box repainted on every move in the gutter;
                // line validity is not checked for the preview.
                if (!RealBreakpointExistsAtPlace(place))
                {
                    RemoveGhostBreakpoints();
                    AddBreakpoint(place, true);
                    _innerTextbox.Invalidate();
                }
                else
                {
                    // On a line with a real breakpoint no ghost is shown, so a click there removes
                    // the real one as the user expects.
                    if (RemoveGhostBreakpoints())
                        _innerTextbox.Invalidate();
                }
            }
            else
            {
                // Outside the gutter any remaining ghost is removed, repainting only if one
                // existed.
                if (RemoveGhostBreakpoints())
                    _innerTextbox.Invalidate();
            }
        }
        /// <summary>
        /// Leaving the control removes the preview so no grey circle stays behind.
        /// </summary>
        private void _innerTextbox_MouseLeave(object sender, EventArgs e)
        {
            if (RemoveGhostBreakpoints())
                _innerTextbox.Invalidate();
        }
        #endregion

        /// <summary>
        /// Keeps the view in step with edits: clears the paused highlight when Idle, copies the
        /// text to Text when one script is selected, toggles autocomplete for comment lines, then
        /// removes breakpoints whose line is out of range or no longer valid; the range tests come
        /// first so the validity check only indexes existing lines.
        /// </summary>
        private void InnerTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text changes can happen before vm is assigned; everything below needs it.
            if (vm == null) return;

            // Once the engine is Idle there is no paused execution, so its line marker is removed.
            if (vm.State == ScriptingEngineService.EngineState.Idle)
                LineHighlightExecutionPausedLine.Clear();

            // Syncs only with exactly one selected script, so the Text property reflects a single
            // script.
            if (vm?.Selected.Count() == 1)
            {
                SetValue(TextProperty, _innerTextbox.Text);
            }

            if (StringIsComment(_innerTextbox.GetLineText(_innerTextbox.Selection.Start.iLine)))
                autocompleteMenu1.Enabled = false;
            else
                autocompleteMenu1.Enabled = true;

            //Cleanup breakpoints on deletion
            if (vm.Selected.Count() > 0 && vm.Selected.First().breakPoints.RemoveAll(bp => bp.lineIndexZeroBased < 0 || bp.lineIndexZeroBased >= _innerTextbox.Lines.Count() || !BreakpointValidAtPlace(new Place(0, bp.lineIndexZeroBased))) > 0)
                _innerTextbox.Invalidate(true);
        }

        /// <summary>
        /// Shows help for the menu item under the mouse; hovering empty menu space gives a null
        /// item and is ignored.
        /// </summary>
        private void AutocompleteMenu1_Hovered(object sender, HoveredEventArgs e)
        {
            if (e.Item != null)
                AddHelpText(e.Item);
        }
        /// <summary>
        /// Builds RTF help for method and snippet items, stores it in HelpText and raises
        /// HelpTextAdded with the text as sender; returns false for other item types.
        /// </summary>
        bool AddHelpText(AutocompleteItem item)
        {
            // A fresh HelpText is made each call, so help from earlier items does not pile up.
            if (item is MethodAutocompleteItem2 method)
            {
                tpHelp = new global::Valberio.Lansatix.Wpf.Scripting.HelpText();
                tpHelp.AddDescription(method.HelpDescription);
                // Method items update HelpText only when their ToolTipTitle is null; otherwise the
                // earlier text is sent again.
                if (item.ToolTipTitle == null)
                    HelpText = tpHelp.Rtf;
                // Listeners get the RTF string as the sender and null event args.
                HelpTextAdded?.Invoke(HelpText, null);
                return true;
            }
            else
            if (item is SnippetAutocompleteItem2 snippet)
            {
                tpHelp = new global::Valberio.Lansatix.Wpf.Scripting.HelpText();
                tpHelp.AddDescription(snippet.HelpDescription);
                HelpText = tpHelp.Rtf;
                HelpTextAdded?.Invoke(HelpText, null);
                return true;
            }
            // Returning false lets the first tooltip pass keep searching other items.
            return false;
        }

        /// <summary>
        /// Clears the inner box, which raises its TextChanged handling, including Text sync and
        /// breakpoint cleanup.
        /// </summary>
        public void ClearText() => _innerTextbox.Clear();

        /// <summary>
        /// Fills the autocomplete source: method items for "smd" and Math members, sorted by Text,
        /// then control-flow snippets appended after the sort.
        /// </summary>
        void AddAutocompliteItems()
        {
            // Arguments are the full dotted text, match aliases and menu column texts; "smd" has
            // no dot, so it only shows for fragments without a dot.
            items.Add(new MethodAutocompleteItem2("smd", new[] { "smd" }, new string[] { "smd" }) { HelpDescription = HelpDescription.smd, ImageIndex = 2 });
            // Each alias array holds one comma-separated string; matching uses substring tests on
            // it, so "smd.pri" matches through "print".
            items.Add(new MethodAutocompleteItem2("smd.Log", new[] { "log, print" }, new string[] { "Log" }) { HelpDescription = HelpDescription.Log });
            items.Add(new MethodAutocompleteItem2("smd.ClearLog", new[] { "log, clear" }, new string[] { "ClearLog" }) { HelpDescription = HelpDescription.ClearLog });
            items.Add(new MethodAutocompleteItem2("smd.Delayms", new[] { "delayms, milliseconds, delay" }, new string[] { "Delayms" }) { HelpDescription = HelpDescription.Delayms });
            items.Add(new MethodAutocompleteItem2("smd.DelaySeconds", new[] { "delayseconds, seconds, delay" }, new string[] { "DelaySeconds" }) { HelpDescription = HelpDescription.DelaySeconds });
            items.Add(new MethodAutocompleteItem2("smd.Select", new[] { "select, device" }, new string[] { "Select" }) { HelpDescription = HelpDescription.Select });
            items.Add(new MethodAutocompleteItem2("smd.SelectAll", new[] { "selectall, device" }, new string[] { "SelectAll" }) { HelpDescription = HelpDescription.SelectAll });
            items.Add(new MethodAutocompleteItem2("smd.SelectNone", new[] { "selectnone, device" }, new string[] { "SelectNone" }) { HelpDescription = HelpDescription.SelectNone });
            items.Add(new MethodAutocompleteItem2("smd.Name", new[] { "name, device" }, new string[] { "Name" }) { HelpDescription = HelpDescription.Name });
            items.Add(new MethodAutocompleteItem2("smd.Remove", new[] { "remove, device" }, new string[] { "Remove" }) { HelpDescription = HelpDescription.Remove });
            items.Add(new MethodAutocompleteItem2("smd.RemoveAll", new[] { "removeall, device" }, new string[] { "RemoveAll" }) { HelpDescription = HelpDescription.RemoveAll });
            items.Add(new MethodAutocompleteItem2("smd.ConnectAll", new[] { "connectall, device" }, new string[] { "ConnectAll" }) { HelpDescription = HelpDescription.ConnectAll });
            items.Add(new MethodAutocompleteItem2("smd.DisconnectAll", new[] { "disconnectAll, device" }, new string[] { "DisconnectAll" }) { HelpDescription = HelpDescription.DisconnectAll });
            // Two menu texts draw two columns, which OnPaint sizes to 250 and 100 pixels when
            // ColumnWidth is unset.
            items.Add(new MethodAutocompleteItem2("smd.Serial", new[] { "serial, general" }, new string[] { "Serial", "SER" }) { HelpDescription = HelpDescription.Serial, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.FirmwareVersion", new[] { "firmwareVersion, fw, general" }, new string[] { "FirmwareVersion", "FW" }) { HelpDescription = HelpDescription.FirmwareVersion, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.Clear", new[] { "clear, faults, general" }, new string[] { "Clear", "CLR" }) { HelpDescription = HelpDescription.Clear, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.Load", new[] { "load, upload, general" }, new string[] { "Load", "LOAD" }) { HelpDescription = HelpDescription.Load, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.Store", new[] { "store, save, general" }, new string[] { "Store", "STORE" }) { HelpDescription = HelpDescription.Store, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.FactoryReset", new[] { "factoryReset, reset, default, general" }, new string[] { "FactoryReset", "LOADFD" }) { HelpDescription = HelpDescription.FactoryReset, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.Identify", new[] { "identify, blink, general" }, new string[] { "Identify", "IDENT" }) { HelpDescription = HelpDescription.Identify, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.Mode", new[] { "mode,operation, general" }, new string[] { "Mode", "MODE" }) { HelpDescription = HelpDescription.Mode, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.JoystickMode", new[] { "joystickmode, general,jsmode" }, new string[] { "JoystickMode", "JSMODE" }) { HelpDescription = HelpDescription.JoystickMode, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.JoystickAutoSelect", new[] { "joystickautoselect, autojs,joystick, general" }, new string[] { "JoystickAutoSelect", "AUTOJS" }) { HelpDescription = HelpDescription.JoystickAutoSelect, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.UseExternalEnable", new[] { "useexternalenable, enable,external, exten, general" }, new string[] { "UseExternalEnable", "EXTEN" }) { HelpDescription = HelpDescription.UseExternalEnable, ImageIndex = 9 });
            items.Add(new MethodAutocompleteItem2("smd.ErrorFlags", new[] { "errorflags, flags" }, new string[] { "ErrorFlags", "FLAGS" }) { HelpDescription = HelpDescription.ErrorFlags, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.ConfigurationErrorFlag", new[] { "configurationerror, errorflags, flags" }, new string[] { "ConfigurationErrorFlag" }) { HelpDescription = HelpDescription.ConfigurationErrorFlag, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.EmergencyStopFlag", new[] { "emergencystop, errorflags, flags" }, new string[] { "EmergencyStopFlag" }) { HelpDescription = HelpDescription.EmergencyStopFlag, ImageIndex = 5});
            items.Add(new MethodAutocompleteItem2("smd.ExternalInhibitFlag", new[] { "externalinhibit,errorflags, flags" }, new string[] { "ExternalInhibitFlag" }) { HelpDescription = HelpDescription.ExternalInhibitFlag, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.MotorOverTemperatureFlag", new[] { "motorovertemperature, temperature ,errorflags, flags" }, new string[] { "MotorOverTemperatureFlag" }) { HelpDescription = HelpDescription.MotorOverTemperatureFlag, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.MotorShortFlag", new[] { "motorshort, errorflags, flags" }, new string[] { "MotorShortFlag" }) { HelpDescription = HelpDescription.MotorShortFlag, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.TemperatureSensorOpenFlag", new[] { "temperaturesensoropen, errorflags, flags" }, new string[] { "TemperatureSensorOpenFlag" }) { HelpDescription = HelpDescription.TemperatureSensorOpenFlag, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.TemperatureSensorShortedFlag", new[] { "temperaturesensorshorted,errorflags, flags" }, new string[] { "TemperatureSensorShortedFlag" }) { HelpDescription = HelpDescription.TemperatureSensorShortedFlag, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.BoostUVLOFlag", new[] { "boostuvloflag,errorflags, flags" }, new string[] { "BoostUVLOFlag" }) { HelpDescription = HelpDescription.BoostUVLOFlag, ImageIndex = 5 });
            items.Add(new MethodAutocompleteItem2("smd.StatusFlags", new[] { "statusflags, flags" }, new string[] { "StatusFlags", "FLAGS" }) { HelpDescription = HelpDescription.StatusFlags, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.BakeActiveFlag", new[] { "bakeactive,statusflags, flags" }, new string[] { "BakeActiveFlag" }) { HelpDescription = HelpDescription.BakeActiveFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.ExternalEnableFlag", new[] { "externalenable,statusflags, flags" }, new string[] { "ExternalEnableFlag" }) { HelpDescription = HelpDescription.ExternalEnableFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.IdentModeActiveFlag", new[] { "identmodeactive,statusflags, flags" }, new string[] { "IdentModeActiveFlag" }) { HelpDescription = HelpDescription.IdentModeActiveFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.JoystickConnectedFlag", new[] { "joystickconnected,statusflags, flags" }, new string[] { "JoystickConnectedFlag" }) { HelpDescription = HelpDescription.JoystickConnectedFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.LimitNegativeFlag", new[] { "limitnegative,statusflags, flags" }, new string[] { "LimitNegativeFlag" }) { HelpDescription = HelpDescription.LimitNegativeFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.LimitPositiveFlag", new[] { "limitpositive,statusflags, flags" }, new string[] { "LimitPositiveFlag" }) { HelpDescription = HelpDescription.LimitPositiveFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.MotorStandbyFlag", new[] { "motorstandby,statusflags, flags" }, new string[] { "MotorStandbyFlag" }) { HelpDescription = HelpDescription.MotorStandbyFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.TargetVelocityReachedFlag", new[] { "targetvelocityreached,statusflags, flags" }, new string[] { "TargetVelocityReachedFlag" }) { HelpDescription = HelpDescription.TargetVelocityReachedFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.BoostJumperDisabledFlag", new[] { "boostjumperdisabledflag, statusflags, flags" }, new string[] { "BoostJumperDisabledFlag" }) { HelpDescription = HelpDescription.BoostJumperDisabledFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.BoostOperationalFlag", new[] { "boostoperationalflag, statusflags, flags" }, new string[] { "BoostOperationalFlag" }) { HelpDescription = HelpDescription.BoostOperationalFlag, ImageIndex = 4 });
            items.Add(new MethodAutocompleteItem2("smd.MoveVelocity", new[] { "movevelocity, velocity,runv, motion" }, new string[] { "MoveVelocity", "RUNV" }) { HelpDescription = HelpDescription.MoveVelocity, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.MoveVelocityCW", new[] { "movevelocitycw, velocity,runv, motion" }, new string[] { "MoveVelocityCW", "RUNV" }) { HelpDescription = HelpDescription.MoveVelocityCW, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.MoveVelocityCounterCW", new[] { "movevelocitycountercw, velocity,runv, motion" }, new string[] { "MoveVelocityCounterCW", "RUNV" }) { HelpDescription = HelpDescription.MoveVelocityCounterCW, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.MoveAbsolute", new[] { "moveabsolute, positioning,runa, motion, absolute" }, new string[] { "MoveAbsolute", "RUNA" }) { HelpDescription = HelpDescription.MoveAbsolute, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.MoveRelative", new[] { "moverelative, positioning,runr, motion, relative" }, new string[] { "MoveRelative", "RUNR" }) { HelpDescription = HelpDescription.MoveRelative, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.MoveAbsoluteAsync", new[] { "moveabsolute, positioning,runa, motion, absolute" }, new string[] { "MoveAbsoluteAsync", "RUNA" }) { HelpDescription = HelpDescription.MoveAbsoluteAsync, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.MoveRelativeAsync", new[] { "moverelative, positioning,runr, motion, relative" }, new string[] { "MoveRelativeAsync", "RUNR" }) { HelpDescription = HelpDescription.MoveRelativeAsync, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.StartBake", new[] { "startbake, bake,runb" }, new string[] { "StartBake", "RUNB" }) { HelpDescription = HelpDescription.StartBake, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.StartHome", new[] { "starthome,movehome, home,runh, motion" }, new string[] { "StartHome", "RUNH" }) { HelpDescription = HelpDescription.StartHome, ImageIndex = 10 });
            items.Add(new MethodAutocompleteItem2("smd.Stop", new[] { "stop, motion" }, new string[] { "Stop", "STOP" }) { HelpDescription = HelpDescription.Stop, ImageIndex = 12 });
            items.Add(new MethodAutocompleteItem2("smd.QuickStop", new[] { "stop, quickstop,sstop" }, new string[] { "QuickStop", "SSTOP" }) { HelpDescription = HelpDescription.QuickStop, ImageIndex = 12 });
            items.Add(new MethodAutocompleteItem2("smd.EmergencyStop", new[] { "emergencystop, stop, estop" }, new string[] { "EmergencyStop", "ESTOP" }) { HelpDescription = HelpDescription.EmergencyStop, ImageIndex = 12 });
            items.Add(new MethodAutocompleteItem2("smd.SensorSelect", new[] { "sensorselect, motor,rtd, themocouple,tsel" }, new string[] { "SensorSelect", "TSEL" }) { HelpDescription = HelpDescription.SensorSelect, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.MotorTemperature", new[] { "motortemperature, motor,temperature, tmot" }, new string[] { "MotorTemperature", "TMOT" }) { HelpDescription = HelpDescription.MotorTemperature, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.RunCurrent", new[] { "runcurrent, current,motor,ir" }, new string[] { "RunCurrent", "IR" }) { HelpDescription = HelpDescription.RunCurrent, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.AccelerationCurrent", new[] { "accelerationcurrent, current,motor, ia" }, new string[] { "AccelerationCurrent", "IA" }) { HelpDescription = HelpDescription.AccelerationCurrent, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.HoldCurrent", new[] { "holdcurrent, current,ih, motor" }, new string[] { "HoldCurrent", "IH" }) { HelpDescription = HelpDescription.HoldCurrent, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.PowerdownDelay", new[] { "powerdowndelay, motor,pddel" }, new string[] { "PowerdownDelay", "PDDEL" }) { HelpDescription = HelpDescription.PowerdownDelay, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.CurrentReductionDelay", new[] { "currentreduction, motor,current, ihd" }, new string[] { "CurrentReductionDelay", "IHD" }) { HelpDescription = HelpDescription.CurrentReductionDelay, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.Freewheel", new[] { "freewheel, motor,f" }, new string[] { "Freewheel", "F" }) { HelpDescription = HelpDescription.Freewheel, ImageIndex = 3 });
            items.Add(new MethodAutocompleteItem2("smd.Resolution", new[] { "resolution, profile,microstep" }, new string[] { "Resolution", "RES" }) { HelpDescription = HelpDescription.Resolution, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.LimitsEnable", new[] { "limitsenable, limits, globallimits,l" }, new string[] { "LimitsEnable", "L" }) { HelpDescription = HelpDescription.LimitsEnable, ImageIndex = 11 });
            items.Add(new MethodAutocompleteItem2("smd.LimitPositiveEnable", new[] { "limitpositive, positive, l+" }, new string[] { "LimitPositiveEnable", "L+" }) { HelpDescription = HelpDescription.LimitPositiveEnable, ImageIndex = 11 });
            items.Add(new MethodAutocompleteItem2("smd.LimitNegativeEnable", new[] { "limitnegtive, negative, l-" }, new string[] { "LimitNegativeEnable", "L-" }) { HelpDescription = HelpDescription.LimitNegativeEnable, ImageIndex = 11 });
            items.Add(new MethodAutocompleteItem2("smd.LimitPositivePolarity", new[] { "limitpolarity, polarity,positive, lp+, limitpositivepolarity" }, new string[] { "LimitPositivePolarity", "LP+" }) { HelpDescription = HelpDescription.LimitPositivePolarity, ImageIndex = 11 });
            items.Add(new MethodAutocompleteItem2("smd.LimitNegativePolarity", new[] { "limitpolarity, polarity,negative, lp-,limitnegativepolarity" }, new string[] { "LimitNegativePolarity", "LP-" }) { HelpDescription = HelpDescription.LimitNegativePolarity, ImageIndex = 11 });
            items.Add(new MethodAutocompleteItem2("smd.LimitsPolarity", new[] { "limitpolarity, polarity, lp" }, new string[] { "LimitsPolarity", "LP" }) { HelpDescription = HelpDescription.LimitsPolarity, ImageIndex = 11 });
            items.Add(new MethodAutocompleteItem2("smd.LimitsStopMode", new[] { "limitsstopmode, stopmode, lsm" }, new string[] { "LimitsStopMode", "LSM" }) { HelpDescription = HelpDescription.LimitsStopMode, ImageIndex = 11 });
            items.Add(new MethodAutocompleteItem2("smd.Acceleration", new[] { "acceleration, profile,amax" }, new string[] { "Acceleration", "AMAX" }) { HelpDescription = HelpDescription.Acceleration, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.Deceleration", new[] { "deceleration, profile,dmax" }, new string[] { "Deceleration", "DMAX" }) { HelpDescription = HelpDescription.Deceleration, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.StartFrequency", new[] { "startfrequency, profile,vstart" }, new string[] { "StartFrequency", "VSTART" }) { HelpDescription = HelpDescription.StartFrequency, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.StopFrequency", new[] { "stopfrequency, profile,vstop" }, new string[] { "StopFrequency", "VSTOP" }) { HelpDescription = HelpDescription.StopFrequency, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.StepFrequency", new[] { "stepfrequency, profile,vmax" }, new string[] { "StepFrequency", "VMAX" }) { HelpDescription = HelpDescription.StepFrequency, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.ActualStepFrequency", new[] { "actualstepfrequency, profile,vact" }, new string[] { "ActualStepFrequency", "VACT" }) { HelpDescription = HelpDescription.ActualStepFrequency, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.ActualPosition", new[] { "actualposition, position,pact" }, new string[] { "ActualPosition", "PACT" }) { HelpDescription = HelpDescription.ActualPosition, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.RelativePosition", new[] { "relativeposition, position, prel" }, new string[] { "RelativePosition", "PREL" }) { HelpDescription = HelpDescription.RelativePosition, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.ZerowaitTime", new[] { "zerowaittime, profile,tzw" }, new string[] { "ZerowaitTime", "TZW" }) { HelpDescription = HelpDescription.ZerowaitTime, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.MicrostepTransition", new[] { "microsteptransition, thigh,profile" }, new string[] { "MicrostepTransition", "THIGH" }) { HelpDescription = HelpDescription.MicrostepTransition, ImageIndex = 6 });
            items.Add(new MethodAutocompleteItem2("smd.StepEdge", new[] { "stepedge, stepdir,edge" }, new string[] { "StepEdge", "EDGE" }) { HelpDescription = HelpDescription.StepEdge, ImageIndex = 7 });
            items.Add(new MethodAutocompleteItem2("smd.StepInterpolation", new[] { "stepinterpolation, stepdir,interp" }, new string[] { "StepInterpolation", "INTERP" }) { HelpDescription = HelpDescription.StepInterpolation, ImageIndex = 7 });
            items.Add(new MethodAutocompleteItem2("smd.BakeTemperature", new[] { "baketemperature, baket,temperature" }, new string[] { "BakeTemperature", "BAKET" }) { HelpDescription = HelpDescription.BakeTemperature, ImageIndex = 8 });
            items.Add(new MethodAutocompleteItem2("smd.BoostEnable", new[] { "boostenable, boost, en" }, new string[] { "BoostEnable", "EN" }) { HelpDescription = HelpDescription.BoostEnable, ImageIndex = 13 });
            items.Add(new MethodAutocompleteItem2("smd.RSMode", new[] { "rsmode, communication, com" }, new string[] { "RSMode", "COM" }) { HelpDescription = HelpDescription.RSMode, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.USBCom", new[] { "usbcom, communication, com" }, new string[] { "USBCom", "COM" }) { HelpDescription = HelpDescription.USBCom, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.SerCom", new[] { "sercom, communication, com" }, new string[] { "SerCom", "COM" }) { HelpDescription = HelpDescription.SerCom, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.EthCom", new[] { "ethcom, communication, com" }, new string[] { "EthCom", "COM" }) { HelpDescription = HelpDescription.EthCom, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.SlaveAddress", new[] { "slaveaddress, communication, com" }, new string[] { "SlaveAddress", "SERIAL" }) { HelpDescription = HelpDescription.SlaveAddress, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.BaudRate", new[] { "baudrate, communication, com" }, new string[] { "BaudRate", "SERIAL" }) { HelpDescription = HelpDescription.BaudRate, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.Link", new[] { "link, communication, com"}, new string[] { "Link", "ETH" }) { HelpDescription = HelpDescription.Link, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.DHCP", new[] { "dhcp, communication, com" }, new string[] { "DHCP", "ETH" }) { HelpDescription = HelpDescription.DHCP, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.IP", new[] { "ip, communication, com" }, new string[] { "IP", "ETH" }) { HelpDescription = HelpDescription.IP, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.Netmask", new[] { "netmask, Subnetmask, subnetmask, communication, com" }, new string[] { "Netmask", "ETH" }) { HelpDescription = HelpDescription.Netmask, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.Gateway", new[] { "gateway, communication, com" }, new string[] { "Gateway", "ETH" }) { HelpDescription = HelpDescription.Gateway, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("smd.MAC", new[] { "mac, communication, com" }, new string[] { "MAC", "Address" }) { HelpDescription = HelpDescription.MAC, ImageIndex = 14 });
            items.Add(new MethodAutocompleteItem2("Math", new[] { "math" }, new string[] { "Math" }) { HelpDescription = HelpDescription.Math, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.abs", new[] { "abs" }, new string[] { "abs" }) { HelpDescription = HelpDescription.abs, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.acos", new[] { "acos" }, new string[] { "acos" }) { HelpDescription = HelpDescription.acos, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.asin", new[] { "asin" }, new string[] { "asin" }) { HelpDescription = HelpDescription.asin, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.atan", new[] { "atan" }, new string[] { "atan" }) { HelpDescription = HelpDescription.atan, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.ceil", new[] { "ceil" }, new string[] { "ceil" }) { HelpDescription = HelpDescription.ceil, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.cos", new[] { "cos" }, new string[] { "cos" }) { HelpDescription = HelpDescription.cos, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.exp", new[] { "exp" }, new string[] { "exp" }) { HelpDescription = HelpDescription.exp, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.floor", new[] { "floor" }, new string[] { "floor" }) { HelpDescription = HelpDescription.floor, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.log", new[] { "log" }, new string[] { "log" }) { HelpDescription = HelpDescription.log, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.max", new[] { "max" }, new string[] { "max" }) { HelpDescription = HelpDescription.max, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.min", new[] { "min" }, new string[] { "min" }) { HelpDescription = HelpDescription.min, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.pow", new[] { "pow" }, new string[] { "pow" }) { HelpDescription = HelpDescription.pow, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.random", new[] { "random" }, new string[] { "random" }) { HelpDescription = HelpDescription.random, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.round", new[] { "round" }, new string[] { "round" }) { HelpDescription = HelpDescription.round, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.sin", new[] { "sin" }, new string[] { "sin" }) { HelpDescription = HelpDescription.sin, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.sqrt", new[] { "sqrt" }, new string[] { "sqrt" }) { HelpDescription = HelpDescription.sqrt, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.tan", new[] { "tan" }, new string[] { "tan" }) { HelpDescription = HelpDescription.tan, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.E", new[] { "E, euler" }, new string[] { "E" }) { HelpDescription = HelpDescription.E, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.LN10", new[] { "ln10,naturallog10 " }, new string[] { "LN10" }) { HelpDescription = HelpDescription.LN10, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.LN2", new[] { "ln2,naturallog2" }, new string[] { "LN2" }) { HelpDescription = HelpDescription.LN2, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.LOG2E", new[] { "log2e,baselog2" }, new string[] { "LOG2E" }) { HelpDescription = HelpDescription.LOG2E, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.LOG10E", new[] { "log10e,baselog10" }, new string[] { "LOG10E" }) { HelpDescription = HelpDescription.LOG10E, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.PI", new[] { "pi" }, new string[] { "PI" }) { HelpDescription = HelpDescription.PI, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.SQRT1_2", new[] { "sqrt1_2,squareroot12" }, new string[] { "SQRT1_2" }) { HelpDescription = HelpDescription.SQRT1_2, ImageIndex = 0 });
            items.Add(new MethodAutocompleteItem2("Math.SQRT2", new[] { "sqrt2,squareroot2" }, new string[] { "SQRT2" }) { HelpDescription = HelpDescription.SQRT2, ImageIndex = 0 });

            // Sorting by Text fixes the order the tooltip passes scan; the sorted copy replaces
            // the original list.
            var list = items.OrderBy(x => x.Text).ToList();
            items.Clear();
            // items and the list the snippets are added to below are one object, so snippets also
            // join the tooltip search.
            items = list;

            //add snippets to autocomplete list
            var items2 = list;
            // In each snippet the '^' marks where the caret goes after insertion; an empty
            // ToolTipTitle keeps it from counting as null.
            items2.Add(new SnippetAutocompleteItem2("if(^)\n{\n;\n}") { ToolTipTitle = "", HelpDescription = HelpDescription.Condition_if, ImageIndex = 1 });
            items2.Add(new SnippetAutocompleteItem2("if(^)\n{\n;\n}\nelse\n{\n;\n}") { ToolTipTitle = "", HelpDescription = HelpDescription.Condition_if_else, ImageIndex = 1 });
            items2.Add(new SnippetAutocompleteItem2("for(^;;)\n{\n;\n}") { ToolTipTitle = "", HelpDescription = HelpDescription.Condition_for, ImageIndex = 1 });
            items2.Add(new SnippetAutocompleteItem2("do{\n^;\n}while();") { ToolTipTitle = "", HelpDescription = HelpDescription.Condition_do_while, ImageIndex = 1 });
            items2.Add(new SnippetAutocompleteItem2("while(^)\n{\n;\n}") { ToolTipTitle = "", HelpDescription = HelpDescription.Condition_while, ImageIndex = 1 });
            items2.Add(new SnippetAutocompleteItem2("switch(^)\n{\ncase : break;\n}") { ToolTipTitle = "", HelpDescription = HelpDescription.Condition_switch, ImageIndex = 1 });

            //set as autocomplete source
            autocompleteMenu1.SetAutocompleteItems(items2);
        }
        /// <summary>
        /// Snippet item with a help description that AddHelpText turns into RTF.
        /// </summary>
        public class SnippetAutocompleteItem2 : SnippetAutocompleteItem
        {
            public FunctionDescription HelpDescription;
            public SnippetAutocompleteItem2(string text) : base(text) { }
        }
        /// <summary>
        /// Dotted method item that splits its text at the last dot, filters on its alias strings,
        /// and paints its menu row in columns.
        /// </summary>
        public class MethodAutocompleteItem2 : MethodAutocompleteItem
        {
            /// <summary>
            /// Text before and after the last dot; lastPart stays null for undotted texts like
            /// "smd" or "Math".
            /// </summary>
            string firstPart;
            string lastPart;
            public string TextDescription;
            public string Name;
            public string ArgReturn;
            public string[] ArgParam;
            public FunctionDescription HelpDescription;
            /// <summary>
            /// Optional fixed pixel widths per menu column; when set, the count must equal
            /// MenuTextByColumns' length or OnPaint throws.
            /// </summary>
            public int[] ColumnWidth { get; set; }
            public string[] MenuTextByColumns { get; set; }
            public string[] Aliases { get; set; }
            /// <summary>
            /// "smd.Log" splits into "smd" and "Log"; "Math" keeps firstPart "Math" with lastPart
            /// null.
            /// </summary>
            public MethodAutocompleteItem2(string text, string[] aliases, string[] menuTextByColumns) : base(text)
            {
                // The last dot is used, so in "a.b.c" the first part is "a.b".
                var i = text.LastIndexOf('.');
                if (i < 0)
                    firstPart = text;
                else
                {
                    firstPart = text.Substring(0, i);
                    lastPart = text.Substring(i + 1);
                }
                MenuTextByColumns = menuTextByColumns;
                Aliases = aliases;
            }
            /// <summary>
            /// Decides menu visibility from the typed fragment: no dot matches top-level items by
            /// alias, a dot requires an exact first part and then matches the tail against aliases.
            /// </summary>
            public override CompareResult Compare(string fragmentText)
            {
                var i = fragmentText.LastIndexOf('.');

                if (i < 0)
                {
                    // Without a dot only undotted items can show: "sm" selects "smd" because its
                    // alias contains "sm", while dotted members stay hidden.
                    if (ContainsInArray(Aliases, fragmentText.ToLower()) && string.IsNullOrEmpty(lastPart))
                        return CompareResult.VisibleAndSelected;
                }
                else
                {
                    string fragmentFirstPart, fragmentLastPart;
                    fragmentFirstPart = fragmentText.Substring(0, i);
                    fragmentLastPart = fragmentText.Substring(i + 1);

                    // Case-sensitive exact match, so "SMD.log" hides every "smd." member.
                    if (firstPart != fragmentFirstPart)
                        return CompareResult.Hidden;

                    if (lastPart != null)
                    {
                        // A prefix of the alias string selects the item: "smd.del" selects both
                        // delay items; "smd." gives an empty tail, which selects every "smd."
                        // member.
                        if (StartsWithInArray(Aliases, fragmentLastPart))
                            return CompareResult.VisibleAndSelected;
                        // A match elsewhere in the alias only shows the item: "smd.flags" shows
                        // ErrorFlags through "errorflags, flags" without selecting it.
                        if (ContainsInArray(Aliases, fragmentLastPart.ToLower()))
                            return CompareResult.Visible;
                    }
                }
                // Anything else, including a top-level item against a dotted fragment, is hidden.
                return CompareResult.Hidden;
            }
            /// <summary>
            /// Case-insensitive only toward lowercase alias text, because just the key is
            /// lowercased.
            /// </summary>
            private bool ContainsInArray(string[] arr, string key)
            {
                key = key.ToLower();
                foreach (var element in arr)
                    if (element.Contains(key))
                        return true;
                return false;
            }
            /// <summary>
            /// Same lowercasing as ContainsInArray, but with a prefix test, so only the start of
            /// each alias string counts.
            /// </summary>
            private bool StartsWithInArray(string[] arr, string key)
            {
                key = key.ToLower();
                foreach (var element in arr)
                    if (element.StartsWith(key))
                        return true;
                return false;
            }

            /// <summary>
            /// Draws the row as columns, each starting with a silver vertical line, text kept on
            /// one line without wrapping.
            /// </summary>
            public override void OnPaint(PaintItemEventArgs e)
            {
                // A mismatched explicit width array throws here instead of leaving columns without
                // widths.
                if (this.ColumnWidth != null)
                    if (this.ColumnWidth.Length != MenuTextByColumns.Length)
                        throw new Exception("ColumnWidth.Length != MenuTextByColumns.Length");
                var ColumnWidth = this.ColumnWidth;
                if (ColumnWidth == null)
                {
                    // Without explicit widths the text width is split evenly: 300 pixels and three
                    // columns give 100 each.
                    ColumnWidth = new int[MenuTextByColumns.Length];
                    var w = e.TextRect.Width / MenuTextByColumns.Length;
                    for (int i = 0; i < MenuTextByColumns.Length; i++)
                        ColumnWidth[i] = (int)w;
                    // Exactly two columns always get 250 and 100 pixels, whatever the menu's
                    // width.
                    if (ColumnWidth.Length == 2)
                    { ColumnWidth[0] = 250; ColumnWidth[1] = 100; }
                }

                Pen linePen = Pens.Silver;
                float x = e.TextRect.X;
                e.StringFormat.FormatFlags |= StringFormatFlags.NoWrap;
                using (SolidBrush brush = new SolidBrush((e.IsSelected ? e.Colors.SelectedForeColor : e.Colors.ForeColor)))
                {
                    for (int i = 0; i < MenuTextByColumns.Length; i++)
                    {
                        int width = ColumnWidth[i];
                        RectangleF rect = new RectangleF(x, e.TextRect.Top, width, e.TextRect.Height);
                        // Each column's left edge gets a separator line before its text, x then
                        // moving right by that column's width.
                        e.Graphics.DrawLine(linePen, new PointF(x, e.TextRect.Top), new PointF(x, e.TextRect.Bottom));
                        e.Graphics.DrawString(MenuTextByColumns[i], e.Font, brush, rect, e.StringFormat);
                        x += width;
                    }
                }
            }

            /// <summary>
            /// The full dotted name is what gets inserted, e.g. "smd.Log" and not just "Log".
            /// </summary>
            public override string GetTextForReplace()
            {
                if (lastPart == null)
                    return firstPart;
                return firstPart + "." + lastPart;
            }

            /// <summary>
            /// The menu shows only the member part, e.g. "Log", or the whole text for undotted
            /// items.
            /// </summary>
            public override string ToString()
            {// When you select the value the value that appears on the window
                if (lastPart == null)
                    return firstPart;
                return lastPart;
            }
        }
        /// <summary>
        /// Builder for the last generated help; replaced on each AddHelpText call that handles the
        /// item.
        /// </summary>
        global::Valberio.Lansatix.Wpf.Scripting.HelpText tpHelp;
        /// <summary>
        /// Latest generated RTF help; also passed as the sender of HelpTextAdded.
        /// </summary>
        public string HelpText;
    }
}
