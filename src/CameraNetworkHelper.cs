/*
 * Keeps one shared view of vision cameras by combining two sources: hosts found on the network by
 * a Cognex CvsNetworkMonitor, and camera entries read from the controller configuration.
 * CreateInstance must run before Instance or Enabled do anything useful. Setting Enabled to true
 * starts polling and hooks HostsChanged, which rebuilds the lists and then raises
 * ConnectedCamerasChanged. Each list property getter runs Update first, so reading any of them
 * triggers a configuration read and a network scan. Cameras from the two sources are matched only
 * by MAC address, and ConfigureCamera and UnConfigureCamera write or delete configuration entries.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Cognex.InSight.Net;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Tps.Windows.Forms;



namespace DRAVEVIO.Robotics.IntegratedVision
{
	public class CameraNetworkHelper
  {
    #region Local constants
    const Int32 POLL_FREQUENCY = 5;
    /// <summary>
    /// Appended to the controller URL to form CameraTypeURL; each child under it is one
    /// communication entry, and only those whose Type reads CAMERA are treated as cameras.
    /// </summary>
    const string CONFIG_PARAMETER_DOMAIN = "/CONFIG/SIO/COM_APP";
    const string CONFIG_PARAMETER_TYPE = "Type";
    const string CONFIG_PARAMETER_NAME = "Name";
    const string CONFIG_PARAMETER_TRP = "Trp";
    const string CONFIG_PARAMETER_MAC = "MAC";
    /// <summary>
    /// Written into new entries by ConfigureCamera; CONFIG_VALUE_TYPE is also the filter used when
    /// reading entries back.
    /// </summary>
    const string CONFIG_VALUE_TRP = "TCPIPSER";
    const string CONFIG_VALUE_TYPE = "CAMERA";
    #endregion
    #region Member variables
    /// <summary>
    /// Null until CreateInstance runs, so Instance returns null and Enabled reads false before
    /// then.
    /// </summary>
    private static CameraNetworkHelper _instance;
    private CvsNetworkMonitor NetworkMonitor;
    private DRAVEVIO.Robotics.Dcl.Cfg.Cfg CfgHelper;
    private DRAVEVIO.Robotics.Dcl.ObjectBrowser ObjBrowser;
    [field:NonSerialized()]
    public event EventHandler ConnectedCamerasChanged;
    #endregion

    /// <summary>
    /// Monitoring starts disabled, so hosts are not watched and HostsChanged is not handled until
    /// Enabled is set to true.
    /// </summary>
    private CameraNetworkHelper()
    {
      NetworkMonitor = new CvsNetworkMonitor();
      NetworkMonitor.PingInterval = POLL_FREQUENCY;
      NetworkMonitor.Enabled = false;
      NetworkMonitor.Refresh();
    }

    internal static void CreateInstance()
    {

      // A repeat call keeps the existing object and rebuilds its lists in place, so existing
      // ConnectedCamerasChanged subscribers stay attached.
      if (_instance != null)
      {
        //Update the list for each view
        _instance.Refresh();
        _instance.Update();
        return;
      }

      _instance = new CameraNetworkHelper();

    }
    #region Properties

    /// <summary>
    /// Field initializer, so DclBase.ControllerUrl is read once, when the instance is constructed.
    /// </summary>
    private string CameraTypeURL = DclBase.ControllerUrl + CONFIG_PARAMETER_DOMAIN;

    internal static Boolean Enabled
    {
      get
      {
        if (_instance == null)
          return false;
        else
          return _instance.NetworkMonitor.Enabled;
      }
      set
      {
        if (_instance == null)
          return;
        // Subscribes only on an off-to-on change, so setting true twice does not add the handler
        // twice; removal with a new delegate works because delegates compare equal by target and
        // method, and removing an absent handler does nothing.
        if (value == true && _instance.NetworkMonitor.Enabled == false)
          _instance.NetworkMonitor.HostsChanged += new EventHandler(_instance.OnNetworkMonitorHostsChanged);
        else if (value == false)
          _instance.NetworkMonitor.HostsChanged -= new EventHandler(_instance.OnNetworkMonitorHostsChanged);

        _instance.NetworkMonitor.Enabled = value;

      }
    }


    public static CameraNetworkHelper Instance
    {
      get
      {
        return _instance;
      }
    }

    private List<CameraInfo> _ConnectedCameras;
    /// <summary>
    /// Like the other three list getters, this runs a full Update on every read, so callers reading
    /// it repeatedly should keep the returned reference.
    /// </summary>
    public List<CameraInfo> ConnectedCameras
    {
      get
      {
        Update();
        return _ConnectedCameras;
      }
      set
      {
        _ConnectedCameras = value;
      }
    }

    private List<CameraInfo> _ConfiguredCameras;
    public List<CameraInfo> ConfiguredCameras
    {
      get
      {
        Update();
        return _ConfiguredCameras;
      }
      set
      {
        _ConfiguredCameras = value;
      }
    }

    private List<CameraInfo> _UsableCameras;
    public List<CameraInfo> UsableCameras
    {
      get
      {
        Update();
        return _UsableCameras;
      }
      private set
      {
        _UsableCameras = value;
      }
    }

    private List<CameraInfo> _AllCameras;
    public List<CameraInfo> AllCameras
    {
      get
      {
        Update();
        return _AllCameras;
      }
      set
      {
        _AllCameras = value;
      }
    }

    #endregion

    #region Functions
    public void Refresh()
    {
      NetworkMonitor.Refresh();
    }

    /// <summary>
    /// Configured cameras are read first because the network scan names each host through
    /// _ConfiguredCameras. With complete false, _ConfiguredCameras and _AllCameras keep their
    /// earlier contents, so the usable list is filtered from the previous combined list.
    /// </summary>
    public void Update(bool complete)
    {
      if (complete == true)
        _ConfiguredCameras = GetConfiguredCamerasFromCfg();
      _ConnectedCameras = GetConnectedCamerasNetworkScan();
      if (complete == true)
        _AllCameras = GetTotalCameraList();
      _UsableCameras = GetUsableCameras();
      // Only configured cameras reach this list, so every name being compared comes from the
      // configuration.
      _UsableCameras.Sort((CameraInfo x, CameraInfo y) => x.Name.CompareTo(y.Name));
    }

    public void Update()
    {
      Update(true);
    }

    /// <summary>
    /// Starts from the connected cameras and appends configured ones not already present by MAC.
    /// Example: connected MAC1 and MAC2, configured MAC2 "Cam2" and MAC3 "Cam3" gives MAC1
    /// (connected only), MAC2 (both, named Cam2), MAC3 (configured only).
    /// </summary>
    private List<CameraInfo> GetTotalCameraList()
    {
      List<CameraInfo> totalList = new List<CameraInfo>(_ConnectedCameras);
      foreach (CameraInfo cam in _ConfiguredCameras)
      {
        if (!IsCameraInList(cam, totalList))
        {
          totalList.Add(cam);
        }
      }

      for (int i = 0; i < totalList.Count; i++)
      {
        // The element is copied to a local, updated through ref, and stored back, so the changes
        // land in the list even if CameraInfo is a value type.
        CameraInfo camera = totalList[i];
        UpdateConfiguredStatus(ref camera);
        UpdateConnectedStatus(ref camera);
        totalList[i] = camera;
      }

      return totalList;
    }
    private List<CameraInfo> GetUsableCameras()
    {
      List<CameraInfo> usableCameraList = new List<CameraInfo>();
      // Keeps only entries marked both configured and connected.
      foreach (CameraInfo cam in _AllCameras)

        if (cam.Configured == true && cam.Connected == true)
        {
          usableCameraList.Add(cam);
        }

      return usableCameraList;
    }

    /// <summary>
    /// The first MAC match wins; it sets Connected and takes the IP address from the scan, and the
    /// result reports whether a match was found.
    /// </summary>
    private Boolean UpdateConnectedStatus(ref CameraInfo cam)
    {
      foreach (CameraInfo ccam in _ConnectedCameras)
      {
        if (cam.MACAddress == ccam.MACAddress)
        {
          cam.Connected = true;
          cam.IPAddress = ccam.IPAddress;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The first MAC match wins; it sets Configured and replaces the name with the configured one.
    /// </summary>
    private Boolean UpdateConfiguredStatus(ref CameraInfo cam)
    {
      foreach (CameraInfo ccam in _ConfiguredCameras)
      {
        if (cam.MACAddress == ccam.MACAddress)
        {
          cam.Configured = true;
          cam.Name = ccam.Name;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Each current monitor host becomes a connected camera; its name is looked up by MAC in
    /// _ConfiguredCameras and is empty when that MAC is not configured, so _ConfiguredCameras must
    /// already be built.
    /// </summary>
    private List<CameraInfo> GetConnectedCamerasNetworkScan()
    {

      List<CameraInfo> connectedCameraList = new List<CameraInfo>();

      foreach (CvsHostSensor cvscam in NetworkMonitor.Hosts)
      {
        CameraInfo cam = new CameraInfo();
        cam.IPAddress = cvscam.IPAddress.ToString();
        cam.MACAddress = cvscam.MacAddress;
        cam.Name = GetNameFromMAC(cam.MACAddress);
        cam.Connected = true;
        connectedCameraList.Add(cam);
      }

      return connectedCameraList;

    }

    /// <summary>
    /// A fresh Cfg is used for each child and disposed in finally. Any exception, whether from
    /// browsing or from one entry, goes to the outer catch, which traces it and returns the cameras
    /// collected so far; entries after a failing one are not read.
    /// </summary>
    private List<CameraInfo> GetConfiguredCamerasFromCfg()
    {

      List<CameraInfo> cfgCameraList = new List<CameraInfo>();
      try
      {
        RobObjectInfo[] objArr;
        using (ObjBrowser = new ObjectBrowser())
        {
          ObjBrowser.GetChildren(CameraTypeURL, out objArr);
        }

        foreach (RobObjectInfo info in objArr)
        {
          CfgHelper = new Cfg();
          try
          {
            string sName = "";
            string sMAC = "";
            string sUname = "";
            string sPwrd = "";
            string sType = "";
            CfgHelper.ReadData(info.Url + "/" + CONFIG_PARAMETER_NAME, out sName);
            CfgHelper.ReadData(info.Url + "/" + CONFIG_PARAMETER_MAC, out sMAC);
            CfgHelper.ReadData(info.Url + "/Username", out sUname);
            CfgHelper.ReadData(info.Url + "/Password", out sPwrd);
            CfgHelper.ReadData(info.Url + "/" + CONFIG_PARAMETER_TYPE, out sType);

            if (sType == CONFIG_VALUE_TYPE)
            {
              CameraInfo newCam = new CameraInfo();
              newCam.MACAddress = sMAC;
              newCam.Name = sName;
              // Login and PassWord are set only when the configuration holds a non-empty value, so
              // CameraInfo keeps its own defaults otherwise.
              if (!string.IsNullOrEmpty(sUname))
                newCam.Login = sUname;
              if (!string.IsNullOrEmpty(sPwrd))
                newCam.PassWord = sPwrd;
              newCam.Configured = true;
              cfgCameraList.Add(newCam);
            }
          }
          finally
          {
            if (CfgHelper != null)
              CfgHelper.Dispose();
          }
        }
      }
      catch (Exception e)
      {
        NetTrace.Write(e.Message);
      }

      return cfgCameraList;

    }

    private string GetMACFromName(string cameraName)
    {
      foreach (CameraInfo cam in _ConfiguredCameras)
      {
        if (cam.Name == cameraName)
          return cam.MACAddress;
      }
      return ("");
    }

    private string GetNameFromMAC(string cameraMAC)
    {
      foreach (CameraInfo cam in _ConfiguredCameras)
      {
        if (cam.MACAddress == cameraMAC)
          return cam.Name;
      }
      return ("");
    }

    /// <summary>
    /// Membership is decided by MAC address alone; names are not compared.
    /// </summary>
    private Boolean IsCameraInList(CameraInfo cam, List<CameraInfo> camList)
    {
      foreach (CameraInfo ccam in camList)
        if (ccam.MACAddress == cam.MACAddress)
          return true;
      return false;
    }

    /// <summary>
    /// Update runs first so the MAC lookup sees the current configuration. For a known MAC, only
    /// Name is rewritten at the entry found under the old name. Otherwise a new instance is created
    /// with Type, Trp, MAC and Name. The return inside using still disposes the Cfg. Errors are
    /// only traced, and nothing tells the caller whether the write succeeded.
    /// </summary>
    public void ConfigureCamera(CameraInfo cam)
    {
      this.Update();

      try
      {
        using (CfgHelper = new Cfg())
        {
          String URL = "";

          foreach (CameraInfo cfgCam in _ConfiguredCameras)
          {
            if (cam.MACAddress == cfgCam.MACAddress)
            {
              // The existing entry is addressed by its configured name, as in UnConfigureCamera.
              URL = CameraTypeURL + "/" + cfgCam.Name;

              CfgHelper.WriteData(URL + "/" + CONFIG_PARAMETER_NAME, cam.Name);
              return;
            }
          }

          CfgHelper.CreateInstance(CameraTypeURL, out URL);
          CfgHelper.WriteData(URL + "/" + CONFIG_PARAMETER_TYPE, CONFIG_VALUE_TYPE);
          CfgHelper.WriteData(URL + "/" + CONFIG_PARAMETER_TRP, CONFIG_VALUE_TRP);
          CfgHelper.WriteData(URL + "/" + CONFIG_PARAMETER_MAC, cam.MACAddress);
          CfgHelper.WriteData(URL + "/" + CONFIG_PARAMETER_NAME, cam.Name);
        }

      }
      catch (Exception e)
      {
        NetTrace.Write(e.Message);
      }

    }

    /// <summary>
    /// The entry is addressed by cam.Name, so cam must carry the configured name; it returns false
    /// after tracing any exception.
    /// </summary>
    public Boolean UnConfigureCamera(CameraInfo cam)
    {
      try
      {
        using (CfgHelper = new Cfg())
        {
          String URL = CameraTypeURL + "/" + cam.Name;
          CfgHelper.DeleteInstance(URL);
          return true;
        }
      }
      catch (Exception e)
      {
        NetTrace.Write(e.Message);
        return false;
      }
    }

    /// <summary>
    /// Runs a fresh scan, where names come only from configured entries, so only configured cameras
    /// that are currently connected can match. An empty name never matches, and when nothing
    /// matches a new CameraInfo is returned instead of null.
    /// </summary>
    public CameraInfo GetCameraByName(string cameraName)
    {
      List<CameraInfo> connectedCameraList = GetConnectedCamerasNetworkScan();

      foreach (CameraInfo cam in connectedCameraList)
      {
        if (!string.IsNullOrEmpty(cam.Name) && !string.IsNullOrEmpty(cameraName) && cam.Name == cameraName)
          return cam;
      }
      return new CameraInfo();
    }

    #endregion
    #region Events

    private void OnNetworkMonitorHostsChanged(object sender, EventArgs e)
    {
      // only update connected cameras for efficiency reason. Configured cameras do not change regularly...
      // The first time, before any list is built, the update is a full one.
      Update(_AllCameras == null);

      // Raised after the lists are rebuilt, passing the monitor's sender and arguments through.
      if (ConnectedCamerasChanged != null)
        ConnectedCamerasChanged(sender, e);
    }
    #endregion

  }

}
