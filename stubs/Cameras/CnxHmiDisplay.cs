// Stand-in for the vision display control and its services (Cognex.Cnx.Components.CnxHmiDisplay):
// connects to a camera of the simulated network (Network.cs) by IP, paints its image as a plain
// drawing, inspects while the camera is online and serves its results. One display holds a camera
// at a time. Every state change and event of a connect is raised later on the UI thread.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cognex.Cnx.ComponentModel;
using Cognex.Cnx.Geometry;
using Cognex.Cnx.Imaging;
using Cognex.Cnx.Services;
using Cognex.Cnx.View;
using Cognex.InSight;
using Cognex.InSight.Net;

namespace Cognex.Cnx.Components
{
    /// <summary>
    /// Connect settles ownership at once in the static map of holders, then queues each state
    /// change through Post, which keeps actions in _pending until the window handle exists and
    /// replays them in order in OnHandleCreated. A connect passes through Connecting and LOGGINGON
    /// to Connected, or ends in Disconnected through Refuse; a forced connect makes the previous
    /// holder Lose the camera. CameraServices does the inspecting: its timer, 1000 ms by default,
    /// calls Inspect, which re-reads the network file, counts an inspection per MAC while the
    /// camera is online and keeps the last five online results unless frozen. OnPaint and
    /// DoSaveAction both render through Draw.
    /// </summary>
    public class CnxHmiDisplay : Control
    {
        internal const int ImageWidth = 640;
        internal const int ImageHeight = 480;

        /// <summary>Which display holds which camera (by IP), for the whole process.</summary>
        private static readonly Dictionary<string, CnxHmiDisplay> _holders = new Dictionary<string, CnxHmiDisplay>();

        private readonly List<Action> _pending = new List<Action>();
        private readonly CameraServices _services;
        private readonly CvsInSight _inSight;
        private string _ip;
        private string _view = "ImageOnly";
        private bool _showFilmstrip;

        public CnxHmiDisplay()
        {
            _services = new CameraServices(this);
            _inSight = new CvsInSight(this);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public event EventHandler ConnectionStateChanged;

        public event EventHandler StatusMessageChanged;

        public CnxConnectionState ConnectionState { get; private set; } = CnxConnectionState.Disconnected;

        /// <summary>The current status text, announced by StatusMessageChanged.</summary>
        public string StatusMessage { get; private set; } = "";

        /// <summary>True while the last connect was refused because another display holds the camera.</summary>
        public bool CameraInUse { get; private set; }

        public string AutoConnectString { get; set; } = "";

        public bool ShowStatusPanel { get; set; }

        public bool ShowFilmstrip
        {
            get { return _showFilmstrip; }
            set { _showFilmstrip = value; Invalidate(); }
        }

        public CnxImageQuality LiveImageQuality { get; set; }

        public CnxImageQuality OnlineImageQuality { get; set; }

        public CnxImageSaveSettings ImageSaveSettings { get; } = new CnxImageSaveSettings();

        public ICnxResultsService ResultsService => _services;

        public ICnxChangeJobService ChangeJobService => _services;

        public ICnxOnlineOfflineService OnlineOfflineService => _services;

        public ICnxLogonService LogonService => _services;

        internal bool HoldsCamera => _ip != null;

        internal bool IsFrozen => _services.IsFrozen;

        internal TaskResult ShownResult => _services.ShownResult;

        /// <summary>"ImageOnly" or "ImageWithGraphics" (the image plus the result values).</summary>
        public void SelectView(string viewName)
        {
            _view = viewName;
            Invalidate();
        }

        /// <summary>The services (and CvsInSight) while connected, otherwise null.</summary>
        public new object GetService(Type serviceType)
        {
            if (ConnectionState != CnxConnectionState.Connected)
            {
                return null;
            }
            if (serviceType == typeof(CvsInSight))
            {
                return _inSight;
            }
            return serviceType.IsInstanceOfType(_services) ? _services : null;
        }

        /// <summary>
        /// Connects to "ip,login,password[,1]"; ",1" takes the camera from the display holding it.
        /// Ownership is settled here; the states follow on the UI thread.
        /// </summary>
        public void Connect(string connectString)
        {
            string[] parts = connectString.Split(',');
            string ip = parts[0].Trim();
            string password = parts.Length > 2 ? parts[2] : "";
            bool force = parts.Length > 3 && parts[3].Trim() == "1";

            Release();
            Post(() => { CameraInUse = false; SetState(CnxConnectionState.Connecting); });
            SimCamera camera = CameraNetwork.Find(ip);
            if (camera == null)
            {
                Refuse("No camera answers at " + ip + ".", false);
                return;
            }
            _holders.TryGetValue(camera.Ip, out CnxHmiDisplay holder);
            if (holder != null && !force)
            {
                Refuse("The camera at " + ip + " is in use by another connection.", true);
                return;
            }
            bool needsLogOn = camera.Password != password;
            Post(() => { _services.OperatorNeedsToLogOn = needsLogOn; SetState(CnxConnectionState.LOGGINGON); });
            if (needsLogOn)
            {
                Refuse("Logon to the camera at " + ip + " failed: wrong user name or password.", false);
                return;
            }
            holder?.Lose("The connection to " + ip + " was taken over by another connection.");
            _holders[camera.Ip] = this;
            _ip = camera.Ip;
            _services.Reset(camera);
            Post(() => { SetState(CnxConnectionState.Connected); _services.StartInspecting(); });
        }

        public void Disconnect()
        {
            if (_ip == null)
            {
                return;
            }
            Release();
            Post(() => SetState(CnxConnectionState.Disconnecting));
            Post(() => SetState(CnxConnectionState.Disconnected));
        }

        /// <summary>Another display has taken the camera.</summary>
        internal void Lose(string message)
        {
            Release();
            Post(() => SetState(CnxConnectionState.ConnectionLost));
            Post(() => { SetState(CnxConnectionState.Disconnected); SetStatus(message); });
        }

        /// <summary>Runs the action on the UI thread once the window exists, in the order posted.</summary>
        internal void Post(Action action)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(action);
            }
            else
            {
                _pending.Add(action);
            }
        }

        /// <summary>Draws one camera image (640x480) with its results as text in the graphics view.</summary>
        internal void Draw(Graphics g, TaskResult result)
        {
            SimCamera camera = result.Camera;
            g.FillRectangle(Brushes.Gray, 0, 0, ImageWidth, ImageHeight);
            g.FillEllipse(Brushes.SteelBlue, 180 + (result.Count + result.Frame) % 10 * 10, 160, 200, 200);
            var lines = new List<string> { camera.Ip + "  " + camera.Mac, "Job: " + camera.Job, "Inspection " + result.Count };
            if (result.Frame > 0)
            {
                lines.Add("Live frame " + result.Frame);
            }
            if (_view == "ImageWithGraphics")
            {
                lines.AddRange(camera.Cells.Select(c => c.Name + " = " + c.Text));
            }
            using (var font = new Font(FontFamily.GenericSansSerif, 16f))
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    g.DrawString(lines[i], font, Brushes.White, 10, 10 + i * 28);
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            foreach (Action action in _pending)
            {
                BeginInvoke(action);
            }
            _pending.Clear();
        }

        /// <summary>The camera image fitted to the control with the zoom/pan region applied, and the film strip below it.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.DimGray);
            if (ConnectionState != CnxConnectionState.Connected)
            {
                g.DrawString(StatusMessage, Font, Brushes.White, ClientRectangle);
                return;
            }
            int strip = _showFilmstrip ? 48 : 0;
            int height = Math.Max(1, Height - strip);
            CnxVector2F roi = _services.ROISize;
            float scale = _services.ZoomMode == CnxZoomMode.FitToROI
                ? Math.Min(Width / roi.X, height / roi.Y)
                : Math.Min(Width / (float)ImageWidth, height / (float)ImageHeight) * roi.X;
            GraphicsState state = g.Save();
            g.SetClip(new Rectangle(0, 0, Width, height));
            g.ScaleTransform(scale, scale);
            g.TranslateTransform(-_services.Offset.X, -_services.Offset.Y);
            Draw(g, _services.ShownResult);
            g.Restore(state);
            if (_showFilmstrip)
            {
                ICnxTaskResult[] kept = _services.GetStatus();
                for (int i = 0; i < kept.Length; i++)
                {
                    var box = new Rectangle(4 + i * 64, height + 4, 60, strip - 8);
                    g.FillRectangle(IsFrozen && i == kept.Length - 1 ? Brushes.Gold : Brushes.Silver, box);
                    g.DrawString(((TaskResult)kept[i]).Count.ToString(CultureInfo.InvariantCulture), Font, Brushes.Black, box);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Release();
                _services.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Release()
        {
            if (_ip != null)
            {
                _holders.Remove(_ip);
                _ip = null;
            }
            _services.Stop();
        }

        private void Refuse(string message, bool inUse)
        {
            // Disconnected comes before the message, so a prompt opened for the message is not
            // closed by the subclass's own handling of Disconnected.
            Post(() => { CameraInUse = inUse; SetState(CnxConnectionState.Disconnected); SetStatus(message); });
        }

        private void SetState(CnxConnectionState state)
        {
            ConnectionState = state;
            Invalidate();
            ConnectionStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetStatus(string message)
        {
            StatusMessage = message;
            StatusMessageChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class CnxImageSaveSettings
    {
        public bool SaveAllImages { get; set; }

        public string SavePath { get; set; } = "";

        public string FileName { get; set; } = "Image";

        public bool SilentMode { get; set; }
    }

    /// <summary>One inspection: the camera's line as read then, its inspection count and live frame.</summary>
    internal class TaskResult : ICnxTaskResult
    {
        public TaskResult(SimCamera camera, int count, int frame)
        {
            Camera = camera;
            Count = count;
            Frame = frame;
        }

        public SimCamera Camera { get; }

        public int Count { get; }

        public int Frame { get; }
    }

    /// <summary>The services of one display, working on the camera it holds.</summary>
    internal sealed class CameraServices : ICnxResultsService, ICnxChangeJobService, ICnxOnlineOfflineService,
        ICnxLogonService, ICnxUpdateControl, ICnxLiveAcquisitionService, ICnxImageConfigureService,
        ICnxZoomPanSettingsService, ICnxZoomPanViewControllerService, ICnxResultsQueueService,
        ICnxFilmstripGuiService, IDisposable
    {
        private const string CountTag = "Job.Inspection_Count";
        private const int QueueLength = 5;

        /// <summary>Inspections per camera (by MAC) in this process.</summary>
        private static readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        private readonly CnxHmiDisplay _display;
        private readonly Timer _timer = new Timer { Interval = 1000 };
        private readonly List<TaskResult> _kept = new List<TaskResult>();
        private SimCamera _camera = new SimCamera();
        private TaskResult _current = new TaskResult(new SimCamera(), 0, 0);
        private CnxCondition _live;
        private int _frame;
        private CnxVector2F _newRoi;
        private CnxVector2F _newOffset;
        private CnxZoomMode _newMode;

        public CameraServices(CnxHmiDisplay display)
        {
            _display = display;
            _timer.Tick += (s, e) => Inspect();
        }

        public event EventHandler ResultChanged;

        public event EventHandler ActiveJobNameChanged;

        public event EventHandler IsOnlineChanged;

        public event EventHandler FrozenChanged;

        public TaskResult ShownResult => IsFrozen && _kept.Count > 0 ? _kept[_kept.Count - 1] : _current;

        public string ActiveJobName => _camera.Job;

        public CnxCondition IsOnline => _camera.Online ? CnxCondition.True : CnxCondition.False;

        public bool OperatorNeedsToLogOn { get; set; }

        public int UpdateInterval
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        /// <summary>Live acquisition runs only on a held camera that is offline.</summary>
        public CnxCondition LiveAcquisition
        {
            get { return _live; }
            set
            {
                _live = value == CnxCondition.True && _display.HoldsCamera && !_camera.Online ? CnxCondition.True : CnxCondition.False;
                _display.Invalidate();
            }
        }

        public CnxImageConfiguration ImageConfiguration { get; set; }

        public CnxVector2F ROISize { get; private set; }

        public CnxVector2F Offset { get; private set; }

        public CnxZoomMode ZoomMode { get; private set; }

        public ZoomPanFlags ZoomPanState { get; set; }

        public bool IsFrozen { get; private set; }

        public bool HideButtons { get; set; }

        public bool SaveImagesEnabled { get; set; }

        public bool SaveImagesVisible { get; set; }

        public bool ShowEmptyFilmstrip { get; set; }

        public bool ShowThumbnailImages { get; set; }

        /// <summary>A new session on the camera: whole image, empty queue, not frozen, not live.</summary>
        public void Reset(SimCamera camera)
        {
            _camera = camera;
            _frame = 0;
            _current = new TaskResult(camera, Count(camera), 0);
            _kept.Clear();
            IsFrozen = false;
            _live = CnxCondition.False;
            SetZoomPanSettings(new CnxVector2F(CnxHmiDisplay.ImageWidth, CnxHmiDisplay.ImageHeight), new CnxVector2F(0, 0), CnxZoomMode.FitToROI);
            RaiseApplyZoomPanSettings();
            ZoomPanState = ZoomPanFlags.FixedZoom;
        }

        /// <summary>Starts the inspections; the online state becomes known, so IsOnlineChanged.</summary>
        public void StartInspecting()
        {
            _timer.Start();
            IsOnlineChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            _timer.Stop();
            _live = CnxCondition.False;
        }

        public object GetValue(string tagName)
        {
            TaskResult result = ShownResult;
            if (tagName != CountTag && result.Camera.Cells.All(c => c.Name != tagName))
            {
                throw new ArgumentException("The camera has no result named '" + tagName + "'.", nameof(tagName));
            }
            return GetValue(tagName, out bool unknown);
        }

        /// <summary>String cells as text, Floating Point as double, Integer as int; null and unknown when missing or unreadable.</summary>
        public object GetValue(string tagName, out bool unknown)
        {
            TaskResult result = ShownResult;
            object value = null;
            SimCell cell = result.Camera.Cells.FirstOrDefault(c => c.Name == tagName);
            if (tagName == CountTag)
            {
                value = result.Count;
            }
            else if (cell != null && cell.DataType.Equals("Floating Point", StringComparison.OrdinalIgnoreCase))
            {
                value = double.TryParse(cell.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : (object)null;
            }
            else if (cell != null && cell.DataType.Equals("Integer", StringComparison.OrdinalIgnoreCase))
            {
                value = int.TryParse(cell.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : (object)null;
            }
            else if (cell != null)
            {
                value = cell.Text;
            }
            unknown = value == null;
            return value;
        }

        public void RequestUpdate()
        {
            if (_display.HoldsCamera)
            {
                _display.Post(() => ResultChanged?.Invoke(this, EventArgs.Empty));
            }
        }

        public void AcceptUpdate()
        {
            if (_timer.Enabled)
            {
                _timer.Stop();
                _timer.Start();
            }
        }

        public void SetZoomPanSettings(CnxVector2F roiSize, CnxVector2F offset, CnxZoomMode zoomMode)
        {
            _newRoi = roiSize;
            _newOffset = offset;
            _newMode = zoomMode;
        }

        public void RaiseApplyZoomPanSettings()
        {
            ROISize = _newRoi;
            Offset = _newOffset;
            ZoomMode = _newMode;
            _display.Invalidate();
        }

        public ICnxTaskResult[] GetStatus()
        {
            return _kept.ToArray<ICnxTaskResult>();
        }

        public void DoToggleFreezeAction()
        {
            IsFrozen = !IsFrozen;
            _display.Invalidate();
            FrozenChanged?.Invoke(this, EventArgs.Empty);
        }

        public void DoSaveAction()
        {
            CnxImageSaveSettings settings = _display.ImageSaveSettings;
            Directory.CreateDirectory(settings.SavePath);
            for (int i = 0; i < _kept.Count; i++)
            {
                using (var image = new Bitmap(CnxHmiDisplay.ImageWidth, CnxHmiDisplay.ImageHeight))
                {
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        _display.Draw(g, _kept[i]);
                    }
                    image.Save(Path.Combine(settings.SavePath, settings.FileName + (i + 1) + ".bmp"), ImageFormat.Bmp);
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private static int Count(SimCamera camera)
        {
            _counts.TryGetValue(camera.Mac, out int count);
            return count;
        }

        /// <summary>One update: re-reads the camera's line; while online it inspects and keeps the result; while live a new frame.</summary>
        private void Inspect()
        {
            if (!_display.HoldsCamera)
            {
                _timer.Stop();
                return;
            }
            List<SimCamera> cameras = CameraNetwork.Read();
            if (cameras == null)
            {
                return;
            }
            SimCamera camera = cameras.FirstOrDefault(c => c.Ip == _camera.Ip);
            if (camera == null)
            {
                // Off the network: nothing to inspect; the display keeps its last image.
                return;
            }
            bool jobChanged = camera.Job != _camera.Job;
            bool onlineChanged = camera.Online != _camera.Online;
            _camera = camera;
            if (camera.Online)
            {
                _live = CnxCondition.False;
                _counts[camera.Mac] = Count(camera) + 1;
            }
            else if (_live == CnxCondition.True)
            {
                _frame++;
            }
            _current = new TaskResult(camera, Count(camera), _frame);
            if (camera.Online && !IsFrozen)
            {
                _kept.Add(_current);
                if (_kept.Count > QueueLength)
                {
                    _kept.RemoveAt(0);
                }
            }
            _display.Invalidate();
            if (jobChanged)
            {
                ActiveJobNameChanged?.Invoke(this, EventArgs.Empty);
            }
            if (onlineChanged)
            {
                IsOnlineChanged?.Invoke(this, EventArgs.Empty);
            }
            if (camera.Online)
            {
                ResultChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
