using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.IntegratedVision
{
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Dcl.Rapid;
    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using System.Drawing;

    
    internal partial class TpsControl_RapidDataView : TpsControl
    {
        internal const int MAX_NUMBER_OF_PAGES = 5;

        internal const int MAX_NUMBER_OF_FIELDS_PER_PAGE = 7;

        private const int CLOSE_BUTTON_TIMEOUT = 2500;

        internal const string CAMERA_DATATYPE = "CameraData";

        internal const string CAMERADATA_DEFINITION_MODULE = "user";

        private const int PARENT_PANEL_WIDTH = 634;

        private const int SCROLL_BUTTON_WIDTH = 28;

        private const int SCROLL_BUTTON_HEIGHT = 71;

        private const int X_LEFT_OFFSET = 10;

        private const int X_RIGHT_OFFSET = 5;

        private const int Y_TOP_OFFSET = 5;

        private const int Y_BOTTOM_OFFSET = 5;

        private const int DATAITEM_WIDTH = 300;

        private const int DATAITEM_HEIGHT = 30;

        private const int LABEL_WIDTH = 300;

        private const int LABEL_HEIGHT = 16;

        private const int DATAITEM_Y_OFFSET = 35;

        readonly Color CAPTION_COLOR = Color.FromArgb(60, 115, 182);

        readonly Font CAPTION_FONT = TpsFont.Font10b;

        int _activePage; //the page that is visible

        TpsForm_Operator _rootControl;

        ViewItems _dataItems;

        Panel[] _dataItemPanels;

        TpsLabel _caption;

        TpsLabel _captionSecondPage;

        System.Windows.Forms.Timer _tmrClosing;

        DRAVEVIO.Robotics.Tps.Windows.Forms.Button _leftButton;

        DRAVEVIO.Robotics.Tps.Windows.Forms.Button _rightButton;

        string _captionString;

        string _noJobString;

        string _defaultDataString;


    }
}
