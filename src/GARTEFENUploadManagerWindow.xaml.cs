/*
 * A browser-hosted Silverlight user control that manages a collection of upload items and reports
 * upload progress to the hosting page. Each notification has two routes. It goes to subscribers of
 * the matching scriptable .NET event, or, when there are none, to a global window function whose
 * name comes from formatting an encoded pattern with the page URL without its query string. The
 * constructor registers the control and its item collection with the page for scripting and defers
 * all other setup to Loaded. Loaded and host resizing both recompute the screen size before laying
 * out the left column.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Browser;
using System.Windows.Threading;
using TeldaLin.GARTEFENClasses;
using TeldaLin.GARTEFENControls;
using ImageTools.IO.Gif;
using ImageTools.IO.Jpeg;
using ImageTools;
using System.IO.IsolatedStorage;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using ImageTools.IO.Bmp;

using System.Reflection;
using System.Threading;

namespace TeldaLin
{
    [ScriptableType]
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        // Innerly managed varibales
        GARTEFENSortableCollection gartefenDataUploadItem = new GARTEFENSortableCollection();
        List<string> formIDList = new List<string>();
        List<CustomFormItem> customFormItems = new List<CustomFormItem>();
        List<string> lstIncludeExtension;
        List<string> lstExcludeExtension = new List<string>();
        Dictionary<string, string> httpHeaders = new Dictionary<string, string>();
        /// <summary>
        /// Assigned by InitializeLocalMessenger during Loaded. Until then it is null, so a cancel
        /// notification raised before Loaded fails inside the try and is reported through
        /// FireOnErrorEvent.
        /// </summary>
        GARTEFENLocalMessenger gartefenLocalMessenger;
        Encoding systemDefaultEncoding;

        string datagridItemTransferCompleteBackgroundColor;
        string datagridItemTransferTransferErrorBackgroundColor;
        string datagridItemTransferingBackgroundColor;
        string datagridItemTransferingForegroundColor;
        string datagridItemTransferReadyForegroundColor;

        long cookieExpireSeconds;

        // Specifies the actual size of the window and all controls
        double currentScreenWidth;
        double currentScreenHeight;
        byte[] originalThumbnailImageBuffer;

        // Specifies the relative size of the scale
        double relativeScreenWidth;
        double relativeScreenHeight;

        // Specify state variable
        private bool isCheckBoxProcessTrigger = false;
        private bool setTransmitPageUrl = false;
        private bool _isQueueActive = false;
        private bool _isCurrentTotalFilessChecked = false;

        private StringBuilder currentIncludeExtension = new StringBuilder();
        private StringBuilder currentExcludeExtension = new StringBuilder();
        private StringBuilder responseData = new StringBuilder();
        private string queryCurrentManager;

        private bool isBringThumbnailImage = false;

        private long maxFilesize;

        // Contains the amount of files and return it to the host
        private long totalUploadBytes;
        private long totalUploadFilesCount;
        private bool isFromQueueActive = false;

        // Display the scroll bar of the dialog window
        private bool is_show_vertical_scrollbar = false;
        private bool is_show_horizontal_scrollbar = false;

        // Indicates whether to cancel the transfer
        private bool _isCanceled = false;

        private bool isThumbnailVisible = false;
        private bool isMultiSelect = false;

        // Host Infomation
        private string hostInformationBackColor = string.Empty;
        private string hostInformationForeColor = string.Empty;

        ScrollBar _scrollBarElement;
        ContextMenu rightMouseClickMenu;

        // Transfer state
        private bool _isTransferBegun = false;
        private bool _isTransferComplete = false;
        private bool _isTransferringFileItem = false;
        private bool _isStartQueueing = false;

        // Width of the left thumbnail panel
        private double leftPanelWidth;

        private bool isImageResizeConstant = true;

        // Host and Local Drive information
        private string szPageURL = string.Empty;
        private string szPageURLWithouQueryString = string.Empty;
        private GARTEFENDoubleValue convertedCookieExpireSeconds = null;
        private GARTEFENDoubleValue currentDateCookieExpireSeconds = null;

        private string queueFilterString;
        private bool bottomButtonDisplay;

        private List<string> putUploadFileNames = new List<string>();
        private string uploadFileFieldName;
        private string multipartBoundary;
        private string multipartBoundaryLine;
        private string multipartClosingBoundary;
        private string uploadURL;
        private long maxFileCount;
        private double maxSingleFileSize;
        private double maxTotalFileSize;
        private byte[] pendingWriteBytes;
        private double uploadTotalFileSize;
        private double transferredTotalFileSize;
        private bool isPutMode;
        private bool isOverwriteModeForPutUpload;
        private bool isPHPFILES;
        private bool enableAutoIncludeFormItem;
        private bool resetFilterToDefault;
        private string putFileBaseName;
        private string putFileExtension;
        private long nextFileItemKey;
        private int putFileNameSuffix;
        private long currentUploadIndex;
        private bool showStatusBar;
        private bool isButtonMode;
        private bool isBorderLineVisible;
        private bool isContextMenuVisible;
        private bool canAddFile;
        private bool canRemoveFile;
        private bool canUpload;
        private bool canDropFile;
        /// <summary>
        /// Starts with the button panel on the right side.
        /// </summary>
        private string buttonPanelPosition = GARTEFENConstants.UPLOAD_MANAGER_BUTTON_PANEL_RIGHT;
        /// <summary>
        /// Created up front so they are never null, unlike the cookie-expiry values above, which
        /// start as null.
        /// </summary>
        private GARTEFENDoubleValue totalFileCountValue = new GARTEFENDoubleValue();
        private GARTEFENDoubleValue totalFileSizeValue = new GARTEFENDoubleValue();
        private bool isExcludeBMPfile;
        private bool isButtonLock;
        private bool _contentLoaded;

        /// <summary>
        /// Named XAML elements. Each stays null until InitializeComponent runs in the constructor.
        /// </summary>
        internal Border UploadManagerRootLine;
        internal Grid UploadManagerRoot;
        internal Grid UploadManagerMainGrid;
        internal Grid MainControlPanel;
        internal Border LeftPanel;
        internal Image imgThumbnailImage;
        internal Border CenterPanel;
        internal Border CenterDataGridPanel;
        internal GARTEFENDataGrid GARTEFENUploadDataGrid;
        internal Grid CenterStatusBarPanel;
        internal TextBlock txtStatusTotalNumber;
        internal TextBlock txtStatusTotalBytes;
        internal Grid RightPanel;
        internal StackPanel RightButtonBarPanel;
        internal GARTEFENBasicButton btnRightFileAppend;
        internal GARTEFENBasicButton btnRightFileDelete;
        internal GARTEFENBasicButton btnRightFileUpload;
        internal Grid HorizontalButtonBarPanel;
        internal Border EmptySpace;
        internal GARTEFENBasicButton btnBottomFileAppend;
        internal GARTEFENBasicButton btnBottomFileDelete;
        internal GARTEFENBasicButton btnBottomFileUpload;

        #region 이벤트, 이벤트 핸들러

        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so a handler for it can touch these
        /// controls directly.
        /// </summary>
        DispatcherTimer timerImageResizeConstant = new DispatcherTimer();

        /// <summary>
        /// The ScriptAlias exposes the event to page script under this name. A script handler
        /// attached through it makes OnError non-null, so the window-function fallback below is
        /// then skipped.
        /// </summary>
        [ScriptableMember(ScriptAlias = "OnError")]
        public event EventHandler<GARTEFENClasses.ErrorEventArgs> OnError;

        /// <summary>
        /// Sends an error to event subscribers if there are any. Otherwise it sends it to a page
        /// function named per page URL, so two pages with different URLs can define separate
        /// handlers. If neither exists, the error is dropped silently.
        /// </summary>
        public void FireOnErrorEvent(string szErrorCodeArgs, string szErrorMessageArgs, string szErrorDetailMessageArgs)
        {
            try
            {
                if (OnError != null)
                {
                    OnError(this, new GARTEFENClasses.ErrorEventArgs(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs));
                }
                else
                {
                    string functionName = string.Format(EncodedStrings.Get(7756), szPageURLWithouQueryString);
                    // GetProperty yields null when the window has no such property, which the null
                    // check below handles.
                    ScriptObject callback = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                    if (callback != null)
                    {
                        callback.InvokeSelf(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure here propagates to the caller. Reporting it through this same method
                // could recurse.
                throw;
            }
        }

        [ScriptableMember(ScriptAlias = "OnTransferComplete")]
        public event EventHandler<TransferCompleteEventArgs> OnTransferComplete;

        /// <summary>
        /// The page-function fallback receives no arguments, so szResultArgs reaches only .NET or
        /// script event subscribers. Any exception is turned into an error notification rather than
        /// propagated.
        /// </summary>
        private void FireOnTransferCompleteEvent(string szResultArgs)
        {
            try
            {
                if (OnTransferComplete != null)
                {
                    OnTransferComplete(this, new TransferCompleteEventArgs(szResultArgs));
                }
                else
                {
                    string functionName = string.Format(EncodedStrings.Get(7780), szPageURLWithouQueryString);
                    ScriptObject callback = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                    if (callback != null)
                    {
                        callback.InvokeSelf();
                    }
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(EncodedStrings.Get(7826), ex.Message, ex.StackTrace);
            }
        }

        [ScriptableMember(ScriptAlias = "OnTransferCancel")]
        public event EventHandler OnTransferCancel;

        /// <summary>
        /// Raises the cancel notification and then, whether or not anyone received it, queues a
        /// COMPLETE_CANCEL_UPLOADFILE packet to the local messenger. A failure anywhere, including
        /// a null messenger, is reported as an error and stops the packet from being queued.
        /// </summary>
        private void FireOnTransferCancelEvent()
        {
            try
            {
                if (OnTransferCancel != null)
                {
                    OnTransferCancel(this, new EventArgs());
                }
                else
                {
                    string functionName = string.Format(EncodedStrings.Get(7846), szPageURLWithouQueryString);
                    ScriptObject callback = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                    if (callback != null)
                    {
                        callback.InvokeSelf();
                    }
                }

                // The cancel-complete message goes to the monitor on both paths.
                var cancelPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.COMPLETE_CANCEL_UPLOADFILE, string.Empty);
                // Queued through the Dispatcher so the message goes out after the listener has
                // returned and the current UI work has finished.
                Dispatcher.BeginInvoke(() => gartefenLocalMessenger.SendMessagePacket(cancelPacket));
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(EncodedStrings.Get(7888), ex.Message, ex.StackTrace);
            }
        }

        [ScriptableMember(ScriptAlias = "OnStartTransferringItem")]
        public event EventHandler<TransferringItemEventArgs> OnStartTransferringItem;

        /// <summary>
        /// The same item index goes both to the event args and as the single argument to the page
        /// function, so both receivers see identical values.
        /// </summary>
        private void FireOnStartTransferringItemEvent(long itemIndexArgs)
        {
            try
            {
                if (OnStartTransferringItem != null)
                {
                    OnStartTransferringItem(this, new TransferringItemEventArgs(itemIndexArgs));
                }
                else
                {
                    string functionName = string.Format(EncodedStrings.Get(7908), szPageURLWithouQueryString);
                    ScriptObject callback = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                    if (callback != null)
                    {
                        callback.InvokeSelf(itemIndexArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(EncodedStrings.Get(7964), ex.Message, ex.StackTrace);
            }
        }

        [ScriptableMember(ScriptAlias = "OnEndTransferringItem")]
        public event EventHandler<TransferringItemEventArgs> OnEndTransferringItem;

        /// <summary>
        /// Mirrors FireOnStartTransferringItemEvent with the end-of-item event and its own
        /// page-function name pattern.
        /// </summary>
        private void FireOnEndTransferringItemEvent(long itemIndexArgs)
        {
            try
            {
                if (OnEndTransferringItem != null)
                {
                    OnEndTransferringItem(this, new TransferringItemEventArgs(itemIndexArgs));
                }
                else
                {
                    string functionName = string.Format(EncodedStrings.Get(7984), szPageURLWithouQueryString);
                    ScriptObject callback = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                    if (callback != null)
                    {
                        callback.InvokeSelf(itemIndexArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(EncodedStrings.Get(8036), ex.Message, ex.StackTrace);
            }
        }

        [ScriptableMember(ScriptAlias = "OnClickTransferButton")]
        public event EventHandler OnClickTransferButton;

        /// <summary>
        /// The buttons are disabled just before a receiver is invoked, and only when one exists.
        /// With no subscriber and no page function, the click does nothing and the buttons stay
        /// enabled. If the receiver throws, they remain disabled and the exception becomes an error
        /// notification.
        /// </summary>
        private void FireOnClickTransferButtonEvent()
        {
            try
            {
                if (OnClickTransferButton != null)
                {
                    // Disabled before the handler runs so a second click cannot start another
                    // transfer while the handler is still working.
                    SetButtonsEnabled(false);
                    OnClickTransferButton(this, new EventArgs());
                }
                else
                {
                    string functionName = string.Format(EncodedStrings.Get(8056), szPageURLWithouQueryString);
                    ScriptObject callback = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                    if (callback != null)
                    {
                        SetButtonsEnabled(false);
                        callback.InvokeSelf();
                    }
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(EncodedStrings.Get(8108), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// InitializeComponent must run first so the named elements exist before the page can call
        /// into the registered object. The two registrations expose this control and the item
        /// collection to script under constant names. Setup that needs the loaded visual tree waits
        /// for the Loaded event.
        /// </summary>
        public GARTEFENUploadManagerWindow(string szSessionKey)
        {
            InitializeComponent();

            HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMANAGER, this);
            HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMANAGER_COLLECTION, gartefenDataUploadItem);

            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
        }

        /// <summary>
        /// Runs the setup steps in a fixed order: font, parameters, controls, data grid, context
        /// menu, local messenger. The resize handler is attached only after all of these have run,
        /// so Content_Resized never sees half-initialized state. Exceptions from these steps are
        /// outside the try and are not turned into error notifications. Only the layout step that
        /// follows is wrapped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetDefaultFontFamily();
            InitializeParameters();
            InitializeControls();
            InitializeDataGrid();
            InitializeContextMenu();
            InitializeLocalMessenger();
            Application.Current.Host.Content.Resized += new EventHandler(Content_Resized);

            try
            {
                // CalculateScreenSize must run before the next two lines, because they read
                // leftPanelWidth, which it is expected to set.
                CalculateScreenSize();
                // The first grid column is set to an absolute pixel width. EmptySpace gets the
                // same width, so the two stay equal.
                MainControlPanel.ColumnDefinitions[0].Width = new GridLength(leftPanelWidth, GridUnitType.Pixel);
                EmptySpace.Width = leftPanelWidth;
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(EncodedStrings.Get(8252), ex.Message, ex.StackTrace);
            }
        }

        private void SetDefaultFontFamily()
        {
            // Upper-casing the culture name lets the ordinal, case-sensitive Equals checks below
            // match it whatever casing the runtime reports, for example "xx-yy" and "XX-YY" both
            // become "XX-YY".
            string cultureName = Thread.CurrentThread.CurrentCulture.Name.ToUpper();

            if (cultureName.Equals(EncodedStrings.Get(8272)))
            {
                FontFamily = new FontFamily(EncodedStrings.Get(8286));
            }
            else if (cultureName.Equals(EncodedStrings.Get(8306)))
            {
                FontFamily = new FontFamily(EncodedStrings.Get(8320));
            }
            else if (cultureName.Equals(EncodedStrings.Get(8334)))
            {
                FontFamily = new FontFamily(EncodedStrings.Get(8348));
            }
            else
            {
                // Any culture that matches none of the three checks falls through to this default
                // font.
                FontFamily = new FontFamily(EncodedStrings.Get(8362));
            }
        }

        /// <summary>
        /// Raised when the plug-in's host content area changes size. It repeats the Loaded layout
        /// step against the new size and then calls OnSizeChanged.
        /// </summary>
        private void Content_Resized(object sender, EventArgs e)
        {
            try
            {
                CalculateScreenSize();
                MainControlPanel.ColumnDefinitions[0].Width = new GridLength(leftPanelWidth, GridUnitType.Pixel);
                EmptySpace.Width = leftPanelWidth;
                // Called last, after the column and spacer widths already reflect the new
                // leftPanelWidth.
                OnSizeChanged();
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(EncodedStrings.Get(8382), ex.Message, ex.StackTrace);
            }
        }
        #endregion
    }
}
