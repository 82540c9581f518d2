/*
 * Shows one camera's IP address, MAC address and name in a group of labels next to a live-view
 * camera display. The constructor fills the labels from the given camera, then connects the
 * display only if the camera has an IP address. The Close menu item disconnects the display before
 * closing the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.IntegratedVision
{
	public class TpsForm_IdentifyCamera : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsForm
	{
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Close;
		private CameraDisplay _cnxHmiDisplay;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_CamData_IP;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox groupBox_CamData;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_CamData_Name;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_CamData_MAC;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_CamData_Name_Value;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_CamData_MAC_Value;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel tpsLabel_CamData_IP_Value;
		private System.ComponentModel.IContainer components;

		public TpsForm_IdentifyCamera( CameraInfo cam )
		{
			InitializeComponent();

			menuItem_Close.Click += new System.EventHandler( this.menuItem_Close_Click );

			tpsLabel_CamData_IP_Value.Title = cam.IPAddress;
			tpsLabel_CamData_MAC_Value.Title = cam.MACAddress;
			tpsLabel_CamData_Name_Value.Title = cam.Name;

			// The display is set up before InitializeFromResources and the connect call below.
			_cnxHmiDisplay.MessageBoxParent = this;
			_cnxHmiDisplay.DisplayType = DisplayCharacteristic.LiveView;
			InitializeFromResources();

            // A camera with an empty IP address still has its data shown, but no connection is
            // attempted.
            if ( cam.IPAddress != "" )
            {
							_cnxHmiDisplay.Connect( cam, false );
			}
		}
		
		protected override void Dispose( bool disposing )
		{
			// The IsDisposed guard makes a repeated Dispose call do nothing. The finally block
			// makes sure the base form is disposed even if components.Dispose throws.
			if ( ! IsDisposed )
			{
				try
				{
					if ( disposing )
					{
						if(components != null)
						{
							components.Dispose();
						}
					}
				}

				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			menuItem_Close = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			_cnxHmiDisplay = new CameraDisplay();
			tpsLabel_CamData_IP = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			groupBox_CamData = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			tpsLabel_CamData_MAC = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			tpsLabel_CamData_Name = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			tpsLabel_CamData_IP_Value = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			tpsLabel_CamData_MAC_Value = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			tpsLabel_CamData_Name_Value = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			groupBox_CamData.SuspendLayout();
			SuspendLayout();
			// 
			// menuItem_Close
			// 
			menuItem_Close.Checked = false;
			menuItem_Close.DockToRight = true;
			menuItem_Close.Enabled = true;
			menuItem_Close.Image = null;
			menuItem_Close.ImageSelected = null;
			menuItem_Close.Index = 0;
			menuItem_Close.Pressed = false;
			menuItem_Close.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CLOSE");
			menuItem_Close.Width = 128;
			// 
			// _cnxHmiDisplay
			// 
			_cnxHmiDisplay.Location = new System.Drawing.Point(3, 31);
			_cnxHmiDisplay.Name = "_cnxHmiDisplay";
			_cnxHmiDisplay.Size = new System.Drawing.Size(257, 197);
			_cnxHmiDisplay.TabIndex = 3;
			_cnxHmiDisplay.Text = "_cnxHmiDisplay";
			// 
			// tpsLabel_CamData_IP
			// 
			tpsLabel_CamData_IP.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			tpsLabel_CamData_IP.Location = new System.Drawing.Point(13, 20);
			tpsLabel_CamData_IP.Size = new System.Drawing.Size(226, 24);
			tpsLabel_CamData_IP.TabIndex = 4;
			tpsLabel_CamData_IP.TextAlignment = ContentAlignment.TopLeft;
			tpsLabel_CamData_IP.Title = ResourceManager.Instance.GetString("OPTIV_TXT_IP_ADDRESS");
			// 
			// groupBox_CamData
			// 
			groupBox_CamData.Controls.Add(tpsLabel_CamData_Name_Value);
			groupBox_CamData.Controls.Add(tpsLabel_CamData_MAC_Value);
			groupBox_CamData.Controls.Add(tpsLabel_CamData_IP_Value);
			groupBox_CamData.Controls.Add(tpsLabel_CamData_Name);
			groupBox_CamData.Controls.Add(tpsLabel_CamData_MAC);
			groupBox_CamData.Controls.Add(tpsLabel_CamData_IP);
			groupBox_CamData.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Left;
			groupBox_CamData.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.Thin;
			groupBox_CamData.Location = new System.Drawing.Point(266, 31);
			groupBox_CamData.Name = "groupBox_CamData";
			groupBox_CamData.Size = new System.Drawing.Size(371, 197);
			groupBox_CamData.Title = ResourceManager.Instance.GetString("OPTIV_TXT_CAMERA_INFO");
			groupBox_CamData.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Bottom;
			// 
			// tpsLabel_CamData_MAC
			// 
			tpsLabel_CamData_MAC.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			tpsLabel_CamData_MAC.Location = new System.Drawing.Point(15, 86);
			tpsLabel_CamData_MAC.Size = new System.Drawing.Size(226, 24);
			tpsLabel_CamData_MAC.TabIndex = 5;
			tpsLabel_CamData_MAC.TextAlignment = ContentAlignment.TopLeft;
			tpsLabel_CamData_MAC.Title = ResourceManager.Instance.GetString("OPTIV_TXT_MAC_ADDRESS");
			// 
			// tpsLabel_CamData_Name
			// 
			tpsLabel_CamData_Name.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			tpsLabel_CamData_Name.Location = new System.Drawing.Point(15, 151);
			tpsLabel_CamData_Name.Size = new System.Drawing.Size(226, 24);
			tpsLabel_CamData_Name.TabIndex = 6;
			tpsLabel_CamData_Name.TextAlignment = ContentAlignment.TopLeft;
			tpsLabel_CamData_Name.Title = ResourceManager.Instance.GetString("OPTIV_TXT_NAME");
			// 
			// tpsLabel_CamData_IP_Value
			// 
			tpsLabel_CamData_IP_Value.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			tpsLabel_CamData_IP_Value.Location = new System.Drawing.Point(142, 20);
			tpsLabel_CamData_IP_Value.Size = new System.Drawing.Size(226, 24);
			tpsLabel_CamData_IP_Value.TabIndex = 7;
			tpsLabel_CamData_IP_Value.TextAlignment = ContentAlignment.TopLeft;
			tpsLabel_CamData_IP_Value.Title = "N/A";
			// 
			// tpsLabel_CamData_MAC_Value
			// 
			tpsLabel_CamData_MAC_Value.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			tpsLabel_CamData_MAC_Value.Location = new System.Drawing.Point(145, 86);
			tpsLabel_CamData_MAC_Value.Size = new System.Drawing.Size(211, 24);
			tpsLabel_CamData_MAC_Value.TabIndex = 8;
			tpsLabel_CamData_MAC_Value.TextAlignment = ContentAlignment.TopLeft;
			tpsLabel_CamData_MAC_Value.Title = "N/A";
			// 
			// tpsLabel_CamData_Name_Value
			// 
			tpsLabel_CamData_Name_Value.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			tpsLabel_CamData_Name_Value.Location = new System.Drawing.Point(148, 151);
			tpsLabel_CamData_Name_Value.Size = new System.Drawing.Size(208, 24);
			tpsLabel_CamData_Name_Value.TabIndex = 9;
			tpsLabel_CamData_Name_Value.TextAlignment = ContentAlignment.TopLeft;
			tpsLabel_CamData_Name_Value.Title = "N/A";
			// 
			// TpsForm_IdentifyCamera
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			Controls.Add(_cnxHmiDisplay);
			Controls.Add(groupBox_CamData);
			MainMenu.MenuItems.Add(menuItem_Close);
			Size = new System.Drawing.Size(640, 390);
			Text = ResourceManager.Instance.GetString("OPTIV_TXT_IDENTIFY_CAMERA");
			Controls.SetChildIndex(groupBox_CamData, 0);
			Controls.SetChildIndex(_cnxHmiDisplay, 0);
			groupBox_CamData.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void InitializeFromResources()
		{
		}

		#endregion
		
		private void OnConnected()
		{
		}

		/// <summary>
		/// Connects the display by a connection string rather than by a CameraInfo.
		/// </summary>
		private void Connect( string connectString )
		{
			_cnxHmiDisplay.Connect( connectString );
		}


		private void menuItem_Close_Click(object sender, System.EventArgs e)
		{
			// The display is disconnected before CloseMe so its connection ends while the form
			// still exists.
			_cnxHmiDisplay.Disconnect();
			CloseMe();
		}
	} //end class TpsForm_IdentifyCamera




} //end namespace DRAVEVIO.Robotics.IntegratedVision
