// Jobs of the cameras as the operator and the service engineer see them: operator camera and
// connection, raw camera data, recorder, View camera image, camera display taps, busy camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cognex.Cnx.ComponentModel;
using Cognex.Cnx.Services;
using Cognex.Cnx.View;
using DRAVEVIO.Robotics.IntegratedVision;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using TpsComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using TpsMenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace IntegratedVision.Tests
{
    /// <summary>
    /// Drives the camera side of the operator view and of Service &gt; View camera image by finding
    /// their controls and fields by name and clicking, choosing and pressing them. Each test then
    /// checks only what is shown: connection states, combo entries, menu states, files on disk,
    /// message boxes and values read from the display's services. OpenOperator can record every
    /// connection change together with the block text shown at that moment, so a test can compare
    /// the whole sequence. The busy-camera tests open both views at once: the operator view holds
    /// Camera1, and View camera image then asks for the same camera.
    /// </summary>
    public class CameraTests : Sandbox
    {
        /// <summary>
        /// Both busy-camera tests look for a message box with this text, wait for it, press one of
        /// its buttons, and then check that it is gone.
        /// </summary>
        const string InUse = "The camera is used by another connection";

        /// <summary>The operator view as the start page builds it, shown and connected to its first camera.</summary>
        TpsForm_Operator OpenOperator(List<string> states = null)
        {
            var form = new TpsForm_Operator();
            // The handler is attached before ShowMe so that the first Connecting change is also
            // recorded; each entry reads like "Connecting:Connecting to Camera1".
            if (states != null)
                Display(form).ConnectionStateChanged += (s, e) => states.Add(Display(form).ConnectionState + ":" + Block(form));
            form.ShowMe(null);
            // Connected alone is not enough: the time label must also be filled, so every caller
            // can read a first inspection time.
            Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected && Text(form, "_timeLabel") != ""));
            return form;
        }

        /// <summary>Service > View camera image, as the service engineer opens it.</summary>
        TpsForm_ViewCameraImage OpenViewCameraImage()
        {
            var service = new TpsForm_Service();
            service.ShowMe(null);
            // Activating row 1 of the service options is expected to open View camera image, which
            // is then read from the service form's ViewCameraForm field.
            Activate(Get<TpsListView>(service, "listView_ServiceOptions"), 1);
            return Get<TpsForm_ViewCameraImage>(service, "ViewCameraForm");
        }

        static CameraDisplay Display(Form form) { return Get<CameraDisplay>(form, form is TpsForm_Operator ? "_cnxHmiDisplay" : "cameraDisplay1"); }
        /// <summary>
        /// Services are asked of the display, so the results, queue, live and zoom services always
        /// belong to its current connection.
        /// </summary>
        static T Service<T>(Form form) { return (T)Display(form).GetService(typeof(T)); }
        static string Text(Form form, string label) { return Get<Control>(form, label).Text; }
        static TpsMenuItem Menu(Form form, string item) { return Get<TpsMenuItem>(form, item); }
        /// <summary>
        /// Comparing with a boxed true makes a null or non-bool Value read as off.
        /// </summary>
        static bool Led(Form form) { return Equals(Get<Led>(form, "led_Running").Value, true); }
        static string[] Entries(Form form) { return Get<TpsComboBox>(form, "comboBox_CameraSelection").Items.Cast<object>().Select(i => i.ToString()).ToArray(); }
        static void Choose(Form form, int index) { Get<TpsComboBox>(form, "comboBox_CameraSelection").SelectedIndex = index; }

        /// <summary>The connection block's texts while it is shown, "-" when the image shows.</summary>
        static string Block(Form form)
        {
            // Trim drops the joining space when the second text is empty; while connecting, for
            // example, this gives "Connecting to Camera1".
            return Get<Panel>(form, "_blockPanel").Visible ? (Text(form, "_blockText1") + " " + Text(form, "_blockText2")).Trim() : "-";
        }

        static string[] Rows(Control parent)
        {
            // Depth-first over all nested controls; it collects the DataName of each data item and
            // does not look inside a data item.
            return parent.Controls.Cast<Control>().SelectMany(c => c is TpsControl_DataItem ? new[] { ((TpsControl_DataItem)c).DataName } : Rows(c)).ToArray();
        }

        static void Tap(Form form)
        {
            CameraDisplay display = Display(form);
            // The display ignores a tap within 1 s of the last accepted one: move that one back.
            typeof(CameraDisplay).GetField("_tick", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(display, Environment.TickCount - 2000);
            // OnClick is called by reflection, so no mouse input is needed to count as a tap.
            Call(display, "OnClick", EventArgs.Empty);
        }

        [Fact]
        public void OperatorViewConnectsItsCameraAndShowsJobLedAndInspectionTime()
        {
            var states = new List<string>();
            using (var form = OpenOperator(states))
            {
                // LOGGINGON still shows the connect text, and the block hides ("-") only once the
                // state is Connected.
                Assert.Equal(new[] { "Connecting:Connecting to Camera1", "LOGGINGON:Connecting to Camera1", "Connected:-" }, states);
                // Only the connected camera's entry carries its active job in parentheses.
                Assert.Equal(new[] { "Camera1 - (PartCheck)", "Camera2", "Camera3" }, Entries(form));
                Assert.Equal("PartCheck", Text(form, "tpsLabel_ActiveJobDisplay"));
                Assert.True(Led(form));
                Assert.True(Menu(form, "menuItem_Recorder").Enabled);
                // ParseExact throws unless the label has exactly this form, with tenths of a
                // second; the one-minute window accepts any current clock time.
                DateTime time = DateTime.ParseExact(Text(form, "_timeLabel"), "yyyy-MM-dd HH:mm:ss.f", CultureInfo.InvariantCulture);
                Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ChoosingACameraConnectsItAndOneOffTheNetworkStaysNotConnected()
        {
            var states = new List<string>();
            using (var form = OpenOperator(states))
            {
                // Camera1 runs at least 8 inspections first, so its count is well above the one
                // Camera2 starts from.
                Assert.True(Pump(() => Convert.ToInt32(Service<ICnxResultsService>(form).GetValue("Job.Inspection_Count")) >= 8));
                states.Clear();
                Choose(form, 2);
                Assert.True(Pump(() => states.Any(s => s.StartsWith("Disconnected"))));
                // Camera3 never reaches LOGGINGON: the connect fails, and the block then reads
                // "Not connected".
                Assert.Equal(new[] { "Connecting:Connecting to Camera3", "Disconnected:Not connected" }, states);
                Assert.False(Led(form));
                Assert.False(Menu(form, "menuItem_Recorder").Enabled);

                Choose(form, 1);
                Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected && form.CurrentJob == "Calib"));
                Assert.Equal(new[] { "Camera1", "Camera2 - (Calib)", "Camera3" }, Entries(form));
                Assert.Equal("-", Block(form));
                // The network text lists Calib as offline, so the LED stays off while Camera2 is
                // connected.
                Assert.False(Led(form));

                // Camera2 counts from its own start, below Camera1's count, and the time follows it.
                string time = Text(form, "_timeLabel");
                // Setting Calib online makes Camera2 inspect, so the time label must change.
                WriteNetwork(t => t.Replace("Calib     | offline", "Calib     | online"));
                Assert.True(Pump(() => Text(form, "_timeLabel") != time, 2000));
            }
        }

        [Fact]
        public void ChangesOnTheCameraAndTheNetworkShowInTheOperatorView()
        {
            Directory.CreateDirectory(Path.Combine(Home, "IV"));
            // The setup stores rows only for job Assembly, so nothing shows until Camera1 switches
            // to that job.
            File.WriteAllText(Path.Combine(Home, "IV", "IVSetup.xml"),
                "<ViewItems><Cameras><Camera Name=\"Camera1\"><Jobs><Job Name=\"Assembly\"><JobData>" +
                "<DataItem Index=\"0\" IsLabel=\"true\"><Text>Assembly data</Text></DataItem>" +
                "</JobData></Job></Jobs></Camera></Cameras></ViewItems>");
            using (var form = OpenOperator())
            {
                Assert.Empty(Rows(form.RapidDataView));

                // One edit changes Camera1's job and sets it offline; the view must turn the LED
                // off and load Assembly's rows.
                WriteNetwork(t => t.Replace("PartCheck | online", "Assembly | offline"));
                Assert.True(Pump(() => !Led(form) && Rows(form.RapidDataView).Length > 0));
                Assert.Equal(new[] { "Assembly data" }, Rows(form.RapidDataView));
                Assert.Equal("Camera1 - (Assembly)", Entries(form)[0]);

                WriteNetwork(t => string.Join("\n", t.Split('\n').Where(l => !l.StartsWith("127.0.0.11"))));
                CameraNetworkHelper.Instance.Refresh();
                // An unreachable camera is listed as "(name - Disconnected)", and the job suffix
                // goes with it.
                Assert.True(Pump(() => Entries(form)[0] == "(Camera1 - Disconnected)"));
                Assert.Equal("Camera2", Entries(form)[1]);
                Assert.Equal("(Camera3 - Disconnected)", Entries(form)[2]);
            }
        }

        [Fact]
        public void RawCameraDataListsEachResultWithAtMostTwoDecimals()
        {
            using (var form = OpenOperator())
            {
                // Raw data hides the RAPID data view and shows the results list in its place.
                Click(Menu(form, "menuItem_RawData"));
                var list = Get<TpsListView>(form, "listView_Results");
                Assert.True(list.Visible);
                Assert.False(form.RapidDataView.Visible);
                // Numbers show at most two decimals, whole numbers show none, and text that is not
                // a number is shown as it is.
                Assert.Equal(new[] { "Tool.Name=gear", "Tool.X=12.35", "Tool.Angle=not a number", "Tool.Pass=1", "Tool.Count=3" },
                    list.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text));
            }
        }

        [Fact]
        public void RecorderSavesTheFrozenImagesToTheIvFolder()
        {
            using (var form = OpenOperator())
            {
                // At least two queued results are needed so the filmstrip has images to freeze.
                Assert.True(Pump(() => Service<ICnxResultsQueueService>(form).GetStatus().Length >= 2));
                Click(Menu(form, "menuItem_ShowRecorder"));
                Assert.True(Display(form).ShowFilmstrip);
                // Saving stays disabled until the recorder is frozen.
                Assert.False(Menu(form, "menuItem_SaveFilmStrip").Enabled);

                Click(Menu(form, "menuItem_FreezeRecorder"));
                Assert.True(Menu(form, "menuItem_FreezeRecorder").Checked);
                Assert.True(Menu(form, "menuItem_SaveFilmStrip").Enabled);
                // The count is taken after freezing, and exactly this many files must be saved.
                int kept = Service<ICnxResultsQueueService>(form).GetStatus().Length;

                // The IV folder must exist beforehand; RecorderSaveFailureShowsAMessage shows that
                // a save without it fails.
                Directory.CreateDirectory(Path.Combine(Home, "IV"));
                Click(Menu(form, "menuItem_SaveFilmStrip"));
                string[] saved = Directory.GetFiles(Path.Combine(Home, "IV")).Select(Path.GetFileName).ToArray();
                Assert.Equal(kept, saved.Length);
                // Names are IVImage, one digit, an underscore and a yyyy-MM-dd-HH-mm-ss time,
                // ending in .bmp.
                Assert.All(saved, f => Assert.Matches(@"^IVImage\d_\d{4}-\d\d-\d\d-\d\d-\d\d-\d\d\.bmp$", f));
                // No IVImage file may be left behind in the temp folder under the current
                // directory.
                Assert.Empty(Directory.GetFiles("temp", "IVImage*"));
                Assert.Null(MessageBoxWith("could not be saved"));

                Click(Menu(form, "menuItem_FreezeRecorder"));
                Assert.False(Menu(form, "menuItem_SaveFilmStrip").Enabled);
            }
        }

        [Fact]
        public void RecorderSaveFailureShowsAMessage()
        {
            using (var form = OpenOperator())
            {
                Click(Menu(form, "menuItem_FreezeRecorder"));
                Click(Menu(form, "menuItem_SaveFilmStrip"));
                Form box = MessageBoxWith("The images could not be saved.");
                Assert.NotNull(box);
                Press(box, "OK");
                // The failing save does not create the IV folder.
                Assert.False(Directory.Exists(Path.Combine(Home, "IV")));
            }
        }

        [Fact]
        public void ViewCameraImageListsUsableCamerasAndConnectsTheChosenOne()
        {
            var form = OpenViewCameraImage();
            // Camera3 is left out because it is not on the network; only cameras that can be used
            // are listed.
            Assert.Equal(new[] { "Camera1", "Camera2" }, Entries(form));
            Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected));
            Assert.Equal("PartCheck", Display(form).ChangeJobService.ActiveJobName);

            Choose(form, 1);
            Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected && Display(form).ChangeJobService.ActiveJobName == "Calib"));
        }

        [Fact]
        public void LiveVideoIsRefusedWhileTheCameraIsOnlineAndTogglesWhileOffline()
        {
            var form = OpenViewCameraImage();
            TpsMenuItem live = Menu(form, "menuItem_LiveVideo");
            Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected));
            // Camera1 is online, so live video is refused with a message and stays unchecked.
            Click(live);
            Form box = MessageBoxWith("Live video can not be shown while the camera is online.");
            Assert.NotNull(box);
            Press(box, "OK");
            Assert.False(live.Checked);

            Choose(form, 1);
            Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected && Display(form).ChangeJobService.ActiveJobName == "Calib"));
            // Camera2 runs Calib, which is offline, so live video switches on and off with each
            // click.
            Click(live);
            Assert.True(live.Checked);
            Assert.Equal(CnxCondition.True, Service<ICnxLiveAcquisitionService>(form).LiveAcquisition);
            Click(live);
            Assert.False(live.Checked);
            Assert.Equal(CnxCondition.False, Service<ICnxLiveAcquisitionService>(form).LiveAcquisition);
            Assert.Null(MessageBoxWith("Live video can not"));
        }

        [Fact]
        public void ZoomAndPanButtonsChangeTheShownRegion()
        {
            var form = OpenViewCameraImage();
            Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected));
            var zoomPan = Get<Control>(form, "tpsControl_ZoomPan1");
            var region = Service<ICnxZoomPanSettingsService>(form);
            // Clicks the named button inside the zoom/pan control the given number of times.
            Action<string, int> press = (button, times) =>
            {
                for (int i = 0; i < times; i++)
                    Get<System.Windows.Forms.Button>(zoomPan, button).PerformClick();
            };
            // The invariant culture keeps '.' as the decimal mark, for example "0.25x1 at 50,0".
            Func<string> shown = () => string.Format(CultureInfo.InvariantCulture, "{0}x{1} at {2},{3}", region.ROISize.X, region.ROISize.Y, region.Offset.X, region.Offset.Y);

            press("button_ZoomIn", 3);
            Assert.Equal("4x1 at 0,0", shown());
            // Five zoom-outs from 4 end at 0.25, and ROISize.Y stays 1 throughout.
            press("button_ZoomOut", 5);
            Assert.Equal("0.25x1 at 0,0", shown());
            press("button_PanRight", 2);
            press("button_PanDown", 1);
            press("button_PanLeft", 1);
            // Two steps right and one left leave one step right, so each pan step moves the offset
            // by 50.
            Assert.Equal("0.25x1 at 50,50", shown());
            press("button_PanUp", 1);
            Assert.Equal("0.25x1 at 50,0", shown());
            press("button_ZoomToFit", 1);
            // Zoom to fit sets the region to the full 640x480 image, and the next zoom-in starts
            // again at 2.
            Assert.Equal("640x480 at 0,0", shown());
            press("button_ZoomIn", 1);
            Assert.Equal("2x1 at 0,0", shown());
        }

        [Fact]
        public void TapMaximisesTheImageAndATapOrAFreezeRestoresIt()
        {
            using (var form = OpenOperator())
            {
                CameraDisplay display = Display(form);
                Control panel = display.Parent;
                var normal = display.Bounds;

                Tap(form);
                // While maximised, the display is taken out of its panel and put on the form
                // itself.
                Assert.Same(form, display.Parent);
                Assert.Equal(new System.Drawing.Rectangle(0, 0, 640, 480), display.Bounds);
                // This click comes without moving the tick back, so it falls within 1 s and is
                // ignored: the image stays maximised.
                Call(display, "OnClick", EventArgs.Empty);
                Assert.Same(form, display.Parent);

                Tap(form);
                Assert.Same(panel, display.Parent);
                Assert.Equal(normal, display.Bounds);

                Tap(form);
                // Freezing the recorder while maximised must also put the display back in its
                // panel.
                Click(Menu(form, "menuItem_FreezeRecorder"));
                Assert.True(Pump(() => display.Parent == panel));
                Assert.Equal(normal, display.Bounds);
            }
        }

        [Fact]
        public void BusyCameraOkBreaksTheOtherConnection()
        {
            var states = new List<string>();
            using (var operatorView = OpenOperator())
            {
                // Attached after OpenOperator has returned, so only the changes caused by the
                // second view are recorded.
                Display(operatorView).ConnectionStateChanged += (s, e) => states.Add(Display(operatorView).ConnectionState + ":" + Block(operatorView));
                var form = OpenViewCameraImage();
                // Camera1 is still held by the operator view, so View camera image stays
                // disconnected and asks with this box.
                Assert.True(Pump(() => MessageBoxWith(InUse) != null));
                Assert.Equal(CnxConnectionState.Disconnected, Display(form).ConnectionState);

                var connects = new List<string>();
                // Attached while the box is still open, so the whole reconnect after OK is
                // recorded.
                Display(form).ConnectionStateChanged += (s, e) => connects.Add(Display(form).ConnectionState.ToString());
                Press(MessageBoxWith(InUse), "OK");
                Assert.True(Pump(() => Display(form).ConnectionState == CnxConnectionState.Connected && states.Count == 2));
                // Handles any state changes still queued, so the exact lists below are complete.
                Application.DoEvents();
                // The operator view loses Camera1 with its image still shown ("-"), then reports
                // Not connected.
                Assert.Equal(new[] { "ConnectionLost:-", "Disconnected:Not connected" }, states);
                Assert.Equal(new[] { "Connecting", "LOGGINGON", "Connected" }, connects);
                Assert.Equal("PartCheck", Display(form).ChangeJobService.ActiveJobName);
                Assert.Null(MessageBoxWith(InUse));
            }
        }

        [Fact]
        public void BusyCameraCancelLeavesBothConnectionsAsTheyWere()
        {
            using (var operatorView = OpenOperator())
            {
                var form = OpenViewCameraImage();
                Assert.True(Pump(() => MessageBoxWith(InUse) != null));
                Press(MessageBoxWith(InUse), "Cancel");

                string time = Text(operatorView, "_timeLabel");
                // After Cancel the operator view still updates its inspection time.
                Assert.True(Pump(() => Text(operatorView, "_timeLabel") != time));
                Assert.Equal(CnxConnectionState.Connected, Display(operatorView).ConnectionState);
                Assert.Equal("-", Block(operatorView));
                Assert.Equal(CnxConnectionState.Disconnected, Display(form).ConnectionState);
                Assert.Null(MessageBoxWith(InUse));

                Click(Menu(form, "menuItem_LiveVideo"));
                // With no connection, a live video click leaves the item unchecked.
                Assert.False(Menu(form, "menuItem_LiveVideo").Checked);
            }
        }
    }
}
