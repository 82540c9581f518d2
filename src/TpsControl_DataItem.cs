/*
 * Builds a fixed-size white row that shows a caption beside a grey box holding the text of a RAPID
 * data item read from the controller. The public constructor fetches the data through a
 * short-lived Controller and shows its value. It then subscribes to ValueChanged, whose handler
 * marshals onto the UI thread and refreshes the box through an overridable method. The record
 * subclass overrides that refresh to show one component of a record. The label subclass builds a
 * caption-only row with no data or subscription.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Globalization;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    /// <summary>
    /// The row is 10 + 100 + 180 + 10 = 300 pixels wide and 30 high. The caption spans x 10..110
    /// and the value box spans x 110..290.
    /// </summary>
    public class TpsControl_DataItem : TpsControl
    {
        private const int X_LEFT_OFFSET = 10;
        private const int X_RIGHT_OFFSET = 10;
        private const int Y_TOP_OFFSET = 5;
        private const int Y_BOTTOM_OFFSET = 0;

        private const int LABEL_WIDTH = 100;
        private const int LABEL_HEIGHT = 20;
        private const int VALUE_WIDTH = 180;
        private const int VALUE_HEIGHT = 20;
        private const int READONLY_IMAGE_WIDTH = 10;
        private const int READONLY_IMAGE_HEIGHT = 10;

        #region def
        private readonly Font MODULE_FONT = TpsFont.Font10b;
        private readonly Font LABEL_FONT = TpsFont.Font10b;

        private readonly Color VALUE_COLOR = Color.FromArgb(239, 239, 239);
        private readonly Color LABEL_COLOR = Color.Black;

        protected TpsLabel _label = null;
        protected TpsLabel _value = null;
        protected RapidData _data = null;
        #endregion

        protected Control _rootControl = null;
        #region Properties
        /// <summary>
        /// Setting the name replaces the caption text and invalidates the row so it repaints.
        /// </summary>
        public string DataName
        {
            get
            {
                return this._label.Text;
            }
            set
            {
                this._label.Text = value;
                Invalidate();
            }
        }
        /// <summary>
        /// A value set here stays only until the next ValueChanged refresh, which overwrites the
        /// box with the controller's value.
        /// </summary>
        public string DataValue
        {
            get
            {
                return this._value.Text;
            }
            set
            {
                this._value.Text = value;
                Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponentEx must run first because it creates the two labels that the later
        /// lines fill. The Controller is disposed right after the lookup, while the fetched
        /// RapidData is kept in _data. The subscription comes last, so it starts only after the
        /// initial text is in place.
        /// </summary>
        public TpsControl_DataItem(Control root, string label, string[] scope)
        {
            this._rootControl = root;

            InitializeComponentEx();

            using (Controller controller = new Controller())
            {
                this._data = controller.Rapid.GetRapidData(scope);
            }
            this._label.Text = label;
            this._value.Text = TrimmedRapidData(this._data.Value, this._data.NameOfDataType);

            SubscribeData(); // enable subscribe
        }
        /// <summary>
        /// Leaves _data null and never subscribes, so the value box stays empty. The caption is
        /// widened to 280 pixels, covering x 10..290 and the whole value box. BringToFront is
        /// needed because the value box was added to Controls first and would otherwise sit on top.
        /// </summary>
        protected TpsControl_DataItem(Control root, string label)
        {
            this._rootControl = root;

            InitializeComponentEx();

            this._label.Text = label;
            this._label.Size = new Size(280, LABEL_HEIGHT);
            this._label.Font = LABEL_FONT;
            this._label.BringToFront();

            this._data = null;
        }
        /// <summary>
        /// The value box's x is derived from the row width, 300 - 10 - 180 = 110, so it depends on
        /// the row Size being set before it.
        /// </summary>
        private void InitializeComponentEx()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Name = "TpsControl_DataItem";
            this.BackColor = Color.White;
            this.Size = new Size(X_LEFT_OFFSET + LABEL_WIDTH + VALUE_WIDTH + X_RIGHT_OFFSET,
                                    30);
            this._label = new TpsLabel();
            this._label.Size = new Size(LABEL_WIDTH, LABEL_HEIGHT);
            this._label.Location = new Point(X_LEFT_OFFSET, Y_TOP_OFFSET);
            this._label.BackColor = Color.White;
            this._label.ForeColor = this.LABEL_COLOR;
            this._label.TextAlignment = ContentAlignment.TopLeft;
            this._label.Font = MODULE_FONT;
            // Both labels forward MouseDown so that a click anywhere on the row reaches the row's
            // own MouseDown handlers.
            this._label.MouseDown += new MouseEventHandler(Text_MouseDown);

            this._value = new TpsLabel();
            this._value.Size = new Size(VALUE_WIDTH, VALUE_HEIGHT);
            this._value.Location = new Point(this.Size.Width - X_RIGHT_OFFSET - VALUE_WIDTH, Y_TOP_OFFSET);
            this._value.BackColor = VALUE_COLOR;
            this._value.TextAlignment = ContentAlignment.TopCenter;
            this._value.Font = MODULE_FONT;
            this._value.MouseDown += new MouseEventHandler(Text_MouseDown);

            this.Controls.Add(this._value);
            this.Controls.Add(this._label);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// The IsDisposed guard makes repeated calls harmless. The handler is detached before _data
        /// is disposed, so no later change tries to Invoke onto this control. The finally block
        /// runs the base cleanup even if disposing a child throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        if (this._data != null)
                        {
                            this._data.ValueChanged -= new DataValueChangedEventHandler(Data_ValueChanged);
                            this._data.Dispose();
                            this._data = null;
                        }
                        if (this._label != null)
                        {
                            this._label.MouseDown -= new MouseEventHandler(Text_MouseDown);
                            this._label.Dispose();
                            this._label = null;
                        }
                        if (this._value != null)
                        {
                            this._value.MouseDown -= new MouseEventHandler(Text_MouseDown);
                            this._value.Dispose();
                            this._value = null;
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
        /// The event arguments are passed on unchanged, so the coordinates stay relative to the
        /// clicked label, not the row.
        /// </summary>
        private void Text_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnMouseDown(e);
        }
        // events
        private void Data_ValueChanged(object sender, DRAVEVIO.Robotics.Controllers.RapidDomain.DataValueChangedEventArgs e)
        {
            // Invoke marshals the update onto the UI thread, since ValueChanged can be raised off
            // it; it blocks until the handler runs and throws if the control has no window handle
            // yet or has been disposed. Sender and arguments are passed, since Mono does not
            // fill them in for an EventHandler.
            this.Invoke(new EventHandler(Data_ValueChangedEx), this, EventArgs.Empty);

        }
        /// <summary>
        /// Runs on the UI thread and ignores its arguments, rereading the current value from _data
        /// instead.
        /// </summary>
        protected virtual void Data_ValueChangedEx(object sender, EventArgs e)
        {
            this._value.Text = TrimmedRapidData(this._data.Value, this._data.NameOfDataType);
        }

        #region rapid operating related
        /// <summary>
        /// Strips every double quote and surrounding whitespace from the value's text, and returns
        /// an empty string if either argument is null. For the type "num" (any case), the text is
        /// parsed with the invariant culture and reformatted to at most two decimals. For example,
        /// "3.14159" becomes 3.14, "2" stays 2, and 1234.567 becomes 1234.57. The output uses the
        /// current culture's decimal separator.
        /// </summary>
        protected string TrimmedRapidData(IRapidData data, string type)
        {
            if ((data != null) && (type != null))
            {
                string val = data.ToString().Replace("\"", "").Trim();

                if (type.ToLower() == "num")
                {
                    try
                    {
                        float number = float.Parse(val, CultureInfo.InvariantCulture);
                        val = string.Format("{0:#0.##}", number);
                    }
                    catch
                    { 
                    }
                }

                return val;
            }
            return string.Empty;
        }

        /// <summary>
        /// Does nothing when _data is null, as in the caption-only row. A failure to subscribe is
        /// written to the trace and not rethrown, so the row still shows its initial value.
        /// </summary>
        protected void SubscribeData()
        {
            try
            {
                if (this._data != null)
                {
                    this._data.ValueChanged += new DataValueChangedEventHandler(Data_ValueChanged);
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.NetTrace.Write(ex.ToString());
            }
        }
        #endregion
    }


    /// <summary>
    /// Shows a single component, chosen by position, of a record-typed RAPID value instead of the
    /// whole record.
    /// </summary>
    public class TpsControl_RecordDataItem : TpsControl_DataItem
    {
        /// <summary>
        /// The field is set after the base constructor has already subscribed and shown the whole
        /// value, so the field's text is shown again once the index is known.
        /// </summary>
        private int _index = -1;
        public TpsControl_RecordDataItem(Control root, string label, string[] scope, int index)
            : base(root, label, scope)
        { 
            this._index = index;
            // Until this call the box holds the whole record text set by the base constructor;
            // this call replaces it with the chosen component.
            Data_ValueChangedEx(this, EventArgs.Empty);
        }

        /// <summary>
        /// With an index of -1 the box keeps whatever it shows. A value that is not a UserDefined
        /// record falls back to the whole value. An out-of-range index throws inside the try, is
        /// traced, and leaves the previous text.
        /// </summary>
        protected override void Data_ValueChangedEx(object sender, EventArgs e)
        {
            try
            {
                if (this._index != -1)
                {
                    if (this._data.Value is Controllers.RapidDomain.UserDefined)
                    {
                        Controllers.RapidDomain.UserDefined rec = (Controllers.RapidDomain.UserDefined)(this._data.Value);
                        // The type name passed is the record's own, so the "num" formatting in
                        // TrimmedRapidData applies only when that name is num.
                        this._value.Text = TrimmedRapidData(rec.Components[_index], this._data.NameOfDataType);
                    }
                    else
                    {
                        this._value.Text = TrimmedRapidData(this._data.Value, this._data.NameOfDataType);
                    }
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.NetTrace.Write(ex.ToString());
            }
        }
 
    }

    /// <summary>
    /// A caption-only row with no data, built through the protected base constructor.
    /// </summary>
    public class TpsControl_LabelDataItem : TpsControl_DataItem
    {
        public TpsControl_LabelDataItem(Control root, string label)
            : base(root, label)
        { }
    }
}
