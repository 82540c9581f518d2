// The host's part (what the teach pendant does for a view), no more: it prepares the view's
// working folder, points the stand-ins in stubs/ at a working copy of their sample data, creates
// the view, installs and activates it, shows it as the pendant screen and uninstalls it on close.
using System;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.IntegratedVision;
using DRAVEVIO.Robotics.Tps.Taf;

static class Program
{
    [STAThread]
    static void Main()
    {
        string samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample");
        string work = Path.GetFullPath("work");

        // The working folder the pendant gives a view (ViewItems uses the relative temp/).
        Directory.CreateDirectory("temp");

        // The controller and the camera network are working copies, made once and then kept, so
        // a run never changes the tracked samples and changes made for a try stay.
        if (Environment.GetEnvironmentVariable("IV_CONTROLLER_DIR") == null)
        {
            string controller = Path.Combine(work, "controller");
            if (!Directory.Exists(controller))
                CopyFolder(Path.Combine(samples, "controller"), controller);
            Environment.SetEnvironmentVariable("IV_CONTROLLER_DIR", controller);
        }
        if (Environment.GetEnvironmentVariable("IV_CAMERA_NETWORK") == null)
        {
            string network = Path.Combine(work, "network.txt");
            if (!File.Exists(network))
                File.Copy(Path.Combine(samples, "cameras", "network.txt"), network);
            Environment.SetEnvironmentVariable("IV_CAMERA_NETWORK", network);
        }

        TpsViewIntegratedVision view = new TpsViewIntegratedVision();
        if (!((ITpsViewSetup)view).Install(null, null))
            Console.Error.WriteLine("Install failed.");
        ((ITpsViewActivation)view).Activate();
        view.FormClosed += delegate { ((ITpsViewSetup)view).Uninstall(); };
        Application.Run(view);
    }

    internal static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string folder in Directory.GetDirectories(from))
            CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
    }
}
