/*
 * Runs an operator screen for a vision camera: the operator picks a configured camera from a combo
 * box, a CameraDisplay connects to it, and the form reacts to the display's connection, job,
 * online, freeze and result events. Events from the display and from the CameraNetworkHelper
 * singleton are passed to the UI thread through Invoke before they touch controls. Shared state
 * (CurrentCamera, _currentJob, the view mode, the raw-data flag and the timestamp anchor) links
 * the handlers: connecting sets camera and job, the job relabels the combo box and gates the
 * Config menu, and new results update the time label and the raw result list. The constructor must
 * build the controls before wiring events and loading strings, and it lays out the view before the
 * camera list is filled.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Cognex.Cnx.ComponentModel;
using Cognex.InSight;
using DRAVEVIO.Robotics.Controllers;
using TpsComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using TpsListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using TpsColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;
using TpsMenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using TpsSortOrder = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder;
using Panel = System.Windows.Forms.Panel;
using ColumnHeaderStyle = System.Windows.Forms.ColumnHeaderStyle;
using View = System.Windows.Forms.View;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using AutoScaleMode = System.Windows.Forms.AutoScaleMode;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    /// <summary>
    /// Operator form; all child controls are fields owned by the form, and every one is disposed
    /// and nulled in Dispose.
    /// </summary>
    public class TpsForm_Operator : TpsForm
    {
        /// <summary>
        /// Width of the two caption labels, in pixels.
        /// </summary>
        private const int LABEL_WIDTH = 150;
        /// <summary>
        /// Height of each caption strip; it is also the y offset of the LED and of the time label,
        /// whose height is 62 - 16 = 46.
        /// </summary>
        private const int CAPTION_HEIGHT = 16;

        /// <summary>
        /// Blue text color shared by the camera and time captions.
        /// </summary>
        private readonly Color CAPTION_COLOR = Color.FromArgb(60, 115, 182);
        private readonly Font CAPTION_FONT = TpsFont.Font10b;
        private readonly Font VALUE_FONT = TpsFont.Font12b;
        /// <summary>
        /// Connection-block fonts: RedrawLayout uses the small one when the image takes half the
        /// panel and the big one when the image fills the screen.
        /// </summary>
        private readonly Font CONN_BLOCK_SMALL_FONT = TpsFont.Font14b;
        private readonly Font CONN_BLOCK_BIG_FONT = TpsFont.Font18b;

        /// <summary>
        /// Text shown in the result list for a tag whose value is unknown or could not be read; set
        /// by InitializeFromResources.
        /// </summary>
        private string _notANumber;
        /// <summary>
        /// Connection messages start empty and are filled from resources by InitializeFromResources
        /// before any connection event can show them.
        /// </summary>
        private string _notConnected_Message = string.Empty;
        private string _connecting_Message = string.Empty;
        private string _connectionFailed_Message = string.Empty;
        private string _connectionInvalid_Message = string.Empty;
        private string _connectionLost_Message = string.Empty;

        /// <summary>
        /// Camera image control and the source of every camera service used here (results, job
        /// change, film strip, logon, online state); created in InitializeComponent.
        /// </summary>
        private CameraDisplay _cnxHmiDisplay;

        /// <summary>
        /// Result item list taken from the camera on each connection; GetNewResults iterates it,
        /// and it stays null until the first successful OnConnected.
        /// </summary>
        private CvsEasyView _easyView;

        private TpsComboBox comboBox_CameraSelection;
        private TpsListView listView_Results;
        private TpsColumnHeader ColumnHeader_Name;
        private TpsColumnHeader ColumnHeader_Value;

        private TpsMenuItem menuItem_Close;
        private TpsMenuItem menuItem_ViewMode;
        private TpsMenuItem menuItem_ImageAndResults;
        private TpsMenuItem menuItem_Image;
        private TpsMenuItem menuItem_Results;
        private TpsMenuItem menuItem_Config;
        private TpsMenuItem menuItem_RawData;
        private TpsMenuItem menuItem_Default;
        private TpsMenuItem menuItem_Data;

        /// <summary>
        /// Data view shown when raw data is off; it is reloaded for the current camera and job, or
        /// for the default item set.
        /// </summary>
        private TpsControl_RapidDataView _dataView;
        /// <summary>
        /// Settings form; a new one replaces and disposes the previous one on every Config click.
        /// </summary>
        private TpsForm_DataSettings _settingsForm;

        /// <summary>
        /// Starts as ImageAndResults, which matches menuItem_ImageAndResults starting checked.
        /// </summary>
        private ViewMode _currentViewMode = ViewMode.ImageAndResults;

        private Panel panel_PlaceHolder;

        private Led led_Running;
        private TpsLabel tpsLabel_ActiveJobDisplay;

        private Panel _cameraPanel;
        private Panel _timePanel;

        private TpsLabel _cameraCaption;
        private TpsLabel _timeCaption;
        private TpsLabel _timeLabel;

        private TpsMenuItem menuItem_Recorder;
        private TpsMenuItem menuItem_ShowRecorder;
        private TpsMenuItem menuItem_FreezeRecorder;
        private TpsMenuItem menuItem_SaveFilmStrip;

        /// <summary>
        /// Black overlay laid exactly over the camera display while it is not connected, carrying
        /// the two red message lines.
        /// </summary>
        private Panel _blockPanel;
        private TpsLabel _blockText1;
        private TpsLabel _blockText2;

        /// <summary>
        /// Toggled by the raw data menu; when true the raw result list replaces the data view and
        /// each new result refreshes it.
        /// </summary>
        private bool _rawDataEnabled;

        /// <summary>
        /// Timestamp anchor: the controller clock read once, paired with the tick count at that
        /// moment. MinValue marks that no anchor has been taken yet.
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;
        /// <summary>
        /// Tick count at the anchor. Int32.MaxValue makes "TickCount &lt; _startTicks" true until
        /// the first anchor is taken, and it becomes true again when TickCount wraps to negative,
        /// which forces a new anchor.
        /// </summary>
        private int _startTicks = Int32.MaxValue;
        /// <summary>
        /// Highest inspection count seen on the current connection; OnConnected resets it to 0.
        /// </summary>
        private int _lastInspectionCount = 0;

        /// <summary>
        /// Toggled by the Default menu; while true the data view loads ViewItems.DEFAULT_DATA
        /// instead of the job's items, and Config stays enabled even without a job.
        /// </summary>
        public bool DefaultModeActive { get; private set; }

        /// <summary>
        /// Normal runtime form: passes false, so the camera list is filled and network monitoring
        /// is switched on.
        /// </summary>
        public TpsForm_Operator() : this(false) {}

        /// <summary>
        /// With calledByInstaller true the controls are built and wired, but no camera list is
        /// filled and CameraNetworkHelper is not enabled; the flag is also passed to the
        /// CameraDisplay.
        /// </summary>
        public TpsForm_Operator(bool calledByInstaller)
        {
            // Any failure during setup is only traced, so the form can still open with part of its
            // wiring missing.
            try
            {
                // Must run first: every control and the CameraDisplay used below are created here.
                InitializeComponent(calledByInstaller);

                // The data view starts empty, with no camera and no job.
                _dataView.LoadItems(string.Empty, string.Empty);

                // Load in the Operator images.
                Assembly assembly = Assembly.GetExecutingAssembly();
                // A missing LED image resource yields a blank bitmap of the LED's size (35x36)
                // instead of throwing.
                Stream stream = assembly.GetManifestResourceStream("DRAVEVIO.Robotics.IntegratedVision.Resources.ledProgramming.png");
                led_Running.OffImage = stream == null ? new Bitmap(led_Running.Size.Width, led_Running.Size.Height) : new Bitmap(stream);
                stream = assembly.GetManifestResourceStream("DRAVEVIO.Robotics.IntegratedVision.Resources.ledRunning.png");
                led_Running.OnImage = stream == null ? new Bitmap(led_Running.Size.Width, led_Running.Size.Height) : new Bitmap(stream);

                // hook up events.
                CameraNetworkHelper.Instance.ConnectedCamerasChanged += ConnectedCamerasChanged;

                // Menu and list handlers are attached here, while the display's
                // ConnectionStateChanged and the combo box handler are attached in
                // InitializeComponent; Dispose detaches all of them.
                menuItem_Close.Click += menuItem_Close_Click;
                menuItem_Image.Click += menuItem_Image_Click;
                menuItem_ImageAndResults.Click += menuItem_ImageAndResults_Click;
                menuItem_Results.Click += menuItem_Results_Click;

                menuItem_FreezeRecorder.Click += menuItem_FreezeRecorder_Click;
                menuItem_ShowRecorder.Click += menuItem_ShowRecorder_Click;
                menuItem_SaveFilmStrip.Click += menuItem_SaveFilmStrip_Click;

                menuItem_Default.Click += menuItem_Default_Click;
                menuItem_RawData.Click += menuItem_RawData_Click;
                menuItem_Config.Click += menuItem_Config_Click;

                listView_Results.Resize += listView_Results_Resize;

                // The display is set to show the operator image, and its message boxes are owned
                // by this form.
                _cnxHmiDisplay.DisplayType = DisplayCharacteristic.OperatorImage;
                _cnxHmiDisplay.MessageBoxParent = this;
                _cnxHmiDisplay.OnlineStateChanged += HmiDisplay_OnlineStateChanged;
                _cnxHmiDisplay.ActiveJobChanged += HmiDisplay_ActiveJobChanged;
                _cnxHmiDisplay.FrozenStateChanged += HmiDisplay_FrozenStateChanged;
                _cnxHmiDisplay.NewResult += HmiDisplay_NewResult;

                // get strings for buttons, labels.
                InitializeFromResources();

                // These are the only settings for the led control, all the rest are just to get it into a good state for operator screen.
                led_Running.OffValue = false;
                // Maps the LED's boolean Value: true shows the running image, false shows the
                // other one.
                led_Running.OnValue = true;

                // Lays out the initial ImageAndResults view before any camera is selected, so the
                // display, list and data view have their sizes before the first connection event.
                RedrawLayout();

                if (!calledByInstaller)
                {
                    // Fills the combo box and selects the first camera; if the combo box raises
                    // SelectedIndexChanged for this, the selection handler starts the first
                    // connection.
                    PopulateCameraList();

                    // Turned on only after the list exists, so ConnectedCamerasChanged has items
                    // to relabel.
                    CameraNetworkHelper.Enabled = true;
                }
            }
            catch (Exception e)
            {
                // Exceptions are traced as full text, including the stack.
                NetTrace.Write(e.ToString());
            }
        }

        /// <summary>
        /// Returns at once if the form is already disposed. The singleton's event is detached
        /// first, because the singleton would otherwise keep a delegate to this form and call
        /// Invoke on it after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            try
            {
                if (disposing)
                {
                    CameraNetworkHelper.Instance.ConnectedCamerasChanged -= ConnectedCamerasChanged;

                    // Only the reference is dropped; the easy view is not disposed here.
                    _easyView = null;

                    if (_blockText1 != null)
                    {
                        _blockText1.Dispose();
                        _blockText1 = null;
                    }
                    if (_blockText2 != null)
                    {
                        _blockText2.Dispose();
                        _blockText2 = null;
                    }
                    if (_blockPanel != null)
                    {
                        _blockPanel.Dispose();
                        _blockPanel = null;
                    }
                    
                    // All five display handlers are detached before disposing the display, so no
                    // late event reaches a handler whose controls are already nulled.
                    if (_cnxHmiDisplay != null)
                    {
                        _cnxHmiDisplay.NewResult -= HmiDisplay_NewResult;
                        _cnxHmiDisplay.OnlineStateChanged -= HmiDisplay_OnlineStateChanged;
                        _cnxHmiDisplay.ActiveJobChanged -= HmiDisplay_ActiveJobChanged;
                        _cnxHmiDisplay.FrozenStateChanged -= HmiDisplay_FrozenStateChanged;
                        _cnxHmiDisplay.ConnectionStateChanged -= HmiDisplay_ConnectionStateChanged;
                        _cnxHmiDisplay.Dispose();
                        _cnxHmiDisplay = null;
                    }
                    // This handler was attached in InitializeComponent, so it is detached here
                    // rather than in the constructor's wiring.
                    if (comboBox_CameraSelection != null)
                    {
                        comboBox_CameraSelection.SelectedIndexChanged -= comboBox_Camera_SelectedIndexChanged;
                        comboBox_CameraSelection.Dispose();
                        comboBox_CameraSelection = null;
                    }
                    if (listView_Results != null)
                    {
                        listView_Results.Resize -= listView_Results_Resize;

                        listView_Results.Dispose();
                        listView_Results = null;
                    }
                    if (ColumnHeader_Name != null)
                    {
                        ColumnHeader_Name.Dispose();
                        ColumnHeader_Name = null;
                    }
                    if (ColumnHeader_Value != null)
                    {
                        ColumnHeader_Value.Dispose();
                        ColumnHeader_Value = null;
                    }
                    if (menuItem_Close != null)
                    {
                        menuItem_Close.Click -= menuItem_Close_Click;
                        menuItem_Close.Dispose();
                        menuItem_Close = null;
                    }
                    if (menuItem_ViewMode != null)
                    {
                        menuItem_ViewMode.Dispose();
                        menuItem_ViewMode = null;
                    }
                    if (menuItem_ImageAndResults != null)
                    {
                        menuItem_ImageAndResults.Click -= menuItem_ImageAndResults_Click;
                        menuItem_ImageAndResults.Dispose();
                        menuItem_ImageAndResults = null;
                    }
                    if (menuItem_Image != null)
                    {
                        menuItem_Image.Click -= menuItem_Image_Click;
                        menuItem_Image.Dispose();
                        menuItem_Image = null;
                    }
                    if (menuItem_Results != null)
                    {
                        menuItem_Results.Click -= menuItem_Results_Click;
                        menuItem_Results.Dispose();
                        menuItem_Results = null;
                    }
                    if (menuItem_Config != null)
                    {
                        menuItem_Config.Click -= menuItem_Config_Click;
                        menuItem_Config.Dispose();
                        menuItem_Config = null;
                    }
                    if (menuItem_RawData != null)
                    {
                        menuItem_RawData.Click -= menuItem_RawData_Click;
                        menuItem_RawData.Dispose();
                        menuItem_RawData = null;
                    }
                    if (menuItem_Default != null)
                    {
                        menuItem_Default.Click -= menuItem_Default_Click;
                        menuItem_Default.Dispose();
                        menuItem_Default = null;
                    }
                    if (menuItem_Data != null)
                    {
                        menuItem_Data.Dispose();
                        menuItem_Data = null;
                    }
                    if (panel_PlaceHolder != null)
                    {
                        panel_PlaceHolder.Dispose();
                        panel_PlaceHolder = null;
                    }
                    if (led_Running != null)
                    {
                        led_Running.Dispose();
                        led_Running = null;
                    }
                    if (tpsLabel_ActiveJobDisplay != null)
                    {
                        tpsLabel_ActiveJobDisplay.Dispose();
                        tpsLabel_ActiveJobDisplay = null;
                    }
                    if (_cameraPanel != null)
                    {
                        _cameraPanel.Dispose();
                        _cameraPanel = null;
                    }
                    if (_cameraCaption != null)
                    {
                        _cameraCaption.Dispose();
                        _cameraCaption = null;
                    }
                    if (_timePanel != null)
                    {
                        _timePanel.Dispose();
                        _timePanel = null;
                    }
                    if (_timeCaption != null)
                    {
                        _timeCaption.Dispose();
                        _timeCaption = null;
                    }
                    if (_timeLabel != null)
                    {
                        _timeLabel.Dispose();
                        _timeLabel = null;
                    }
                    if (menuItem_Recorder != null)
                    {
                        menuItem_Recorder.Dispose();
                        menuItem_Recorder = null;
                    }
                    if (menuItem_ShowRecorder != null)
                    {
                        menuItem_ShowRecorder.Click -= menuItem_ShowRecorder_Click;
                        menuItem_ShowRecorder.Dispose();
                        menuItem_ShowRecorder = null;
                    }
                    if (menuItem_FreezeRecorder != null)
                    {
                        menuItem_FreezeRecorder.Click -= menuItem_FreezeRecorder_Click;
                        menuItem_FreezeRecorder.Dispose();
                        menuItem_FreezeRecorder = null;
                    }
                    if (menuItem_SaveFilmStrip != null)
                    {
                        menuItem_SaveFilmStrip.Click -= menuItem_SaveFilmStrip_Click;
                        menuItem_SaveFilmStrip.Dispose();
                        menuItem_SaveFilmStrip = null;
                    }
                    if (_dataView != null)
                    {
                        _dataView.Dispose();
                        _dataView = null;
                    }
                    if (_settingsForm != null)
                    {
                        _settingsForm.Dispose();
                        _settingsForm = null;
                    }
                }
            }
            finally
            {
                // Runs in finally, so the base form is disposed even if a child control throws
                // while disposing.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Creates every child control and sets its initial geometry, text and menu tree. The form
        /// is 640x390; the camera and time panels (315x62 each) sit side by side at y=31, and the
        /// content panel at (3,99) is 634x242 and holds the display, the overlay, the raw list and
        /// the data view. Positions set here for the display, list and data view are placeholders
        /// that RedrawLayout overwrites. The main menu order is View, Recorder, Data, Close.
        /// Recorder starts disabled until a connection enables it, and Save starts disabled until
        /// the film strip is frozen.
        /// </summary>
        private void InitializeComponent(bool calledByInstaller)
        {
            comboBox_CameraSelection = new TpsComboBox();
            listView_Results = new TpsListView();
            ColumnHeader_Name = new TpsColumnHeader();
            ColumnHeader_Value = new TpsColumnHeader();
            menuItem_Close = new TpsMenuItem();
            menuItem_ViewMode = new TpsMenuItem();
            menuItem_ImageAndResults = new TpsMenuItem();
            menuItem_Image = new TpsMenuItem();
            menuItem_Results = new TpsMenuItem();

            panel_PlaceHolder = new Panel();

            led_Running = new Led();

            tpsLabel_ActiveJobDisplay = new TpsLabel();

            menuItem_Recorder = new TpsMenuItem();
            menuItem_ShowRecorder = new TpsMenuItem();
            menuItem_FreezeRecorder = new TpsMenuItem();
            menuItem_SaveFilmStrip = new TpsMenuItem();

            _cnxHmiDisplay = new CameraDisplay(calledByInstaller);

            panel_PlaceHolder.SuspendLayout();
            SuspendLayout();

            // _blockPanel
            _blockPanel = new Panel();
            _blockPanel.BackColor = Color.Black;
            _blockPanel.Location = new Point(0,0);
            _blockPanel.Name = "_blockPanel";
            _blockPanel.Size = new Size(317, 242);

            // _blockText1
            _blockText1 = new TpsLabel();
            _blockText1.Size = new Size(310, 30);
            _blockText1.Location = new Point(3, 90);
            _blockText1.BackColor = Color.Black;
            _blockText1.ForeColor = Color.Red;
            _blockText1.TextAlignment = ContentAlignment.TopCenter;
            _blockText1.Font = CONN_BLOCK_SMALL_FONT;
            _blockText1.Multiline = false;
            _blockText1.Text = "";

            // _blockText2
            _blockText2 = new TpsLabel();
            _blockText2.Size = new Size(310, 30);
            _blockText2.Location = new Point(3, 120);
            _blockText2.BackColor = Color.Black;
            _blockText2.ForeColor = Color.Red;
            _blockText2.TextAlignment = ContentAlignment.TopCenter;
            _blockText2.Font = CONN_BLOCK_SMALL_FONT;
            _blockText2.Multiline = false;
            _blockText2.Text = "";

            _blockPanel.Controls.Add(_blockText1);
            _blockPanel.Controls.Add(_blockText2);

            // _cameraCaption
            _cameraCaption = new TpsLabel();
            _cameraCaption.Size = new Size(LABEL_WIDTH, CAPTION_HEIGHT);
            _cameraCaption.Location = new Point(5, 0);
            _cameraCaption.BackColor = Color.White;
            _cameraCaption.ForeColor = CAPTION_COLOR;
            _cameraCaption.TextAlignment = ContentAlignment.TopLeft;
            _cameraCaption.Font = CAPTION_FONT;
            _cameraCaption.Text = ResourceManager.Instance.GetString("OPTIV_TXT_ACTIVE_CAMERA_TITLE");

            // comboBox_CameraSelection
            comboBox_CameraSelection.Font = VALUE_FONT;
            comboBox_CameraSelection.Location = new Point(7, 23);
            comboBox_CameraSelection.Size = new Size(254, 24);
            comboBox_CameraSelection.Text = "";
            comboBox_CameraSelection.SelectedIndexChanged += comboBox_Camera_SelectedIndexChanged;

            // led_Running
            led_Running.Font = TpsFont.Font12b;
            led_Running.IndeterminateImage = null;
            led_Running.Location = new Point(269, CAPTION_HEIGHT);
            led_Running.OffImage = null;
            led_Running.OnImage = null;
            led_Running.Size = new Size(35, 36);
            led_Running.TabIndex = 13;
            led_Running.Text = "";

            // _cameraPanel
            _cameraPanel = new Panel();
            _cameraPanel.BackColor = Color.White;
            _cameraPanel.Location = new Point(3, 31);
            _cameraPanel.Name = "_cameraPanel";
            _cameraPanel.Size = new Size(315, 62);
            _cameraPanel.Controls.Add(_cameraCaption);
            _cameraPanel.Controls.Add(led_Running);
            _cameraPanel.Controls.Add(comboBox_CameraSelection);

            // _timeCaption
            _timeCaption = new TpsLabel();
            _timeCaption.Size = new Size(LABEL_WIDTH, CAPTION_HEIGHT);
            _timeCaption.Location = new Point(5, 0);
            _timeCaption.BackColor = Color.White;
            _timeCaption.ForeColor = CAPTION_COLOR;
            _timeCaption.TextAlignment = ContentAlignment.TopLeft;
            _timeCaption.Font = CAPTION_FONT;

            _timeLabel = new TpsLabel();
            _timeLabel.Size = new Size(_cameraPanel.Width -10, _cameraPanel.Height - CAPTION_HEIGHT);
            _timeLabel.Location = new Point(5, CAPTION_HEIGHT);
            _timeLabel.BackColor = Color.White;
            _timeLabel.ForeColor = Color.Black;
            _timeLabel.TextAlignment = ContentAlignment.TopLeft;
            _timeLabel.Font = VALUE_FONT;

            _timeLabel.Text = string.Empty;

            _timePanel = new Panel();
            _timePanel.BackColor = Color.White;
            _timePanel.Location = new Point(323, 31);
            _timePanel.Name = "_timePanel";
            _timePanel.Size = new Size(315, 62);
            _timePanel.Controls.Add(_timeLabel);
            _timePanel.Controls.Add(_timeCaption);


            // listView_Results
            listView_Results.Columns.Add(ColumnHeader_Name);
            listView_Results.Columns.Add(ColumnHeader_Value);
            listView_Results.Font = TpsFont.Font12b;
            listView_Results.HeaderStyle = ColumnHeaderStyle.Clickable;
            listView_Results.Location = new Point(89, -64);
            listView_Results.Size = new Size(59, 58);
            listView_Results.Sorting = TpsSortOrder.None;
            listView_Results.TabIndex = 11;
            listView_Results.TopItemIndex = 0;
            listView_Results.View = View.Details;

            _dataView = new TpsControl_RapidDataView(this);
            _dataView.Location = new Point(320, 0);
            _dataView.Size = new Size(310, 240);


            // ColumnHeader_Name
            ColumnHeader_Name.HeaderSorter = null;
            ColumnHeader_Name.Text = ResourceManager.Instance.GetString("OPTIV_TXT_NAME");
            ColumnHeader_Name.TextAlign = HorizontalAlignment.Left;
            ColumnHeader_Name.Width = 100;
            // ColumnHeader_Value
            ColumnHeader_Value.HeaderSorter = null;
            ColumnHeader_Value.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VALUE");
            ColumnHeader_Value.TextAlign = HorizontalAlignment.Center;
            ColumnHeader_Value.Width = 100;

            // menuItem_Close
            menuItem_Close.Checked = false;
            menuItem_Close.DockToRight = true;
            menuItem_Close.Enabled = true;
            menuItem_Close.Image = null;
            menuItem_Close.ImageSelected = null;
            menuItem_Close.Index = 2;
            menuItem_Close.Pressed = false;
            menuItem_Close.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CLOSE");
            menuItem_Close.Width = 128;
            // menuItem_ViewMode
            menuItem_ViewMode.Checked = false;
            menuItem_ViewMode.DockToRight = false;
            menuItem_ViewMode.Enabled = true;
            menuItem_ViewMode.Image = null;
            menuItem_ViewMode.ImageSelected = null;
            menuItem_ViewMode.Index = 0;
            menuItem_ViewMode.MenuItems.Add(menuItem_ImageAndResults);
            menuItem_ViewMode.MenuItems.Add(menuItem_Image);
            menuItem_ViewMode.MenuItems.Add(menuItem_Results);
            menuItem_ViewMode.Pressed = false;
            menuItem_ViewMode.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW");
            menuItem_ViewMode.Width = 128;
            // menuItem_ImageAndResults
            menuItem_ImageAndResults.Checked = true;
            menuItem_ImageAndResults.DockToRight = false;
            menuItem_ImageAndResults.Enabled = true;
            menuItem_ImageAndResults.Image = null;
            menuItem_ImageAndResults.ImageSelected = null;
            menuItem_ImageAndResults.Index = 0;
            menuItem_ImageAndResults.Pressed = false;
            menuItem_ImageAndResults.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW_MODE_IMAGE_RESULTS");
            menuItem_ImageAndResults.Width = 128;
            // menuItem_Image
            menuItem_Image.Checked = false;
            menuItem_Image.DockToRight = false;
            menuItem_Image.Enabled = true;
            menuItem_Image.Image = null;
            menuItem_Image.ImageSelected = null;
            menuItem_Image.Index = 1;
            menuItem_Image.Pressed = false;
            menuItem_Image.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW_MODE_IMAGE");
            menuItem_Image.Width = 128;
            // menuItem_Results
            menuItem_Results.Checked = false;
            menuItem_Results.DockToRight = false;
            menuItem_Results.Enabled = true;
            menuItem_Results.Image = null;
            menuItem_Results.ImageSelected = null;
            menuItem_Results.Index = 2;
            menuItem_Results.Pressed = false;
            menuItem_Results.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW_MODE_RESULTS");
            menuItem_Results.Width = 128;

            // panel_PlaceHolder
            panel_PlaceHolder.Controls.Add(_cnxHmiDisplay);
            panel_PlaceHolder.Controls.Add(_blockPanel);
            panel_PlaceHolder.Controls.Add(listView_Results);
            panel_PlaceHolder.Controls.Add(_dataView);
            panel_PlaceHolder.Location = new Point(3, 99);
            panel_PlaceHolder.Name = "panel_PlaceHolder";
            panel_PlaceHolder.Size = new Size(634, 242);

            // tpsLabel_ActiveJobDisplay
            tpsLabel_ActiveJobDisplay.Font = TpsFont.Font12b;
            tpsLabel_ActiveJobDisplay.Location = new Point(11,23);
            tpsLabel_ActiveJobDisplay.Size = new Size(301, 24);
            tpsLabel_ActiveJobDisplay.TabIndex = 15;
            tpsLabel_ActiveJobDisplay.TextAlignment = ContentAlignment.TopLeft;
            tpsLabel_ActiveJobDisplay.Title = "N/A";

            // menuItem_Recorder
            menuItem_Recorder.Checked = false;
            menuItem_Recorder.DockToRight = false;
            menuItem_Recorder.Enabled = false;
            menuItem_Recorder.Image = null;
            menuItem_Recorder.ImageSelected = null;
            menuItem_Recorder.Index = 1;
            menuItem_Recorder.MenuItems.Add(menuItem_ShowRecorder);
            menuItem_Recorder.MenuItems.Add(menuItem_FreezeRecorder);
            menuItem_Recorder.MenuItems.Add(menuItem_SaveFilmStrip);
            menuItem_Recorder.Pressed = false;
            menuItem_Recorder.Text = ResourceManager.Instance.GetString("OPTIV_TXT_RECORDER");
            menuItem_Recorder.Width = 128;
            // menuItem_ShowRecorder
            menuItem_ShowRecorder.Checked = false;
            menuItem_ShowRecorder.DockToRight = false;
            menuItem_ShowRecorder.Enabled = true;
            menuItem_ShowRecorder.Image = null;
            menuItem_ShowRecorder.ImageSelected = null;
            menuItem_ShowRecorder.Index = 0;
            menuItem_ShowRecorder.Pressed = false;
            menuItem_ShowRecorder.Text = ResourceManager.Instance.GetString("OPTIV_TXT_SHOW");
            menuItem_ShowRecorder.Width = 128;
            // menuItem_FreezeRecorder
            menuItem_FreezeRecorder.Checked = false;
            menuItem_FreezeRecorder.DockToRight = false;
            menuItem_FreezeRecorder.Enabled = true;
            menuItem_FreezeRecorder.Image = null;
            menuItem_FreezeRecorder.ImageSelected = null;
            menuItem_FreezeRecorder.Index = 1;
            menuItem_FreezeRecorder.Pressed = false;
            menuItem_FreezeRecorder.Text = ResourceManager.Instance.GetString("OPTIV_TXT_FREEZE");
            menuItem_FreezeRecorder.Width = 128;
            // menuItem_SaveFilmStrip
            menuItem_SaveFilmStrip.Checked = false;
            menuItem_SaveFilmStrip.DockToRight = false;
            menuItem_SaveFilmStrip.Enabled = false;
            menuItem_SaveFilmStrip.Image = null;
            menuItem_SaveFilmStrip.ImageSelected = null;
            menuItem_SaveFilmStrip.Index = 2;
            menuItem_SaveFilmStrip.Pressed = false;
            menuItem_SaveFilmStrip.Text = ResourceManager.Instance.GetString("OPTIV_TXT_SAVE");
            menuItem_SaveFilmStrip.Width = 128;
            // menuItem_Config
            menuItem_Config = new TpsMenuItem();
            menuItem_Config.Checked = false;
            menuItem_Config.DockToRight = true;
            menuItem_Config.Enabled = true;
            menuItem_Config.Image = null;
            menuItem_Config.ImageSelected = null;
            menuItem_Config.Index = 4;
            menuItem_Config.Pressed = false;
            menuItem_Config.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CONFIG");
            menuItem_Config.Width = 128;
            // menuItem_RawData
            menuItem_RawData = new TpsMenuItem();
            menuItem_RawData.Checked = false;
            menuItem_RawData.DockToRight = true;
            menuItem_RawData.Enabled = true;
            menuItem_RawData.Image = null;
            menuItem_RawData.ImageSelected = null;
            menuItem_RawData.Index = 3;
            menuItem_RawData.Pressed = false;
            menuItem_RawData.Text = ResourceManager.Instance.GetString("OPTIV_TXT_RESULT_CAMERA_DATA");
            menuItem_RawData.Width = 128;
            // menuItem_Default
            menuItem_Default = new TpsMenuItem();
            menuItem_Default.Checked = false;
            menuItem_Default.DockToRight = true;
            menuItem_Default.Enabled = true;
            menuItem_Default.Image = null;
            menuItem_Default.ImageSelected = null;
            menuItem_Default.Index = 2;
            menuItem_Default.Pressed = false;
            menuItem_Default.Text = ResourceManager.Instance.GetString("OPTIV_TXT_DEFAULT");
            menuItem_Default.Width = 128;
            // menuItem_Data
            menuItem_Data = new TpsMenuItem();
            menuItem_Data.Checked = false;
            menuItem_Data.DockToRight = false;
            menuItem_Data.Enabled = true;
            menuItem_Data.Image = null;
            menuItem_Data.ImageSelected = null;
            menuItem_Data.Index = 0;
            menuItem_Data.MenuItems.Add(menuItem_Config);
            menuItem_Data.MenuItems.Add(menuItem_RawData);
            menuItem_Data.MenuItems.Add(menuItem_Default);
            menuItem_Data.Pressed = false;
            menuItem_Data.Text = ResourceManager.Instance.GetString("OPTIV_TXT_DATA");
            menuItem_Data.Width = 128;

            _cnxHmiDisplay.AutoConnectString = "";
            _cnxHmiDisplay.Location = new Point(32, 31);
            _cnxHmiDisplay.Name = "_cnxHmiDisplay";
            _cnxHmiDisplay.Size = new Size(83, 58);
            _cnxHmiDisplay.TabIndex = 2;
            _cnxHmiDisplay.Text = "_cnxHmiDisplay";
            _cnxHmiDisplay.ConnectionStateChanged += HmiDisplay_ConnectionStateChanged;

            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(panel_PlaceHolder);
            Controls.Add(_cameraPanel);
            Controls.Add(_timePanel);
            MainMenu.MenuItems.Add(menuItem_ViewMode);
            MainMenu.MenuItems.Add(menuItem_Recorder);
            MainMenu.MenuItems.Add(menuItem_Data);
            MainMenu.MenuItems.Add(menuItem_Close);
            Size = new Size(640, 390);
            Text = ResourceManager.Instance.GetString("OPTIV_TXT_OPERATOR_VIEW_TITLE");
            panel_PlaceHolder.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Name of the camera on the live connection. OnConnected sets it and DisableJob clears it;
        /// the selection handler compares it with the picked camera to decide whether to reconnect.
        /// </summary>
        public string CurrentCamera { get; set; }

        /// <summary>
        /// Backing field, read directly by SetConfigState and UpdateCameraList.
        /// </summary>
        private string _currentJob;
        /// <summary>
        /// Setting the job relabels the combo box on the UI thread. Each item's text is first reset
        /// to its CameraInfo.ToString(); then, for a non-empty job, only the selected item gets " -
        /// (job)" appended. For example, job "Check" gives the selected entry its camera text
        /// followed by " - (Check)", while null or empty leaves every entry without a suffix. The
        /// Config menu state is then updated.
        /// </summary>
        public string CurrentJob
        {
            get { return _currentJob; }
            set
            {
                _currentJob = value;
                // Invoke blocks the caller until the UI thread has run the delegate, because the
                // setter is also reached from display and state handlers.
                Invoke(new EventHandler(delegate
                    {
                        foreach(ComboBoxItem item in comboBox_CameraSelection.Items)
                        {
                            // I need to keep the text up to date, because comboBox_CameraSelection.Invalidate();
                            // will redraw the entire list, and not just the selected item, so it will not update
                            // all what we need, and I cannot call the selected item text as the combobox uses
                            // that as a filter string, so after you trigger this event, the list will only have
                            // one item,

                            item.Text = (item.Value as CameraInfo).ToString();
                        }

                        // No suffix is added for a null or empty job, so disconnecting leaves
                        // plain labels.
                        if(!string.IsNullOrEmpty(_currentJob))
                        {
                            ComboBoxItem selected = (comboBox_CameraSelection.SelectedItem as ComboBoxItem);
                            if(selected != null)
                            {
                                selected.Text += String.Format(" - ({0})", _currentJob);
                            }
                        }

                        // Config depends on the job that was just set, so it is re-evaluated here.
                        SetConfigState();
                        comboBox_CameraSelection.Invalidate();
                    }
                ));
            }
        }

        /// <summary>
        /// Internal access to the data view for other code in the assembly.
        /// </summary>
        internal TpsControl_RapidDataView RapidDataView
        {
            get { return _dataView; }
        }

        /// <summary>
        /// Raised by the CameraNetworkHelper singleton; it is moved to the UI thread before the
        /// combo box is touched.
        /// </summary>
        void ConnectedCamerasChanged(object sender, EventArgs e)
        {
            Invoke(new EventHandler(ConnectedCamerasChangedEx));
        }

        /// <summary>
        /// Relabels the entries by connected state and repaints; failures are traced.
        /// </summary>
        void ConnectedCamerasChangedEx(object sender, EventArgs e)
        {
            try
            {
                UpdateCameraList();
                comboBox_CameraSelection.Invalidate();
            }
            catch(Exception ex)
            {
                NetTrace.Write(ex.ToString());
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. A new inspection count moves the "latest time"
        /// label forward, then the raw result list is rebuilt when raw data is on, and the form is
        /// repainted.
        /// </summary>
        void HmiDisplay_NewResult(object sender, EventArgs e)
        {
            Invoke(new EventHandler(delegate
            {
                try
                {
                    // Without the camera service the delegate returns here, which also skips the
                    // raw data refresh and the Invalidate below.
                    var insight = (CvsInSight)_cnxHmiDisplay.GetService(typeof(CvsInSight));
                    if (insight == null)
                        return;

                    if (insight.Results != null)
                    {
                        // Results flagged as coming from the queue never move the timestamp, but
                        // they still reach the raw data refresh.
                        if (insight.Results.ResultsFromQueue == false)
                        {
                            object val = null;
                            // A failed tag read is traced and leaves val null, so the time label
                            // keeps its old value.
                            try { val = _cnxHmiDisplay.ResultsService.GetValue("Job.Inspection_Count"); }
                            catch { NetTrace.Write("Failed to get value for tag: 'Job.Inspection_Count'\n"); val = null; }
                            if (val != null)
                            {
                                // A value that cannot convert to an int throws into the outer
                                // catch, which also skips the raw data refresh for this result.
                                int count = Convert.ToInt32(val);
                                // The timestamp moves on only when the camera's inspection count
                                // goes up. Repeated or re-sent results with the same or a lower
                                // count leave the shown time unchanged; each connection starts
                                // counting again (OnConnected).
                                if (_lastInspectionCount < count)
                                {
                                    _lastInspectionCount = count;
                                    // A new anchor is taken on the first counted result, or after
                                    // TickCount has wrapped below the stored tick value. The
                                    // controller clock is then read once, and later times are
                                    // derived from tick differences only.
                                    if (_startTime == DateTime.MinValue || Environment.TickCount < _startTicks)
                                    {
                                        // A Controller instance is created just for reading its
                                        // clock and is disposed right after.
                                        using (var c = new Controller())
                                        {
                                            _startTime = c.DateTime;
                                            _startTicks = Environment.TickCount;
                                        }
                                    }
                                    // Example: anchored at 10:00:00.0 with tick 5000, a result at
                                    // tick 7350 adds 2350 ms and shows 10:00:02.3; the "f"
                                    // specifier shows tenths and cuts off the rest.
                                    DateTime time = _startTime.AddMilliseconds(Environment.TickCount - _startTicks);
                                    _timeLabel.Text = time.ToString("yyyy-MM-dd HH:mm:ss.f");
                                }
                            }
                        }
                    }
                    // Runs whether or not the timestamp changed.
                    if (_rawDataEnabled)
                    {
                        ProcessRawData();
                    }
                }
                catch(Exception ex)
                {
                    NetTrace.Write(ex.ToString());
                }
                // Repaints the whole form after each result, even when reading the result failed.
                Invalidate();
            }));
        }

        /// <summary>
        /// Connection state changes are handled on the UI thread.
        /// </summary>
        void HmiDisplay_ConnectionStateChanged(object sender, EventArgs e)
        {
            Invoke(new EventHandler(HmiDisplay_ConnectionStateChangedEx));
        }

        /// <summary>
        /// Maps each connection state to the overlay, the control enabling and the camera/job
        /// state. UNKNOWN hides the overlay and disables controls. DISCONNECTED shows "not
        /// connected", disables controls and clears camera and job. CONNECTING and LOGGINGON show
        /// "connecting" with the camera name. CONNECTED hides the overlay, records camera and job,
        /// and enables controls. Any other state hides the overlay and clears camera and job
        /// without changing the controls.
        /// </summary>
        void HmiDisplay_ConnectionStateChangedEx(object sender, EventArgs e)
        {
            try
            {
                NetTrace.Write(String.Format("TpsForm_Operator::HmiDisplay_ConnectionStateChanged: State: {0} [{1}]\n", _cnxHmiDisplay.ConnectionState, Environment.TickCount));
                // The camera network state is refreshed on every transition, so the combo box
                // labels can follow connects and drops.
                CameraNetworkHelper.Instance.Refresh();

                CameraInfo selectedCam;
                switch (_cnxHmiDisplay.ConnectionState)
                {
                    case CnxConnectionState.UNKNOWN:
                        HideConnBlock();
                        EnableControls(false);
                        break;
                    case CnxConnectionState.DISCONNECTED:
                        ShowConnBlock(_notConnected_Message, string.Empty);
                        EnableControls(false);
                        OnDisconnected();
                        break;
                    case CnxConnectionState.CONNECTING:
                        selectedCam = comboBox_CameraSelection.SelectedValue as CameraInfo;
                        // With no camera selected, only the "not connected" text is shown, and the
                        // controls keep their current state.
                        if (selectedCam == null)
                        {
                            ShowConnBlock(_notConnected_Message, string.Empty);
                        }
                        else
                        {
                            ShowConnBlock(_connecting_Message, selectedCam.Name);
                            EnableControls(false);
                        }
                        break;
                    case CnxConnectionState.CONNECTED:
                        // OnConnected must run before EnableControls, which reads the active job
                        // name from ChangeJobService. An exception anywhere here is traced and
                        // skips the final Invalidate.
                        HideConnBlock();

                        OnConnected();

                        EnableControls(true);
                        break;
                    case CnxConnectionState.LOGGINGON:
                        selectedCam = comboBox_CameraSelection.SelectedValue as CameraInfo;
                        if (selectedCam == null)
                        {
                            ShowConnBlock(_notConnected_Message, string.Empty);
                        }
                        else
                        {
                            ShowConnBlock(_connecting_Message, selectedCam.Name);
                            EnableControls(false);

                            // Only traced; no logon prompt is raised from here.
                            NetTrace.Write("TpsForm_Operator::HmiDisplay_ConnectionStateChanged: Operator needs to log on: " + _cnxHmiDisplay.LogonService.OperatorNeedsToLogOn + "\n");
                        }
                        break;
                    // Any other state hides the overlay and clears camera and job, but leaves the
                    // controls as they are.
                    default:
                        HideConnBlock();
                        OnDisconnected();
                        break;
                }

                Invalidate();
            }
            catch(Exception ex)
            {
                NetTrace.Write(ex.ToString());
            }
        }

        /// <summary>
        /// The camera is disconnected before the form closes.
        /// </summary>
        void menuItem_Close_Click(object sender, EventArgs e)
        {
            _cnxHmiDisplay.Disconnect();
            CloseMe();
        }

        /// <summary>
        /// The three view items act as radio buttons: each handler checks its own item, unchecks
        /// the other two, stores the mode and rebuilds the layout.
        /// </summary>
        void menuItem_ImageAndResults_Click(object sender, EventArgs e)
        {
            menuItem_ImageAndResults.Checked = true;
            menuItem_Image.Checked = false;
            menuItem_Results.Checked = false;
            _currentViewMode = ViewMode.ImageAndResults;
            RedrawLayout();
        }

        void menuItem_Image_Click(object sender, EventArgs e)
        {
            menuItem_Image.Checked = true;
            menuItem_ImageAndResults.Checked = false;
            menuItem_Results.Checked = false;
            _currentViewMode = ViewMode.Image;
            RedrawLayout();
        }

        void menuItem_Results_Click(object sender, EventArgs e)
        {
            menuItem_Results.Checked = true;
            menuItem_ImageAndResults.Checked = false;
            menuItem_Image.Checked = false;
            _currentViewMode = ViewMode.Results;
            RedrawLayout();
        }

        /// <summary>
        /// A fresh settings form is built on every click, after disposing the previous one; the
        /// form is refreshed once ShowMe returns.
        /// </summary>
        void menuItem_Config_Click(object sender, EventArgs e)
        {
            if (_settingsForm != null)
            {
                _settingsForm.Dispose();
                _settingsForm = null;
            }
            _settingsForm = new TpsForm_DataSettings(this);
            _settingsForm.ShowMe(this);
            this.Refresh();
        }

        /// <summary>
        /// Flips raw mode, mirrors it in the menu check, and swaps the list and the data view.
        /// </summary>
        void menuItem_RawData_Click(object sender, EventArgs e)
        {
            _rawDataEnabled = !_rawDataEnabled;
            menuItem_RawData.Checked = _rawDataEnabled;
            ShowDataView();
        }

        /// <summary>
        /// Reloads the data view with the default item set or the current job's items, then
        /// re-checks Config, which stays enabled in default mode even without a job.
        /// </summary>
        void menuItem_Default_Click(object sender, EventArgs e)
        {
            DefaultModeActive = !DefaultModeActive;

            menuItem_Default.Checked = DefaultModeActive;

            _dataView.UpdateItems(CurrentCamera, (DefaultModeActive ? ViewItems.DEFAULT_DATA : CurrentJob));
            SetConfigState();
        }

        /// <summary>
        /// Picking a different camera starts a connection. Picking the same camera again, or an
        /// item without a CameraInfo value, only re-reads the active job name, which relabels the
        /// entries. Example: with CurrentCamera "A", choosing "B" calls Connect; choosing "A"
        /// re-reads the job.
        /// </summary>
        void comboBox_Camera_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var cam = comboBox_CameraSelection.SelectedValue as CameraInfo;

                // CurrentCamera is only updated once the connection reaches CONNECTED, so repeated
                // picks of a camera still connecting count as a change.
                if (cam != null && CurrentCamera != cam.Name)
                {
                    Connect(false);
                }
                else if (_cnxHmiDisplay != null && _cnxHmiDisplay.ChangeJobService != null)
                {
                    CurrentJob = _cnxHmiDisplay.ChangeJobService.ActiveJobName;
                }
            }
            catch (Exception ex)
            {
                NetTrace.Write(ex.ToString());
            }
        }

        /// <summary>
        /// Fixed column widths per mode. ImageAndResults uses 200 + 117 = 317, half of the 634
        /// panel; Results uses 454 + 180 = 634. In Image mode the list width is split evenly. With
        /// two columns the loop runs twice and sets the same values.
        /// </summary>
        void listView_Results_Resize(object sender, EventArgs e)
        {
            foreach (TpsColumnHeader col in listView_Results.Columns)
            {
                if (_currentViewMode == ViewMode.ImageAndResults)
                {
                    ColumnHeader_Name.Width = 200;
                    ColumnHeader_Value.Width = 117;
                    continue;
                }
                if (_currentViewMode == ViewMode.Results)
                {
                    ColumnHeader_Name.Width = 454;
                    ColumnHeader_Value.Width = 180;
                    continue;
                }
                col.Width = listView_Results.Width / listView_Results.Columns.Count;
            }
        }

        /// <summary>
        /// Keeps the combo box label and the data view in step with a job change made on the
        /// camera.
        /// </summary>
        void HmiDisplay_ActiveJobChanged(object sender, EventArgs e)
        {
            CurrentJob = _cnxHmiDisplay.ChangeJobService.ActiveJobName;
            _dataView.UpdateItems(CurrentCamera, CurrentJob);
            _dataView.Invalidate();
        }

        /// <summary>
        /// Only TRUE lights the LED; FALSE and any other condition turn it off. A missing display
        /// or service leaves the LED unchanged.
        /// </summary>
        void HmiDisplay_OnlineStateChanged(object sender, EventArgs e)
        {
            if (_cnxHmiDisplay != null && _cnxHmiDisplay.OnlineOfflineService != null)
            {
                switch (_cnxHmiDisplay.OnlineOfflineService.IsOnline)
                {
                    case CnxCondition.TRUE:
                        led_Running.Value = true;
                        break;
                    case CnxCondition.FALSE:
                        led_Running.Value = false;
                        break;
                    default:
                        led_Running.Value = false;
                        break;
                }
            }

        }

        /// <summary>
        /// The freeze check and the Save item follow the camera's frozen state; Save is usable only
        /// while frozen.
        /// </summary>
        void HmiDisplay_FrozenStateChanged(object sender, EventArgs e)
        {
            if (_cnxHmiDisplay.FilmStripService != null)
            {
                menuItem_FreezeRecorder.Checked = _cnxHmiDisplay.FilmStripService.IsFrozen;
                menuItem_SaveFilmStrip.Enabled = _cnxHmiDisplay.FilmStripService.IsFrozen;
            }
        }

        /// <summary>
        /// The check mark flips even without a film strip service; the display is asked to show or
        /// hide the strip only when the service exists.
        /// </summary>
        void menuItem_ShowRecorder_Click(object sender, EventArgs e)
        {
            menuItem_ShowRecorder.Checked = !menuItem_ShowRecorder.Checked;
            if (_cnxHmiDisplay.FilmStripService != null)
            {
                _cnxHmiDisplay.DoShowFilmstrip(menuItem_ShowRecorder.Checked);
            }
        }

        /// <summary>
        /// Toggles the freeze, then reads the state back rather than assuming the toggle succeeded.
        /// </summary>
        void menuItem_FreezeRecorder_Click(object sender, EventArgs e)
        {
            if (_cnxHmiDisplay.FilmStripService != null)
            {
                _cnxHmiDisplay.FilmStripService.DoToggleFreezeAction();
                menuItem_FreezeRecorder.Checked = _cnxHmiDisplay.FilmStripService.IsFrozen;
                menuItem_SaveFilmStrip.Enabled = _cnxHmiDisplay.FilmStripService.IsFrozen;
            }
        }

        /// <summary>
        /// Saves only while the strip is frozen. A false result or an exception from SaveFilmStrip
        /// shows the same failure message box.
        /// </summary>
        void menuItem_SaveFilmStrip_Click(object sender, EventArgs e)
        {
            if (_cnxHmiDisplay.FilmStripService != null)
            {
                if (_cnxHmiDisplay.FilmStripService.IsFrozen)
                {
                    bool result = false;

                    try
                    {
                        result = _cnxHmiDisplay.SaveFilmStrip();
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        NetTrace.Write(ex.ToString());
                    }

                    if (result == false)
                    {
                        GTPUMessageBox.Show(
                            this,
                            null,
                            ResourceManager.Instance.GetString("OPTIV_TXT_SAVE_IMAGE_FAILED"),
                            ResourceManager.Instance.GetString("OPTIV_TXT_SAVE_IMAGE_TITLE"),
                            System.Windows.Forms.MessageBoxIcon.Exclamation,
                            System.Windows.Forms.MessageBoxButtons.OK
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Connects to the selected camera unless a connection is already live or in progress; the
        /// connection is not forced.
        /// </summary>
        internal void ConnectCamera()
        {
            try
            {
                if (_cnxHmiDisplay != null)
                {
                    if ((_cnxHmiDisplay.ConnectionState != CnxConnectionState.CONNECTED) &&
                        (_cnxHmiDisplay.ConnectionState != CnxConnectionState.CONNECTING)
                    )
                    {
                        Connect(false);
                    }
                }
            }
            catch (Exception e)
            {
                NetTrace.Write(e.ToString());
            }
        }

        /// <summary>
        /// Disconnects only a live or pending connection; other states are left alone.
        /// </summary>
        internal void DisconnectCamera()
        {
            try
            {
                if (_cnxHmiDisplay != null)
                {
                    if ((_cnxHmiDisplay.ConnectionState == CnxConnectionState.CONNECTED) ||
                        (_cnxHmiDisplay.ConnectionState == CnxConnectionState.CONNECTING)
                    )
                    {
                        _cnxHmiDisplay.Disconnect();
                    }
                }
            }
            catch (Exception e)
            {
                NetTrace.Write(e.ToString());
            }
        }

        /// <summary>
        /// Null or empty texts become empty lines. The overlay then takes the display's current
        /// size and position and is raised above it, so it covers the image exactly in either view
        /// mode.
        /// </summary>
        private void ShowConnBlock(string text1, string text2)
        {
            if (!string.IsNullOrEmpty(text1))
            {
                _blockText1.Text = text1;
            }
            else
            {
                _blockText1.Text = string.Empty;
            }
            if (!string.IsNullOrEmpty(text2))
            {
                _blockText2.Text = text2;
            }
            else
            {
                _blockText2.Text = string.Empty;
            }

            _blockPanel.Size = _cnxHmiDisplay.Size;
            _blockPanel.Location = _cnxHmiDisplay.Location;
            _blockPanel.BringToFront();
            _blockPanel.Visible = true;
        }

        /// <summary>
        /// Sending the overlay to the back as well as hiding it lets RedrawLayout raise the display
        /// safely.
        /// </summary>
        private void HideConnBlock()
        {
            _blockPanel.SendToBack();
            _blockPanel.Visible = false;
        }

        /// <summary>
        /// Config is enabled in default mode or whenever a job name is known, and disabled when
        /// there is no job and default mode is off.
        /// </summary>
        private void SetConfigState()
        {
            if (DefaultModeActive)
            {
                menuItem_Config.Enabled = true;
                return;
            }

            if (string.IsNullOrEmpty(_currentJob))
            {
                // Settings button disable if job is invalid
                menuItem_Config.Enabled = false;
                return;
            }
            menuItem_Config.Enabled = true;
        }

        /// <summary>
        /// Reads the current results into the list, then acknowledges the update to the camera
        /// service. Without that service nothing is read and only a trace is written.
        /// </summary>
        private void ProcessRawData()
        {
            var updateService = (ICnxUpdateControl)_cnxHmiDisplay.GetService(typeof(ICnxUpdateControl));
            if (updateService != null)
            {
                GetNewResults();
                updateService.AcceptUpdate();
                return;
            }

            NetTrace.Write("TpsForm_Operator::ProcessRawData: updateControlService == null\n");
        }

        /// <summary>
        /// Raw mode hides the data view, raises the list, asks the camera for an update and fills
        /// the list at once. Otherwise the list is hidden and the data view is rearranged, shown
        /// and raised. Failures are traced.
        /// </summary>
        private void ShowDataView()
        {
            try
            {
                if (_rawDataEnabled)
                {
                    _dataView.Visible = false;

                    listView_Results.Visible = true;
                    listView_Results.BringToFront();

                    var updateService = (ICnxUpdateControl)_cnxHmiDisplay.GetService(typeof(ICnxUpdateControl));
                    if (updateService != null)
                    {
                        updateService.RequestUpdate();
                        ProcessRawData();
                    }
                }
                else
                {
                    listView_Results.Visible = false;

                    _dataView.RearrangePages();
                    _dataView.Visible = true;
                    _dataView.BringToFront();
                }
            }
            catch(Exception ex)
            {
                NetTrace.Write(ex.ToString());
            }
        }

        /// <summary>
        /// Overwrites several texts set in InitializeComponent. The column headers use different
        /// resource keys here, so these values win, and the time caption gets its text only here.
        /// </summary>
        private void InitializeFromResources()
        {
            _notANumber = ResourceManager.Instance.GetString("OPTIV_TXT_NOT_A_NUMBER");
   
            _cameraCaption.Text = ResourceManager.Instance.GetString("OPTIV_TXT_ACTIVE_CAMERA_TITLE");
            _timeCaption.Text = ResourceManager.Instance.GetString("OPTIV_TXT_LATEST_TIME_TITLE");

            menuItem_Image.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW_MODE_IMAGE");
            menuItem_Results.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW_MODE_RESULTS");
            menuItem_ImageAndResults.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW_MODE_IMAGE_RESULTS");
            menuItem_ViewMode.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW");

            ColumnHeader_Name.Text = ResourceManager.Instance.GetString("OPTIV_TXT_RESULT_TABLE_HEADER_NAME");
            ColumnHeader_Value.Text = ResourceManager.Instance.GetString("OPTIV_TXT_RESULT_TABLE_HEADER_VALUE");

            _notConnected_Message = ResourceManager.Instance.GetString("OPTIV_TXT_NOT_CONNECTED");
            _connecting_Message = ResourceManager.Instance.GetString("OPTIV_TXT_CONNECTING_TO");
            _connectionFailed_Message = ResourceManager.Instance.GetString("OPTIV_TXT_CONNECTING_FAILURE");
            _connectionInvalid_Message = ResourceManager.Instance.GetString("OPTIV_TXT_CONNECTION_INVALID");
            _connectionLost_Message = ResourceManager.Instance.GetString("OPTIV_TXT_CONNECTION_LOST");
        }

        /// <summary>
        /// Rebuilds the combo box from the configured cameras, showing bare names. Each CameraInfo
        /// takes the IP address of the connected camera with the same name; if several match, the
        /// last one wins. The first entry is then selected.
        /// </summary>
        private void PopulateCameraList()
        {
            comboBox_CameraSelection.Items.Clear();

            foreach (var cam in CameraNetworkHelper.Instance.ConfiguredCameras)
            {
                var item = new ComboBoxItem();
                item.Text = cam.Name;
                item.Value = cam;

                // make sure we update the IPAddress we have
                CameraNetworkHelper.Instance.ConnectedCameras.ForEach(delegate(CameraInfo x)
                {
                    if (x.Name == cam.Name)
                    {
                        cam.IPAddress = x.IPAddress;
                    }
                });

                comboBox_CameraSelection.Items.Add(item);
            }

            if (comboBox_CameraSelection.Items.Count > 0)
            {
                comboBox_CameraSelection.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Relabels the entries without rebuilding the list. A camera not reported connected
        /// becomes "(Name - Disconnected)"; the selected one with a known job becomes "Name -
        /// (Job)"; any other becomes just "Name". Example: selected "Cam1" connected with job
        /// "Check" gives "Cam1 - (Check)".
        /// </summary>
        private void UpdateCameraList()
        {
            List<string> connected = new List<string>();
            CameraNetworkHelper.Instance.ConnectedCameras.ForEach(delegate(CameraInfo x)
            {
                if (x.Connected == true)
                {
                    connected.Add(x.Name);
                }
            });
            foreach (ComboBoxItem item in comboBox_CameraSelection.Items)
            {
                string name = (item.Value as CameraInfo).Name;
                // Names are matched by exact, case-sensitive string equality.
                if (!connected.Contains(name))
                {
                    item.Text = String.Format("({0} - Disconnected)", name);
                }
                else if (!string.IsNullOrEmpty(CurrentJob) && item == comboBox_CameraSelection.SelectedItem)
                {
                    // Only the selected camera gets the current job name appended, as in the
                    // CurrentJob setter.
                    item.Text = String.Format("{0} - ({1})", name, _currentJob);
                }
                else
                {
                    item.Text = name;
                }
            }
        }

        /// <summary>
        /// Does nothing when nothing is selected or the selection carries no CameraInfo;
        /// forceConnect is passed to the display unchanged.
        /// </summary>
        private void Connect(bool forceConnect)
        {
            if (comboBox_CameraSelection.SelectedItem != null)
            {
                var cam = comboBox_CameraSelection.SelectedValue as CameraInfo;
                if (cam == null)
                {
                    return;
                }
                _cnxHmiDisplay.Connect(cam, forceConnect);
            }
        }

        /// <summary>
        /// Called for the CONNECTED state. It resets the inspection counter, takes the result item
        /// list, syncs the freeze check, records the selected camera and active job, and then
        /// reloads the data view. Missing services are traced and skipped one by one.
        /// </summary>
        private void OnConnected()
        {
            try
            {
                // Another camera, or the same one restarted, counts its inspections from its own
                // start.
                _lastInspectionCount = 0;
                // Every step below needs the display; without it only a trace is written.
                if (_cnxHmiDisplay != null)
                {
                    var insight = (CvsInSight)_cnxHmiDisplay.GetService(typeof(CvsInSight));
                    if (insight != null)
                    {
                        _easyView = insight.GetEasyView();
                    }
                    else
                    {
                        NetTrace.Write("TpsForm_Operator::OnConnected: _easyView == null\n");
                    }

                    if (_cnxHmiDisplay.FilmStripService != null)
                    {
                        menuItem_FreezeRecorder.Checked = _cnxHmiDisplay.FilmStripService.IsFrozen;
                    }
                    else
                    {
                        NetTrace.Write("TpsForm_Operator::OnConnected: FilmStripService == null\n");
                    }

                    // Without a selected CameraInfo, the previous CurrentCamera is kept.
                    var selCam = comboBox_CameraSelection.SelectedValue as CameraInfo;
                    if (selCam != null)
                    {
                        CurrentCamera = selCam.Name;
                    }

                    if (_cnxHmiDisplay.ChangeJobService != null)
                    {
                        // Setting CurrentJob also relabels the combo box and re-checks Config.
                        CurrentJob = _cnxHmiDisplay.ChangeJobService.ActiveJobName;
                    }

                    NetTrace.Write(String.Format("TpsForm_Operator::OnConnected: CurrentCamera='{0}'\n", CurrentCamera));
                    NetTrace.Write(String.Format("TpsForm_Operator::OnConnected: CurrentJob='{0}'\n", CurrentJob));
                    // The data view reload goes through Invoke like the other UI updates; on the
                    // UI thread it runs at once.
                    Invoke(new EventHandler(OnConnected_Update));
                }
                else
                {
                    NetTrace.Write("TpsForm_Operator::OnConnected: _cnxHmiDisplay == null\n");
                }
            }
            catch (Exception e)
            {
                NetTrace.Write(e.ToString());
            }
        }

        /// <summary>
        /// Loads the data view for the camera and job recorded by OnConnected, even when default
        /// mode is on.
        /// </summary>
        void OnConnected_Update(object sender, EventArgs e)
        {
            _dataView.UpdateItems(CurrentCamera, CurrentJob);
            _dataView.Invalidate();
        }

        /// <summary>
        /// Clearing camera and job is handed to the UI thread.
        /// </summary>
        private void OnDisconnected()
        {
            Invoke(new EventHandler(DisableJob));
        }

        /// <summary>
        /// Clearing the job through the property also strips the job suffix from the combo box
        /// labels and disables Config unless default mode is on.
        /// </summary>
        private void DisableJob(object sender, EventArgs e)
        {
            CurrentCamera = null;
            CurrentJob = null;
            _dataView.ClearItems();
            _dataView.Invalidate();
        }

        /// <summary>
        /// Disabling turns off the LED, blanks the job label and empties the raw list. Enabling
        /// shows the active job name, which requires ChangeJobService to be present. Either way the
        /// Recorder menu follows the flag.
        /// </summary>
        private void EnableControls(bool enable)
        {
            if (!enable)
            {
                led_Running.Value = false;
                tpsLabel_ActiveJobDisplay.Text = "";
                listView_Results.Items.Clear();
            }
            else
            {
                tpsLabel_ActiveJobDisplay.Text = _cnxHmiDisplay.ChangeJobService.ActiveJobName;
            }
            menuItem_Recorder.Enabled = enable;
        }

        /// <summary>
        /// Sizes the content panel, camera display, overlay, data view and raw list for the current
        /// mode. Image: the panel is 640x320 at (0,26), the display fills it, and the list and data
        /// view get size 0. Results: the list and data view fill 634x242. ImageAndResults: the
        /// display takes the left 317x242, and the list and data view take x=317 with the same
        /// size. ShowDataView then decides which of the two is visible.
        /// </summary>
        private void RedrawLayout()
        {
            try
            {
                // These default to (0,0) and 0x0 and are overwritten per mode.
                Point position=new Point();
                Size size=new Size();
                switch (_currentViewMode)
                {
                    case ViewMode.Image:
                        panel_PlaceHolder.Size = new Size(640, 320);
                        panel_PlaceHolder.Location = new Point(0, 26);

                        _cnxHmiDisplay.Left = 0;
                        _cnxHmiDisplay.Top = 0;
                        _cnxHmiDisplay.Size = panel_PlaceHolder.Size;

                        position.X = 0;
                        position.Y = 0;
                        size.Width = 0;
                        size.Height = 0;

                        // Z-order: the display is raised only while the overlay is hidden, and a
                        // visible overlay is raised after it, so the overlay always stays on top
                        // of the image.
                        if (!_blockPanel.Visible)
                        {
                            _cnxHmiDisplay.BringToFront();
                        }

                        _blockPanel.Size = _cnxHmiDisplay.Size;
                        _blockPanel.Location = _cnxHmiDisplay.Location;
                        _blockText1.Width = _blockPanel.Width;
                        _blockText2.Width = _blockPanel.Width;
                        // Full-screen mode moves the two message lines lower (130 and 160) and
                        // uses the big font to suit the larger overlay.
                        _blockText1.Location = new Point(0, 130);
                        _blockText2.Location = new Point(0, 160);
                        _blockText1.Font = CONN_BLOCK_BIG_FONT;
                        _blockText2.Font = CONN_BLOCK_BIG_FONT;

                        if (_blockPanel.Visible)
                        {
                            _blockPanel.BringToFront();
                        }

                        break;
                    case ViewMode.Results:
                        panel_PlaceHolder.Size = new Size(634, 242);
                        panel_PlaceHolder.Location = new Point(3, 99);

                        position.X = 0;
                        position.Y = 0;
                        // In results-only mode the data view and list fill the whole 634x242
                        // panel. The camera display is not moved here, only sent behind them
                        // (under Mono a view that had zero size is not raised above it again).
                        size.Width = panel_PlaceHolder.Width;
                        size.Height = panel_PlaceHolder.Height;
                        _cnxHmiDisplay.SendToBack();
                        break;
                    case ViewMode.ImageAndResults:
                        panel_PlaceHolder.Size = new Size(634, 242);
                        panel_PlaceHolder.Location = new Point(3, 99);

                        _cnxHmiDisplay.Left = 0;
                        _cnxHmiDisplay.Top = 0;
                        _cnxHmiDisplay.Width = panel_PlaceHolder.Width / 2;
                        _cnxHmiDisplay.Height = panel_PlaceHolder.Height;

                        position.X = (panel_PlaceHolder.Width / 2);
                        position.Y = 0;
                        size.Width = (panel_PlaceHolder.Width / 2);
                        size.Height = panel_PlaceHolder.Height;

                        if (!_blockPanel.Visible)
                        {
                            _cnxHmiDisplay.BringToFront();
                        }

                        _blockPanel.Size = _cnxHmiDisplay.Size;
                        _blockPanel.Location = _cnxHmiDisplay.Location;
                        _blockText1.Width = _blockPanel.Width;
                        _blockText2.Width = _blockPanel.Width;
                        _blockText1.Location = new Point(0, 90);
                        _blockText2.Location = new Point(0, 120);
                        _blockText1.Font = CONN_BLOCK_SMALL_FONT;
                        _blockText2.Font = CONN_BLOCK_SMALL_FONT;

                        if (_blockPanel.Visible)
                        {
                            _blockPanel.BringToFront();
                        }

                        break;
                }

                // Splits the list's current width evenly over its columns; for example 317 / 2 =
                // 158 with integer division.
                foreach (TpsColumnHeader col in listView_Results.Columns)
                {
                    col.Width = listView_Results.Width / listView_Results.Columns.Count;
                }

                _dataView.Size = size;
                _dataView.Location = position;

                listView_Results.Size = size;
                listView_Results.Location = position;

                ShowDataView();
            }
            catch (Exception ex)
            {
                NetTrace.Write(ex.ToString());
            }
        }

        /// <summary>
        /// Clears and refills the raw list, one row per item in the result item list. Unknown or
        /// null values show the not-a-number text. "string" values are cast, and "floating point"
        /// values are parsed with the invariant culture and shown with at most two decimals
        /// (3.14159 gives 3.14, 12 gives 12). Any other type uses ToString. Each item is wrapped in
        /// its own try, so one failure skips only that row.
        /// </summary>
        private void GetNewResults()
        {
            listView_Results.Items.Clear();
            if (_easyView != null)
            {
                // Without a results service every item is skipped, leaving the list empty.
                bool unknown;
                foreach (CvsEasyViewItem item in _easyView)
                {
                    string name = item.Name;
                    string str;
                    if (_cnxHmiDisplay.ResultsService == null)
                        continue;
                    try
                    {
                        object value = null;
                        unknown = true;
                        try
                        {
                            // unknown starts true, so a throwing read is treated as unknown and
                            // shows the not-a-number text.
                            value = _cnxHmiDisplay.ResultsService.GetValue(name, out unknown);
                        }
                        catch
                        {
                            value = null;
                            NetTrace.Write(String.Format("TpsForm_Operator::GetNewResults: Could not get Tag: '{0}'\n", item.Name));
                        }
                        if (!unknown && value != null)
                        {
                            if (item.DataType.ToLower() == "string")
                            {
                                // A non-string value under a "string" type throws here; the item's
                                // catch traces it and no row is added.
                                str = (string)value;
                            }
                            else if (item.DataType.ToLower() == "floating point")
                            {
                                try
                                {
                                    float number = float.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                                    // The formatted text uses the current culture's decimal
                                    // separator, while parsing used the invariant one.
                                    str = string.Format("{0:#0.##}", number);
                                }
                                catch
                                {
                                    str = value.ToString();
                                }
                            }
                            else
                            {
                                str = value.ToString();
                            }
                        }
                        else
                        {
                            str = _notANumber;
                        }
                        AddResultToList(name, str);
                    }
                    catch (Exception ex)
                    {
                        NetTrace.Write(ex.ToString());
                    }
                }
            }
            listView_Results.Refresh();
        }

        /// <summary>
        /// Adds one row with the name in the first column and the value as the second column's
        /// subitem.
        /// </summary>
        private void AddResultToList(string name, string value)
        {
            var item = new TpsListViewItem(name);
            item.SubItems.Add(value);
            listView_Results.Items.Add(item);
        }
    }
}
