namespace TeldaLin
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Diagnostics;
    using System.Windows;
    using TeldaLin.GARTEFENClasses;
    using TeldaLin.GARTEFENMonitorType;

    /// <summary>
    /// Main Silverlight application class
    /// </summary>
    public class App : Application
    {
        private bool _isInitialized;

        public static GARTEFENConfigUtil ConfigUtil;

        /// <summary>
        /// The runtime creates the application and then raises Startup.
        /// </summary>
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Windows", "7.1.20914.2")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            // Do not reload the application and reset the root visual
            // if it is already loaded.
            if (this._isInitialized)
            {
                return;
            }

            // Load the XAML and construct the page tree.
            
            {
                this._isInitialized = true;
                System.Windows.Application.LoadComponent(this, new System.Uri("/TeldaLin;component/App.xaml", System.UriKind.Relative));
            }
        }

        /// <summary>
        /// Application_Startup event, RootVisual is set, and application code is run
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">StartupEventArgs</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var initParams = e.InitParams;
            if (initParams.ContainsKey("mode"))
            {
                ConfigUtil = new GARTEFENConfigUtil();
                switch (initParams["mode"])
                {
                    case "manager":
                        string strAuthKey = string.Empty;
                        if (initParams.ContainsKey("sessionkey"))
                        {
                            strAuthKey = initParams["sessionkey"].Trim();
                        }

                        this.RootVisual = new GARTEFENUploadManagerWindow(strAuthKey);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];
                        ConfigUtil.AuthKey = strAuthKey;
                        break;
                    case "download":
                        this.RootVisual = new GARTEFENDownloadManagerWindow(true);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];

                        ConfigUtil.AuthKey = string.Empty;
                        break;
                    case "downloadonly":
                        this.RootVisual = new GARTEFENDownloadManagerWindow(false);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];

                        ConfigUtil.AuthKey = string.Empty;
                        break;
                    case "basic":
                        this.RootVisual = new GARTEFENMonitorType.GARTEFENBasicMointorWindow(true);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];
                        break;
                    case "simple":
                        this.RootVisual = new GARTEFENMonitorType.GARTEFENSimpleMonitorWindow(true);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];
                        break;
                    case "bar":
                        this.RootVisual = new GARTEFENMonitorType.GARTEFENBarMonitorWindow(true);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];
                        break;
                    case "basicmonitoronly":
                        this.RootVisual = new GARTEFENMonitorType.GARTEFENBasicMointorWindow(false);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];
                        break;
                    case "simplemonitoronly":
                        this.RootVisual = new GARTEFENMonitorType.GARTEFENSimpleMonitorWindow(false);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];
                        break;
                    case "barmonitoronly":
                        this.RootVisual = new GARTEFENMonitorType.GARTEFENBarMonitorWindow(false);
                        ConfigUtil.GARTEFENCurrentMode = initParams["mode"];
                        break;
                    default:
                        string strDefaultKey = string.Empty;
                        if (initParams.ContainsKey("sessionkey"))
                        {
                            strDefaultKey = initParams["sessionkey"].Trim();
                        }

                        this.RootVisual = new GARTEFENUploadManagerWindow(strDefaultKey);
                        ConfigUtil.GARTEFENCurrentMode = "manager";
                        ConfigUtil.AuthKey = strDefaultKey;
                        break;
                }
            }
            else
            {
                string strSessionKey = string.Empty;
                if (initParams.ContainsKey("sessionkey"))
                {
                    strSessionKey = initParams["sessionkey"].Trim();
                }

                this.RootVisual = new GARTEFENUploadManagerWindow(strSessionKey);
                ConfigUtil = new GARTEFENConfigUtil();
                ConfigUtil.GARTEFENCurrentMode = "manager";
                ConfigUtil.AuthKey = strSessionKey;
            }
        }

        /// <summary>애플리케이션 종료 이벤트 처리.</summary>
        /// <param name="sender">이벤트 발생 원본</param>
        /// <param name="e">처리 정보(EventArgs)</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Application_Exit(object sender, EventArgs e)
        {
            switch (ConfigUtil.GARTEFENCurrentMode)
            {
                case "manager":
                    // 업로드 매니저가 Exit 일때 처리해야할 로직을 처리한다.
                    GARTEFENUploadManagerWindow manager = this.RootVisual as GARTEFENUploadManagerWindow;
                    if (manager != null)
                    {
                        manager.ManagerClose();
                    }

                    break;
                case "download":
                case "downloadonly":
                    // 다운로드 매니저가 Exit 일때 처리해야할 로직을 처리한다.
                    GARTEFENDownloadManagerWindow downloader = this.RootVisual as GARTEFENDownloadManagerWindow;
                    if (downloader != null)
                    {
                        downloader.ManagerClose();
                    }

                    break;
                case "basic":
                case "basicmonitoronly":
                    // 기본 모니터가 Exit 일때 처리해야할 로직을 처리한다.
                    GARTEFENBasicMointorWindow basicmonitor = this.RootVisual as GARTEFENBasicMointorWindow;
                    if (basicmonitor != null)
                    {
                        basicmonitor.MonitorClose();
                    }

                    break;
                case "simple":
                case "simplemonitoronly":
                    // 심플 모니터가 Exit 일때 처리해야할 로직을 처리한다.
                    GARTEFENSimpleMonitorWindow simplemonitor = this.RootVisual as GARTEFENSimpleMonitorWindow;
                    if (simplemonitor != null)
                    {
                        simplemonitor.MonitorClose();
                    }

                    break;
                case "bar":
                case "barmonitoronly":
                    // 바형 모니터가 Exit 일때 처리해야할 로직을 처리한다.
                    GARTEFENBarMonitorWindow barmonitor = this.RootVisual as GARTEFENBarMonitorWindow;
                    if (barmonitor != null)
                    {
                        barmonitor.MonitorClose();
                    }

                    break;
            }
        }

        /// <summary>예외 발생시 처리 이벤트.</summary>
        /// <param name="sender">이벤트 발생 원본.</param>
        /// <param name="e">예외처리 할 EventArgs.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Stack 추적
            StackTrace stackTrace = new StackTrace(e.ExceptionObject);

            // UnhandledException 이벤트가 발생하면 StakTrace가 Count 된다.
            if (stackTrace.FrameCount > 0)
            {
                switch (ConfigUtil.GARTEFENCurrentMode)
                {
                    case "manager":
                        GARTEFENUploadManagerWindow manager = this.RootVisual as GARTEFENUploadManagerWindow;
                        if (manager != null)
                        {
                            manager.FireOnErrorEvent("om_upload_manager", e.ExceptionObject.Message, e.ExceptionObject.StackTrace);
                        }

                        break;
                    case "download":
                    case "downloadonly":
                        GARTEFENDownloadManagerWindow downloader = this.RootVisual as GARTEFENDownloadManagerWindow;
                        if (downloader != null)
                        {
                            downloader.FireOnErrorEvent("om_download_manager", e.ExceptionObject.Message, e.ExceptionObject.StackTrace);
                        }

                        break;
                    case "basic":
                    case "basicmonitoronly":
                        GARTEFENMonitorType.GARTEFENBasicMointorWindow basicmonitor = this.RootVisual as GARTEFENMonitorType.GARTEFENBasicMointorWindow;
                        if (basicmonitor != null)
                        {
                            basicmonitor.FireOnErrorEvent("om_basic_monitor", e.ExceptionObject.Message, e.ExceptionObject.StackTrace);
                        }

                        break;
                    case "simple":
                    case "simplemonitoronly":
                        GARTEFENMonitorType.GARTEFENSimpleMonitorWindow simplemonitor = this.RootVisual as GARTEFENMonitorType.GARTEFENSimpleMonitorWindow;
                        if (simplemonitor != null)
                        {
                            simplemonitor.FireOnErrorEvent("om_simpl_monitor", e.ExceptionObject.Message, e.ExceptionObject.StackTrace);
                        }

                        break;
                    case "bar":
                    case "barmonitoronly":
                        GARTEFENMonitorType.GARTEFENBarMonitorWindow barmonitor = this.RootVisual as GARTEFENMonitorType.GARTEFENBarMonitorWindow;
                        if (barmonitor != null)
                        {
                            barmonitor.FireOnErrorEvent("om_bar_monitor", e.ExceptionObject.Message, e.ExceptionObject.StackTrace);
                        }

                        break;
                }
            }

            e.Handled = true;
        }

        /// <summary>지정한 문화권으로 로케일 설정을 변경한다.</summary>
        /// <param name="strCultureInfo">문화권 이름.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLocaleConfiguration(string strCultureInfo)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(strCultureInfo);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(strCultureInfo);

            (this.Resources["LocaleResources"] as GARTEFENLocaleResources).LocaleResourceConfig = new TeldaLin.Resources.LocaleResource();
        }
    }
}
