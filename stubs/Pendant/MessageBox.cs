// Stand-in for the teach pendant's message box and error helper
// (DRAVEVIO.Robotics.Tps.Windows.Forms): a non-blocking box over the parent's form with one button
// per choice; a button press (or CloseMessageBox) closes it and calls back with the answer.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    public class MessageBoxEventArgs : EventArgs
    {
        internal MessageBoxEventArgs(DialogResult dialogResult, string buttonText)
        {
            DialogResult = dialogResult;
            ButtonText = buttonText;
        }

        public DialogResult DialogResult { get; }

        public string ButtonText { get; }
    }

    public static class GTPUMessageBox
    {
        /// <summary>Shows a box with the standard buttons; returns the (already shown) box.</summary>
        public static Control Show(Control parent, MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                default: results = new[] { DialogResult.OK }; break;
            }
            return new MessageBoxForm(parent, callback, text, caption, icon, Array.ConvertAll(results, r => r.ToString()), results);
        }

        /// <summary>Shows a box with the given button texts; the answer is told by ButtonText (DialogResult is None).</summary>
        public static Control Show(Control parent, MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, string[] buttonTexts)
        {
            return new MessageBoxForm(parent, callback, text, caption, icon, buttonTexts, new DialogResult[buttonTexts.Length]);
        }

        /// <summary>Closes a box returned by Show as if answered with <paramref name="result"/>.</summary>
        public static void CloseMessageBox(Control messageBox, DialogResult result)
        {
            (messageBox as MessageBoxForm)?.Answer(result);
        }

        private class MessageBoxForm : Form
        {
            private readonly MessageBoxEventHandler _callback;
            private readonly string[] _texts;
            private readonly DialogResult[] _results;
            private bool _answered;

            internal MessageBoxForm(Control parent, MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, string[] texts, DialogResult[] results)
            {
                _callback = callback;
                _texts = texts;
                _results = results;
                Text = caption;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                ControlBox = false;
                ShowInTaskbar = false;
                Size = new Size(480, 220);
                Font = TpsFont.Font12;

                var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 48, FlowDirection = FlowDirection.RightToLeft };
                for (int i = texts.Length - 1; i >= 0; i--)
                {
                    int index = i;
                    var button = new System.Windows.Forms.Button { Text = texts[i], AutoSize = true, MinimumSize = new Size(100, 36) };
                    button.Click += delegate { Finish(_results[index], _texts[index]); };
                    buttonPanel.Controls.Add(button);
                }
                Controls.Add(buttonPanel);
                Image image = IconImage(icon);
                if (image != null)
                {
                    Controls.Add(new System.Windows.Forms.PictureBox { Image = image, Dock = DockStyle.Left, Width = 64, SizeMode = PictureBoxSizeMode.CenterImage });
                }
                var label = new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(8) };
                Controls.Add(label);
                label.BringToFront();
                // The caption is repeated inside, as the pendant shows it (there may be no title bar).
                Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Height = 32, Font = TpsFont.Font12b, BackColor = SystemColors.ActiveCaption, ForeColor = SystemColors.ActiveCaptionText, Padding = new Padding(8, 6, 0, 0) });

                Form owner = parent?.FindForm();
                if (owner != null && !owner.IsDisposed)
                {
                    Owner = owner;
                    StartPosition = FormStartPosition.Manual;
                    Location = new Point(owner.Left + (owner.Width - Width) / 2, owner.Top + (owner.Height - Height) / 2);
                }
                else
                {
                    StartPosition = FormStartPosition.CenterScreen;
                }
                Show();
            }

            internal void Answer(DialogResult result)
            {
                int index = Array.IndexOf(_results, result);
                Finish(result, index < 0 ? null : _texts[index]);
            }

            private void Finish(DialogResult result, string buttonText)
            {
                if (_answered)
                {
                    return;
                }
                _answered = true;
                Close();
                _callback?.Invoke(this, new MessageBoxEventArgs(result, buttonText));
            }

            private static Image IconImage(MessageBoxIcon icon)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Error: return SystemIcons.Error.ToBitmap();
                    case MessageBoxIcon.Question: return SystemIcons.Question.ToBitmap();
                    case MessageBoxIcon.Warning: return SystemIcons.Warning.ToBitmap();
                    case MessageBoxIcon.Information: return SystemIcons.Information.ToBitmap();
                    default: return null;
                }
            }
        }
    }

    public static class ExceptionHelp
    {
        /// <summary>Traces the exception and shows its message to the user.</summary>
        public static void HandleException(Control owner, string location, Exception exception)
        {
            DRAVEVIO.Robotics.Dcl.NetTrace.Write(location + ": " + exception + "\n");
            GTPUMessageBox.Show(owner, null, exception.Message, location, MessageBoxIcon.Error, MessageBoxButtons.OK);
        }
    }
}
