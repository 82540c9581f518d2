// Stand-in for the teach pendant's screens and dialogs (DRAVEVIO.Robotics.Tps.Windows.Forms):
// TpsForm is a 640x390 pendant screen with a command menu (a classic WinForms MainMenu), shown
// over its parent and only hidden when closed, so it can be shown again; GTPUMasterDialog adds
// the content panel and the OK/Cancel menu items; AlphaPad is the pendant keyboard.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>A pendant screen. Closing it (CloseMe or the window's close box) hides it.</summary>
    public class TpsForm : Form
    {
        public TpsForm()
        {
            MainMenu = new MainMenu();
            this.Menu = MainMenu;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(640, 390);
        }

        /// <summary>The screen's command bar.</summary>
        public MainMenu MainMenu { get; }

        /// <summary>False hides the title (and the window frame).</summary>
        public bool TitleBarVisible
        {
            get { return FormBorderStyle != FormBorderStyle.None; }
            set { FormBorderStyle = value ? FormBorderStyle.FixedSingle : FormBorderStyle.None; }
        }

        /// <summary>Shows the screen over the form that holds <paramref name="parent"/>.</summary>
        public void ShowMe(Control parent)
        {
            Form owner = parent?.FindForm();
            if (owner != null && owner != this)
            {
                Owner = owner;
                Location = owner.Location;
            }
            if (!Visible)
            {
                DialogResult = DialogResult.None;
                Show();
            }
            BringToFront();
        }

        /// <summary>Raises Closing (cancellable), then hides the screen and raises Closed.</summary>
        public void CloseMe()
        {
            var e = new CancelEventArgs();
            OnClosing(e);
            if (!e.Cancel)
            {
                HideAndRaiseClosed();
            }
        }

        /// <summary>
        /// The close box of a screen shown by ShowMe works like CloseMe (Closing has already been
        /// raised by now); any other close, e.g. of the main form, really closes.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && e.CloseReason == CloseReason.UserClosing && Owner != null)
            {
                e.Cancel = true;
                HideAndRaiseClosed();
            }
        }

        /// <summary>Keeps screens shown before their owner appeared above it.</summary>
        protected override void OnShown(EventArgs e)
        {
            foreach (Form owned in OwnedForms)
            {
                if (owned.Visible)
                {
                    owned.BringToFront();
                }
            }
            base.OnShown(e);
        }

        private void HideAndRaiseClosed()
        {
            Hide();
            OnClosed(EventArgs.Empty);
        }
    }

    /// <summary>A pendant dialog (and the view itself): content in MainPanel, optional OK/Cancel items.</summary>
    public class GTPUMasterDialog : TpsForm
    {
        private MenuItem _actionItem;
        private MenuItem _cancelItem;

        public GTPUMasterDialog()
        {
            MainPanel = new Panel { Dock = DockStyle.Fill };
            Controls.Add(MainPanel);
        }

        public Panel MainPanel { get; }

        /// <summary>Shows an OK item that closes the dialog with DialogResult.OK.</summary>
        public bool ActionItemEnabled
        {
            get { return _actionItem?.Parent != null; }
            set { _actionItem = ShowItem(_actionItem, "OK", DialogResult.OK, value); }
        }

        /// <summary>Shows a Cancel item that closes the dialog with DialogResult.Cancel.</summary>
        public bool CancelItemEnabled
        {
            get { return _cancelItem?.Parent != null; }
            set { _cancelItem = ShowItem(_cancelItem, "Cancel", DialogResult.Cancel, value); }
        }

        private MenuItem ShowItem(MenuItem item, string text, DialogResult result, bool visible)
        {
            if (item == null)
            {
                item = new MenuItem { Text = text };
                item.Click += delegate
                {
                    DialogResult = result;
                    CloseMe();
                };
            }
            if (this.Menu == null)
            {
                this.Menu = new MainMenu();
            }
            if (visible && item.Parent != this.Menu)
            {
                this.Menu.MenuItems.Add(item);
            }
            else if (!visible && item.Parent != null)
            {
                item.Parent.MenuItems.Remove(item);
            }
            return item;
        }
    }

    /// <summary>The pendant keyboard: edits SelectedText; OK keeps the typed text.</summary>
    public class AlphaPad : GTPUMasterDialog
    {
        private readonly TextBox _textBox = new TextBox { Dock = DockStyle.Top };

        public AlphaPad()
        {
            MainPanel.Controls.Add(_textBox);
            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        public string SelectedText
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        public BorderStyle ControlBorderStyle
        {
            get { return _textBox.BorderStyle; }
            set { _textBox.BorderStyle = value; }
        }

        public bool EnableStringSelectorMenuItem { get; set; }

        public bool FormAppearance { get; set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _textBox.Focus();
            _textBox.SelectAll();
        }
    }

    public class MainMenu : System.Windows.Forms.MainMenu
    {
    }

    public abstract class Menu : System.Windows.Forms.Menu
    {
        protected Menu() : base(null)
        {
        }
    }

    /// <summary>A command bar item; the pendant's layout settings are kept as plain properties.</summary>
    public class MenuItem : System.Windows.Forms.MenuItem
    {
        public bool DockToRight { get; set; }

        public Image Image { get; set; }

        public Image ImageSelected { get; set; }

        public bool Pressed { get; set; }

        public int Width { get; set; }
    }
}
