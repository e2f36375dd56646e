/*
 * Shows the progress of an upload or a download that another Silverlight instance carries out, and
 * lets page script start, cancel or close that transfer through local messaging. The constructor
 * registers the control as a scriptable object, and the Loaded handler sets up layout, bindings
 * and the refresh timer. Page script must then set Properties, which creates the messenger; until
 * that happens Transfer, Cancel and Close do nothing. Incoming messages update a file list, bound
 * value objects and buffered fields that a 0.2 second timer copies to the screen. Events go to
 * managed handlers when any are attached, otherwise to page JavaScript functions whose names end
 * in EventPostfixName.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Messaging;
using TeldaLin.GARTEFENClasses;
using TeldaLin.Resources;
using System.Windows.Threading;
using System.Threading;

namespace TeldaLin.GARTEFENMonitorType
{
    // HTML Object
    // =========================================================
    [ScriptableType]
    public partial class GARTEFENSimpleMonitorWindow : UserControl
    {
        /// <summary>
        /// Set only by MonitorProperties and cleared by MonitorClose; every send path checks it for
        /// null first.
        /// </summary>
        private GARTEFENLocalMessenger obj_Messanger;
        /// <summary>
        /// Mirror of the transfer queue, built from ADD_* messages; UPDATE_* and FINISH_* messages
        /// address items in it by index.
        /// </summary>
        private GARTEFENSortableCollection fileList;
        /// <summary>
        /// Decides the scriptable name, the title, the message types sent and how
        /// ResetTransferInformation treats progress.
        /// </summary>
        private bool bl_IsUploadMonitorType;
        /// <summary>
        /// Set by a finish message or a sent cancel and cleared by StartTransfer; when true, Cancel
        /// only raises the close event.
        /// </summary>
        private bool bl_IsTransferFinished;
        private bool bl_VisibleBorderLine;
        private bool bl_VisibleTitlePanel;
        /// <summary>
        /// Suffix for page function names such as JF_OnErrorEvent_&lt;postfix&gt;; stays null until
        /// EventPostfixName gets a non-blank value.
        /// </summary>
        private string szHTMLEventPostfixName;
        /// <summary>
        /// These four buffered values are written on every UPDATE_* message but reach the screen
        /// only on a timer tick or at finish and cancel.
        /// </summary>
        private double md_TransferedTotalSize;
        private double md_RemainingTime;
        private double md_TransferSpeed;
        private string ms_InforMessage;
        /// <summary>
        /// Runs only between an OPEN_* message and a finish or cancel message.
        /// </summary>
        private DispatcherTimer refreshTimer;
        /// <summary>
        /// Value objects that SetWindowControlResource hands to display elements as DataContext;
        /// the handlers change their Value and never the elements' text.
        /// </summary>
        private GARTEFENStringValue f_CurrentName;
        private GARTEFENDoubleValue f_CurrentfileCount;
        private GARTEFENDoubleValue f_TotalFileCount;
        private GARTEFENDoubleValue f_transferSpeed;
        private GARTEFENDoubleValue f_transferedLength;
        private GARTEFENDoubleValue f_totalLength;
        private GARTEFENDoubleValue f_TransferTotalFileRate;
        private GARTEFENDoubleValue f_remainingTime;
        private GARTEFENStringValue f_InforMessage;

        /// <summary>
        /// InitializeComponent has to run first so the named elements exist; layout work waits for
        /// Loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GARTEFENSimpleMonitorWindow(bool isUploadMonitorType)
        {
            InitializeComponent();

            // true: upload monitor ("simple"), false: download monitor ("simplemonitoronly").
            bl_IsUploadMonitorType = isUploadMonitorType;
            // Every value object is created here, before any binding or message can touch it.
            fileList = new GARTEFENSortableCollection();
            refreshTimer = new DispatcherTimer();
            f_CurrentName = new GARTEFENStringValue();
            f_CurrentfileCount = new GARTEFENDoubleValue();
            f_TotalFileCount = new GARTEFENDoubleValue();
            f_transferSpeed = new GARTEFENDoubleValue();
            f_transferedLength = new GARTEFENDoubleValue();
            f_totalLength = new GARTEFENDoubleValue();
            f_TransferTotalFileRate = new GARTEFENDoubleValue();
            f_remainingTime = new GARTEFENDoubleValue();
            f_InforMessage = new GARTEFENStringValue();

            // Upload and download monitors register under different names, so both can sit on one
            // page.
            if (bl_IsUploadMonitorType)
            {
                HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_UPLOADMONITOR, this);
            }
            else
            {
                HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMONITOR, this);
            }

            // Layout depends on the host content and locale, so it is deferred to the Loaded
            // event.
            Loaded += new RoutedEventHandler(InitialLayout);
        }

        #region Part
        /// <summary>
        /// Guards InitializeComponent so a second call is a no-op.
        /// </summary>
        private bool _contentLoaded;
        internal Border SimpleMonitorRootLine;
        internal StackPanel SimpleMonitorRoot;
        internal Grid SimpleMonitorHeadPanel;
        internal StackPanel SimplerMonitorHeadTitlePanel;
        internal TextBlock txtMonitorHeadTitle;
        internal Border SimpleMonitorHeadCloseBorder;
        internal GARTEFENImageButton btnMonitorHeadClose;
        internal Grid SimpleMonitorBodyPanel;
        internal Border SimpleMonitorBodyInnerBorder;
        internal Grid SimpleMonitorBodyGrid;
        internal TextBlock txtCurrentFileTitle;
        internal TextBlock txtCurrentFileValue;
        internal TextBlock txtIndexOpenBrachet;
        internal TextBlock txtCurrentFileIndex;
        internal TextBlock txtIndexSlash;
        internal TextBlock txtTotalFileCount;
        internal TextBlock txtIndexCloseBrachet;
        internal TextBlock txtTransferSpeedTitle;
        internal TextBlock txtTransferSpeedValue;
        internal TextBlock txtTransferredTitle;
        internal TextBlock txtTransferredFileSize;
        internal TextBlock txtTotalFileSize;
        internal TextBlock txtRemainingTimeTitle;
        internal TextBlock txtRemainingTimeValue;
        internal Grid SimpleMonitorBodyProgressGrid;
        internal ProgressBar prgProgressBar;
        internal TextBlock txtProgressBar;

        /// <summary>
        /// Loads the XAML once and resolves each named element into its field by name and type.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/TeldaLin;component/GARTEFENMonitorType/GARTEFENSimpleMonitorWindow.xaml", System.UriKind.Relative));
            this.SimpleMonitorRootLine = ((System.Windows.Controls.Border)(this.FindName("SimpleMonitorRootLine")));
            this.SimpleMonitorRoot = ((System.Windows.Controls.StackPanel)(this.FindName("SimpleMonitorRoot")));
            this.SimpleMonitorHeadPanel = ((System.Windows.Controls.Grid)(this.FindName("SimpleMonitorHeadPanel")));
            this.SimplerMonitorHeadTitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("SimplerMonitorHeadTitlePanel")));
            this.txtMonitorHeadTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtMonitorHeadTitle")));
            this.SimpleMonitorHeadCloseBorder = ((System.Windows.Controls.Border)(this.FindName("SimpleMonitorHeadCloseBorder")));
            this.btnMonitorHeadClose = ((TeldaLin.GARTEFENClasses.GARTEFENImageButton)(this.FindName("btnMonitorHeadClose")));
            this.SimpleMonitorBodyPanel = ((System.Windows.Controls.Grid)(this.FindName("SimpleMonitorBodyPanel")));
            this.SimpleMonitorBodyInnerBorder = ((System.Windows.Controls.Border)(this.FindName("SimpleMonitorBodyInnerBorder")));
            this.SimpleMonitorBodyGrid = ((System.Windows.Controls.Grid)(this.FindName("SimpleMonitorBodyGrid")));
            this.txtCurrentFileTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtCurrentFileTitle")));
            this.txtCurrentFileValue = ((System.Windows.Controls.TextBlock)(this.FindName("txtCurrentFileValue")));
            this.txtIndexOpenBrachet = ((System.Windows.Controls.TextBlock)(this.FindName("txtIndexOpenBrachet")));
            this.txtCurrentFileIndex = ((System.Windows.Controls.TextBlock)(this.FindName("txtCurrentFileIndex")));
            this.txtIndexSlash = ((System.Windows.Controls.TextBlock)(this.FindName("txtIndexSlash")));
            this.txtTotalFileCount = ((System.Windows.Controls.TextBlock)(this.FindName("txtTotalFileCount")));
            this.txtIndexCloseBrachet = ((System.Windows.Controls.TextBlock)(this.FindName("txtIndexCloseBrachet")));
            this.txtTransferSpeedTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferSpeedTitle")));
            this.txtTransferSpeedValue = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferSpeedValue")));
            this.txtTransferredTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferredTitle")));
            this.txtTransferredFileSize = ((System.Windows.Controls.TextBlock)(this.FindName("txtTransferredFileSize")));
            this.txtTotalFileSize = ((System.Windows.Controls.TextBlock)(this.FindName("txtTotalFileSize")));
            this.txtRemainingTimeTitle = ((System.Windows.Controls.TextBlock)(this.FindName("txtRemainingTimeTitle")));
            this.txtRemainingTimeValue = ((System.Windows.Controls.TextBlock)(this.FindName("txtRemainingTimeValue")));
            this.SimpleMonitorBodyProgressGrid = ((System.Windows.Controls.Grid)(this.FindName("SimpleMonitorBodyProgressGrid")));
            this.prgProgressBar = ((System.Windows.Controls.ProgressBar)(this.FindName("prgProgressBar")));
            this.txtProgressBar = ((System.Windows.Controls.TextBlock)(this.FindName("txtProgressBar")));
        }
        #endregion

        /// <summary>
        /// When any managed handler is attached, it takes the place of the page JavaScript
        /// callback.
        /// </summary>
        [ScriptableMember(ScriptAlias = "OnReadyTransfer")]
        public event EventHandler OnReadyTransfer;

        /// <summary>
        /// Raises ready either to managed handlers or to a page function; both paths never run
        /// together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FireOnReadyTransferEvent()
        {
            try
            {
                if (OnReadyTransfer != null)
                {
                    OnReadyTransfer(this, new EventArgs());
                    return;
                }

                // With postfix "A1" the name is JF_OnReadyTransferEvent_A1; with no postfix set
                // the name ends in a bare underscore.
                var szHTMLEventFuncName = string.Format("{0}_{1}", "JF_OnReadyTransferEvent", EventPostfixName);
                // A missing window property gives null and no call; a property that is not a
                // script object fails the cast and goes to the catch.
                ScriptObject scrpObj = (ScriptObject)HtmlPage.Window.GetProperty(szHTMLEventFuncName);
                if (scrpObj != null)
                    scrpObj.InvokeSelf();
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by a managed handler, is reported through the
                // error event.
                FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_SYSTEM_EXCEPTION, ex.Message, ex.StackTrace);
            }
        }

        [ScriptableMember(ScriptAlias = "OnCloseWindow")]
        public event EventHandler OnCloseWindow;

        /// <summary>
        /// Same dispatch rule as the ready event: managed handlers first, otherwise
        /// JF_OnCloseWindowEvent_&lt;postfix&gt;.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FireOnCloseWindowEvent()
        {
            try
            {
                if (OnCloseWindow != null)
                {
                    OnCloseWindow(this, new EventArgs());
                    return;
                }

                var szHTMLEventFuncName = string.Format("{0}_{1}", "JF_OnCloseWindowEvent", EventPostfixName);
                var scrpObj = (ScriptObject)HtmlPage.Window.GetProperty(szHTMLEventFuncName);
                if (scrpObj != null)
                    scrpObj.InvokeSelf();
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_SYSTEM_EXCEPTION, ex.Message, ex.StackTrace);
            }
        }

        [ScriptableMember(ScriptAlias = "OnError")]
		public event EventHandler<ErrorEventArgs> OnError;

		/// <summary>
		/// Public so other code can report errors; the three strings are passed as separate
		/// arguments to the page function.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void FireOnErrorEvent(string szErrorCodeArgs, string szErrorMessageArgs, string szErrorDetailMessageArgs)
        {
            try
			{
				// The test runs the other way round from the other events, but the rule is the
				// same: managed handlers win over the page function.
				if (OnError == null)
				{
					var szHTMLEventFuncName = string.Format("{0}_{1}", "JF_OnErrorEvent", EventPostfixName);
					ScriptObject scrpObj = (ScriptObject)HtmlPage.Window.GetProperty(szHTMLEventFuncName);
					if (scrpObj != null)
						scrpObj.InvokeSelf(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs);

					return;
				}

				OnError(this, new ErrorEventArgs(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs));
			}
			catch (Exception ex)
			{
				// Failures here are thrown on to the caller, so an error in error reporting can
				// escape from the catch blocks that call this method.
				throw ex;
			}
        }

        #region # 01-01. 사용자 페이지 로딩 이벤트, TotalProgressBar 초기화
        // =========================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitialLayout(object sender, RoutedEventArgs e)
        {
            // Order matters: InitializeWindow sets bl_VisibleTitlePanel to true before
            // SetRootLayoutSize reads it, and values are reset before they are bound.
            SetLocaleFont();
            RegisterWindowButtonActions();
            InitializeWindow();
            SetWindowControlResource();
            SetRootLayoutSize();

            // 0.2 seconds gives at most five screen refreshes per second, however often update
            // messages arrive.
            refreshTimer.Interval = TimeSpan.FromSeconds(0.2);
            refreshTimer.Tick += new EventHandler(RefreshTimer_Tick);
            // Gives the plug-in keyboard focus once it has loaded.
            HtmlPage.Plugin.Focus();

            // HTML Size정보를 얻어오기 위하여.
            Application.Current.Host.Content.Resized += new EventHandler(onResized);
        }

        /// <summary>
        /// Copies the buffered values into the bound objects; the progress rate is not here because
        /// update messages write it directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            f_transferedLength.Value = md_TransferedTotalSize;
            f_transferSpeed.Value = md_TransferSpeed;
            f_remainingTime.Value = md_RemainingTime;
            f_InforMessage.Value = ms_InforMessage;
        }

        /// <summary>
        /// The culture name is upper-cased before comparison, so "tr-TR" matches "TR-TR"; any other
        /// culture, Japanese included, gets Tahoma.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLocaleFont()
        {
            // 사용자의 Locale정보에 따라서 폰트 설정
            // [주의] 잘못 정보를 등록하면 서비스 Crash가 발생할 수 있음.
            // 잘못된 폰트이름 정보, 존재하지 않는 폰트 정보 기입할 경우.
            if (Thread.CurrentThread.CurrentCulture.Name.ToUpper().Equals("TR-TR"))
            {
                base.FontFamily = new FontFamily("Arial");
                return;
            }

            if (Thread.CurrentThread.CurrentCulture.Name.ToUpper().Equals("RU-RU"))
            {
                base.FontFamily = new FontFamily("Tahoma");
                return;
            }

            if (Thread.CurrentThread.CurrentCulture.Name.ToUpper().Equals("KO-KR"))
            {
                base.FontFamily = new FontFamily("돋움");
                return;
            }

            // Fallback for every culture not matched above.
            base.FontFamily = new FontFamily("Tahoma");
        }

		/// <summary>
		/// The size of the host is not read; a resize only reapplies the fixed widths and margins.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void onResized(object sender, System.EventArgs e)
		{
			SetRootLayoutSize();
		}

		/// <summary>
		/// Called once from InitialLayout; MonitorClose removes this handler again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RegisterWindowButtonActions()
		{
			// 모니터 창의 닫기 버튼 이벤트 핸들러 등록
			btnMonitorHeadClose.Click += new RoutedEventHandler(btnMonitorHeadClose_Click);
		}

		/// <summary>
		/// Each display element gets one value object as its DataContext, so later handlers only
		/// need to set Value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetWindowControlResource()
		{
			txtCurrentFileValue.DataContext = f_CurrentName;
			txtCurrentFileIndex.DataContext = f_CurrentfileCount;
			txtTotalFileCount.DataContext = f_TotalFileCount;
			// 실시간 전송 속도
			txtTransferSpeedValue.DataContext = f_transferSpeed;
			txtTransferredFileSize.DataContext = f_transferedLength;
			txtTotalFileSize.DataContext = f_totalLength;
			txtRemainingTimeValue.DataContext = f_remainingTime;
			// 전송 진행율
			prgProgressBar.DataContext = f_TransferTotalFileRate;
			txtProgressBar.DataContext = f_InforMessage;
			// The information message starts with zeros in its three placeholders; the same format
			// string is used for uploads and downloads.
			f_InforMessage.Value = string.Format(TeldaLin.Resources.LocaleResource.MONITOR_TXT_DOWNLOAD_INFORMSG, 0, 0, 0);
		}

        /// <summary>
        /// Called from InitialLayout, on host resize and by the VisibleBorderLine and
        /// VisibleTitlePanel setters, so it must stay safe to repeat.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRootLayoutSize()
        {
            // Any exception, such as the grid having fewer than four columns, is swallowed and
            // leaves the layout partly applied.
            try
            {
                // Border관련 Padding을 설정.
                if (bl_VisibleBorderLine)
                    SimpleMonitorBodyInnerBorder.Margin = new Thickness(4, 4, 6, 6);
                else
                    SimpleMonitorBodyInnerBorder.Margin = new Thickness(5);

                // Collapsed takes the header out of layout, so the body moves up rather than
                // leaving a gap.
                if (bl_VisibleTitlePanel)
                    SimpleMonitorHeadPanel.Visibility = Visibility.Visible;
                else
                    SimpleMonitorHeadPanel.Visibility = Visibility.Collapsed;

                // Japanese gets wider label columns; the upper-cased name is compared, so "ja-JP"
                // matches.
                if ("JA-JP".Equals(System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToUpper()))
                {
                    prgProgressBar.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    if (bl_IsUploadMonitorType)
                    {
                        // Each of the three width sets adds up to 406 pixels: 90+181+75+60,
                        // 100+171+75+60 and 60+226+60+60, so only the split between columns
                        // changes.
                        SimpleMonitorBodyGrid.ColumnDefinitions[0].Width = new System.Windows.GridLength(90, System.Windows.GridUnitType.Pixel);
                        SimpleMonitorBodyGrid.ColumnDefinitions[1].Width = new System.Windows.GridLength(181, System.Windows.GridUnitType.Pixel);
                        SimpleMonitorBodyGrid.ColumnDefinitions[2].Width = new System.Windows.GridLength(75, System.Windows.GridUnitType.Pixel);
                        SimpleMonitorBodyGrid.ColumnDefinitions[3].Width = new System.Windows.GridLength(60, System.Windows.GridUnitType.Pixel);
                    }
                    else
                    {
                        SimpleMonitorBodyGrid.ColumnDefinitions[0].Width = new System.Windows.GridLength(100, System.Windows.GridUnitType.Pixel);
                        SimpleMonitorBodyGrid.ColumnDefinitions[1].Width = new System.Windows.GridLength(171, System.Windows.GridUnitType.Pixel);
                        SimpleMonitorBodyGrid.ColumnDefinitions[2].Width = new System.Windows.GridLength(75, System.Windows.GridUnitType.Pixel);
                        SimpleMonitorBodyGrid.ColumnDefinitions[3].Width = new System.Windows.GridLength(60, System.Windows.GridUnitType.Pixel);
                    }
                    return;
                }

                // Every culture other than Japanese uses these widths and top-aligned progress
                // bar.
                prgProgressBar.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                SimpleMonitorBodyGrid.ColumnDefinitions[0].Width = new System.Windows.GridLength(60, System.Windows.GridUnitType.Pixel);
                SimpleMonitorBodyGrid.ColumnDefinitions[1].Width = new System.Windows.GridLength(226, System.Windows.GridUnitType.Pixel);
                SimpleMonitorBodyGrid.ColumnDefinitions[2].Width = new System.Windows.GridLength(60, System.Windows.GridUnitType.Pixel);
                SimpleMonitorBodyGrid.ColumnDefinitions[3].Width = new System.Windows.GridLength(60, System.Windows.GridUnitType.Pixel);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears all counters and buffers; it runs on Loaded, so anything set on the values before
        /// that is lost.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeWindow()
        {
            md_TransferedTotalSize = 0;
            md_RemainingTime = 0;
            md_TransferSpeed = 0;
            // Shows the title panel by default; this overwrites a VisibleTitlePanel value given
            // before Loaded.
            bl_VisibleTitlePanel = true;
            ms_InforMessage = string.Empty;
            f_CurrentName.Value = string.Empty;
            f_CurrentfileCount.Value = 0;
            f_TotalFileCount.Value = 0;
            f_transferSpeed.Value = 0;
            f_transferedLength.Value = 0;
            f_totalLength.Value = 0;
            f_TransferTotalFileRate.Value = 0;
            f_remainingTime.Value = 0;

            // A TitleText set before Loaded is replaced here by the localized title.
            if (bl_IsUploadMonitorType)
                txtMonitorHeadTitle.Text = TeldaLin.Resources.LocaleResource.MONITOR_TXT_UPLOAD_TITLE;
            else
                txtMonitorHeadTitle.Text = TeldaLin.Resources.LocaleResource.MONITOR_TXT_DOWNLOAD_TITLE;
        }

        /// <summary>
        /// The header close button goes the same way as the scriptable Close method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnMonitorHeadClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMonitorWindow();
        }
        #endregion

        #region # 01. Property 정보 구조체 Deserialize(JSON) = MonitorProperties
        // =========================================================
        [ScriptableMember(ScriptAlias = "Properties")]
        public string Properties
        {
            // Write-only from script; the string is turned into a GARTEFENPropertiesPacket and
            // applied at once.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                MonitorProperties(GARTEFENConfigUtil.StringToObject<GARTEFENPropertiesPacket>(value));
            }
        }

        /// <summary>
        /// Handlers are attached before the first send, so a reply to the load-complete packet
        /// cannot arrive unseen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonitorProperties(GARTEFENPropertiesPacket stProperties)
        {
            try
            {
                // The send and receive IDs name the two local messaging channels shared with the
                // transferring instance.
                obj_Messanger = new GARTEFENLocalMessenger(stProperties.SendLocalMessengerID, stProperties.RecvLocalMessengerID);
                obj_Messanger.MsgSender.SendCompleted += new EventHandler<SendCompletedEventArgs>(MsgSender_SendCompleted);
                obj_Messanger.MsgReceiver.MessageReceived += new EventHandler<MessageReceivedEventArgs>(MsgReceiver_MessageReceived);

                // Tells the other side that the monitor is loaded and asks it for the complete
                // file list.
                var stLoadPacket = new CompleteLoadMonitorPacket();
                stLoadPacket.isRequestCompleteLoadTotalFilePacket = true;
                var sendPacket = obj_Messanger.CreateMessagePacket(MESSAGE_TYPE.MONITOR_LOAD_COMPLETE, GARTEFENConfigUtil.ObjectToString<CompleteLoadMonitorPacket>(stLoadPacket));
                // The send is queued on the dispatcher, so it runs after this method and the
                // property setter have returned.
                this.Dispatcher.BeginInvoke(() => this.obj_Messanger.SendMessagePacket(sendPacket));

                // A single-file download hides the "( index / total )" text pieces, leaving only
                // the file name.
                if (stProperties.IsSingleDownloadMonitorType)
                {
                    txtIndexOpenBrachet.Visibility = Visibility.Collapsed;
                    txtCurrentFileIndex.Visibility = Visibility.Collapsed;
                    txtIndexSlash.Visibility = Visibility.Collapsed;
                    txtTotalFileCount.Visibility = Visibility.Collapsed;
                    txtIndexCloseBrachet.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_SYSTEM_EXCEPTION, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Whitespace is trimmed; a blank value leaves the earlier suffix in place, and a null
        /// value throws at Trim.
        /// </summary>
        [ScriptableMember(ScriptAlias = "EventPostfixName")] public string EventPostfixName {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return szHTMLEventPostfixName; } [MethodImpl(MethodImplOptions.NoInlining)] set {
                var szInputValue = value.Trim();
                if (!string.IsNullOrEmpty(szInputValue))
                    szHTMLEventPostfixName = szInputValue;
            }
        }

        /// <summary>
        /// Switches the outer border between 1 pixel and none, then lets SetRootLayoutSize change
        /// the inner margin.
        /// </summary>
        [ScriptableMember(ScriptAlias = "VisibleBorderLine")] public bool VisibleBorderLine { 
			[MethodImpl(MethodImplOptions.NoInlining)] get { return bl_VisibleBorderLine; } [MethodImpl(MethodImplOptions.NoInlining)] set {
				bl_VisibleBorderLine = value;
				// Margins 4,4,6,6 and 5 both add up to 10 on each axis, so the inner area keeps
				// its size when the border is toggled.
				if (bl_VisibleBorderLine)
					SimpleMonitorRootLine.BorderThickness = new Thickness(1);
				else
					SimpleMonitorRootLine.BorderThickness = new Thickness(0);

				SetRootLayoutSize();
            }
        }

        /// <summary>
        /// Only stores the flag; SetRootLayoutSize applies it to the header.
        /// </summary>
        [ScriptableMember(ScriptAlias = "VisibleTitlePanel")] public bool VisibleTitlePanel {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return bl_VisibleTitlePanel; } [MethodImpl(MethodImplOptions.NoInlining)] set {
                bl_VisibleTitlePanel = value;
                SetRootLayoutSize();
            }
        }

		/// <summary>
		/// Write-only; changes the header text directly.
		/// </summary>
		[ScriptableMember(ScriptAlias = "TitleText")] public string TitleText { 
			[MethodImpl(MethodImplOptions.NoInlining)] set {
				txtMonitorHeadTitle.Text = value;
			}
		}
        #endregion

        #region # 02. Messenger 수신 처리
        // =========================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MsgReceiver_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Empty messages are dropped before any parsing.
            if (string.IsNullOrEmpty(e.Message))
                return;

            // Every message is an envelope whose MsgType picks the packet type used to parse
            // MsgData.
            var stPacket = GARTEFENConfigUtil.StringToObject<GARTEFENMessagePacket>(e.Message);
            switch (stPacket.MsgType)
            {
                // Each added upload item adds one to the total count and its size to the total
                // length: three files of 100, 200 and 300 give count 3 and length 600.
                case MESSAGE_TYPE.ADD_UPLOAD_LIST_ITEM:
                {
                    var stAddPacket = GARTEFENConfigUtil.StringToObject<AddUploadGridItemPacket>(stPacket.MsgData);
                    var item = new GARTEFENFileItem();
                    item.FileItemType = stAddPacket.FileItemType;
                    item.Key = stAddPacket.Key;
                    item.UploadedID = string.Empty;
                    item.DownloadURL = string.Empty;
                    item.FileName = stAddPacket.FileName;
                    item.FileSize = stAddPacket.FileSize;
                    item.UploadStream = null;
                    item.DownloadStream = null;
                    item.TransferedSize = stAddPacket.TransferedSize;
                    item.FileUploadStatus = stAddPacket.FileUploadStatus;
                    item.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
                    item.IsCheckedMultiDownloadItem = false;
                    item.ToolTipFileName = string.Empty;
                    fileList.Add(item);
                    // These sums are replaced later by the totals in OPEN_UPLOAD_LIST_ITEM.
                    f_TotalFileCount.Value += 1;
                    f_totalLength.Value += stAddPacket.FileSize;
                    // Only the first item sets the current name, so the display shows it before
                    // any transfer starts.
                    if (fileList.Count == 1)
                        f_CurrentName.Value = stAddPacket.FileName;
                    break;
                }
                // Download items also carry the overall transferred size and rate, which are
                // written straight to the bound values.
                case MESSAGE_TYPE.ADD_DOWNLOAD_LIST_ITEM:
                {
                    var stAddPacket = GARTEFENConfigUtil.StringToObject<AddDownloadGridItemPacket>(stPacket.MsgData);
                    var item = new GARTEFENFileItem();
                    item.FileItemType = stAddPacket.FileItemType;
                    item.Key = stAddPacket.Key;
                    item.UploadedID = string.Empty;
                    item.DownloadURL = stAddPacket.DownloadURL;
                    item.FileName = stAddPacket.FileName;
                    item.FileSize = stAddPacket.FileSize;
                    item.UploadStream = null;
                    item.DownloadStream = null;
                    item.TransferedSize = stAddPacket.TransferedSize;
                    item.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_READY;
                    item.FileDownloadStatus = stAddPacket.FileDownloadStatus;
                    item.IsCheckedMultiDownloadItem = false;
                    item.ToolTipFileName = stAddPacket.szToolTipFileName;
                    f_transferedLength.Value = stAddPacket.TransfedDownloadTotalFileSize;
                    // The int cast drops the fraction, so a rate of 42.7 shows as 42.
                    f_TransferTotalFileRate.Value = (int)stAddPacket.TransfedDownloadTotalFileRate;
                    fileList.Add(item);
                    f_TotalFileCount.Value += 1;
                    f_totalLength.Value += stAddPacket.FileSize;
                    // Unlike the update messages, this writes the information message directly
                    // instead of to the buffer.
                    f_InforMessage.Value = string.Format(TeldaLin.Resources.LocaleResource.MONITOR_TXT_DOWNLOAD_INFORMSG,
                        string.Format("{0}", stAddPacket.TransfedDownloadTotalFileSize),
                        string.Format("{0}", f_totalLength.Value),
                        (int)stAddPacket.TransfedDownloadTotalFileRate);
                    if (fileList.Count == 1)
                        f_CurrentName.Value = stAddPacket.FileName;
                    // Files that have already finished count toward the current index at once and
                    // become the shown name.
                    if (stAddPacket.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH)
                    {
                        f_CurrentfileCount.Value += 1;
                        f_CurrentName.Value = stAddPacket.FileName;
                    }
                    break;
                }
                // Only the list changes; the totals in f_TotalFileCount and f_totalLength stay as
                // they are.
                case MESSAGE_TYPE.DELETE_LIST_ITEM:
                {
                    var stDeletePacket = GARTEFENConfigUtil.StringToObject<DeleteUploadGridItemPacket>(stPacket.MsgData);
                    fileList.RemoveAt(stDeletePacket.SelectedItemIndex);
                    break;
                }
                // The list is emptied but counters and totals are left alone.
                case MESSAGE_TYPE.CLEAR_LIST_ITEM:
                    fileList.Clear();
                    break;
                // The totals in the packet replace the sums built up by the add messages before
                // progress is reset.
                case MESSAGE_TYPE.OPEN_UPLOAD_LIST_ITEM:
                {
                    var stOpenPacket = GARTEFENConfigUtil.StringToObject<OpenFileUploadPacket>(stPacket.MsgData);
                    f_TotalFileCount.Value = stOpenPacket.UploadTotalFileCount;
                    f_totalLength.Value = stOpenPacket.UploadTotalFileSize;
                    // Reset comes before the timer starts, so the first tick copies the reset
                    // values.
                    ResetTransferInformation();
                    refreshTimer.Start();
                    break;
                }
                case MESSAGE_TYPE.OPEN_DOWNLOAD_LIST_ITEM:
                {
                    var stOpenPacket = GARTEFENConfigUtil.StringToObject<OpenFileDownloadPacket>(stPacket.MsgData);
                    f_TotalFileCount.Value = stOpenPacket.DownloadTotalFileCount;
                    f_totalLength.Value = stOpenPacket.DownloadTotalFileSize;
                    ResetTransferInformation();
                    refreshTimer.Start();
                    break;
                }
                // Each started upload moves the shown index up by one.
                case MESSAGE_TYPE.START_UPLOAD_FILE:
                {
                    var stStartPacket = GARTEFENConfigUtil.StringToObject<StartUploadFilePacket>(stPacket.MsgData);
                    f_CurrentfileCount.Value += 1;
                    f_CurrentName.Value = stStartPacket.UploadCurFileName;
                    break;
                }
                // Downloads already counted as finished in ADD_DOWNLOAD_LIST_ITEM are not counted
                // a second time here.
                case MESSAGE_TYPE.START_DOWNLOAD_FILE:
                {
                    var stStartPacket = GARTEFENConfigUtil.StringToObject<StartDownloadFilePacket>(stPacket.MsgData);
                    if (stStartPacket.FileDownloadStatus != GARTEFENConstants.FileDownloadStatus.DOWN_FINISH)
                        f_CurrentfileCount.Value += 1;
                    f_CurrentName.Value = stStartPacket.DownloadCurFileName;
                    break;
                }
                // Updates one item by index and the overall progress.
                case MESSAGE_TYPE.UPDATE_UPLOAD_LIST_ITEM:
                {
                    var stUpdatePacket = GARTEFENConfigUtil.StringToObject<UpdateUploadFilePacket>(stPacket.MsgData);
                    var item = fileList.GetItemAt(Convert.ToInt32(stUpdatePacket.SelectedItemIndex));
                    item.FileUploadStatus = stUpdatePacket.FileUploadStatus;
                    item.TransferedSize = stUpdatePacket.TransfedUploadCurFileSize;
                    // The rate is bound at once; size, speed, remaining time and the message wait
                    // in the buffer for the next tick.
                    f_TransferTotalFileRate.Value = (int)stUpdatePacket.TransfedUploadTotalFileRate;
                    md_TransferedTotalSize = stUpdatePacket.TransfedUploadTotalFileSize;
                    md_TransferSpeed = stUpdatePacket.TransfedUploadCurFileSpeed;
                    md_RemainingTime = stUpdatePacket.RemainTimeUploadTotalFile;
                    ms_InforMessage = string.Format(TeldaLin.Resources.LocaleResource.MONITOR_TXT_DOWNLOAD_INFORMSG,
                        string.Format("{0}", md_TransferedTotalSize),
                        string.Format("{0}", f_totalLength.Value),
                        (int)stUpdatePacket.TransfedUploadTotalFileRate);
                    break;
                }
                case MESSAGE_TYPE.UPDATE_DOWNLOAD_LIST_ITEM:
                {
                    var stUpdatePacket = GARTEFENConfigUtil.StringToObject<UpdateDownloadFilePacket>(stPacket.MsgData);
                    var item = fileList.GetItemAt(Convert.ToInt32(stUpdatePacket.SelectedItemIndex));
                    item.FileDownloadStatus = stUpdatePacket.FileDownloadStatus;
                    item.TransferedSize = stUpdatePacket.TransfedDownloadCurFileSize;
                    f_TransferTotalFileRate.Value = (int)stUpdatePacket.TransfedDownloadTotalFileRate;
                    md_TransferedTotalSize = stUpdatePacket.TransfedDownloadTotalFileSize;
                    md_TransferSpeed = stUpdatePacket.TransfedDownloadCurFileSpeed;
                    md_RemainingTime = stUpdatePacket.RemainTimeDownloadTotalFile;
                    ms_InforMessage = string.Format(TeldaLin.Resources.LocaleResource.MONITOR_TXT_DOWNLOAD_INFORMSG,
                        string.Format("{0}", md_TransferedTotalSize),
                        string.Format("{0}", f_totalLength.Value),
                        (int)stUpdatePacket.TransfedDownloadTotalFileRate);
                    break;
                }
                // Only the item's status changes; the counters were already handled by the start
                // messages.
                case MESSAGE_TYPE.FINISH_UPLOAD_FILE:
                {
                    var stFinishPacket = GARTEFENConfigUtil.StringToObject<FinishUploadFilePacket>(stPacket.MsgData);
                    var item = fileList.GetItemAt(Convert.ToInt32(stFinishPacket.SelectedItemIndex));
                    item.FileUploadStatus = stFinishPacket.FileUploadStatus;
                    break;
                }
                case MESSAGE_TYPE.FINISH_DOWNLOAD_FILE:
                {
                    var stFinishPacket = GARTEFENConfigUtil.StringToObject<FinishDownloadFilePacket>(stPacket.MsgData);
                    var item = fileList.GetItemAt(Convert.ToInt32(stFinishPacket.SelectedItemIndex));
                    item.FileDownloadStatus = stFinishPacket.FileDownloadStatus;
                    break;
                }
                // Queued so page script runs after this handler has returned.
                case MESSAGE_TYPE.COMPLETE_LOAD_TOTALFILE:
                    this.Dispatcher.BeginInvoke(() => FireOnReadyTransferEvent());
                    break;
                // Uploads and downloads end the same way.
                case MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE:
                case MESSAGE_TYPE.FINISH_DOWNLOAD_TOTALFILE:
                {
                    var stFinishPacket = GARTEFENConfigUtil.StringToObject<FinishTotalFilePacket>(stPacket.MsgData);
                    // A false result resets the progress before the final values are shown.
                    if (!stFinishPacket.isResponseResult)
                        ResetTransferInformation();
                    // Marks the run finished, so a later Cancel only raises the close event.
                    bl_IsTransferFinished = true;
                    // The timer stops first, then the buffer is copied once more, because the last
                    // update may have come in after the last tick.
                    refreshTimer.Stop();
                    f_transferedLength.Value = md_TransferedTotalSize;
                    f_transferSpeed.Value = md_TransferSpeed;
                    f_remainingTime.Value = md_RemainingTime;
                    f_InforMessage.Value = ms_InforMessage;
                    // Close is raised after the final values are on screen.
                    this.Dispatcher.BeginInvoke(() => FireOnCloseWindowEvent());
                    break;
                }
                // Upload reset already zeroes the bound values, so no final copy is made here.
                case MESSAGE_TYPE.COMPLETE_CANCEL_UPLOADFILE:
                    ResetTransferInformation();
                    refreshTimer.Stop();
                    break;
                case MESSAGE_TYPE.COMPLETE_CANCEL_DOWNLOADFILE:
                    ResetTransferInformation();
                    refreshTimer.Stop();
                    // ResetTransferInformation has set the buffered fields to the reset values, so
                    // this shows the reset.
                    f_transferedLength.Value = md_TransferedTotalSize;
                    f_transferSpeed.Value = md_TransferSpeed;
                    f_remainingTime.Value = md_RemainingTime;
                    f_InforMessage.Value = ms_InforMessage;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A failed send raises the close event, queued on the dispatcher.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MsgSender_SendCompleted(object sender, SendCompletedEventArgs e)
        {
            if (e.Error != null)
                this.Dispatcher.BeginInvoke(() => FireOnCloseWindowEvent());
        }

        /// <summary>
        /// Used by OPEN, by a failed finish and by cancel messages, so its effect on the buffer
        /// decides what the next tick or final copy shows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetTransferInformation()
        {
            // Uploads reset all progress to zero. Downloads keep files that are already finished
            // as transferred. The buffered fields follow, so no later copy shows the earlier run.
            md_TransferedTotalSize = md_TransferSpeed = md_RemainingTime = 0;
            // The buffered message takes the one shown now, so a later copy keeps that text
            // instead of a stale update.
            ms_InforMessage = f_InforMessage.Value;
            // Upload progress goes back to zero in full, item sizes included.
            if (bl_IsUploadMonitorType)
            {
                f_CurrentfileCount.Value = 0;
                f_transferSpeed.Value = 0;
                f_transferedLength.Value = 0;
                f_TransferTotalFileRate.Value = 0;
                f_remainingTime.Value = 0;
                foreach (GARTEFENFileItem item in fileList)
                    item.TransferedSize = 0;
                return;
            }

            // Download keeps finished files as transferred and clears only the unfinished ones.
            f_transferSpeed.Value = 0;
            f_remainingTime.Value = 0;
            // Example: a finished 100 and an unfinished 300 give finished size 100 out of a total
            // of 400.
            double dbFinishedSize = 0;
            foreach (GARTEFENFileItem item in fileList)
            {
                if (item.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH)
                    dbFinishedSize += item.FileSize;
                else
                    item.TransferedSize = 0;
            }

            // The buffer gets the same figure, so the next tick or final copy does not undo it.
            f_transferedLength.Value = dbFinishedSize;
            md_TransferedTotalSize = dbFinishedSize;
            // A zero total skips the division and shows a rate of 0.
            if (f_totalLength.Value == 0)
            {
                f_TransferTotalFileRate.Value = 0;
                return;
            }
            // Continuing the example, 100 * 100 / 400 gives a rate of 25.
            f_TransferTotalFileRate.Value = (int)(dbFinishedSize * 100 / f_totalLength.Value);
        }
        #endregion

        #region # 04. UserControl Close Method, MonitorClose
        // =========================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MonitorClose()
        {
            // Removing with new delegates works because delegates with the same target and method
            // compare equal.
            Loaded -= new RoutedEventHandler(InitialLayout);
            // 메신져 이벤트 핸들러 파기;
            obj_Messanger.MsgSender.SendCompleted -= new EventHandler<SendCompletedEventArgs>(MsgSender_SendCompleted);
            obj_Messanger.MsgReceiver.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(MsgReceiver_MessageReceived);
            // Resize 이벤트 핸들러 파기;
            Application.Current.Host.Content.Resized -= new EventHandler(onResized);
            // MonitorWindow 닫기버튼 이벤트 핸들러 파기;
            btnMonitorHeadClose.Click -= new RoutedEventHandler(btnMonitorHeadClose_Click);
            // 후보정 타이머 파기;
            refreshTimer.Tick -= new EventHandler(RefreshTimer_Tick);
            // Stopping after removing the Tick handler means no tick can run against the cleared
            // list below.
            refreshTimer.Stop();

            // Removes items from the last index down; the loop stops before index 0.
            var fileCount = fileList.Count;
            // 마지막 Index 아이템 부터 지우기 시작.
            for (var i = fileCount - 1; i > 0; i--) // 0 번째 아이템은 지우지 않음.
                fileList.RemoveAt(i);

            // With the messenger null, Transfer and Close do nothing afterwards, and Cancel only
            // raises close if the run was finished.
            fileList = null;
            obj_Messanger = null;

            // Forces collection and waits for finalizers while holding the lock on this control.
            lock (this)
            {
                // UI Thread 내부에서 BeginInvoke로 처리되어지는 작업도 끝내기 위하여 GC 및 Wait.;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
        #endregion

        // -> On Ready
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ScriptableMember(ScriptAlias = "Transfer")]
        public void Transfer() {
            // Scriptable entry point that page script calls, for example after the ready event.
            StartTransfer();
        }

        #region # 06. Transfer & Cancel Actions = StartTransfer, CancelTransfer
        // =========================================================
        // -> On Cancel
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ScriptableMember(ScriptAlias = "Cancel")]
        public void Cancel() {
            // Scriptable entry point for cancelling or, after the run has finished, closing.
            CancelTransfer();
        }

        /// <summary>
        /// Does nothing until Properties has created the messenger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTransfer()
        {
            if (obj_Messanger == null)
                return;

            // The message type follows the monitor type; the packet carries no data.
            var sendPacket = obj_Messanger.CreateMessagePacket(
                bl_IsUploadMonitorType ? MESSAGE_TYPE.START_UPLOAD_TOTALFILE : MESSAGE_TYPE.START_DOWNLOAD_TOTALFILE,
                string.Empty);
            // The send is queued while the flag below is cleared at once.
            this.Dispatcher.BeginInvoke(() => this.obj_Messanger.SendMessagePacket(sendPacket));
            // Clearing the flag means a Cancel during the run sends a cancel instead of just
            // closing.
            bl_IsTransferFinished = false;
        }

        /// <summary>
        /// A first Cancel during a run sends the cancel and sets the flag, so a second Cancel only
        /// raises the close event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelTransfer()
        {
            // After a finish or an earlier cancel there is nothing left to stop, so only the close
            // event is raised.
            if (bl_IsTransferFinished)
            {
                FireOnCloseWindowEvent();
                return;
            }

            // Without a messenger no cancel can be sent and no event is raised.
            if (obj_Messanger == null)
                return;

            var cancelPacket = obj_Messanger.CreateMessagePacket(
                bl_IsUploadMonitorType ? MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE : MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE,
                string.Empty);
            this.Dispatcher.BeginInvoke(() => this.obj_Messanger.SendMessagePacket(cancelPacket));
            // Set when the cancel is queued, not when the other side confirms it.
            bl_IsTransferFinished = true;
        }
        #endregion

        /// <summary>
        /// Scriptable entry point that does the same as the header close button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ScriptableMember(ScriptAlias = "Close")]
        public void Close()
        {
            // Unlike Cancel, this sends a cancel even when the run has finished.
            CloseMonitorWindow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseMonitorWindow()
        {
            // Without a messenger, close does nothing, not even the close event.
            if (obj_Messanger == null)
                return;

            var cancelPacket = obj_Messanger.CreateMessagePacket(
                bl_IsUploadMonitorType ? MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE : MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE,
                string.Empty);
            this.Dispatcher.BeginInvoke(() => this.obj_Messanger.SendMessagePacket(cancelPacket));
            // The close event is raised at once, while the cancel send is still waiting in the
            // dispatcher queue.
            FireOnCloseWindowEvent();
        }
    }
}
