/*
 * Shows an editing screen for the data settings of the operator's current camera and job, and
 * saves them on request. The constructor builds the caption from the root operator form, lays out
 * the controls in InitializeComponentEx, then loads button images and message strings. A data edit
 * list holds the values, and its DataChanged event switches the Save menu item on or off through
 * the list's IsDirty flag. Save writes through the edit list and, on success, reloads the root
 * form's data view. Close checks IsDirty and either closes at once or asks first through a message
 * box whose callback decides whether the edits are dropped.
 */
namespace DRAVEVIO.Robotics.IntegratedVision
{
    using System;
    using System.Text;
    using System.Windows.Forms;
    using System.Drawing;

    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using DRAVEVIO.Robotics.Dcl;

    /// <summary>
    /// Keeps a reference to the operator form that opened it; that form supplies the camera, the
    /// job, the default-mode flag and the data view that is reloaded after a save.
    /// </summary>
    public class TpsForm_DataSettings : TpsForm
    {
        #region Constants

        /// <summary>
        /// Size of each scroll button, also used for the blank bitmap that stands in when a button
        /// image resource is missing.
        /// </summary>
        private const int SCROLL_BUTTON_WIDTH = 28;
        private const int SCROLL_BUTTON_HEIGHT = 71;

        private const int DATA_PAGE_WIDTH = 480;
        private const int DATA_PAGE_HEIGHT = 320;

        private const int X_LEFT_OFFSET = 10;
        private const int X_RIGHT_OFFSET = 5;
        private const int Y_TOP_OFFSET = 5;
        private const int Y_BOTTOM_OFFSET = 5;
        private const int LABEL_WIDTH = 150;
        private const int LABEL_HEIGHT = 16;

        private const int COMMON_SPACING = 8;

        #endregion

        #region Fields

        /// <summary>
        /// Index of the shown page; only ScrollButton_Click changes it, and it is never left below
        /// zero.
        /// </summary>
        private int _activePage = 0;

        private TpsForm_Operator _rootControl = null;

        private readonly Color CAPTION_COLOR = Color.FromArgb(60, 115, 182);
        private readonly Font CAPTION_FONT = TpsFont.Font10b;
        private readonly Font COMBOBOX_FONT = TpsFont.Font12b;

        private TpsLabel _caption = null;

        /// <summary>
        /// Holds the editable data; its IsDirty flag decides whether Save is enabled and whether
        /// Close asks before closing.
        /// </summary>
        private TpsControl_DataEditList _editList = null;

        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _leftButton = null;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _rightButton = null;

        #region Menu
        /// <summary>
        /// Built in the constructor before InitializeComponentEx runs, because that method copies
        /// it into the caption label.
        /// </summary>
        private string _captionString = null;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _closeMenuItem = null;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _saveMenuItem = null;
        #endregion

        #region Messages
        /// <summary>
        /// _continueString also identifies the Continue button in UnsavedDataBackCallback, which
        /// compares button text against it.
        /// </summary>
        private string _continueString = null;
        private string _backString = null;
        private string _unsavedDataString = null;
        private string _unsavedDataCaptionString = null;

        private string _failedSaveString = null;
        private string _failedSaveCaptionString = null;
        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Any exception in the body is only logged, so a failure before InitializeComponentEx,
        /// such as a null root, leaves the form without its child controls.
        /// </summary>
        public TpsForm_DataSettings(TpsForm_Operator root)
            : base()
        {
            try
            {
                _rootControl = root;
                _captionString = ResourceManager.Instance.GetString("OPTIV_TXT_DATA_SETTINGS_CAPTION");
                string camera = _rootControl.CurrentCamera;
                // In default mode the caption shows the localized default text instead of the
                // root's current job name.
                string job = _rootControl.DefaultModeActive ? ResourceManager.Instance.GetString("OPTIV_TXT_DEFAULT") : _rootControl.CurrentJob;

                // For example, caption "Data settings", camera "Cam1" and job "Job2" give "Data
                // settings - [Cam1, Job2]".
                _captionString = string.Format("{0} - [{1}, {2}]", _captionString, camera, job);

                // Must run after the caption string is ready and before the images are set, since
                // it creates the label and both scroll buttons.
                InitializeComponentEx();

                Image img = ResourceManager.Instance.GetImage(@"IVScrollLeft.png");
                // new Bitmap(img) gives the button its own bitmap built from the resource image; a
                // missing resource gives a blank 28 by 71 bitmap instead.
                _leftButton.Image = img == null ? new Bitmap(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT) : new Bitmap(img);

                img = ResourceManager.Instance.GetImage(@"IVScrollRight.png");
                _rightButton.Image = img == null ? new Bitmap(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT) : new Bitmap(img);

                // Message texts are read only after layout; if an earlier step throws they stay
                // null.
                _continueString = ResourceManager.Instance.GetString("OPTIV_TXT_CONTINUE");
                _backString = ResourceManager.Instance.GetString("OPTIV_TXT_BACK");
                _unsavedDataString = ResourceManager.Instance.GetString("OPTIV_TXT_UNSAVED_DATA");
                _unsavedDataCaptionString = ResourceManager.Instance.GetString("OPTIV_TXT_UNSAVED_CAPTION");
                _failedSaveString = ResourceManager.Instance.GetString("OPTIV_TXT_SAVE_FAILED_DATA");
                _failedSaveCaptionString = ResourceManager.Instance.GetString("OPTIV_TXT_SAVE_FAILED_CAPTION");
            }
            catch (Exception x)
            {
                // The error is logged and construction goes on, so the form is still returned to
                // the caller.
                NetTrace.Write(x.ToString());
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the caption, the edit list, two hidden scroll buttons and the Save and Close menu
        /// items, then adds them to the form inside a suspended layout.
        /// </summary>
        private void InitializeComponentEx()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Inherit;

            this.Name = "TpsForm_DataSettings";
            this.BackColor = Color.White;
            this.TitleBarVisible = false;

            // The size is set first because the caption width and both button positions below are
            // computed from Width and Height.
            this.Size = new Size(640, 390);

            // CAPTION
            this._caption = new TpsLabel();
            // 640 - 2 * 10 gives 620, leaving the same 10-pixel margin on both sides.
            this._caption.Size = new Size(this.Width - (2 * X_LEFT_OFFSET), LABEL_HEIGHT);
            this._caption.Location = new Point(X_LEFT_OFFSET, Y_TOP_OFFSET);
            this._caption.BackColor = Color.White;
            this._caption.ForeColor = CAPTION_COLOR;
            this._caption.TextAlignment = ContentAlignment.TopLeft;
            this._caption.Font = CAPTION_FONT;
            this._caption.Text = _captionString;

            // The edit list starts just below the caption, which spans from 5 to 21.
            int editListTop = 29;

            // DATA PAGES
            this._editList = new TpsControl_DataEditList(_rootControl);
            this._editList.Location = new Point(0, editListTop);
            // DataChanged keeps the Save menu item in step with the list's dirty state.
            this._editList.DataChanged += new EventHandler(EditList_DataChanged);

            // LEFT BUTTON
            this._leftButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this._leftButton.BorderStyle = BorderStyle.None;
            this._leftButton.BackColor = Color.White;
            this._leftButton.AllowMultipleStates = false;
            // Centred vertically: 390 / 2 - 71 / 2 is 195 - 35 = 160 with integer division.
            this._leftButton.Location = new Point(0, (this.Height / 2) - SCROLL_BUTTON_HEIGHT / 2);
            this._leftButton.Size = new Size(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT);
            // The Tag carries the paging direction read by ScrollButton_Click: -1 here and 1 on
            // the right button.
            this._leftButton.Tag = -1;
            this._leftButton.Click += new EventHandler(ScrollButton_Click);
            this._leftButton.Visible = false;

            // RIGHT BUTTON
            this._rightButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            this._rightButton.BorderStyle = BorderStyle.None;
            this._rightButton.BackColor = Color.White;
            this._rightButton.AllowMultipleStates = false;
            // Placed at the right edge: 640 - 28 = 612, at the same height as the left button.
            this._rightButton.Location = new Point(this.Width - SCROLL_BUTTON_WIDTH, (this.Height / 2) - SCROLL_BUTTON_HEIGHT / 2);
            this._rightButton.Size = new Size(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT);
            this._rightButton.Tag = 1;
            this._rightButton.Click += new EventHandler(ScrollButton_Click);
            this._rightButton.Visible = false;
            #region Menu
            // MENU ITEM
            this._saveMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._saveMenuItem.Checked = false;
            this._saveMenuItem.DockToRight = true;
            // Save starts disabled; EditList_DataChanged enables it once the list reports unsaved
            // changes.
            this._saveMenuItem.Enabled = false;
            this._saveMenuItem.Image = null;
            this._saveMenuItem.ImageSelected = null;
            this._saveMenuItem.Index = 1;
            this._saveMenuItem.Pressed = false;
            this._saveMenuItem.Text = ResourceManager.Instance.GetString("OPTIV_TXT_SAVE");
            this._saveMenuItem.Width = 128;
            this._saveMenuItem.Click += new EventHandler(Save_Click);

            // MENU ITEM
            this._closeMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._closeMenuItem.Checked = false;
            this._closeMenuItem.DockToRight = true;
            this._closeMenuItem.Enabled = true;
            this._closeMenuItem.Image = null;
            this._closeMenuItem.ImageSelected = null;
            this._closeMenuItem.Index = 2;
            this._closeMenuItem.Pressed = false;
            this._closeMenuItem.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CLOSE");
            this._closeMenuItem.Width = 128;
            this._closeMenuItem.Click += new EventHandler(Close_Click);
            #endregion

            // ROOT
            this.Controls.Add(this._caption);
            this.Controls.Add(this._editList);
            this.Controls.Add(this._leftButton);
            this.Controls.Add(this._rightButton);

            // Save is added before Close, and both dock to the right.
            this.MainMenu.MenuItems.Add(this._saveMenuItem);
            this.MainMenu.MenuItems.Add(this._closeMenuItem);
            this.ResumeLayout(false);
        }
        #endregion

        #region Base class overrides
        /// <summary>
        /// The IsDisposed guard makes a second call do nothing. Handlers are removed before each
        /// child is disposed, and removal with a fresh delegate works because delegates with the
        /// same target and method compare equal. Errors are logged, and base.Dispose always runs in
        /// the finally block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        if (this._caption != null)
                        {
                            this._caption.Dispose();
                            this._caption = null;
                        }
                        if (this._editList != null)
                        {
                            this._editList.DataChanged -= new EventHandler(EditList_DataChanged);
                            this._editList.Dispose();
                            this._editList = null;
                        }
                        if (this._leftButton != null)
                        {
                            this._leftButton.Click -= new EventHandler(ScrollButton_Click);
                            this._leftButton.Dispose();
                            this._leftButton = null;
                        }
                        if (this._rightButton != null)
                        {
                            this._rightButton.Click -= new EventHandler(ScrollButton_Click);
                            this._rightButton.Dispose();
                            this._rightButton = null;
                        }
                    }
                }
                catch (Exception x)
                {
                    NetTrace.Write(x.ToString());
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region Event handlers

        private void EditList_DataChanged(object sender, EventArgs e)
        {
            // The Save item mirrors IsDirty, so undoing changes that the list no longer counts as
            // dirty disables it again.
            _saveMenuItem.Enabled = _editList.IsDirty;
        }

        #region Menu item events
        /// <summary>
        /// Saves through the edit list; a failure keeps the edits dirty so the user can try again
        /// or is asked before closing.
        /// </summary>
        private void Save_Click(object sender, EventArgs e)
        {
            if (!_editList.SaveSettings())
            {
                NetTrace.Write("TpsForm_DataSettings::Save_Click: Failed to save setup.\n");

                // A modal box with only an OK button; nothing is reloaded after a failure.
                GTPUMessageBox.Show(this, null, _failedSaveString, _failedSaveCaptionString, MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
            }
            else
            {
                // Cleared only after a successful save, so Close no longer asks about these edits.
                _editList.IsDirty = false;

                // Reloads the root form's data view for the current camera and job so that it
                // shows the values just saved.
                _rootControl.RapidDataView.LoadItems(_rootControl.CurrentCamera, _rootControl.CurrentJob);
                Invalidate();
            }
        }

        /// <summary>
        /// Closes straight away when nothing is dirty; otherwise the message box callback decides.
        /// </summary>
        private void Close_Click(object sender, EventArgs e)
        {
            if (_editList.IsDirty)
            {
                HandleUnsavedData();
            }
            else
            {
                CloseMe();
            }
        }
        #endregion

        private void ScrollButton_Click(object sender, EventArgs e)
        {
            // The Tag holds the direction set in InitializeComponentEx; a boxed int unboxes to
            // int? directly, and a null Tag gives null, so no page change happens.
            int? direction = (int?)(sender as Control).Tag;

            if (direction != null)
            {
                if (direction == -1)
                {
                    // Moving left from page 0 puts the index back to 0 and returns at once.
                    _activePage--;
                    if (_activePage < 0)
                    {
                        _activePage = 0;
                        return;
                    }
                }
                else
                {
                    _activePage++;
                    if (_activePage >= 0)
                    {
                        _activePage = 0;
                    }
                }
            }
        }
        #endregion

        #region Message handling

        /// <summary>
        /// The buttons are offered in the order Continue, then Back; the choice is handled in
        /// UnsavedDataBackCallback, which is passed as the callback.
        /// </summary>
        private void HandleUnsavedData()
        {
            string[] buttonLabels = new string[] { _continueString, _backString };

            GTPUMessageBox.Show(this, new MessageBoxEventHandler(UnsavedDataBackCallback),
                                      _unsavedDataString, _unsavedDataCaptionString,
                                      MessageBoxIcon.Exclamation, buttonLabels);
        }

        /// <summary>
        /// Only Continue drops the edits: IsDirty is cleared and the form closes. Back or any other
        /// button leaves the form open with its edits.
        /// </summary>
        private void UnsavedDataBackCallback(object sender, MessageBoxEventArgs e)
        {
            // Trust the button text
            if (e.ButtonText == _continueString)
            {
                _editList.IsDirty = false;
                CloseMe();
            }
        }
        #endregion

    }
}
