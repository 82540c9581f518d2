/*
 * Holds one camera's connection details and status flags. CameraDisplay.Connect builds its connect
 * string from IPAddress, Login and PassWord, and ToString returns Name, so a camera shows as its
 * name wherever it is turned into text.
 */
using System;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    public class CameraInfo
    {
        #region Private Fields
        bool _Connected = false;
        bool _Configured = false;

        string _IPAddress = string.Empty;
        string _MACAddress = string.Empty;

        string _Name = string.Empty;

        #endregion

        #region Constructor
        public CameraInfo()
        {
            this.IPAddress = string.Empty;
            // A new camera starts with the login admin.
            this.Login = "admin";
            this.PassWord = string.Empty;
           
        }
        #endregion

        #region Properties

        public string IPAddress
        {
            get { return _IPAddress; }
            set { _IPAddress = value; }
        }

        /// <summary>
        /// Normalizes dash separators to colons, e.g. 0A-1B-2C is stored as 0A:1B:2C. Setting null
        /// throws at IndexOf.
        /// </summary>
        public string MACAddress
        {
            get { return _MACAddress; }
            set
            {
                if(value.IndexOf('-') != -1)
                    _MACAddress = value.Replace('-', ':');
                else
                    _MACAddress = value;
            }
        }

        public string Login { get; set; }

        public string PassWord{get;set;}

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public bool Connected
        {
            get { return _Connected; }
            set { _Connected = value; }
        }

        public bool Configured
        {
            get { return _Configured; }
            set { _Configured = value; }
        }

        #endregion

        public override string ToString()
        {
            return _Name;
        }

    }
}
