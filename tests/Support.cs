// Test support: every test works on a fresh working copy of the sample controller and camera
// network (the settings IV_CONTROLLER_DIR and IV_CAMERA_NETWORK point the stand-ins at it), in a
// fresh current folder that holds the view's temp/ working folder, as the start program prepares.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.IntegratedVision;

namespace IntegratedVision.Tests
{
    public abstract class Sandbox : IDisposable
    {
        protected readonly string Folder;

        protected Sandbox()
        {
            string samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample");
            Folder = Path.Combine(Path.GetTempPath(), "iv-tests", Guid.NewGuid().ToString("N"));
            Program.CopyFolder(Path.Combine(samples, "controller"), ControllerFolder);
            File.Copy(Path.Combine(samples, "cameras", "network.txt"), Path.Combine(Folder, "network.txt"));
            Environment.SetEnvironmentVariable("IV_CONTROLLER_DIR", ControllerFolder);
            Environment.SetEnvironmentVariable("IV_CAMERA_NETWORK", Path.Combine(Folder, "network.txt"));
            Directory.SetCurrentDirectory(Folder);
            Directory.CreateDirectory("temp");
            CameraNetworkHelper.CreateInstance();
        }

        protected string ControllerFolder { get { return Path.Combine(Folder, "controller"); } }
        protected string Home { get { return Path.Combine(ControllerFolder, "HOME"); } }
        protected string NetworkFile { get { return Path.Combine(Folder, "network.txt"); } }

        /// <summary>Rewrites the camera network file in one move, as a changed network.</summary>
        protected void WriteNetwork(Func<string, string> change)
        {
            string text = change(File.ReadAllText(NetworkFile));
            File.WriteAllText(NetworkFile + ".new", text);
            File.Delete(NetworkFile);
            File.Move(NetworkFile + ".new", NetworkFile);
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        protected static bool Pump(Func<bool> until, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!until())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        protected static T Get<T>(object target, string field)
        {
            Type type = target.GetType();
            FieldInfo info = null;
            while (info == null && type != null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            return (T)info.GetValue(target);
        }

        protected static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(target, args);
        }

        /// <summary>Clicks a menu item the way the pendant menu does.</summary>
        protected static void Click(MenuItem item)
        {
            item.PerformClick();
            Application.DoEvents();
        }

        /// <summary>Clicks the item of a dialog's menu that has this text (OK, Cancel, ...).</summary>
        protected static void Click(Form dialog, string item)
        {
            Click(dialog.Menu.MenuItems.Cast<MenuItem>().First(m => m.Text == item));
        }

        /// <summary>Activates a list row, as a tap on a selected row does.</summary>
        protected static void Activate(ListView list, int row)
        {
            list.Items[row].Selected = true;
            Call(list, "OnItemActivate", EventArgs.Empty);
            Application.DoEvents();
        }

        /// <summary>The open message box whose text contains the words, or null.</summary>
        protected static Form MessageBoxWith(string text)
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Texts(f).Any(t => t.Contains(text)));
        }

        /// <summary>Presses the button with this text on a message box.</summary>
        protected static void Press(Form box, string button)
        {
            All(box).OfType<System.Windows.Forms.Button>().First(b => b.Text == button).PerformClick();
            Application.DoEvents();
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        static System.Collections.Generic.IEnumerable<string> Texts(Control parent)
        {
            return All(parent).Select(c => c.Text ?? string.Empty);
        }

        public virtual void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            Application.DoEvents();
        }
    }
}
