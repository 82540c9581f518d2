/*
 * Shows the cameras that CameraNetworkHelper knows about in a three-column list of name, physical
 * (MAC) address and IP address, and lets the user name, identify or unconfigure the selected
 * camera. Selecting a row copies that row's texts into one shared CameraInfo object, and the
 * Define, Identify and Remove commands all act on that object. Define and Remove write their
 * result back into the selected row and then offer a warm restart of the controller. The list is
 * rebuilt from the helper's camera collection at construction, on Refresh, and whenever the helper
 * raises its change event, which is marshalled onto the UI thread. The event subscription made in
 * the constructor is removed again in Dispose.
 */
namespace DRAVEVIO.Robotics.IntegratedVision;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using Menu = DRAVEVIO.Robotics.Tps.Windows.Forms.Menu;

public class TpsForm_ConfigureCamera : TpsForm
{
    // Camera Info that has been selected from the list to be configured
    private CameraInfo CurrentSelectedCamInfo = new CameraInfo();

    /// <summary>
    /// The alpha pad is never added to Controls; it appears as a separate popup through ShowMe, and
    /// its result is read in its Closing handler.
    /// </summary>
    private DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad alphaPad_SetCameraName;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView listView_Cameras;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Options;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Define;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Identify;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Remove;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Refresh;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_Instruction;
    private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Close;

    /// <summary>
    /// These strings are filled by InitializeFromResources, so they are null until that method has
    /// run.
    /// </summary>
    private string _sCameraDefaultName;
    private string _sRestartMsgBox_Header;
    private string _sRestartMsgBox_Message;
    private string _sColumnHeader_Name;
    private string _sColumnHeader_MAC;
    private string _sColumnHeader_IP;
    private string _sFailToUnConfigureMsgBox_Header;
    private string _sFailToUnConfigureMsgBox_Message;
    private string _sProgressWnd_Wait_CamIdentification_Message;
    private string _sProgressWnd_Wait_CamIdentification_Header;
    private string _sProgressWnd_Wait_WaitText;


    /// <summary>
    /// The constructor builds the controls, localizes them, adds the columns, wires the handlers
    /// and fills the list, so the form shows current cameras as soon as it is created.
    /// </summary>
    public TpsForm_ConfigureCamera()
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();
        // This must run after InitializeComponent, because it sets texts on the controls created
        // there. It must also run before the headers are built, because it fills the header
        // strings they use.
        InitializeFromResources();

        ColumnHeader nameHeader = new ColumnHeader(_sColumnHeader_Name);
        ColumnHeader macHeader = new ColumnHeader(_sColumnHeader_MAC);
        ColumnHeader ipHeader = new ColumnHeader(_sColumnHeader_IP);

        listView_Cameras.Columns.Add(nameHeader);
        listView_Cameras.Columns.Add(macHeader);
        listView_Cameras.Columns.Add(ipHeader);

        // Stretch the headers to the columns
        foreach (ColumnHeader ch in listView_Cameras.Columns)
        {
            // Integer division splits the width evenly. For example, 634 / 3 gives 211 per column,
            // so 633 pixels are used and 1 is left over.
            ch.Width = listView_Cameras.Width / listView_Cameras.Columns.Count;
        }

        // These Click handlers are wired here rather than in InitializeComponent, and Dispose
        // unhooks each of them.
        menuItem_Define.Click += menuItem_Define_Click;
        menuItem_Identify.Click += menuItem_Identify_Click;
        menuItem_Remove.Click += menuItem_Remove_Click;
        menuItem_Refresh.Click += menuItem_Refresh_Click;
        menuItem_Close.Click += menuItem_Close_Click;

        // The helper is a singleton, so this subscription keeps a reference to the form until
        // Dispose removes it.
        CameraNetworkHelper.Instance.ConnectedCamerasChanged += OnCameraListChanged;

        alphaPad_SetCameraName.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CAMERA_NAME");

        // Define, Identify and Remove start disabled in InitializeComponent, so none of them can
        // act on the empty CurrentSelectedCamInfo until a row is selected.
        UpdateCamList();
    }

    /// <summary>
    /// Dispose(bool disposing) executes in two distinct scenarios.
    /// If disposing equals true, the method has been called directly
    /// or indirectly by a user's code. Managed and unmanaged resources
    /// can be disposed.
    /// If disposing equals false, the method has been called by the
    /// runtime from inside the finalizer and you should not reference
    /// other objects. Only unmanaged resources can be disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The IsDisposed guard makes a second call to Dispose do nothing.
        if (!IsDisposed)
        {
            try
            {
                if (disposing)
                {
                    // Unsubscribing first stops the helper from calling OnCameraListChanged, and
                    // therefore Invoke, on a form that is being torn down.
                    CameraNetworkHelper.Instance.ConnectedCamerasChanged -= OnCameraListChanged;

                    //required by Dcl.OBWin.BaseForm.Dispose(disposing)
                    if (alphaPad_SetCameraName != null)
                    {
                        alphaPad_SetCameraName.Dispose();
                        alphaPad_SetCameraName = null;
                    }
                    if (this.listView_Cameras != null)
                    {
                        this.listView_Cameras.Items.Clear();
                        this.listView_Cameras.Dispose();
                        this.listView_Cameras = null;
                    }
                    if (this.menuItem_Define != null)
                    {
                        this.menuItem_Define.Click -= menuItem_Define_Click;
                        this.menuItem_Define.Dispose();
                        this.menuItem_Define = null;
                    }
                    if (this.menuItem_Identify != null)
                    {
                        this.menuItem_Identify.Click -= menuItem_Identify_Click;
                        this.menuItem_Identify.Dispose();
                        this.menuItem_Identify = null;
                    }
                    if (this.menuItem_Remove != null)
                    {
                        this.menuItem_Remove.Click -= menuItem_Remove_Click;
                        this.menuItem_Remove.Dispose();
                        this.menuItem_Remove = null;
                    }
                    if (this.menuItem_Refresh != null)
                    {
                        this.menuItem_Refresh.Click -= menuItem_Refresh_Click;
                        this.menuItem_Refresh.Dispose();
                        this.menuItem_Refresh = null;
                    }
                    if (this.tpsLabel_Instruction != null)
                    {
                        this.tpsLabel_Instruction.Dispose();
                        this.tpsLabel_Instruction = null;
                    }
                    if (this.menuItem_Close != null)
                    {
                        this.menuItem_Close.Click -= menuItem_Close_Click;
                        this.menuItem_Close.Dispose();
                        this.menuItem_Close = null;
                    }
                    if (this.menuItem_Options != null)
                    {
                        this.menuItem_Options.Dispose();
                        this.menuItem_Options = null;
                    }
                    // The identify form is created lazily and cached, so this form owns it and
                    // disposes it here.
                    if (_identifyCameraForm != null)
                    {
                        _identifyCameraForm.Dispose();
                        _identifyCameraForm = null;
                    }
                } //if (disposing)
            }
            finally
            {
                // The finally block makes sure the base class still disposes even if disposing one
                // of the children throws.
                base.Dispose(disposing);
            }
        }
    }


    /// <summary>
    /// Define, Identify and Remove sit in the Options submenu, while Options, Refresh and Close are
    /// top-level menu items. The English texts set here are replaced by localized strings in
    /// InitializeFromResources.
    /// </summary>
    private void InitializeComponent()
    {
        this.alphaPad_SetCameraName = new DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad();
        this.listView_Cameras = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
        // menus 
        this.menuItem_Options = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.menuItem_Define = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.menuItem_Identify = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.menuItem_Remove = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.menuItem_Refresh = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.tpsLabel_Instruction = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
        this.menuItem_Close = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        this.SuspendLayout();
        //
        // alphaPad_CameraName
        //
        this.alphaPad_SetCameraName.ControlBorderStyle = System.Windows.Forms.BorderStyle.None;
        this.alphaPad_SetCameraName.EnableStringSelectorMenuItem = true;
        this.alphaPad_SetCameraName.Font = TpsFont.Font12b;
        this.alphaPad_SetCameraName.FormAppearance = false;
        this.alphaPad_SetCameraName.Icon = null;
        this.alphaPad_SetCameraName.SelectedText = "";
        this.alphaPad_SetCameraName.Size = new System.Drawing.Size(639, 390);
        this.alphaPad_SetCameraName.TabIndex = 0;
        this.alphaPad_SetCameraName.Closing += new System.ComponentModel.CancelEventHandler(alphaPad_SetCameraName_OnClosing);
        //
        // listView_Cameras
        //
        this.listView_Cameras.Font = TpsFont.Font12b;
        this.listView_Cameras.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this.listView_Cameras.Location = new System.Drawing.Point(3, 84);
        this.listView_Cameras.ShowSelection = true;
        this.listView_Cameras.Size = new System.Drawing.Size(634, 257);
        this.listView_Cameras.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
        this.listView_Cameras.TabIndex = 6;
        this.listView_Cameras.TopItemIndex = 0;
        this.listView_Cameras.View = System.Windows.Forms.View.Details;
        this.listView_Cameras.SelectedIndexChanged += new System.EventHandler(this.listView_Cameras_SelectedIndexChanged);
        //
        // menuItem_Options
        //
        this.menuItem_Options.Checked = false;
        this.menuItem_Options.DockToRight = false;
        this.menuItem_Options.Enabled = true;
        this.menuItem_Options.Image = null;
        this.menuItem_Options.ImageSelected = null;
        this.menuItem_Options.Index = 0;
        this.menuItem_Options.MenuItems.Add(this.menuItem_Define);
        this.menuItem_Options.MenuItems.Add(this.menuItem_Identify);
        this.menuItem_Options.MenuItems.Add(this.menuItem_Remove);
        this.menuItem_Options.Pressed = false;
        this.menuItem_Options.Text = "Options";
        this.menuItem_Options.Width = 128;
        //
        // menuItem_Define
        //
        this.menuItem_Define.Checked = false;
        this.menuItem_Define.DockToRight = false;
        this.menuItem_Define.Enabled = false;
        this.menuItem_Define.Image = null;
        this.menuItem_Define.ImageSelected = null;
        this.menuItem_Define.Index = 0;
        this.menuItem_Define.Pressed = false;
        this.menuItem_Define.Text = "Define";
        this.menuItem_Define.Width = 128;
        //
        // menuItem_Identify
        //
        this.menuItem_Identify.Checked = false;
        this.menuItem_Identify.DockToRight = false;
        this.menuItem_Identify.Enabled = false;
        this.menuItem_Identify.Image = null;
        this.menuItem_Identify.ImageSelected = null;
        this.menuItem_Identify.Index = 1;
        this.menuItem_Identify.Pressed = false;
        this.menuItem_Identify.Text = "Identify";
        this.menuItem_Identify.Width = 128;
        //
        // menuItem_Remove
        //
        this.menuItem_Remove.Checked = false;
        this.menuItem_Remove.DockToRight = false;
        this.menuItem_Remove.Enabled = false;
        this.menuItem_Remove.Image = null;
        this.menuItem_Remove.ImageSelected = null;
        this.menuItem_Remove.Index = 2;
        this.menuItem_Remove.Pressed = false;
        this.menuItem_Remove.Text = "Remove";
        this.menuItem_Remove.Width = 128;
        //
        // menuItem_Refresh
        //
        this.menuItem_Refresh.Checked = false;
        this.menuItem_Refresh.DockToRight = false;
        this.menuItem_Refresh.Enabled = true;
        this.menuItem_Refresh.Image = null;
        this.menuItem_Refresh.ImageSelected = null;
        this.menuItem_Refresh.Index = 1;
        this.menuItem_Refresh.Pressed = false;
        this.menuItem_Refresh.Text = "Refresh";
        this.menuItem_Refresh.Width = 128;
        //
        // tpsLabel_Instruction
        //
        this.tpsLabel_Instruction.Font = TpsFont.Font12b;
        this.tpsLabel_Instruction.Location = new System.Drawing.Point(3, 54);
        this.tpsLabel_Instruction.Size = new System.Drawing.Size(504, 24);
        this.tpsLabel_Instruction.TabIndex = 7;
        this.tpsLabel_Instruction.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
        this.tpsLabel_Instruction.Title = "For a camera to be used it must be given a name";
        //
        // menuItem_Close
        //
        this.menuItem_Close.Checked = false;
        this.menuItem_Close.DockToRight = true;
        this.menuItem_Close.Enabled = true;
        this.menuItem_Close.Image = null;
        this.menuItem_Close.ImageSelected = null;
        this.menuItem_Close.Index = 1;
        this.menuItem_Close.Pressed = false;
        this.menuItem_Close.Text = "Close";
        this.menuItem_Close.Width = 128;
        //
        // TpsForm_ConfigureCamera
        //
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.Controls.Add(this.tpsLabel_Instruction);
        this.Controls.Add(this.listView_Cameras);
        this.MainMenu.MenuItems.Add(this.menuItem_Options);
        this.MainMenu.MenuItems.Add(this.menuItem_Refresh);
        this.MainMenu.MenuItems.Add(this.menuItem_Close);
        this.Size = new System.Drawing.Size(640, 390);
        this.Text = "Configure Camera";
        this.Controls.SetChildIndex(this.listView_Cameras, 0);
        this.Controls.SetChildIndex(this.tpsLabel_Instruction, 0);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Called whenever the a camera connect or disconnect.
    /// Updates the camera list on the UI thread.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCameraListChanged(object sender, System.EventArgs e)
    {
        // The change event may be raised off the UI thread, so Invoke runs the rebuild on the UI
        // thread and blocks the raising thread until it finishes. The rebuild neither resets
        // CurrentSelectedCamInfo nor changes the menu states.
        Invoke(new System.EventHandler(
            (object s, System.EventArgs args) =>
            {
                UpdateCamList();
            }
       ));
    }

    private void menuItem_Define_Click(object sender, System.EventArgs e)
    {
        if (CurrentSelectedCamInfo != null)
        {
            // An unnamed camera gets the localized default name pre-filled, while a named camera
            // shows its current name for editing.
            if (CurrentSelectedCamInfo.Name == "")
            {
                alphaPad_SetCameraName.SelectedText = this._sCameraDefaultName;
            }
            else
            {
                alphaPad_SetCameraName.SelectedText = CurrentSelectedCamInfo.Name;
            }
            // ShowMe only opens the pad; the entered name is applied later, in
            // alphaPad_SetCameraName_OnClosing.
            this.alphaPad_SetCameraName.ShowMe(this);
        }
    }

    /// <summary>
    /// This is called whenever a camera in the listview control is selected
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listView_Cameras_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // SelectedIndex is -1 when no row is selected, and then the three camera commands are
        // disabled.
        if (listView_Cameras.SelectedIndex != -1)
        {
            // Copying the selected row into the shared object here is what lets Define, Identify
            // and Remove know which camera to act on.
            CreateCamInfoFromListViewItem(listView_Cameras.SelectedItem);
            EnableMenuItems(true);
        }
        else
        {
            EnableMenuItems(false);
        }
    }

    /// <summary>
    /// Called when the keyboard window is closing 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void alphaPad_SetCameraName_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Only an OK result applies the name; any other result leaves the camera and its row
        // unchanged.
        if (this.alphaPad_SetCameraName.DialogResult == DialogResult.OK)
        {
            // Assign the camera name to the currently selected camera and
            // Call the camera helper
            CurrentSelectedCamInfo.Name = alphaPad_SetCameraName.SelectedText;
            // The name is written into the shared object first, so the helper receives the new
            // name together with the selected row's MAC and IP.
            CameraNetworkHelper.Instance.ConfigureCamera(CurrentSelectedCamInfo);

            // Visually update the name on the form
            CreateListViewItemFromCamInfo(CurrentSelectedCamInfo);

            // Show the message box telling the user to restart
            GTPUMessageBox.Show(this, this.WarmStart_Ack, _sRestartMsgBox_Message, _sRestartMsgBox_Header, MessageBoxIcon.Information, MessageBoxButtons.YesNo);
        }
    }


    /// <summary>
    /// The WarmStart_Ack method registers messages acknowledgment from user.
    /// If the user selects 'Yes', a new Controller object is created to 
    /// achieve a warmstart.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">
    /// Event arguments containing Button selected by user and Excpetion handler.
    /// </param>
    protected void WarmStart_Ack(object sender, MessageBoxEventArgs e)
    {
        // Any exception from creating or restarting the controller is passed to ExceptionHelp,
        // tagged with this method's name, instead of propagating into the message box callback.
        try
        {
            // Only Yes triggers a restart; No just dismisses the prompt.
            if (e.DialogResult == DialogResult.Yes)
            {
                // The using block disposes the Controller once the restart request returns.
                using (Controller controller = new Controller())
                {
                    controller.Restart(RestartMode.Warm);
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHelp.HandleException(this, "WarmStart_Ack", ex);
        }
    }

    /// <summary>
    /// Identify camera
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void menuItem_Identify_Click(object sender, System.EventArgs e)
    {
        // The identify form is built once, on the first click, using the CurrentSelectedCamInfo of
        // that moment; later clicks reuse the cached form.
        if (_identifyCameraForm == null)
        {
            // Create progress window and show it while locating identify form
            using (TpsCtrlProgressWnd progressWnd = new TpsCtrlProgressWnd())
            {
                progressWnd.Text = _sProgressWnd_Wait_CamIdentification_Header;
                progressWnd.ActionText = _sProgressWnd_Wait_CamIdentification_Message;
                progressWnd.WaitText = _sProgressWnd_Wait_WaitText;
                // This centers the progress window on the form. For example, with a form 640 wide
                // and a window 200 wide, Left = 320 - 100 = 220.
                progressWnd.Left = this.Width / 2 - progressWnd.Width / 2;
                progressWnd.Top = this.Height / 2 - progressWnd.Height / 2;
                // The progress window is added as a child so it is visible while the identify form
                // is being built, and the using block disposes it once construction ends.
                this.Controls.Add(progressWnd);
                progressWnd.BringToFront();

                // The identify form is constructed on the UI thread, so the progress window must
                // be painted now; otherwise it would not show until that construction is done.
                this.Refresh();

                // identifyCameraForm takes quite a while to open
                _identifyCameraForm = new TpsForm_IdentifyCamera(CurrentSelectedCamInfo);
            }
        }
        // The form is shown on every click, whether it was just created or reused from the cache.
        _identifyCameraForm.ShowMe(this);
        this.Refresh();
    }

    /// <summary>
    /// menuItem_Close_Click will close the form
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void menuItem_Close_Click(object sender, System.EventArgs e)
    {
        CloseMe();
    }

    /// <summary>
    /// Called the user tries to unconfigure a camera and the camera is still in the network.
    /// </summary>
    protected void FailToUnConfigure_Ack(object sender, MessageBoxEventArgs e) { }

    /// <summary>
    /// Try to remove the congiguration from the camera.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void menuItem_Remove_Click(object sender, System.EventArgs e)
    {
        // When unconfiguring fails, an information box is shown and the row stays as it was. Its
        // callback, FailToUnConfigure_Ack, does nothing, so OK simply dismisses it.
        if (CameraNetworkHelper.Instance.UnConfigureCamera(CurrentSelectedCamInfo) == false)
        {
            GTPUMessageBox.Show(this, this.FailToUnConfigure_Ack, _sFailToUnConfigureMsgBox_Message, _sFailToUnConfigureMsgBox_Header, MessageBoxIcon.Information, MessageBoxButtons.OK);
        }
        else
        {
            // Clear the physical address of the unconfigured camera
            CurrentSelectedCamInfo.MACAddress = "";
            // Only the MAC is cleared, so the row keeps the camera's name and IP but shows an
            // empty physical address.
            CreateListViewItemFromCamInfo(CurrentSelectedCamInfo);

            // Show the message box telling the user to restart
            GTPUMessageBox.Show(this, this.WarmStart_Ack, _sRestartMsgBox_Message, _sRestartMsgBox_Header, MessageBoxIcon.Information, MessageBoxButtons.YesNo);
        }
    }

    /// <summary>
    /// Refresh the list of cameras
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void menuItem_Refresh_Click(object sender, System.EventArgs e)
    {
        UpdateCamList();
    }

    /// <summary>
    /// Enable/ or disable the menu items for configuring a camera.
    /// This function is called when a camera in the list is selected
    /// so that the menu options are only enabled when something is 
    /// selected.
    /// </summary>
    /// <param name="enable"></param>
    internal void EnableMenuItems(bool enable)
    {
        // Only the three camera-specific commands are toggled; Refresh and Close stay enabled.
        menuItem_Define.Enabled = enable;
        menuItem_Identify.Enabled = enable;
        menuItem_Remove.Enabled = enable;
    }

    /// <summary>
    /// Removes all the current configured cameras from the listview
    /// and then adds them back in again.
    /// </summary>
    private void UpdateCamList()
    {
        // Remove all the items
        listView_Cameras.Items.Clear();

        // Each camera becomes one row in the column order name, MAC, IP.
        // CreateCamInfoFromListViewItem reads SubItems[1] and SubItems[2] by that order.
        foreach (CameraInfo c in CameraNetworkHelper.Instance.AllCameras)
        {
            ListViewItem lv = new ListViewItem(c.Name);
            lv.SubItems.Add(c.MACAddress);
            lv.SubItems.Add(c.IPAddress);
            listView_Cameras.Items.Add(lv);
        }
    }

    /// <summary>
    /// From a listview item update a camera info object
    /// </summary>
    /// <param name="item"></param>
    private void CreateCamInfoFromListViewItem(ListViewItem item)
    {
        // Text holds the name column, and SubItems[1] and SubItems[2] hold the MAC and IP columns,
        // matching the order used by UpdateCamList.
        CurrentSelectedCamInfo.Name = item.Text;
        CurrentSelectedCamInfo.MACAddress = item.SubItems[1].Text;
        CurrentSelectedCamInfo.IPAddress = item.SubItems[2].Text;
    }

    /// <summary>
    /// This writes into the currently selected row. It is only reached from Define and Remove,
    /// which are enabled only while a row is selected.
    /// </summary>
    private void CreateListViewItemFromCamInfo(CameraInfo camera)
    {
        listView_Cameras.SelectedItem.Text = camera.Name;
        listView_Cameras.SelectedItem.SubItems[1].Text = camera.MACAddress;
        listView_Cameras.SelectedItem.SubItems[2].Text = camera.IPAddress;
    }

    /// <summary>
    /// Every text read here replaces a designer default, so the visible texts come from the
    /// resource strings rather than from InitializeComponent.
    /// </summary>
    private void InitializeFromResources()
    {
        _sCameraDefaultName = ResourceManager.Instance.GetString("OPTIV_TXT_CAM_DEFAULT_NAME");

        _sRestartMsgBox_Header = ResourceManager.Instance.GetString("OPTIV_TXT_RESTART");
        _sRestartMsgBox_Message = ResourceManager.Instance.GetString("OPTIV_TXT_RESTART_MSG");

        _sColumnHeader_Name = ResourceManager.Instance.GetString("OPTIV_TXT_NAME");
        _sColumnHeader_MAC = ResourceManager.Instance.GetString("OPTIV_TXT_PHYSICAL_ADDRESS");
        _sColumnHeader_IP = ResourceManager.Instance.GetString("OPTIV_TXT_IP_ADDRESS");

        _sFailToUnConfigureMsgBox_Header = ResourceManager.Instance.GetString("OPTIV_TXT_FAIL_REMOVE_CAM_HEADER");
        _sFailToUnConfigureMsgBox_Message = ResourceManager.Instance.GetString("OPTIV_TXT_FAIL_REMOVE_CAM_MSG");

        _sProgressWnd_Wait_CamIdentification_Message = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT_VIEW_IDENTIFICATION_MSG");
        _sProgressWnd_Wait_CamIdentification_Header = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT_VIEW_IDENTIFICATION_TITLE");
        _sProgressWnd_Wait_WaitText = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT");

        Text = ResourceManager.Instance.GetString("OPTIV_TXT_CONFIG_CAMERA");
        tpsLabel_Instruction.Title = ResourceManager.Instance.GetString("OPTIV_TXT_CONFIG_CAMERA_INSTRUCTION_TITLE");
        menuItem_Options.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CAM_CONFIG_OPTIONS");
        menuItem_Define.Text = ResourceManager.Instance.GetString("OPTIV_TXT_DEFINE_CAM");
        menuItem_Identify.Text = ResourceManager.Instance.GetString("OPTIV_TXT_IDENTIFY_CAM");
        menuItem_Remove.Text = ResourceManager.Instance.GetString("OPTIV_TXT_REMOVE_CAM");
        menuItem_Refresh.Text = ResourceManager.Instance.GetString("OPTIV_TXT_REFRESH");
        menuItem_Close.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CLOSE");
    }

    /// <summary>
    /// This field is null until the first Identify click, and Dispose disposes it and sets it back
    /// to null.
    /// </summary>
    private TpsForm_IdentifyCamera _identifyCameraForm = null;
}
