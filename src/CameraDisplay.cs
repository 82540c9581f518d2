/*
 * Wraps the SDK's HMI display control as a camera view. It connects to one camera, picks a view
 * and image quality from DisplayType, and forwards the SDK's result, online, frozen and job-change
 * notifications as its own events. Each connection-state change is run on the UI thread and leads
 * to OnConnected, which looks up the SDK services and subscribes to them, or to OnDisconnected,
 * which unsubscribes; Dispose also unsubscribes while still connected. A click toggles the control
 * between its normal place and a 640x480 overlay on the top-level window. A timer, a frozen
 * results queue or a connection change returns it to its normal place, and SaveFilmStrip copies
 * saved images into a folder under the controller's HOME.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Cognex.Cnx.Imaging;
using Cognex.Cnx.Geometry;
using Cognex.Cnx.UserInterface;
using Cognex.Cnx.ComponentModel;
using Cognex.Cnx.Services;
using Cognex.InSight;
using Cognex.InSight.Controls.Associations;
using Cognex.Cnx;
using Cognex.Cnx.InSight;
using Cognex.InSight.Internal;
using Cognex.Cnx.InSight.Sdk.CF;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.ProductionWindow;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using DRAVEVIO.Robotics.Tps.Taf.Base.RobotBrowser;
using DRAVEVIO.Robotics.Tps.Taf.Base.Robapi;
using DRAVEVIO.Robotics.Tps.Taf.DevUtil;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Dcl.TPU;
using DRAVEVIO.Robotics.Dcl.OB.Helpers;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    public partial class CameraDisplay : Cognex.Cnx.Components.CnxHmiDisplay
    {
        /// <summary>
        /// IV_HOME_FOLDER is the folder under the controller's HOME that SaveFilmStrip copies into.
        /// IV_IMAGE_NAME is both the file name for image saving and the prefix SaveFilmStrip
        /// matches.
        /// </summary>
        const string IV_HOME_FOLDER = "IV";
        const string IV_IMAGE_NAME = "IVImage";
        const string IV_COGNEX_LOGIN = "admin";
        const string IV_COGNEX_PASSWORD = "";

        /// <summary>
        /// All in milliseconds. UPDATE_INTERVAL is the update interval OnConnected sets last,
        /// CLOSE_TIMEOUT is how long a maximized display stays up before Minimize, and FILTER_TIME
        /// is the window in which a further click is ignored.
        /// </summary>
        const int UPDATE_INTERVAL = 500;
        const int CLOSE_TIMEOUT = 30000;
        const int FILTER_TIME = 1000;

        #region Events

        /// <summary>
        /// Each event is raised with this control as sender and the SDK's own EventArgs;
        /// FrozenStateChanged fires both on a freeze change and on an online/offline change.
        /// </summary>
        internal event EventHandler NewResult;
        internal event EventHandler OnlineStateChanged;
        internal event EventHandler ActiveJobChanged;
        internal event EventHandler FrozenStateChanged;
       
        #endregion

        #region Properties

        /// <summary>
        /// Setting the type reapplies image quality at once, but the view choice and bandwidth
        /// limits for the type take effect only on the next Connected state, so set it before
        /// connecting.
        /// </summary>
        public DisplayCharacteristic DisplayType
        {
            set
            {
                _displayType = value;

                InitVisualDisplayProperties();
            }
            get
            {
                return _displayType;
            }
        }


        /// <summary>
        /// Owner of the prompts this control shows; when none was set, the display itself is used.
        /// </summary>
        public Control MessageBoxParent
        {
            get
            {
                if (_messageBoxParent == null)
                    return this;
                return _messageBoxParent;
            }
            set
            {
                _messageBoxParent = value;
            }
        }

        /// <summary>
        /// Values set on this and the next three properties are replaced by the service lookups in
        /// OnConnected on each connect.
        /// </summary>
        public ICnxImageConfigureService ImageConfigService
        {
            set { _imageConfigService = value; }
            get { return _imageConfigService; }
        }

        public ICnxZoomPanSettingsService ZoomPanSettingsService
        {
            set { _zoomPanSettingsService = value; }
            get { return _zoomPanSettingsService; }
        }

        public ICnxZoomPanViewControllerService ZoomPanControllerService
        {
            set { _zoomPanControllerService = value; }
            get { return _zoomPanControllerService; }
        }

        public ICnxFilmstripGuiService FilmStripService
        {
            set { _filmStripService = value; }
            get { return _filmStripService; }
        }

        /// <summary>
        /// Starts at 640x480 and is replaced in OnConnected by the region-of-interest size when the
        /// zoom/pan settings service is present.
        /// </summary>
        public CnxVector2 ImageSize
        {
            get { return _imageSize; }
            set { _imageSize = value; }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Localized prompt texts, filled by InitializeFromResources from the constructor.
        /// </summary>
        string _failToRunLiveMsgBox_Message = string.Empty;
        string _failToRunLiveMsgBox_Header = string.Empty;
        string _breakConnectionMsgBox_Message = string.Empty;
        string _breakConnectionMsgBox_Header = string.Empty;

        /// <summary>
        /// View names passed to SelectView: graphics overlay for OperatorImage, image only for
        /// LiveView and AdjustmentImage.
        /// </summary>
        const string _cognexView_ImageWithGraphics = "ImageWithGraphics";
        const string _cognexView_ImageOnly = "ImageOnly";

        DisplayCharacteristic _displayType;

        Control _messageBoxParent;
        /// <summary>
        /// The break-connection prompt currently open, or null; a non-null value keeps
        /// OnStatusMessageChanged from opening a second one.
        /// </summary>
        Control _messageBoxBreakConnection;

        /// <summary>
        /// Update interval that LimitBandWidth hands to the update-control service.
        /// </summary>
        int _maxImageUpdateInterval = 250;

        CnxVector2 _imageSize = new CnxVector2(640, 480);
        /// <summary>
        /// While _maximized is true, _parent, _minimizedSize and _minimizedLocation hold where the
        /// control sat before, so Minimize can put it back.
        /// </summary>
        bool _maximized = false;
        Control _parent;

        Size _minimizedSize;
        Point _minimizedLocation;
        /// <summary>
        /// Environment.TickCount of the last click that was acted on, used by the click filter.
        /// </summary>
        int _tick = 0;

        /// <summary>
        /// UI timer that shrinks a maximized display after CLOSE_TIMEOUT; it is created only when
        /// not called by the installer.
        /// </summary>
        private System.Windows.Forms.Timer _tmrClosing = null;

        ICnxFilmstripGuiService _filmStripService;
        CvsInSight _inSightService;
        ICnxUpdateControl _updateControlService;
        ICnxLiveAcquisitionService _liveService;
        ICnxOnlineOfflineService _onlineOfflineService;
        ICnxZoomPanViewControllerService _zoomPanControllerService;
        ICnxImageConfigureService _imageConfigService;
        ICnxZoomPanSettingsService _zoomPanSettingsService;
        ICnxResultsQueueService _resultsQueueService;
        /// <summary>
        /// _easyView is fetched in OnConnected; _activeCam is the camera last passed to Connect and
        /// is reused by a forced reconnect.
        /// </summary>
        CvsEasyView _easyView;
        CameraInfo _activeCam;
 
        #endregion

        public CameraDisplay() : this(false) { }
        /// <summary>
        /// With calledByInstaller true, nothing is loaded or subscribed and no close timer is
        /// created, leaving a bare control; the parameterless constructor passes false.
        /// </summary>
        public CameraDisplay(bool calledByInstaller)
        {
            if (!calledByInstaller)
            {
                InitializeFromResources();
                InitVisualDisplayProperties();

                // Both handlers do their work through Invoke, on the UI thread.
                StatusMessageChanged += new EventHandler(OnStatusMessageChanged);
                ConnectionStateChanged += new EventHandler(OnConnectionStateChanged);
                this.Click += CameraDisplay_Click;

                _tmrClosing = new System.Windows.Forms.Timer();
                _tmrClosing.Interval = CLOSE_TIMEOUT;
                _tmrClosing.Tick += new EventHandler(Closing_Tick);
            }
        }


        /// <summary>
        /// The IsDisposed check keeps the body from running twice. Service handlers are detached
        /// here only while the state is Connected, and base.Dispose runs in finally even if a step
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                try
                {                   
                    StatusMessageChanged -= new EventHandler(OnStatusMessageChanged);
                    ConnectionStateChanged -= new EventHandler(OnConnectionStateChanged);
                    this.Click -= CameraDisplay_Click;
           
                    if (this.ConnectionState == CnxConnectionState.Connected)
                    {
                        if (ResultsService != null)
                            ResultsService.ResultChanged -= new EventHandler(ResultsService_ResultChanged);

                        if (_onlineOfflineService != null)
                            _onlineOfflineService.IsOnlineChanged -= new EventHandler(OnlineOfflineService_OnlineStateChanged);

                        if (_resultsQueueService != null)
                            _resultsQueueService.FrozenChanged -= new EventHandler(ResultsQueueService_FrozenChanged);

                        if (ChangeJobService != null)
                            ChangeJobService.ActiveJobNameChanged -= new EventHandler(ChangeJobService_ActiveJobChanged);

                       
                    }

                    _easyView = null;
                    _messageBoxBreakConnection = null;
                    _activeCam = null;
                    _messageBoxParent = null;
                    _filmStripService = null;
                    _inSightService = null;
                    _updateControlService = null;
                    _liveService = null;
                    _onlineOfflineService = null;
                    _zoomPanControllerService = null;
                    _imageConfigService = null;
                    _zoomPanSettingsService = null;
                    _resultsQueueService = null;

                    if (_tmrClosing != null)
                    {
                        _tmrClosing.Tick -= new EventHandler(Closing_Tick);
                        _tmrClosing.Dispose();
                        _tmrClosing = null;
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Toggles between normal and maximized layout. Example: a click at TickCount 5600 after
        /// one accepted at 5000 gives a difference of 600, under FILTER_TIME, and is ignored, so a
        /// double tap does not maximize and restore at once.
        /// </summary>
        void CameraDisplay_Click(object sender, EventArgs e)
        {
            int time = Environment.TickCount;
            // The difference is taken unsigned, so it holds when TickCount wraps to negative.
            if ((uint)(time - _tick) < FILTER_TIME)
                return;

            _tick = time;
            if (_maximized)
            {
                Parent = _parent;
                Location = _minimizedLocation;
                Size = _minimizedSize;
                _maximized = false;
            }
            else
            {
                // Saves the current parent, size and place, then moves the control onto the
                // top-level control at its origin at a fixed 640x480 and in front of the other
                // controls.
                _parent = Parent;
                _minimizedSize = this.Size;
                _minimizedLocation = this.Location;
                Parent = TopLevelControl;
                Location = new System.Drawing.Point(0, 0);
                Size = new Size(640, 480);
                this.BringToFront();
                _maximized = true;

                // Disabling and re-enabling the timer restarts the countdown, so each maximize
                // gets a full CLOSE_TIMEOUT.
                _tmrClosing.Enabled = false;
                _tmrClosing.Interval = CLOSE_TIMEOUT;
                _tmrClosing.Enabled = true;
            }
        }

        /// <summary>
        /// The timer ticks on the UI thread, so Invoke runs Minimize at once before returning.
        /// </summary>
        void Closing_Tick(object sender, EventArgs e)
        {
            Invoke( (EventHandler) delegate { Minimize(); } );
        }
        /// <summary>
        /// Stops the close timer in every case, and restores the saved parent, location and size
        /// only when maximized, so calling it when not maximized changes no layout.
        /// </summary>
        void Minimize()
        {
            _tmrClosing.Enabled = false;
            if (_maximized)
            {
                Parent = _parent;
                Location = _minimizedLocation;
                Size = _minimizedSize;
                _maximized = false;
            }
        }

        #region Private Methods

        private void InitializeFromResources()
        {
            _failToRunLiveMsgBox_Message = ResourceManager.Instance.GetString("OPTIV_TXT_CANT_SHOW_LIVE_MSG");
            _failToRunLiveMsgBox_Header = ResourceManager.Instance.GetString("OPTIV_TXT_CANT_SHOW_LIVE_HEADER");

            _breakConnectionMsgBox_Message = ResourceManager.Instance.GetString("OPTIV_TXT_BREAK_CONNECTION_MSG");
            _breakConnectionMsgBox_Header = ResourceManager.Instance.GetString("OPTIV_TXT_BREAK_CONNECTION_HEADER");
        }

        /// <summary>
        /// Called by the constructor and by the DisplayType setter. Each call hides the status
        /// panel and filmstrip and makes this control OrphanControl.MainControl. LiveView gets
        /// minimum live quality, AdjustmentImage medium live quality and OperatorImage medium
        /// online quality; any other type leaves quality unchanged before the repaint.
        /// </summary>
        private void InitVisualDisplayProperties()
        {
            ShowStatusPanel = false;
            ShowFilmstrip = false;

            OrphanControl.MainControl = this;

            switch (_displayType)
            {
                case DisplayCharacteristic.LiveView:
                    LiveImageQuality = CnxImageQuality.Minimum;
                    break;

                case DisplayCharacteristic.OperatorImage:
                    OnlineImageQuality = CnxImageQuality.Medium;
                    break;

                case DisplayCharacteristic.AdjustmentImage:
                    LiveImageQuality = CnxImageQuality.Medium;
                    break;
            }

            Invalidate();
        }

        /// <summary>
        /// Stores the camera for later forced reconnects and passes the string to the base Connect
        /// overload; the outcome arrives later through ConnectionStateChanged. Only the traced copy
        /// masks the password, so a login of admin traces as host,admin,***.
        /// </summary>
        public void Connect(CameraInfo cam, bool forceConnect)
        {
            _activeCam = cam;

            // The SDK takes the connection as "address,login,password"; a forced connect adds
            // ",1" and is the only connect made.
            string connectString = cam.IPAddress + "," + cam.Login + "," + cam.PassWord;
            string logConnectString = cam.IPAddress + "," + cam.Login + ",***";

            if (forceConnect)
            {
                NetTrace.Write("Connecting to camera with ConnectString: " + logConnectString + ",1\n");
                Connect(connectString + ",1");
                return;
            }

            NetTrace.Write("Connecting to camera with ConnectString: " + logConnectString + "\n");
            Connect(connectString);
        }

        /// <summary>
        /// Callback for the break-connection prompt. OK reconnects to the last camera with the
        /// forced flag. Either way the prompt field is cleared so that a later in-use status can
        /// ask again, and exceptions go to ExceptionHelp instead of propagating.
        /// </summary>
        void BreakConnection(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.OK)
                {
                    Connect(_activeCam, true);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "BreakConnection", exc);
            }
            _messageBoxBreakConnection = null;
        }

        /// <summary>
        /// Closes an open prompt with a Cancel result and forgets it; with no prompt open, only the
        /// field is cleared.
        /// </summary>
        private void RemoveBreakConnectionMsgBox()
        {
            if (_messageBoxBreakConnection != null)
            {
                GTPUMessageBox.CloseMessageBox(_messageBoxBreakConnection, DialogResult.Cancel);
            }

            _messageBoxBreakConnection = null;
        }

        /// <summary>
        /// Runs on the UI thread for the Connected state. The services are looked up first because
        /// UpdateImageSize, the view switch and the subscriptions all read them. Direct casts throw
        /// on a service of the wrong type, while the image-configure lookup uses as and yields
        /// null. Any exception is traced and rethrown to OnConnectionStateChangedEx, and
        /// subscriptions made before the failure stay in place.
        /// </summary>
        private void OnConnected()
        {

            try
            {
                _filmStripService = (ICnxFilmstripGuiService)GetService(typeof(ICnxFilmstripGuiService));
                _inSightService = (CvsInSight)GetService(typeof(CvsInSight));
                _updateControlService = (ICnxUpdateControl)GetService(typeof(ICnxUpdateControl));
                _liveService = (ICnxLiveAcquisitionService)GetService(typeof(ICnxLiveAcquisitionService));
                _imageConfigService = GetService(typeof(ICnxImageConfigureService)) as ICnxImageConfigureService;
                _onlineOfflineService = (ICnxOnlineOfflineService)GetService(typeof(ICnxOnlineOfflineService));
                _zoomPanSettingsService = (ICnxZoomPanSettingsService)GetService(typeof(ICnxZoomPanSettingsService));
                _zoomPanControllerService = (ICnxZoomPanViewControllerService)GetService(typeof(ICnxZoomPanViewControllerService));
                _resultsQueueService = (ICnxResultsQueueService)GetService(typeof(ICnxResultsQueueService));

                UpdateImageSize();

                // _inSightService is used without a null check, so a missing CvsInSight service
                // throws here.
                _easyView = _inSightService.GetEasyView();

                // LiveView starts live acquisition through SetLive, which acts only while offline.
                // LiveView and AdjustmentImage also run LimitBandWidth, and OperatorImage points
                // image saving at the controller for the filmstrip.
                switch (_displayType)
                {
                    case DisplayCharacteristic.LiveView:
                        SelectView(_cognexView_ImageOnly);
                        LimitBandWidth();
                        SetLive(true); //Set The device to liveMode.
                        break;

                    case DisplayCharacteristic.OperatorImage:
                        SelectView(_cognexView_ImageWithGraphics);
                        InitFilmStripProps();
                        break;

                    case DisplayCharacteristic.AdjustmentImage:
                        SelectView(_cognexView_ImageOnly);
                        LimitBandWidth();
                        break;
                }

                // This runs after the switch, so it replaces the 250 ms interval from
                // LimitBandWidth and every display type ends at UPDATE_INTERVAL.
                if (_updateControlService != null)
                {
                    _updateControlService.UpdateInterval = UPDATE_INTERVAL;
                }
                else
                {
                    NetTrace.Write("CameraDisplay::OnConnected: _updateControlService == null\n");
                }

                // Each handler added below is removed in OnDisconnected and Dispose. Because the
                // Connecting state runs OnDisconnected first, a reconnect that passes through
                // Connecting does not attach a handler twice.
                if (ResultsService != null)
                {
                    ResultsService.ResultChanged += new EventHandler(ResultsService_ResultChanged);
                }
                else
                {
                    NetTrace.Write("CameraDisplay::OnConnected: ResultsService == null\n");
                }

                if (_onlineOfflineService != null)
                {
                    _onlineOfflineService.IsOnlineChanged += new EventHandler(OnlineOfflineService_OnlineStateChanged);
                }
                else
                {
                    NetTrace.Write("CameraDisplay::OnConnected: _onlineOfflineService == null\n");
                }

                if (_resultsQueueService != null)
                {
                    _resultsQueueService.FrozenChanged += new EventHandler(ResultsQueueService_FrozenChanged);
                }
                else
                {
                    NetTrace.Write("CameraDisplay::OnConnected: _resultsQueueService == null\n");
                }


                if (ChangeJobService != null)
                {
                    ChangeJobService.ActiveJobNameChanged += new EventHandler(ChangeJobService_ActiveJobChanged);
                }
                else
                {
                    NetTrace.Write("CameraDisplay::OnConnected: ChangeJobService == null\n");
                }

                // Once connected, any pending break-connection prompt is closed as Cancel.
                RemoveBreakConnectionMsgBox();

            }
            catch (Exception exc)
            {
                NetTrace.Write(exc.ToString());
                throw;
            }
        }

        /// <summary>
        /// Minimize goes through Invoke so the layout change runs on the UI thread. A freeze
        /// shrinks a maximized display before FrozenStateChanged is forwarded; an unfreeze only
        /// forwards it.
        /// </summary>
        private void ResultsQueueService_FrozenChanged(object sender, EventArgs e)
        {
            if (_resultsQueueService.IsFrozen)
            {
                Invoke((EventHandler)delegate { Minimize(); });
            }

            if (FrozenStateChanged != null)
            {
                FrozenStateChanged(this, e);
            }

        }

        /// <summary>
        /// Forwards an online/offline change as both OnlineStateChanged and FrozenStateChanged, so
        /// frozen-state listeners also refresh when the mode changes.
        /// </summary>
        private void OnlineOfflineService_OnlineStateChanged(object sender, EventArgs e)
        {
            if (OnlineStateChanged != null)
                OnlineStateChanged(this, e);
            if (FrozenStateChanged != null)
                FrozenStateChanged(this, e);
        }

        private void ChangeJobService_ActiveJobChanged(object sender, EventArgs e)
        {
            if (ActiveJobChanged != null)
            {
                ActiveJobChanged(this, e);
            }
        }

        private void ResultsService_ResultChanged(object sender, EventArgs e)
        {
            if (NewResult != null)
                NewResult(this, e);
        }

        /// <summary>
        /// Truncates the region-of-interest size to whole pixels, e.g. 640.9 by 480.2 becomes
        /// 640x480; without the settings service the previous size is kept.
        /// </summary>
        private void UpdateImageSize()
        {
            if (_zoomPanSettingsService != null)
            {
                _imageSize = new CnxVector2((int)_zoomPanSettingsService.ROISize.X, (int)_zoomPanSettingsService.ROISize.Y);
                NetTrace.Write("Image ROI size: " + _imageSize.X + ", " + _imageSize.Y + "\n");
            }
        }



        /// <summary>
        /// Shrinks the display and closes the prompt first, then detaches every service handler;
        /// the cached service fields themselves stay set.
        /// </summary>
        private void OnDisconnected()
        {
            Minimize();
            RemoveBreakConnectionMsgBox();
            if (ResultsService != null)
                ResultsService.ResultChanged -= new EventHandler(ResultsService_ResultChanged);
            if (_onlineOfflineService != null)
                _onlineOfflineService.IsOnlineChanged -= new EventHandler(OnlineOfflineService_OnlineStateChanged);
            if (_resultsQueueService != null)
                _resultsQueueService.FrozenChanged -= new EventHandler(ResultsQueueService_FrozenChanged);
            if (ChangeJobService != null)
                ChangeJobService.ActiveJobNameChanged -= new EventHandler(ChangeJobService_ActiveJobChanged);
        }


        /// <summary>
        /// Invoke blocks the raising thread until OnConnectionStateChangedEx has returned on the UI
        /// thread.
        /// </summary>
        private void OnConnectionStateChanged(object sender, EventArgs e)
        {

            Invoke( (EventHandler) OnConnectionStateChangedEx );

        }

        /// <summary>
        /// Status messages may arrive off the UI thread too. When the camera is held by another
        /// connection, the break-connection prompt is shown once; BreakConnection answers it.
        /// </summary>
        private void OnStatusMessageChanged(object sender, EventArgs e)
        {
            Invoke( (EventHandler) delegate
            {
                NetTrace.Write("CameraDisplay::StatusMessageChanged: " + StatusMessage + "\n");
                if (CameraInUse && _messageBoxBreakConnection == null)
                    _messageBoxBreakConnection = GTPUMessageBox.Show(MessageBoxParent, BreakConnection, _breakConnectionMsgBox_Message, _breakConnectionMsgBox_Header, MessageBoxIcon.Question, MessageBoxButtons.OKCancel);
            } );
        }

        /// <summary>
        /// Connected attaches everything. Connecting, Disconnected and any unlisted state detach
        /// first; StandBy and ConnectionLost only shrink the display and keep their handlers, and
        /// Disconnecting does nothing. Exceptions, including those OnConnected rethrows, are traced
        /// and swallowed, so a failed connect leaves the display in whatever state it reached;
        /// every state ends with a repaint.
        /// </summary>
        private void OnConnectionStateChangedEx(object sender, EventArgs e)
        {
            try
            {
                NetTrace.Write( string.Format("CameraDisplay::ConnectionStateChanged: State: {0} [{1}]\n", ConnectionState, Environment.TickCount ));

                switch (ConnectionState)
                {

                    case CnxConnectionState.StandBy:
                        Minimize();
                        break;

                    case CnxConnectionState.Connecting:
                        OnDisconnected();
                        break;

                    case CnxConnectionState.Disconnecting:
                        break;

                    case CnxConnectionState.Connected:
                        OnConnected();
                        break;

                    case CnxConnectionState.ConnectionLost:
                        Minimize();
                        break;

                    case CnxConnectionState.Disconnected:
                    default:
                        OnDisconnected();
                        break;
                }

                Invalidate();
            }
            catch (Exception exc)
            {
                NetTrace.Write(exc.ToString());
            }

        }

       

        /// <summary>
        /// Changes live acquisition only while the base OnlineOfflineService reports False; any
        /// other IsOnline value counts as online, and a request for live then shows the information
        /// box instead. The return is the live flag read afterwards, not whether the request
        /// worked: SetLive(false) while online returns true if live was already on.
        /// </summary>
        public bool SetLive(bool live)
        {
            if (OnlineOfflineService.IsOnline == CnxCondition.False)
            {
                if (_liveService != null)
                {
                    if (live)
                    {
                        _liveService.LiveAcquisition = CnxCondition.True;
                    }
                    else
                    {
                        _liveService.LiveAcquisition = CnxCondition.False;
                    }
                }
            }
            else if (live)
            {
                GTPUMessageBox.Show(MessageBoxParent, null, _failToRunLiveMsgBox_Message, _failToRunLiveMsgBox_Header, MessageBoxIcon.Information, MessageBoxButtons.OK);
            }

            if (_liveService != null && _liveService.LiveAcquisition == CnxCondition.True)
                return true;
            return false;
        }

        /// <summary>
        /// Points the SDK's image saving at the controller's local directory under IV_IMAGE_NAME,
        /// without prompts and without saving every image; SaveFilmStrip later looks in that
        /// directory. The Controller is disposed once the path is read.
        /// </summary>
        public void InitFilmStripProps()
        {
            using (Controller rc = new Controller())
            {
                ImageSaveSettings.SaveAllImages = false;
                ImageSaveSettings.SavePath = rc.FileSystem.LocalDirectory;
                ImageSaveSettings.FileName = IV_IMAGE_NAME;
                ImageSaveSettings.SilentMode = true;
            }
        }

        /// <summary>
        /// Needs _filmStripService, which is set by OnConnected or by the FilmStripService
        /// property; before that, this throws. Thumbnails and an empty strip are shown, while the
        /// save controls are hidden and disabled.
        /// </summary>
        public void DoShowFilmstrip(bool show)
        {
            ShowFilmstrip = show;
            _filmStripService.SaveImagesEnabled = false;
            _filmStripService.HideButtons = true;
            _filmStripService.SaveImagesVisible = false;
            _filmStripService.ShowThumbnailImages = true;
            _filmStripService.ShowEmptyFilmstrip = true;
        }

        /// <summary>
        /// Returns false unless the results queue exists, is frozen and holds at least one result.
        /// DoSaveAction writes images to the local directory set by InitFilmStripProps. Each file
        /// there whose name starts with IV_IMAGE_NAME is then copied to IV_HOME_FOLDER under the
        /// controller's HOME, and the local file is deleted.
        /// </summary>
        internal bool SaveFilmStrip()
        {
            if (_resultsQueueService == null)
                return false;
            if (!_resultsQueueService.IsFrozen)
                return false;
            ICnxTaskResult[] results = _resultsQueueService.GetStatus();
            if (results == null || results.Length <= 0)
                return false;
            try
            {
                _filmStripService.DoSaveAction();

                using (Controller rc = new Controller())
                {
                    string[] files = System.IO.Directory.GetFiles(rc.FileSystem.LocalDirectory);
                    foreach (string file in files)
                    {
                        string f = System.IO.Path.GetFileName(file);
                        if (f.StartsWith(IV_IMAGE_NAME))
                        {
                            string newFileName = System.IO.Path.GetFileNameWithoutExtension(f);
                            // The controller clock stamps the name and the extension becomes .bmp,
                            // e.g. IVImage1.png becomes IVImage1_yyyy-MM-dd-HH-mm-ss.bmp with the
                            // timestamp filled in.
                            newFileName = string.Format("{0}_{1}.bmp", newFileName, rc.DateTime.ToString("yyyy-MM-dd-HH-mm-ss"));
                            string pcFile = System.IO.Path.Combine(rc.FileSystem.GetEnvironmentVariableValue("HOME"), IV_HOME_FOLDER);
                            pcFile = System.IO.Path.Combine(pcFile, newFileName);
                            rc.FileSystem.PutFile(file, pcFile);
                            // Runs only after PutFile returns, so a failed copy leaves the local
                            // file in place.
                            System.IO.File.Delete(file);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Files copied and deleted before the failure stay moved.
                NetTrace.Write(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets the update interval to _maxImageUpdateInterval, and only while the online/offline
        /// service reports offline drops image quality to minimum. The configuration is read,
        /// changed and assigned back so the service receives the new value; without the
        /// online/offline service, quality is left alone.
        /// </summary>
        private void LimitBandWidth()
        {
            if (_updateControlService != null)
            {
                _updateControlService.UpdateInterval = _maxImageUpdateInterval;
            }

            if (_imageConfigService != null)
            {
                CnxImageConfiguration conf = _imageConfigService.ImageConfiguration;

                if (_onlineOfflineService != null && _onlineOfflineService.IsOnline == CnxCondition.False)
                {
                    conf.ImageQuality = CnxImageQuality.Minimum;
                    _imageConfigService.ImageConfiguration = conf;
                }
            }

        }
        #endregion
       
    }
}
