/*
 * Edits the ordered list of output items for the operator's current camera and job, where each
 * slot holds either a text label or data chosen in a DataSelectionPad. The constructor builds a
 * list box beside a column of buttons, then loads ViewItems settings and works on cloned items
 * that are padded to a fixed number of slots and sorted by Index. The button handlers change those
 * items in place, set IsDirty (which raises DataChanged whenever its value changes) and rebuild
 * the list. Label and data edits go through pop-up pads, whose Closed handlers write back into the
 * item held in _editedItem. SaveSettings puts the items back into the job and saves ViewItems.
 */
namespace DRAVEVIO.Robotics.IntegratedVision
{
  using DRAVEVIO.Robotics.Controllers;
  using DRAVEVIO.Robotics.Dcl;
  using DRAVEVIO.Robotics.Tps.Windows.Forms;
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;
  using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
  using ListBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ListBox;
  using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
  using Panel = System.Windows.Forms.Panel;
  using BorderStyle = System.Windows.Forms.BorderStyle;
  using ColumnHeaderStyle = System.Windows.Forms.ColumnHeaderStyle;
  using DialogResult = System.Windows.Forms.DialogResult;

  /// <summary>
  /// TpsControl_DataEditList enables to parametrize output data (labels and system variables).
  /// </summary>
  public class TpsControl_DataEditList : TpsControl
  {
    #region CONSTANTS

    /// <summary>
    /// Number of slots the list is padded to in PopulateItemList, so Index values 0 to 34 each get
    /// an item.
    /// </summary>
    private const int MAX_NUMBER_OF_ITEMS = 35;
    private const int MAIN_MENU_HEIGHT = 30;
    private const int MAIN_PADDING = 7;
    private const int LIST_WIDTH = 450;
    private const int CONTROL_WIDTH = 640;
    private const int CONTROL_HEIGHT = 320;
    private const int X_LEFT_OFFSET = 10;
    private const int X_RIGHT_OFFSET = 5;
    private const int Y_TOP_OFFSET = 5;
    private const int Y_BOTTOM_OFFSET = 5;
    private const int BUTTON_WIDTH = 60;
    private const int BUTTON_HEIGHT = 42;

    private readonly Color CAPTION_COLOR = Color.FromArgb(60, 115, 182);
    private readonly Font CAPTION_FONT = TpsFont.Font10b;
    private readonly Font COMBOBOX_FONT = TpsFont.Font12b;
    private readonly Color LABEL_COLOR = Color.Black;
    private readonly Font LABEL_FONT = TpsFont.Font12;

    #endregion

    #region MEMBER VARIABLES

    private TpsForm_Operator _rootControl;

    private Panel _borderPanel;
    private Panel _backPanel;
    private Button _upButton;
    private Button _downButton;
    private Button _clearButton;
    private Button _labelButton;
    private Button _selectButton;
    private Button _resetButton;
    /// <summary>
    /// Buttons that act on the selected item; their Enabled state follows the list selection. The
    /// reset button is left out, so it stays usable with nothing selected.
    /// </summary>
    private List<Button> _buttons;

    private ListBox _itemListBox;

    private string _upString;
    private string _downString;
    private string _clearString;
    private string _labelString;
    private string _selectString;
    private string _resetString;

    /// <summary>
    /// Loaded settings tree of cameras and jobs; SaveSettings writes the edited items into it
    /// before saving.
    /// </summary>
    private ViewItems _viewItems;
    /// <summary>
    /// Working items, one per slot, kept sorted by Index so that list position equals Index; the up
    /// and down handlers look up neighbours by Index as a list position.
    /// </summary>
    private List<DataItem> _dataItems;
    /// <summary>
    /// Item a pad is currently open for; ShowAlphaPad or ShowDataPad sets it, and the matching
    /// Closed handler reads it.
    /// </summary>
    private DataItem _editedItem;

    private event EventHandler _dataChanged;
    private bool _isDirty;

    #endregion

    #region EVENTS

    internal event EventHandler DataChanged
    {
      add { _dataChanged += value; }
      remove { _dataChanged -= value; }
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// DataChanged fires only when the value actually changes, so repeated edits that each set true
    /// signal once until the flag is cleared.
    /// </summary>
    internal bool IsDirty
    {
      get { return _isDirty; }
      set
      {
        if (value == _isDirty)
        {
          return;
        }

        _isDirty = value;
        if (_dataChanged != null)
        {
          _dataChanged(this, EventArgs.Empty);
        }
      }
    }

    #endregion

    #region CONSTRUCTORS

    /// <summary>
    /// Order matters here: the strings are read before InitializeComponentEx uses them as button
    /// texts, and the buttons must exist before they go into _buttons. Any exception is only
    /// traced, which leaves the control partly built.
    /// </summary>
    public TpsControl_DataEditList(TpsForm_Operator root)
    {
      try
      {
        _rootControl = root;
        IsDirty = false;

        _upString = ResourceManager.Instance.GetString("OPTIV_TXT_MOVE_UP");
        _downString = ResourceManager.Instance.GetString("OPTIV_TXT_MOVE_DOWN");
        _clearString = ResourceManager.Instance.GetString("OPTIV_TXT_CLEAR_ITEM");
        _labelString = ResourceManager.Instance.GetString("OPTIV_TXT_SET_LABEL");
        _selectString = ResourceManager.Instance.GetString("OPTIV_TXT_SELCET_DATA");
        _resetString = ResourceManager.Instance.GetString("OPTIV_TXT_RESET_ALL");

        InitializeComponentEx();

        _buttons = new List<Button>();
        _buttons.Add(_upButton);
        _buttons.Add(_downButton);
        _buttons.Add(_clearButton);
        _buttons.Add(_labelButton);
        _buttons.Add(_selectButton);

        PopulateItemList();
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
    }

    /// <summary>
    /// The button list only holds references to the button fields, so clearing it disposes nothing;
    /// each control is disposed through its own field. base.Dispose sits in finally so it still
    /// runs if one of those calls throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!IsDisposed)
      { 
        try
        {
          if (disposing)
          {
            if (_buttons != null)
            {
              _buttons.Clear();
              _buttons = null;
            }

            _dataItems = null;

            if (_upButton != null)
            {
              _upButton.Dispose();
              _upButton = null;
            }

            if (_downButton != null)
            {
              _downButton.Dispose();
              _downButton = null;
            }

            if (_clearButton != null)
            {
              _clearButton.Dispose();
              _clearButton = null;
            }

            if (_labelButton != null)
            {
              _labelButton.Dispose();
              _labelButton = null;
            }

            if (_selectButton != null)
            {
              _selectButton.Dispose();
              _selectButton = null;
            }

            if (_resetButton != null)
            {
              _resetButton.Dispose();
              _resetButton = null;
            }

            if (_itemListBox != null)
            {
              _itemListBox.Dispose();
              _itemListBox = null;
            }

            if (_borderPanel != null)
            {
              _borderPanel.Dispose();
              _borderPanel = null;
            }

            if (_backPanel != null)
            {
              _backPanel.Dispose();
              _backPanel = null;
            }
          }
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
    }
    #endregion


    #region PRIVATE METHODS

    private void InitializeComponentEx()
    {
      SuspendLayout();

      AutoScaleMode = AutoScaleMode.Inherit;
      Name = "TpsControl_DataEditList";
      Size = new Size(CONTROL_WIDTH, CONTROL_HEIGHT);

      // With a 320-pixel height and 7-pixel padding, both columns are 320 - 14 = 306 pixels tall
      // and start 7 pixels from the top.
      var leftControlHeight = Height - MAIN_PADDING * 2;

      _itemListBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListBox();
      _itemListBox.Size = new Size(LIST_WIDTH, leftControlHeight);
      _itemListBox.Location = new Point(MAIN_PADDING, MAIN_PADDING);
      _itemListBox.BorderStyle = BorderStyle.FixedSingle;
      _itemListBox.BorderSize = 0;
      _itemListBox.ShowSelection = true;
      _itemListBox.MultiSelect = false;
      _itemListBox.Font = TpsFont.Font11b;
      _itemListBox.ItemHeigth = 22;
      _itemListBox.ScrollButtonSize = ScrollImageSize.Large;
      _itemListBox.Scrollable = true;
      _itemListBox.HeaderStyle = ColumnHeaderStyle.None;
      _itemListBox.SelectedIndexChanged += new EventHandler(ItemListView_SelectedIndexChanged);

      _borderPanel = new Panel();
      _borderPanel.BackColor = Color.Black;
      _borderPanel.Location = new Point(MAIN_PADDING + LIST_WIDTH + MAIN_PADDING, MAIN_PADDING);
      // Width is 640 - 21 - 450 = 169, which fills the space right of the list with 7 pixels of
      // padding on each side.
      _borderPanel.Size = new Size(Width - MAIN_PADDING * 3 - LIST_WIDTH, leftControlHeight);

      _backPanel = new Panel();
      _backPanel.BackColor = Color.White;
      // The white panel sits one pixel inside the black one (167 x 304), which leaves a one-pixel
      // black frame around the buttons.
      _backPanel.Location = new Point(1, 1);
      _backPanel.Size = new Size(_borderPanel.Size.Width - 2, _borderPanel.Size.Height - 2);

      // Each button sits BUTTON_HEIGHT + MAIN_PADDING below the previous one, giving tops 7, 56,
      // 105, 154, 203 and 252, so the last ends at 294 inside the 304-pixel panel; the width is
      // 167 - 14 = 153.
      int buttonTop = MAIN_PADDING;
      int buttonWidth = _backPanel.Width - (MAIN_PADDING * 2);

      _upButton = new Button();
      _upButton.Size = new Size(buttonWidth, BUTTON_HEIGHT);
      _upButton.Location = new Point(MAIN_PADDING, buttonTop);
      _upButton.Click += new EventHandler(UpButton_Click);
      _upButton.Text = _upString;

      buttonTop += BUTTON_HEIGHT + MAIN_PADDING;
      _downButton = new Button();
      _downButton.Size = new Size(buttonWidth, BUTTON_HEIGHT);
      _downButton.Location = new Point(MAIN_PADDING, buttonTop);
      _downButton.Click += new EventHandler(DownButton_Click);
      _downButton.Text = _downString;

      buttonTop += BUTTON_HEIGHT + MAIN_PADDING;
      _clearButton = new Button();
      _clearButton.Size = new Size(buttonWidth, BUTTON_HEIGHT);
      _clearButton.Location = new Point(MAIN_PADDING, buttonTop);
      _clearButton.Click += new EventHandler(ClearButton_Click);
      _clearButton.Text = _clearString;
      
      buttonTop += BUTTON_HEIGHT + MAIN_PADDING;
      _labelButton = new Button();
      _labelButton.Size = new Size(buttonWidth, BUTTON_HEIGHT);
      _labelButton.Location = new Point(MAIN_PADDING, buttonTop);
      _labelButton.Click += new EventHandler(LabelButton_Click);
      _labelButton.Text = _labelString;

      buttonTop += BUTTON_HEIGHT + MAIN_PADDING;
      _selectButton = new Button();
      _selectButton.Size = new Size(buttonWidth, BUTTON_HEIGHT);
      _selectButton.Location = new Point(MAIN_PADDING, buttonTop);
      _selectButton.Click += new EventHandler(SelectButton_Click);
      _selectButton.Text = _selectString;

      buttonTop += BUTTON_HEIGHT + MAIN_PADDING;
      _resetButton = new Button();
      _resetButton.Size = new Size(buttonWidth, BUTTON_HEIGHT);
      _resetButton.Location = new Point(MAIN_PADDING, buttonTop);
      _resetButton.Click += new EventHandler(ResetButton_Click);
      _resetButton.Text = _resetString;

      _borderPanel.Controls.Add(_backPanel);
      _backPanel.Controls.Add(_upButton);
      _backPanel.Controls.Add(_downButton);
      _backPanel.Controls.Add(_clearButton);
      _backPanel.Controls.Add(_labelButton);
      _backPanel.Controls.Add(_selectButton);
      _backPanel.Controls.Add(_resetButton);

      Controls.Add(_borderPanel);
      Controls.Add(_itemListBox);
      ResumeLayout(false);
    }

    /// <summary>
    /// Swaps the selected item with the one above it by exchanging Index values. For example, a
    /// selected item at Index 3 becomes 2 and the item at position 2 becomes 3; at Index 0 nothing
    /// moves.
    /// </summary>
    private void UpButton_Click(object sender, EventArgs e)
    {
      try
      {
        var selectedItem = _itemListBox.SelectedItem.Tag as DataItem;

        if (selectedItem == null)
        {
          return;
        }

        IsDirty = true;

        if (selectedItem.Index >= 1)
        {
          _dataItems[selectedItem.Index - 1].Index += 1;
          selectedItem.Index -= 1;
        }

        // UpdateGUI re-sorts by Index so the two swapped items change places in the list, and
        // because position equals Index, setting SelectedIndex keeps the moved item selected.
        UpdateGUI();

        _itemListBox.SelectedIndex = selectedItem.Index;
        Invalidate();
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
    }

    /// <summary>
    /// Mirror of the up move: it swaps Index with the next item, and on the last slot (Index 34
    /// when all 35 are present) nothing moves.
    /// </summary>
    private void DownButton_Click(object sender, EventArgs e)
    {
      try
      {
        var selectedItem = _itemListBox.SelectedItem.Tag as DataItem;

        if (selectedItem == null)
        {
          return;
        }

        IsDirty = true;

        if (selectedItem.Index < _dataItems.Count - 1)
        {
          _dataItems[selectedItem.Index + 1].Index -= 1;
          selectedItem.Index += 1;
        }

        UpdateGUI();

        _itemListBox.SelectedIndex = selectedItem.Index;
        Invalidate();
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
    }

    /// <summary>
    /// Turns the selected slot back into an empty label; the item keeps its Index, so its position
    /// does not change.
    /// </summary>
    private void ClearButton_Click(object sender, EventArgs e)
    {
      try
      {
        var selectedItem = _itemListBox.SelectedItem.Tag as DataItem;
        if (selectedItem == null)
        {
          return;
        }

        IsDirty = true;

        selectedItem.IsLabel       = true;
        selectedItem.Text          = string.Empty;
        selectedItem.FieldName     = string.Empty;
        selectedItem.VariableName  = string.Empty;

        UpdateGUI();
        Invalidate();
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
    }

    /// <summary>
    /// Only opens the text pad; the entered text is applied later in AlphaPad_Closed.
    /// </summary>
    private void LabelButton_Click(object sender, EventArgs e)
    {
      try
      {
        var selectedItem = _itemListBox.SelectedItem.Tag as DataItem;
        if (selectedItem == null)
        {
          return;
        }

        ShowAlphaPad(selectedItem);
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
    }

    /// <summary>
    /// Only opens the data selection pad; the choice is applied later in DataPad_Closed.
    /// </summary>
    private void SelectButton_Click(object sender, EventArgs e)
    {
      try
      {
        var selectedItem = _itemListBox.SelectedItem.Tag as DataItem;
        if (selectedItem == null)
        {
          return;
        }

        ShowDataPad(selectedItem);
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
    }

    /// <summary>
    /// Blanks every item into an empty label but keeps each Index, so the slot order stays as it
    /// was.
    /// </summary>
    private void ResetButton_Click(object sender, EventArgs e)
    {
      try
      {
        IsDirty = true;

        _dataItems.ForEach(x =>
        {
            x.IsLabel        = true;
            x.Text          = string.Empty;
            x.FieldName     = string.Empty;
            x.VariableName  = string.Empty;
        });

        UpdateGUI();
        Invalidate();
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
    }

    private void ItemListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_itemListBox.SelectedItem != null)
      {
        _buttons.ForEach(x => x.Enabled = true);
      }
      else
      {
        _buttons.ForEach(x => x.Enabled = false);
      }
    }

    /// <summary>
    /// Unhooks itself first so it runs only once per pad. On OK, the text becomes a label and any
    /// field and variable names are cleared. The finally block disposes the pad on every path,
    /// including the early return.
    /// </summary>
    private void AlphaPad_Closed(object sender, EventArgs e)
    {
      var wnd = sender as AlphaPad;
      if (wnd == null)
      {
        return;
      }

      try
      {
        wnd.Closed -= new EventHandler(AlphaPad_Closed);

        if (wnd.DialogResult == DialogResult.OK)
        {
          if (_editedItem == null)
          {
            return;
          }

          IsDirty = true;

          _editedItem.IsLabel       = true;
          _editedItem.Text          = wnd.SelectedText;
          _editedItem.FieldName     = string.Empty;
          _editedItem.VariableName  = string.Empty;
        }

        // Invoke runs the refresh on the thread that owns the control, so the list box is rebuilt
        // on its UI thread whichever thread raises Closed.
        Invoke(new EventHandler((x, y) =>
        {
          UpdateGUI();
          Invalidate();
        }));
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
      finally
      {
        if (wnd != null)
        {
          wnd.Dispose();
          wnd = null;
        }
      }
    }

    /// <summary>
    /// On OK, copies Text, FieldName and VariableName from the pad's Value and marks the item as
    /// data. The pad edited a clone, so a cancel leaves the item untouched and only drops
    /// _editedItem.
    /// </summary>
    private void DataPad_Closed(object sender, EventArgs e)
    {
      var wnd = sender as DataSelectionPad;
      if (wnd == null)
      {
        return;
      }

      try
      {
        wnd.Closed -= new EventHandler(DataPad_Closed);

        if (wnd.DialogResult == DialogResult.OK)
        {
          if (_editedItem == null)
          {
            return;
          }

          IsDirty = true;

          _editedItem.IsLabel       = false;
          _editedItem.Text          = wnd.Value.Text;
          _editedItem.FieldName     = wnd.Value.FieldName;
          _editedItem.VariableName  = wnd.Value.VariableName;
        }
        else
        {
          _editedItem = null;
        }

        Invoke(new EventHandler((x, y) =>
        {
          UpdateGUI();
          _itemListBox.SelectedValue = _itemListBox;
          Invalidate();
        }));
      }
      catch (Exception exception)
      {
        NetTrace.Write(exception.ToString());
      }
      finally
      {
        if (wnd != null)
        {
          wnd.Dispose();
          wnd = null;
        }
      }
    }

    #endregion

    #region INTERNAL METHODS

    /// <summary>
    /// Returns false without writing anything if no settings were loaded; otherwise it returns the
    /// result of ViewItems.SaveSettings.
    /// </summary>
    internal bool SaveSettings()
    {
      if (_viewItems != null)
      {
        // The placeholders are dropped from a copy, so the shown list keeps one item a slot and
        // list position stays equal to Index for the moves that follow.
        var shownItems = _dataItems;
        _dataItems = new List<DataItem>(shownItems);
        UpdateData();

        using (var controller = new Controller())
        {
          var camera = _viewItems.GetCamera(_rootControl.CurrentCamera);
          // An empty Name marks a camera that is not yet in the settings; it is named and added so
          // the save includes it. The job is handled the same way below.
          if (string.IsNullOrEmpty(camera.Name))
          {
            camera.Name = _rootControl.CurrentCamera;
            _viewItems.Cameras.Add(camera);
          }

          JobItem job;
          // In default mode the items are stored under the ViewItems.DEFAULT_DATA job instead of
          // the current job.
          if (_rootControl.DefaultModeActive)
          {
            job = camera.GetJob(ViewItems.DEFAULT_DATA);
          }
          else
          {
            job = camera.GetJob(_rootControl.CurrentJob);
          }

          if (string.IsNullOrEmpty(job.Name))
          {
            job.Name = _rootControl.DefaultModeActive ? ViewItems.DEFAULT_DATA : _rootControl.CurrentJob;
            camera.Jobs.Add(job);
          }

          // The job takes the items without placeholders; they are the shown items, so later
          // edits in this control change the job's data too.
          job.Data = _dataItems;
          _dataItems = shownItems;

          return _viewItems.SaveSettings();
        }
      }

      return false;
    }

    #endregion

    #region AUXILIARY METHODS

    /// <summary>
    /// Loads settings, picks the same job SaveSettings will write to, clones its items, pads them
    /// and fills the list. IsDirty is cleared at the end because the padding is not a user edit.
    /// </summary>
    private void PopulateItemList()
    {
      if (_viewItems == null)
      {
        _viewItems = new ViewItems();
      }

      using (var controller = new Controller())
      {
        _viewItems.LoadSettings();
      }

      var camera = _viewItems.GetCamera(_rootControl.CurrentCamera);
      var job = _rootControl.DefaultModeActive ? camera.GetJob(ViewItems.DEFAULT_DATA) : camera.GetJob(_rootControl.CurrentJob);

      // Copies, so the padding and unsaved edits stay out of the loaded settings that the RAPID
      // data view shares.
      _dataItems = job.Data.ConvertAll(x => x.Clone());

      // fill all the void
      for (int slot = 0; slot < MAX_NUMBER_OF_ITEMS; slot++)
      {
        // For example, a job with items at Index 0 and 2 gets new empty labels for 1 and 3 to 34,
        // giving 35 items. One item per slot holds only if the loaded indices are unique and lie
        // within 0 to 34.
        if (!_dataItems.Exists(x => x.Index == slot))
        {
          _dataItems.Add(new DataItem
          {
            Index             = slot,
            FieldName         = string.Empty,
            Text              = string.Empty,
            VariableName      = string.Empty,
            IsLabel           = true
          });
        }
      }

      // The padding items were appended at the end, so this sort restores position equal to Index.
      _dataItems.Sort((x, y) => { return (x.Index).CompareTo(y.Index); });

      UpdateList();

      IsDirty = false;
    }

    /// <summary>
    /// Removes every item whose IsPlaceHolder is true. FindIndex restarts from the front after each
    /// removal, so neighbouring matches are not skipped by the shifting positions.
    /// </summary>
    private void UpdateData()
    {
      if (_viewItems != null)
      {
        int index = -1;
        while ((index = _dataItems.FindIndex(x => x.IsPlaceHolder)) != -1)
        {
          _dataItems.RemoveAt(index);
        }
      }
    }

    /// <summary>
    /// Appends one entry per item with the item itself in Tag, which is how the handlers get back
    /// from the selection to the DataItem. It does not clear the list first, so a refresh goes
    /// through UpdateGUI.
    /// </summary>
    private void UpdateList()
    {
      if (_dataItems != null)
      {
        _dataItems.ForEach(x =>
        {
          var newListItem = new ListViewItem() { Text = x.ToString(), Tag = x };

          _itemListBox.Items.Add(newListItem);
        });
      }
    }

    /// <summary>
    /// Re-sorts by Index before rebuilding, so Index changes made by the move buttons show up as
    /// new positions.
    /// </summary>
    private void UpdateGUI()
    {
      if (_dataItems != null)
      {
        _dataItems.Sort((x, y) => { return (x.Index).CompareTo(y.Index); });
        _itemListBox.Items.Clear();

        UpdateList();
      }
    }

    /// <summary>
    /// Sets _editedItem before showing the pad, because AlphaPad_Closed reads it. The pad is titled
    /// with the item's field name and starts with its current text. On failure the handler is
    /// unhooked and the pad disposed, so no half-opened pad stays attached.
    /// </summary>
    private void ShowAlphaPad(DataItem item)
    {
      AlphaPad wnd = null; 
      try
      {
        _editedItem = item;

        wnd = new AlphaPad();
        wnd.Text = item.FieldName;
        wnd.Closed += new EventHandler(AlphaPad_Closed);
        wnd.SelectedText = item.Text;

        wnd.ShowMe(_rootControl);
      }
      catch (Exception exception)
      {
        if (wnd != null)
        {
          wnd.Closed -= new EventHandler(AlphaPad_Closed);
          wnd.Dispose();
          wnd = null;
        }

        NetTrace.Write(exception.ToString());
      }
    }

    /// <summary>
    /// Passes a clone to the pad, so the item changes only when DataPad_Closed copies back the
    /// values from an OK result.
    /// </summary>
    private void ShowDataPad(DataItem item)
    {
      DataSelectionPad wnd = null;
      try
      {
        _editedItem = item;

        wnd = new DataSelectionPad(_rootControl, item.Clone());

        wnd.Closed += new EventHandler(DataPad_Closed);

        wnd.ShowMe(_rootControl);
      }
      catch (Exception exception)
      {
        if (wnd != null)
        {
          wnd.Closed -= new EventHandler(DataPad_Closed);
          wnd.Dispose();
          wnd = null;
        }

        NetTrace.Write(exception.ToString());
      }
    }
    #endregion
  }
}
