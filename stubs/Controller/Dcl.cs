// Stand-in for the controller's configuration and pendant services (DRAVEVIO.Robotics.Dcl.*):
// the COM_APP instances of /CONFIG/SIO live in the plain text file SIO.cfg of the controller folder
// (IV_CONTROLLER_DIR), read at each call and written back on every change; NetTrace writes to
// standard error; the pendant's network adapter (TPU.Net) only keeps a table in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Dcl
{
    public static class DclBase
    {
        /// <summary>The controller's name-like URL: configuration URLs start with it.</summary>
        public static string ControllerUrl => "/RC";
    }

    public static class NetTrace
    {
        public static void Write(string text)
        {
            Console.Error.Write(text.EndsWith("\n") ? text : text + System.Environment.NewLine);
        }
    }

    public class RobObjectInfo
    {
        internal RobObjectInfo(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public class ObjectBrowser : IDisposable
    {
        /// <summary>Lists the instances of a configuration type (only /CONFIG/SIO/COM_APP exists).</summary>
        public void GetChildren(string url, out RobObjectInfo[] children)
        {
            var table = new Cfg.ComAppTable();
            if (url.TrimEnd('/') != Cfg.ComAppTable.TypeUrl)
            {
                throw new GeneralException("No such configuration type: " + url);
            }
            children = table.Instances.Select(i => new RobObjectInfo(Cfg.ComAppTable.UrlOf(i))).ToArray();
        }

        public void Dispose()
        {
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl.Cfg
{
    public class Cfg : IDisposable
    {
        /// <summary>The value of attribute url = instance URL + "/" + attribute; empty when the instance lacks it.</summary>
        public void ReadData(string url, out string value)
        {
            var table = new ComAppTable();
            value = ComAppTable.Get(table.Find(InstanceOf(url)), AttributeOf(url));
        }

        /// <summary>Sets the attribute (writing Name renames the instance) and saves the file.</summary>
        public void WriteData(string url, string value)
        {
            var table = new ComAppTable();
            var instance = table.Find(InstanceOf(url));
            string attribute = AttributeOf(url);
            if (attribute == "Name" && table.Instances.Any(i => i != instance && ComAppTable.Get(i, "Name") == value))
            {
                throw new GeneralException("An instance named '" + value + "' already exists.");
            }
            ComAppTable.Set(instance, attribute, value);
            table.Save();
        }

        /// <summary>Adds an unnamed instance; its URL ends in "/" until it gets a Name.</summary>
        public void CreateInstance(string typeUrl, out string instanceUrl)
        {
            var table = new ComAppTable();
            if (typeUrl.TrimEnd('/') != ComAppTable.TypeUrl)
            {
                throw new GeneralException("No such configuration type: " + typeUrl);
            }
            var instance = new List<string[]>();
            table.Instances.Add(instance);
            table.Save();
            instanceUrl = ComAppTable.UrlOf(instance);
        }

        public void DeleteInstance(string instanceUrl)
        {
            var table = new ComAppTable();
            table.Instances.Remove(table.Find(instanceUrl));
            table.Save();
        }

        public void Dispose()
        {
        }

        private static string InstanceOf(string url) => url.Substring(0, Math.Max(url.LastIndexOf('/'), 0));

        private static string AttributeOf(string url) => url.Substring(url.LastIndexOf('/') + 1);
    }

    /// <summary>
    /// SIO.cfg: '#' lines are comments; each line "COM_APP: -Attr "value" -Attr "value" ..." is one
    /// instance, its attributes (name/value pairs) in file order.
    /// </summary>
    internal sealed class ComAppTable
    {
        private const string Prefix = "COM_APP:";
        private static readonly Regex Attribute = new Regex("-(\\w+)\\s+\"([^\"]*)\"");
        private readonly string _file;
        private readonly List<string> _comments = new List<string>();

        internal ComAppTable()
        {
            _file = Path.Combine(ControllerDir.Get(), "SIO.cfg");
            foreach (string line in File.ReadAllLines(_file))
            {
                string text = line.Trim();
                if (text.StartsWith(Prefix))
                {
                    Instances.Add(Attribute.Matches(text.Substring(Prefix.Length))
                        .Cast<Match>().Select(m => new[] { m.Groups[1].Value, m.Groups[2].Value }).ToList());
                }
                else if (text.StartsWith("#") || text.Length == 0)
                {
                    _comments.Add(line);
                }
                else
                {
                    throw new GeneralException("Unreadable line in " + _file + ": " + line);
                }
            }
        }

        internal static string TypeUrl => DclBase.ControllerUrl + "/CONFIG/SIO/COM_APP";

        internal List<List<string[]>> Instances { get; } = new List<List<string[]>>();

        internal static string UrlOf(List<string[]> instance) => TypeUrl + "/" + Get(instance, "Name");

        internal static string Get(List<string[]> instance, string attribute) =>
            instance.FirstOrDefault(a => a[0] == attribute)?[1] ?? string.Empty;

        internal static void Set(List<string[]> instance, string attribute, string value)
        {
            var pair = instance.FirstOrDefault(a => a[0] == attribute);
            if (pair == null)
            {
                instance.Add(new[] { attribute, value });
            }
            else
            {
                pair[1] = value;
            }
        }

        internal List<string[]> Find(string instanceUrl)
        {
            var instance = Instances.FirstOrDefault(i => UrlOf(i) == instanceUrl);
            if (instance == null)
            {
                throw new GeneralException("No such configuration instance: " + instanceUrl);
            }
            return instance;
        }

        internal void Save()
        {
            var lines = _comments.Concat(Instances.Select(i =>
                (Prefix + string.Concat(i.Select(a => " -" + a[0] + " \"" + a[1] + "\"")))));
            File.WriteAllLines(_file, lines);
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl.TPU
{
    /// <summary>The pendant's network adapter: addresses are only recorded in this process.</summary>
    public static class Net
    {
        private static readonly Dictionary<uint, IPAddress> _addresses = new Dictionary<uint, IPAddress>();
        private static uint _lastIndex;

        /// <summary>Number of addresses added and not yet deleted (lets tests check Uninstall).</summary>
        public static int Count
        {
            get { lock (_addresses) { return _addresses.Count; } }
        }

        public static void AddIPAddress(int adapterType, IPAddress address, IPAddress subnetMask, ref uint adapterIndex, ref uint errorCode)
        {
            lock (_addresses)
            {
                _addresses.Add(++_lastIndex, address);
                adapterIndex = _lastIndex;
                errorCode = 0;
            }
        }

        public static void DeleteIPAddress(uint context)
        {
            lock (_addresses)
            {
                _addresses.Remove(context);
            }
        }
    }
}
