/*
 * Builds a touch-panel control with five stacked combo boxes that narrow a choice of controller
 * RAPID data from task to module to data type to variable and, for user-defined record types, to
 * one record field, and exposes the result as Value. The boxes form a chain: each
 * SelectedIndexChanged handler refills the next box, and each refill ends by selecting an entry
 * when it has one, which raises the next handler, so choosing a task repopulates everything below
 * it. Every fill opens its own Controller and disposes it, together with the RAPID objects it
 * fetched, before returning. The record-field step is the one that writes Value. SetSelection
 * replays the chain by direct calls with the first four handlers detached, so a saved DataItem can
 * be shown again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Task = DRAVEVIO.Robotics.Controllers.RapidDomain.Task;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    /// <summary>
    /// Holds the widgets and the layout; Value is the only public output, and the constructor does
    /// all the loading, so a new instance is already filled from the controller.
    /// </summary>
    public class TpsControl_DataSelection : TpsControl
    {
        #region Constants

        /// <summary>
        /// Fixed pixel layout: labels sit in a left column at x 30, 100 px wide, and the caption
        /// and combo boxes share a column starting at x 138, leaving an 8 px gap after the labels;
        /// a 450 px combo ends at x 588, inside the 640 px control.
        /// </summary>
        private const int CONTROL_WIDTH = 640;
        private const int CONTROL_HEIGHT = 320;
        private const int X_LEFT_OFFSET = 30;
        private const int X_RIGHT_OFFSET = 5;
        private const int Y_TOP_OFFSET = 15;
        private const int Y_BOTTOM_OFFSET = 5;
        private const int LABEL_WIDTH = 100;
        private const int LABEL_HEIGHT = 16;
        /// <summary>
        /// Used twice: it pads the first row below the caption, and it moves each 16 px label down
        /// 8 px so it sits roughly mid-height beside its 32 px combo box.
        /// </summary>
        private const int Y_LABEL_CENTERING = 8;
        private const int COMBOBOX_WIDTH = 450;
        private const int COMBOBOX_HEIGHT = 32;
        /// <summary>
        /// Each row advances y by COMBOBOX_HEIGHT plus this spacing, 40 px, so the five rows start
        /// at y 39, 79, 119, 159 and 199; the last box ends at 231, inside the 320 px height.
        /// </summary>
        private const int COMBOBOX_SPACING = 8;
        private const int X_LEFT_COMBO_OFFSET = 138;

        private readonly Color CAPTION_COLOR = Color.FromArgb(60, 115, 182);
        /// <summary>
        /// Caption and label fonts come from the shared TpsFont set, and Dispose does not release
        /// them.
        /// </summary>
        private readonly Font CAPTION_FONT = TpsFont.Font10b;
        /// <summary>
        /// Fixed-pitch font, so the padded data-type entries built in PopulateDataTypeCombo line up
        /// in columns; each instance creates its own, and Dispose releases it.
        /// </summary>
        private readonly Font COMBOBOX_FONT = new Font("Courier New", 12, FontStyle.Bold);
        private readonly Color LABEL_COLOR = Color.Black;
        private readonly Font LABEL_FONT = TpsFont.Font12b;

        #endregion

        #region Members

        private System.Windows.Forms.Control _rootControl;
        private TpsLabel _caption;
        private TpsLabel _taskLabel;
        private TpsLabel _moduleLabel;
        private TpsLabel _dataTypeLabel;
        private TpsLabel _variableLabel;
        private TpsLabel _recordFieldLabel;
        private string _taskString;
        private string _moduleString;
        private string _dataTypeString;
        private string _variableString;
        private string _recordFieldString;
        /// <summary>
        /// The five boxes in cascade order; each one's handler refills the next.
        /// </summary>
        private ComboBox _taskComboBox;
        private ComboBox _moduleComboBox;
        private ComboBox _dataTypeComboBox;
        private ComboBox _variableComboBox;
        private ComboBox _recordFieldComboBox;
        private string _captionString;
        /// <summary>
        /// Localized text of the first module entry; PopulateDataTypeCombo treats that entry as
        /// every module in the task.
        /// </summary>
        private string _allString;

        #endregion

        #region Properties

        /// <summary>
        /// Null until RecordDataSelected_IndexChanged first runs; after that the same object is
        /// updated in place on each record-field change, not replaced.
        /// </summary>
        public DataItem Value { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the control with no preselected item.
        /// </summary>
        public TpsControl_DataSelection(System.Windows.Forms.Control root)
            : this(root, null)
        {
        }

        public TpsControl_DataSelection(System.Windows.Forms.Control root, DataItem item)
        {
            // Any exception from loading strings, building widgets or querying the controller is
            // written to NetTrace and swallowed, so construction completes even if the boxes are
            // left partly filled.
            try
            {
                // Store passed root reference.
                _rootControl = root;

                // Get LA's strings.
                _captionString = ResourceManager.Instance.GetString("OPTIV_TXT_DATA_SELECTION_CAPTION");
                // The strings are fetched before InitializeComponentEx because it copies them into
                // the labels; _allString is read later by the module fill.
                _allString = ResourceManager.Instance.GetString("OPTIV_TXT_ALL");
                _taskString = ResourceManager.Instance.GetString("OPTIV_TXT_TASK");
                _moduleString = ResourceManager.Instance.GetString("OPTIV_TXT_MODULE");
                _dataTypeString = ResourceManager.Instance.GetString("OPTIV_TXT_DATATYPE");
                _variableString = ResourceManager.Instance.GetString("OPTIV_TXT_VARIABLE");
                _recordFieldString = ResourceManager.Instance.GetString("OPTIV_TXT_RECORDFIELD");

                // Initialize controls.
                InitializeComponentEx();

                // Populate controls with data.
                PopulateTaskCombo();

                // If an item has been passed, set the controls appropriately.
                if (item != null)
                {
                    // This runs after PopulateTaskCombo has already cascaded to the first entry of
                    // every box, so SetSelection overrides those defaults.
                    SetSelection(item);
                }
            }
            catch (Exception e)
            {
                NetTrace.Write(e.ToString());
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the caption, five labels and five combo boxes and attaches the handlers, so any
        /// SelectedIndex assignment after this point starts the refill chain. It must run before
        /// any Populate method, since they all dereference these fields.
        /// </summary>
        private void InitializeComponentEx()
        {
            SuspendLayout();

            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            Name = "TpsControl_DataSelection";
            BackColor = Color.White;
            // Fixed 640 by 320 size; every child below is placed at absolute coordinates.
            Size = new System.Drawing.Size(CONTROL_WIDTH, CONTROL_HEIGHT);

            // Create and set caption label properties.
            _caption = new TpsLabel();
            _caption.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            // The caption sits in the combo column, not in the label column.
            _caption.Location = new System.Drawing.Point(X_LEFT_COMBO_OFFSET, Y_TOP_OFFSET);
            _caption.BackColor = Color.White;
            _caption.ForeColor = CAPTION_COLOR;
            _caption.TextAlignment = ContentAlignment.TopLeft;
            _caption.Font = CAPTION_FONT;
            _caption.Text = _captionString;

            // Set y position.
            var y = Y_TOP_OFFSET + LABEL_HEIGHT + Y_LABEL_CENTERING;

            // Create and set task label properties.
            _taskLabel = new TpsLabel();
            _taskLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            _taskLabel.Location = new System.Drawing.Point(X_LEFT_OFFSET, y + Y_LABEL_CENTERING);
            _taskLabel.BackColor = Color.White;
            _taskLabel.ForeColor = LABEL_COLOR;
            _taskLabel.TextAlignment = ContentAlignment.TopLeft;
            _taskLabel.Font = LABEL_FONT;
            _taskLabel.Text = _taskString;

            // Create and set default task combobox properties.
            _taskComboBox = new ComboBox();
            _taskComboBox.Font = COMBOBOX_FONT;
            _taskComboBox.Location = new System.Drawing.Point(X_LEFT_COMBO_OFFSET, y);
            _taskComboBox.Size = new System.Drawing.Size(COMBOBOX_WIDTH, COMBOBOX_HEIGHT);
            _taskComboBox.Text = "";
            // Attaching the handler at creation means the first fill in the constructor already
            // drives the whole cascade.
            _taskComboBox.SelectedIndexChanged += new System.EventHandler(TaskSelected_IndexChanged);
            _taskComboBox.Enabled = true;

            // Set y position.
            y += COMBOBOX_HEIGHT + COMBOBOX_SPACING;

            // Create and set module label properties.
            _moduleLabel = new TpsLabel();
            _moduleLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            _moduleLabel.Location = new System.Drawing.Point(X_LEFT_OFFSET, y + Y_LABEL_CENTERING);
            _moduleLabel.BackColor = Color.White;
            _moduleLabel.ForeColor = LABEL_COLOR;
            _moduleLabel.TextAlignment = ContentAlignment.TopLeft;
            _moduleLabel.Font = LABEL_FONT;
            _moduleLabel.Text = _moduleString;

            // Create and set default module combobox properties.
            _moduleComboBox = new ComboBox();
            _moduleComboBox.Font = COMBOBOX_FONT;
            _moduleComboBox.Location = new System.Drawing.Point(X_LEFT_COMBO_OFFSET, y);
            _moduleComboBox.Size = new System.Drawing.Size(COMBOBOX_WIDTH, COMBOBOX_HEIGHT);
            _moduleComboBox.Text = "";
            _moduleComboBox.SelectedIndexChanged += new System.EventHandler(ModuleSelected_IndexChanged);
            _moduleComboBox.Enabled = true;

            // Set y position.
            y += COMBOBOX_HEIGHT + COMBOBOX_SPACING;

            // Create and set data type label properties.
            _dataTypeLabel = new TpsLabel();
            _dataTypeLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            _dataTypeLabel.Location = new System.Drawing.Point(X_LEFT_OFFSET, y + Y_LABEL_CENTERING);
            _dataTypeLabel.BackColor = Color.White;
            _dataTypeLabel.ForeColor = LABEL_COLOR;
            _dataTypeLabel.TextAlignment = ContentAlignment.TopLeft;
            _dataTypeLabel.Font = LABEL_FONT;
            _dataTypeLabel.Text = _dataTypeString;

            // Create and set default data type combobox properties.
            _dataTypeComboBox = new ComboBox();
            _dataTypeComboBox.Font = COMBOBOX_FONT;
            _dataTypeComboBox.Location = new System.Drawing.Point(X_LEFT_COMBO_OFFSET, y);
            _dataTypeComboBox.Size = new System.Drawing.Size(COMBOBOX_WIDTH, COMBOBOX_HEIGHT);
            _dataTypeComboBox.Text = "";
            _dataTypeComboBox.SelectedIndexChanged += new System.EventHandler(DataTypeSelected_IndexChanged);
            _dataTypeComboBox.Enabled = true;

            // Set y position.
            y += COMBOBOX_HEIGHT + COMBOBOX_SPACING;

            // Create and set variable label properties.
            _variableLabel = new TpsLabel();
            _variableLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            _variableLabel.Location = new System.Drawing.Point(X_LEFT_OFFSET, y + Y_LABEL_CENTERING);
            _variableLabel.BackColor = Color.White;
            _variableLabel.ForeColor = LABEL_COLOR;
            _variableLabel.TextAlignment = ContentAlignment.TopLeft;
            _variableLabel.Font = LABEL_FONT;
            _variableLabel.Text = _variableString;

            // Create and set default variable combobox properties.
            _variableComboBox = new ComboBox();
            _variableComboBox.Font = COMBOBOX_FONT;
            _variableComboBox.Location = new System.Drawing.Point(X_LEFT_COMBO_OFFSET, y);
            _variableComboBox.Size = new System.Drawing.Size(COMBOBOX_WIDTH, COMBOBOX_HEIGHT);
            _variableComboBox.Text = "";
            _variableComboBox.SelectedIndexChanged += new System.EventHandler(VariableSelected_IndexChanged);
            _variableComboBox.Enabled = true;

            // Set y position.
            y += COMBOBOX_HEIGHT + COMBOBOX_SPACING;

            // Create and set record field label properties.
            _recordFieldLabel = new TpsLabel();
            _recordFieldLabel.Size = new System.Drawing.Size(LABEL_WIDTH, LABEL_HEIGHT);
            _recordFieldLabel.Location = new System.Drawing.Point(X_LEFT_OFFSET, y + Y_LABEL_CENTERING);
            _recordFieldLabel.BackColor = Color.White;
            _recordFieldLabel.ForeColor = LABEL_COLOR;
            _recordFieldLabel.TextAlignment = ContentAlignment.TopLeft;
            _recordFieldLabel.Font = LABEL_FONT;
            _recordFieldLabel.Text = _recordFieldString;

            // Create and set default record field combobox properties.
            _recordFieldComboBox = new ComboBox();
            _recordFieldComboBox.Font = COMBOBOX_FONT;
            _recordFieldComboBox.Location = new System.Drawing.Point(X_LEFT_COMBO_OFFSET, y);
            _recordFieldComboBox.Size = new System.Drawing.Size(COMBOBOX_WIDTH, COMBOBOX_HEIGHT);
            _recordFieldComboBox.Text = "";
            _recordFieldComboBox.SelectedIndexChanged += new System.EventHandler(RecordDataSelected_IndexChanged);
            _recordFieldComboBox.Enabled = true;

            // Add created controls to form.
            Controls.Add(_caption);
            Controls.Add(_taskLabel);
            Controls.Add(_moduleLabel);
            Controls.Add(_dataTypeLabel);
            Controls.Add(_variableLabel);
            Controls.Add(_recordFieldLabel);
            Controls.Add(_taskComboBox);
            Controls.Add(_moduleComboBox);
            Controls.Add(_dataTypeComboBox);
            Controls.Add(_variableComboBox);
            Controls.Add(_recordFieldComboBox);

            ResumeLayout(false);
        }

        /// <summary>
        /// Does nothing once IsDisposed is set. The caption and combo boxes are disposed only when
        /// disposing is true, each handler is detached first, and each field is nulled so a later
        /// pass skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // A failure in any cleanup step is logged, and the finally block still hands off
                // to the base class.
                try
                {
                    if (disposing)
                    {
                        if (_caption != null)
                        {
                            _caption.Dispose();
                            _caption = null;
                        }

                        if (_taskComboBox != null)
                        {
                            _taskComboBox.SelectedIndexChanged -= TaskSelected_IndexChanged;
                            _taskComboBox.Dispose();
                            _taskComboBox = null;
                        }

                        if (_moduleComboBox != null)
                        {
                            _moduleComboBox.SelectedIndexChanged -= ModuleSelected_IndexChanged;
                            _moduleComboBox.Dispose();
                            _moduleComboBox = null;
                        }

                        if (_dataTypeComboBox != null)
                        {
                            _dataTypeComboBox.SelectedIndexChanged -= DataTypeSelected_IndexChanged;
                            _dataTypeComboBox.Dispose();
                            _dataTypeComboBox = null;
                        }

                        if (_variableComboBox != null)
                        {
                            _variableComboBox.SelectedIndexChanged -= VariableSelected_IndexChanged;
                            _variableComboBox.Dispose();
                            _variableComboBox = null;
                        }

                        if (_recordFieldComboBox != null)
                        {
                            _recordFieldComboBox.SelectedIndexChanged -= RecordDataSelected_IndexChanged;
                            _recordFieldComboBox.Dispose();
                            _recordFieldComboBox = null;
                        }

                        // The combo boxes' font belongs to this control.
                        COMBOBOX_FONT.Dispose();
                    }
                }
                catch (Exception e)
                {
                    NetTrace.Write(e.ToString());
                }
                finally
                {
                    // Call base dispose last (finally).
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Event method for when task is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskSelected_IndexChanged(object sender, EventArgs e)
        {
            // Task changed: refill modules, which in turn refills data types, variables and record
            // fields.
            PopulateModuleCombo();
        }

        /// <summary>
        /// Event method for when module is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModuleSelected_IndexChanged(object sender, EventArgs e)
        {
            // Module changed: refill data types and the rest of the chain below them.
            PopulateDataTypeCombo();
        }

        /// <summary>
        /// Event method for when data type is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataTypeSelected_IndexChanged(object sender, EventArgs e)
        {
            // Data type changed: refill variables; record fields follow from the variable handler.
            PopulateVariableCombo();
        }

        /// <summary>
        /// Event method for when variable is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VariableSelected_IndexChanged(object sender, EventArgs e)
        {
            // Record fields come from the selected data-type entry, not from the chosen variable,
            // so every variable of one type gets the same field list.
            PopulateRecordDataCombo();
        }

        /// <summary>
        /// Event method for when a value is selected for recorded data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecordDataSelected_IndexChanged(object sender, EventArgs e)
        {
            // Value is created on first use and then mutated, so a caller holding Value sees later
            // changes.
            if (Value == null)
            {
                Value = new DataItem();
            }
            // FieldName holds a record component name, and VariableName holds the selected
            // variable's stored value, which PopulateVariableCombo sets to the symbol URL.
            Value.FieldName = _recordFieldComboBox.SelectedItem as string;
            Value.VariableName = _variableComboBox.SelectedValue as string;
            Value.IsLabel = false;
            // IsLabel and Index are reset on every change, so a reused Value does not keep a label
            // flag or an index from earlier.
            Value.Index = -1;
        }

        /// <summary>
        /// Takes the URI for given DataItem and selects the appropriate items in the control.
        /// </summary>
        /// <param name="item"></param>
        private void SetSelection(DataItem item)
        {
            // Do not process if item is a label (there is nothing to do for labels!).
            if (item.IsLabel == true)
            {
                // A label item leaves every box on the defaults filled by the constructor.
                return;
            }

            // The first four handlers are detached so that each assignment below does not trigger
            // its own refill; the same steps are run in order by direct calls instead. The
            // record-field handler stays attached so it still writes Value.
            _taskComboBox.SelectedIndexChanged -= TaskSelected_IndexChanged;
            _moduleComboBox.SelectedIndexChanged -= ModuleSelected_IndexChanged;
            _dataTypeComboBox.SelectedIndexChanged -= DataTypeSelected_IndexChanged;
            _variableComboBox.SelectedIndexChanged -= VariableSelected_IndexChanged;

            try
            {
                // Drops the first six characters of the stored variable path and splits the rest
                // on '/' into the tokens GetRapidData takes. A VariableName shorter than six
                // characters throws ArgumentOutOfRangeException here; the finally block still
                // reattaches the handlers, and the constructor logs the exception.
                var tokens = item.VariableName.Substring(6).Split('/');

                // A short-lived controller is used only to resolve the saved path into its task,
                // module, type and name.
                using (var controller = new Controller())
                {
                    using (var rapidData = controller.Rapid.GetRapidData(tokens))
                    {
                        // Task and module are chosen by name, and each assignment must be followed
                        // by its Populate call because the handlers are detached.
                        _taskComboBox.SelectedItem = rapidData.TaskName;
                        PopulateModuleCombo();
                        _moduleComboBox.SelectedItem = rapidData.ModuleName;
                        PopulateDataTypeCombo();
                        // Data-type entries are ComboBoxItem objects, so the type is found by
                        // comparing Text with RapidType; with a single module selected, the keys
                        // are bare type names, so a plain match works. If nothing matches, the box
                        // keeps the first entry that PopulateDataTypeCombo selected.
                        ComboBoxItem cboItem = null;
                        foreach (ComboBoxItem proxyItem in _dataTypeComboBox.Items)
                        {
                            if (proxyItem.Text == rapidData.RapidType)
                            {
                                cboItem = proxyItem;
                                break;
                            }
                        }
                        if (cboItem != null)
                        {
                            _dataTypeComboBox.SelectedItem = cboItem;
                        }
                        PopulateVariableCombo();
                        // Variable entries are ComboBoxItem objects too, matched on their text.
                        foreach (ComboBoxItem proxyItem in _variableComboBox.Items)
                        {
                            // There is no break, so when names repeat, the last match wins.
                            if (proxyItem.Text == rapidData.Name)
                            {
                                _variableComboBox.SelectedItem = proxyItem;
                            }
                        }
                        // This fill runs with its handler attached, which is what writes Value
                        // before Text is copied into it below.
                        PopulateRecordDataCombo();
                        // If the saved field differs from the first entry, the record handler runs
                        // again and refreshes FieldName.
                        _recordFieldComboBox.SelectedItem = item.FieldName;
                        // The item's label is kept unless the label button changes it.
                        Value.Text = item.Text;
                    }
                }
            }
            finally
            {
                // The handlers are restored even when the lookup throws, so the interactive
                // cascade keeps working.
                _taskComboBox.SelectedIndexChanged += TaskSelected_IndexChanged;
                _moduleComboBox.SelectedIndexChanged += ModuleSelected_IndexChanged;
                _dataTypeComboBox.SelectedIndexChanged += DataTypeSelected_IndexChanged;
                _variableComboBox.SelectedIndexChanged += VariableSelected_IndexChanged;
            }
        }

        /// <summary>
        /// Lists task names sorted with string.CompareTo, which is culture-sensitive, and selects
        /// the first; with handlers attached, that selection fills all the boxes below.
        /// </summary>
        private void PopulateTaskCombo()
        {
            using (var controller = new Controller())
            {
                // Clearing first makes repeated calls replace the list rather than append to it.
                _taskComboBox.Items.Clear();

                Task[] tasks = null;
                try
                {
                    tasks = controller.Rapid.GetTasks();
                    var list = new List<string>();
                    foreach (var task in tasks)
                    {
                        list.Add(task.Name);
                    }

                    list.Sort(delegate(string x, string y) { return x.CompareTo(y); });
                    list.ForEach(delegate(string x) { _taskComboBox.Items.Add(x); });
                }
                finally
                {
                    if (tasks != null)
                    {
                        foreach (var task in tasks)
                        {
                            // Task objects are disposed once their names are copied; only the
                            // strings stay in the box.
                            task.Dispose();
                        }
                    }

                    // Selecting index 0 here is what starts the cascade to modules, and it sits in
                    // finally so it is attempted even after GetTasks fails.
                    _taskComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Rebuilds the module box for the selected task, with the localized all entry first and
        /// then the module names sorted; does nothing when no task is selected.
        /// </summary>
        private void PopulateModuleCombo()
        {
            if (_taskComboBox.SelectedIndex < 0)
            {
                return;
            }

            using (var controller = new Controller())
            {
                _moduleComboBox.Items.Clear();

                // Get name of selected task.
                var taskName = _taskComboBox.SelectedItem as string;

                // Get IRapidTask instance.
                var rapidTask = controller.Rapid.GetTask(taskName);
                Module[] modules = null;
                try
                {
                    // The all entry is added outside the sorted list, so it stays at index 0;
                    // PopulateDataTypeCombo relies on index 0 meaning every module.
                    _moduleComboBox.Items.Add(_allString);
                    modules = rapidTask.GetModules();
                    var list = new List<string>();
                    foreach (var module in modules)
                    {
                        list.Add(module.Name);
                    }

                    list.Sort(delegate(string x, string y) { return x.CompareTo(y); });
                    list.ForEach(delegate(string x) { _moduleComboBox.Items.Add(x); });
                }
                finally
                {
                    if (modules != null)
                    {
                        foreach (var module in modules)
                        {
                            module.Dispose();
                        }
                    }
                    if (rapidTask != null)
                    {
                        rapidTask.Dispose();
                    }
                    // Always reselects index 0, the all entry, so a task change resets the module
                    // filter.
                    _moduleComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Builds data-type entries from every data symbol in the task, one entry per key, and
        /// stores the first matching symbol's scope as the entry value, so later steps can fetch a
        /// sample datum of that type.
        /// </summary>
        private void PopulateDataTypeCombo()
        {
            if (_moduleComboBox.SelectedIndex < 0)
            {
                return;
            }

            using (var controller = new Controller())
            {
                _dataTypeComboBox.Items.Clear();

                // Get name of selected task.
                var taskName = _taskComboBox.SelectedItem as string;

                // Get name of selected module.
                var moduleName = _moduleComboBox.SelectedItem as string;
                // The all entry becomes an empty name, which both turns off the module filter
                // below and adds the module column to each key.
                moduleName = (moduleName == _allString) ? string.Empty : moduleName;

                // Get IRapidTask instance.
                var rapidTask = controller.Rapid.GetTask(taskName);

                // Get symbol types.
                RapidSymbol[] rapidSymbols = null;
                try
                {
                    // Get all data symbols in task.
                    var rapidSymbolSearchProperties = RapidSymbolSearchProperties.CreateDefault();
                    rapidSymbolSearchProperties.SymbolType = SymbolTypes.Data;
                    // Fetches every data symbol in the task; the module filter is applied in code
                    // afterwards.
                    rapidSymbols = rapidTask.SearchRapidSymbol(rapidSymbolSearchProperties, string.Empty, string.Empty);

                    // Add symbol types from above search to dictionary where key is symbol type name.
                    var dataTypes = new Dictionary<string, string[]>();
                    // Index 0 (all) or no selection accepts every symbol; otherwise element 1 of
                    // each symbol's Scope is compared with the selected module name.
                    foreach (var symbol in rapidSymbols)
                    {
                        // If selected module is not "all", only select variables for selected module.
                        if (_moduleComboBox.SelectedIndex <= 0 || (_moduleComboBox.SelectedIndex > 0 && symbol.Scope[1] == moduleName))
                        {
                            // With all modules, the key pads the type name to 20 columns and
                            // right-aligns the parenthesised module in 16. For example, num in
                            // MainModule gives num plus 17 spaces, one space, then four spaces and
                            // (MainModule), and one type in two modules yields two entries. With a
                            // single module, the key is the bare type name.
                            var key = (moduleName == string.Empty) ?
                                string.Format("{0,-20} {1,16}", symbol.NameOfDataType, string.Format("({0})", symbol.Scope[1])) :
                                symbol.NameOfDataType;
                            // For a repeated key, the first symbol's scope is kept and later
                            // symbols are skipped.
                            if (!dataTypes.ContainsKey(key))
                            {
                                dataTypes.Add(key, symbol.Scope);
                            }
                        }
                    }

                    // Sort the result by key (symbol type name).
                    var list = new List<string>();
                    list.AddRange(dataTypes.Keys);
                    // The keys are sorted as plain strings; in all mode this groups entries by
                    // type name before module.
                    list.Sort();

                    // Add symbol type combobox items into combobox.
                    list.ForEach(
                        delegate(string x) { _dataTypeComboBox.Items.Add(new ComboBoxItem(x, dataTypes[x])); });
                }
                catch (Exception e)
                {
                    // Errors are only logged; because entries are added only at the end, the box
                    // may be left empty.
                    NetTrace.Write(e.ToString());
                }
                finally
                {
                    if (rapidSymbols != null)
                    {
                        foreach (var symbol in rapidSymbols)
                        {
                            symbol.Dispose();
                        }
                    }
                    if (rapidTask != null)
                    {
                        rapidTask.Dispose();
                    }
                    // This runs even after a caught error, and it cascades into the variable list.
                    // A module that declares no data leaves the list empty, with nothing to select.
                    if (_dataTypeComboBox.Items.Count > 0)
                    {
                        _dataTypeComboBox.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the variables whose type matches the selected entry. It fetches the sample datum
        /// named by the entry's stored scope, then keeps the task symbols whose type name equals
        /// the sample's. The search covers the whole selected task, so the module choice narrows
        /// only the type list, not these variables.
        /// </summary>
        private void PopulateVariableCombo()
        {
            if (_dataTypeComboBox.SelectedIndex < 0)
            {
                return;
            }

            // Get name of selected data type.
            string[] selectedDataType = _dataTypeComboBox.SelectedValue as string[];

            // Get name of selected task.
            var taskName = _taskComboBox.SelectedItem as string;

            using (var controller = new Controller())
            {
                using (var controllerTask = controller.Rapid.GetTask(taskName))
                {
                    using (var rapidData = controller.Rapid.GetRapidData(selectedDataType))
                    {
                        _variableComboBox.Items.Clear();

                        // Get variable symbols.
                        RapidSymbol[] symbols = null;
                        try
                        {
                            // Create search properties for data only.
                            var rapidSymbolSearchProperties = RapidSymbolSearchProperties.CreateDefault();
                            rapidSymbolSearchProperties.SymbolType = SymbolTypes.Data;

                            if (rapidData.IsBuiltIn == true)
                            {
                                // Use the data type if built-in.
                                symbols = controllerTask.SearchRapidSymbol(rapidSymbolSearchProperties,
                                    rapidData.NameOfDataType, string.Empty);
                            }
                            else
                            {
                                // Use the name if the type is user-defined.
                                symbols = controllerTask.SearchRapidSymbol(rapidSymbolSearchProperties, string.Empty,
                                    string.Empty);
                            }

                            // The type-name check applies in both branches, so the search
                            // arguments above only change how many symbols are fetched.
                            foreach (var symbol in symbols)
                            {
                                // Filter on selected data type.
                                if (symbol.NameOfDataType == rapidData.NameOfDataType)
                                {
                                    // Each entry shows the variable name and carries its URL,
                                    // which becomes Value.VariableName and is what SetSelection
                                    // later parses.
                                    _variableComboBox.Items.Add(new ComboBoxItem(symbol.Name, symbol.Url));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            NetTrace.Write(e.ToString());
                        }
                        finally
                        {
                            // Select first item in variable list
                            _variableComboBox.SelectedIndex = 0;

                            // The symbols are disposed once the box holds their copied names and
                            // URLs.
                            if (symbols != null)
                            {
                                foreach (var symbol in symbols)
                                {
                                    if (symbol != null)
                                    {
                                        symbol.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the record-component names for the selected type and toggles the field row, hiding
        /// it for non-record types and showing it for user-defined ones. Like the variable step, it
        /// reads the sample datum of the selected data-type entry.
        /// </summary>
        private void PopulateRecordDataCombo()
        {
            if (_dataTypeComboBox.SelectedIndex < 0)
            {
                return;
            }

            try
            {
                // The box is cleared before the type check, so a built-in type leaves it empty.
                _recordFieldComboBox.Items.Clear();
                string[] selectedDataType = _dataTypeComboBox.SelectedValue as string[];

                using (var controller = new Controller())
                {
                    using (var rapidData = controller.Rapid.GetRapidData(selectedDataType))
                    {
                        // The DataType object is disposed with this block, so its Url is read
                        // inside it.
                        using (var dataType = rapidData.DataType)
                        {
                            // Check if type of rapid data is built-in or user-defined.
                            if (!(rapidData.Value is UserDefined))
                            {
                                // Hide controls to indicate that rapid data type is not user-defined.
                                _recordFieldComboBox.Visible = false;
                                _recordFieldLabel.Visible = false;
                                // The return still runs the finally block below, which fills
                                // Value for the whole variable, as the field list is empty.
                                return;
                            }

                            // Rapid data type is user-defined.
                            // Show controls to indicate that rapid data type is user-defined.
                            _recordFieldComboBox.Visible = true;
                            _recordFieldLabel.Visible = true;

                            // Retrieve symbol components.
                            var components = RapidData.GetRecordComponents(controller.ControllerID,
                                dataType.Url);


                            // Get array indices and store them in a reversed list.
                            var list = new List<string>();
                            // Component names are copied in the order returned and then reversed;
                            // for example, components x, y, z appear as z, y, x.
                            for (var i = 0; i < components.Length; i++)
                            {
                                list.Add(components[i].Name);
                            }
                            list.Reverse();

                            // Add reversed list into recorded data combo box.
                            list.ForEach(delegate(string x) { _recordFieldComboBox.Items.Add(x); });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, and the finally block still selects a field or writes Value
                // with whatever fields were added.
                NetTrace.Write(e.ToString());
            }
            finally
            {
                // Setting index 0 fires RecordDataSelected_IndexChanged, which is what first
                // creates and fills Value. Without fields it is called directly.
                if (_recordFieldComboBox.Items.Count > 0)
                {
                    _recordFieldComboBox.SelectedIndex = 0;
                }
                else
                {
                    RecordDataSelected_IndexChanged(_recordFieldComboBox, EventArgs.Empty);
                }
            }
        }

        #endregion
    }
}
