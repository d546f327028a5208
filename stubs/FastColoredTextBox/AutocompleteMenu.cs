// Stand-in for the AutocompleteMenu library (not served here): only the members that the core's
// CodeTextboxHost calls, for the FastColoredTextBox stand-in beside it. Show opens a list under
// the caret of the items whose Compare(fragment) is not Hidden, the fragment being the word (with
// dots) before the caret; Up/Down pick, Enter (or Tab) puts the item's text in place of the
// fragment ('^' in a snippet marks where the caret goes), Escape closes. An item whose ImageIndex
// lies in ImageList is drawn with that image before its text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FastColoredTextBoxNS;

namespace AutocompleteMenuNS
{
    public enum CompareResult { Hidden, Visible, VisibleAndSelected }

    public class Colors
    {
        public Color ForeColor { get; set; } = SystemColors.WindowText;
        public Color SelectedForeColor { get; set; } = SystemColors.HighlightText;
    }

    public class PaintItemEventArgs : PaintEventArgs
    {
        public PaintItemEventArgs(Graphics graphics, Rectangle clipRect) : base(graphics, clipRect)
        {
        }

        public RectangleF TextRect { get; set; }
        public StringFormat StringFormat { get; set; }
        public Font Font { get; set; }
        public bool IsSelected { get; set; }
        public Colors Colors { get; set; }
    }

    public class HoveredEventArgs : EventArgs
    {
        public AutocompleteItem Item { get; set; }
    }

    public class AutocompleteItem
    {
        public AutocompleteItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public int ImageIndex { get; set; } = -1;
        public string ToolTipTitle { get; set; }

        /// <summary>Shown when the text starts with the fragment (picked when it is not empty).</summary>
        public virtual CompareResult Compare(string fragmentText)
        {
            if (Text.StartsWith(fragmentText, StringComparison.OrdinalIgnoreCase))
                return fragmentText.Length > 0 ? CompareResult.VisibleAndSelected : CompareResult.Visible;
            return CompareResult.Hidden;
        }

        public virtual string GetTextForReplace() => Text;

        public virtual void OnPaint(PaintItemEventArgs e)
        {
            using (var brush = new SolidBrush(e.IsSelected ? e.Colors.SelectedForeColor : e.Colors.ForeColor))
                e.Graphics.DrawString(ToString(), e.Font, brush, e.TextRect, e.StringFormat);
        }

        public override string ToString() => Text;
    }

    /// <summary>
    /// Adds nothing to AutocompleteItem in this stub, so it is matched by plain prefix of the whole
    /// fragment and replaces all of it, whereas the library's MethodAutocompleteItem matches only
    /// the part after the last dot and keeps the part before it.
    /// </summary>
    public class MethodAutocompleteItem : AutocompleteItem
    {
        public MethodAutocompleteItem(string text) : base(text)
        {
        }
    }

    /// <summary>A piece of code; '^' marks the caret, and the list shows it on one line.</summary>
    public class SnippetAutocompleteItem : AutocompleteItem
    {
        public SnippetAutocompleteItem(string snippet) : base(snippet.Replace("\r", ""))
        {
        }

        public override string ToString() => Text.Replace("^", "").Replace("\n", " ");
    }

    public class AutocompleteMenu : System.ComponentModel.Component
    {
        private readonly List<AutocompleteItem> source = new List<AutocompleteItem>();
        private readonly Colors colors = new Colors();
        private FastColoredTextBox target;
        private Form popup;
        private ListBox list;
        private int fragmentStart;

        public event EventHandler<HoveredEventArgs> Hovered;

        public Font Font { get; set; } = SystemFonts.MenuFont;
        public string[] Items { get { return source.Select(i => i.Text).ToArray(); } set { SetAutocompleteItems((value ?? new string[0]).Select(t => new AutocompleteItem(t))); } }
        public Size MaximumSize { get; set; } = new Size(180, 200);
        public object TargetControlWrapper { get; set; }
        public bool AllowsTabKey { get; set; }
        public bool Enabled { get; set; } = true;
        public ImageList ImageList { get; set; }

        public void SetAutocompleteItems(IEnumerable<AutocompleteItem> items)
        {
            source.Clear();
            source.AddRange(items);
        }

        /// <summary>Attaches the menu to the editor it completes in.</summary>
        public void SetAutocompleteMenu(Control control, AutocompleteMenu menu)
        {
            if (menu != this)
            {
                menu.SetAutocompleteMenu(control, menu);
                return;
            }
            // Only a FastColoredTextBox gets attached here, and any other control is quietly
            // ignored, whereas the library also completes in ordinary text boxes.
            target = control as FastColoredTextBox;
            if (target == null)
                return;
            target.KeyDown += Target_KeyDown;
            // The list is only refilled while it is already open: this stub never opens it on
            // typing, unlike the library, which shows it by itself after a short pause once the
            // fragment is long enough.
            target.TextChanged += (s, e) => { if (IsShown) Fill(false); };
            target.Leave += (s, e) => Close();
        }

        /// <summary>Opens the list at the caret; unless forced, only when the fragment is not empty.</summary>
        public void Show(Control control, bool forced)
        {
            if (!Enabled || target == null || control != target)
                return;
            EnsurePopup();
            Fill(forced);
        }

        private bool IsShown => popup != null && popup.Visible;

        private void EnsurePopup()
        {
            if (popup != null)
                return;
            list = new ListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, IntegralHeight = false };
            list.DrawItem += List_DrawItem;
            list.SelectedIndexChanged += (s, e) => Hovered?.Invoke(this, new HoveredEventArgs { Item = list.SelectedItem as AutocompleteItem });
            list.MouseMove += (s, e) =>
            {
                int i = list.IndexFromPoint(e.Location);
                if (i >= 0)
                    Hovered?.Invoke(this, new HoveredEventArgs { Item = (AutocompleteItem)list.Items[i] });
            };
            list.DoubleClick += (s, e) => Accept();
            popup = new PopupForm { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, TopMost = true };
            popup.Controls.Add(list);
        }

        private void Fill(bool forced)
        {
            string text = target.Text;
            int caret = target.PlaceToPosition(target.Selection.Start);
            fragmentStart = caret;
            while (fragmentStart > 0 && (char.IsLetterOrDigit(text[fragmentStart - 1]) || text[fragmentStart - 1] == '_' || text[fragmentStart - 1] == '.'))
                fragmentStart--;
            string fragment = text.Substring(fragmentStart, caret - fragmentStart);
            if (fragment.Length == 0 && !forced)
            {
                Close();
                return;
            }
            list.BeginUpdate();
            list.Items.Clear();
            int selected = -1;
            foreach (var item in source)
            {
                var result = item.Compare(fragment);
                if (result == CompareResult.Hidden)
                    continue;
                list.Items.Add(item);
                if (result == CompareResult.VisibleAndSelected && selected < 0)
                    selected = list.Items.Count - 1;
            }
            list.EndUpdate();
            if (list.Items.Count == 0)
            {
                Close();
                return;
            }
            list.Font = Font;
            list.ItemHeight = Font.Height + 4;
            list.SelectedIndex = Math.Max(0, selected);
            popup.Size = new Size(MaximumSize.Width, Math.Min(MaximumSize.Height, list.Items.Count * list.ItemHeight + 4));
            var at = target.PointToScreen(target.PlaceToPoint(target.Selection.Start));
            popup.Location = new Point(at.X, at.Y + Font.Height + 4);
            if (!popup.Visible)
                popup.Show(target.FindForm());
        }

        private void Target_KeyDown(object sender, KeyEventArgs e)
        {
            if (!IsShown)
                return;
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    list.SelectedIndex = Math.Max(0, Math.Min(list.Items.Count - 1, list.SelectedIndex + (e.KeyCode == Keys.Up ? -1 : 1)));
                    break;
                case Keys.Enter:
                    Accept();
                    break;
                case Keys.Tab when AllowsTabKey:
                    Accept();
                    break;
                case Keys.Escape:
                    Close();
                    break;
                default:
                    return;
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private void Accept()
        {
            if (!(list.SelectedItem is AutocompleteItem item))
                return;
            Close();
            string text = item.GetTextForReplace();
            int caretAt = text.IndexOf('^');
            text = text.Replace("^", "");
            var end = target.Selection.Start;
            target.Selection = new Range(target, target.PositionToPlace(fragmentStart), end);
            target.InsertText(text, true);
            if (caretAt >= 0)
                target.Selection.Start = target.PositionToPlace(fragmentStart + caretAt + CountLineBreaks(text, caretAt));
            target.Focus();
        }

        private static int CountLineBreaks(string text, int upTo) => text.Substring(0, upTo).Count(ch => ch == '\n');

        private void Close()
        {
            if (IsShown)
                popup.Hide();
        }

        /// <summary>Shown without taking the focus from the editor.</summary>
        private sealed class PopupForm : Form
        {
            protected override bool ShowWithoutActivation => true;
        }

        private void List_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
                return;
            e.DrawBackground();
            bool selected = (e.State & DrawItemState.Selected) != 0;
            var item = (AutocompleteItem)list.Items[e.Index];
            int textLeft = e.Bounds.X + 2;
            if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
            {
                e.Graphics.DrawImage(ImageList.Images[item.ImageIndex], e.Bounds.X + 1, e.Bounds.Y);
                textLeft += ImageList.ImageSize.Width + 2;
            }
            var args = new PaintItemEventArgs(e.Graphics, e.Bounds)
            {
                TextRect = new RectangleF(textLeft, e.Bounds.Y, e.Bounds.Right - textLeft, e.Bounds.Height),
                StringFormat = new StringFormat { LineAlignment = StringAlignment.Center },
                Font = Font,
                IsSelected = selected,
                Colors = colors
            };
            item.OnPaint(args);
        }
    }
}
