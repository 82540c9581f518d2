// Stand-in for the teach pendant's picture button and progress window
// (DRAVEVIO.Robotics.Tps.Controls): a button drawn from an up and a down image, and a panel that
// shows a title, an action text and a wait text until it is disposed.
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>Shows UpImage, and DownImage while pressed; raises Click.</summary>
    public class TpsCtrlPicButtonEx : Control
    {
        private Image _upImage;
        private Image _downImage;
        private BorderStyle _borderStyle = BorderStyle.FixedSingle;
        private bool _pressed;

        public Image UpImage { get { return _upImage; } set { _upImage = value; Invalidate(); } }

        public Image DownImage { get { return _downImage; } set { _downImage = value; Invalidate(); } }

        public BorderStyle BorderStyle { get { return _borderStyle; } set { _borderStyle = value; Invalidate(); } }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image image = _pressed ? _downImage : _upImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, ClientRectangle);
            }
            if (_borderStyle != BorderStyle.None)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
            }
            base.OnPaint(e);
        }
    }

    /// <summary>A wait box: Text as its title, then ActionText and WaitText.</summary>
    public class TpsCtrlProgressWnd : Panel
    {
        private readonly Label _title = new Label { Dock = DockStyle.Top, Height = 32, Font = TpsFont.Font14b };
        private readonly Label _action = new Label { Dock = DockStyle.Fill };
        private readonly Label _wait = new Label { Dock = DockStyle.Bottom, Height = 32 };

        public TpsCtrlProgressWnd()
        {
            Size = new Size(360, 150);
            BackColor = Color.White;
            Font = TpsFont.Font12b;
            Padding = new Padding(10);
            BorderStyle = BorderStyle.FixedSingle;
            Controls.AddRange(new Control[] { _action, _wait, _title });
        }

        public string ActionText
        {
            get { return _action.Text; }
            set { _action.Text = value; }
        }

        public string WaitText
        {
            get { return _wait.Text; }
            set { _wait.Text = value; }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            _title.Text = Text;
            base.OnTextChanged(e);
        }

    }
}
