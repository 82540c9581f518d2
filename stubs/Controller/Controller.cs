// Stand-in for the robot controller itself (DRAVEVIO.Robotics.Controllers): one folder on this
// machine is the controller; the environment variable IV_CONTROLLER_DIR points at it and is read
// at each use. Its clock is this machine's clock.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics
{
    /// <summary>An error reported by the controller; <see cref="Exception.HResult"/> tells which.</summary>
    public class GeneralException : Exception
    {
        public GeneralException(string message) : base(message)
        {
        }

        public GeneralException(string message, int hResult) : base(message)
        {
            HResult = hResult;
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers
{
    public enum RestartMode
    {
        Warm
    }

    public class Controller : IDisposable
    {
        private readonly string _folder;

        public Controller()
        {
            _folder = ControllerDir.Get();
        }

        /// <summary>Derived from the controller folder's full path, so each controller has its own.</summary>
        public Guid ControllerID => ControllerDir.IdOf(_folder);

        public System.DateTime DateTime => System.DateTime.Now;

        public FileSystem FileSystem => new FileSystem(_folder);

        public Rapid Rapid => new Rapid(_folder);

        /// <summary>Nothing is cached: configuration and RAPID are read from their files at each use.</summary>
        public void Restart(RestartMode mode)
        {
            NetTrace.Write(string.Format("Controller {0}: {1} restart.", ControllerID, mode));
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Finds the folder that is the controller (IV_CONTROLLER_DIR).</summary>
    internal static class ControllerDir
    {
        internal static string Get()
        {
            string folder = System.Environment.GetEnvironmentVariable("IV_CONTROLLER_DIR");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                throw new GeneralException("No controller: IV_CONTROLLER_DIR does not name a folder ('" + folder + "').");
            }
            return System.IO.Path.GetFullPath(folder).TrimEnd('/', '\\');
        }

        internal static Guid IdOf(string folder)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(folder)));
            }
        }

        /// <summary>The folder of the controller with this id; another id is not this controller.</summary>
        internal static string Get(Guid controllerId)
        {
            string folder = Get();
            if (IdOf(folder) != controllerId)
            {
                throw new GeneralException("Unknown controller " + controllerId + ".");
            }
            return folder;
        }
    }
}

// Namespaces src/ imports but uses nothing from.
namespace DRAVEVIO.Robotics.Controllers.Configuration { internal static class NamespaceMarker { } }
namespace DRAVEVIO.Robotics.Controllers.Discovery { internal static class NamespaceMarker { } }
namespace DRAVEVIO.Robotics.Controllers.EventLogDomain { internal static class NamespaceMarker { } }
namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain { internal static class NamespaceMarker { } }
namespace DRAVEVIO.Robotics.Controllers.MotionDomain { internal static class NamespaceMarker { } }
namespace DRAVEVIO.Robotics.Controllers.ProcessDomain { internal static class NamespaceMarker { } }
namespace DRAVEVIO.Robotics.Controllers.ProductionWindow { internal static class NamespaceMarker { } }
namespace DRAVEVIO.Robotics.Dcl.OB.Helpers { internal static class NamespaceMarker { } }
