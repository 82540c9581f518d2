// Stand-in for the vision SDK's value types, enums and service interfaces (Cognex.Cnx.*,
// Cognex.InSight): only the members the view uses. The services themselves are implemented by
// the display (CnxHmiDisplay.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cognex.Cnx.Components;
using Cognex.Cnx.Geometry;
using Cognex.Cnx.Imaging;
using Cognex.Cnx.View;

namespace Cognex.Cnx.ComponentModel
{
    /// <summary>Connection states; the upper-case names are the same states under a second spelling.</summary>
    public enum CnxConnectionState
    {
        StandBy = 0,
        UNKNOWN = 1,
        Connecting = 2,
        CONNECTING = Connecting,
        LOGGINGON = 3,
        Connected = 4,
        CONNECTED = Connected,
        Disconnecting = 5,
        ConnectionLost = 6,
        Disconnected = 7,
        DISCONNECTED = Disconnected
    }

    public enum CnxCondition
    {
        False = 0,
        True = 1,
        FALSE = False,
        TRUE = True
    }

    /// <summary>One kept inspection result of the results queue.</summary>
    public interface ICnxTaskResult
    {
    }

    public interface ICnxUpdateControl
    {
        /// <summary>Milliseconds between two inspections.</summary>
        int UpdateInterval { get; set; }

        /// <summary>Gives a result update at once, without waiting for the interval.</summary>
        void RequestUpdate();

        /// <summary>Takes the current update; the next one comes a full interval later.</summary>
        void AcceptUpdate();
    }
}

namespace Cognex.Cnx.Geometry
{
    public struct CnxVector2
    {
        public CnxVector2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }

        public static explicit operator CnxVector2F(CnxVector2 v) => new CnxVector2F(v.X, v.Y);
    }

    public struct CnxVector2F
    {
        public CnxVector2F(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        public static CnxVector2F operator +(CnxVector2F a, CnxVector2F b) => new CnxVector2F(a.X + b.X, a.Y + b.Y);
    }
}

namespace Cognex.Cnx.Imaging
{
    public enum CnxImageQuality
    {
        Minimum,
        Medium
    }

    public struct CnxImageConfiguration
    {
        public CnxImageQuality ImageQuality { get; set; }
    }
}

namespace Cognex.Cnx.View
{
    /// <summary>FixZoom: the ROI size's X is a zoom factor of the fitted image; FitToROI: the ROI size is the region in pixels.</summary>
    public enum CnxZoomMode
    {
        FixZoom,
        FitToROI
    }
}

namespace Cognex.Cnx.InSight.Sdk.CF
{
    /// <summary>The control the SDK uses as owner of windows that have no parent of their own.</summary>
    public static class OrphanControl
    {
        public static Control MainControl { get; set; }
    }
}

namespace Cognex.Cnx.Services
{
    using Cognex.Cnx.ComponentModel;

    public enum ZoomPanFlags
    {
        FixedZoom,
        Pan
    }

    public interface ICnxResultsService
    {
        event EventHandler ResultChanged;

        /// <summary>The value of a result; throws for a name the camera lacks.</summary>
        object GetValue(string tagName);

        /// <summary>The value of a result, or null with unknown set for a missing or unreadable one.</summary>
        object GetValue(string tagName, out bool unknown);
    }

    public interface ICnxChangeJobService
    {
        event EventHandler ActiveJobNameChanged;

        string ActiveJobName { get; }
    }

    public interface ICnxOnlineOfflineService
    {
        event EventHandler IsOnlineChanged;

        CnxCondition IsOnline { get; }
    }

    public interface ICnxLogonService
    {
        bool OperatorNeedsToLogOn { get; }
    }

    public interface ICnxLiveAcquisitionService
    {
        CnxCondition LiveAcquisition { get; set; }
    }

    public interface ICnxImageConfigureService
    {
        CnxImageConfiguration ImageConfiguration { get; set; }
    }

    public interface ICnxZoomPanSettingsService
    {
        CnxVector2F ROISize { get; }

        CnxVector2F Offset { get; }

        /// <summary>Stores a new region; RaiseApplyZoomPanSettings applies it.</summary>
        void SetZoomPanSettings(CnxVector2F roiSize, CnxVector2F offset, CnxZoomMode zoomMode);

        void RaiseApplyZoomPanSettings();
    }

    public interface ICnxZoomPanViewControllerService
    {
        ZoomPanFlags ZoomPanState { get; set; }
    }

    public interface ICnxResultsQueueService
    {
        event EventHandler FrozenChanged;

        bool IsFrozen { get; }

        ICnxTaskResult[] GetStatus();
    }

    public interface ICnxFilmstripGuiService
    {
        bool IsFrozen { get; }

        bool HideButtons { get; set; }

        bool SaveImagesEnabled { get; set; }

        bool SaveImagesVisible { get; set; }

        bool ShowEmptyFilmstrip { get; set; }

        bool ShowThumbnailImages { get; set; }

        void DoToggleFreezeAction();

        /// <summary>Writes each kept image as &lt;FileName&gt;&lt;n&gt;.bmp into ImageSaveSettings.SavePath.</summary>
        void DoSaveAction();
    }
}

namespace Cognex.InSight
{
    /// <summary>The camera as the SDK sees it: its result cells and where its results come from.</summary>
    public class CvsInSight
    {
        private readonly CnxHmiDisplay _display;

        internal CvsInSight(CnxHmiDisplay display)
        {
            _display = display;
            Results = new CvsResultSet(display);
        }

        public CvsResultSet Results { get; }

        public CvsEasyView GetEasyView()
        {
            return new CvsEasyView(_display.ShownResult.Camera.Cells.Select(c => new CvsEasyViewItem(c.Name, c.DataType)));
        }
    }

    public class CvsResultSet
    {
        private readonly CnxHmiDisplay _display;

        internal CvsResultSet(CnxHmiDisplay display)
        {
            _display = display;
        }

        /// <summary>True while the shown results are a kept (frozen) result rather than the live one.</summary>
        public bool ResultsFromQueue => _display.IsFrozen;
    }

    /// <summary>The camera's result cells as listed for an operator.</summary>
    public class CvsEasyView : IEnumerable
    {
        private readonly List<CvsEasyViewItem> _items;

        internal CvsEasyView(IEnumerable<CvsEasyViewItem> items)
        {
            _items = items.ToList();
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class CvsEasyViewItem
    {
        internal CvsEasyViewItem(string name, string dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }

        public string DataType { get; }
    }
}

// Namespaces the view imports without using anything from them.
namespace Cognex.Cnx.Compute { internal static class Marker { } }
namespace Cognex.Cnx.Detection { internal static class Marker { } }
namespace Cognex.Cnx.Enhancement { internal static class Marker { } }
namespace Cognex.Cnx.Fixturing { internal static class Marker { } }
namespace Cognex.Cnx.Identification { internal static class Marker { } }
namespace Cognex.Cnx.Measurement { internal static class Marker { } }
namespace Cognex.Cnx.Model { internal static class Marker { } }
namespace Cognex.Cnx.ObjectModel { internal static class Marker { } }
namespace Cognex.Cnx.Segmentation { internal static class Marker { } }
namespace Cognex.Cnx.InSight { internal static class Marker { } }
namespace Cognex.Cnx.UserInterface { internal static class Marker { } }
namespace Cognex.InSight.Controls.Associations { internal static class Marker { } }
namespace Cognex.InSight.Internal { internal static class Marker { } }
