/*
 * Shows the RAPID data items configured for a camera job as a set of pages, each page a panel of
 * up to seven rows, with at most five pages. UpdateItems looks up the job, or the default-data job
 * when the root form is in default mode. It builds one item control per configured index, fills
 * index gaps with empty labels, spreads the controls across new panels, and calls ShowPage.
 * ShowPage shows either the active panel alone or, on a wide enough control, the active panel and
 * the next one side by side. A mouse-down on the data area reveals the scroll buttons when there
 * is more than one panel, and a timer hides them again. LoadItems loads settings first and builds
 * nothing if that fails.
 */
using System;
using System.Drawing;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    partial class TpsControl_RapidDataView
    {
        /// <summary>
        /// Hides the base Width with `new` instead of overriding it, so the right scroll button is
        /// re-anchored only when Width is set through a reference of this type.
        /// </summary>
        new public int Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                // The null check is needed because InitializeComponentEx sets Size before it
                // creates _rightButton.
                if (_rightButton != null)
                {
                    // For example, Width 634 and Height 240 put the button at x 634 - 28 = 606 and
                    // y 120 - 35 = 85.
                    _rightButton.Location = new Point(Width - SCROLL_BUTTON_WIDTH, Height / 2 - DATAITEM_Y_OFFSET);
                }
            }
        }

        new public Size Size
        {
            get { return base.Size; }
            set 
            { 
                base.Size = value;
                if (_rightButton != null)
                {
                    _rightButton.Location = new Point(Width - SCROLL_BUTTON_WIDTH, Height / 2 - DATAITEM_Y_OFFSET);
                }
            }
        }

        /// <summary>
        /// Any exception during construction is traced and swallowed, so the control can come out
        /// only partly built.
        /// </summary>
        public TpsControl_RapidDataView(TpsForm_Operator root)
        {
            try
            {
                _rootControl = root;
                _dataItems = new ViewItems();


                // The caption string must be loaded before InitializeComponentEx, which copies it
                // into both caption labels.
                _captionString = ResourceManager.Instance.GetString("OPTIV_TXT_RESULT_RAPID_DATA");
                _noJobString = ResourceManager.Instance.GetString("OPTIV_TXT_RESULT_NO_ACTIVE_JOB");
                _defaultDataString = ResourceManager.Instance.GetString("OPTIV_TXT_DEFAULT");

                InitializeComponentEx();
                //Set up the buttons
                Image img = ResourceManager.Instance.GetImage("IVScrollLeft.png");
                // If the image resource is missing, a blank bitmap of the button's own size is
                // used. Otherwise a new Bitmap is made from the resource image.
                _leftButton.Image = (img == null) ? new Bitmap(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT) : new Bitmap(img);
                img = ResourceManager.Instance.GetImage("IVScrollRight.png");
                _rightButton.Image = (img == null) ? new Bitmap(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT) : new Bitmap(img);

                // The timer is created disabled. DataArea_MouseDown starts it, and Closing_TickEx
                // stops it and hides the buttons after CLOSE_BUTTON_TIMEOUT milliseconds.
                _tmrClosing = new System.Windows.Forms.Timer();
                _tmrClosing.Interval = CLOSE_BUTTON_TIMEOUT;
                _tmrClosing.Tick += new EventHandler(Closing_Tick);

            }
            catch (System.Exception e)
            {
                NetTrace.Write(e.ToString());
            }

        }

        #region IDisposable Members

        /// <summary>
        /// Builds the caption labels and the two scroll buttons with layout suspended, then adds
        /// them as children of this control.
        /// </summary>
        private void InitializeComponentEx()
        {
            // TpsControl_RapidDataView
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "TpsControl_RapidDataView";
            this.BackColor = Color.White;
            this.Size = new System.Drawing.Size(320, 240);

            // Clicks on the bare control background also reveal the scroll buttons.
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DataArea_MouseDown);

            //Set captions
            _caption = new TpsLabel();
            _caption.Size = new Size(LABEL_WIDTH, LABEL_HEIGHT);
            _caption.Location = new Point(X_LEFT_OFFSET, Y_TOP_OFFSET);
            _caption.BackColor = Color.White;
            _caption.ForeColor = CAPTION_COLOR;
            _caption.TextAlignment = ContentAlignment.TopLeft;
            _caption.Font = CAPTION_FONT;
            _caption.Text = _captionString;

            _captionSecondPage = new TpsLabel();
            _captionSecondPage.Size = new Size(LABEL_WIDTH, LABEL_HEIGHT);
            // The second caption sits at x 317, which matches Width / 2 for a 634-wide control,
            // where ShowTwoPages places the second panel.
            _captionSecondPage.Location = new Point(317, Y_TOP_OFFSET);
            _captionSecondPage.BackColor = Color.White;
            _captionSecondPage.ForeColor = CAPTION_COLOR;
            _captionSecondPage.TextAlignment = ContentAlignment.TopLeft;
            _captionSecondPage.Font = CAPTION_FONT;
            _captionSecondPage.Text = _captionString;
            _captionSecondPage.Visible = false;
            
            // Create buttons
            _leftButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            _leftButton.BorderStyle = BorderStyle.None;
            _leftButton.BackColor = Color.White;
            _leftButton.AllowMultipleStates = false;
            // Vertically centred around the item rows: 240 / 2 - 35 = 85.
            _leftButton.Location = new Point(0, Height / 2 - DATAITEM_Y_OFFSET);
            _leftButton.Size = new Size(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT);
            // ScrollButton_Click reads the Tag to choose a direction: -1 steps back and any other
            // value steps forward.
            _leftButton.Tag = -1;
            _leftButton.Click += new EventHandler(ScrollButton_Click);
            _leftButton.Visible = false;
            
            _rightButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
            _rightButton.BorderStyle = BorderStyle.None;
            _rightButton.BackColor = Color.White;
            _rightButton.AllowMultipleStates = false;
            _rightButton.Location = new Point(Width - SCROLL_BUTTON_WIDTH, Height / 2 - DATAITEM_Y_OFFSET);
            _rightButton.Size = new Size(SCROLL_BUTTON_WIDTH, SCROLL_BUTTON_HEIGHT);
            _rightButton.Tag = 1;
            _rightButton.Click += new EventHandler(ScrollButton_Click);
            _rightButton.Visible = false;

            //Add controls
            this.Controls.Add(_caption);
            this.Controls.Add(_captionSecondPage);
            this.Controls.Add(_leftButton);
            this.Controls.Add(_rightButton);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Guarded by IsDisposed so a second call does nothing. The event handlers this control
        /// attached are removed before the children are disposed, and base.Dispose runs in finally
        /// even if cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        this.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.DataArea_MouseDown);

                        // Disposes the item controls and panels and leaves _dataItemPanels null.
                        if (_dataItemPanels != null) { ClearDataItemPanels(); }

                        if (_caption != null) { _caption.Dispose(); _caption = null; }
                        if (_captionSecondPage != null) { _captionSecondPage.Dispose(); _captionSecondPage = null; }
                        if (_leftButton != null) { _leftButton.Click -= new EventHandler(ScrollButton_Click); _leftButton.Dispose(); _leftButton = null; }
                        if (_rightButton != null) { _rightButton.Click -= new EventHandler(ScrollButton_Click); _rightButton.Dispose(); _rightButton = null; }
                        if (_tmrClosing != null) { _tmrClosing.Tick -= new EventHandler(Closing_Tick); _tmrClosing.Dispose(); _tmrClosing = null; }
                    }
                }
                catch (System.Exception e)
                {
                    NetTrace.Write(e.ToString());
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region Button events/delegates
        /// <summary>
        /// Data area is clicked, show buttons if any
        /// </summary>
        private void DataArea_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // With zero or one panel there is nothing to scroll to, so the buttons stay hidden.
            if (_dataItemPanels != null && _dataItemPanels.Length > 1)
            {
                ActivateButtons();
                _tmrClosing.Enabled = true;
            }
        }

        /// <summary>
        /// The scroll left or right button is clicked
        /// </summary>
        private void ScrollButton_Click(object sender, EventArgs e)
        {
            //Restart the timer to close the buttons.
            _tmrClosing.Enabled = false;
            // Disabling and re-enabling the timer restarts the countdown, so the buttons stay up
            // for a full timeout after each click.
            _tmrClosing.Interval = CLOSE_BUTTON_TIMEOUT;
            _tmrClosing.Enabled = true;

            //Show another panel
            int? tag = (int?)(sender as Control).Tag;
            // The active page wraps in both directions. With 3 panels, going left from 0 gives 2,
            // and going right from 2 gives 0.
            if (tag.HasValue)
            {
                if (tag.Value == -1)
                {
                    _activePage--;
                    if (_activePage < 0)
                    {
                        _activePage = _dataItemPanels.Length - 1;
                    }
                }
                else
                {
                    _activePage++;
                    if (_activePage >= _dataItemPanels.Length)
                    {
                        _activePage = 0;
                    }
                }
                //Rearrange panels and enable/disable the buttons
                ShowPage();
                // ShowPage only toggles panel visibility and caption text, so the whole control is
                // repainted here.
                Invalidate();
            }
        }

        private void Closing_Tick(object sender, EventArgs e)
        {
            // Closing_TickEx runs through Invoke, so the button changes happen on the thread that
            // owns the control.
            Invoke(new EventHandler(Closing_TickEx));
        }

        private void Closing_TickEx(object sender, EventArgs e)
        {
            // The timer is stopped first so the buttons are hidden once per reveal and not on
            // every later tick.
            _tmrClosing.Enabled = false;
            DeactivateButtons();
        }
        #endregion

        /// <summary>
        /// Returns whatever _dataItems.LoadSettings returns while a Controller instance is open,
        /// and returns false if anything throws.
        /// </summary>
        internal bool LoadSettings()
        {
            try
            {
                using (Controller controller = new Controller())
                {
                    return _dataItems.LoadSettings();
                }
            }
            catch (System.Exception e)
            {
                NetTrace.Write(e.ToString());
            }
            return false;
        }


        /// <summary>
        /// The buttons are brought in front of the data panels added later in UpdateItems;
        /// otherwise the panels would cover them.
        /// </summary>
        private void ActivateButtons()
        {
            _leftButton.BringToFront();
            _rightButton.BringToFront();
            _leftButton.Visible = true;
            _rightButton.Visible = true;
            _leftButton.Invalidate();
            _rightButton.Invalidate();
        }

        /// <summary>
        /// Hides the buttons, sends them behind the panels and repaints the whole control.
        /// </summary>
        private void DeactivateButtons()
        {
            _leftButton.Visible = false;
            _rightButton.Visible = false;
            _leftButton.SendToBack();
            _rightButton.SendToBack();
            Invalidate();
        }

        /// <summary>
        /// An empty or null camera name yields a new JobItem instead of a lookup. Otherwise the job
        /// is found through the camera with that name.
        /// </summary>
        private JobItem GetJobItem(string cameraName, string jobName)
        {
            if (string.IsNullOrEmpty(cameraName))
            {
                return new JobItem();
            }

            //Get CAMERA item
            CameraItem camera = _dataItems.GetCamera(cameraName);
            //Get JOB item
            JobItem job = camera.GetJob(jobName);
            return job;
        }

        /// <summary>
        /// Sorts job.Data in place by Index, so the caller's job list is reordered. It then returns
        /// one control per index from 0 up to the highest index. For indexes 0, 2 and 3 the result
        /// is item, empty label, item, item. Items with a duplicate index add no gap and both
        /// appear.
        /// </summary>
        private List<TpsControl_DataItem> CreateDataControls(JobItem job)
        {
            List<TpsControl_DataItem> dataitems = new List<TpsControl_DataItem>();

            //Sort on index
            job.Data.Sort
            (
                delegate(DataItem x, DataItem y)
                {
                    return x.Index.CompareTo(y.Index);
                }
            );
            //Create a list of control objects, and fill with empty labels where no data items are available
            using (Controller controller = new Controller())
            {
                // Starting at -1 makes an item with Index 0 get no leading gap, while Index 2 as
                // the first item gets two empty labels.
                int currentIndex = -1; //Index of the last item created
                foreach (DataItem di in job.Data)
                {
                    //Insert empty spaces for unused index
                    for (int i = currentIndex + 1; i < di.Index; i++)
                    {
                        dataitems.Add(new TpsControl_LabelDataItem(this, string.Empty));
                    }
                    currentIndex = di.Index;

                    // A label entry shows plain text. An entry without a field name shows a whole
                    // variable, and one with a field name shows a single record component.
                    if (di.IsLabel)
                    {
                        //Create a label
                        dataitems.Add(new TpsControl_LabelDataItem(this, di.Text));
                    }
                    else if (string.IsNullOrEmpty(di.FieldName))
                    {
                        //Create a data item with name of RAPID data
                        dataitems.Add(CreateItemControl(controller, di.VariableName, di.Text));
                    }
                    else
                    {
                        dataitems.Add(CreateItemControl(controller, di.VariableName, di.FieldName, di.Text));
                    }
                }
            }
            // Each item forwards mouse-downs to DataArea_MouseDown, so touching a row also reveals
            // the scroll buttons.
            dataitems.ForEach
            (
                delegate(TpsControl_DataItem x)
                {
                    x.MouseDown += new MouseEventHandler(DataArea_MouseDown);
                }
            );
            return dataitems;
        }

        /// <summary>
        /// Create a control
        /// </summary>
        private TpsControl_DataItem CreateItemControl(Controller controller, string variableUrl, string text)
        {
            // The RapidData object is fetched only to check that the variable exists and is
            // disposed at once. The item itself keeps only the scope. Without text, the caption is
            // the last scope part: "RAPID/T_ROB1/user/reg1" gives "reg1".
            TpsControl_DataItem item = null;
            string[] scope = UrlToScope(variableUrl);
            // The lookup is inside the try, so a missing variable also gets the bracketed label.
            try
            {
                using (RapidData dataobj = controller.Rapid.GetRapidData(scope))
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        item = new TpsControl_DataItem(this, scope[scope.Length - 1], scope);
                    }
                    else
                    {
                        item = new TpsControl_DataItem(this, text, scope);
                    }
                }
            }
            catch (System.Exception e)
            {
                NetTrace.Write(e.ToString());
                item = new TpsControl_LabelDataItem(this, string.Format("[{0}]", variableUrl));
            }
            return item;
        }

        /// <summary>
        /// Create an item control
        /// </summary>
        private TpsControl_DataItem CreateItemControl(Controller controller, string variableUrl, string fieldName, string text)
        {
            // Builds a control for one component of a RECORD variable. Any failure, such as a
            // missing variable, a type that is not a record, or a lookup error, ends in a label of
            // the form "name.field [not available text]".
            TpsControl_DataItem item = null;
            string[] scope = UrlToScope(variableUrl);

            //Must check that variableName points to a RECORD data
            try
            {
                //Must check that fieldName is correct (a missing variable is caught as well)
                using (RapidData dataobj = controller.Rapid.GetRapidData(scope))
                {
                    // The symbol properties of the variable's data type decide whether it is a
                    // RECORD.
                    RobSymbolDynamic symbol = RapidData.GetSymbolProperties(controller.ControllerID, ((RapidSymbol)dataobj.DataType).Url);

                    //Check that it is a record data
                    if (symbol.Type != SymbolType.RECORD)
                    {
                        throw new System.Exception(string.Format("Data type '{0}' is not a RECORD data type defined in the controller {1}", ((RapidSymbol)dataobj.DataType).UrlOfDataType, controller.ControllerID));
                    }

                    int index = -1;
                    // The component index is counted from the end of the returned array. With 4
                    // components and a match at i = 1, the index is 4 - 1 - 1 = 2. If names
                    // repeat, the last match wins.
                    RobSymbolDynamic[] recordcomponents = RapidData.GetRecordComponents(controller.ControllerID, ((RapidSymbol)dataobj.DataType).Url);
                    for (int i = 0; i < recordcomponents.Length; i++)
                    {
                        if (recordcomponents[i].Name == fieldName) { index = recordcomponents.Length - 1 - i; }
                    }
                    if (index == -1)
                    {
                        // An unknown field name gets the same fallback label as an exception, but
                        // it is traced with the record's data type.
                        item = new TpsControl_LabelDataItem(this, string.Format("{0}.{1} [{2}]", scope[scope.Length - 1], fieldName, ResourceManager.Instance.GetString("OPTIV_TXT_IV_ERR_NOT_AVAILABLE")));
                        NetTrace.Write(string.Format("Field '{0}' not found in RECORD '{1}'.\n", fieldName, dataobj.DataType));
                    }
                    else if (string.IsNullOrEmpty(text))
                    {
                        item = new TpsControl_RecordDataItem(this, fieldName, scope, index);
                    }
                    else
                    {
                        item = new TpsControl_RecordDataItem(this, text, scope, index);
                    }
                }
            }
            catch (System.Exception e)
            {
                NetTrace.Write(string.Format("TpsControl_RapidDataView::CreateItemControl: Could not create data item, exception='{0}'\n", e.Message));
                item = new TpsControl_LabelDataItem(this, string.Format("{0}.{1} [{2}]", scope[scope.Length - 1], fieldName, ResourceManager.Instance.GetString("OPTIV_TXT_IV_ERR_NOT_AVAILABLE")));
            }
            return item;
        }

        /// <summary>
        /// Removes every "RAPID/" in the string and splits on '/': "RAPID/T_ROB1/user/reg1" becomes
        /// {"T_ROB1", "user", "reg1"}.
        /// </summary>
        private string[] UrlToScope(string url)
        {
            string s = url.Replace("RAPID/", "");
            return s.Split(new char[] { '/' });
        }

        /// <summary>
        /// Item controls are detached from their panel, unhooked from DataArea_MouseDown and
        /// disposed. Each panel is then removed from this control and disposed. The array is set to
        /// null, which ShowPage treats as having no data.
        /// </summary>
        private void ClearDataItemPanels()
        {
            if (_dataItemPanels != null)
            {
                for (int i = 0; i < _dataItemPanels.Length; ++i)
                {
                    // A copy is walked, since the items are removed from the panel on the way.
                    foreach (Control control in new System.Collections.ArrayList(_dataItemPanels[i].Controls))
                    {
                        if (control is TpsControl_DataItem)
                        {
                            _dataItemPanels[i].Controls.Remove(control);
                            control.MouseDown -= new MouseEventHandler(DataArea_MouseDown);
                            control.Dispose();
                        }
                    }
                    Controls.Remove(_dataItemPanels[i]);
                    _dataItemPanels[i].Dispose();
                    _dataItemPanels[i] = null;
                }
                _dataItemPanels = null;
            }
        }

        /// <summary>
        /// Items are built only if settings loaded. Otherwise the current panels stay as they are.
        /// </summary>
        internal void LoadItems(string cameraName, string jobName)
        {
            if (!LoadSettings())
            {
                return;
            }
            InitItems(cameraName, jobName);
        }

        private void InitItems(string cameraName, string jobName)
        {
            UpdateItems(cameraName, jobName);
        }

        /// <summary>
        /// Outside default mode, a missing camera or job name clears the panels and shows the
        /// no-active-job caption. In default mode the DEFAULT_DATA job is used whatever jobName is.
        /// Exceptions are traced and swallowed.
        /// </summary>
        internal void UpdateItems(string cameraName, string jobName)
        {
            try
            {
                if (!_rootControl.DefaultModeActive)
                {
                    if (string.IsNullOrEmpty(cameraName) || string.IsNullOrEmpty(jobName))
                    {
                        ClearDataItemPanels();
                        _caption.Text = string.Format("{0} - {1}",_captionString,_noJobString);
                        return;
                    }
                }
                JobItem job = _rootControl.DefaultModeActive ? GetJobItem(cameraName, ViewItems.DEFAULT_DATA) : GetJobItem(cameraName, jobName);
                List<TpsControl_DataItem> dataitems = CreateDataControls(job);

                //Creating the panels
                int nPanels = (dataitems.Count + MAX_NUMBER_OF_FIELDS_PER_PAGE - 1) / MAX_NUMBER_OF_FIELDS_PER_PAGE;
                // The page count is a ceiling division capped at MAX_NUMBER_OF_PAGES. 16 items
                // give (16 + 6) / 7 = 3 panels. 40 items give 6, which is capped to 5. 0 items
                // give 0 panels.
                nPanels = (nPanels > MAX_NUMBER_OF_PAGES) ? MAX_NUMBER_OF_PAGES : nPanels;
                
                // Old panels are cleared only after the new controls are built, so a failure while
                // building leaves the previous pages in place.
                ClearDataItemPanels();
                _dataItemPanels = new Panel[nPanels];
                // A new set of items starts at its first page.
                _activePage = 0;
                for (int i = 0; i < nPanels; ++i)
                {
                    Panel panel = new Panel();
                    panel.Size = new Size(310, 240);
                    panel.BackColor = Color.White;
                    // Every panel starts hidden and disabled; ShowPage decides which ones appear.
                    panel.Enabled = false;
                    panel.Visible = false;
                    panel.MouseDown += new MouseEventHandler(DataArea_MouseDown);
                    TpsControl_DataItem[] rows = new TpsControl_DataItem[MAX_NUMBER_OF_FIELDS_PER_PAGE];
                    for (int row = 0; row < MAX_NUMBER_OF_FIELDS_PER_PAGE; ++row)
                    {
                        if (row + (i * MAX_NUMBER_OF_FIELDS_PER_PAGE) < dataitems.Count)
                        {
                            rows[row] = dataitems[row + (i * MAX_NUMBER_OF_FIELDS_PER_PAGE)];
                            // Rows are 30 pixels apart below a 35-pixel header, so row 6 sits at y
                            // = 35 + 6 * 30 = 215.
                            rows[row].Location = new Point(X_LEFT_OFFSET, DATAITEM_Y_OFFSET + row * DATAITEM_HEIGHT);
                            panel.Controls.Add(rows[row]);
                            
                        }

                    }
                    Controls.Add(panel);
                    _dataItemPanels[i] = panel;
                }
                // Items past the last page are never shown, so they are let go at once.
                for (int k = nPanels * MAX_NUMBER_OF_FIELDS_PER_PAGE; k < dataitems.Count; ++k)
                {
                    // With 40 items and 5 panels, items 35 to 39 are disposed here.
                    dataitems[k].Dispose();
                }
                ShowPage();
            }
            catch (System.Exception e)
            {
                NetTrace.Write(e.ToString());
            }
        }

        /// <summary>
        /// After clearing, ShowPage finds no panels and resets the caption to the plain caption
        /// string.
        /// </summary>
        internal void ClearItems()
        {
            try
            {
                ClearDataItemPanels();
                ShowPage();
            }
            catch (System.Exception e)
            {
                NetTrace.Write(e.ToString());
            }
        }

        /// <summary>
        /// Re-runs the page layout, for example after the control's width has changed.
        /// </summary>
        internal void RearrangePages()
        {
            ShowPage();
        }

        /// <summary>
        /// Hides every panel, then shows two pages when the control is at least PARENT_PANEL_WIDTH
        /// wide and has at least two panels, and one page otherwise.
        /// </summary>
        private void ShowPage()
        {
            if (_dataItemPanels != null)
            {
                //Hide all
                foreach (Panel panel in _dataItemPanels)
                {
                    panel.Enabled = false;
                    panel.Visible = false;
                }
                if (Width >= PARENT_PANEL_WIDTH && _dataItemPanels.Length >= 2)
                {
                    ShowTwoPages();
                }
                else
                {
                    ShowOnePage();
                }
            }
            else
            {
                _caption.Text = _captionString;
            }
        }

        private void ShowOnePage()
        {
            // In default mode the caption also carries the default-data text.
            string captionString = _rootControl.DefaultModeActive ? string.Format("{0} - {1}", _captionString, _defaultDataString) : _captionString;

            if (_dataItemPanels.Length > 0)
            {
                // The page counter is one-based: active page 1 of 3 reads "caption - 2(3)".
                _caption.Text = string.Format("{0} - {1}({2})", captionString, _activePage + 1, _dataItemPanels.Length);
            }
            else
            {
                _caption.Text = captionString;
            }

            // The range checks keep an empty panel array from being indexed.
            if (_activePage >= 0 && _dataItemPanels.Length > _activePage && _dataItemPanels[_activePage] != null)
            {
                _dataItemPanels[_activePage].Location = new Point(0, 0);
                _dataItemPanels[_activePage].Enabled = true;
                _dataItemPanels[_activePage].Visible = true;
            }
            _captionSecondPage.Visible = false;
        }

        private void ShowTwoPages()
        {
            string captionString = _rootControl.DefaultModeActive ? string.Format("{0} - {1}", _captionString, _defaultDataString) : _captionString;
            _caption.Text = string.Format("{0} - {1}({2})", captionString, _activePage + 1, _dataItemPanels.Length);

            if (_activePage >= 0 && _dataItemPanels.Length > _activePage && _dataItemPanels[_activePage] != null)
            {
                _dataItemPanels[_activePage].Location = new Point(0, 0);
                _dataItemPanels[_activePage].Enabled = true;
                _dataItemPanels[_activePage].Visible = true;
            }
            // The second page is the next one, wrapping to 0. With 3 panels and active page 2 it
            // shows page 0. With exactly 2 panels, both are always visible.
            int page = (_activePage + 1) > (_dataItemPanels.Length - 1)? 0 : (_activePage + 1);
            _captionSecondPage.Text = string.Format("{0}({1})", page + 1, _dataItemPanels.Length);
            _captionSecondPage.Visible = true;
            if (_dataItemPanels[page] != null)
            {
                // The second panel starts at half the width, e.g. x 317 for a 634-wide control.
                _dataItemPanels[page].Location = new Point(Width / 2, 0);
                _dataItemPanels[page].Enabled = true;
                _dataItemPanels[page].Visible = true;
            }
        }

   }
}
