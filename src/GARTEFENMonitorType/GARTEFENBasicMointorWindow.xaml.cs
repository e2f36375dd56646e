/*
 * A scriptable control that shows the progress of a file upload or download, as reported to it
 * through local messages. The constructor registers it with the HTML page under an upload or a
 * download name. The page configures it through scriptable properties and, by setting Properties,
 * gives it the messenger IDs. On Loaded it builds its layout; MsgReceiver_MessageReceived then
 * keeps the file list and counters current, while a 0.2-second timer copies the fast-changing
 * figures into the bound value objects. Ready, close and error events go to .NET subscribers when
 * there are any, and otherwise to page functions found by name.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Messaging;
using System.Windows.Threading;
using TeldaLin.Resources;
using TeldaLin.GARTEFENClasses;
using TeldaLin.GARTEFENControls;

namespace TeldaLin.GARTEFENMonitorType
{
    [ScriptableType]
    public partial class GARTEFENBasicMointorWindow : UserControl
    {
        #region Field
        /// <summary>
        /// Border flag. The VisibleBorderLine setter draws the border, and SetControlCtrlPanel
        /// picks the body margin from this flag.
        /// </summary>
        private bool _visibleBorderLine = false;
        /// <summary>
        /// Null until the page sets Properties. StartTransfer, the cancel branch of
        /// CancelOrCloseTransfer and the header close button all return early while it is null.
        /// </summary>
        private GARTEFENLocalMessenger _localMessenger;

        /// <summary>
        /// Backs the grid. Messages address its items by position through SelectedItemIndex, so
        /// positions here are the ones the messages use.
        /// </summary>
        private GARTEFENSortableCollection _collection;

        /// <summary>
        /// The last vertical scroll bar found in the grid's visual tree; only
        /// DataGrid_LayoutUpdated uses it.
        /// </summary>
        private ScrollBar _verticalScrollBar;
        /// <summary>
        /// Chooses upload or download for every request sent, for the header title, for the tooltip
        /// source and for how progress is reset. The constructor sets it from App's flag (true for
        /// "basic", false for "basicmonitoronly").
        /// </summary>
        private bool _isUploadMode = false;         //업로드 모니터 여부
        private bool _isCloseMode = false;          //취소/닫기 버튼이 닫기 상태인지 여부
        private bool _isColumnAdjusted = false;     //세로 스크롤바 표시에 따른 첫번째 컬럼 폭 조정 여부

        /// <summary>
        /// Panel flags read by SetControlCtrlPanel. By default the title and footer are hidden and
        /// the button row is shown.
        /// </summary>
        private bool _isVisibleTitlePanel = false;
        private bool _isVisibleFooterPanel = false;
        private bool _isVisibleButtonPanel = true;

        /// <summary>
        /// Enable flags as the page set them. FireReadyTransferEvent applies the first two once the
        /// monitor is ready. The transfer flag also decides whether later state changes may touch
        /// the transfer button.
        /// </summary>
        private bool _isEnableTransferButton = true;
        private bool _isEnableCloseButton = true;
        private bool _isEnableAutoCloseWindowButton = true;

        /// <summary>
        /// These mirror the last value the page set. Their setters change the controls directly, so
        /// these defaults do not reach the controls by themselves.
        /// </summary>
        private bool _isVisibleTransferButton = false;
        private bool _isVisibleCloseButton = true;
        private bool _isVisibleAutoCloseWindowButton = true;
        private bool _isAutoClose = false;          //작업 완료후 창닫기

        private bool _isTransferring = false;       //전송중 여부.

        /// <summary>
        /// Backing figures written by the UPDATE messages. They reach the screen only when the
        /// timer, or a finish or cancel handler, copies them into the bound values.
        /// </summary>
        private double _currentTransferSpeed = 0;               //전송속도 >>> 파일의 전송 속도는 초당바이트 
        private double _transferredTotalSize = 0;               //전송 Byte수     
        private double _remainingTime = 0;                      //남은시간(분)
        /// <summary>
        /// Whole-percent progress, truncated from the rate in the update packets; for example, 42.9
        /// becomes 42.
        /// </summary>
        private int _barProgress = 0;

        /// <summary>
        /// Appended to the event names of page functions. While it is null, string.Format leaves
        /// just the constant name.
        /// </summary>
        private string _eventPostfixName;

        /// <summary>
        /// Started by the OPEN upload and download list messages, and stopped when a run finishes
        /// or a cancel completes.
        /// </summary>
        private DispatcherTimer _progressTimer;

        /// <summary>
        /// Value objects that the text blocks and the progress bar use as DataContext. They are
        /// created once in the constructor and never replaced, so the pairings set in PanelBinding
        /// hold for the life of the control.
        /// </summary>
        private GARTEFENDoubleValue _txt_curFileNumber_value;
        private GARTEFENDoubleValue _txt_totalFileCount_value;
        private GARTEFENDoubleValue _txt_curFileSpeed_value;

        private GARTEFENDoubleValue _txt_transferredCurFile_value;
        private GARTEFENDoubleValue _txt_totalFileSize_value;
        private GARTEFENDoubleValue _txt_remainingTime_value;
        private GARTEFENDoubleValue _txt_total_value;
        private GARTEFENDoubleValue _prg_progress_value;
        #endregion

        public GARTEFENBasicMointorWindow(bool isUploadMode)
        {
            InitializeComponent();

            // The mode is fixed for the instance. It picks the script name registered below, the
            // message types sent, the header title and how progress is reset.
            _isUploadMode = isUploadMode;

            // Created here, before any handler is attached, because both the message handler and
            // the timer write into them.
            _collection = new GARTEFENSortableCollection();
            _progressTimer = new DispatcherTimer();
            _txt_curFileNumber_value = new GARTEFENDoubleValue();
            _txt_totalFileCount_value = new GARTEFENDoubleValue();
            _txt_curFileSpeed_value = new GARTEFENDoubleValue();
            _txt_transferredCurFile_value = new GARTEFENDoubleValue();
            _txt_totalFileSize_value = new GARTEFENDoubleValue();
            _txt_remainingTime_value = new GARTEFENDoubleValue();
            _txt_total_value = new GARTEFENDoubleValue();
            _prg_progress_value = new GARTEFENDoubleValue();

            // Which registered name the page uses to reach this object depends on the mode.
            if (_isUploadMode)
            {
                HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMONITOR, this);
            }
            else
            {
                HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMONITOR, this);
            }

            // Everything else is done in Control_Loaded.
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        #region Part
        /// <summary>
        /// Guard that makes a second InitializeComponent call return without loading the XAML
        /// again.
        /// </summary>
        private bool _contentLoaded;
        internal Border BasicMonitorRootLine;
        internal StackPanel BasicMonitorRoot;
        internal Grid BasicMonitorHeadPanel;
        internal StackPanel BasicMonitorHeadTitlePanel;
        internal TextBlock txtMonitorHeadTitle;
        internal Border BasicMonitorHeadCloseBorder;
        internal GARTEFENImageButton btnMonitorHeadClose;
        internal Grid BasicMonitorBodyPanel;
        internal Grid BasicMonitorBodyGrid;
        internal TextBlock txtCurrentFileTitle;
        internal TextBlock txtCurrentFileIndex;
        internal TextBlock txtTotalFileCount;
        internal TextBlock txtTransferSpeedTitle;
        internal TextBlock txtTransferSpeedValue;
        internal TextBlock txtTransferredTitle;
        internal TextBlock txtTransferredFileSize;
        internal TextBlock txtTotalFileSize;
        internal TextBlock txtRemainingTimeTitle;
        internal TextBlock txtRemainingTimeValue;
        internal TextBlock txtTotalTransfer;
        internal ProgressBar prgProgressBar;
        internal TextBlock txtProgressBar;
        internal Border MonitorDataGridPanel;
        internal GARTEFENDataGrid GARTEFENDataGridPanel;
        internal Grid BasicMonitorButtonPanel;
        internal StackPanel panelFileCtrl1;
        internal CheckBox chkAutoCloseWindow;
        internal StackPanel panelFileCtrl2;
        internal GARTEFENBasicButton btnTransfer;
        internal GARTEFENBasicButton btnCancelCloseMode;
        internal Grid BasicMonitorTailPanel;
        internal StackPanel NoticePanel;
        internal TextBlock txtNotice;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/TeldaLin;component/GARTEFENMonitorType/GARTEFENBasicMointorWindow.xaml", System.UriKind.Relative));
            this.BasicMonitorRootLine = ((System.Windows.Controls.Border)(this.FindName("BasicMonitorRootLine")));
            this.BasicMonitorRoot = ((System.Windows.Controls.StackPanel)(this.FindName("BasicMonitorRoot")));
            this.BasicMonitorHeadPanel = ((System.Windows.Controls.Grid)(this.FindName("BasicMonitorHeadPanel")));
            this.BasicMonitorHeadTitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("BasicMonitorHeadTitlePanel")));
            this.txtMonitorHeadTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtMonitorHeadTitle")));
            this.BasicMonitorHeadCloseBorder = ((System.Windows.Controls.Border)(this.FindName("BasicMonitorHeadCloseBorder")));
            this.btnMonitorHeadClose = ((TeldaLin.GARTEFENClasses.GARTEFENImageButton)(this.FindName("btnMonitorHeadClose")));
            this.BasicMonitorBodyPanel = ((System.Windows.Controls.Grid)(this.FindName("BasicMonitorBodyPanel")));
            this.BasicMonitorBodyGrid = ((System.Windows.Controls.Grid)(this.FindName("BasicMonitorBodyGrid")));
            this.txtCurrentFileTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtCurrentFileTitle")));
            this.txtCurrentFileIndex = ((System.Windows.Controls.TextBlock)(this.FindName("txtCurrentFileIndex")));
            this.txtTotalFileCount = ((System.Windows.Controls.TextBlock)(this.FindName("txtTotalFileCount")));
            this.txtTransferSpeedTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferSpeedTitle")));
            this.txtTransferSpeedValue = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferSpeedValue")));
            this.txtTransferredTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferredTitle")));
            this.txtTransferredFileSize = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferredFileSize")));
            this.txtTotalFileSize = ((System.Windows.Controls.TextBlock)(this.FindName("txtTotalFileSize")));
            this.txtRemainingTimeTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtRemainingTimeTitle")));
            this.txtRemainingTimeValue = ((System.Windows.Controls.TextBlock)(this.FindName("txtRemainingTimeValue")));
            this.txtTotalTransfer = ((System.Windows.Controls.TextBlock)(this.FindName("txtTotalTransfer")));
            this.prgProgressBar = ((System.Windows.Controls.ProgressBar)(this.FindName("prgProgressBar")));
            this.txtProgressBar = ((System.Windows.Controls.TextBlock)(this.FindName("txtProgressBar")));
            this.MonitorDataGridPanel = ((System.Windows.Controls.Border)(this.FindName("MonitorDataGridPanel")));
            this.GARTEFENDataGridPanel = ((TeldaLin.GARTEFENControls.GARTEFENDataGrid)(this.FindName("GARTEFENDataGridPanel")));
            this.BasicMonitorButtonPanel = ((System.Windows.Controls.Grid)(this.FindName("BasicMonitorButtonPanel")));
            this.panelFileCtrl1 = ((System.Windows.Controls.StackPanel)(this.FindName("panelFileCtrl1")));
            this.chkAutoCloseWindow = ((System.Windows.Controls.CheckBox)(this.FindName("chkAutoCloseWindow")));
            this.panelFileCtrl2 = ((System.Windows.Controls.StackPanel)(this.FindName("panelFileCtrl2")));
            this.btnTransfer = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnTransfer")));
            this.btnCancelCloseMode = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnCancelCloseMode")));
            this.BasicMonitorTailPanel = ((System.Windows.Controls.Grid)(this.FindName("BasicMonitorTailPanel")));
            this.NoticePanel = ((System.Windows.Controls.StackPanel)(this.FindName("NoticePanel")));
            this.txtNotice = ((System.Windows.Controls.TextBlock)(this.FindName("txtNotice")));
        }
        #endregion

        /// <summary>
        /// When a .NET handler is attached to one of these events, only that handler is called, and
        /// the page function for the same event is skipped.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "OnReadyTransfer")]
        public event EventHandler OnReadyTransfer;
        [ScriptableMemberAttribute(ScriptAlias = "OnCloseWindow")]
        public event EventHandler OnCloseWindow;
        [ScriptableMemberAttribute(ScriptAlias = "OnError")]
        public event EventHandler<ErrorEventArgs> OnError;

        #region Function

        /* onLoad 후 ~  */
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            //0. 전송 버튼 비활성화
            SetButtonEnabled(false);

            //1. 다국어 처리 폰트 적용
            Localize();

            //2. 이벤트 등록
            AddEventHandler();

            //3. 초기화
            Init();

            //4. Binding
            PanelBinding();

            //5. 패널 배치
            SetControlCtrlPanel();

            //6. 파일 목록 초기화
            InitialUI();

            //7. AutoClose CheckBox 설정값 읽기
            LoadIsAutoCloseWindow();

            // Ordering in the steps above matters. Both buttons start disabled until
            // FireReadyTransferEvent. Fonts are set before InitialUI copies this.FontFamily to the
            // grid. The checkbox handlers are attached before LoadIsAutoCloseWindow, so restoring
            // the stored value runs them. Once started, the timer ticks five times a second; it
            // starts only on an OPEN list message.
            _progressTimer.Interval = TimeSpan.FromSeconds(0.2);
            _progressTimer.Tick += new EventHandler(ProgressTimer_Tick);
            // Gives the plug-in keyboard focus within the page.
            HtmlPage.Plugin.Focus();
            // Resizing the host re-runs the layout, because the grid height is derived from the
            // host content height.
            Application.Current.Host.Content.Resized += new EventHandler(Content_Resized);
        }

        /// <summary>
        /// 진행 상태 값을 화면에 반영한다.
        /// </summary>
        private void ProgressTimer_Tick(object sender, EventArgs e)
        {
            // Update messages write only the backing fields, so the screen changes at most once
            // per tick however fast messages arrive. The percentage text receives the whole
            // percent held in _barProgress.
            _txt_transferredCurFile_value.Value = _transferredTotalSize;
            _txt_curFileSpeed_value.Value = _currentTransferSpeed;
            _txt_remainingTime_value.Value = _remainingTime;
            _txt_total_value.Value = _barProgress;
        }

        /// <summary>
        /// 이벤트 메서드를 실행시키는 Method
        /// </summary>
        private void FireReadyTransferEvent()
        {
            try
            {
                // Enables the buttons that the page has not disabled before the event is raised, so
                // a handler that calls Transfer() or Cancel() right away finds them enabled.
                EnableTransferButton = _isEnableTransferButton;
                EnableCloseButton = _isEnableCloseButton;

                //WebBridgeFire => Index별 구분 이벤트 발생
                if (OnReadyTransfer != null)
                {
                    // Once a .NET handler has run, the page function is not looked up.
                    OnReadyTransfer(this, new EventArgs());
                    return;
                }

                // Example: with EventPostfixName "2", the window property read is the ready-event
                // constant followed by "2". Without a postfix, it is the constant alone.
                string eventName = string.Format("{0}{1}", GARTEFENApi.EVENT_MONITOR_READYTRANSFER, EventPostfixName);

                // A null result is skipped. A property that is not a script object fails the cast
                // and ends in the catch below.
                ScriptObject scriptObj = (ScriptObject)HtmlPage.Window.GetProperty(eventName);
                if (scriptObj != null)
                {
                    scriptObj.InvokeSelf();
                }
            }
            catch (System.Exception e)
            {
                // Failures, including errors thrown by a handler, are handed to FireOnErrorEvent.
                FireOnErrorEvent(LocaleResource.ERROR_CODE_001, e.Message, e.StackTrace);
            }
        }

        private void FireOnCloseCancelWindowEvent()
        {
            try
            {
                // Same dispatch as the ready event: a .NET subscriber wins. Otherwise the page
                // function named by the close constant plus the postfix is invoked with no
                // arguments.
                if (OnCloseWindow != null)
                {
                    OnCloseWindow(this, new EventArgs());
                    return;
                }

                string eventName = string.Format("{0}{1}", GARTEFENApi.EVENT_MONITOR_CLOSEWINDOW, EventPostfixName);
                ScriptObject scriptObj = (ScriptObject)HtmlPage.Window.GetProperty(eventName);
                if (scriptObj != null)
                {
                    scriptObj.InvokeSelf();
                }
            }
            catch (System.Exception ex)
            {
                // Failures go out as ERROR_CODE_002.
                FireOnErrorEvent(LocaleResource.ERROR_CODE_002, ex.Message, ex.StackTrace);
            }
        }

        public void FireOnErrorEvent(string szErrorCodeArgs, string szErrorMessageArgs, string szErrorDetailMessageArgs)
        {
            try
            {
                if (OnError != null)
                {
                    // The three strings reach a .NET handler through ErrorEventArgs, or reach the
                    // page function as three arguments in the same order.
                    OnError(this, new ErrorEventArgs(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs));
                    return;
                }

                string eventName = string.Format("{0}{1}", GARTEFENApi.EVENT_MONITOR_ERROR, EventPostfixName);
                ScriptObject scriptObj = (ScriptObject)HtmlPage.Window.GetProperty(eventName);
                if (scriptObj != null)
                {
                    scriptObj.InvokeSelf(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs);
                }
            }
            catch (System.Exception ex)
            {
                // An exception here is rethrown to the caller instead of being reported, because
                // this method is itself the reporting path.
                throw ex;               //상위리턴
            }
        }

        /// <summary>
        /// Control의 기본적인 값을 초기화 한다.
        /// </summary>
        private void Init()
        {
            // Called once from Control_Loaded before PanelBinding, so every bound value is already
            // zero when the text blocks receive it.
            _transferredTotalSize = 0;
            _remainingTime = 0;
            _currentTransferSpeed = 0;

            _txt_curFileNumber_value.Value = 0;
            _txt_totalFileCount_value.Value = 0;
            _txt_curFileSpeed_value.Value = 0;
            _txt_transferredCurFile_value.Value = 0;
            _txt_totalFileSize_value.Value = 0;
            _txt_total_value.Value = 0;
            _prg_progress_value.Value = 0;
            _txt_remainingTime_value.Value = 0;

            //Monitor Header
            if (_isUploadMode)
            {
                // The mode title set here replaces any TitleText the page set before load.
                txtMonitorHeadTitle.Text = LocaleResource.MONITOR_TXT_UPLOAD_TITLE;
            }
            else
            {
                txtMonitorHeadTitle.Text = LocaleResource.MONITOR_TXT_DOWNLOAD_TITLE;
            }
        }

        /// <summary>
        /// Binding 시킨다.
        /// </summary>
        private void PanelBinding()
        {
            // Each text block, and the progress bar, reads the value object given as its
            // DataContext. The handlers and the timer change only .Value.
            txtCurrentFileIndex.DataContext = _txt_curFileNumber_value;
            txtTotalFileCount.DataContext = _txt_totalFileCount_value;

            txtTransferSpeedValue.DataContext = _txt_curFileSpeed_value;
            txtTransferredFileSize.DataContext = _txt_transferredCurFile_value;
            txtTotalFileSize.DataContext = _txt_totalFileSize_value;

            // The percentage text and the bar have separate objects. Update messages set the bar
            // directly, while the text mostly changes through the timer.
            txtProgressBar.DataContext = _txt_total_value;
            txtRemainingTimeValue.DataContext = _txt_remainingTime_value;
            prgProgressBar.DataContext = _prg_progress_value;
        }

        /// <summary>
        /// 폰트 설정
        /// </summary>
        private void Localize()
        {
            //Declared Font
            if (Thread.CurrentThread.CurrentCulture.Name.ToUpper().Equals("JA-JP"))                              //Japanese
            {
                this.FontFamily = new FontFamily(GARTEFENConstants.FONTFAMILY_JPN);
            }
            else if (Thread.CurrentThread.CurrentCulture.Name.ToUpper().Equals("ZH-CN"))                        //Chinese
            {
                this.FontFamily = new FontFamily(GARTEFENConstants.LOCALIZED_CHINESE_FONT);
            }
            else if (Thread.CurrentThread.CurrentCulture.Name.ToUpper().Equals("EN-US"))                        //English       
            {
                this.FontFamily = new FontFamily(GARTEFENConstants.FONTFAMILY_ENG);
            }
            else                                                                                                //Etc
            {
                // Any culture not matched above, such as "en-GB", gets this font. Names are
                // compared in upper case, so "ja-jp" would still match the first branch.
                this.FontFamily = new FontFamily(GARTEFENConstants.FONTFAMILY_KOR);
            }
        }

        private void Content_Resized(object sender, EventArgs e)
        {
            // Recomputes the row heights from the new host height.
            SetControlCtrlPanel();
        }

        /// <summary>
        /// Event 들을에 대하여 이벤트를 추가한다.
        /// </summary>
        private void AddEventHandler()
        {
            // Attached once per load and detached in MonitorClose. The -= there works because
            // delegates with the same target and method compare equal.
            this.chkAutoCloseWindow.Checked += new RoutedEventHandler(OnChecked);
            this.chkAutoCloseWindow.Unchecked += new RoutedEventHandler(OnUnchecked);

            this.btnTransfer.Click += new RoutedEventHandler(btnTransfer_Click);
            this.btnCancelCloseMode.Click += new RoutedEventHandler(btnCancelClose_Click);

            this.btnMonitorHeadClose.Click += new RoutedEventHandler(btnMonitorHeadClose_Click);
        }

        private void btnCancelCloseMode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CancelOrCloseTransfer();
        }

        /// <summary>
        /// 헤더 닫기 버튼 Click시 전송 취소 후 창 닫기 이벤트 발생
        /// </summary>
        private void btnMonitorHeadClose_Click(object sender, RoutedEventArgs e)
        {
            // With no messenger, the header button does nothing, not even raise the close event.
            if (_localMessenger == null)
            {
                return;
            }

            // A cancel is sent whatever state the cancel/close button is in; _isCloseMode and the
            // buttons are left as they are.
            GARTEFENMessagePacket cancelPacket = null;
            if (_isUploadMode)
            {
                cancelPacket = _localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE, string.Empty);
            }
            else
            {
                cancelPacket = _localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE, string.Empty);
            }

            // The send is only queued, so the close event below is raised before the cancel
            // request goes out.
            this.Dispatcher.BeginInvoke(() => _localMessenger.SendMessagePacket(cancelPacket));
            FireOnCloseCancelWindowEvent();
        }

        /// <summary>
        /// Local Message를 받았을때 수행하는 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MsgReceiver_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            GARTEFENMessagePacket packet;
            AddUploadGridItemPacket temp_AddItemPacket = null;      //ADD_UPLOAD_LIST_ITEM
            GARTEFENFileItem temp_SenderFileItem = null;
            AddDownloadGridItemPacket temp_transferItemPacket = null; //ADD_DOWNLOAD_LIST_ITEM
            GARTEFENFileItem temp_ReceiverFileItem = null;
            DeleteUploadGridItemPacket temp_DeleteItemUploadGrid = null;    //DELETE_LIST_ITEM
            OpenFileUploadPacket temp_OpenPacketUploadGrid = null;           //OPEN_UPLOAD_LIST_ITEM
            OpenFileDownloadPacket temp_OpenPacketDownloadGrid = null;       //OPEN_DOWNLOAD_LIST_ITEM
            StartUploadFilePacket temp_StartUploadPacket = null;
            GARTEFENFileItem temp_StartTransfer_Item = null;
            StartDownloadFilePacket temp_StartDownload = null;
            GARTEFENFileItem temp_StartDownload_Item = null;
            UpdateUploadFilePacket temp_UpdateUploadPacket = null;
            GARTEFENFileItem temp_UpdateUpload_Item = null;
            UpdateDownloadFilePacket temp_UpdateDownload = null;
            GARTEFENFileItem temp_UpdateFileitem = null;
            FinishUploadFilePacket temp_FinishUploadPacket = null;
            GARTEFENFileItem temp_FinishUploadItem = null;
            FinishDownloadFilePacket temp_FinishDownload = null;
            GARTEFENFileItem temp_FinishDownloadItem = null;

            // Empty messages are dropped before parsing.
            if (String.IsNullOrEmpty(e.Message))
            {
                return;
            }

            // The envelope carries a MsgType and a MsgData string, and each case deserializes
            // MsgData into its own packet type. Rows are found by SelectedItemIndex, which is a
            // position in _collection.
            packet = GARTEFENConfigUtil.StringToObject<GARTEFENMessagePacket>(e.Message);     //수신한 패킷을 파싱

            switch (packet.MsgType)
            {
                /* 이벤트 발생 부분 */
                case MESSAGE_TYPE.START_UPLOAD_FILE:        //전송 시작을 알림.
                    temp_StartUploadPacket = GARTEFENConfigUtil.StringToObject<StartUploadFilePacket>(packet.MsgData);
                    temp_StartTransfer_Item = _collection.GetItemAt(Convert.ToInt32(temp_StartUploadPacket.SelectedItemIndex));

                    // Focusing the grid before selecting lets the row take the focused style. The
                    // row is then scrolled into view and marked as in transfer.
                    GARTEFENDataGridPanel.GartefenDataGrid.Focus();
                    GARTEFENDataGridPanel.GartefenDataGrid.SelectedItem = temp_StartTransfer_Item;
                    GARTEFENDataGridPanel.GartefenDataGrid.CurrentColumn = GARTEFENDataGridPanel.GartefenDataGrid.Columns[0];
                    GARTEFENDataGridPanel.GartefenDataGrid.ScrollIntoView(GARTEFENDataGridPanel.GartefenDataGrid.SelectedItem, GARTEFENDataGridPanel.GartefenDataGrid.Columns[0]);
                    temp_StartTransfer_Item[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_TRANSFER; //전송 시작
                    break;

                case MESSAGE_TYPE.START_DOWNLOAD_FILE:          //전송 시작을 알림.
                    temp_StartDownload = GARTEFENConfigUtil.StringToObject<StartDownloadFilePacket>(packet.MsgData);
                    temp_StartDownload_Item = _collection.GetItemAt(Convert.ToInt32(temp_StartDownload.SelectedItemIndex));

                    GARTEFENDataGridPanel.GartefenDataGrid.Focus();                          //Add CurRowStyle
                    GARTEFENDataGridPanel.GartefenDataGrid.SelectedItem = temp_StartDownload_Item;
                    GARTEFENDataGridPanel.GartefenDataGrid.CurrentColumn = GARTEFENDataGridPanel.GartefenDataGrid.Columns[0];
                    GARTEFENDataGridPanel.GartefenDataGrid.ScrollIntoView(GARTEFENDataGridPanel.GartefenDataGrid.SelectedItem, GARTEFENDataGridPanel.GartefenDataGrid.Columns[0]); //항목으로 스크롤함
                    temp_StartDownload_Item[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_TRANSFER; //전송 시작

                    // Files already finished were counted when they were added or reset, so only
                    // unfinished ones raise the current-file number. Example: with 3 files and the
                    // first finished, the counter is 1 after adding and 2 when the second starts.
                    if (temp_StartDownload.FileDownloadStatus != GARTEFENConstants.FileDownloadStatus.DOWN_FINISH)
                    {
                        _txt_curFileNumber_value.Value += 1;
                    }
                    break;

                case MESSAGE_TYPE.UPDATE_UPLOAD_LIST_ITEM:  //진행상황 정보
                    temp_UpdateUploadPacket = GARTEFENConfigUtil.StringToObject<UpdateUploadFilePacket>(packet.MsgData);
                    temp_UpdateUpload_Item = _collection.GetItemAt(Convert.ToInt32(temp_UpdateUploadPacket.SelectedItemIndex));

                    // The row gets its status and transferred bytes at once. The file number
                    // becomes the index plus one, so index 2 shows 3, and the bar takes the
                    // truncated rate. Size, speed, time and percentage text wait for the timer.
                    temp_UpdateUpload_Item.FileUploadStatus = temp_UpdateUploadPacket.FileUploadStatus;
                    temp_UpdateUpload_Item.TransferedSize = temp_UpdateUploadPacket.TransfedUploadCurFileSize;

                    _txt_curFileNumber_value.Value = (temp_UpdateUploadPacket.SelectedItemIndex + 1);
                    _prg_progress_value.Value = (int)temp_UpdateUploadPacket.TransfedUploadTotalFileRate;
                    _transferredTotalSize = temp_UpdateUploadPacket.TransfedUploadTotalFileSize;
                    _currentTransferSpeed = temp_UpdateUploadPacket.TransfedUploadCurFileSpeed;

                    _remainingTime = temp_UpdateUploadPacket.RemainTimeUploadTotalFile;
                    _barProgress = (int)temp_UpdateUploadPacket.TransfedUploadTotalFileRate;

                    break;

                case MESSAGE_TYPE.UPDATE_DOWNLOAD_LIST_ITEM:  //진행상황 정보
                    temp_UpdateDownload = GARTEFENConfigUtil.StringToObject<UpdateDownloadFilePacket>(packet.MsgData);
                    temp_UpdateFileitem = _collection.GetItemAt(Convert.ToInt32(temp_UpdateDownload.SelectedItemIndex));

                    // Same as the upload update, except that the file number is left to
                    // START_DOWNLOAD_FILE.
                    temp_UpdateFileitem.FileDownloadStatus = temp_UpdateDownload.FileDownloadStatus;
                    temp_UpdateFileitem.TransferedSize = temp_UpdateDownload.TransfedDownloadCurFileSize;

                    _prg_progress_value.Value = (int)temp_UpdateDownload.TransfedDownloadTotalFileRate;
                    _transferredTotalSize = temp_UpdateDownload.TransfedDownloadTotalFileSize;
                    _currentTransferSpeed = temp_UpdateDownload.TransfedDownloadCurFileSpeed;

                    _remainingTime = temp_UpdateDownload.RemainTimeDownloadTotalFile;
                    _barProgress = (int)temp_UpdateDownload.TransfedDownloadTotalFileRate;

                    break;

                case MESSAGE_TYPE.FINISH_UPLOAD_FILE:       //파일 전송 종료를 알림. (하나의 파일업로드가 완료될 때 마다.)
                    temp_FinishUploadPacket = GARTEFENConfigUtil.StringToObject<FinishUploadFilePacket>(packet.MsgData);
                    temp_FinishUploadItem = _collection.GetItemAt(Convert.ToInt32(temp_FinishUploadPacket.SelectedItemIndex));
                    // Per-file completion: the row gets its final status and the complete label,
                    // and the totals are left as they are.
                    temp_FinishUploadItem.FileUploadStatus = temp_FinishUploadPacket.FileUploadStatus;
                    temp_FinishUploadItem[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_COMPLETE;

                    break;

                case MESSAGE_TYPE.FINISH_DOWNLOAD_FILE:    //파일 전송 종료를 알림. (하나의 파일다운로드가 완료될 때 마다.)
                    temp_FinishDownload = GARTEFENConfigUtil.StringToObject<FinishDownloadFilePacket>(packet.MsgData);
                    temp_FinishDownloadItem = _collection.GetItemAt(Convert.ToInt32(temp_FinishDownload.SelectedItemIndex));
                    temp_FinishDownloadItem.FileDownloadStatus = temp_FinishDownload.FileDownloadStatus;
                    temp_FinishDownloadItem[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_COMPLETE;

                    break;

                case MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE:
                case MESSAGE_TYPE.FINISH_DOWNLOAD_TOTALFILE:    //파일 전송 종료를 알림.
                    FinishTotalFilePacket temp_FinishTotalPacket = GARTEFENConfigUtil.StringToObject<FinishTotalFilePacket>(packet.MsgData);
                    if (!temp_FinishTotalPacket.isResponseResult)
                    {
                        //사용자 중지일 경우 진행상태 초기화
                        InitForContinueTransfer();
                    }

                    // The timer is stopped, so the last backing values are copied to the display
                    // once here.
                    _progressTimer.Stop();
                    _txt_transferredCurFile_value.Value = _transferredTotalSize;
                    _txt_curFileSpeed_value.Value = _currentTransferSpeed;
                    _txt_remainingTime_value.Value = _remainingTime;
                    _txt_total_value.Value = _barProgress;

                    // With auto-close, the button changes are queued together. The close event
                    // follows only when isResponseResult is true, so a run that ends with false
                    // stays open.
                    if (_isAutoClose)
                    {
                        this.Dispatcher.BeginInvoke(() =>
                            {
                                if (_isEnableTransferButton)
                                {
                                    btnTransfer.IsEnabled = false;
                                    btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                                }
                                btnCancelCloseMode.Content = LocaleResource.MONITOR_BTN_CLOSE;

                                if (temp_FinishTotalPacket.isResponseResult)
                                {
                                    FireOnCloseCancelWindowEvent();
                                }
                            });
                    }
                    else
                    {
                        // Without auto-close, the close event is raised only if the button was
                        // already in close mode before this message arrived.
                        this.Dispatcher.BeginInvoke(() => FinishTotalTransfer());

                        if (_isCloseMode)
                        {
                            this.Dispatcher.BeginInvoke(() => FireOnCloseCancelWindowEvent());
                        }
                    }
                    // Set in every case, after the branches above have read it, so the next
                    // cancel/close press raises the close event.
                    _isCloseMode = true;
                    break;

                case MESSAGE_TYPE.DELETE_LIST_ITEM:
                    temp_DeleteItemUploadGrid = GARTEFENConfigUtil.StringToObject<DeleteUploadGridItemPacket>(packet.MsgData);
                    // The index is a position in _collection; later items shift down by one.
                    _collection.RemoveAt(temp_DeleteItemUploadGrid.SelectedItemIndex);

                    break;

                case MESSAGE_TYPE.CLEAR_LIST_ITEM:
                    _collection.Clear();
                    break;

                case MESSAGE_TYPE.COMPLETE_CANCEL_UPLOADFILE:    //취소 완료에 대한 초기화값 처리
                    // After a cancel, progress is reset and the timer stops. For uploads, the
                    // reset already writes the displayed values.
                    InitForContinueTransfer();
                    _progressTimer.Stop();
                    break;

                case MESSAGE_TYPE.COMPLETE_CANCEL_DOWNLOADFILE:  //취소 완료에 대한 초기화값 처리
                    InitForContinueTransfer();
                    _progressTimer.Stop();

                    // The backing values just recomputed are copied to the display, because the
                    // timer no longer runs.
                    _txt_transferredCurFile_value.Value = _transferredTotalSize;
                    _txt_curFileSpeed_value.Value = _currentTransferSpeed;
                    _txt_remainingTime_value.Value = _remainingTime;
                    _txt_total_value.Value = _barProgress;

                    break;

                case MESSAGE_TYPE.ADD_UPLOAD_LIST_ITEM:     //업로드 리스트 등록

                    temp_AddItemPacket = GARTEFENConfigUtil.StringToObject<AddUploadGridItemPacket>(packet.MsgData);
                    temp_SenderFileItem = new GARTEFENFileItem();

                    // New upload rows start with an empty upload ID and URL, no streams, the
                    // status from the packet and the ready label. Download-only fields get fixed
                    // values.
                    temp_SenderFileItem.FileItemType = temp_AddItemPacket.FileItemType;
                    temp_SenderFileItem.Key = temp_AddItemPacket.Key;
                    temp_SenderFileItem.UploadedID = string.Empty;
                    temp_SenderFileItem.DownloadURL = string.Empty;
                    temp_SenderFileItem.FileName = temp_AddItemPacket.FileName;
                    temp_SenderFileItem.FileSize = temp_AddItemPacket.FileSize;
                    temp_SenderFileItem.UploadStream = null;
                    temp_SenderFileItem.DownloadStream = null;
                    temp_SenderFileItem.TransferedSize = temp_AddItemPacket.TransferedSize;
                    temp_SenderFileItem.FileUploadStatus = temp_AddItemPacket.FileUploadStatus;
                    temp_SenderFileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
                    temp_SenderFileItem.IsCheckedMultiDownloadItem = false;
                    temp_SenderFileItem.ToolTipFileName = string.Empty;
                    temp_SenderFileItem[GARTEFENConstants.DATAGRID_COLUMN_FILENAME] = temp_AddItemPacket.FileName;
                    temp_SenderFileItem[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_READY;  //준비완료

                    _collection.Add(temp_SenderFileItem);

                    // Count and total size grow with each row; for example, files of 100 and 250
                    // bytes give 2 files and 350.
                    _txt_totalFileCount_value.Value += 1;
                    _txt_totalFileSize_value.Value += temp_AddItemPacket.FileSize;

                    break;

                case MESSAGE_TYPE.ADD_DOWNLOAD_LIST_ITEM:             //다운로드 리스트 등록
                    temp_transferItemPacket = GARTEFENConfigUtil.StringToObject<AddDownloadGridItemPacket>(packet.MsgData);
                    temp_ReceiverFileItem = new GARTEFENFileItem();

                    temp_ReceiverFileItem.FileItemType = temp_transferItemPacket.FileItemType;
                    temp_ReceiverFileItem.Key = temp_transferItemPacket.Key;
                    temp_ReceiverFileItem.UploadedID = string.Empty;
                    temp_ReceiverFileItem.DownloadURL = temp_transferItemPacket.DownloadURL;
                    temp_ReceiverFileItem.FileName = temp_transferItemPacket.FileName;
                    temp_ReceiverFileItem.FileSize = temp_transferItemPacket.FileSize;
                    temp_ReceiverFileItem.UploadStream = null;              //업로드용 Stream은 사용하지 않음.
                    temp_ReceiverFileItem.DownloadStream = null;
                    temp_ReceiverFileItem.TransferedSize = temp_transferItemPacket.TransferedSize;
                    temp_ReceiverFileItem.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_READY;
                    temp_ReceiverFileItem.FileDownloadStatus = temp_transferItemPacket.FileDownloadStatus;
                    temp_ReceiverFileItem.IsCheckedMultiDownloadItem = false;
                    temp_ReceiverFileItem.ToolTipFileName = temp_transferItemPacket.szToolTipFileName;
                    temp_ReceiverFileItem[GARTEFENConstants.DATAGRID_COLUMN_FILENAME] = temp_transferItemPacket.FileName;
                    // A file already downloaded counts as done at once and shows the complete
                    // label.
                    if (temp_transferItemPacket.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH)  //DOWN_FINISH
                    {
                        _txt_curFileNumber_value.Value += 1;
                        temp_ReceiverFileItem[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_COMPLETE;    //완료
                    }
                    else
                    {
                        temp_ReceiverFileItem[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_READY;          //준비
                    }

                    // The overall transferred size and rate come from each add packet and
                    // overwrite the display, so the last row added sets them.
                    _txt_transferredCurFile_value.Value = temp_transferItemPacket.TransfedDownloadTotalFileSize;
                    _txt_total_value.Value = (int)temp_transferItemPacket.TransfedDownloadTotalFileRate;
                    _prg_progress_value.Value = (int)temp_transferItemPacket.TransfedDownloadTotalFileRate;

                    _collection.Add(temp_ReceiverFileItem);

                    _txt_totalFileCount_value.Value += 1;
                    _txt_totalFileSize_value.Value += temp_transferItemPacket.FileSize;

                    break;

                case MESSAGE_TYPE.COMPLETE_LOAD_TOTALFILE:
                    // Raising the ready event is queued. That event enables the buttons and lets
                    // the page start a transfer.
                    this.Dispatcher.BeginInvoke(() => FireReadyTransferEvent());
                    break;

                case MESSAGE_TYPE.OPEN_UPLOAD_LIST_ITEM:

                    temp_OpenPacketUploadGrid = GARTEFENConfigUtil.StringToObject<OpenFileUploadPacket>(packet.MsgData);
                    // Totals are replaced rather than added to, and progress is reset. The timer
                    // then starts, so from here the update messages reach the screen on each tick.
                    _txt_totalFileCount_value.Value = temp_OpenPacketUploadGrid.UploadTotalFileCount;
                    _txt_totalFileSize_value.Value = temp_OpenPacketUploadGrid.UploadTotalFileSize;

                    InitForContinueTransfer();
                    _progressTimer.Start();
                    break;

                case MESSAGE_TYPE.OPEN_DOWNLOAD_LIST_ITEM:

                    temp_OpenPacketDownloadGrid = GARTEFENConfigUtil.StringToObject<OpenFileDownloadPacket>(packet.MsgData);
                    // Same as the upload case, using the download totals.
                    _txt_totalFileCount_value.Value = temp_OpenPacketDownloadGrid.DownloadTotalFileCount;
                    _txt_totalFileSize_value.Value = temp_OpenPacketDownloadGrid.DownloadTotalFileSize;

                    InitForContinueTransfer();
                    _progressTimer.Start();
                    break;

                // These types, several of which this monitor sends itself, have no effect when
                // received.
                case MESSAGE_TYPE.MONITOR_LOAD_COMPLETE:
                case MESSAGE_TYPE.START_UPLOAD_TOTALFILE:
                case MESSAGE_TYPE.UPDATE_UPLOAD_FILE:
                case MESSAGE_TYPE.CLOSE_FILE_UPLOAD:
                case MESSAGE_TYPE.START_DOWNLOAD_TOTALFILE:
                case MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE:
                case MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 메시지 전송 실패시 창 닫기 이벤트를 발생시킨다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MsgSender_SendCompleted(object sender, SendCompletedEventArgs e)
        {
            // Only a failed send matters here, and it queues the close event; successful sends are
            // ignored.
            if (e.Error != null)
            {
                this.Dispatcher.BeginInvoke(() => FireOnCloseCancelWindowEvent());
            }
        }

        /// <summary>
        /// 전송, 취소 버튼의 사용 가능 상태를 설정한다.
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetButtonEnabled(bool isEnabled)
        {
            // Both buttons are switched together, and their text colour follows. Control_Loaded
            // uses this to keep both disabled until the ready event.
            if (isEnabled)
            {
                btnTransfer.IsEnabled = isEnabled;
                btnCancelCloseMode.IsEnabled = isEnabled;
                btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                btnCancelCloseMode.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
            }
            else
            {
                btnTransfer.IsEnabled = isEnabled;
                btnCancelCloseMode.IsEnabled = isEnabled;
                btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                btnCancelCloseMode.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
            }
        }

        /// <summary>
        /// Monitor 전송 완료상태로 수정
        /// </summary>
        private void FinishTotalTransfer()
        {
            // A transfer button that the page disabled is already disabled, so it is touched only
            // when the page allows it.
            if (_isEnableTransferButton)
            {
                btnTransfer.IsEnabled = false;
                btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
            }

            // The caller sets _isCloseMode, so the relabelled button raises the close event.
            btnCancelCloseMode.Content = LocaleResource.MONITOR_BTN_CLOSE;
        }

        /// <summary>
        /// 진행 상태와 목록의 상태를 초기화 한다.
        /// </summary>
        private void InitForContinueTransfer()
        {
            if (_isUploadMode)
            {
                // Uploads reset everything: every figure goes to zero, and each row goes back to
                // zero bytes and the ready label.
                _txt_curFileNumber_value.Value = 0;
                _txt_curFileSpeed_value.Value = 0;
                _txt_transferredCurFile_value.Value = 0;
                _txt_total_value.Value = 0;
                _prg_progress_value.Value = 0;
                _txt_remainingTime_value.Value = 0;

                foreach (GARTEFENFileItem item in _collection)
                {
                    item.TransferedSize = 0;
                    item[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_READY;
                }
            }
            else
            {
                // Downloads keep finished files: they count toward the file number and the
                // transferred size, while the rest go back to ready.
                _txt_curFileNumber_value.Value = 0;
                _txt_curFileSpeed_value.Value = 0;
                _txt_remainingTime_value.Value = 0;

                double transferredSize = 0;

                foreach (GARTEFENFileItem item in _collection)
                {
                    if (item.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH)
                    {
                        _txt_curFileNumber_value.Value += 1;
                        transferredSize += item.FileSize;
                    }
                    else
                    {
                        item.TransferedSize = 0;
                        item[GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE] = LocaleResource.DATAGRID_STS_READY;
                    }

                    // Size and percentages are rewritten on each pass, so the values after the
                    // last item stand. Example: a 400-byte total with finished files of 100 and 50
                    // gives 150, and 150*100/400 = 37.5, truncated to 37. With an empty list the
                    // loop never runs, and these values keep what they had.
                    _txt_transferredCurFile_value.Value = transferredSize;

                    // A total of zero would divide by zero, so both percentages are set to 0
                    // instead.
                    if (_txt_totalFileSize_value.Value != 0)
                    {
                        _txt_total_value.Value = (int)(transferredSize * 100 / _txt_totalFileSize_value.Value);
                        _prg_progress_value.Value = (int)(transferredSize * 100 / _txt_totalFileSize_value.Value);
                    }
                    else
                    {
                        _txt_total_value.Value = 0;
                        _prg_progress_value.Value = 0;
                    }
                }
            }

            // The backing fields follow the reset, so neither the timer nor a final copy shows the
            // earlier run's values again.
            _transferredTotalSize = _txt_transferredCurFile_value.Value;
            _currentTransferSpeed = 0;
            _remainingTime = 0;
            // _barProgress receives the same whole percent, so the next tick or final copy shows
            // the reset value.
            _barProgress = (int)_txt_total_value.Value;
        }

        private void DGColumnToolTip_Handler(object sender, DataGridRowEventArgs e)
        {
            // Runs for each row as the grid loads it; the tooltip goes on the name cell.
            TextBlock txtblock = GARTEFENDataGridPanel.GartefenDataGrid.Columns[0].GetCellContent(e.Row) as TextBlock;
            if (txtblock != null)
            {
                txtblock.UseLayoutRounding = true;

                string szToolTipString = string.Empty;
                // Uploads show the file name. Downloads use the separate tooltip name from the add
                // packet, which may be empty.
                if (_isUploadMode)
                {
                    szToolTipString = (e.Row.DataContext as GARTEFENFileItem).FileName;
                }
                else
                {
                    szToolTipString = (e.Row.DataContext as GARTEFENFileItem).ToolTipFileName;
                }

                // Empty text sets no tooltip.
                if (!String.IsNullOrEmpty(szToolTipString))
                {
                    ToolTipService.SetToolTip(txtblock, szToolTipString);
                }
            }
        }

        /// <summary>
        /// 세로 스크롤바 표시 여부에 따라 첫번째 컬럼의 폭을 조정한다.
        /// </summary>
        private void DataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // While a transfer runs, the widths are left alone.
            if (_isTransferring)
            {
                return;
            }

            // The scroll bar is looked up again on each pass; without one, nothing changes.
            _verticalScrollBar = GARTEFENConfigUtil.FindScrollBarInVisualTree(GARTEFENDataGridPanel.GartefenDataGrid, GARTEFENConstants.DATAGRID_INNER_SCROLLBAR_ID);
            if (_verticalScrollBar == null)
            {
                return;
            }

            if (_verticalScrollBar.Visibility == Visibility.Visible)
            {
                // LayoutUpdated fires again after this width change, so the flag makes the shrink
                // happen once per appearance of the bar. Example: 300 becomes 283, and later, when
                // the bar hides, 283 + 17 gives 300 again.
                if (!_isColumnAdjusted)
                {
                    DataGridColumn column = GARTEFENDataGridPanel.GartefenDataGrid.Columns[0];
                    double width = GARTEFENDataGridPanel.GartefenDataGrid.Columns[0].ActualWidth;
                    // Columns 17 units wide or narrower are not shrunk, and the flag stays false.
                    if (width > 17)
                    {
                        column.Width = new DataGridLength(width - 17);
                        _isColumnAdjusted = true;
                    }
                }
            }
            else if (_isColumnAdjusted)
            {
                DataGridColumn column = GARTEFENDataGridPanel.GartefenDataGrid.Columns[0];
                column.Width = new DataGridLength(GARTEFENDataGridPanel.GartefenDataGrid.Columns[0].ActualWidth + 17);
                _isColumnAdjusted = false;
            }
        }

        /// <summary>
        /// DataGrid 크기 변경시 컬럼 폭을 비율로 조정한다.
        /// </summary>
        private void HeaderColumn_Handler(object sender, SizeChangedEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;

            foreach (DataGridColumn column in grid.Columns)
            {
                // Only columns with a positive MinWidth that are already measured get a new width.
                // With a grid MinWidth, the share is column MinWidth over grid MinWidth: 50 of 200
                // on a 600-wide grid gives 150. Without a grid MinWidth, the value is read as a
                // percent: 55 on a 400-wide grid gives 220.
                if (column.MinWidth > 0 && column.ActualWidth > 0)
                {
                    column.Width = grid.MinWidth > 0
                        ? new DataGridLength(column.MinWidth / grid.MinWidth * grid.ActualWidth)
                        : new DataGridLength(column.MinWidth * grid.ActualWidth / 100);
                }
            }
        }

        #region Setter
        /// <summary>
        /// 대상 Event 명을 설정한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "EventPostfixName")]
        public string EventPostfixName
        {
            get
            {
                return _eventPostfixName;
            }

            set
            {
                // The value is trimmed, so " 2 " is stored as "2". Blank input keeps the earlier
                // postfix.
                string postfixName = value.Trim();
                if (!String.IsNullOrEmpty(postfixName))
                {
                    _eventPostfixName = postfixName;
                }
            }
        }

        /// <summary>
        /// Border Line을 설정한다.(전체항목)
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "VisibleBorderLine")]
        public bool VisibleBorderLine
        {
            set
            {
                _visibleBorderLine = value;

                // Only the border changes here. The matching body margin is 8 with a border and 9
                // without, so 1 + 8 = 0 + 9. SetControlCtrlPanel applies it on its next run, at
                // load, on resize or on a Visible*Panel change.
                if (_visibleBorderLine)
                {
                    BasicMonitorRootLine.BorderThickness = new Thickness(1);
                }
                else
                {
                    BasicMonitorRootLine.BorderThickness = new Thickness(0);
                }
            }

            get
            {
                return _visibleBorderLine;
            }
        }

        /// <summary>
        /// Title Panel 부분을 Visible 시킨다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "VisibleTitlePanel")]
        public bool VisibleTitlePanel
        {
            set
            {
                _isVisibleTitlePanel = value;
                // Re-lays out at once, because the grid height depends on which panels show.
                SetControlCtrlPanel();
            }

            get
            {
                return _isVisibleTitlePanel;
            }
        }

        /// <summary>
        /// Footer Panel 부분을 Visible 시킨다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "VisibleFooterPanel")]
        public bool VisibleFooterPanel
        {
            set
            {
                _isVisibleFooterPanel = value;
                // Same immediate re-layout as the title flag.
                SetControlCtrlPanel();
            }
            get
            {
                return _isVisibleFooterPanel;
            }
        }

        /// <summary>
        /// 전송 시작, 중지 Button Panel 부분을 Visible 시킨다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "VisibleButtonPanel")]
        public bool VisibleButtonPanel
        {
            set
            {
                _isVisibleButtonPanel = value;
                // Hiding the button row lets the grid take over its row and its 33 units of
                // height.
                SetControlCtrlPanel();
            }

            get
            {
                return _isVisibleButtonPanel;
            }
        }

        /// <summary>
        /// AutoWindowClose 의 기본 설정값을 설정 한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "CheckAutoCloseWindowButton")]
        public bool CheckAutoCloseWindowButton
        {
            get
            {
                // Reads the checkbox itself, not _isAutoClose.
                return chkAutoCloseWindow.IsChecked.Value;
            }

            set
            {
                // Changing IsChecked runs OnChecked or OnUnchecked, which also write the stored
                // setting. The stored value is read back at load, and it can replace a value set
                // before then.
                chkAutoCloseWindow.IsChecked = value;
            }
        }

        /// <summary>
        /// Transfer Button을 수행 가능 상태로 변경 한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "EnableTransferButton")]
        public bool EnableTransferButton
        {
            set
            {
                // The flag outlives this call. FireReadyTransferEvent applies it again, and
                // CancelOrCloseTransfer and the finish handlers touch the button only while it is
                // true.
                _isEnableTransferButton = value;

                // Both branches set IsEnabled to the value; they differ only in the text colour.
                if (_isEnableTransferButton)
                {
                    btnTransfer.IsEnabled = _isEnableTransferButton;
                    btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                }
                else
                {
                    btnTransfer.IsEnabled = _isEnableTransferButton;
                    btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                }
            }

            get
            {
                return _isEnableTransferButton;
            }
        }

        /// <summary>
        /// AutoWindowClose CheckBox 버튼을 수행 가능 상태로 변경 한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "EnableAutoCloseWindowButton")]
        public bool EnableAutoCloseWindowButton
        {
            set
            {
                _isEnableAutoCloseWindowButton = value;
                // Takes effect at once; no other code in the control changes the checkbox's
                // enabled state.
                chkAutoCloseWindow.IsEnabled = _isEnableAutoCloseWindowButton;
            }

            get
            {
                return _isEnableAutoCloseWindowButton;
            }
        }

        /// <summary>
        /// 닫기 버튼을 수행 가능 상태로 변경 한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "EnableCloseButton")]
        public bool EnableCloseButton
        {
            set
            {
                // Applied again by FireReadyTransferEvent. Apart from that and SetButtonEnabled,
                // no other code enables or disables the cancel/close button.
                _isEnableCloseButton = value;

                if (_isEnableCloseButton)
                {
                    btnCancelCloseMode.IsEnabled = _isEnableCloseButton;
                    btnCancelCloseMode.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                }
                else
                {
                    btnCancelCloseMode.IsEnabled = _isEnableCloseButton;
                    btnCancelCloseMode.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                }
            }

            get
            {
                return _isEnableCloseButton;
            }
        }

        /// <summary>
        /// 전송 버튼을 보이게 한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "VisibleTransferButton")]
        public bool VisibleTransferButton
        {
            set
            {
                _isVisibleTransferButton = value;

                // Collapsed rather than hidden, so the button gives up its space.
                if (_isVisibleTransferButton)
                {
                    btnTransfer.Visibility = Visibility.Visible;
                }
                else
                {
                    btnTransfer.Visibility = Visibility.Collapsed;
                }
            }

            get
            {
                return _isVisibleTransferButton;
            }
        }

        /// <summary>
        /// 닫기 버튼을 보이게 한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "VisibleCloseButton")]
        public bool VisibleCloseButton
        {
            set
            {
                _isVisibleCloseButton = value;

                if (_isVisibleCloseButton)
                {
                    btnCancelCloseMode.Visibility = Visibility.Visible;
                }
                else
                {
                    btnCancelCloseMode.Visibility = Visibility.Collapsed;
                }
            }

            get
            {
                return _isVisibleCloseButton;
            }
        }

        /// <summary>
        /// Window 닫기에 대한 CheckBox를 보이게 한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "VisibleAutoCloseWindowButton")]
        public bool VisibleAutoCloseWindowButton
        {
            set
            {
                _isVisibleAutoCloseWindowButton = value;

                if (_isVisibleAutoCloseWindowButton)
                {
                    chkAutoCloseWindow.Visibility = Visibility.Visible;
                }
                else
                {
                    chkAutoCloseWindow.Visibility = Visibility.Collapsed;
                }
            }
            get
            {
                return _isVisibleAutoCloseWindowButton;
            }
        }

        /// <summary>
        /// Title의 문자열을 설정한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "TitleText")]
        public string TitleText
        {
            set
            {
                // Set after load, this replaces the mode title from Init; set before load, Init
                // overwrites it.
                this.txtMonitorHeadTitle.Text = value;
            }
        }

        /// <summary>
        /// Footer의 문자열을 설정한다.
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "FooterText")]
        public string FooterText
        {
            set
            {
                this.txtNotice.Text = value;
            }
        }

       #endregion

        /// <summary>
        /// 패널 표시 여부와 창 크기에 따라 배치를 조정한다.
        /// </summary>
        private void SetControlCtrlPanel()
        {
            // Any exception, for instance from fewer row or column definitions than the indexes
            // used, is swallowed, and the layout stays as far as it got.
            try
            {
                double dataGridHeight;
                double buttonRowHeight;

                // The four body columns add up to 432 in each case. For the culture in
                // CURRENT_CULTURE_ENG they are 90+152+80+110 or 100+142+80+110 depending on mode,
                // and 70+182+70+110 otherwise.
                if (GARTEFENConstants.CURRENT_CULTURE_ENG.Equals(Thread.CurrentThread.CurrentCulture.Name.ToUpper()))
                {
                    if (_isUploadMode)
                    {
                        BasicMonitorBodyGrid.ColumnDefinitions[0].Width = new GridLength(90, GridUnitType.Pixel);
                        BasicMonitorBodyGrid.ColumnDefinitions[1].Width = new GridLength(152, GridUnitType.Pixel);
                        BasicMonitorBodyGrid.ColumnDefinitions[2].Width = new GridLength(80, GridUnitType.Pixel);
                        BasicMonitorBodyGrid.ColumnDefinitions[3].Width = new GridLength(110, GridUnitType.Pixel);
                    }
                    else
                    {
                        BasicMonitorBodyGrid.ColumnDefinitions[0].Width = new GridLength(100, GridUnitType.Pixel);
                        BasicMonitorBodyGrid.ColumnDefinitions[1].Width = new GridLength(142, GridUnitType.Pixel);
                        BasicMonitorBodyGrid.ColumnDefinitions[2].Width = new GridLength(80, GridUnitType.Pixel);
                        BasicMonitorBodyGrid.ColumnDefinitions[3].Width = new GridLength(110, GridUnitType.Pixel);
                    }
                    btnTransfer.Width = 100;
                }
                else
                {
                    BasicMonitorBodyGrid.ColumnDefinitions[0].Width = new GridLength(70, GridUnitType.Pixel);
                    BasicMonitorBodyGrid.ColumnDefinitions[1].Width = new GridLength(182, GridUnitType.Pixel);
                    BasicMonitorBodyGrid.ColumnDefinitions[2].Width = new GridLength(70, GridUnitType.Pixel);
                    BasicMonitorBodyGrid.ColumnDefinitions[3].Width = new GridLength(110, GridUnitType.Pixel);
                    btnTransfer.Width = 85;
                }

                if (_visibleBorderLine)
                {
                    BasicMonitorBodyGrid.Margin = new Thickness(8, 16, 8, 6);
                }
                else
                {
                    BasicMonitorBodyGrid.Margin = new Thickness(9, 17, 9, 7);
                }

                // The data grid takes whatever is left of the host height after fixed amounts: 108
                // as a base, plus 31 for the title panel, 21 for the footer and 33 for the button
                // row. Example: a 400-high host with all three shown gives 400 - 193 = 207.
                double contentHeight = Application.Current.Host.Content.ActualHeight;
                Grid.SetRowSpan(MonitorDataGridPanel, 1);

                // Every branch places the grid in row 5, and the buttons, when shown, in row 6.
                if (_isVisibleTitlePanel)
                {
                    BasicMonitorHeadPanel.Visibility = Visibility.Visible;

                    if (_isVisibleFooterPanel)
                    {
                        BasicMonitorTailPanel.Visibility = Visibility.Visible;

                        if (_isVisibleButtonPanel)
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Visible;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            Grid.SetRow(BasicMonitorButtonPanel, 6);
                            dataGridHeight = contentHeight - 193;
                            buttonRowHeight = 33;
                        }
                        else
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Collapsed;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            // When the button row is hidden, the grid spans it; the span is set
                            // back to 1 above whenever the panels are placed again.
                            Grid.SetRowSpan(MonitorDataGridPanel, 2);
                            dataGridHeight = contentHeight - 160;
                            buttonRowHeight = 0;
                        }
                    }
                    else
                    {
                        BasicMonitorTailPanel.Visibility = Visibility.Collapsed;

                        if (_isVisibleButtonPanel)
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Visible;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            Grid.SetRow(BasicMonitorButtonPanel, 6);
                            dataGridHeight = contentHeight - 172;
                            buttonRowHeight = 33;
                        }
                        else
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Collapsed;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            Grid.SetRowSpan(MonitorDataGridPanel, 2);
                            dataGridHeight = contentHeight - 139;
                            buttonRowHeight = 0;
                        }
                    }
                }
                else
                {
                    BasicMonitorHeadPanel.Visibility = Visibility.Collapsed;

                    if (_isVisibleFooterPanel)
                    {
                        BasicMonitorTailPanel.Visibility = Visibility.Visible;

                        if (_isVisibleButtonPanel)
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Visible;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            Grid.SetRow(BasicMonitorButtonPanel, 6);
                            dataGridHeight = contentHeight - 162;
                            buttonRowHeight = 33;
                        }
                        else
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Collapsed;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            Grid.SetRowSpan(MonitorDataGridPanel, 2);
                            dataGridHeight = contentHeight - 129;
                            buttonRowHeight = 0;
                        }
                    }
                    else
                    {
                        BasicMonitorTailPanel.Visibility = Visibility.Collapsed;

                        if (_isVisibleButtonPanel)
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Visible;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            Grid.SetRow(BasicMonitorButtonPanel, 6);
                            dataGridHeight = contentHeight - 141;
                            buttonRowHeight = 33;
                        }
                        else
                        {
                            BasicMonitorButtonPanel.Visibility = Visibility.Collapsed;
                            Grid.SetRow(MonitorDataGridPanel, 5);
                            Grid.SetRowSpan(MonitorDataGridPanel, 2);
                            dataGridHeight = contentHeight - 108;
                            buttonRowHeight = 0;
                        }
                    }
                }

                // Row 6 is 33 with the buttons and 0 without, and the grid control gets the same
                // height as its row.
                BasicMonitorBodyGrid.RowDefinitions[5].Height = new GridLength(dataGridHeight, GridUnitType.Pixel);
                BasicMonitorBodyGrid.RowDefinitions[6].Height = new GridLength(buttonRowHeight, GridUnitType.Pixel);
                GARTEFENDataGridPanel.Height = dataGridHeight;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Monitor Close 작업 수행.
        /// </summary>
        public void MonitorClose()
        {
            // Needs _localMessenger, so it expects Properties to have been set. Each -= uses a new
            // delegate for the same method, which matches the one that was attached.
            this.Loaded -= new RoutedEventHandler(Control_Loaded);

            // unsubscribe msg receiver and sender
            _localMessenger.MsgSender.SendCompleted -= new EventHandler<SendCompletedEventArgs>(MsgSender_SendCompleted);
            _localMessenger.MsgReceiver.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(MsgReceiver_MessageReceived);

            //  UnSubscribe Event Handler
            GARTEFENDataGridPanel.GartefenDataGrid.LoadingRow -= new EventHandler<DataGridRowEventArgs>(DGColumnToolTip_Handler);
            GARTEFENDataGridPanel.GartefenDataGrid.SizeChanged -= new SizeChangedEventHandler(HeaderColumn_Handler);
            GARTEFENDataGridPanel.GartefenDataGrid.LayoutUpdated -= new EventHandler(DataGrid_LayoutUpdated);
            Application.Current.Host.Content.Resized -= new EventHandler(Content_Resized);
            this.chkAutoCloseWindow.Checked -= new RoutedEventHandler(OnChecked);
            this.chkAutoCloseWindow.Unchecked -= new RoutedEventHandler(OnUnchecked);

            this.btnTransfer.Click -= new RoutedEventHandler(btnTransfer_Click);
            this.btnCancelCloseMode.Click -= new RoutedEventHandler(btnCancelClose_Click);
            this.btnMonitorHeadClose.Click -= new RoutedEventHandler(btnMonitorHeadClose_Click);

            _progressTimer.Tick -= ProgressTimer_Tick;
            _progressTimer.Stop();

            // With the timer and the message handlers detached, nothing shown here writes to
            // _collection or the timer any more, so both can be dropped.
            int count = _collection.Count;

            // Items are removed from the highest index downward, so the indexes still to be
            // removed don't shift.
            for (int i = count - 1; i > 0; i--)
            {
                _collection.RemoveAt(i);
            }

            _collection = null;
            _progressTimer = null;

            lock (this)
            {
                GC.Collect();

                GC.WaitForPendingFinalizers();
                // This second collection picks up objects whose finalizers ran in between.
                GC.Collect();
            }
        }
        #endregion
    }
}
