// Stand-in for the teach pendant's controls (DRAVEVIO.Robotics.Tps.Windows.Forms): WinForms
// controls with the pendant's names and extra properties; list rows are ListViewItems, combo rows
// show ComboBoxItem.Text, the LED shows the image that matches its value.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public enum ContentAlignmentDRAVEVIO
    {
        TopLeft = ContentAlignment.TopLeft
    }

    public enum SortOrder
    {
        None = System.Windows.Forms.SortOrder.None
    }

    public enum HorAlign
    {
        Left
    }

    public enum VerAlign
    {
        Bottom
    }

    public enum LineStyle
    {
        Thin
    }

    public enum ScrollImageSize
    {
        Large
    }

    /// <summary>The pendant's fonts.</summary>
    public static class TpsFont
    {
        public static readonly Font Font10b = Bold(10);
        public static readonly Font Font11b = Bold(11);
        public static readonly Font Font12 = new Font(FontFamily.GenericSansSerif, 12);
        public static readonly Font Font12b = Bold(12);
        public static readonly Font Font13b = Bold(13);
        public static readonly Font Font14b = Bold(14);
        public static readonly Font Font18b = Bold(18);

        private static Font Bold(float size)
        {
            return new Font(FontFamily.GenericSansSerif, size, FontStyle.Bold);
        }
    }

    public class TpsControl : UserControl
    {
    }

    public class TpsLabel : Label
    {
        /// <summary>Sets the shown text, like Text.</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public ContentAlignment TextAlignment
        {
            get { return TextAlign; }
            set { TextAlign = value; }
        }

        public bool Multiline { get; set; }

        public bool WordWrap { get; set; }

        /// <summary>
        /// Draws the text even when the label is a little lower than the font's line, as the
        /// pendant does (a Mono Label then draws nothing, e.g. 16 pixels for TpsFont.Font10b).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.WordBreak;
            int align = (int)TextAlign;
            if ((align & 0x222) != 0) flags |= TextFormatFlags.HorizontalCenter;
            else if ((align & 0x444) != 0) flags |= TextFormatFlags.Right;
            if ((align & 0x070) != 0) flags |= TextFormatFlags.VerticalCenter;
            else if ((align & 0x700) != 0) flags |= TextFormatFlags.Bottom;
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText, flags);
        }
    }

    public class Button : System.Windows.Forms.Button
    {
        private BorderStyle _borderStyle = BorderStyle.Fixed3D;

        public bool AllowMultipleStates { get; set; }

        /// <summary>None draws a flat button without border, Fixed3D a standard one.</summary>
        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                FlatStyle = value == BorderStyle.Fixed3D ? FlatStyle.Standard : FlatStyle.Flat;
                FlatAppearance.BorderSize = value == BorderStyle.None ? 0 : 1;
            }
        }

        public new ContentAlignmentDRAVEVIO TextAlign
        {
            get { return (ContentAlignmentDRAVEVIO)base.TextAlign; }
            set { base.TextAlign = (ContentAlignment)value; }
        }
    }

    public class PictureBox : System.Windows.Forms.PictureBox
    {
    }

    public class TextBox : System.Windows.Forms.TextBox
    {
    }

    public class GroupBox : System.Windows.Forms.GroupBox
    {
        /// <summary>The caption shown on the frame.</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public HorAlign HorizontalAlign { get; set; }

        public VerAlign VerticalAlign { get; set; }

        public LineStyle LineStyle { get; set; }
    }

    /// <summary>A row of a ListView or ListBox; disposing it takes it off its list.</summary>
    public class ListViewItem : System.Windows.Forms.ListViewItem, IDisposable
    {
        public ListViewItem()
        {
        }

        public ListViewItem(string text) : base(text)
        {
        }

        public void Dispose()
        {
            Remove();
        }

        /// <summary>What a ListBox row shows.</summary>
        public override string ToString()
        {
            return Text;
        }
    }

    public class ColumnHeader : System.Windows.Forms.ColumnHeader
    {
        public ColumnHeader()
        {
        }

        /// <param name="text">The column title.</param>
        public ColumnHeader(string text)
        {
            Text = text;
        }

        public IComparer HeaderSorter { get; set; }
    }

    /// <summary>A single-selection list; ItemActivate comes on double-click or Enter.</summary>
    public class ListView : System.Windows.Forms.ListView
    {
        private View _view = View.LargeIcon;

        public ListView()
        {
            MultiSelect = false;
            FullRowSelect = true;
        }

        public ListViewItem SelectedItem
        {
            get { return SelectedItems.Count > 0 ? SelectedItems[0] as ListViewItem : null; }
        }

        /// <summary>-1 when no row is selected.</summary>
        public int SelectedIndex
        {
            get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
        }

        public bool ShowSelection
        {
            get { return !HideSelection; }
            set { HideSelection = !value; }
        }

        public bool ShowNumberOfItems { get; set; }

        public int TopItemIndex { get; set; }

        public new SortOrder Sorting
        {
            get { return (SortOrder)base.Sorting; }
            set { base.Sorting = (System.Windows.Forms.SortOrder)value; }
        }

        /// <summary>LargeIcon rows (the pendant's has no images) are shown as a plain list of full texts.</summary>
        public new View View
        {
            get { return _view; }
            set
            {
                _view = value;
                base.View = value == View.LargeIcon ? View.List : value;
            }
        }
    }

    /// <summary>A list of ListViewItem rows showing their Text.</summary>
    public class ListBox : System.Windows.Forms.ListBox
    {
        public new ListViewItem SelectedItem
        {
            get { return base.SelectedItem as ListViewItem; }
        }

        public int ItemHeigth
        {
            get { return ItemHeight; }
            set { ItemHeight = value; }
        }

        public bool MultiSelect
        {
            get { return SelectionMode != SelectionMode.One; }
            set { SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        public int BorderSize { get; set; }

        public ColumnHeaderStyle HeaderStyle { get; set; }

        public ScrollImageSize ScrollButtonSize { get; set; }

        public bool Scrollable { get; set; }

        public bool ShowSelection { get; set; }
    }

    /// <summary>A combo box entry: shows Text, carries Value.</summary>
    public class ComboBoxItem
    {
        public ComboBoxItem()
        {
        }

        public ComboBoxItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A drop-down list whose rows are drawn from their current text, so Invalidate shows
    /// ComboBoxItem.Text changes made in place.
    /// </summary>
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        public ComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>The Value of the selected ComboBoxItem.</summary>
        public new object SelectedValue
        {
            get { return (base.SelectedItem as ComboBoxItem)?.Value; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    /// <summary>Shows OnImage when Value equals OnValue, OffImage when it equals OffValue, else IndeterminateImage.</summary>
    public class Led : Control
    {
        private Image _onImage;
        private Image _offImage;
        private Image _indeterminateImage;
        private object _onValue;
        private object _offValue;
        private object _value;

        public Image OnImage { get { return _onImage; } set { _onImage = value; Invalidate(); } }

        public Image OffImage { get { return _offImage; } set { _offImage = value; Invalidate(); } }

        public Image IndeterminateImage { get { return _indeterminateImage; } set { _indeterminateImage = value; Invalidate(); } }

        public object OnValue { get { return _onValue; } set { _onValue = value; Invalidate(); } }

        public object OffValue { get { return _offValue; } set { _offValue = value; Invalidate(); } }

        public object Value { get { return _value; } set { _value = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image image = _value == null ? _indeterminateImage
                : _value.Equals(_onValue) ? _onImage
                : _value.Equals(_offValue) ? _offImage
                : _indeterminateImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, ClientRectangle);
            }
            base.OnPaint(e);
        }
    }
}
