/*
 * Provides a touch-panel control whose eight buttons zoom and pan a camera display through that
 * display's zoom/pan settings service. The zoom buttons move _zoomIndex through the five-entry
 * _roiSizes table, and DoZoom applies the chosen size while keeping the current offset. The pan
 * buttons shift the offset by 50 while keeping the current ROI size. The fit button applies the
 * full image size at offset zero. The toggle button switches the controller service between Pan
 * and FixedZoom. CameraDisplay must be assigned before any click, because every handler reads
 * _cameraDisplay directly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.IntegratedVision;
using Cognex.Cnx;
using Cognex.Cnx.Compute;
using Cognex.Cnx.Detection;
using Cognex.Cnx.Enhancement;
using Cognex.Cnx.Fixturing;
using Cognex.Cnx.Geometry;
using Cognex.Cnx.Identification;
using Cognex.Cnx.Measurement;
using Cognex.Cnx.Model;
using Cognex.Cnx.ObjectModel;
using Cognex.Cnx.Segmentation;
using Cognex.Cnx.View;
namespace TpsViewIntegratedVision_Controls
{
	public class TpsControl_ZoomPan : TpsControl
	{
		#region Class member declarations
		/// <summary>
		/// Must equal the length of _roiSizes, so that _zoomIndex stays within 0 to 4.
		/// </summary>
		const int _zoomOptions = 5;
		/// <summary>
		/// Starts at 2, the (1.0, 1.0) entry, which is the same index the fit button restores.
		/// </summary>
		int _zoomIndex = 2;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_ZoomIn;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_ZoomOut;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_ZoomToFit;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_PanUp;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_PanLeft;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_PanRight;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_PanDown;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button button_TogglePanMode;
		/// <summary>
		/// These are the ROI sizes for zoom steps 0 to 4. Only X changes between entries, doubling
		/// each step from 0.25 to 4.0, while Y stays 1.0.
		/// </summary>
		CnxVector2F[] _roiSizes = new CnxVector2F[] {
														new CnxVector2F(.25F, 1.0F),
														new CnxVector2F(.5F, 1.0F),
													 new CnxVector2F(1.0F, 1.0F),
													 new CnxVector2F(2.0F, 1.0F),
													 new CnxVector2F(4.0F, 1.0F)
												 };


		DRAVEVIO.Robotics.IntegratedVision.CameraDisplay _cameraDisplay = null;
		/// <summary>
		/// The setter only stores the reference. Dispose later disposes the assigned display, so
		/// this control takes ownership of it.
		/// </summary>
		public CameraDisplay CameraDisplay
		{
			get { return _cameraDisplay; }
			set { _cameraDisplay = value; }
		}

		CnxVector2 _imageSize = new Cognex.Cnx.Geometry.CnxVector2(640,480);
		#endregion

		#region Constructor
		public TpsControl_ZoomPan()
		{
			// This call is required by the TPS Studio UI Designer.
			InitializeComponent();
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// This guard makes a repeated Dispose call a no-op.
			if(!IsDisposed)
			{
				try
				{
					if(disposing)
					{
						#region Release windows components
						if(button_ZoomOut != null)
						{
							button_ZoomOut.Dispose();
							button_ZoomOut = null;
						}
						if(button_ZoomToFit!= null)
						{
							button_ZoomToFit.Dispose();
							button_ZoomToFit = null;
						}
						if(button_PanUp != null)
						{
							button_PanUp.Dispose();
							button_PanUp = null;
						}
						if(button_PanLeft!= null)
						{
							button_PanLeft.Dispose();
							button_PanLeft = null;
						}
						if(button_PanRight != null)
						{
							button_PanRight.Dispose();
							button_PanRight = null;
						}
						if(button_PanDown != null)
						{
							button_PanDown.Dispose();
							button_PanDown = null;
						}
						if(button_TogglePanMode != null)
						{
							button_TogglePanMode.Dispose();
							button_TogglePanMode = null;
						}
						if(_cameraDisplay != null)
						{
							_cameraDisplay.Dispose();
							_cameraDisplay= null;
						}

						#endregion
					}
				}
				finally
				{
					// Runs in finally so base disposal still happens if disposing a child throws.
					base.Dispose(disposing);
				}
			}
		}
		#endregion

		#region Component Designer generated code

		void InitializeComponent()
		{ 
			
			this.button_ZoomIn = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.button_ZoomOut = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.button_ZoomToFit = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.button_PanUp = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.button_PanLeft = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.button_PanRight = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.button_PanDown = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.button_TogglePanMode = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button_ZoomIn
			// 
			this.button_ZoomIn.BackColor = System.Drawing.SystemColors.Control;
			this.button_ZoomIn.BackgroundImage = null;
			this.button_ZoomIn.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_ZoomIn.Font = TpsFont.Font12b;
			this.button_ZoomIn.Image = null;
			this.button_ZoomIn.Location = new System.Drawing.Point(3, 3);
			this.button_ZoomIn.Size = new System.Drawing.Size(65, 63);
			this.button_ZoomIn.TabIndex = 0;
			this.button_ZoomIn.Text = "+";
			this.button_ZoomIn.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_ZoomIn.Click += new System.EventHandler(this.button_ZoomIn_Click);
			// 
			// button_ZoomOut
			// 
			this.button_ZoomOut.BackColor = System.Drawing.SystemColors.Control;
			this.button_ZoomOut.BackgroundImage = null;
			this.button_ZoomOut.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_ZoomOut.Font = TpsFont.Font12b;
			this.button_ZoomOut.Image = null;
			this.button_ZoomOut.Location = new System.Drawing.Point(135, 3);
			this.button_ZoomOut.Size = new System.Drawing.Size(65, 63);
			this.button_ZoomOut.TabIndex = 1;
			this.button_ZoomOut.Text = "-";
			this.button_ZoomOut.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_ZoomOut.Click += new System.EventHandler(this.button_ZoomOut_Click);
			// 
			// button_ZoomToFit
			// 
			this.button_ZoomToFit.BackColor = System.Drawing.SystemColors.Control;
			this.button_ZoomToFit.BackgroundImage = null;
			this.button_ZoomToFit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_ZoomToFit.Font = TpsFont.Font12b;
			this.button_ZoomToFit.Image = null;
			this.button_ZoomToFit.Location = new System.Drawing.Point(69, 3);
			this.button_ZoomToFit.Size = new System.Drawing.Size(65, 63);
			this.button_ZoomToFit.TabIndex = 2;
			this.button_ZoomToFit.Text = "=";
			this.button_ZoomToFit.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_ZoomToFit.Click += new System.EventHandler(this.button_ZoomToFit_Click);
			// 
			// button_PanUp
			// 
			this.button_PanUp.BackColor = System.Drawing.SystemColors.Control;
			this.button_PanUp.BackgroundImage = null;
			this.button_PanUp.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_PanUp.Font = TpsFont.Font12b;
			this.button_PanUp.Image = null;
			this.button_PanUp.Location = new System.Drawing.Point(69, 71);
			this.button_PanUp.Size = new System.Drawing.Size(65, 63);
			this.button_PanUp.TabIndex = 3;
			this.button_PanUp.Text = "o";
			this.button_PanUp.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_PanUp.Click += new System.EventHandler(this.button_PanUp_Click);
			// 
			// button_PanLeft
			// 
			this.button_PanLeft.BackColor = System.Drawing.SystemColors.Control;
			this.button_PanLeft.BackgroundImage = null;
			this.button_PanLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_PanLeft.Font = TpsFont.Font12b;
			this.button_PanLeft.Image = null;
			this.button_PanLeft.Location = new System.Drawing.Point(3, 135);
			this.button_PanLeft.Size = new System.Drawing.Size(65, 63);
			this.button_PanLeft.TabIndex = 4;
			this.button_PanLeft.Text = "o";
			this.button_PanLeft.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_PanLeft.Click += new System.EventHandler(this.button_PanLeft_Click);
			// 
			// button_PanRight
			// 
			this.button_PanRight.BackColor = System.Drawing.SystemColors.Control;
			this.button_PanRight.BackgroundImage = null;
			this.button_PanRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_PanRight.Font = TpsFont.Font12b;
			this.button_PanRight.Image = null;
			this.button_PanRight.Location = new System.Drawing.Point(135, 135);
			this.button_PanRight.Size = new System.Drawing.Size(65, 63);
			this.button_PanRight.TabIndex = 5;
			this.button_PanRight.Text = "o";
			this.button_PanRight.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_PanRight.Click += new System.EventHandler(this.button_PanRight_Click);
			// 
			// button_PanDown
			// 
			this.button_PanDown.BackColor = System.Drawing.SystemColors.Control;
			this.button_PanDown.BackgroundImage = null;
			this.button_PanDown.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_PanDown.Font = TpsFont.Font12b;
			this.button_PanDown.Image = null;
			this.button_PanDown.Location = new System.Drawing.Point(69, 199);
			this.button_PanDown.Size = new System.Drawing.Size(65, 63);
			this.button_PanDown.TabIndex = 6;
			this.button_PanDown.Text = "o";
			this.button_PanDown.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_PanDown.Click += new System.EventHandler(this.button_PanDown_Click);
			// 
			// button_TogglePanMode
			// 
			this.button_TogglePanMode.BackColor = System.Drawing.SystemColors.Control;
			this.button_TogglePanMode.BackgroundImage = null;
			this.button_TogglePanMode.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button_TogglePanMode.Font = TpsFont.Font12b;
			this.button_TogglePanMode.Image = null;
			this.button_TogglePanMode.Location = new System.Drawing.Point(69, 135);
			this.button_TogglePanMode.Size = new System.Drawing.Size(65, 63);
			this.button_TogglePanMode.TabIndex = 7;
			this.button_TogglePanMode.Text = "x";
			this.button_TogglePanMode.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.TopLeft;
			this.button_TogglePanMode.Click += new System.EventHandler(this.button_TogglePanMode_Click);
			// 
			// TpsControl_ZoomPan
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.button_TogglePanMode);
			this.Controls.Add(this.button_PanDown);
			this.Controls.Add(this.button_PanRight);
			this.Controls.Add(this.button_PanLeft);
			this.Controls.Add(this.button_PanUp);
			this.Controls.Add(this.button_ZoomToFit);
			this.Controls.Add(this.button_ZoomOut);
			this.Controls.Add(this.button_ZoomIn);
			this.Size = new System.Drawing.Size(250, 300);
			this.ResumeLayout(false);

		}
		#endregion
		

		private void button_ZoomIn_Click(object sender, System.EventArgs e)
		{
			// Example: at index 4 this becomes 5 and is clamped back to 4. DoZoom still runs and
			// reapplies the same size.
			_zoomIndex++;
			// The upper bound is the last index of _roiSizes.
			if (_zoomIndex >= _zoomOptions - 1) 
			{
				_zoomIndex = _zoomOptions - 1;
			}

			DoZoom();
		}

		private void button_ZoomOut_Click(object sender, System.EventArgs e)
		{
			// Example: at index 0 this becomes -1 and is clamped to 0. The modulo afterwards
			// leaves any value from 0 to 4 unchanged.
			_zoomIndex--;
			if (_zoomIndex <= 0)
			{
				_zoomIndex = 0;
			}
			_zoomIndex = _zoomIndex % _zoomOptions;

			DoZoom();

		}

		/// <summary>
		/// Reads the current offset and reapplies it with the new ROI size, so zooming does not
		/// change the pan position. Like every handler here, it calls SetZoomPanSettings and then
		/// RaiseApplyZoomPanSettings, in that order. If the service is null, nothing changes, but
		/// _zoomIndex has already been updated by the caller.
		/// </summary>
		private void DoZoom()
		{
			if (_cameraDisplay.ZoomPanSettingsService != null)
			{
				CnxVector2F roiSize = _roiSizes[_zoomIndex];
				CnxVector2F offset = new CnxVector2F(
					_cameraDisplay.ZoomPanSettingsService.Offset.X, 
					_cameraDisplay.ZoomPanSettingsService.Offset.Y);

				// FixZoom is the mode the pan handlers also use.
				_cameraDisplay.ZoomPanSettingsService.SetZoomPanSettings(roiSize,offset,CnxZoomMode.FixZoom);

				_cameraDisplay.ZoomPanSettingsService.RaiseApplyZoomPanSettings();
			}
		}

		private void button_ZoomToFit_Click(object sender, System.EventArgs e)
		{

			if (_cameraDisplay.ZoomPanSettingsService != null)
			{
				// Uses the display's own image size as the ROI, converted to CnxVector2F, together
				// with FitToROI mode and a zero offset. The size is also written to NetTrace.
				CnxVector2F roiSize = (CnxVector2F)_cameraDisplay.ImageSize;
				NetTrace.Write("Image size: " + roiSize.X + ", " + roiSize.Y + "\n");
				CnxVector2F offset = new CnxVector2F(0,0);
				_cameraDisplay.ZoomPanSettingsService.SetZoomPanSettings(roiSize, offset, CnxZoomMode.FitToROI);
				_cameraDisplay.ZoomPanSettingsService.RaiseApplyZoomPanSettings();
				// Resets the step to the 1.0 entry so the next + or - click moves from the middle
				// of the table. The reset happens only when the service exists.
				_zoomIndex = 2;

			}
		}

		private void button_PanLeft_Click(object sender, System.EventArgs e)
		{
			if (_cameraDisplay.ZoomPanSettingsService != null)
			{
				// Each click subtracts 50 from X. Passing the current ROISize keeps the zoom level
				// unchanged.
				CnxVector2F newOffset = _cameraDisplay.ZoomPanSettingsService.Offset + new CnxVector2F(-50, 0);
				_cameraDisplay.ZoomPanSettingsService.SetZoomPanSettings(
					_cameraDisplay.ZoomPanSettingsService.ROISize,
					newOffset,
					CnxZoomMode.FixZoom);
				_cameraDisplay.ZoomPanSettingsService.RaiseApplyZoomPanSettings();
			}
		}

		private void button_PanRight_Click(object sender, System.EventArgs e)
		{
			if (_cameraDisplay.ZoomPanSettingsService != null)
			{
				// Each click adds 50 to X, the mirror of the left button.
				CnxVector2F newOffset = _cameraDisplay.ZoomPanSettingsService.Offset + new CnxVector2F(50, 0);
				_cameraDisplay.ZoomPanSettingsService.SetZoomPanSettings(
					_cameraDisplay.ZoomPanSettingsService.ROISize,
					newOffset,
					CnxZoomMode.FixZoom);

				_cameraDisplay.ZoomPanSettingsService.RaiseApplyZoomPanSettings();
			}

		}

		private void button_PanUp_Click(object sender, System.EventArgs e)
		{
			if (_cameraDisplay.ZoomPanSettingsService != null)
			{
				// Each click subtracts 50 from Y.
				CnxVector2F newOffset = _cameraDisplay.ZoomPanSettingsService.Offset + new CnxVector2F(0, -50);
				_cameraDisplay.ZoomPanSettingsService.SetZoomPanSettings(
					_cameraDisplay.ZoomPanSettingsService.ROISize,
					newOffset,
					CnxZoomMode.FixZoom);
				_cameraDisplay.ZoomPanSettingsService.RaiseApplyZoomPanSettings();
			}
			
		}

		private void button_PanDown_Click(object sender, System.EventArgs e)
		{
			if (_cameraDisplay.ZoomPanSettingsService != null)
			{
				// Each click adds 50 to Y.
				CnxVector2F newOffset = _cameraDisplay.ZoomPanSettingsService.Offset + new CnxVector2F(0, +50);
				_cameraDisplay.ZoomPanSettingsService.SetZoomPanSettings(
					_cameraDisplay.ZoomPanSettingsService.ROISize,
					newOffset,
					CnxZoomMode.FixZoom);
				_cameraDisplay.ZoomPanSettingsService.RaiseApplyZoomPanSettings();
			}
		
		}

		private void button_TogglePanMode_Click(object sender, System.EventArgs e)
		{
			// Uses the controller service, not the settings service, and applies no settings.
			if (_cameraDisplay.ZoomPanControllerService != null)
			{
				// Any state other than Pan becomes Pan, and Pan becomes FixedZoom. So two clicks
				// starting from a third state end in FixedZoom, not in that original state.
				if (_cameraDisplay.ZoomPanControllerService.ZoomPanState != Cognex.Cnx.Services.ZoomPanFlags.Pan)
				{
					_cameraDisplay.ZoomPanControllerService.ZoomPanState = Cognex.Cnx.Services.ZoomPanFlags.Pan;
				}
				else
				{
					_cameraDisplay.ZoomPanControllerService.ZoomPanState = Cognex.Cnx.Services.ZoomPanFlags.FixedZoom;
				}
				
			}

		}

	}
}
