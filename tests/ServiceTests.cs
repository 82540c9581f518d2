// Jobs of the service side and the controller-backed data: service list, configure camera,
// the camera configuration rules, IVSetup.xml through the controller, a RAPID data row.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cognex.Cnx.ComponentModel;
using DRAVEVIO.Robotics.IntegratedVision;
using Xunit;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

namespace IntegratedVision.Tests
{
    /// <summary>
    /// Each test runs on its own fresh copy of the sample controller and camera network made by the
    /// Sandbox constructor, so edits to SIO.cfg, RAPID.txt or HOME/IV in one test never reach
    /// another.
    /// </summary>
    public class ServiceTests : Sandbox
    {
        [Fact]
        public void ServiceViewListsItsTwoItemsAndActivatingEachOpensItsScreen()
        {
            var service = new TpsForm_Service();
            service.ShowMe(null);
            var list = Get<TpsListView>(service, "listView_ServiceOptions");
            // The order matters: Activate below picks rows by index, so 0 is Communication setup
            // and 1 is View camera image.
            Assert.Equal(new[] { "Communication setup", "View camera image" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

            // Activate selects the row and then calls the list's OnItemActivate by reflection,
            // which stands in for a tap on the selected row.
            Activate(list, 0);
            Assert.True(Get<TpsForm_ConfigureCamera>(service, "ComSetupForm").Visible);
            Activate(list, 1);
            Assert.True(Get<TpsForm_ViewCameraImage>(service, "ViewCameraForm").Visible);
        }

        [Fact]
        public void ConfigureCameraListsNetworkAndConfiguredCameras()
        {
            var form = OpenConfigureCamera();
            // Each row reads name|MAC|IP. The third row is a network camera with no configured
            // name, and Camera3 is configured but has no IP because it is not on the network.
            Assert.Equal(new[]
            {
                "Camera1|00:D0:24:11:22:01|127.0.0.11",
                "Camera2|00:D0:24:11:22:02|127.0.0.12",
                "|00:D0:24:11:22:03|127.0.0.13",
                "Camera3|00:D0:24:11:22:09|",
            }, Rows(form));
        }

        [Fact]
        public void DefineNamesANewCameraThenRenamesItAndRemoveDeletesIt()
        {
            var form = OpenConfigureCamera();
            // Row 2 is the unnamed camera with MAC 00:D0:24:11:22:03.
            Select(form, 2);
            var pad = Define(form);
            // An unnamed camera opens the keyboard with the default text Camera already selected.
            Assert.Equal("Camera", pad.SelectedText);
            Type(pad, "Sorter");
            Assert.Equal("Sorter|00:D0:24:11:22:03|127.0.0.13", Rows(form)[2]);
            Assert.Equal("00:D0:24:11:22:03", Configured("Sorter"));
            // Defining a name both updates the helper's configured list and writes a COM_APP line
            // keyed by MAC into the controller's SIO.cfg.
            Assert.Contains("COM_APP: -Type \"CAMERA\" -Trp \"TCPIPSER\" -MAC \"00:D0:24:11:22:03\" -Name \"Sorter\"", SioCfg);
            // Each change to the configuration asks for a warm restart. Answering No must close
            // the prompt without leaving a second one open.
            Press(MessageBoxWith("Warm restart"), "No");
            Assert.Null(MessageBoxWith("Warm restart"));

            Select(form, 2);
            // A camera that already has a name opens the keyboard with that name, not the default.
            Assert.Equal("Sorter", Define(form).SelectedText);
            Type(pad, "Sorter2");
            Assert.Equal("00:D0:24:11:22:03", Configured("Sorter2"));
            Assert.Null(Configured("Sorter"));
            // A rename replaces the entry instead of adding one: the three configured sample
            // cameras plus Sorter give 4, and the count is still 4 after the rename.
            Assert.Equal(4, CameraNetworkHelper.Instance.ConfiguredCameras.Count);
            Press(MessageBoxWith("Warm restart"), "Yes");
            Assert.Null(MessageBoxWith("Warm restart"));

            Select(form, 2);
            Click(Get<MenuItem>(form, "menuItem_Remove"));
            Assert.Null(Configured("Sorter2"));
            Assert.DoesNotContain("Sorter2", SioCfg);
            // Remove clears the MAC column and the SIO.cfg entry, but the row keeps the last name
            // shown.
            Assert.Equal("Sorter2||127.0.0.13", Rows(form)[2]);
            Press(MessageBoxWith("Warm restart"), "No");
        }

        [Fact]
        public void RemoveOfAnUnconfiguredCameraShowsAMessageAndCancelKeepsTheName()
        {
            var form = OpenConfigureCamera();
            // This snapshot lets the test check that neither the failed remove nor the cancelled
            // rename writes to SIO.cfg.
            string before = SioCfg;
            Select(form, 2);
            Click(Get<MenuItem>(form, "menuItem_Remove"));
            // Removing a camera that was never configured shows an error and no warm restart
            // prompt.
            Assert.NotNull(MessageBoxWith("could not be removed"));
            Assert.Null(MessageBoxWith("Warm restart"));
            Press(MessageBoxWith("could not be removed"), "OK");

            Select(form, 0);
            var pad = Define(form);
            // The text is set but not confirmed, so Cancel must discard it.
            pad.SelectedText = "Other";
            Click(pad, "Cancel");
            Assert.Equal(before, SioCfg);
            Assert.Equal("Camera1|00:D0:24:11:22:01|127.0.0.11", Rows(form)[0]);
            Assert.Null(MessageBoxWith("Warm restart"));
        }

        [Fact]
        public void IdentifyShowsALiveViewWithTheCameraDataAndRefreshRereads()
        {
            var form = OpenConfigureCamera();
            Select(form, 0);
            Click(Get<MenuItem>(form, "menuItem_Identify"));
            var identify = Get<TpsForm_IdentifyCamera>(form, "_identifyCameraForm");
            Assert.True(identify.Visible);
            // The identify form fills its IP, MAC and Name labels from the selected row.
            Assert.Equal(new[] { "127.0.0.11", "00:D0:24:11:22:01", "Camera1" }, new[] { "IP", "MAC", "Name" }
                .Select(n => Get<Control>(identify, "tpsLabel_CamData_" + n + "_Value").Text));
            var display = Get<CameraDisplay>(identify, "_cnxHmiDisplay");
            // The display connects asynchronously, so Pump runs the message loop for up to five
            // seconds until the state changes.
            Assert.True(Pump(() => display.ConnectionState == CnxConnectionState.Connected));
            Click(Get<MenuItem>(identify, "menuItem_Close"));
            Assert.True(Pump(() => display.ConnectionState == CnxConnectionState.Disconnected));

            // SIO.cfg is changed behind the form's back. The row stays unnamed until Refresh
            // rereads the configuration.
            File.AppendAllText(SioFile, "COM_APP: -Name \"Sorter\" -Type \"CAMERA\" -Trp \"TCPIPSER\" -MAC \"00:D0:24:11:22:03\"\n");
            Assert.Equal("|00:D0:24:11:22:03|127.0.0.13", Rows(form)[2]);
            Click(Get<MenuItem>(form, "menuItem_Refresh"));
            Assert.Equal("Sorter|00:D0:24:11:22:03|127.0.0.13", Rows(form)[2]);
        }

        [Fact]
        public void CamerasAreMatchedByMacAndOnlyConfiguredConnectedOnesAreUsable()
        {
            var helper = CameraNetworkHelper.Instance;
            // Usable cameras are the configured ones that are also on the network. Camera3 has no
            // IP, so it is left out.
            Assert.Equal(new[] { "Camera1", "Camera2" }, helper.UsableCameras.Select(c => c.Name));

            // A dashed MAC is the same camera: the entry is renamed, not added.
            helper.ConfigureCamera(new CameraInfo { MACAddress = "00-D0-24-11-22-01", Name = "Left" });
            // Left keeps Camera1's place in the configured list.
            Assert.Equal(new[] { "Left", "Camera2", "Camera3" }, helper.ConfiguredCameras.Select(c => c.Name));
            // AllCameras counts the three network cameras plus the configured-only Camera3.
            Assert.Equal(4, helper.AllCameras.Count);
            // The usable list comes back as Camera2 then Left, not in configured order. In both
            // asserts the expected order matches name order.
            Assert.Equal(new[] { "Camera2", "Left" }, helper.UsableCameras.Select(c => c.Name));

            // UnConfigureCamera finds the entry by name alone and returns true when it removed
            // one.
            Assert.True(helper.UnConfigureCamera(new CameraInfo { Name = "Left" }));
            Assert.DoesNotContain(helper.ConfiguredCameras, c => c.MACAddress == "00:D0:24:11:22:01");
            Assert.Equal(new[] { "Camera2" }, helper.UsableCameras.Select(c => c.Name));
            // A second removal of the same name finds nothing and returns false.
            Assert.False(helper.UnConfigureCamera(new CameraInfo { Name = "Left" }));
        }

        [Fact]
        public void ViewItemsAreSavedToTheControllerAndLoadedBack()
        {
            // The IV folder under HOME is created first, because Install would normally create it
            // and this test does not run Install.
            Directory.CreateDirectory(Path.Combine(Home, "IV"));
            var items = new ViewItems();
            // LoadSettings returns false while there is no IVSetup.xml to read.
            Assert.False(items.LoadSettings(true));
            var job = new JobItem { Name = "PartCheck" };
            job.Data.Add(new DataItem { Index = 1, VariableName = "RAPID/T_ROB1/MainModule/counter", Text = "Count" });
            // Indexes 1 and 3 leave a gap, which the save and load must keep as it is.
            job.Data.Add(new DataItem { Index = 3, IsLabel = true, Text = "Parts" });
            var camera = new CameraItem { Name = "Camera1" };
            camera.Jobs.Add(job);
            items.Cameras.Add(camera);
            Assert.True(items.SaveSettings());
            Assert.True(File.Exists(Path.Combine(Home, "IV", "IVSetup.xml")));

            var loaded = new ViewItems();
            Assert.Empty(loaded.Cameras);
            Assert.True(loaded.LoadSettings(true));
            var data = loaded.GetCamera("Camera1").GetJob("PartCheck").Data;
            // ToString drops the RAPID prefix and joins task, module and name with dashes. A label
            // shows its text instead.
            Assert.Equal(new[] { "1: Data: T_ROB1 - MainModule - counter", "3: Label: Parts" }, data.Select(d => d.ToString()));
            Assert.Equal("Count", data[0].Text);
            // Asking for a missing job or camera returns an object with an empty Name, not null.
            Assert.Equal(string.Empty, loaded.GetCamera("Camera1").GetJob("Calib").Name);
            Assert.Equal(string.Empty, loaded.GetCamera("Camera9").Name);
        }

        [Fact]
        public void RapidNumRowShowsTwoDecimalsAndFollowsTheController()
        {
            var host = new Form();
            // The variable path becomes the segments T_ROB1, MainModule and counter.
            var row = new TpsControl_DataItem(host, "counter", "RAPID/T_ROB1/MainModule/counter".Replace("RAPID/", "").Split('/'));
            host.Controls.Add(row);
            host.Show();
            Assert.Equal("counter", row.DataName);
            // RAPID.txt holds counter := 12.34567, and the format #0.## rounds it to 12.35.
            // Formatting the float here keeps the expected decimal separator in the current
            // culture.
            Assert.Equal(12.35f.ToString("#0.##"), row.DataValue);

            string rapid = Path.Combine(ControllerFolder, "RAPID.txt");
            File.WriteAllText(rapid, File.ReadAllText(rapid).Replace("counter := 12.34567", "counter := 7.891"));
            // The row reads the controller again on its own, so Pump waits for 7.891 to show as
            // 7.89. The current value is the failure message.
            Assert.True(Pump(() => row.DataValue == 7.89f.ToString("#0.##")), row.DataValue);
        }

        string SioFile { get { return Path.Combine(ControllerFolder, "SIO.cfg"); } }

        string SioCfg { get { return File.ReadAllText(SioFile); } }

        /// <summary>
        /// Returns the MAC of the configured camera with this exact name, or null when there is
        /// none.
        /// </summary>
        static string Configured(string name)
        {
            return CameraNetworkHelper.Instance.ConfiguredCameras.Where(c => c.Name == name).Select(c => c.MACAddress).FirstOrDefault();
        }

        static TpsForm_ConfigureCamera OpenConfigureCamera()
        {
            var form = new TpsForm_ConfigureCamera();
            form.ShowMe(null);
            return form;
        }

        static string[] Rows(TpsForm_ConfigureCamera form)
        {
            return Get<TpsListView>(form, "listView_Cameras").Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        /// <summary>
        /// Clearing first leaves exactly one row selected. DoEvents lets the form's selection
        /// handlers run before the next menu click.
        /// </summary>
        static void Select(TpsForm_ConfigureCamera form, int row)
        {
            var list = Get<TpsListView>(form, "listView_Cameras");
            list.SelectedIndices.Clear();
            list.Items[row].Selected = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Opening the name keyboard through the Define menu item, and checking that it shows, is
        /// the shared first step of every rename.
        /// </summary>
        static DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad Define(TpsForm_ConfigureCamera form)
        {
            Click(Get<MenuItem>(form, "menuItem_Define"));
            var pad = Get<DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad>(form, "alphaPad_SetCameraName");
            Assert.True(pad.Visible);
            return pad;
        }

        /// <summary>Types a name on the keyboard and presses OK.</summary>
        static void Type(DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad pad, string text)
        {
            pad.SelectedText = text;
            Click(pad, "OK");
            Assert.False(pad.Visible);
        }
    }
}
