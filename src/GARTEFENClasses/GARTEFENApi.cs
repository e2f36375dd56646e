/*
 * Defines string constants that name events, methods and properties, grouped by region under the
 * component named in each region header. Nothing here runs: the class only holds compile-time
 * literals, so any lookup by these strings depends on each value matching its target name
 * character for character. Each "{0}" value is a composite format pattern that takes a postfix.
 * Several constants in different regions hold identical strings, such as "OnError",
 * "EventPostfixName", "Properties" and "VisibleBorderLine".
 */
using System;

namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// DEXTAPI class names & properties
    /// </summary>
    public class GARTEFENApi
    {        
        #region "EventManager"
        /* Event handler function names */
        public const string EVENT_MANAGER_ERROR = "OnError";
        /// <summary>
        /// Each plain handler name in this group is the stem of the matching POSTFIX pattern below,
        /// so renaming one without the other makes the two forms disagree.
        /// </summary>
        public const string EVENT_MANAGER_TRANSFER_COMPLETE = "OnTransferComplete";
        public const string EVENT_MANAGER_TRANSFER_CANCEL = "OnTransferCancel";
        public const string EVENT_MANAGER_TRANSFER_STARTITEM = "OnStartTransferringItem";
        public const string EVENT_MANAGER_TRANSFER_ENDITEM = "OnEndTransferringItem";
        public const string EVENT_MANAGER_CLICK_TRANSFER = "OnClickTransferButton";

        /// <summary>
        /// The postfix is appended with no separator:
        /// string.Format(EVENT_MANAGER_POSTFIX_TRANSFER_COMPLETE, "7") gives "OnTransferComplete7".
        /// Formatting one of these patterns with no argument throws FormatException, because "{0}"
        /// then refers to a missing item.
        /// </summary>
        public const string EVENT_MANAGER_POSTFIX_ERROR = "OnError{0}";
        public const string EVENT_MANAGER_POSTFIX_TRANSFER_COMPLETE = "OnTransferComplete{0}";
        public const string EVENT_MANAGER_POSTFIX_TRANSFER_CANCEL = "OnTransferCancel{0}";
        public const string EVENT_MANAGER_POSTFIX_TRANSFER_STARTITEM = "OnStartTransferringItem{0}";
        public const string EVENT_MANAGER_POSTFIX_TRANSFER_ENDITEM = "OnEndTransferringItem{0}";
        public const string EVENT_MANAGER_POSTFIX_CLICK_TRANSFER = "OnClickTransferButton{0}";
        #endregion
        
        #region "UploadManager"        
        /* Function */
        public const string METHOD_UPLOADMANAGER_SET_DATAGRID_COLUMNAT = "SetVisibleDataGridColumnAt";
        /// <summary>
        /// AddFormID, AddFormItem and RemoveFormItem are three separate names, so adding and
        /// removing form items use different strings.
        /// </summary>
        public const string METHOD_UPLOADMANAGER_ADD_FORMID = "AddFormID";
        public const string METHOD_UPLOADMANAGER_ADD_FORMITEM = "AddFormItem";
        public const string METHOD_UPLOADMANAGER_REMOVE_FORMITEM = "RemoveFormItem";
        public const string METHOD_UPLOADMANAGER_ADD_HTTPHEADER = "AddHttpHeader";
        public const string METHOD_UPLOADMANAGER_ADD_UPLOADEDFILE = "AddUploadedFile";
        /// <summary>
        /// Each add name has its own clear counterpart (AddFilter with ClearFilter, AddRFilter with
        /// ClearRFilter), so the two filter sets are named independently.
        /// </summary>
        public const string METHOD_UPLOADMANAGER_ADD_FILTER = "AddFilter";
        public const string METHOD_UPLOADMANAGER_CLEAR_FILTER = "ClearFilter";
        public const string METHOD_UPLOADMANAGER_ADD_RFILTER = "AddRFilter";
        public const string METHOD_UPLOADMANAGER_CLEAR_RFILTER = "ClearRFilter";
        /// <summary>
        /// RemoveSelectedFile and RemoveAllFile differ in value even though both constant names
        /// begin with METHOD_UPLOADMANAGER_REMOVE.
        /// </summary>
        public const string METHOD_UPLOADMANAGER_REMOVE_FILE = "RemoveSelectedFile";
        public const string METHOD_UPLOADMANAGER_REMOVE_ALLFILE = "RemoveAllFile";

        /* Set Properties */
        public const string PROPERTY_UPLOADMANAGER_EVENTPOSTFIX_NAME = "EventPostfixName";

        public const string PROPERTY_UPLOADMANAGER_UPLOAD_URL = "UploadURL";
        public const string PROPERTY_UPLOADMANAGER_RESPONSE_DATA = "ResponseData";
        
        public const string PROPERTY_UPLOADMANAGER_SET_ALL_FORMS = "EnableAutoIncludeFormItem";
        /// <summary>
        /// The three limits are only names here; their units and ranges are not fixed by this
        /// class.
        /// </summary>
        public const string PROPERTY_UPLOADMANAGER_MAX_FILECOUNT = "MaxFileCount";
        public const string PROPERTY_UPLOADMANAGER_MAX_FILESIZE = "MaxFileSize";
        public const string PROPERTY_UPLOADMANAGER_MAX_TOTALSIZE = "MaxTotalFileSize";
        public const string PROPERTY_UPLOADMANAGER_SET_PHPFILE = "EnablePHPFILES";

        /// <summary>
        /// "Properties" is also the value of the download and monitor PROPERTIES constants; these
        /// are independent literals, so editing one leaves the others unchanged.
        /// </summary>
        public const string PROPERTY_UPLOADMANAGER_PROPERTIES = "Properties";
        public const string PROPERTY_UPLOADMANAGER_SET_PUTMODE = "EnablePutMode";
        public const string PROPERTY_UPLOADMANAGER_SET_OVERWRITEUPLOAD = "EnableOverwriteModeForPutUpload";
        
        public const string PROPERTY_UPLOADMANAGER_SHOW_BORDER = "VisibleBorderLine";
        public const string PROPERTY_UPLOADMANAGER_SHOW_BUTTONPANEL = "VisibleButtonPanel";
        public const string PROPERTY_UPLOADMANAGER_SHOW_STATUSBAR = "VisibleStatusBar";
        
        public const string PROPERTY_UPLOADMANAGER_SET_ADDBUTTON = "EnableAddFileButton";
        public const string PROPERTY_UPLOADMANAGER_SET_REMOVEBUTTON = "EnableRemoveFileButton";
        public const string PROPERTY_UPLOADMANAGER_SET_TRANSFERBUTTON = "EnableTransferButton";
        
        public const string PROPERTY_UPLOADMANAGER_SHOW_CONTEXTMENU = "VisibleContextMenu";

        public const string PROPERTY_UPLOADMANAGER_DATAGRID_BKCOLOR = "DataGridBkColor";
        public const string PROPERTY_UPLOADMANAGER_DATAGRID_TEXTCOLOR = "DataGridTextColor";

        /// <summary>
        /// Unlike the neighbouring SET and SHOW constants, these two carry GET in the constant
        /// name, while the string values themselves have no such prefix.
        /// </summary>
        public const string PROPERTY_UPLOADMANAGER_GET_TOTALFILESIZE = "TotalFileSize";
        public const string PROPERTY_UPLOADMANAGER_GET_TOTALFILECOUNT = "TotalFileCount";
        public const string PROPERTY_UPLOADMANAGER_SHOW_IMAGEPREVIEW = "VisibleImagePreview";
        public const string PROPERTY_UPLOADMANAGER_SET_BUTTONPANEL = "ButtonPanelPosition";

        public const string PROPERTY_UPLOADMANAGER_SET_IMAGE_LENGTH = "ImagePreviewWidth";

        public const string PROPERTY_UPLOADMANAGER_SET_DRAGDROP = "EnableDragDrop";
        #endregion

        #region "DownloadManager"
        public const string METHOD_DOWNLOADMANAGER_ADD_FILE = "AddFile";
        /// <summary>
        /// Holds the same string as METHOD_UPLOADMANAGER_SET_DATAGRID_COLUMNAT; the two are
        /// separate literals, so a change to one does not reach the other.
        /// </summary>
        public const string METHOD_DOWNLOADMANAGER_SET_DATAGRID_COLUMNAT = "SetVisibleDataGridColumnAt";

        public const string PROPERTY_DOWNLOADMANAGER_EVENTPOSTFIX_NAME = "EventPostfixName";

        public const string PROPERTY_DOWNLOADMANAGER_SHOW_BORDER = "VisibleBorderLine";
        public const string PROPERTY_DOWNLOADMANAGER_SHOW_STATUSBAR = "VisibleStatusBar";
        public const string PROPERTY_DOWNLOADMANAGER_SHOW_CONTEXTMENU = "VisibleContextMenu";
        public const string PROPERTY_DOWNLOADMANAGER_SHOW_TRANSFERBUTTON = "VisibleTransferButton";

        public const string PROPERTY_DOWNLOADMANAGER_SET_TRANSFERBUTTON = "EnableTransferButton";

        public const string PROPERTY_DOWNLOADMANAGER_PROPERTIES = "Properties";
        #endregion

        #region "MonitorManager"
        /* Event handler function names */
        public const string EVENT_MONITOR_READYTRANSFER = "OnReadyTransfer";
        public const string EVENT_MONITOR_CLOSEWINDOW = "OnCloseWindow";
        /// <summary>
        /// EVENT_MONITOR_ERROR and EVENT_MANAGER_ERROR are both "OnError", and their POSTFIX forms
        /// are both "OnError{0}", so with postfix "2" each yields "OnError2"; the resulting string
        /// alone cannot tell the two groups apart.
        /// </summary>
        public const string EVENT_MONITOR_ERROR = "OnError";

        public const string EVENT_MONITOR_POSTFIX_READYTRANSFER = "OnReadyTransfer{0}";
        public const string EVENT_MONITOR_POSTFIX_CLOSEWINDOW = "OnCloseWindow{0}";
        public const string EVENT_MONITOR_POSTFIX_ERROR = "OnError{0}";
                
        public const string PROPERTY_MONITOR_EVENTPOSTFIX_NAME = "EventPostfixName";

        public const string PROPERTY_MONITOR_PROPERTIES = "Properties";
        public const string PROPERTY_MONITOR_SHOW_BORDER = "VisibleBorderLine";
        public const string PROPERTY_MONITOR_SHOW_TITLE = "VisibleTitlePanel";
        public const string PROPERTY_MONITOR_SET_TITLETEX = "TitleText";

        /// <summary>
        /// Transfer, Cancel and Close are bare method names with no postfix pattern, unlike the
        /// monitor event names above.
        /// </summary>
        public const string METHOD_MONITOR_TRANSFER = "Transfer";
        public const string METHOD_MONITOR_CANCEL = "Cancel";
        public const string METHOD_MONITOR_CLOSE = "Close";
        #endregion

        #region "BasicMonitorControl"
        public const string PROPERTY_BASICMONITOR_SHOW_FOOTER = "VisibleFooterPanel";
        public const string PROPERTY_BASICMONITOR_SHOW_BUTTONBAR = "VisibleButtonPanel";
        
        /// <summary>
        /// The auto-close button has three separate names, CheckAutoCloseWindowButton,
        /// EnableAutoCloseWindowButton and VisibleAutoCloseWindowButton, so its check state,
        /// enabled state and visibility are each named independently.
        /// </summary>
        public const string PROPERTY_BASICMONITOR_SET_CHECK_AUTOCLOSE = "CheckAutoCloseWindowButton";
        public const string PROPERTY_BASICMONITOR_SET_TRANSFERBUTTON = "EnableTransferButton";
        public const string PROPERTY_BASICMONITOR_SET_AUTOCLOSEBUTTON = "EnableAutoCloseWindowButton";
        public const string PROPERTY_BASICMONITOR_SET_CLOSEBUTTON = "EnableCloseButton";
        
        public const string PROPERTY_BASICMONITOR_SHOW_TRANSFERBUTTON = "VisibleTransferButton";
        public const string PROPERTY_BASICMONITOR_SHOW_CLOSEBUTTON = "VisibleCloseButton";
        public const string PROPERTY_BASICMONITOR_SHOW_AUTOCLOSEBUTTON = "VisibleAutoCloseWindowButton";

        public const string PROPERTY_BASICMONITOR_FOOTERTEXT = "FooterText";        
        #endregion

        #region "EventArgs"
        /// <summary>
        /// Names for values carried by event arguments; the error details are split over three
        /// names: code, message and detail message.
        /// </summary>
        public const string PROPERTY_EVENTARGS_RESULT = "Result";
        public const string PROPERTY_EVENTARGS_INDEX = "Index";

        public const string PROPERTY_EVENTARGS_ERRORCODE = "ErrorCode";
        public const string PROPERTY_EVENTARGS_ERRORMSG = "ErrorMessage";
        public const string PROPERTY_EVENTARGS_ERRORDETAILMSG = "ErrorDetailMessage";

        #endregion        
        #region "GARTEFENFileItem,ListboxItem"
        /// <summary>
        /// These PROPERTY_LISTITEM names and the NONPROPERTY_LISTITEM names below are set apart by
        /// constant prefix only; both groups are plain strings of the same kind.
        /// </summary>
        public const string PROPERTY_LISTITEM_ITEMTYPE = "FileItemType";
        public const string PROPERTY_LISTITEM_FILENAME = "FileName";
        public const string PROPERTY_LISTITEM_FILESIZE = "FileSize";
        public const string PROPERTY_LISTITEM_TRANSFEREDSIZE = "TransferedSize";
        public const string PROPERTY_LISTITEM_PERCENTAGE = "Percentage";
        public const string PROPERTY_LISTITEM_DOWNLOADURL = "DownloadURL";
        public const string PROPERTY_LISTITEM_TOOLTIPFILENAME = "ToolTipFileName";
        
        /// <summary>
        /// Upload and download status have distinct names ("FileUploadStatus" and
        /// "FileDownloadStatus"), as do the two stream names below.
        /// </summary>
        public const string NONPROPERTY_LISTITEM_KEY = "Key";
        public const string NONPROPERTY_LISTITEM_ISCHECKMULTIDOWNITEM = "IsCheckedMultiDownloadItem";
        public const string NONPROPERTY_LISTITEM_UPLOADEDID = "UploadedID";
        public const string NONPROPERTY_LISTITEM_UPLOADSTATUS = "FileUploadStatus";
        public const string NONPROPERTY_LISTITEM_DOWNLOADSTATUS = "FileDownloadStatus";
        //internal attributes
        public const string NONPROPERTY_LISTITEM_UPLOADSTREAM = "UploadStream";
        public const string NONPROPERTY_LISTITEM_DOWNLOADSTREAM = "DownloadStream";
        #endregion

        #region "Collection"
        public const string PROPERTY_COLLECTION_FILELIST = "FileList";
        #endregion

    }
}
