// Stand-in for the vision cameras on the network and their discovery (Cognex.InSight.Net): the
// network is the plain text file named by the setting IV_CAMERA_NETWORK, one camera per line
// (format in the header of sample/network.txt). Nothing is sent over any network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace Cognex.InSight.Net
{
    /// <summary>A camera seen on the network.</summary>
    public class CvsHostSensor
    {
        internal CvsHostSensor(IPAddress ipAddress, string macAddress)
        {
            IPAddress = ipAddress;
            MacAddress = macAddress;
        }

        public IPAddress IPAddress { get; }

        public string MacAddress { get; }
    }

    /// <summary>
    /// Lists the cameras in the network file. While enabled it re-reads the file every
    /// PingInterval seconds on a thread-pool timer and raises HostsChanged when a camera came,
    /// went or changed its address.
    /// </summary>
    public class CvsNetworkMonitor
    {
        private readonly object _lock = new object();
        private CvsHostSensor[] _hosts = new CvsHostSensor[0];
        private string _signature = "";
        private Timer _timer;

        public CvsNetworkMonitor()
        {
            Read();
        }

        public event EventHandler HostsChanged;

        /// <summary>Seconds between two reads while enabled.</summary>
        public int PingInterval { get; set; } = 5;

        public CvsHostSensor[] Hosts
        {
            get { lock (_lock) { return _hosts; } }
        }

        public bool Enabled
        {
            get { lock (_lock) { return _timer != null; } }
            set
            {
                lock (_lock)
                {
                    if (value && _timer == null)
                    {
                        _timer = new Timer(Ping, null, PingInterval * 1000, Timeout.Infinite);
                    }
                    else if (!value && _timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        /// <summary>Re-reads the file; while enabled, a change raises HostsChanged.</summary>
        public void Refresh()
        {
            if (Read() && Enabled)
            {
                HostsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool Read()
        {
            List<SimCamera> cameras = CameraNetwork.Read();
            if (cameras == null)
            {
                return false;
            }
            string signature = string.Join("\n", cameras.Select(c => c.Ip + " " + c.Mac));
            lock (_lock)
            {
                if (signature == _signature)
                {
                    return false;
                }
                _signature = signature;
                _hosts = cameras.Select(c => new CvsHostSensor(IPAddress.Parse(c.Ip), c.Mac)).ToArray();
                return true;
            }
        }

        private void Ping(object state)
        {
            try
            {
                Refresh();
            }
            catch (Exception)
            {
                // A handler failing on this thread-pool thread (e.g. Invoke on a closed form) would
                // end the process; the next ping tries again.
            }
            lock (_lock)
            {
                _timer?.Change(PingInterval * 1000, Timeout.Infinite);
            }
        }
    }

    /// <summary>One line of the network file.</summary>
    internal class SimCamera
    {
        public string Ip;
        public string Mac;
        public string Password;
        public string Job;
        public bool Online;
        public List<SimCell> Cells = new List<SimCell>();
    }

    /// <summary>One result cell of a camera: name, data type and value text.</summary>
    internal class SimCell
    {
        public string Name;
        public string DataType;
        public string Text;
    }

    /// <summary>Reads the network file named by IV_CAMERA_NETWORK (read anew at each call).</summary>
    internal static class CameraNetwork
    {
        /// <summary>
        /// The cameras in the file; none when the setting or the file is missing; null when the
        /// file cannot be read right now (being rewritten), so callers keep what they had.
        /// </summary>
        public static List<SimCamera> Read()
        {
            var cameras = new List<SimCamera>();
            string path = Environment.GetEnvironmentVariable("IV_CAMERA_NETWORK");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return cameras;
            }
            string[] lines;
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                {
                    lines = reader.ReadToEnd().Split('\n');
                }
            }
            catch (IOException)
            {
                return null;
            }
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] f = line.Split('|').Select(s => s.Trim()).ToArray();
                if (f.Length != 6 || !IPAddress.TryParse(f[0], out IPAddress ip) || !IPAddress.IsLoopback(ip))
                {
                    throw new FormatException(path + " line " + (n + 1) + ": expected 'loopback IP | MAC | password | job | online/offline | cells'.");
                }
                var camera = new SimCamera
                {
                    Ip = ip.ToString(), Mac = f[1], Password = f[2], Job = f[3],
                    Online = f[4].Equals("online", StringComparison.OrdinalIgnoreCase)
                };
                foreach (string cell in f[5].Split(';').Where(s => s.Trim().Length > 0))
                {
                    string[] c = cell.Split(new[] { ':' }, 3);
                    if (c.Length != 3)
                    {
                        throw new FormatException(path + " line " + (n + 1) + ": a result cell is 'name:data type:value'.");
                    }
                    camera.Cells.Add(new SimCell { Name = c[0].Trim(), DataType = c[1].Trim(), Text = c[2].Trim() });
                }
                cameras.Add(camera);
            }
            return cameras;
        }

        public static SimCamera Find(string ip)
        {
            return Read()?.FirstOrDefault(c => c.Ip == ip);
        }
    }
}
