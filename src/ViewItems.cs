/*
 * Keeps the vision setup as a tree of cameras, jobs and data items, read from and written to
 * IVSetup.xml in the IV folder under the controller's HOME directory with XmlSerializer. The
 * camera list is a static field, so all ViewItems instances and the static LoadSettingsEx share
 * one list. On a Unix host the file goes through a local temp copy: GetFile downloads it before
 * loading and PutFile uploads it after saving. On other hosts the file is read and written at the
 * HOME path directly. Name lookups return an item with an empty name rather than null when nothing
 * matches.
 */
namespace DRAVEVIO.Robotics.IntegratedVision
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Xml.Serialization;

    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Dcl;

    [XmlRoot("ViewItems")]
    public class ViewItems
    {
        #region Fields
        /// <summary>
        /// The file and folder names are combined as HOME/IV/IVSetup.xml on the controller, or as
        /// temp/IVSetup.xml for the local copy.
        /// </summary>
        internal const string CONFIGFILE_NAME = "IVSetup.xml";
        internal const string LOCAL_TEMPPATH = "temp";
        internal const string REMOTE_IV_FOLDER = "IV";
        internal const string SEPARATOR_STRING = " - ";
        internal const string DEFAULT_DATA = "Default";

        /// <summary>
        /// Static, so every constructor call, including the one XmlSerializer makes while loading,
        /// replaces the shared list with a new empty one.
        /// </summary>
        private static List<CameraItem> _cameras = null;

        /// <summary>
        /// Instance used only by LoadSettingsEx, created on its first call.
        /// </summary>
        private static ViewItems _this = null;
        #endregion

        #region Constructors
        public ViewItems()
        {
            _cameras = new List<CameraItem>();
        }
        #endregion

        #region Properties

        [XmlArray("Cameras")]
        [XmlArrayItem("Camera")]
        public List<CameraItem> Cameras
        {
            get
            {
                return _cameras;
            }
            set
            {
                _cameras = value;
            }
        }
        #endregion

        #region Public methods
        #region Functions
        /// <summary>
        /// Serializes this object, and so the shared camera list, to the setup file; any exception
        /// is logged and gives false.
        /// </summary>
        public bool SaveSettings()
        {
            try
            {
                using (Controller controller = new Controller())
                {
                    //<tempPath>/IVSetup.xml
                    string path = Path.Combine(LOCAL_TEMPPATH, CONFIGFILE_NAME);
                    // On non-Unix hosts the temp path is replaced by the controller's
                    // HOME/IV/IVSetup.xml and the file is written there directly.
                    if (Environment.OSVersion.Platform != PlatformID.Unix)
                    {
                        //$HOME/IV/IVSetup.xml
                        path = controller.FileSystem.GetEnvironmentVariableValue("HOME");
                        path = Path.Combine(path, REMOTE_IV_FOLDER);
                        path = Path.Combine(path, CONFIGFILE_NAME);
                    }

                    XmlSerializer serializer = new XmlSerializer(typeof(ViewItems));
                    // StreamWriter(path) overwrites an existing file rather than appending to it.
                    using (StreamWriter writer = new StreamWriter(path))
                    {
                        serializer.Serialize(writer, this);
                    }

                    // On Unix the file was written locally, so the result depends on the upload
                    // done by PutFile.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                        return PutFile(controller, path);
                }

                return true;
            }
            catch (Exception x)
            {
                NetTrace.Write(x.ToString());

                return false;
            }
        }

        /// <summary>
        /// Always reloads from the file, ignoring the cache, and turns any exception into false.
        /// </summary>
        public static bool LoadSettingsEx()
        {
            try
            {
                if (_this == null)
                    _this = new ViewItems();

                return _this.LoadSettings(true);
            }
            catch { return false; }
        }

        public bool LoadSettings()
        {
            return LoadSettings(false);
        }

        /// <summary>
        /// With refresh false, a list that is already filled is kept; with refresh true, the file
        /// is read every time.
        /// </summary>
        public bool LoadSettings(bool refresh)
        {
            // An empty list counts as not loaded, so it is read again on every call.
            if (!refresh && _cameras != null && _cameras.Count > 0)
            {
                return true;
            }

            ViewItems items = null;

            try
            {
                using (Controller controller = new Controller())
                {
                    string path = GetFile(controller);

                    // GetFile returns an empty string when the file is missing or the lookup
                    // failed; the list is then reset to empty.
                    if (string.IsNullOrEmpty(path))
                    {
                        NetTrace.Write("ViewItems::LoadSettings: Could not find configuration file.\n");

                        _cameras = new List<CameraItem>();

                        return false;
                    }

                    XmlSerializer serializer = new XmlSerializer(typeof(ViewItems));

                    // FileMode.Open throws if the file does not exist; the catch below handles
                    // that as a failed load.
                    using (FileStream reader = new FileStream(path, FileMode.Open))
                    {
                        items = (ViewItems)serializer.Deserialize(reader);
                    }

                    _cameras = items.Cameras;
                }
            }
            catch (Exception x)
            {
                NetTrace.Write(x.ToString());

                // Any failure leaves an empty, non-null list, so GetCamera and ToString can still
                // run.
                _cameras = new List<CameraItem>();

                return false;
            }

            return true;
        }

        /// <summary>
        /// A linear search with an exact, case-sensitive match; with duplicate names the first one
        /// wins.
        /// </summary>
        public CameraItem GetCamera(string cameraName)
        {
                foreach (CameraItem item in _cameras)
                {
                    if (item.Name == cameraName)
                        return item;
                }

            // Never returns null: a missing camera gives a new item with an empty Name and no
            // jobs.
            return new CameraItem() { Name = string.Empty };
        }
        #endregion

        #region Utility functions
        /// <summary>
        /// Returns the path the loader should open, or an empty string on failure.
        /// </summary>
        private string GetFile(Controller controller)
        {
            try
            {
                string path = controller.FileSystem.GetEnvironmentVariableValue("HOME");
                path = Path.Combine(path, REMOTE_IV_FOLDER);
                path = Path.Combine(path, CONFIGFILE_NAME);

                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    string localPath =
                        Path.Combine(LOCAL_TEMPPATH, CONFIGFILE_NAME);

                    // On Unix the remote file is copied to temp/IVSetup.xml and that local path is
                    // returned; a missing remote file gives an empty string.
                    if (controller.FileSystem.Exists(path))
                        controller.FileSystem.GetFile(path, localPath);
                    else
                        return string.Empty;

                    return localPath;
                }
                // On non-Unix hosts the remote path is returned without an existence check, so a
                // missing file shows up later, when it is opened.
                return path;
            }
            catch (Exception x)
            {
                NetTrace.Write(x.ToString());

                return string.Empty;
            }
        }

        /// <summary>
        /// Uploads the local file to HOME/IV under its own file name; on non-Unix hosts it does
        /// nothing and returns true.
        /// </summary>
        private bool PutFile(Controller controller, string file)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    string fileName = Path.GetFileName(file);
                    string putPath = controller.FileSystem.GetEnvironmentVariableValue("HOME");
                    putPath = Path.Combine(putPath, REMOTE_IV_FOLDER);
                    putPath = Path.Combine(putPath, fileName);
                    controller.FileSystem.PutFile(file, putPath);
                    return true;
                }
                return true;
            }
            catch (Exception x)
            {
                NetTrace.Write(x.ToString());

                return false;
            }
        }
        #endregion
        #endregion

        #region Overridden methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Writes one block per camera, each followed by a newline.
            _cameras.ForEach(x => sb.Append(x.ToString()).Append('\n'));

            return sb.ToString();
        }
        #endregion
    }

    [XmlRoot("Camera")]
    public class CameraItem
    {
        #region Constructors
        public CameraItem()
        {
            _jobs = new List<JobItem>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Starts as an empty list, so GetJob and ToString work on a camera with no jobs.
        /// </summary>
        private List<JobItem> _jobs = null;

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlArray("Jobs")]
        [XmlArrayItem("Job")]
        public List<JobItem> Jobs
        {
            get
            {
                return _jobs;
            }
            set
            {
                _jobs = value;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Same rules as GetCamera: exact match, first match wins, and a missing name gives an item
        /// with an empty Name.
        /// </summary>
        public JobItem GetJob(string jobName)
        {
            foreach (JobItem item in _jobs)
            {
                if (item.Name == jobName)
                    return item;
            }
            return new JobItem() { Name = string.Empty };
        }
        #endregion

        #region Overridden methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Camera: ").Append(Name).Append('\n');
            _jobs.ForEach(x => sb.Append(x.ToString()).Append('\n'));

            return sb.ToString();
        }
        #endregion
    }

    [XmlRoot("Job")]
    public class JobItem
    {
        #region Constructors
        public JobItem()
        {
            _datas = new List<DataItem>();
        }
        #endregion

        #region Properties
        private List<DataItem> _datas = null;

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlArray("JobData")]
        [XmlArrayItem("DataItem")]
        public List<DataItem> Data
        {
            get
            {
                return _datas;
            }
            set
            {
                _datas = value;
            }
        }
        #endregion

        #region Overridden methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Job: ").Append(Name).Append('\n');
            // Each data item is written indented by a tab.
            Data.ForEach(x => sb.Append('\t').Append(x.ToString()).Append('\n'));

            return sb.ToString();
        }
        #endregion
    }

    [XmlRoot("DataItem")]
    public class DataItem
    {
        #region Constructors
        public DataItem()
        {
            // -1 marks an index that was not set; an Index attribute read from the file replaces
            // it.
            Index = -1;
        }
        #endregion

        #region Properties
        [XmlAttribute("Index")]
        public int Index { get; set; }

        [XmlAttribute("IsLabel")]
        public bool IsLabel { get; set; }

        [XmlElement("Text")]
        public string Text { get; set; }

        [XmlElement("VariableName")]
        public string VariableName { get; set; }

        [XmlElement("FieldName")]
        public string FieldName { get; set; }

        /// <summary>
        /// Not serialized: a label with null or empty text counts as a placeholder.
        /// </summary>
        [XmlIgnore]
        public bool IsPlaceHolder
        {
            get
            {
                return this.IsLabel && string.IsNullOrEmpty(this.Text);
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Copies every serialized field; they are all strings or value types, so changing the copy
        /// does not change the original.
        /// </summary>
        public DataItem Clone()
        {
            return new DataItem()
            {
                Index = this.Index,
                FieldName = this.FieldName,
                IsLabel = this.IsLabel,
                Text = this.Text,
                VariableName = this.VariableName
            };
        }
        #endregion

        #region Overridden methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A placeholder prints only its index, for example "3: ".
            sb.Append(Index).Append(": ");

            if (!IsPlaceHolder)
            {
                if (IsLabel)
                {
                    sb.Append("Label: ").Append(Text);
                }
                else
                {
                    // Expects a VariableName with at least four slash-separated parts; the first
                    // part is skipped, so "a/b/c/d" with field "f" gives "Data: b - c - d - f". A
                    // shorter or null name throws.
                    string[] names = VariableName.Split('/');

                    sb.Append("Data: ");
                    sb.Append(names[1]).Append(ViewItems.SEPARATOR_STRING);
                    sb.Append(names[2]).Append(ViewItems.SEPARATOR_STRING);
                    sb.Append(names[3]);

                    if (!string.IsNullOrEmpty(FieldName))
                    {
                        sb.Append(ViewItems.SEPARATOR_STRING);
                        sb.Append(FieldName);
                    }
                }
            }
            return sb.ToString();
        }
        #endregion
    }
}
