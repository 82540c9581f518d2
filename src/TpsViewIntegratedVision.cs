using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Net;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Dcl.TPU;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    /// <summary>  
    ///  Integrated Vision:
    /// 
    ///  Summary of the Class TpsViewIntegratedVision
    /// 
    ///  The purpose of class TpsViewIntegratedVision is to start the two possible views 
    ///  Operator View and Service View.
    ///  The views is contained in the dialogs: TpsForm_Operator as Operator View,and 
    ///  TpsForm_Service as Service View.
    /// </summary>
    public class TpsViewIntegratedVision : GTPUMasterDialog, ITpsViewSetup, ITpsViewActivation
    {
        /// <summary>
        /// This extra address and subnet mask are added to the pendant network adapter during
        /// Install, and removed in Uninstall using the context that SetupExtraFPAddress saves.
        /// </summary>
        private const string IV_EXTRA_IP_ADDRESS = "192.168.125.250";
        private const string IV_SUBNET = "255.255.255.0";

        // Load image sizes
        const int BANNER_WIDTH = 530;
        const int BANNER_HEIGHT = 55;

        // Selected button sizes
        private const int BUTTON_WIDTH = 96;
        private const int BUTTON_HEIGHT = 96;

        #region DATA MEMBERS

        // String progress wait window
        private string  _sProgressWnd_Wait_Operator_Message;
        private string  _sProgressWnd_Wait_Operator_Header;
        private string  _sProgressWnd_Wait_Service_Message;
        private string  _sProgressWnd_Wait_Service_Header;
        private string  _sProgressWnd_Wait_WaitText;

        /// <summary>
        /// Loads the banner to the top of the dialog.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picRobotWareIntegratedVision;

        /// <summary>
        /// Textlabel Operator
        /// </summary>
        private TpsLabel _lblOperatorView;

        /// <summary>
        /// Textlabel Service
        /// </summary>
        private TpsLabel _lblServiceOptions;

        /// <summary>
        /// Buttion to switch between view mode
        /// </summary>
        private TpsCtrlPicButtonEx _serviceButton;

        /// <summary>
        /// Buttion to switch between view mode
        /// </summary>
        private TpsCtrlPicButtonEx _operatorButton;

        /// <summary>
        /// Instance of the Service view form.
        /// </summary>
        private TpsForm_Service _serviceForm;

        /// <summary>
        /// Instance of the Operator view form.
        /// </summary>
        private TpsForm_Operator _operatorForm;

        /// <summary>
        /// Panel to hold the components page
        /// </summary>
        private Panel _introPanel;

        /// <summary>
        /// Eula form
        /// </summary>
        private TpsForm_Eula _eulaForm;

        #endregion

        /// <summary>
        /// PicBoxarray for keeping them in..
        /// </summary>
        private ArrayList _picBoxArray;

        /// <summary>
        /// LabelArray for keeping them in..
        /// </summary>
        private ArrayList _lblArray;

        //helpers
        /// <summary>
        /// Spacing between picboxes.
        /// </summary>
        private int _xSpacing;

        /// <summary>
        /// Length in y from center to where to start placing images.
        /// </summary>
        private int _ySpacing = 145;

        /// <summary>
        /// Width of pic + label in pixel.
        /// </summary>
        private int _iconWidth = BUTTON_WIDTH;

        /// <summary>
        /// The context to remember for later uninstall of this view.
        /// </summary>
        private uint? _context = null;

        /// <summary>
        /// The main background dialogue image.
        /// </summary>
        private Image _ivMainImage;

        /// <summary>
        /// Button pic for IV Operator down.
        /// </summary>
        private Image _ivOperatorButtonDownImage;

        /// <summary>
        /// Button pic for IV Operator up.
        /// </summary>
        private Image _ivOperatorButtonUpImage;

        /// <summary>
        /// Button pic for IV Service down.
        /// </summary>
        private Image _ivServiceButtonDownImage;

        /// <summary>
        /// Button pic for IV Service up.
        /// </summary>
        private Image _ivServiceButtonUpImage;

        public TpsViewIntegratedVision()        
        {
            // Get digital images for the view and its buttons.
            ////////////////////////////////////////////////////////////////////

            // The picture contained in the TpsView
            _ivMainImage = ResourceManager.Instance.GetImage("IntegratedVisionMain.jpg");
            // If a resource image is missing, a blank bitmap of the expected size is used instead.
            // This keeps the later size and layout calculations from getting a null image.
            _ivMainImage = _ivMainImage ?? new Bitmap(BANNER_WIDTH, BANNER_HEIGHT);

            // Button picture for Operator view
            _ivOperatorButtonDownImage = ResourceManager.Instance.GetImage("IVOperatorButton_dn96.gif");
            _ivOperatorButtonDownImage = _ivOperatorButtonDownImage ?? new Bitmap(BUTTON_WIDTH, BUTTON_HEIGHT);

            // Bitmap to be placed in PicButton after up-event
            _ivOperatorButtonUpImage = ResourceManager.Instance.GetImage("IVOperatorButton_up96.gif");
            _ivOperatorButtonUpImage = _ivOperatorButtonUpImage ?? new Bitmap(BUTTON_WIDTH, BUTTON_HEIGHT);

            // Button picture for Service view.
            _ivServiceButtonDownImage = ResourceManager.Instance.GetImage("IVServiceButton96_dn.gif");
            _ivServiceButtonDownImage = _ivServiceButtonDownImage ?? new Bitmap(BUTTON_WIDTH, BUTTON_HEIGHT);

            // Bitmap to be placed in PicButton after up-event
            _ivServiceButtonUpImage = ResourceManager.Instance.GetImage("IVServiceButton96_up.gif");
            _ivServiceButtonUpImage = _ivServiceButtonUpImage ?? new Bitmap(BUTTON_WIDTH, BUTTON_HEIGHT);
            // End get digital images...
            ////////////////////////////

            try
            {
                // Designer:
                InitializeComponent();

                // Initialize strings
                InitializeFromResources();
            }
            catch (Exception e)
            {
                // Draw text indicating something is wrong with installation.
                TpsLabel failGuide = new TpsLabel();

                failGuide.Size = new Size(BANNER_WIDTH+10, 300);
                failGuide.BackColor = Color.LightSteelBlue;
                failGuide.Location = new Point(50, 50);
                failGuide.Font = TpsFont.Font14b;
                failGuide.Text =
                    "Integrated Vision." +
                    "\n An unexpected error occurred while starting up." +
                    "\n\nClose view and check Integrated Vision installation." +
                    "\n\nError message: " +
                    e.ToString();
                failGuide.TextAlignment = ContentAlignment.TopCenter;
                failGuide.WordWrap = true;
                failGuide.Multiline = true;

                _introPanel = new Panel();
                _introPanel.Size = new Size(640, 390);
                _introPanel.Location = new Point(0, 0);
                _introPanel.BackColor = Color.White;

                _introPanel.Controls.Add(failGuide);
                this.MainPanel.Controls.Add(_introPanel);
                _introPanel.BringToFront();
            }
        }

        /// <summary>
        /// Disposes the images, controls and child forms this view owns, and only once, since
        /// IsDisposed is checked. base.Dispose always runs because it is in finally.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!base.IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        if (null != _ivMainImage)
                        {
                            _ivMainImage.Dispose();
                            _ivMainImage = null;
                        }
                        if (null != _ivOperatorButtonDownImage)
                        {
                            _ivOperatorButtonDownImage.Dispose();
                            _ivOperatorButtonDownImage = null;
                        }
                        if (null != _ivOperatorButtonUpImage)
                        {
                            _ivOperatorButtonUpImage.Dispose();
                            _ivOperatorButtonUpImage = null;
                        }
                        if (null != _ivServiceButtonDownImage)
                        {
                            _ivServiceButtonDownImage.Dispose();
                            _ivServiceButtonDownImage = null;
                        }
                        if (null != _ivServiceButtonUpImage)
                        {
                            _ivServiceButtonUpImage.Dispose();
                            _ivServiceButtonUpImage = null;
                        }
                        if (null != _serviceButton)
                        {
                            _serviceButton.Dispose();
                            _serviceButton = null;
                        }
                        if (null != _operatorButton)
                        {
                            _operatorButton.Dispose();
                            _operatorButton = null;
                        }
                        if (null != _lblOperatorView)
                        {
                            _lblOperatorView.Dispose();
                            _lblOperatorView = null;
                        }
                        if (null != _lblServiceOptions)
                        {
                            _lblServiceOptions.Dispose();
                            _lblServiceOptions = null;
                        }
                        if (null != _picBoxArray)
                        {
                            _picBoxArray.Clear();
                            _picBoxArray = null;
                        }
                        if (null != _lblArray)
                        {
                            _lblArray.Clear();
                            _lblArray = null;
                        }
                        if (null != _introPanel)
                        {
                            _introPanel.Dispose();
                            _introPanel = null;
                        }
                        if (null != _picRobotWareIntegratedVision)
                        {
                            _picRobotWareIntegratedVision.Dispose();
                            _picRobotWareIntegratedVision = null;
                        }
                        if (null != _serviceForm)
                        {
                            _serviceForm.Dispose();
                            _serviceForm = null;
                        }
                        if (null != _operatorForm)
                        {
                            _operatorForm.Dispose();
                            _operatorForm = null;
                        }
                        if (null != _eulaForm)
                        {
                            _eulaForm.Dispose();
                            _eulaForm = null;
                        }
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Standard designer generated code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsViewIntegratedVision));

            this.MainPanel.SuspendLayout();

            // 
            // Designer generated code for two Operator view and Service.....
            //
            // _picRobotWareIntegratedVision
            // 
            this._picRobotWareIntegratedVision = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            this._picRobotWareIntegratedVision.Image = _ivMainImage;
            this._picRobotWareIntegratedVision.Location = new System.Drawing.Point( (this.MainPanel.Width/2 - _ivMainImage.Width/2) , 30);
            this._picRobotWareIntegratedVision.Size = _ivMainImage.Size;

            #region Designed generated code for the buttons
            
            //
            // _operatorButton
            // 
            this._operatorButton = new TpsCtrlPicButtonEx();
            this._operatorButton.BackColor = Color.White;
            this._operatorButton.DownImage = _ivOperatorButtonDownImage;
            this._operatorButton.BorderStyle = BorderStyle.None; // Get rid of any border
            this._operatorButton.Font = TpsFont.Font12b;
            this._operatorButton.UpImage = _ivOperatorButtonUpImage;
            this._operatorButton.Size = new System.Drawing.Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            this._operatorButton.TabIndex = 0;
            this._operatorButton.Click += new EventHandler(this.button_Operator_Click);
            this._operatorButton.Enabled = false;
            this._operatorButton.Visible = false;

            this._lblOperatorView = new TpsLabel();
            this._lblOperatorView.Font = TpsFont.Font13b;
            this._lblOperatorView.ForeColor = System.Drawing.Color.Black;
            this._lblOperatorView.Size = new System.Drawing.Size(126, 50);
            this._lblOperatorView.Text = ResourceManager.Instance.GetString("OPTIV_TXT_OPERATOR_BUTTON"); 
            this._lblOperatorView.TextAlignment = ContentAlignment.TopCenter;
            this._lblOperatorView.WordWrap = true;
            this._lblOperatorView.Enabled = false;
            this._lblOperatorView.Visible = false;

            //
            // _serviceButton
            // 
            this._serviceButton = new TpsCtrlPicButtonEx();
            this._serviceButton.BackColor = Color.White;
            this._serviceButton.DownImage = _ivServiceButtonDownImage;
            this._serviceButton.BorderStyle = BorderStyle.None; // Get rid of any border
            this._serviceButton.Font = TpsFont.Font12b;
            this._serviceButton.UpImage = _ivServiceButtonUpImage;
            this._serviceButton.Size = new System.Drawing.Size(BUTTON_WIDTH, BUTTON_HEIGHT);
            this._serviceButton.TabIndex = 1;
            this._serviceButton.Click += new EventHandler(this.button_Service_Click);
            this._serviceButton.Enabled = false;
            this._serviceButton.Visible = false;

            this._lblServiceOptions = new TpsLabel();
            this._lblServiceOptions.Font = TpsFont.Font13b;
            this._lblServiceOptions.ForeColor = System.Drawing.Color.Black;
            this._lblServiceOptions.Size = new System.Drawing.Size(126, 50);
            this._lblServiceOptions.Text = ResourceManager.Instance.GetString("OPTIV_TXT_SERVICE_BUTTON"); 
            this._lblServiceOptions.TextAlignment = ContentAlignment.TopCenter;
            this._lblServiceOptions.WordWrap = true;
            this._lblServiceOptions.Enabled = false;
            this._lblServiceOptions.Visible = false;

            #endregion

            //for keeping pics and labels
            this._picBoxArray = new ArrayList();
            this._lblArray = new ArrayList();

            // Build arrays of pics and labels
            this._picBoxArray.Add(this._operatorButton);
            this._lblArray.Add(this._lblOperatorView); // The module name.
            this._picBoxArray.Add(this._serviceButton);
            this._lblArray.Add(this._lblServiceOptions); // The module name.

            // Calculate spacing between images
            int sumOfSpaces = base.Width - (_iconWidth * _picBoxArray.Count);
            
            _xSpacing = sumOfSpaces / (_picBoxArray.Count + 1);
          
            //// Set up start pos for moving
            for (int i = 0; i <= (_picBoxArray.Count - 1); i++)
            {
                //// Size
                TpsCtrlPicButtonEx displayBox = (TpsCtrlPicButtonEx)_picBoxArray[i]; 
                
                //// start pos, prepare for moving.
                displayBox.Location = new Point(_xSpacing + (i * (_xSpacing + displayBox.Size.Width)), _ySpacing);

                // Start pos y for text label
                ((TpsLabel)_lblArray[i]).Location = new Point(displayBox.Location.X - 15, displayBox.Location.Y + 100);
            }

            this.AutoScaleMode = AutoScaleMode.Inherit;

            this.Size = new System.Drawing.Size(640, 390);

            // Add controls
            this.MainPanel.Controls.Add(this._serviceButton);
            this.MainPanel.Controls.Add(this._operatorButton);
            this.MainPanel.Controls.Add(this._picRobotWareIntegratedVision);
            this.MainPanel.Controls.Add(this._lblOperatorView);
            this.MainPanel.Controls.Add(this._lblServiceOptions);
            this.MainPanel.ResumeLayout(false);
        }

        #region Interface ITpsViewSetup and ITpsViewActivation

        //---------- ITpsViewSetup --------//

        bool ITpsViewSetup.Install(object sender, object data)
        {
            // Install order: add the extra IP address, create the network helper, make sure
            // $HOME/IV exists, and only then show the licence. Any exception makes Install return
            // false.
            try
            {
                SetupExtraFPAddress();

                // Create Network Helper Instance
                CameraNetworkHelper.CreateInstance();

                //Create IV directory at controller, if IV directory does not exist.
                using (Controller controller = new Controller())
                {
                    //Get $HOME
                    string folder = controller.FileSystem.GetEnvironmentVariableValue("HOME");
                    folder = System.IO.Path.Combine(folder, "IV");

                    try
                    {
                        // Create IV folder
                        controller.FileSystem.CreateDirectory(folder);
                    }
                    catch (GeneralException ex)
                    {
                        // Ok, if it already exists
                        if (ex.HResult != -1073438712)
                        {
                            throw;
                        }
                    }
                }

                // Are we called from the installer
                if ((data as string) == "IntegratedVisionInstaller")
                {
                    // Do not show EULA since it has been shown in installer program
                    return true;
                }

                // Show Eula, if it is not accepted view Eula will be closed
                DoEula();

                return true;
            }
            catch (Exception ex)
            {
                NetTrace.Write(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// The IP address is removed only if adding it succeeded, since _context is set only after
        /// AddIPAddress returns.
        /// </summary>
        void ITpsViewSetup.Uninstall()
        {
            // Disconnect camera if the operator view has been created
            if (null != _operatorForm)
            {
                // Disconnect camera.
                _operatorForm.DisconnectCamera();
                NetTrace.Write("TpsViewIntegratedVision::Uninstall: Disconnecting camera...\n");
            }

            //Remove IP if the view has been installed
            if (_context != null)
            {
                Net.DeleteIPAddress((uint)_context);
            }
        }

        //-------- ITpsViewActivation --------//

        void ITpsViewActivation.Deactivate()
        {
        }

        void ITpsViewActivation.Activate()
        {
        }

        #endregion

        #region Event handlers

        private void button_Operator_Click(object sender, EventArgs e)
        {
            // The operator form is created only on first use; creating it connects the cameras.
            // Later clicks reuse it and only reconnect the camera. The progress window is shown
            // for the duration of construction and is disposed when the using block ends.
            if (null == _operatorForm)
            {
                // Show wait label since it initialize cameras, could take a while
                using (TpsCtrlProgressWnd tpsProgressWnd = new TpsCtrlProgressWnd())
                {
                    tpsProgressWnd.Text = _sProgressWnd_Wait_Operator_Header;
                    tpsProgressWnd.ActionText = _sProgressWnd_Wait_Operator_Message;
                    tpsProgressWnd.WaitText = _sProgressWnd_Wait_WaitText;
                    tpsProgressWnd.Left = (this.Width / 2) - (tpsProgressWnd.Width / 2);
                    tpsProgressWnd.Top = (this.Height / 2) - (tpsProgressWnd.Height / 2);
                    this.Controls.Add(tpsProgressWnd);
                    tpsProgressWnd.BringToFront();
                    this.Refresh();

                    _operatorForm = new TpsForm_Operator();
                }
            }
            else
            {
                // Connect camera.
                _operatorForm.ConnectCamera();
            }

            _operatorForm.ShowMe(this);
            this.Refresh();
        }

        private void button_Service_Click(object sender, EventArgs e)
        {
            // Like the operator view, the service form is built once and then reused. Unlike the
            // operator path, no reconnect call is made on later clicks.
            if (null == _serviceForm)
            {
                //show wait label since it load many components, so it could take a while
                using (TpsCtrlProgressWnd tpsProgressWnd = new TpsCtrlProgressWnd())
                {
                    tpsProgressWnd.Text = _sProgressWnd_Wait_Service_Header;
                    tpsProgressWnd.ActionText = _sProgressWnd_Wait_Service_Message;
                    tpsProgressWnd.WaitText = _sProgressWnd_Wait_WaitText;
                    tpsProgressWnd.Left = (this.Width / 2) - (tpsProgressWnd.Width / 2);
                    tpsProgressWnd.Top = (this.Height / 2) - (tpsProgressWnd.Height / 2);
                    this.Controls.Add(tpsProgressWnd);
                    tpsProgressWnd.BringToFront();
                    this.Refresh();

                    _serviceForm = new TpsForm_Service();
                }
            }

            _serviceForm.ShowMe(this);
            this.Refresh();
        }

        private void EulaForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The operator view starts only if the licence was accepted. Choosing "later" leaves
            // this view on its start page.
            if(_eulaForm.EulaAccepted)
            {
                StartOperatorView();
            }
        }
        
        #endregion

        #region Local Methods

        /// <summary>
        /// When the licence file is missing, it counts as already accepted, and the operator view
        /// starts right away.
        /// </summary>
        private void DoEula()
        {
            _eulaForm = new TpsForm_Eula();
            if(_eulaForm.IsEulaAvailable())
            {
                _eulaForm.ShowMe(this);
                // The Closing handler is attached after ShowMe. It still takes effect for the
                // close, which comes later from a menu click.
                _eulaForm.Closing += new System.ComponentModel.CancelEventHandler(EulaForm_Closing);
            }
            else
            {
                // Eula not available, start normal operation
                StartOperatorView();
            }
        }

        private void StartOperatorView()
        {
            // The licence is accepted (or there is none): the start page offers both views.
            foreach (Control control in new Control[] { _operatorButton, _lblOperatorView, _serviceButton, _lblServiceOptions })
                control.Enabled = control.Visible = true;
            StartOperatorView(false);
        }

        /// <summary>
        /// When calledByInstaller is true, the form is constructed but not shown, and an existing
        /// form is not reconnected.
        /// </summary>
        internal void StartOperatorView(bool calledByInstaller)
        {
            if (null == _operatorForm)
            {
                // Show wait label since it initialize cameras, could take a while
                using (TpsCtrlProgressWnd tpsProgressWnd = new TpsCtrlProgressWnd())
                {
                    tpsProgressWnd.Text = _sProgressWnd_Wait_Operator_Header;
                    tpsProgressWnd.ActionText = _sProgressWnd_Wait_Operator_Message;
                    tpsProgressWnd.WaitText = _sProgressWnd_Wait_WaitText;
                    tpsProgressWnd.Left = (this.Width / 2) - (tpsProgressWnd.Width / 2);
                    tpsProgressWnd.Top = (this.Height / 2) - (tpsProgressWnd.Height / 2);
                    this.Controls.Add(tpsProgressWnd);
                    tpsProgressWnd.BringToFront();
                    this.Refresh();

                    _operatorForm = new TpsForm_Operator(calledByInstaller);
                }
            }
            else
            {
                if (!calledByInstaller)
                {
                    // Connect camera.
                    _operatorForm.ConnectCamera();
                }
            }

            if (!calledByInstaller)
            {
                _operatorForm.ShowMe(this);
                this.Refresh();
            }
        }

        /// <summary>
        /// Initialize all string based GUI components with text from resource.
        /// </summary>
        private void InitializeFromResources()
        {
            // MainForm:
            this.Text = ResourceManager.Instance.GetString("OPTIV_TXT_VIEW_MAIN_TITLE");
            _sProgressWnd_Wait_Operator_Message = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT_VIEW_OPERATOR_MSG");
            _sProgressWnd_Wait_Operator_Header = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT_VIEW_OPERATOR_TITLE");
            _sProgressWnd_Wait_Service_Message = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT_VIEW_SERVICE_MSG");
            _sProgressWnd_Wait_Service_Header = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT_VIEW_SERVICE_TITLE");
            _sProgressWnd_Wait_WaitText = ResourceManager.Instance.GetString("OPTIV_TXT_WAIT");
        }

        private void SetupExtraFPAddress()
        {
            IPAddress extraAddress = IPAddress.Parse(IV_EXTRA_IP_ADDRESS);
            IPAddress subnet = IPAddress.Parse(IV_SUBNET);

            uint errCode = 0;
            uint adapterIndex = 0;

            // This adapter type value is passed unchanged to Net.AddIPAddress.
            int adapterType = 2;
            // Failure to add the address is only traced, so Install continues. In that case
            // _context stays null, and Uninstall removes nothing.
            try
            {
                // Create an IP-address.
                Net.AddIPAddress(adapterType, extraAddress, subnet, ref adapterIndex, ref errCode);
                _context = adapterIndex;
            }
            catch (Exception ex)
            {
                NetTrace.Write(ex.ToString());
            }
        }

        #endregion
  }

    #region ENUMS
    public enum ViewMode
    {
        Results = 0,
        Image = 1,
        ImageAndResults = 2
    }

    public enum DisplayCharacteristic
    {
        OperatorImage = 0,
        AdjustmentImage = 1,
        LiveView = 2
    }

    #endregion
}
