using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    /// <summary>
    /// Class for accepting EULA between RobotStudio and RobotApplications.
    /// </summary>
    public class TpsForm_Eula : TpsForm
    {
        #region Constants

        private const int CAPTION_WIDTH = 600;
        private const int CAPTION_HEIGHT = 20;
        private const int X_PADDING = 5;
        private const int Y_PADDING = 10;
        private const int X_TEXTBOX_PADDING = 30;
        private const int Y_TEXTBOX_PADDING = 30;
        private const int TEXTBOX_HEIGHT = 270;

        private const string EULA_FILENAME = "eula.txt";
        private const string LOCAL_TEMPPATH = "temp";

        /// <summary>
        /// Represents the Integrated Vision folder at the robot controller.
        /// </summary>
        private const string REMOTE_IV_FOLDER = "IV";

        #endregion

        #region Data Members

        /// <summary>
        /// This is the panel for containing all GUI components.
        /// </summary>
        private Panel _panel;

        /// <summary>
        /// This is the caption for the dialog.
        /// </summary>
        private TpsLabel _caption;

        /// <summary>
        /// Contains the TextBox with the EULA-text
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox _textBox;

        /// <summary>
        /// Contains the Ok menuitem.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _okMenuItem;

        /// <summary>
        /// Contains the Cancel menuitem.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _cancelMenuItem;

        /// <summary>
        /// This color contains the shared caption color.
        /// </summary>
        private readonly Color CAPTION_COLOR = Color.FromArgb(60, 115, 182);

        /// <summary>
        /// This font contains the dialog caption font.
        /// </summary>
        private readonly Font CAPTION_FONT = TpsFont.Font12b;

        /// <summary>
        /// This font contains the font for all other contents of the dialog.
        /// </summary>
        private readonly Font MAIN_FONT = TpsFont.Font12b;

        /// <summary>
        /// Contains the text of the eula.
        /// </summary>
        private string _eulaText;

        #endregion

        /// <summary>
        /// Gets if EULA has been accepted or not.
        /// </summary>
        public bool EulaAccepted
        {
            get;
            set;
        }

        /// <summary>
        /// Instantiates a TpsForm_Eula object.
        /// </summary>
        public TpsForm_Eula()
        {
            EulaAccepted = false;
            // Read the licence text while constructing, so the text box can be filled in
            // InitializeComponentEx. GetEula returns an empty string on any failure, so the form
            // still opens, just with an empty box.
            _eulaText = GetEula();
            this.InitializeComponentEx();
        }

        #region Local Methods

        private void InitializeComponentEx()
        {
            this.SuspendLayout();

            this.Size = new Size(640, 390);

            this.TitleBarVisible = false;

            // Setup panel for containing GUI components
            this._panel = new Panel();
            this._panel.BackColor = Color.White;
            this._panel.Location = new Point(0, 0);
            this._panel.Name = "_panel";
            this._panel.Size = new Size(640, 390);

            // Y-padding to captiontext
            int y = Y_PADDING;

            // Setup caption
            this._caption = new TpsLabel();
            this._caption.Size = new Size(CAPTION_WIDTH, CAPTION_HEIGHT);
            this._caption.Location = new Point(X_PADDING, y);
            this._caption.BackColor = Color.White;
            this._caption.ForeColor = CAPTION_COLOR;
            this._caption.TextAlignment = ContentAlignment.TopCenter;
            this._caption.Font = CAPTION_FONT;
            this._caption.Text = ResourceManager.Instance.GetString("OPTIV_TXT_EULA_TITLE");

            // Update y position for eula textbox
            y += 50;

            // Setup eula textbox
            this._textBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox();
            // The width is derived from the form width set above: 640 - 2*30 = 580 pixels, which
            // centres the box horizontally.
            this._textBox.Size = new Size(this.Width - (X_TEXTBOX_PADDING * 2), TEXTBOX_HEIGHT);
            this._textBox.Location = new Point(X_TEXTBOX_PADDING, y);
            this._textBox.BackColor = Color.White;
            this._textBox.ForeColor = Color.Black;
            this._textBox.TextAlign = HorizontalAlignment.Left;
            this._textBox.Font = MAIN_FONT;
            this._textBox.Multiline = true;
            this._textBox.WordWrap = true;
            this._textBox.ScrollBars = ScrollBars.Vertical;
            this._textBox.Text = _eulaText;

            #region Menu item

            //
            // _okMenuItem
            //
            this._okMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._okMenuItem.Checked = false;
            this._okMenuItem.DockToRight = false;
            this._okMenuItem.Enabled = true;
            this._okMenuItem.Image = null;
            this._okMenuItem.ImageSelected = null;
            // Both menu items use Index 1. What sets their order is the order in which they are
            // added below, with DockToRight pushing Cancel to the right side.
            this._okMenuItem.Index = 1;
            this._okMenuItem.Pressed = false;
            this._okMenuItem.Text = ResourceManager.Instance.GetString("OPTIV_TXT_ACCEPT");
            this._okMenuItem.Width = 200;
            this._okMenuItem.Click += new EventHandler(this.OkMenuItem_Click);

            //
            // _cancelMenuItem
            //
            this._cancelMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._cancelMenuItem.Checked = false;
            this._cancelMenuItem.DockToRight = true;
            this._cancelMenuItem.Enabled = true;
            this._cancelMenuItem.Image = null;
            this._cancelMenuItem.ImageSelected = null;
            this._cancelMenuItem.Index = 1;
            this._cancelMenuItem.Pressed = false;
            this._cancelMenuItem.Text = ResourceManager.Instance.GetString("OPTIV_TXT_LATER");
            this._cancelMenuItem.Width = 200;
            this._cancelMenuItem.Click += new EventHandler(this.CancelMenuItem_Click);

            #endregion

            // Add the panel to the dialog
            this._panel.Controls.Add(this._caption);
            this._panel.Controls.Add(this._textBox);
            this.MainMenu.MenuItems.Add(this._okMenuItem);
            this.MainMenu.MenuItems.Add(this._cancelMenuItem);
            this.Controls.Add(this._panel);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Disposes only what this form created, and only once, since IsDisposed is checked. Each
        /// event handler is unhooked before its menu item is disposed. The fields are set to null
        /// so a repeated call skips them. base.Dispose runs in finally, so it still runs if a child
        /// Dispose throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!base.IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        if (null != this._textBox)
                        {
                            this._textBox.Dispose();
                            this._textBox = null;
                        }
                        if (null != this._okMenuItem)
                        {
                            this._okMenuItem.Click -= new EventHandler(this.OkMenuItem_Click);
                            this._okMenuItem.Dispose();
                            this._okMenuItem = null;
                        }
                        if (null != this._cancelMenuItem)
                        {
                            this._cancelMenuItem.Click -= new EventHandler(this.CancelMenuItem_Click);
                            this._cancelMenuItem.Dispose();
                            this._cancelMenuItem = null;
                        }
                        if (null != this._panel)
                        {
                            this._panel.Dispose();
                            this._panel = null;
                        }
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        private void OkMenuItem_Click(object sender, EventArgs e)
        {
            //Remove the eula file from the controller.
            RemoveEulaFile();
            // Set before CloseMe, because the parent view reads EulaAccepted in its Closing
            // handler.
            EulaAccepted = true;

            SendToBack();
            this.Refresh();
            CloseMe();
        }

        private void CancelMenuItem_Click(object sender, EventArgs e)
        {
            // Declining leaves the file in place, so the licence is asked for again on the next
            // install.
            EulaAccepted = false;

            SendToBack();
            this.Refresh();
            CloseMe();
        }

        /// <summary>
        /// The file is looked for at $HOME/IV/eula.txt on the controller, the same path that
        /// GetFile and RemoveEulaFile build. This opens its own Controller connection. Exceptions
        /// are not caught here, so they pass to the caller.
        /// </summary>
        internal bool IsEulaAvailable()
        {
            using (Controller controller = new Controller())
            {
                //Get $HOME
                string remoteFileName = controller.FileSystem.GetEnvironmentVariableValue("HOME");
                remoteFileName = System.IO.Path.Combine(remoteFileName, REMOTE_IV_FOLDER);
                remoteFileName = System.IO.Path.Combine(remoteFileName, EULA_FILENAME);

                if (controller.FileSystem.Exists(remoteFileName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Never returns null. The result is the empty string if the file is missing or if any
        /// exception occurs; exceptions are written to the trace only.
        /// </summary>
        private string GetEula()
        {
            string eulaText = String.Empty;
            try
            {
                using (Controller controller = new Controller())
                {
                    string fileName = GetFile(controller);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        //eula.txt has been copied locally, read it and return text.
                        eulaText = ReadFile(fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                NetTrace.Write(ex.ToString());
            }
            return eulaText;
        }

        private string GetFile(Controller controller)
        {
            //Get $HOME
            string remoteFileName = controller.FileSystem.GetEnvironmentVariableValue("HOME");
            remoteFileName = Path.Combine(remoteFileName, REMOTE_IV_FOLDER);
            remoteFileName = Path.Combine(remoteFileName, EULA_FILENAME);

            // Returns the empty string when the file does not exist. GetEula treats that as "no
            // licence text".
            if (controller.FileSystem.Exists(remoteFileName))
            {
                // On the pendant (WinCE) the file is first copied to the local relative path
                // temp/eula.txt and read from there. On other platforms the remote path is
                // returned and read directly.
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    // Create a local file name
                    string localFile = Path.Combine(LOCAL_TEMPPATH, EULA_FILENAME);

                    //Copy eula.txt from controller to ctag
                    controller.FileSystem.GetFile(remoteFileName, localFile);

                    return localFile;
                }
                else
                {
                    return remoteFileName;
                }
            }

            return string.Empty;
        }

        private string ReadFile(string fileName)
        {
            string fileText = string.Empty;
            // The file is read with StreamReader's default encoding detection. IO exceptions are
            // not caught here and pass to GetEula.
            using (StreamReader reader = new StreamReader(fileName))
            {
                fileText = reader.ReadToEnd();
            }
            return fileText;
        }

        private void RemoveEulaFile()
        {
            try
            {
                using (Controller controller = new Controller())
                {
                    //Get $HOME
                    string localFileName = controller.FileSystem.GetEnvironmentVariableValue("HOME");
                    localFileName = System.IO.Path.Combine(localFileName, REMOTE_IV_FOLDER);
                    localFileName = System.IO.Path.Combine(localFileName, EULA_FILENAME);

                    controller.FileSystem.RemoveFile(localFileName);
                }
            }
            catch (GeneralException ex)
            {
                NetTrace.Write(String.Format("Remove eula file caused exception: {0}", ex.Message ));
            }
        }

        #endregion   
    }
}
