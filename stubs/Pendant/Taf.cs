// Stand-in for the teach pendant's view framework (DRAVEVIO.Robotics.Tps.Taf.*,
// DRAVEVIO.Robotics.Taf.Base, DRAVEVIO.Robotics.Tps.Resources): the interfaces a view implements,
// loading an assembly from the program's own folder, and reading strings and images from an
// assembly's resources.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace DRAVEVIO.Robotics.Tps.Taf
{
    /// <summary>Called by the pendant when it installs and removes a view.</summary>
    public interface ITpsViewSetup
    {
        bool Install(object sender, object data);

        void Uninstall();
    }

    /// <summary>Called by the pendant when a view comes to the front or leaves it.</summary>
    public interface ITpsViewActivation
    {
        void Activate();

        void Deactivate();
    }
}

// Namespaces the view imports but uses nothing from.
namespace DRAVEVIO.Robotics.Tps.Taf.Base.Robapi
{
    internal static class NamespaceAnchor
    {
    }
}

namespace DRAVEVIO.Robotics.Tps.Taf.Base.RobotBrowser
{
    internal static class NamespaceAnchor
    {
    }
}

namespace DRAVEVIO.Robotics.Tps.Taf.DevUtil
{
    internal static class NamespaceAnchor
    {
    }
}

namespace DRAVEVIO.Robotics.Taf.Base
{
    public static class TafAssembly
    {
        /// <summary>Loads the assembly file of that name from the program's own folder.</summary>
        public static Assembly Load(string assemblyFile)
        {
            return Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFile));
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Resources
{
    /// <summary>The resources <c>baseName</c> of an assembly.</summary>
    public class TpsResourceManager
    {
        private readonly System.Resources.ResourceManager _resources;

        public TpsResourceManager(string baseName, Assembly assembly)
        {
            _resources = new System.Resources.ResourceManager(baseName, assembly);
        }

        public string GetString(string name)
        {
            return _resources.GetString(name);
        }

        /// <summary>The image resource of that name, or null when there is none.</summary>
        public Image GetImage(string name)
        {
            return _resources.GetObject(name) as Image;
        }
    }
}
