/*
 * Lets the user pick one of the usable cameras from a combo box and view its adjustment image,
 * with zoom and pan controls bound to the same display. The constructor subscribes to the network
 * helper's camera-change event, fills the list and connects to the selected camera. Later list
 * changes arrive through that event and are moved onto the form's thread before the list is
 * rebuilt. Choosing a camera reconnects the display, and the Live Video menu item switches live
 * mode on or off. Dispose removes the event subscription and releases each control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;						// for NetTrace

namespace DRAVEVIO.Robotics.IntegratedVision
{
	public class TpsForm_ViewCameraImage : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsForm
	{
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_Close;
		private CameraDisplay cameraDisplay1;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox comboBox_CameraSelection;
		private TpsViewIntegratedVision_Controls.TpsControl_ZoomPan tpsControl_ZoomPan1;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem_LiveVideo;


		public TpsForm_ViewCameraImage()
		{
			InitializeComponent();

			CameraNetworkHelper.Instance.ConnectedCamerasChanged +=
				new EventHandler( ConnectedCamerasChanged );

			menuItem_Close.Click += new System.EventHandler( this.menuItem_Close_Click );
			menuItem_LiveVideo.Click += new System.EventHandler( this.menuItem_LiveVideo_Click );

			cameraDisplay1.DisplayType = DisplayCharacteristic.AdjustmentImage;
			cameraDisplay1.MessageBoxParent = this;
			// The designer leaves CameraDisplay null, so the zoom/pan control is bound to the
			// display here, after the display has been set up.
			tpsControl_ZoomPan1.CameraDisplay = cameraDisplay1;

			PopulateCameraList();
			// This connects to the first camera if the list is non-empty. With no cameras, nothing
			// is selected and Connect does nothing.
			Connect( false );
		}

		protected override void Dispose( bool disposing )
		{
			if ( ! IsDisposed )
			{
				try
				{
					if ( disposing )
					{
						// The helper is a singleton, so its event would otherwise keep a reference
						// to this form and call it after disposal. The new delegate still removes
						// the earlier one because delegates compare by target and method.
						CameraNetworkHelper.Instance.ConnectedCamerasChanged -=
							new EventHandler( ConnectedCamerasChanged );

						// Each field is checked and then set to null, so a control that is already
						// released is skipped.
						if ( menuItem_Close != null )
						{
							menuItem_Close.Click -=
								new System.EventHandler( this.menuItem_Close_Click );
							menuItem_Close.Dispose();
							menuItem_Close = null;
						}

						if ( cameraDisplay1 != null )
						{
							cameraDisplay1.Dispose();
							cameraDisplay1 = null;
						}

						if ( comboBox_CameraSelection != null )
						{
							comboBox_CameraSelection.Dispose();
							comboBox_CameraSelection = null;
						}

						if ( tpsControl_ZoomPan1 != null )
						{
							tpsControl_ZoomPan1.Dispose();
							tpsControl_ZoomPan1 = null;
						}

						if ( menuItem_LiveVideo != null )
						{
							menuItem_LiveVideo.Click -=
								new System.EventHandler( this.menuItem_LiveVideo_Click );
							menuItem_LiveVideo.Dispose();
							menuItem_LiveVideo = null;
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			menuItem_Close = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			comboBox_CameraSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
			menuItem_LiveVideo = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
			tpsControl_ZoomPan1 = new TpsViewIntegratedVision_Controls.TpsControl_ZoomPan();
			cameraDisplay1 = new CameraDisplay();
			SuspendLayout();
			// 
			// menuItem_Close
			// 
			menuItem_Close.Checked = false;
			menuItem_Close.DockToRight = true;
			menuItem_Close.Enabled = true;
			menuItem_Close.Image = null;
			menuItem_Close.ImageSelected = null;
			menuItem_Close.Index = 1;
			menuItem_Close.Pressed = false;
			menuItem_Close.Text = ResourceManager.Instance.GetString("OPTIV_TXT_CLOSE");
			menuItem_Close.Width = 128;
			// 
			// comboBox_CameraSelection
			// 
			comboBox_CameraSelection.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			comboBox_CameraSelection.Location = new System.Drawing.Point(429, 32);
			comboBox_CameraSelection.Size = new System.Drawing.Size(208, 30);
			comboBox_CameraSelection.TabIndex = 3;
			comboBox_CameraSelection.Text = "";
			comboBox_CameraSelection.SelectedIndexChanged += new System.EventHandler(comboBox_Camera_SelectedIndexChanged);
			// 
			// menuItem_LiveVideo
			// 
			menuItem_LiveVideo.Checked = false;
			menuItem_LiveVideo.DockToRight = false;
			menuItem_LiveVideo.Enabled = true;
			menuItem_LiveVideo.Image = null;
			menuItem_LiveVideo.ImageSelected = null;
			menuItem_LiveVideo.Index = 0;
			menuItem_LiveVideo.Pressed = false;
			menuItem_LiveVideo.Text = ResourceManager.Instance.GetString("OPTIV_TXT_LIVE_VIDEO");
			menuItem_LiveVideo.Width = 128;
			// 
			// tpsControl_ZoomPan1
            // 
            tpsControl_ZoomPan1.CameraDisplay = null;
			tpsControl_ZoomPan1.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			tpsControl_ZoomPan1.Location = new System.Drawing.Point(429, 66);
			tpsControl_ZoomPan1.Size = new System.Drawing.Size(210, 278);
			tpsControl_ZoomPan1.TabIndex = 4;
			// 
			// cameraDisplay1
			// 
			cameraDisplay1.Location = new System.Drawing.Point(4, 32);
			cameraDisplay1.Name = "cameraDisplay1";
			cameraDisplay1.Size = new System.Drawing.Size(418, 309);
			cameraDisplay1.TabIndex = 2;
			cameraDisplay1.Text = "cameraDisplay1";
			// 
			// TpsForm_ViewCameraImage
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			Controls.Add(tpsControl_ZoomPan1);
			Controls.Add(comboBox_CameraSelection);
			Controls.Add(cameraDisplay1);
			MainMenu.MenuItems.Add(menuItem_LiveVideo);
			MainMenu.MenuItems.Add(menuItem_Close);
			Size = new System.Drawing.Size(640, 390);
			Text = ResourceManager.Instance.GetString("OPTIV_TXT_CAMERA_IMAGE");
			Controls.SetChildIndex(cameraDisplay1, 0);
			Controls.SetChildIndex(comboBox_CameraSelection, 0);
			Controls.SetChildIndex(tpsControl_ZoomPan1, 0);
			ResumeLayout(false);
		}
		#endregion

		
		private void comboBox_Camera_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// An index of -1 means nothing is selected, so no connection is attempted.
			if ( comboBox_CameraSelection.SelectedIndex != -1 )
			{
				NetTrace.Write( "Selected Index: " + comboBox_CameraSelection.SelectedIndex + "\n" );
				Connect( false );
			}
		}


		private void ConnectedCamerasChanged( object sender, EventArgs e )
		{
			// Invoke runs the rebuild on the form's UI thread and waits for it, because the combo
			// box must be changed on that thread.
			Invoke( new System.EventHandler( ConnectedCamerasChangedEx ) );
		}


		private void ConnectedCamerasChangedEx( object sender, System.EventArgs e )
		{
			PopulateCameraList();
		}


		private void menuItem_Close_Click(object sender, System.EventArgs e)
		{
			cameraDisplay1.Disconnect();
			CloseMe();
		}


		private void menuItem_LiveVideo_Click(object sender, System.EventArgs e)
		{
			menuItem_LiveVideo.Checked = ! menuItem_LiveVideo.Checked;
			// The menu check is flipped to the requested state, then replaced by what SetLive
			// returns. For example, asking for true and getting false leaves the item unchecked.
			menuItem_LiveVideo.Checked = cameraDisplay1.SetLive( menuItem_LiveVideo.Checked );
		}


		/// <summary>
		/// Populate our list of cameras with available cameras.
		/// </summary>
		private void PopulateCameraList()
		{
			// The list is rebuilt from scratch from the current usable cameras. If the list ends
			// up non-empty, the first camera is selected.
			comboBox_CameraSelection.Items.Clear();
			foreach( CameraInfo cam in CameraNetworkHelper.Instance.UsableCameras )
			{
				comboBox_CameraSelection.Items.Add( cam );
			}
			
			if ( comboBox_CameraSelection.Items.Count > 0 )
			{
				comboBox_CameraSelection.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Connect to the camera selected in the combo box, if any.
		/// </summary>
		/// <param name="forceConnect">Passed on to the camera display's connect call.</param>
		private void Connect( bool forceConnect )
		{
			if ( comboBox_CameraSelection.SelectedItem != null )
			{
				NetTrace.Write( "GetCameraByName: " + comboBox_CameraSelection.SelectedItem + "\n" );
				// The camera is looked up again by the selected item's text rather than by using
				// the item object itself.
				CameraInfo selCam = CameraNetworkHelper.Instance.GetCameraByName(
					comboBox_CameraSelection.SelectedItem.ToString() );
				cameraDisplay1.Connect( selCam, forceConnect );
			}
		}
	} // end class TpsForm_ViewCameraImage

} // end namespace DRAVEVIO.Robotics.IntegratedVision
