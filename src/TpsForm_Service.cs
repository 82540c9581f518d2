/*
 * Shows a service screen listing two actions, camera communication setup and camera image view,
 * and opens the matching form when one is activated. The constructor builds the designer controls,
 * loads the two item titles from resources, adds one list item per title and wires the Close menu
 * item. Activating an item compares the selected item's text with the stored items and shows a
 * form that is created on first use and reused afterwards. Dispose releases the items, the
 * controls and any forms that were created.
 */
namespace DRAVEVIO.Robotics.IntegratedVision
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Controllers.Discovery;
    using DRAVEVIO.Robotics.Controllers.Configuration;
    using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
    using DRAVEVIO.Robotics.Controllers.EventLogDomain;
    using DRAVEVIO.Robotics.Controllers.MotionDomain;
    using DRAVEVIO.Robotics.Controllers.ProcessDomain;
    using DRAVEVIO.Robotics.Dcl;

    using DRAVEVIO.Robotics.Tps.Windows.Forms;

    /// <summary>
    /// Control description: Custom Servicing Screen for Integrated Vision.
    /// </summary>
    public class TpsForm_Service : TpsForm
    {
        /// <summary>
        /// Titles loaded by InitializeFromResources; they become the item texts that tell the two
        /// actions apart on activation.
        /// </summary>
        private string _sComSetupTitle;
        private string _sCameraViewTitle;
        /// <summary>
        /// Kept as fields so that activation can compare the selected text with them and Dispose
        /// can release them.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem ComSetup;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem CameraView;

        /// <summary>
        /// The Close menu item.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Close;

        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView listView_ServiceOptions;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_Instruction;
        /// <summary>
        /// Each of these forms is created on its first activation and kept for reuse until Dispose.
        /// </summary>
        private TpsForm_ConfigureCamera ComSetupForm;
        private TpsForm_ViewCameraImage ViewCameraForm;
        #region Constructors

        /// <summary> 
        /// Initialize an instance of the TpsForm_Service class
        /// </summary>
        public TpsForm_Service()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
            // Must run before the items are created, since the item texts come from the titles
            // loaded here.
            InitializeFromResources();
            ComSetup = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_sComSetupTitle);
            CameraView = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_sCameraViewTitle);
            // Items are added in a fixed order: communication setup first, then camera view.
            listView_ServiceOptions.Items.Add(ComSetup);
            listView_ServiceOptions.Items.Add(CameraView);
            // The Close handler is wired here rather than in InitializeComponent, and Dispose
            // removes it again.
            menuItem_Close.Click += new EventHandler(this.menuItem_Close_Click);

        }

        #endregion

        #region Destructors
        /// <summary> 
        /// Dispose of resources held by the TpsForm_Service class
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard makes a repeated call a no-op, and base.Dispose runs in the
            // finally block even if a child's Dispose throws.
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        if (ComSetup != null)
                        {
                            ComSetup.Dispose();
                            ComSetup = null;
                        }
                        if (CameraView != null)
                        {
                            CameraView.Dispose();
                            CameraView = null;
                        }
                        if (menuItem_Close != null)
                        {
                            // Removing a new delegate works because delegates with the same target
                            // and method compare equal.
                            menuItem_Close.Click -= new EventHandler(this.menuItem_Close_Click);
                            menuItem_Close.Dispose();
                            menuItem_Close = null;
                        }              
                        if (listView_ServiceOptions != null)
                        {
                            listView_ServiceOptions.Dispose();
                            listView_ServiceOptions = null;
                        }
                        if (tpsLabel_Instruction != null)
                        {
                            tpsLabel_Instruction.Dispose();
                            tpsLabel_Instruction = null;
                        }
                        // These forms exist only if their action was activated at least once,
                        // hence the null checks.
                        if (ComSetupForm != null)
                        {
                            ComSetupForm.Dispose();
                            ComSetupForm = null;                            
                        }
                        if (ViewCameraForm != null)
                        {
                            ViewCameraForm.Dispose();
                            ViewCameraForm = null;
                        }
                    }

                }
                finally
                {
                    // Call base class implementation
                    base.Dispose(disposing);
                }
            }

        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Initialize TpsForm_Service member variables
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItem_Close = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this.listView_ServiceOptions = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            this.tpsLabel_Instruction = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.SuspendLayout();
            // 
            // menuItem_Close
            // 
            this.menuItem_Close.Checked = false;
            this.menuItem_Close.DockToRight = true;
            this.menuItem_Close.Enabled = true;
            this.menuItem_Close.Image = null;
            this.menuItem_Close.ImageSelected = null;
            this.menuItem_Close.Index = 0;
            this.menuItem_Close.Pressed = false;
            this.menuItem_Close.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CLOSE");
            this.menuItem_Close.Width = 128;
            // 
            // listView_ServiceOptions
            // 
            this.listView_ServiceOptions.Font = TpsFont.Font12b;
            this.listView_ServiceOptions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.listView_ServiceOptions.Location = new System.Drawing.Point(3, 92);
            this.listView_ServiceOptions.ShowNumberOfItems = true;
            this.listView_ServiceOptions.ShowSelection = true;
            this.listView_ServiceOptions.Size = new System.Drawing.Size(632, 249);
            this.listView_ServiceOptions.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.None;
            this.listView_ServiceOptions.TabIndex = 3;
            this.listView_ServiceOptions.TopItemIndex = 0;
            this.listView_ServiceOptions.View = System.Windows.Forms.View.LargeIcon;
            this.listView_ServiceOptions.ItemActivate += new System.EventHandler(this.listView_ServiceOptions_ItemActivate);
            // 
            // tpsLabel_Instruction
            // 
            this.tpsLabel_Instruction.Font = TpsFont.Font12b;
            this.tpsLabel_Instruction.Location = new System.Drawing.Point(3, 62);
            this.tpsLabel_Instruction.Size = new System.Drawing.Size(435, 24);
            this.tpsLabel_Instruction.TabIndex = 4;
            this.tpsLabel_Instruction.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.tpsLabel_Instruction.Title = ResourceManager.Instance.GetString("OPTIV_TXT_SELECT_SERVICE_ACTIONS");
            // 
            // TpsForm_Service
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tpsLabel_Instruction);
            this.Controls.Add(this.listView_ServiceOptions);
            this.MainMenu.MenuItems.Add(this.menuItem_Close);
            this.Size = new System.Drawing.Size(640, 390);
            this.Text = ResourceManager.Instance.GetString("OPTIV_TXT_SERVICE_VIEW_TITLE");
            this.Controls.SetChildIndex(this.listView_ServiceOptions, 0);
            this.Controls.SetChildIndex(this.tpsLabel_Instruction, 0);
            this.ResumeLayout(false);

        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Handles the click-event of the Close menu item, closes the current
        /// window if possible. 
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void menuItem_Close_Click(object sender, EventArgs e)
        {
            // Closes without any check; this screen holds no editable data of its own.
            this.CloseMe();
        }        

        #endregion     

        #region Event Methods
        /// <summary>
        /// Matches the activated item by text and shows the form for that action.
        /// </summary>
        private void listView_ServiceOptions_ItemActivate(object sender, EventArgs e)
        {
            // The texts are compared as strings, so if both resource titles were equal the first
            // branch would always win; any other text does nothing.
            if (listView_ServiceOptions.SelectedItem.Text == ComSetup.Text)
            {
                if (ComSetupForm == null)
                {
                    // Created only once; every later activation shows the same instance again.
                    ComSetupForm = new TpsForm_ConfigureCamera();
                }
                ComSetupForm.ShowMe(this);
            }
            else if (listView_ServiceOptions.SelectedItem.Text == CameraView.Text)
            {
                if (ViewCameraForm == null)
                {
                    // Same lazy creation as the setup form, so the image view is also reused
                    // across activations.
                    ViewCameraForm = new TpsForm_ViewCameraImage();
                }
                ViewCameraForm.ShowMe(this);
            }
        }
        
        #endregion   

        #region Public Methods
        /// <summary>
        /// Reads the two service action titles; the constructor calls it before it creates the list
        /// items.
        /// </summary>
        private void InitializeFromResources()
        {
            _sComSetupTitle = ResourceManager.Instance.GetString("OPTIV_TXT_SERVICE_COM_SETUP");
            _sCameraViewTitle = ResourceManager.Instance.GetString("OPTIV_TXT_SERVICE_VIEW_CAM_IMAGE");

        }        
        #endregion   
    }

}
