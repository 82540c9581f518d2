// Stand-in for the robot controller's file system (DRAVEVIO.Robotics.Controllers.FileSystemDomain):
// the controller's files are the files under its folder (IV_CONTROLLER_DIR), so a "remote" path is
// the full local path of a file inside that folder; the local side is this process's current folder.
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    public class FileSystem
    {
        /// <summary>HResult of the error for a folder that already exists.</summary>
        internal const int DirectoryExists = -1073438712;

        private readonly string _folder;

        internal FileSystem(string folder)
        {
            _folder = folder;
        }

        /// <summary>The program's local transfer folder: temp/ in the current folder, created if missing.</summary>
        public string LocalDirectory => Directory.CreateDirectory(Path.GetFullPath("temp")).FullName;

        /// <summary>Only HOME is known: the full local path of the controller's HOME folder.</summary>
        public string GetEnvironmentVariableValue(string name)
        {
            if (name != "HOME")
            {
                throw new GeneralException("Unknown controller environment variable '" + name + "'.");
            }
            return Path.Combine(_folder, "HOME");
        }

        public bool Exists(string remotePath)
        {
            string path = Remote(remotePath);
            return File.Exists(path) || Directory.Exists(path);
        }

        public void CreateDirectory(string remoteDirectory)
        {
            string path = Remote(remoteDirectory);
            if (Directory.Exists(path))
            {
                throw new GeneralException("Directory already exists: " + remoteDirectory, DirectoryExists);
            }
            RequireFolder(Path.GetDirectoryName(path));
            Directory.CreateDirectory(path);
        }

        public void GetFile(string remoteFile, string localFile)
        {
            string path = Remote(remoteFile);
            RequireFile(path);
            File.Copy(path, localFile, true);
        }

        public void PutFile(string localFile, string remoteFile)
        {
            string path = Remote(remoteFile);
            RequireFile(localFile);
            RequireFolder(Path.GetDirectoryName(path));
            File.Copy(localFile, path, true);
        }

        public void RemoveFile(string remoteFile)
        {
            string path = Remote(remoteFile);
            RequireFile(path);
            File.Delete(path);
        }

        /// <summary>Full path of a remote path; paths outside the controller folder are not on the controller.</summary>
        private string Remote(string remotePath)
        {
            string path = Path.GetFullPath(remotePath);
            if (path != _folder && !path.StartsWith(_folder + Path.DirectorySeparatorChar))
            {
                throw new GeneralException("Not a path on the controller: " + remotePath);
            }
            return path;
        }

        private static void RequireFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new GeneralException("File not found: " + path);
            }
        }

        private static void RequireFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new GeneralException("Directory not found: " + path);
            }
        }
    }
}
