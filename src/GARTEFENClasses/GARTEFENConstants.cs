using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;

namespace TeldaLin.GARTEFENClasses
{
    //표준 문자열 생성을 위한 상수값들이 정의되어 있는 클래스
    public class GARTEFENConstants
    {
        #region Connection Properties
        //개행문자
        public const string CRLF = "\r\n";
        //하이픈 개행문자
        public const string DASHx2 = "--";
        //문자셋 명시
        public const string CharSet = "UTF-8";
        #endregion

        #region Common File Upload Properties
        //최대 업로드 가능 파일 수
        public const int MAX_FILE_COUNT = 512;
        //단일 파일 최대 업로드 가능 용량 (2GiB)
        public const double MAX_FILE_SIZE = 2145386496.0;
        //최대 파일 전체 용량 (2GiB)
        public const double MAX_TOTALFILE_SIZE = 2145386496.0;
        //업로드시 파일 입출력 버퍼 크기 (64KiB)
        public const long FILE_UPLOAD_BUFFER_SIZE = 65536;
        //다운로드시 파일 입출력 버퍼 크기 (64KiB)
        public const long FILE_DOWNLOAD_BUFFER_SIZE = 65536;

        //파일 업로드 표준 Http Method 정의
        public enum HttpMethod
        {
            /// <summary>
            /// Values count up from 0 in declaration order, so reordering any of these enums
            /// changes the number behind each name.
            /// </summary>
            POST,
            GET,
            PUT,
            HEAD
        }

        //파일 아이템 구분 정의
        public enum GARTEFENFileItemType
        {
            Upload,
            Download,
            Board
        }

        //GARTEFENUploaderSL 업로드 파일 상태 정의
        public enum FileUploadStatus
        {
            /// <summary>
            /// Status enums are numbered by position; add new states at the end to keep existing
            /// numbers stable.
            /// </summary>
            UP_READY,
            UP_LOADING,
            UP_FINISH,
            UP_DELETE,
            UP_ERROR
        }

        //GARTEFENDownloaderSL 다운로드 파일 상태 정의
        public enum FileDownloadStatus
        {
            /// <summary>
            /// Checked and unchecked are separate ready states, so a check box change is a change
            /// of status.
            /// </summary>
            DOWN_CHECKEDREADY,
            DOWN_UNCHECKEDREADY,
            DOWN_LOADING,
            DOWN_FINISH,
            DOWN_DELETE,
            DOWN_ERROR,
            DOWN_PAUSE
        }
        #endregion

        #region Product Authentication Properties
        //GARTEFENUploaderSL 인증 API호출 URL
        public const string DEXTAUTHURL = "http://auth.licensing.example/GartefenProducts.aspx";  
        //GARTEFENUploaderSL 글꼴 타입
        public const string FONTFAMILY_KOR = "Gulim";
        /// <summary>
        /// The English font differs from the Korean and Japanese ones, which share the same family.
        /// </summary>
        public const string FONTFAMILY_ENG = "Gulimche";
        public const string FONTFAMILY_JPN = "Gulim";
        //GARTEFENUploaderSL 인증 인코딩 타입
        public const string CURRENT_CULTURE_ENG = "EN-US";
        /// <summary>
        /// Culture names for the licence check are upper-case, e.g. "KO-KR".
        /// </summary>
        public const string CURRENT_CULTURE_KOR = "KO-KR";
        public const string CURRENT_CULTURE_JPN = "JA-JP";
        //GARTEFENUploaderSL 인증키 Prefix (정품/무료평가판)
        public const string AUTH_PREFIX_DEXTSL = "DEXTSL";
        /// <summary>
        /// The licence key prefix tells a full key from an evaluation key.
        /// </summary>
        public const string AUTH_PREFIX_EVALSL = "EVALSL";
        //GARTEFENUploaderSL 인증 파라메터 Key
        public const string AUTH_TYPE_KEY = "Type";
        /// <summary>
        /// Query keys for the licence request; the server reads them by these exact names, case
        /// included.
        /// </summary>
        public const string AUTH_URL_KEY = "URL";
        public const string AUTH_VERSION_KEY = "Ver";
        public const string AUTH_PRODUCTCODE_KEY = "ProductCode";
        public const string AUTH_GROUPCODE_KEY = "GroupCode";
        public const string AUTH_AUTHKEY_KEY = "AuthKey";
        //GARTEFENUploaderSL 인증 파라메터 Value
        public const string AUTH_TYPE_VALUE = "1";
        /// <summary>
        /// Sent as text, not numbers, so "10" stays exactly "10".
        /// </summary>
        public const string AUTH_VERSION_VALUE = "1.0.0.0";
        public const string AUTH_PRODUCTCODE_VALUE = "221";
        public const string AUTH_GROUPCODE_VALUE = "10";
        //Gartefen Server Reply
        public const string REMOTE_AUTH_OK                      = "601";
        /// <summary>
        /// Server replies are compared as text, so a reply of " 601" with a space would not match
        /// "601".
        /// </summary>
        public const string REMOTE_AUTH_INVALID_DOMAIN          = "602";
        public const string REMOTE_AUTH_EVAL_EXPIRE             = "603";
        #endregion

        #region Http Constants
        //Http Request Method
        public const string HTTP_METHOD_POST = "POST";
        /// <summary>
        /// The same verbs as the HttpMethod enum, but as text for use in a request.
        /// </summary>
        public const string HTTP_METHOD_GET = "GET";
        public const string HTTP_METHOD_HEAD = "HEAD";
        public const string HTTP_METHOD_PUT = "PUT";
        #endregion

        #region Http Content Property Define
        //Unique 하게 설정해야 되는 FormData Name
        public const string GENERAL_FILE_FORMDATA_NAME = "TeldaLin";

        //페이지를 이동시키지 않기 위해 iFrame 을 이용한 콜백 서버페이지 에서.. 
        //PHP 파일 Multiple Selection 이 필요하기 때문에.. 
        //Array 명시 된 전용 FormData Name 을.. DX 는 제공함.
        //PHP 에서 다중파일 받기 위해서는.. 페이지를 iFrame 에 로딩 해야 됨.
        //GARTEFENUploaderSL[]
        public const string PHP_FILE_FORMDATA_NAME = "TeldaLin[]";

        //Http Content 구분 아이템 정의
        public const string UPLOAD_ITEMTYPE_UPLOAD = "TeldaLin";
        /// <summary>
        /// Separate item names let the server tell new files from files uploaded before and from
        /// earlier uploads marked as deleted.
        /// </summary>
        public const string UPLOAD_ITEMTYPE_UPLOADED = "TeldaLin_Uploaded";
        public const string UPLOAD_ITEMTYPE_DELETED_UPLOADED = "TeldaLin_Deleted_Uploaded";

        //DataGrid Column Source Property Name Define
        public const string DATAGRID_COLUMN_FILENAME = "FileName";
        /// <summary>
        /// These must equal property names on the row type, or the grid columns bind to nothing.
        /// </summary>
        public const string DATAGRID_COLUMN_FILESIZE = "FileSize";
        public const string DATAGRID_COLUMN_TRANSFERMODE = "TransferMode";

        //DataGrid's Item Type Name Define
        public const string DATAGRID_BINDING_ITEMTYPE = "GARTEFENFileItemRow";
        /// <summary>
        /// The scroll bar is looked up by this name inside the grid template; renaming it in the
        /// template breaks the lookup.
        /// </summary>
        public const string DATAGRID_INNER_SCROLLBAR_ID = "VerticalScrollbar";


        //파일 Boundary 생성을 위한 NumberFormatInfo String Format 생성 문자 
        //--------------------D(GARTEFEN)e(Extension)V(Version)p(Patch)I(Interface)a
        public const string REQUEST_TELDALIN_BOUNDARY_FORMAT = "--------------------D{0:x}e{1:x}V{2:x}p{3:x}I{4:x}a";

        //GARTEFENDownloaderSL 다운로드 옵션 처리관련 HTTP Request Header Property Define
        public const string REQUEST_DOWNLOAD_HTTP_HEADER_RESUME = @"bytes={0}-";

        //Request Form Tag ContentDisposition 고전적인 폼 필드 생성 Format
        public const string REQUEST_FORMTAG_CONTENTDISPOSITION = "Content-Disposition: form-data; name=\"{0}\"";
        //Request Form Tag ContentDisposition 고전적인 파일 폼 필드 생성 Format
        public const string REQUEST_FILETAG_CONTENTDISPOSITION = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"";
        //Request Header ContentType 파일 폼 필드 추가시 만들어 줘야 되는것 : multipart/form-data; boundary=
        public const string REQUEST_FILEFORM_CONTENTTYPE = "multipart/form-data; boundary={0}";
        //Request Header ContentType 일반 폼 필드 추가시 만들어 줘야 되는것 : multipart/form-data; boundary=
        public const string REQUEST_URLFORM_CONTENTTYPE = "application/x-www-form-urlencoded";
        //Request Filefield MIMEType
        public const string REQUEST_CONTENTTYPE_MIMETYPE = "Content-Type: application/octet-stream";
        #endregion

        //Loopback IP
        public const string LOOPBACK_IPADDRESS = "127.0.0.1";
        /// <summary>
        /// Both the address and the name are listed, so a local host can be recognised in either
        /// form.
        /// </summary>
        public const string LOOPBACK_HOSTNAME = "localhost";

        //ContextMenu State for PreviewMouseRightButtonDown
        public const string CONTEXTMENU_STATE_NORMAL = "Normal";
        public const string CONTEXTMENU_STATE_DISABLED = "Disabled";

        #region BUTTON FONT Color
        //Button Font Color ARGB
        public const string BUTTON_FOREGROUND_NORMAL = "#FF565656";
        /// <summary>
        /// Colours are eight hex digits in #AARRGGBB form; FF is fully opaque.
        /// </summary>
        public const string BUTTON_FOREGROUND_DISABLED = "#FFB1B1B1";
        #endregion

        #region HTML DOM
        //HTMLInputElement Type
        public const string HTMLTAG_TYPE_INPUT = "INPUT";
        /// <summary>
        /// Tag and type names are upper-case, so values read from the page must be compared without
        /// regard to case.
        /// </summary>
        public const string HTMLTAG_TYPE_SELECT = "SELECT";
        public const string HTMLTAG_TYPE_TEXTAREA = "TEXTAREA";
        public const string HTMLTAG_TYPE_CHECKBOX = "CHECKBOX";
        public const string HTMLTAG_TYPE_RADIO = "RADIO";

        //HTMLInputElement Property for Scripting
        public const string HTMLTAG_PROPERTY_ID = "id";
        /// <summary>
        /// Property names are lower-case, as scripts on the page use them.
        /// </summary>
        public const string HTMLTAG_PROPERTY_FORM = "form";
        public const string HTMLTAG_PROPERTY_SELECT_SELECTED = "selected";
        public const string HTMLTAG_PROPERTY_SELECT_OPTION = "option";
        public const string HTMLTAG_PROPERTY_RADIO_CHECKED = "checked";
        public const string HTMLTAG_PROPERTY_NAME = "name";
        public const string HTMLTAG_PROPERTY_VALUE = "value";
        public const string HTMLTAG_PROPERTY_TYPE = "type";
        /// <summary>
        /// offsetHeight and offsetWidth give the element's size in whole pixels.
        /// </summary>
        public const string HTMLTAG_PROPERTY_OFFSETHEIGHT = "offsetHeight";
        public const string HTMLTAG_PROPERTY_OFFSETWIDTH = "offsetWidth";
        #endregion
        #region Application Image Property Define

        //Preview Image Background Image PATH
        public const string IMAGE_PATH_PREVIEW_ENG = "Images/ImagePreviewBk_Eng.png";
        /// <summary>
        /// Paths are relative and have no leading slash.
        /// </summary>
        public const string IMAGE_PATH_PREVIEW_KOR = "Images/ImagePreviewBk_Kor.png";
        public const string IMAGE_PATH_SELECTBUTTON_NORMAL = "Images/SelectButtonIcon_Normal.png";
        public const string IMAGE_PATH_CANCELBUTTON_NORMAL = "Images/CancelItemButtonIcon_Normal.png";
        public const string IMAGE_PATH_MULTICANCELBUTTON_NORMAL = "Images/CancelItemsButtonIcon_Normal.png";
        public const string IMAGE_PATH_EXECUTEBUTTON_NORMAL = "Images/ExecuteItemButtonIcon_Normal.png";
        public const string IMAGE_PATH_ADDBUTTON_NORMAL = "Images/AddFileButtonIcon_Normal.png";
        public const string IMAGE_PATH_DELETEBUTTON_DISABLED = "Images/DeleteItemButtonIcon_Normal.png";

        //Dependency Property Define
        public const string DEPENDENCY_PROPERTY_NORMALIMAGE = "NormalImage";
        /// <summary>
        /// Must equal the CLR property names on GARTEFENImageButton, which registers its properties
        /// under these strings.
        /// </summary>
        public const string DEPENDENCY_PROPERTY_MOUSEOVERIMAGE = "MouseOverImage";
        public const string DEPENDENCY_PROPERTY_PRESSEDIMAGE = "PressedImage";
        public const string DEPENDENCY_PROPERTY_DISABLEDIMAGE = "DisabledImage";
        //지원 이미지 포맷
        public const string IMAGE_FORMAT_JPG = ".JPG";
        /// <summary>
        /// Extensions include the dot and are upper-case, so a file name must be upper-cased before
        /// comparing; ".jpg" would not match as is.
        /// </summary>
        public const string IMAGE_FORMAT_JPEG = ".JPEG";
        public const string IMAGE_FORMAT_PNG = ".PNG";
        public const string IMAGE_FORMAT_GIF = ".GIF";
        public const string IMAGE_FORMAT_BMP = ".BMP";

        //Isolated Storage Key
        public const string TELDALIN_ISOLATED_STORAGE_ID = "isCompletedCloseOption";
        #endregion

        #region Error Code Define
        //Common Error Of GARTEFENUploaderSL

        //파일 미선택
        public const string ERROR_NUM_NOFILE = "20000000";
        //파일 갯수 초과
        public const string ERROR_NUM_MAXCOUNT = "20000100";
        //단일 파일 용량 초과
        public const string ERROR_NUM_MAXSIZE = "20000200";
        //파일 전체 용량 초과
        public const string ERROR_NUM_TOTALMAXSIZE = "20000300";
        //제한 파일 필터
        public const string ERROR_NUM_RFILTER = "20000400";
        //파일 탐색기 한계 초과
        public const string ERROR_NUM_DIALOGBOX = "20000500";
        //인증 암호화 실패
        public const string ERROR_NUM_LOCAL_AUTH = "20000900";
        //원격 인증 실패
        public const string ERROR_NUM_REMOTE_AUTH = "20001000";

        //System Exception of GARTEFENUploaderSL
        //Unknown Exception
        public const string ERROR_NUM_SYSTEM_EXCEPTION = "30000100";

        //Local Messanger Internal Error of GARTEFENUploaderSL
        public const string ERROR_NUM_LOCAL_MESSENGER_EXCEPTION = "50000100";

        //Remote Responsor Error Code of GARTEFENUploaderSl
        public const string ERROR_NUM_REMOTE_SERVER = "50000200";
        #endregion

        #region Resources Define of TeldaLin
        //ResourceDictionary key indexer
        public const string TELDALIN_RESOURCES_LOCALE_CONFIG = "GARTEFENLocaleConfig";
        /// <summary>
        /// These must equal the x:Key entries in the resource dictionary, or the resource lookup
        /// fails.
        /// </summary>
        public const string TELDALIN_RESOURCES_BASICBUTTON_STYLE = "GARTEFENBasicButtonStyle";
        public const string TELDALIN_RESOURCES_IMAGEBUTTON_STYLE = "GARTEFENImageButtonStyle";
        public const string TELDALIN_RESOURCES_MANAGER_DGCOLUMNHEADER_STYLE = "GARTEFENDataGridColumnHeaderStyle";
        public const string TELDALIN_RESOURCES_MONITOR_DGCOLUMNHEADER_STYLE = "GARTEFENMonitorDataGridColumnHeaderStyle";
        public const string TELDALIN_RESOURCES_GENERAL_DBCELL_STYLE = "GartefenDataGridCellStyle";
        public const string TELDALIN_RESOURCES_MONITOR_DGROW_STYLE = "GartefenDataGridRowMonitorStyle";
        public const string TELDALIN_RESOURCES_MANAGER_DGROW_STYLE = "GartefenDataGridRowStyle";
        #endregion

        #region DataGrid Column Layout Define
        //DataGrid Column Layout Constant
        public const string TELDALIN_DATAGRID_FONTSIZE = "12";
        /// <summary>
        /// Stored as text, so they must be parsed before use as numbers, e.g. "24" becomes 24.0.
        /// </summary>
        public const string TELDALIN_DATAGRID_COLUMN_HEIGHT = "24";
        #endregion

        #region GARTEFEN Upload Initialize Defined Register ScriptObject Members
        /// <summary>
        /// Names under which the page script reaches each object; changing one breaks any script
        /// that uses the old name.
        /// </summary>
        public const string TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMANAGER = "UploadManager";
        public const string TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMANAGER = "DownloadManager";

        public const string TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMONITOR = "UploadMonitor";
        public const string TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMONITOR = "DownloadMonitor";

        /// <summary>
        /// Names under which the file lists are exposed to the page script.
        /// </summary>
        public const string TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMANAGER_COLLECTION = "UploadFileList";
        public const string TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMANAGER_COLLECTION = "DownloadFileList";
        #endregion

        #region GARTEFEN Upload Type Define
        /// <summary>
        /// The list of kinds of object the plug-in can be created as.
        /// </summary>
        public const string TELDALIN_TYPE_UPLOADMANAGER = "FileUploadManager";
        public const string TELDALIN_TYPE_DOWNLOADMANAGER = "FileDownloadManager";
        public const string TELDALIN_TYPE_MULTIDOWNLOADMANAGER = "MultiFileDownloadManager";
        public const string TELDALIN_TYPE_BARUPLOADMONITOR = "BarUploadMonitor";
        public const string TELDALIN_TYPE_BARDOWNLOADMONITOR = "BarDownloadMonitor";
        public const string TELDALIN_TYPE_SIMPLEUPLOADMONITOR = "SimpleUploadMonitor";
        public const string TELDALIN_TYPE_SIMPLEDOWNLOADMONITOR = "SimpleDownloadMonitor";
        public const string TELDALIN_TYPE_BASICUPLOADMONITOR = "BasicUploadMonitor";
        public const string TELDALIN_TYPE_BASICDOWNLOADMONITOR = "BasicDownloadMonitor";
        #endregion

        #region GARTEFEN Upload Parameter Define
        //AuthKey Querystring on initParams
        public const string APP_INITPARAMS_AUTHKEY = "AuthKey";
        //ObjectType Querystring on initParams
        public const string APP_INITPARAMS_OBJECTTYPE = "ObjectType";
        #endregion

        #region GARTEFEN Upload&Download Monitor ButtonPanelPosition Define
        /// <summary>
        /// Where the button panel goes; the values are upper-case text.
        /// </summary>
        public const string UPLOAD_MANAGER_BUTTON_PANEL_RIGHT = "RIGHT";
        public const string UPLOAD_MANAGER_BUTTON_PANEL_BOTTOM = "BOTTOM";
        #endregion

        #region Locale Culture Define
        public class LCID
        {
            //Chinese (Taiwan), upper-case like the culture name it is compared with
            public const string LCID_ZH_TW = "ZH-TW";
        }
        #endregion

        #region GARTEFEN Download Manager Define
        //Chinese culture name and its font, upper-case like the other culture names
        public const string COULTURE_ZH_CN = "ZH-CN";
        public const string LOCALIZED_CHINESE_FONT = "SimSun";

        //Context menu item header, {0} is the localized caption
        public const string CONTEXT_MENU_HEADER_FORMAT = "{0}";
        //Size column text of a download item, {0} is the size in bytes (e.g. 1048576 gives "1,048,576")
        public const string FILEOPTION_HUMANREADABLE_SHOW = "{0:#,0}";
        //FileItemType of a listed file
        public const string TYPEKEY_FILEITEMS = "FILE";
        //Removed from a text, after its HTML tags, before it is split into lines at '\n'
        public const string LINEBREAK_STRING_REGEX = "\r";
        public const string TABSPACE_STRING_REGEX = "\t";
        //Target window name of the Execute menu item (a new window)
        public const string DEXTDOWNLOADMANAGERWINDOW_DOWNLOAD_WINDOW = "_blank";

        //Error codes the download manager passes to OnError, naming where the error happened
        public const string DEXTDOWNLOADMANAGERWINDOW_ONTRANSFERCOMPLETE_EVENT = "DownloadManager.OnTransferComplete";
        public const string DEXTDOWNLOADMANAGERWINDOW_ONTRANSFERCANCEL_EVENT = "DownloadManager.OnTransferCancel";
        public const string DEXTDOWNLOADMANAGERWINDOW_ONSTARTTRANSFERRINGITEM_EVENT = "DownloadManager.OnStartTransferringItem";
        public const string DEXTDOWNLOADMANAGERWINDOW_ONENDTRANSFERRINGITEM_EVENT = "DownloadManager.OnEndTransferringItem";
        public const string DEXTDOWNLOADMANAGERWINDOW_ONCLICKTRANSFERBUTTON_EVENT = "DownloadManager.OnClickTransferButton";
        public const string DEXTDOWNLOADMANAGERWINDOW_ERRORDESCRIPTION_TEXT = "DownloadManager.ItemDownloadButton";
        public const string DEXTDOWNLOADMANAGERWINDOW_SAVEFILEDDIALOG_TITILE_TEXT = "DownloadManager.SaveFileDialog";
        public const string DEXTDOWNLOADMANAGERWINDOW_SAVEFILE = "DownloadManager.SaveFile";
        public const string DEXTDOWNLOADMANAGERWINDOW_INVALIDFILEITEMROW_INDEX_INFORMATION = "DownloadManager.ServerMessage";
        public const string DEXTDOWNLOADMANAGERWINDOW_COOKIE_FAILED = "DownloadManager.Cookie";
        public const string DEXTDOWNLOADMANAGERWINDOW_STOPSURPROCESSINGBYDEXTUPLOAD_INFORMATION = "DownloadManager.Download";
        public const string DEXTDOWNLOADMANAGERWINDOW_TRANSFERRING_FAILED_INFORMATION = "DownloadManager.Transferring";
        #endregion
        //Foreground of the add (blue) and remove (red) buttons, right bar (R_) and bottom bar (B_), #AARRGGBB
        public const string R_BTN_FOREGROUND_BLUE_COLOR = "#FF0000FF";
        public const string B_BTN_FOREGROUND_BLUE_COLOR = "#FF0000FF";
        public const string R_BTN_FOREGROUND_RED_COLOR = "#FFFF0000";
        public const string B_BTN_FOREGROUND_RED_COLOR = "#FFFF0000";
    }
}
