/*
 * Dialog that hosts a TpsControl_DataSelection and adds a row beneath it: a caption label, a label
 * showing the item's text, and a "..." button that opens an AlphaPad to edit that text. When the
 * AlphaPad closes with OK, the new text goes both to the value label and to the selection
 * control's current item, which Value exposes. The layout is built in code by
 * InitializeComponentEx, with captions taken from ResourceManager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.IntegratedVision
{
	internal class DataSelectionPad : GTPUMasterDialog
	{

		private const int X_LEFT_OFFSET = 10;
		private const int X_RIGHT_OFFSET = 5;
		private const int Y_TOP_OFFSET = 5;
		private const int Y_BOTTOM_OFFSET = 5;
		private const int X_PADDING = 10;
		private const int Y_PADDING = 20;
		private const int LABEL_WIDTH = 100;
		private const int LABEL_HEIGHT = 25;
		private const int VALUE_WIDTH = 200;
		private const int VALUE_HEIGHT = 25;
		private const int VALUE_LEFT_OFFSET = 120;
		private const int BUTTON_WIDTH = 35;
		private const int BUTTON_HEIGHT = 25;
		private const int BUTTON_LEFT_OFFSET = 330;

		private readonly System.Drawing.Font LABEL_FONT = TpsFont.Font12b;
		private readonly System.Drawing.Color LABEL_COLOR = System.Drawing.Color.Black;
		private readonly System.Drawing.Color VALUE_COLOR = System.Drawing.Color.FromArgb(239, 239, 239);


		/// <summary>
		/// Reads through _selection, so it is usable only until Dispose sets that field to null.
		/// </summary>
		internal DataItem Value
		{
			get {return _selection.Value; }
		}

		private TpsControl_DataSelection _selection;
		private TpsForm_Operator _rootControl;
		private DataItem _item;

		private string _captionString;
		private string _labelString;
	
		private TpsLabel _valueLabel;
		private TpsLabel _labelLabel;

		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _labelButton;

		internal DataSelectionPad(TpsForm_Operator root, DataItem item)
		{
			
			_rootControl = root;
			_item = item;

			_captionString = ResourceManager.Instance.GetString("OPTIV_TXT_DATA_SELECTION_PAD_CAPTION");
			_labelString = ResourceManager.Instance.GetString("OPTIV_TXT_DATA_SELECTION_PAD_LABEL");

			InitializeComponentEx();
			// Must follow InitializeComponentEx, because _valueLabel is created there.
			_valueLabel.Text = _item.Text;

		}


		private void InitializeComponentEx()
		{

			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.Name = "DataSelectionPad";
			this.Size = new System.Drawing.Size(640, 390);
			this.Text = _captionString;

			_selection = new TpsControl_DataSelection(_rootControl, _item);
			_selection.Location = new Point(X_LEFT_OFFSET, Y_TOP_OFFSET);
			_selection.Size = new System.Drawing.Size(640, 240);
			_selection.Enabled = true;
			_selection.Visible = true;

			// The row sits below the selection control: 5 + 240 + 20 = 265.
			int vPos = Y_TOP_OFFSET + _selection.Height + Y_PADDING;
			int hPos = 48;

			_labelLabel = new TpsLabel();
			_labelLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
			_labelLabel.Location = new Point(hPos, vPos);
			_labelLabel.BackColor = System.Drawing.Color.White;
			_labelLabel.ForeColor = LABEL_COLOR;
			_labelLabel.TextAlignment = ContentAlignment.TopLeft;
			_labelLabel.Font = LABEL_FONT;
			_labelLabel.Text = _labelString;

			_valueLabel = new TpsLabel();
			_valueLabel.Size = new System.Drawing.Size(VALUE_WIDTH, VALUE_HEIGHT);
			_valueLabel.Location = new Point(VALUE_LEFT_OFFSET, vPos);
			_valueLabel.BackColor = VALUE_COLOR;
			_valueLabel.TextAlignment = ContentAlignment.TopCenter;
			_valueLabel.Font = LABEL_FONT;
	
			_labelButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			_labelButton.Size = new System.Drawing.Size(BUTTON_WIDTH , BUTTON_HEIGHT);
			_labelButton.Location = new Point(BUTTON_LEFT_OFFSET, vPos);
			_labelButton.Text = "...";
			_labelButton.Click += new EventHandler(LabelButton_Click);

			MainPanel.Controls.Add(_selection);
			MainPanel.Controls.Add(_labelLabel);
			MainPanel.Controls.Add(_valueLabel);
			MainPanel.Controls.Add(_labelButton);
			this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();

			ActionItemEnabled = true;
			CancelItemEnabled = true;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The IsDisposed check makes a repeated call do nothing, and base.Dispose runs in finally
		/// even if disposing a child throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{

			if (!IsDisposed)
			{
				try
				{
					if (disposing)
					{
						if (_selection != null)
						{
							_selection.Dispose();
							_selection = null;
						}

						if (_valueLabel != null)
						{
							_valueLabel.Dispose();
							_valueLabel = null;
						}
						if (_labelButton != null)
						{
							_labelButton.Dispose();
							_labelButton = null;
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
		/// Exceptions are traced and not rethrown, so a failure in opening the pad does not escape
		/// the click handler.
		/// </summary>
		private void LabelButton_Click(object sender, EventArgs e)
		{
			try
			{
				ShowAlphaPad();
			}
			catch (Exception ex)
			{
        DRAVEVIO.Robotics.Dcl.NetTrace.Write(ex.ToString());
			}
		}

		/// <summary>
		/// ShowMe only opens the pad; the result is handled in AlphaPad_Closed. If setup throws,
		/// the handler is detached and the dialog disposed so no half-built pad remains.
		/// </summary>
		private void ShowAlphaPad()
		{
			AlphaPad dialog = null;

			try{
				dialog = new AlphaPad();
				dialog.Text = _valueLabel.Text;
				dialog.Closed += new EventHandler(AlphaPad_Closed);
				dialog.SelectedText = _valueLabel.Text;
				dialog.ShowMe(_rootControl);

			}
			catch(Exception ex)
			{
				if (dialog != null)
				{
					dialog.Closed -= new EventHandler(AlphaPad_Closed);
					dialog.Dispose();
					dialog = null;
				}
        DRAVEVIO.Robotics.Dcl.NetTrace.Write(ex.ToString());
			}
		}

		/// <summary>
		/// The handler is detached first, and the dialog is disposed in finally whether or not OK
		/// was chosen.
		/// </summary>
		private void AlphaPad_Closed(object sender, EventArgs e)
		{

			AlphaPad dialog = sender as AlphaPad;
			if (dialog == null) 
				return;

			try{

				dialog.Closed -= new EventHandler(AlphaPad_Closed);

				if (dialog.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					_valueLabel.Text = dialog.SelectedText;
					_selection.Value.Text = dialog.SelectedText;
				}

				// Invoke runs the invalidate on the thread that owns this dialog and waits for it
				// to finish.
				Invoke((EventHandler)delegate
				{
					this.Invalidate();
				});

			}
			finally
			{
				if (dialog != null)
				{
					dialog.Dispose();
					dialog = null;
				}
			}
		}

	}
}
