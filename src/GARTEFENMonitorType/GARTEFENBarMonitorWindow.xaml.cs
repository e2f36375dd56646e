/*
 * Shows a single progress bar for a batch upload or download that another control carries out, and
 * lets browser script drive it. Script sets Properties, which creates the local messenger and
 * sends a load-complete packet. Packets that come back are handled in OnMessageReceived. They
 * build the file list and set the total size and progress values that the bar and its text
 * display. Transfer, Cancel and Close send start or cancel packets back through the same
 * messenger, each posted with Dispatcher.BeginInvoke. Notifications go to a managed handler
 * attached to the scriptable event if there is one; otherwise they go to a global script function
 * whose name is EventPostfixName plus a suffix.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Threading;
using System.Windows.Messaging;
using TeldaLin.GARTEFENClasses;

namespace TeldaLin.GARTEFENMonitorType
{
    [ScriptableType]
    public partial class GARTEFENBarMonitorWindow : UserControl
    {
        /// <summary>
        /// Stays null until the Properties setter runs; CmdTransfer, CmdCancel (when busy) and
        /// CmdClose return without sending anything while it is null.
        /// </summary>
        GARTEFENLocalMessenger localMessenger;                          //로컬 메신저

        /// <summary>
        /// Holds one GARTEFENFileItem per ADD_*_LIST_ITEM packet. Update, finish and delete packets
        /// address items by position in this collection, so its order must match the sender's list.
        /// </summary>
        GARTEFENSortableCollection monitorListItems;                    //전송 리스트 아이템
        /// <summary>
        /// Set false by CmdTransfer, and true by a sent cancel or a total-finish packet. It starts
        /// false, so a Cancel before any Transfer sends a cancel packet rather than closing.
        /// </summary>
        bool isIdle;                                                //전송 상태
        /// <summary>
        /// Chooses the mode for every branch below: the registered script name, the title, the
        /// packet types sent and how ReloadProgressObject resets progress.
        /// </summary>
        bool isUploadMonitor;
        /// <summary>
        /// DataContext of prgProgressBar, set in InitProgressObject; handlers write its Value
        /// instead of touching the control.
        /// </summary>
        GARTEFENDoubleValue progressBarRate;
        /// <summary>
        /// DataContext of txtProgressBar. During a run it is written from pendingProgressText by
        /// the timer, and directly on load, reset and finish.
        /// </summary>
        GARTEFENStringValue progressText;

        /// <summary>
        /// Besides the border thickness, it picks the progress grid margin in InitResizeObject.
        /// </summary>
        bool isRootBorderLine;                                      //윈도우창 전체 보더의 표시
        /// <summary>
        /// Decides in InitResizeObject whether the head panel is visible and whether 31 is taken
        /// off the body height.
        /// </summary>
        bool isTitlePanel;                                          //윈도우 타이틀바 표시
        /// <summary>
        /// Summed from ADD_DOWNLOAD_LIST_ITEM sizes and replaced outright by the total in an
        /// OPEN_*_LIST_ITEM packet; CLEAR_LIST_ITEM does not reset it.
        /// </summary>
        double nTotalFileSize;
        /// <summary>
        /// Zeroed in InitProgressObject and only recomputed by the download branch of
        /// ReloadProgressObject; live updates use the totals carried in each packet instead.
        /// </summary>
        double nTransfedTotalFileSize;
        double nTransfedTotalFileRate;

        /// <summary>
        /// Prefix for the fallback script function names. Until EventPostfixName is set it is null,
        /// and string.Format then yields names such as "_OnError".
        /// </summary>
        string eventPostfixName;
        /// <summary>
        /// Latest progress text built by update packets. The displayed text changes only when the
        /// timer copies it or a finish or cancel path flushes it.
        /// </summary>
        string pendingProgressText;
        /// <summary>
        /// Created in the constructor and given its interval and Tick handler in Loaded.
        /// OPEN_*_LIST_ITEM packets start it; finish, cancel completion and MonitorClose stop it.
        /// </summary>
        DispatcherTimer statusTimer;

        /// <summary>isUploadMonitor true: upload monitor ("bar"), false: download monitor ("barmonitoronly").</summary>
        public GARTEFENBarMonitorWindow(bool isUpload)
        {
            // Must run before registration: script may call setters such as VisibleBorderLine
            // straight away, and those touch the named XAML elements.
            InitializeComponent();

            isUploadMonitor = isUpload;
            monitorListItems = new GARTEFENSortableCollection();
            progressBarRate = new GARTEFENDoubleValue();
            progressText = new GARTEFENStringValue();
            statusTimer = new DispatcherTimer();

            // Script finds this object under a different registered name for each mode, so page
            // script must use the name that matches the monitor kind.
            if (isUploadMonitor)
            {
                HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMONITOR, this);
            }
            else
            {
                HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMONITOR, this);
            }

            // Sizing, bindings and the timer wait for Loaded because InitResizeObject reads the
            // host content's actual size.
            this.Loaded += new RoutedEventHandler(MonitorWindow_Loaded);
        }

        #region Part
        /// <summary>
        /// Guards InitializeComponent so the XAML is loaded and the fields are looked up only once.
        /// </summary>
        private bool _contentLoaded;
        internal Border BarMonitorRootLine;
        internal StackPanel BarMonitorRoot;
        internal Grid BarMonitorHeadPanel;
        internal StackPanel BarMonitorHeadTitlePanel;
        internal TextBlock txtMonitorHeadTitle;
        internal Border BarMonitorHeadCloseBorder;
        internal GARTEFENImageButton btnMonitorHeadClose;
        internal Grid BarMonitorBodyPanel;
        internal Border BarMonitorBodyBorder;
        internal Grid BarMonitorBodyProgressGrid;
        internal ProgressBar prgProgressBar;
        internal TextBlock txtProgressBar;

        /// <summary>
        /// Loads the XAML and fetches each named element with FindName. A name missing from the
        /// markup leaves its field null, and an element of another type makes the cast throw.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/TeldaLin;component/GARTEFENMonitorType/GARTEFENBarMonitorWindow.xaml", System.UriKind.Relative));
            this.BarMonitorRootLine = ((System.Windows.Controls.Border)(this.FindName("BarMonitorRootLine")));
            this.BarMonitorRoot = ((System.Windows.Controls.StackPanel)(this.FindName("BarMonitorRoot")));
            this.BarMonitorHeadPanel = ((System.Windows.Controls.Grid)(this.FindName("BarMonitorHeadPanel")));
            this.BarMonitorHeadTitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("BarMonitorHeadTitlePanel")));
            this.txtMonitorHeadTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtMonitorHeadTitle")));
            this.BarMonitorHeadCloseBorder = ((System.Windows.Controls.Border)(this.FindName("BarMonitorHeadCloseBorder")));
            this.btnMonitorHeadClose = ((TeldaLin.GARTEFENClasses.GARTEFENImageButton)(this.FindName("btnMonitorHeadClose")));
            this.BarMonitorBodyPanel = ((System.Windows.Controls.Grid)(this.FindName("BarMonitorBodyPanel")));
            this.BarMonitorBodyBorder = ((System.Windows.Controls.Border)(this.FindName("BarMonitorBodyBorder")));
            this.BarMonitorBodyProgressGrid = ((System.Windows.Controls.Grid)(this.FindName("BarMonitorBodyProgressGrid")));
            this.prgProgressBar = ((System.Windows.Controls.ProgressBar)(this.FindName("prgProgressBar")));
            this.txtProgressBar = ((System.Windows.Controls.TextBlock)(this.FindName("txtProgressBar")));
        }
        #endregion

        #region ONREADYTRANSFER
        /// <summary>
        /// Visible to script as OnReadyTransfer. A handler attached here takes precedence over the
        /// window-level function.
        /// </summary>
        [ScriptableMember(ScriptAlias = "OnReadyTransfer")]
        public event EventHandler OnReadyTransfer;

        /// <summary>
        /// Raised, via the dispatcher, when COMPLETE_LOAD_TOTALFILE arrives. A managed handler is
        /// called if attached; otherwise a global script function is called with no arguments.
        /// Failures are reported through FireOnErrorEvent with ERROR_CODE_001.
        /// </summary>
        private void FireOnReadyTransferEvent()
        {
            try
            {
                if (this.OnReadyTransfer != null)
                {
                    this.OnReadyTransfer(this, new EventArgs());
                }
                else
                {
                    // With EventPostfixName "upload", for example, this looks up the global
                    // "upload_OnReadyTransfer".
                    string functionName = string.Format("{0}_OnReadyTransfer", eventPostfixName);
                    if (HtmlPage.Window.GetProperty(functionName) != null)
                    {                        
                        // The property is read a second time and cast to ScriptObject so that
                        // InvokeSelf can call it as a function.
                        ScriptObject eventMethod = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                        eventMethod.InvokeSelf();
                    }
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(TeldaLin.Resources.LocaleResource.ERROR_CODE_001, ex.Message, ex.StackTrace);
            }
        }
        #endregion ONREADYTRANSFER

        #region ONCLOSEWINDOW
        ///<summary> MonitorWindow 창을 닫을 때 발생되는 이벤트 핸들러 입니다.</summary>
        [ScriptableMember(ScriptAlias = "OnCloseWindow")]
        public event EventHandler OnCloseWindow;

        /// <summary>
        /// Raised by CmdClose, by CmdCancel when idle, after a total-finish packet, and after a
        /// failed send. It uses the same handler-or-script-function rule as the other events,
        /// reporting failures with ERROR_CODE_002.
        /// </summary>
        private void FireOnCloseWindowEvent()
        {
            try
            {
                if (this.OnCloseWindow != null)
                {
                    this.OnCloseWindow(this, new EventArgs());
                }
                else
                {
                    string functionName = string.Format("{0}_OnCloseWindow", eventPostfixName);
                    if (HtmlPage.Window.GetProperty(functionName) != null)
                    {                        
                        ScriptObject eventMethod = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                        eventMethod.InvokeSelf();
                    }
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(TeldaLin.Resources.LocaleResource.ERROR_CODE_002, ex.Message, ex.StackTrace);
            }
        }
        #endregion ONCLOSEWINDOW

        #region ONERROR
        /// <summary>
        /// Visible to script as OnError. Its arguments carry the code, message and detail strings
        /// passed to FireOnErrorEvent.
        /// </summary>
        [ScriptableMember(ScriptAlias = "OnError")]
        public event EventHandler<ErrorEventArgs> OnError;

        /// <summary>에러 발생시 클라이언트에게 이벤트를 보냅니다.</summary>
        public void FireOnErrorEvent(string szErrorCodeArgs, string szErrorMessageArgs, string szErrorDetailMessageArgs)
        {
            try
            {
                if (this.OnError == null)
                {
                    string functionName = string.Format("{0}_OnError", eventPostfixName);
                    if (HtmlPage.Window.GetProperty(functionName) != null)
                    {
                        ScriptObject eventMethod = (ScriptObject)HtmlPage.Window.GetProperty(functionName);
                        eventMethod.InvokeSelf(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs);
                    }
                }
                else
                {
                    this.OnError(this, new ErrorEventArgs(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs));
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack; an error while reporting an error leaves this
                // method.
                throw;
            }
        }
        #endregion ONERROR

        #region EVENT및 UITHEME
        ///<summary>Window Loaded(Page.xaml Window Loaded)</summary>
        private void MonitorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeComponentResource();
            InitAttachEvent();
            InitProgressObject();
            InitResizeObject();

            // Only configures the timer; it does not tick until an OPEN_*_LIST_ITEM packet starts
            // it.
            statusTimer.Interval = TimeSpan.FromSeconds(0.2);
            statusTimer.Tick += new EventHandler(OnStatusTimerTick);
            
            System.Windows.Browser.HtmlPage.Plugin.Focus();
            // Re-runs the layout calculation whenever the plug-in area changes size.
            Application.Current.Host.Content.Resized += OnResized;
        }

        /// <summary>
        /// Copies the buffered text into the bound value at each 0.2-second tick.
        /// </summary>
        void OnStatusTimerTick(object sender, EventArgs e)
        {
            progressText.Value = pendingProgressText;
        }

        ///<summary>UI Resource를 설정합니다.</summary>
        private void InitializeComponentResource()
        {
            // The culture name is upper-cased before comparing, so the constants must be
            // upper-case to match. Any culture that matches none of the three gets the Verdana,
            // Arial list.
            if (string.Equals(System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToUpper(), GARTEFENConstants.CURRENT_CULTURE_KOR))
            {
                this.FontFamily = new FontFamily("맑은 고딕, 돋움");
            }
            else if (string.Equals(System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToUpper(), GARTEFENConstants.LCID.LCID_ZH_TW))
            {
                this.FontFamily = new FontFamily("MingLiu-ExtB, MingLiu-ExtB");
            }
            else if (string.Equals(System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToUpper(), GARTEFENConstants.CURRENT_CULTURE_JPN))
            {
                this.FontFamily = new FontFamily("Meiryo,メイリオ, MS UI Gothic");
            }
            else
            {
                this.FontFamily = new FontFamily("Verdana, Arial");
            }
        }

        /// <summary>
        /// Only the header close button is wired here; MonitorClose removes the same handler.
        /// </summary>
        private void InitAttachEvent()
        {
            btnMonitorHeadClose.Click += new RoutedEventHandler(OnMonitorHeadClose);
        }

        private void OnMonitorHeadClose(object sender, RoutedEventArgs e)
        {
            // The header close button behaves exactly like the scriptable Close.
            CmdClose();
        }            

        ///<summary>리사이즈 시 백그라운드 images 크기를 조절합니다.</summary>
        void OnResized(object sender, EventArgs e)
        {
            InitResizeObject();
        }

        ///<summary>리사이즈 시 백그라운드 images 크기를 조절합니다.</summary>
        private void InitResizeObject()
        {
            // Example: title shown, host 100 high, body border margins 0 and border line off. The
            // body then gets 100 - 31 = 69, and the bar gets 69 - (0 + 20 + 20 + 2) = 27. Any
            // exception is swallowed, leaving the previous sizes.
            try
            {
                if (isRootBorderLine)
                {
                    // With the 1-pixel root border shown, each margin is one pixel smaller, so the
                    // bar's size from the formulas below changes by 2 in each direction.
                    BarMonitorBodyProgressGrid.Margin = new Thickness(9, 19, 9, 19);
                }
                else
                {
                    BarMonitorBodyProgressGrid.Margin = new Thickness(10, 20, 10, 20);
                }

                if (isTitlePanel)
                {
                    BarMonitorHeadPanel.Visibility = Visibility.Visible;
                    // The body takes the host height less 31 when the head panel is visible, and
                    // the full height when it is collapsed.
                    BarMonitorBodyPanel.Height = Application.Current.Host.Content.ActualHeight - 31;
                    BarMonitorBodyPanel.Width = Application.Current.Host.Content.ActualWidth;
                }
                else
                {
                    BarMonitorHeadPanel.Visibility = Visibility.Collapsed;
                    BarMonitorBodyPanel.Height = Application.Current.Host.Content.ActualHeight;
                    BarMonitorBodyPanel.Width = Application.Current.Host.Content.ActualWidth;
                }

                // Both bar dimensions subtract the border and grid margins on both sides plus 2
                // from the body size computed above.
                prgProgressBar.Height = BarMonitorBodyPanel.Height - (BarMonitorBodyBorder.Margin.Top + BarMonitorBodyBorder.Margin.Bottom + BarMonitorBodyProgressGrid.Margin.Top + BarMonitorBodyProgressGrid.Margin.Bottom + 2);
                prgProgressBar.Width = BarMonitorBodyPanel.Width - (BarMonitorBodyBorder.Margin.Left + BarMonitorBodyBorder.Margin.Right + BarMonitorBodyProgressGrid.Margin.Left + BarMonitorBodyProgressGrid.Margin.Right + 2);
            }
            catch (Exception)
            {

            }
        }

        ///<summary>Progress 초기값을 설정합니다.</summary>
        private void InitProgressObject()
        {
            prgProgressBar.DataContext = progressBarRate;
            txtProgressBar.DataContext = progressText;

            nTransfedTotalFileSize = 0;
            nTransfedTotalFileRate = 0;
            progressBarRate.Value = 0;
            progressText.Value = string.Format("{0} KB / {1} KB / {2}%", 0, 0, 0);

            if (isUploadMonitor)
            {
                txtMonitorHeadTitle.Text = TeldaLin.Resources.LocaleResource.MONITOR_TXT_UPLOAD_TITLE;
            }
            else
            {
                txtMonitorHeadTitle.Text = TeldaLin.Resources.LocaleResource.MONITOR_TXT_DOWNLOAD_TITLE;
            }
        }

        ///<summary>전송 목록을 기준으로 Progress 값을 다시 계산합니다.</summary>
        private void ReloadProgressObject()
        {
            if (isUploadMonitor)
            {
                progressBarRate.Value = 0;
                progressText.Value = string.Format("{0} KB / {1} KB / {2}%", 0, nTotalFileSize, 0);

                foreach (GARTEFENFileItem fileItem in monitorListItems)
                {
                    fileItem.TransferedSize = 0;
                }
            }
            else
            {
                nTransfedTotalFileSize = 0;

                foreach (GARTEFENFileItem fileItem in monitorListItems)
                {
                    if (fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH)
                    {
                        nTransfedTotalFileSize += fileItem.FileSize;
                    }
                    else
                    {
                        fileItem.TransferedSize = 0;
                    }
                }

                // A zero total gives 0% instead of dividing by zero.
                nTransfedTotalFileRate = nTotalFileSize > 0 ? nTransfedTotalFileSize * 100 / nTotalFileSize : 0;

                progressBarRate.Value = nTransfedTotalFileRate;
                // The percentage is truncated, so 49.9 shows as 49; N1 keeps one decimal and uses
                // the current culture's group separator, so 1234.5 can show as "1,234.5".
                progressText.Value = string.Format("{0} KB / {1} KB / {2}%", string.Format("{0:N1}", nTransfedTotalFileSize), string.Format("{0:N1}", nTotalFileSize), (int)nTransfedTotalFileRate);
            }
            // The pending status follows the reset, so no later copy brings back an earlier run's text.
            pendingProgressText = progressText.Value;
        }
        #endregion EVENT및UITHEME

        #region 데이타전송
        ///<summary>전송하기(Download/Upload)</summary>
        [ScriptableMember(ScriptAlias = "Transfer")]
        public void Transfer()
        {
            // Visible to script as Transfer; the work happens in CmdTransfer.
            CmdTransfer();
        }
        ///<summary>CmdTransfer(Download/Upload)</summary>
        private void CmdTransfer()
        {
            // Without a messenger nothing is sent and isIdle is left unchanged.
            try
            {
                if (localMessenger == null)
                {
                    return;
                }

                if (isUploadMonitor)
                {
                    GARTEFENMessagePacket sendPacket = localMessenger.CreateMessagePacket(MESSAGE_TYPE.START_UPLOAD_TOTALFILE, String.Empty);
                    // The packet is built now but sent later on the dispatcher; the closure
                    // captures sendPacket.
                    Dispatcher.BeginInvoke(delegate() { localMessenger.SendMessagePacket(sendPacket); });
                }
                else
                {
                    GARTEFENMessagePacket sendPacket = localMessenger.CreateMessagePacket(MESSAGE_TYPE.START_DOWNLOAD_TOTALFILE, String.Empty);
                    Dispatcher.BeginInvoke(delegate() { localMessenger.SendMessagePacket(sendPacket); });
                }

                // isIdle turns false as soon as the send is queued, before it has actually gone
                // out.
                isIdle = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion 데이타전송

        #region 취소하기
        ///<summary>전송취소하기(Download/Upload)</summary>
        [ScriptableMember(ScriptAlias = "Cancel")]
        public void Cancel()
        {
            // Visible to script as Cancel; the work happens in CmdCancel.
            CmdCancel();
        }

        /// <summary>전송을 취소하고, 대기 상태이면 모니터 창을 닫습니다.</summary>
        private void CmdCancel()
        {                        
            // When idle, only the close event is raised and no packet is sent. When busy, the
            // mode's cancel packet is queued and the state flips to idle without waiting for
            // COMPLETE_CANCEL_*.
            try
            {
                if (isIdle)
                {
                    FireOnCloseWindowEvent();
                }
                else
                {
                    if (localMessenger == null)
                    {
                        // A busy monitor without a messenger sends nothing and stays busy.
                        return;
                    }

                    if (isUploadMonitor)
                    {
                        GARTEFENMessagePacket cancelPacket = localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE, String.Empty);
                        Dispatcher.BeginInvoke(delegate() { localMessenger.SendMessagePacket(cancelPacket); });
                    }
                    else
                    {
                        GARTEFENMessagePacket cancelPacket = localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE, String.Empty);
                        Dispatcher.BeginInvoke(delegate() { localMessenger.SendMessagePacket(cancelPacket); });
                    }

                    // Because of this, a second Cancel raises the close event instead of sending
                    // another cancel.
                    isIdle = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion 취소하기

        #region 닫기하기
        ///<summary>닫기 이벤트</summary>
        [ScriptableMember(ScriptAlias = "Close")]
        public void Close()
        {
            // Visible to script as Close; the work happens in CmdClose.
            CmdClose();
        }
        /// <summary>모니터 창을 닫습니다.</summary>
        private void CmdClose()
        {            
            // Unlike CmdCancel, this sends a cancel packet whether or not the monitor is idle,
            // then raises the close event. Without a messenger, neither happens.
            try
            {
                if (localMessenger == null)
                {
                    return;
                }

                GARTEFENMessagePacket cancelPacket = null;
                if (isUploadMonitor)
                {
                    cancelPacket = localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE, String.Empty);                        
                }
                else
                {
                    cancelPacket = localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE, String.Empty);
                }

                // The send is queued while FireOnCloseWindowEvent runs at once, so script receives
                // the close notification before the cancel packet goes out.
                Dispatcher.BeginInvoke(delegate() { localMessenger.SendMessagePacket(cancelPacket); });

                FireOnCloseWindowEvent();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion 닫기하기

        /// <summary>전송 클래스의 초기 설정을 합니다.</summary>
        [ScriptableMember(ScriptAlias = "Properties")]
        public String Properties
        {
            // Write-only from script; there is no getter to read the configuration back.
            set
            {
                // The setter is the only way to create the messenger. The value is deserialized as
                // a GARTEFENPropertiesPacket, and setting it again creates a new messenger.
                SetProperties(GARTEFENConfigUtil.StringToObject<GARTEFENPropertiesPacket>(value));
            }
        }

        /// <summary>전송 클래스의 초기 설정을 합니다.</summary>
        private void SetProperties(GARTEFENPropertiesPacket propPacket)
        {
            // Builds the messenger from the packet's send and receive IDs, subscribes to send
            // completion and incoming messages, and queues a MONITOR_LOAD_COMPLETE packet. A
            // COMPLETE_LOAD_TOTALFILE packet arriving later is what raises OnReadyTransfer.
            try
            {
                // Setting Properties again replaces this field; handlers attached to the earlier
                // messenger are not detached here.
                localMessenger = new GARTEFENLocalMessenger(propPacket.SendLocalMessengerID, propPacket.RecvLocalMessengerID);
                localMessenger.MsgSender.SendCompleted += new EventHandler<SendCompletedEventArgs>(OnSendComplete);                
                localMessenger.MsgReceiver.MessageReceived += new EventHandler<MessageReceivedEventArgs>(OnMessageReceived);

                CompleteLoadMonitorPacket completePacket = new CompleteLoadMonitorPacket();
                GARTEFENMessagePacket sendPacket;

                // Sets the packet's isRequestCompleteLoadTotalFilePacket flag to true before it is
                // serialized into the message data.
                completePacket.isRequestCompleteLoadTotalFilePacket = true;
                sendPacket = localMessenger.CreateMessagePacket(MESSAGE_TYPE.MONITOR_LOAD_COMPLETE, GARTEFENConfigUtil.ObjectToString<CompleteLoadMonitorPacket>(completePacket));
                Dispatcher.BeginInvoke(delegate() { localMessenger.SendMessagePacket(sendPacket); });
            }
            catch (Exception ex)
            {
                // Any failure, including a null packet from deserialization, is reported as
                // ERROR_CODE_003 rather than thrown to script.
                FireOnErrorEvent(TeldaLin.Resources.LocaleResource.ERROR_CODE_003, ex.Message, ex.StackTrace);
            }                       
        }

        /// <summary>다운로드/업로드 컨트롤과 커뮤니케이션을 합니다.</summary>        
        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Empty messages are dropped before deserializing.
            if (String.IsNullOrEmpty(e.Message))
            {
                return;
            }

            // The envelope carries a type and MsgData, which is itself a serialized packet
            // deserialized per case below.
            GARTEFENMessagePacket recvPacket = GARTEFENConfigUtil.StringToObject<GARTEFENMessagePacket>(e.Message);

            switch (recvPacket.MsgType)
            {
                #region Multi
                // The upload item's size is not added to nTotalFileSize; the upload total comes
                // only from OPEN_UPLOAD_LIST_ITEM.
                case MESSAGE_TYPE.ADD_UPLOAD_LIST_ITEM:
                {
                    AddUploadGridItemPacket addUploadItemPacket = GARTEFENConfigUtil.StringToObject<AddUploadGridItemPacket>(recvPacket.MsgData);

                    GARTEFENFileItem fileItem = new GARTEFENFileItem();
                    fileItem.FileItemType = addUploadItemPacket.FileItemType;
                    fileItem.Key = addUploadItemPacket.Key;
                    fileItem.UploadedID = String.Empty;
                    fileItem.DownloadURL = String.Empty;
                    fileItem.FileName = addUploadItemPacket.FileName;
                    fileItem.FileSize = addUploadItemPacket.FileSize;
                    fileItem.UploadStream = null;
                    fileItem.DownloadStream = null;
                    fileItem.TransferedSize = addUploadItemPacket.TransferedSize;
                    fileItem.FileUploadStatus = addUploadItemPacket.FileUploadStatus;
                    // Upload items get a fixed DOWN_UNCHECKEDREADY download status, as download
                    // items get UP_READY below.
                    fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
                    fileItem.IsCheckedMultiDownloadItem = false;
                    fileItem.ToolTipFileName = String.Empty;

                    monitorListItems.Add(fileItem);
                }
                break;
                // Each download item adds its size to the running total and immediately shows the
                // packet's cumulative progress. For example, a total of 200 plus a 50 KB item
                // gives "… / 250.0 KB / …".
                case MESSAGE_TYPE.ADD_DOWNLOAD_LIST_ITEM:
                {                    
                    AddDownloadGridItemPacket addDownloadItemPacket = GARTEFENConfigUtil.StringToObject<AddDownloadGridItemPacket>(recvPacket.MsgData);

                    GARTEFENFileItem fileItem = new GARTEFENFileItem();
                    fileItem.FileItemType = addDownloadItemPacket.FileItemType;
                    fileItem.Key = addDownloadItemPacket.Key;
                    fileItem.UploadedID = String.Empty;
                    fileItem.DownloadURL = addDownloadItemPacket.DownloadURL;
                    fileItem.FileName = addDownloadItemPacket.FileName;
                    fileItem.FileSize = addDownloadItemPacket.FileSize;
                    fileItem.UploadStream = null;
                    fileItem.DownloadStream = null;
                    fileItem.TransferedSize = addDownloadItemPacket.TransferedSize;
                    fileItem.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_READY;
                    fileItem.FileDownloadStatus = addDownloadItemPacket.FileDownloadStatus;                    
                    fileItem.IsCheckedMultiDownloadItem = false;
                    fileItem.ToolTipFileName = addDownloadItemPacket.szToolTipFileName;

                    monitorListItems.Add(fileItem);
                    nTotalFileSize += addDownloadItemPacket.FileSize;

                    // This path writes the bound text directly instead of buffering it in
                    // pendingProgressText.
                    progressBarRate.Value = addDownloadItemPacket.TransfedDownloadTotalFileRate;
                    progressText.Value = string.Format("{0} KB / {1} KB / {2}%", (addDownloadItemPacket.TransfedDownloadTotalFileSize).ToString("N1"), nTotalFileSize.ToString("N1"), (int)(addDownloadItemPacket.TransfedDownloadTotalFileRate));
                }
                break;
                case MESSAGE_TYPE.START_UPLOAD_FILE:
                {
                    StartUploadFilePacket startUploadPacket = GARTEFENConfigUtil.StringToObject<StartUploadFilePacket>(recvPacket.MsgData);
                }
                break;
                case MESSAGE_TYPE.START_DOWNLOAD_FILE:
                {
                    StartDownloadFilePacket startDownloadPacket = GARTEFENConfigUtil.StringToObject<StartDownloadFilePacket>(recvPacket.MsgData);
                }
                break;
                case MESSAGE_TYPE.UPDATE_UPLOAD_FILE:
                {
                }
                break;
                // Updates the item at the sent index. The bar changes immediately, but the text is
                // only buffered for the next timer tick.
                case MESSAGE_TYPE.UPDATE_UPLOAD_LIST_ITEM:
                {
                    UpdateUploadFilePacket updateUploadPacket = GARTEFENConfigUtil.StringToObject<UpdateUploadFilePacket>(recvPacket.MsgData);
                    GARTEFENFileItem fileItem = monitorListItems.GetItemAt(Convert.ToInt32(updateUploadPacket.SelectedItemIndex));
                    fileItem.TransferedSize = updateUploadPacket.TransfedUploadCurFileSize;
                    fileItem.FileUploadStatus = updateUploadPacket.FileUploadStatus;

                    progressBarRate.Value = updateUploadPacket.TransfedUploadTotalFileRate;
                    // "0.#" drops a trailing zero, so 12.34 becomes "12.3" and 12 becomes "12";
                    // the download branch uses N1 and always shows one decimal.
                    pendingProgressText = string.Format("{0} KB / {1} KB / {2}%", string.Format("{0:0.#}", updateUploadPacket.TransfedUploadTotalFileSize), string.Format("{0:0.#}", nTotalFileSize), (int)updateUploadPacket.TransfedUploadTotalFileRate);
                }
                break;
                // Same as the upload update, but with the download status and N1 formatting, so 12
                // shows as "12.0".
                case MESSAGE_TYPE.UPDATE_DOWNLOAD_LIST_ITEM:
                {
                    UpdateDownloadFilePacket updateDownloadPacket = GARTEFENConfigUtil.StringToObject<UpdateDownloadFilePacket>(recvPacket.MsgData);
                    GARTEFENFileItem fileItem = monitorListItems.GetItemAt(Convert.ToInt32(updateDownloadPacket.SelectedItemIndex));
                    fileItem.TransferedSize = updateDownloadPacket.TransfedDownloadCurFileSize;
                    fileItem.FileDownloadStatus = updateDownloadPacket.FileDownloadStatus;

                    progressBarRate.Value = updateDownloadPacket.TransfedDownloadTotalFileRate;                    
                    pendingProgressText = string.Format("{0} KB / {1} KB / {2}%", (updateDownloadPacket.TransfedDownloadTotalFileSize).ToString("N1"), (nTotalFileSize).ToString("N1"), (int)(updateDownloadPacket.TransfedDownloadTotalFileRate));
                }
                break;
                // Only the item's status changes; the bar and text keep the last update's values.
                case MESSAGE_TYPE.FINISH_UPLOAD_FILE:
                {
                    FinishUploadFilePacket finishUploadPacket = GARTEFENConfigUtil.StringToObject<FinishUploadFilePacket>(recvPacket.MsgData);
                    GARTEFENFileItem fileItem = monitorListItems.GetItemAt(Convert.ToInt32(finishUploadPacket.SelectedItemIndex));
                    fileItem.FileUploadStatus = finishUploadPacket.FileUploadStatus;
                }
                break;
                case MESSAGE_TYPE.FINISH_DOWNLOAD_FILE:
                {
                    FinishDownloadFilePacket finishDownloadPacket = GARTEFENConfigUtil.StringToObject<FinishDownloadFilePacket>(recvPacket.MsgData);
                    GARTEFENFileItem fileItem = monitorListItems.GetItemAt(Convert.ToInt32(finishDownloadPacket.SelectedItemIndex));

                    fileItem.FileDownloadStatus = finishDownloadPacket.FileDownloadStatus;
                }
                break;
                // Replaces the total with the packet's value, resets progress, and starts the
                // timer. Because ReloadProgressObject also resets pendingProgressText, the first
                // tick shows the reset text.
                case MESSAGE_TYPE.OPEN_UPLOAD_LIST_ITEM:
                {
                    OpenFileUploadPacket openUploadItemPacket = GARTEFENConfigUtil.StringToObject<OpenFileUploadPacket>(recvPacket.MsgData);

                    nTotalFileSize = openUploadItemPacket.UploadTotalFileSize;

                    ReloadProgressObject();
                    statusTimer.Start();
                }
                break;
                // Same as the upload open, using the download total. The download reset keeps the
                // sizes of items already finished.
                case MESSAGE_TYPE.OPEN_DOWNLOAD_LIST_ITEM:
                {
                    OpenFileDownloadPacket openDownloadItemPacket = GARTEFENConfigUtil.StringToObject<OpenFileDownloadPacket>(recvPacket.MsgData);

                    nTotalFileSize = openDownloadItemPacket.DownloadTotalFileSize;

                    ReloadProgressObject();
                    statusTimer.Start();
                }
                break;
                    #endregion Multi

                #region ETC
                // Both directions finish the same way. A failed result resets progress first. The
                // monitor then becomes idle, the timer stops, the last buffered text is flushed so
                // an update that arrived between ticks is still shown, and the close event is
                // posted.
                case MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE:
                case MESSAGE_TYPE.FINISH_DOWNLOAD_TOTALFILE:
                {
                    FinishTotalFilePacket finishTotalFilePacket = GARTEFENConfigUtil.StringToObject<FinishTotalFilePacket>(recvPacket.MsgData);

                    if (!finishTotalFilePacket.isResponseResult)
                    {
                        ReloadProgressObject();
                    }

                    isIdle = true;
                    statusTimer.Stop();
                    progressText.Value = pendingProgressText;
                    Dispatcher.BeginInvoke(delegate() { FireOnCloseWindowEvent(); });
                }
                break;
                case MESSAGE_TYPE.CLOSE_FILE_UPLOAD:
                {

                }
                break;
                // Empties the list but leaves nTotalFileSize and the displayed progress as they
                // are.
                case MESSAGE_TYPE.CLEAR_LIST_ITEM:
                {
                    monitorListItems.Clear();
                }
                break;
                // Removing an item shifts later items down by one, so later index-based packets
                // must use the new positions.
                case MESSAGE_TYPE.DELETE_LIST_ITEM:
                {
                    DeleteUploadGridItemPacket deleteUploadItemPacket = GARTEFENConfigUtil.StringToObject<DeleteUploadGridItemPacket>(recvPacket.MsgData);
                    monitorListItems.RemoveAt(deleteUploadItemPacket.SelectedItemIndex);
                }
                break;
                case MESSAGE_TYPE.START_UPLOAD_TOTALFILE:
                {
                }
                break;
                case MESSAGE_TYPE.START_DOWNLOAD_TOTALFILE:
                {
                }
                break;

                //취소 이벤트를 컨트롤러가 수신 받으면 초기값으로 변경합니다.
                case MESSAGE_TYPE.COMPLETE_CANCEL_UPLOADFILE:
                {
                    // Resets progress after the controller confirms the cancel and stops the
                    // timer; the reset also sets pendingProgressText to the same text.
                    ReloadProgressObject();
                    statusTimer.Stop();
                }
                break;
                case MESSAGE_TYPE.COMPLETE_CANCEL_DOWNLOADFILE:
                {
                    // Resets progress after the controller confirms the cancel, stops the timer,
                    // and writes the buffered text to the bound value.
                    ReloadProgressObject();
                    statusTimer.Stop();
                    progressText.Value = pendingProgressText;
                }
                break;

                case MESSAGE_TYPE.COMPLETE_LOAD_TOTALFILE:
                {
                    // Raises OnReadyTransfer through the dispatcher rather than inside the receive
                    // handler.
                    Dispatcher.BeginInvoke(delegate() { FireOnReadyTransferEvent(); });
                }
                break;                
                #endregion ETC
                // Message types without a case are ignored.
                default:
                    break;
            }
        }

        /// <summary>전송 프로세스가 끝난 이벤트를 수신 받습니다.</summary>        
        private void OnSendComplete(object sender, SendCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Dispatcher.BeginInvoke(delegate() { FireOnCloseWindowEvent(); });
            }
        }

        /// <summary>스크립트 이벤트 함수 이름의 접두어를 설정합니다.</summary>
        [ScriptableMember(ScriptAlias = "EventPostfixName")]
        public string EventPostfixName
        {
            // Returns null until a non-blank value has been set.
            get
            {
                return eventPostfixName;
            }
            set
            {
                // The value is trimmed first, so " upload " is stored as "upload". An empty or
                // all-space value leaves the previous prefix in place.
                string postfixName = value.Trim();
                if (!string.IsNullOrEmpty(postfixName))
                {
                    eventPostfixName = postfixName;
                }
            }
        }

        /// <summary>윈도우창 전체 보더의 표시 여부를 설정합니다.</summary>
        [ScriptableMember(ScriptAlias = "VisibleBorderLine")]
        public bool VisibleBorderLine
        {
            get
            {
                return isRootBorderLine;
            }
            // The thickness changes at once, but the matching 9/10 margin is only applied the next
            // time InitResizeObject runs: on Loaded, on a resize, or when VisibleTitlePanel is
            // set.
            set
            {
                isRootBorderLine = value;
                if (isRootBorderLine)
                {
                    BarMonitorRootLine.BorderThickness = new Thickness(1);
                }
                else
                {
                    BarMonitorRootLine.BorderThickness = new Thickness(0);
                }
            }
        }

        /// <summary>윈도우 타이틀바 표시 여부를 설정합니다.</summary>
        [ScriptableMember(ScriptAlias = "VisibleTitlePanel")]
        public bool VisibleTitlePanel
        {
            get
            {
                return isTitlePanel;
            }
            // Re-runs the layout at once so the head panel and body height follow the new setting.
            set
            {
                isTitlePanel = value;
                InitResizeObject();
            }
        }

        /// <summary>윈도우 타이틀을 설정합니다.</summary>
        [ScriptableMember(ScriptAlias = "TitleText")]
        public string TitleText
        {
            // Write-only. A value set before Loaded is overwritten when InitProgressObject puts in
            // the localized title.
            set
            {
                txtMonitorHeadTitle.Text = value;
            }
        }

        /// <summary>모니터 창의 이벤트와 리소스를 해제합니다.</summary>
        public void MonitorClose()
        {
            // Removal with a new delegate works because delegates with the same target and method
            // compare equal.
            this.Loaded -= new RoutedEventHandler(MonitorWindow_Loaded);
            localMessenger.MsgSender.SendCompleted -= new EventHandler<SendCompletedEventArgs>(OnSendComplete);
            localMessenger.MsgReceiver.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(OnMessageReceived);
            Application.Current.Host.Content.Resized -= OnResized;
            btnMonitorHeadClose.Click -= new RoutedEventHandler(OnMonitorHeadClose);
            statusTimer.Tick -= new EventHandler(OnStatusTimerTick);
            statusTimer.Stop();

            // Removes items from the end downward, so each removal leaves the indices still to be
            // removed unchanged.
            for (int index = monitorListItems.Count - 1; index > 0; index--)
            {
                monitorListItems.RemoveAt(index);
            }

            monitorListItems = null;
            statusTimer = null;

            lock (this)
            {
                // Collect, wait for finalizers, then collect again, so objects kept alive only
                // until their finalizers ran can be reclaimed by the second pass.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
    }
}
