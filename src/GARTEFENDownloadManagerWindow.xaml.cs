/*
 * Hosts a browser-scriptable file download list that saves URLs to files the user picks, and
 * reports progress to a separate monitor over local messaging. Page script adds items with
 * AddFile. A save dialog opens each item's target stream and marks it ready; the dialog comes from
 * a row checkbox in multi mode, or from a row button or menu entry in single mode. A transfer
 * click raises an event to the host. Once the monitor reports it has loaded,
 * ControlCenter_ItemProvider sends it the ready items, and the monitor's start message begins a
 * chain in which FileDownloadStarter and OnDownloadHTTPResponse fetch items one at a time. The
 * HTTP callback does the reads and file writes, while messenger sends and event raises are posted
 * through the Dispatcher. Results go to managed event handlers, or to page functions named after
 * EventPostfixName when no handler is attached.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Browser;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Messaging;
using System.Windows.Threading;
using TeldaLin.GARTEFENClasses;
using TeldaLin.GARTEFENControls;
using TeldaLin.Resources;
#endregion

namespace TeldaLin
{
	[ScriptableType]
	public partial class GARTEFENDownloadManagerWindow : UserControl
	{
		#region Private Property variable

			/// <summary>
			/// Source of item keys. AddFile hands out its current value and then increments it, so
			/// keys start at 0 and are never reused while the window lives.
			/// </summary>
			private long					m_nAutoKeyGenerater;

			/// <summary>
			/// Channel to the monitor, created in Loaded_LocalConnector. Most methods that send a
			/// packet use it without a null check, and ManagerClose drops it.
			/// </summary>
			private GARTEFENLocalMessenger		m_LocalMessenger;

			/// <summary>
			/// Items shown in the grid and downloaded. The same instance is also registered for
			/// page script, so script and this class share it.
			/// </summary>
			private GARTEFENSortableCollection	m_FileCollection;
			/// <summary>
			/// Header names and values copied onto every download request in FileDownloadStarter;
			/// it starts empty.
			/// </summary>
			private Dictionary<string, string> m_DownloadHTTPHeaders ;
			
			/// <summary>
			/// Script setting that decides whether ControlCenter_SetControlsEnabled detaches and
			/// re-attaches the menu; while it is false, toggling the controls leaves the menu
			/// alone.
			/// </summary>
			private	bool					m_bVisibleContextMenu ;
			/// <summary>
			/// Fixed by the constructor. When true the window uses a checkbox column and the multi
			/// menu; when false it uses a per-row button column. The mode also decides which column
			/// index holds the file name.
			/// </summary>
			private	bool					m_bMultiDownloadMode ;
			private	bool					m_bVisibleTransferButton;
			private	bool					m_bEnableTransferButton ;
			
			/// <summary>
			/// Byte totals for the current run, reset by ControlCenter_TransferStarter. The first
			/// is the size of all counted items; the second is the bytes of finished items, which
			/// OnDownloadHTTPResponse raises by each file's full size as it completes.
			/// </summary>
			private	double					m_dTotalFileSize ;
			private	double					m_dDownloadFileSize ;
			/// <summary>
			/// Position of the current item among counted items, in the order the monitor numbers
			/// its rows; events receive it plus one.
			/// </summary>
			private long					m_llTransferringIndex ;
			private	bool					m_bVisibleStatusBar;

			/// <summary>
			/// Filter used by every save dialog, set from a locale resource on load.
			/// </summary>
			private	string					m_szDialogFilter ;
			/// <summary>
			/// Inner vertical scroll bar of the grid, looked up again on each layout pass.
			/// </summary>
			private	ScrollBar				m_scrollBarVertical ;

			/// <summary>
			/// Menu built on load. Its Tag holds the file item under the last right click, and each
			/// entry's Tag holds the action that entry runs.
			/// </summary>
			private	ContextMenu				m_listContextMenu ;
			/// <summary>
			/// Stop request that the read loop polls between chunks. A cancel message, a failed
			/// send or a forced stop sets it, and starting a run clears it.
			/// </summary>
			private	bool					m_bManagerClose ;
			/// <summary>
			/// True while a run is in progress. A repeated start message is ignored until a finish
			/// notice or a cancel clears it.
			/// </summary>
			private	bool					m_bManagerStart ;
			/// <summary>
			/// Records that the name column has been narrowed for the scroll bar, so the change is
			/// made once when the bar appears and undone once when it hides.
			/// </summary>
			private	bool					m_bColumnSizeResizing;
			private	bool					m_bVisibleBorderLine;

			/// <summary>
			/// Middle part of the page function names looked up when no managed handler is
			/// attached.
			/// </summary>
			private	string					m_szEventPostfixName ;
			
			/// <summary>
			/// Sends a status check to the monitor every half second, starting when the monitor
			/// reports it has loaded.
			/// </summary>
			private	DispatcherTimer			m_RespondingCheckTimer;
			/// <summary>
			/// Values behind the six status bar texts; ControlCenter_CalculateItemForOnLoadingMode
			/// sets them all together.
			/// </summary>
			private GARTEFENDoubleValue			m_dtSingleItemsCount;
			private GARTEFENDoubleValue			m_dtSelectedItemsCount;
			private GARTEFENDoubleValue			m_dtTotalItemsCount;
			private GARTEFENDoubleValue			m_dtSingleItemsSize;
			private GARTEFENDoubleValue			m_dtSelectedItemsSize;
			private GARTEFENDoubleValue			m_dtTotalItemsSize;

			/// <summary>
			/// Signature of the actions stored in context menu entries and run by
			/// ContextMenuItem_Click.
			/// </summary>
			private delegate void ContextMenuItemAction();

		#endregion

		#region Public Managed Event

			/// <summary>
			/// Raised for errors the window reports, including failures inside the other raise
			/// methods, which are routed here.
			/// </summary>
			[ScriptableMember(ScriptAlias = "OnError")]
			public event EventHandler<ErrorEventArgs> OnError;
			/// <summary>
			/// With no managed handler, looks up a page function named On, then the postfix, then
			/// Error, and calls it with the code, message and detail. A null lookup calls nothing.
			/// Example: with no postfix set, the format receives null and looks up OnError; with
			/// postfix Down it looks up OnDownError. Any exception here is thrown on to the caller.
			/// </summary>
			public void FireOnErrorEvent(string szErrorCodeArgs, string szErrorMessageArgs, string szErrorDetailMessageArgs)
			{
				try
				{
					if ( OnError == null )
					{
						string szOnErrorProperty = string.Format("On{0}Error", m_szEventPostfixName);

						ScriptObject onErrorProperty = (ScriptObject)HtmlPage.Window.GetProperty(szOnErrorProperty);
						if ( onErrorProperty != null )
						{
							onErrorProperty.InvokeSelf(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs);
						}
					}
					else
					{
						OnError(this, new ErrorEventArgs(szErrorCodeArgs, szErrorMessageArgs, szErrorDetailMessageArgs));
					}
				}
				catch(Exception ex)
				{
					throw ex;
				}
			}

			[ScriptableMember(ScriptAlias = "OnTransferComplete")]
			public event EventHandler<TransferCompleteEventArgs> OnTransferComplete;
			/// <summary>
			/// Managed handlers receive the packet text, but a page function is called with no
			/// arguments. Errors are reported through FireOnErrorEvent rather than thrown.
			/// </summary>
			private void FireTransferCompleteEvent(string szModifiedMessagePacketArgs)
			{
				try
				{
					if ( OnTransferComplete == null )
					{
						string szOnTransferCompleteProperty = string.Format("On{0}TransferComplete", m_szEventPostfixName);

						ScriptObject onTransferCompleteProperty = (ScriptObject)HtmlPage.Window.GetProperty(szOnTransferCompleteProperty);
						if ( onTransferCompleteProperty != null )
						{
							onTransferCompleteProperty.InvokeSelf();
						}
					}
					else
					{
						OnTransferComplete(this, new TransferCompleteEventArgs(szModifiedMessagePacketArgs));
					}
				}
				catch(Exception ex)
				{
					FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_ONTRANSFERCOMPLETE_EVENT, ex.Message, ex.StackTrace);
				}
			}

			[ScriptableMember(ScriptAlias = "OnTransferCancel")]
			public event EventHandler OnTransferCancel;
			/// <summary>
			/// With no managed handler, the page function is called and the monitor is also sent a
			/// cancel-complete packet, posted through the Dispatcher. With a managed handler, only
			/// the event is raised.
			/// </summary>
			private void FireTransferCancelEvent()
			{
				try
				{
					if ( OnTransferCancel == null )
					{
						string szOnTransferCancelProperty = string.Format("On{0}TransferCancel", m_szEventPostfixName);

						ScriptObject onTransferCancelProperty = (ScriptObject)HtmlPage.Window.GetProperty(szOnTransferCancelProperty);
						if ( onTransferCancelProperty != null )
						{
							onTransferCancelProperty.InvokeSelf();
						}

						GARTEFENMessagePacket cancelPacket = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.COMPLETE_CANCEL_DOWNLOADFILE, string.Empty);
						this.Dispatcher.BeginInvoke(() => m_LocalMessenger.SendMessagePacket(cancelPacket));
					}
					else
					{
						OnTransferCancel(this, new EventArgs());
					}
				}
				catch(Exception ex)
				{
					FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_ONTRANSFERCANCEL_EVENT, ex.Message, ex.StackTrace);
				}
			}

			[ScriptableMember(ScriptAlias = "OnStartTransferringItem")]
			public event EventHandler<TransferringItemEventArgs> OnStartTransferringItem;
			/// <summary>
			/// Item numbers given to handlers here and in the end event count from one, because the
			/// callers pass m_llTransferringIndex plus one.
			/// </summary>
			private void FireStartTransferringItemEvent(long nItemIndex)
			{
				try
				{
					if ( OnStartTransferringItem == null )
					{
						string szOnStartTransferringItemProperty = string.Format("On{0}StartTransferringItem", m_szEventPostfixName);

						ScriptObject onStartTransferringItemProperty = (ScriptObject)HtmlPage.Window.GetProperty(szOnStartTransferringItemProperty);
						if ( onStartTransferringItemProperty != null )
						{
							onStartTransferringItemProperty.InvokeSelf(nItemIndex);
						}
					}
					else
					{
						OnStartTransferringItem(this, new TransferringItemEventArgs(nItemIndex));
					}
				}
				catch(Exception ex)
				{
					FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_ONSTARTTRANSFERRINGITEM_EVENT, ex.Message, ex.StackTrace);
				}
			}

			[ScriptableMember(ScriptAlias = "OnEndTransferringItem")]
			public event EventHandler<TransferringItemEventArgs> OnEndTransferringItem;
			private void FireEndTransferringItemEvent(long nItemIndex)
			{
				try
				{
					if ( OnEndTransferringItem == null )
					{
						string szOnEndTransferringItemProperty = string.Format("On{0}EndTransferringItem", m_szEventPostfixName);

						ScriptObject onEndTransferringItemProperty = (ScriptObject)HtmlPage.Window.GetProperty(szOnEndTransferringItemProperty);
						if ( onEndTransferringItemProperty != null )
						{
							onEndTransferringItemProperty.InvokeSelf(nItemIndex);
						}
					}
					else
					{
						OnEndTransferringItem(this, new TransferringItemEventArgs(nItemIndex));
					}
				}
				catch(Exception ex)
				{
					FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_ONENDTRANSFERRINGITEM_EVENT, ex.Message, ex.StackTrace);
				}
			}

			[ScriptableMember(ScriptAlias = "OnClickTransferButton")]
			public event EventHandler OnClickTransferButton;
			/// <summary>
			/// Controls are disabled only when there is a receiver, either a managed handler or a
			/// page function. ControlCenter_ForceStopTransferring enables them again.
			/// </summary>
			private void FireOnClickTransferButtonEvent()
			{
				try
				{
					if ( OnClickTransferButton == null )
					{
						string szOnClickTransferButtonProperty = string.Format("On{0}ClickTransferButton", m_szEventPostfixName);

						ScriptObject onClickTransferButtonProperty = (ScriptObject)HtmlPage.Window.GetProperty(szOnClickTransferButtonProperty);
						if ( onClickTransferButtonProperty != null )
						{
							ControlCenter_SetControlsEnabled(false);
							onClickTransferButtonProperty.InvokeSelf();
						}
					}
					else
					{
						ControlCenter_SetControlsEnabled(false);
						OnClickTransferButton(this, new EventArgs());
					}
				}
				catch(Exception ex)
				{
					FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_ONCLICKTRANSFERBUTTON_EVENT, ex.Message, ex.StackTrace);
				}
			}

		#endregion

		#region Life Cycle

			/// <summary>
			/// Registers the window and its item collection with the page under two constant names,
			/// so script can reach both as soon as construction ends. The rest of the setup waits
			/// for Loaded.
			/// </summary>
			public GARTEFENDownloadManagerWindow(bool bMultiDownloadMode)
			{
				// Runs first because everything after it uses the element fields it binds.
				InitializeComponent();

				m_bMultiDownloadMode = bMultiDownloadMode;

				m_FileCollection = new GARTEFENSortableCollection();
				m_DownloadHTTPHeaders = new Dictionary<string, string>();
				m_RespondingCheckTimer = new DispatcherTimer();
				m_dtSingleItemsCount = new GARTEFENDoubleValue();
				m_dtSelectedItemsCount = new GARTEFENDoubleValue();
				m_dtTotalItemsCount = new GARTEFENDoubleValue();
				m_dtSingleItemsSize = new GARTEFENDoubleValue();
				m_dtSelectedItemsSize = new GARTEFENDoubleValue();
				m_dtTotalItemsSize = new GARTEFENDoubleValue();

				HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMANAGER, this);
				HtmlPage.RegisterScriptableObject(GARTEFENConstants.TELDALIN_REGISTER_SCRIPTOBJECT_DOWNLOADMANAGER_COLLECTION, m_FileCollection);

				this.Loaded += new RoutedEventHandler(GARTEFENDownloadManagerWindow_Loaded);
			}

			/// <summary>
			/// The order matters. The font is set before the grid columns copy it, and the grid is
			/// built before the menu is attached to it. The messenger is created last. The timer is
			/// wired here but is started only when the monitor reports it has loaded.
			/// </summary>
			private void GARTEFENDownloadManagerWindow_Loaded(object sender, RoutedEventArgs e)
			{
				Loaded_LocalizationFont();
				Loaded_Initializer();
				Loaded_GARTEFENDownloadDataGrid();
				Loaded_CreateContextMenu();
				Loaded_LocalConnector();

				m_RespondingCheckTimer.Tick += new EventHandler(m_RespondingCheckTimer_Tick);
				Application.Current.Host.Content.Resized += new EventHandler(GARTEFENDownloadManagerWindow_Resized);
			}

			/// <summary>
			/// Each tick queues a status check packet. A failed send lands in
			/// m_LocalMessenger_MsgSender_SendCompleted, which stops the run.
			/// </summary>
			private void m_RespondingCheckTimer_Tick(object sender, EventArgs e)
			{
				GARTEFENMessagePacket checkPacket = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.CHECK_MONITOR_STATUS, string.Empty);
				this.Dispatcher.BeginInvoke(() => m_LocalMessenger.SendMessagePacket(checkPacket));
			}

			/// <summary>
			/// Picks the font from the upper-cased culture name. The first match returns, and any
			/// other culture gets the English font.
			/// </summary>
			private void Loaded_LocalizationFont()
			{
				string szCultureName = Thread.CurrentThread.CurrentCulture.Name.ToUpper();

				if ( szCultureName.Equals(GARTEFENConstants.CURRENT_CULTURE_KOR) )
				{
					this.FontFamily = new FontFamily(GARTEFENConstants.FONTFAMILY_KOR);
					return;
				}

				if ( szCultureName.Equals(GARTEFENConstants.COULTURE_ZH_CN) )
				{
					this.FontFamily = new FontFamily(GARTEFENConstants.LOCALIZED_CHINESE_FONT);
					return;
				}

				if ( szCultureName.Equals(GARTEFENConstants.CURRENT_CULTURE_JPN) )
				{
					this.FontFamily = new FontFamily(GARTEFENConstants.FONTFAMILY_JPN);
					return;
				}

				this.FontFamily = new FontFamily(GARTEFENConstants.FONTFAMILY_ENG);
			}

			/// <summary>
			/// Sets the defaults (status bar shown, no stop request, border shown), the half-second
			/// timer interval and the dialog filter, and binds each status text to its value
			/// object.
			/// </summary>
			private void Loaded_Initializer()
			{
				m_bVisibleStatusBar = true;
				m_bManagerClose = false;
				m_bVisibleBorderLine = true;

				m_RespondingCheckTimer.Interval = TimeSpan.FromSeconds(0.5);
				m_szDialogFilter = LocaleResource.DEXTUPLOAD_FILEFILTER;

				txtSingleStatusFileCount.DataContext = m_dtSingleItemsCount;
				txtMultiStatusSelectedCount.DataContext = m_dtSelectedItemsCount;
				txtMultiStatusTotalCount.DataContext = m_dtTotalItemsCount;
				txtSingleStatusTotalSize.DataContext = m_dtSingleItemsSize;
				txtMultiStatusSelectedSize.DataContext = m_dtSelectedItemsSize;
				txtMultiStatusTotalSize.DataContext = m_dtTotalItemsSize;
			}

			private void GARTEFENDownloadManagerWindow_Resized(object sender, EventArgs e)
			{
				ControlCenter_ResizeLayout();
			}

			/// <summary>
			/// Recomputes the status bar numbers over all items; ready, paused and finished items
			/// count as selected. Example: sizes 10, 20 and 30, with the second ready and the third
			/// finished, give total count 3, selected count 2, selected size 50 and total size 60.
			/// The single-mode count and size equal the totals.
			/// </summary>
			private void ControlCenter_CalculateItemForOnLoadingMode()
			{
				int nSelectedItemCount = 0;
				double dTotalItemsSize = 0;
				double dSelectedItemsSize = 0;

				foreach ( GARTEFENFileItem item in m_FileCollection )
				{
					dTotalItemsSize += item.FileSize;

					if ( item.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY ||
						 item.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE ||
						 item.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH )
					{
						dSelectedItemsSize += item.FileSize;
						nSelectedItemCount ++;
					}
				}

				m_dtSelectedItemsCount.Value = nSelectedItemCount;
				m_dtSingleItemsCount.Value = m_FileCollection.Count;
				m_dtTotalItemsCount.Value = m_FileCollection.Count;
				m_dtSingleItemsSize.Value = dTotalItemsSize;
				m_dtSelectedItemsSize.Value = dSelectedItemsSize;
				m_dtTotalItemsSize.Value = dTotalItemsSize;
			}

			/// <summary>
			/// Sizes the panels from the host content; when the host reports zero for both sides,
			/// it uses the page element's offset height and width. Example: 300 by 500 gives a
			/// centre panel 292 by 492, and a grid 270 tall with the status bar, or 292 tall
			/// spanning both rows without it. Every failure is swallowed.
			/// </summary>
			private void ControlCenter_ResizeLayout()
			{
				try
				{
					double dCHeight = 0;
					double dCWidth = 0;

					if ( Application.Current.Host.Content.ActualHeight == 0 && Application.Current.Host.Content.ActualWidth == 0 )
					{
						HtmlElement pluginElement = HtmlPage.Document.GetElementById(HtmlPage.Plugin.Id);
						dCHeight = (double)pluginElement.GetProperty(GARTEFENConstants.HTMLTAG_PROPERTY_OFFSETHEIGHT);
						dCWidth = (double)pluginElement.GetProperty(GARTEFENConstants.HTMLTAG_PROPERTY_OFFSETWIDTH);
					}
					else
					{
						dCHeight = Application.Current.Host.Content.ActualHeight;
						dCWidth = Application.Current.Host.Content.ActualWidth;
					}

					this.CenterPanel.Height = dCHeight - 8;
					this.CenterPanel.Width = dCWidth - 8;

					if ( true == m_bVisibleStatusBar )
					{
						this.StatusBarPanel.Visibility = Visibility.Visible;
						try
						{
							this.DataGridPanel.Height = dCHeight - 30;
							Grid.SetRow(this.DataGridPanel, 0);
							Grid.SetRow(this.StatusBarPanel, 1);
						}
						catch
						{
						}
					}
					else
					{
						this.StatusBarPanel.Visibility = Visibility.Collapsed;
						try
						{
							this.DataGridPanel.Height = dCHeight - 8;
							Grid.SetRow(this.DataGridPanel, 0);
							Grid.SetRowSpan(this.DataGridPanel, 2);
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
			}

			/// <summary>
			/// Both IDs come from app configuration. A failure is reported and leaves
			/// m_LocalMessenger null, which ControlCenter_ItemProvider checks for.
			/// </summary>
			private void Loaded_LocalConnector()
			{
				try
				{
					m_LocalMessenger = new GARTEFENLocalMessenger(App.ConfigUtil.FirstLocalMessageID, App.ConfigUtil.SecondLocalMessageID);
					m_LocalMessenger.MsgSender.SendCompleted += new EventHandler<SendCompletedEventArgs>(m_LocalMessenger_MsgSender_SendCompleted);
					m_LocalMessenger.MsgReceiver.MessageReceived += new EventHandler<MessageReceivedEventArgs>(m_LocalMessenger_MsgReceiver_MessageReceived);
				}
				catch(Exception ex)
				{
					FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_LOCAL_MESSENGER_EXCEPTION, ex.Message, ex.StackTrace);
				}
			}

			/// <summary>
			/// Handles monitor messages and ignores empty ones. Load-complete makes this side send
			/// the item list and start the status timer. Start begins a run only when none is
			/// active. Cancel sets the stop flag that the read loop polls. Other message types are
			/// ignored.
			/// </summary>
			private void m_LocalMessenger_MsgReceiver_MessageReceived(object sender, MessageReceivedEventArgs e)
			{
				if ( string.IsNullOrEmpty(e.Message) )
					return;

				GARTEFENMessagePacket messageReceived = GARTEFENConfigUtil.StringToObject<GARTEFENMessagePacket>(e.Message);

				switch ( messageReceived.MsgType )
				{
					case MESSAGE_TYPE.MONITOR_LOAD_COMPLETE :
						{
							GARTEFENConfigUtil.StringToObject<CompleteLoadMonitorPacket>(messageReceived.MsgData);

							ControlCenter_ItemProvider();

							// Status checks begin only once the monitor has reported it is ready.
							m_RespondingCheckTimer.Start();
							break;
						}

					case MESSAGE_TYPE.START_DOWNLOAD_TOTALFILE :
						{
							if ( m_bManagerStart )
								break;

							ControlCenter_TransferStarter();
							m_bManagerStart = true;
							break;
						}

					case MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE :
						{
							m_bManagerStart = false;
							// The flag takes effect at the next chunk of a running download, which
							// then pauses the item and raises the cancel event.
							m_bManagerClose = true;
							break;
						}

					default :
						{
							break;
						}
				}
			}

			/// <summary>
			/// Any failed send is treated as loss of the monitor. The run is flagged to stop, the
			/// status checks end, and the forced stop resets items and controls.
			/// </summary>
			private void m_LocalMessenger_MsgSender_SendCompleted(object sender, SendCompletedEventArgs e)
			{
				if ( e.Error != null )
				{
					m_bManagerClose = true;
					m_bManagerStart = false;
					m_RespondingCheckTimer.Stop();
					ControlCenter_ForceStopTransferring();
				}
			}

			/// <summary>
			/// This detaches every handler that was attached, mirroring the mode used in
			/// Loaded_GARTEFENDownloadDataGrid. It then closes the open save streams, removing
			/// items from the end so the indexes stay valid, and drops the references.
			/// </summary>
			public void ManagerClose()
			{
				// Call this only after Loaded and only once, as the last call: it nulls fields
				// that other members, and this method's own next lines, use without null checks.
				this.Loaded -= new RoutedEventHandler(GARTEFENDownloadManagerWindow_Loaded);
				m_RespondingCheckTimer.Stop();
				m_RespondingCheckTimer.Tick -= new EventHandler(m_RespondingCheckTimer_Tick);
				m_LocalMessenger.MsgSender.SendCompleted -= new EventHandler<SendCompletedEventArgs>(m_LocalMessenger_MsgSender_SendCompleted);
				m_LocalMessenger.MsgReceiver.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(m_LocalMessenger_MsgReceiver_MessageReceived);

				// A handler added in either branch of Loaded_GARTEFENDownloadDataGrid has to be
				// removed in the matching branch here.
				if ( m_bMultiDownloadMode )
				{
					GARTEFENDownloadDataGrid.GartefenDataGrid.LoadingRow -= new EventHandler<DataGridRowEventArgs>(GARTEFENDownloadDataGrid_LoadingRow);
					GARTEFENDownloadDataGrid.GartefenDataGrid.SizeChanged -= new SizeChangedEventHandler(GARTEFENDownloadDataGrid_SizeChanged);
					GARTEFENDownloadDataGrid.GartefenDataGrid.LayoutUpdated -= new EventHandler(GARTEFENDownloadDataGrid_LayoutUpdated);
					GARTEFENDownloadDataGrid.GartefenDataGrid.MouseRightButtonDown -= new MouseButtonEventHandler(GartefenDataGrid_MouseRightButtonDown);
					GARTEFENCheckBoxStackPanel.CheckBoxCallBack -= new CheckedCheckBoxDelegate(GartefenCheckBoxStackPanel_CheckedCheckBoxCallBack);
					GARTEFENCheckBoxStackPanel.UnCheckBoxCallBack -= new UncheckedCheckBoxDelegate(GartefenCheckBoxStackPanel_UncheckedCheckBoxCallBack);
					btnMultiDownload.Click -= new RoutedEventHandler(btnMultiDownload_Click);
				}
				else
				{
					GARTEFENDownloadDataGrid.GartefenDataGrid.LoadingRow -= new EventHandler<DataGridRowEventArgs>(GARTEFENDownloadDataGrid_LoadingRow);
					GARTEFENDownloadDataGrid.GartefenDataGrid.SizeChanged -= new SizeChangedEventHandler(GARTEFENDownloadDataGrid_SizeChanged);
					GARTEFENDownloadDataGrid.GartefenDataGrid.LayoutUpdated -= new EventHandler(GARTEFENDownloadDataGrid_LayoutUpdated);
					GARTEFENDownloadDataGrid.GartefenDataGrid.MouseRightButtonDown -= new MouseButtonEventHandler(GartefenDataGrid_MouseRightButtonDown);
					GARTEFENButtonStackPanel.ClickButtonCallBack -= new ClickButtonDelegate(GartefenButtonStackPanel_ClickButtonCallBack);
				}

				Application.Current.Host.Content.Resized -= new EventHandler(GARTEFENDownloadManagerWindow_Resized);

				ContextMenuService.SetContextMenu(GARTEFENDownloadDataGrid.GartefenDataGrid, null);

				// Stream close failures are swallowed, so every item is still removed.
				int nCount = m_FileCollection.Count;
				for ( int i = nCount-1; i >= 0; i-- )
				{
					GARTEFENFileItem fileItem = m_FileCollection.GetItemAt(i);
					if ( fileItem != null )
					{
						try
						{
							if ( fileItem.DownloadStream != null )
							{
								fileItem.DownloadStream.Close();
							}
						}
						catch
						{
						}
					}

					m_FileCollection.RemoveAt(i);
				}

				m_FileCollection = null;
				m_LocalMessenger = null;
				m_DownloadHTTPHeaders = null;
				m_RespondingCheckTimer = null;
				m_listContextMenu = null;

				// A full collection, then a wait for finalizers, then a second collection, so
				// objects freed by finalizers are reclaimed as well.
				lock ( this )
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
				}
			}

		#endregion

		#region DataGrid

			/// <summary>
			/// Builds the columns for the mode and wires the grid events. In multi mode column 0 is
			/// the checkbox, 1 the name and 2 the size. In single mode 0 is the name, 1 the size
			/// and 2 the row button. Other methods find cells by these indexes.
			/// </summary>
			private void Loaded_GARTEFENDownloadDataGrid()
			{
				this.GARTEFENDownloadDataGrid.GartefenDataGrid.RowStyle = Application.Current.Resources[GARTEFENConstants.TELDALIN_RESOURCES_MANAGER_DGROW_STYLE] as Style;
				this.GARTEFENDownloadDataGrid.GartefenDataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
				this.GARTEFENDownloadDataGrid.GartefenDataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
				this.GARTEFENDownloadDataGrid.GartefenDataGrid.AutoGenerateColumns = false;
				this.GARTEFENDownloadDataGrid.GartefenDataGrid.IsReadOnly = true;

				// The columns are rebuilt from nothing, in the order the index-based lookups
				// expect.
				this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Clear();
				this.GARTEFENDownloadDataGrid.GartefenDataGrid.FontFamily = this.FontFamily;

				if ( m_bMultiDownloadMode == true )
				{
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateCheckBoxColumn(22));
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_NAME, GARTEFENConstants.DATAGRID_COLUMN_FILENAME, GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, true, 75, HorizontalAlignment.Left, HorizontalAlignment.Left, this.FontFamily.ToString(), true));
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_SIZE, GARTEFENConstants.DATAGRID_COLUMN_FILESIZE, GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, true, 25, HorizontalAlignment.Right, HorizontalAlignment.Right, this.FontFamily.ToString(), true));

					this.GARTEFENDownloadDataGrid.GartefenDataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(GARTEFENDownloadDataGrid_LoadingRow);
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.SizeChanged += new SizeChangedEventHandler(GARTEFENDownloadDataGrid_SizeChanged);
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.LayoutUpdated += new EventHandler(GARTEFENDownloadDataGrid_LayoutUpdated);
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.MouseRightButtonDown += new MouseButtonEventHandler(GartefenDataGrid_MouseRightButtonDown);

					// Binding to the shared collection makes each item added by AddFile appear as
					// a row.
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.ItemsSource = m_FileCollection;
					GARTEFENCheckBoxStackPanel.CheckBoxCallBack += new CheckedCheckBoxDelegate(GartefenCheckBoxStackPanel_CheckedCheckBoxCallBack);
					GARTEFENCheckBoxStackPanel.UnCheckBoxCallBack += new UncheckedCheckBoxDelegate(GartefenCheckBoxStackPanel_UncheckedCheckBoxCallBack);

					btnMultiDownload.Click += new RoutedEventHandler(btnMultiDownload_Click);
				}
				else
				{
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_NAME, GARTEFENConstants.DATAGRID_COLUMN_FILENAME, GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, true, 60, HorizontalAlignment.Left, HorizontalAlignment.Left, this.FontFamily.ToString(), true));
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_SIZE, GARTEFENConstants.DATAGRID_COLUMN_FILESIZE, GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, true, 20, HorizontalAlignment.Right, HorizontalAlignment.Right, this.FontFamily.ToString(), true));
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateButtonColumn(20));

					this.GARTEFENDownloadDataGrid.GartefenDataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(GARTEFENDownloadDataGrid_LoadingRow);
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.SizeChanged += new SizeChangedEventHandler(GARTEFENDownloadDataGrid_SizeChanged);
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.LayoutUpdated += new EventHandler(GARTEFENDownloadDataGrid_LayoutUpdated);
					this.GARTEFENDownloadDataGrid.GartefenDataGrid.MouseRightButtonDown += new MouseButtonEventHandler(GartefenDataGrid_MouseRightButtonDown);

					this.GARTEFENDownloadDataGrid.GartefenDataGrid.ItemsSource = m_FileCollection;
					GARTEFENButtonStackPanel.ClickButtonCallBack += new ClickButtonDelegate(GartefenButtonStackPanel_ClickButtonCallBack);
				}
			}

			/// <summary>
			/// The visible button goes through the same gate as the menu entry, so it does nothing
			/// while VisibleTransferButton is false.
			/// </summary>
			private void btnMultiDownload_Click(object sender, RoutedEventArgs e)
			{
				ControlCenter_ClickTransferButton();
			}

			/// <summary>
			/// Attaches a right-click selector to each row. When the item has a tooltip name, it is
			/// set on the name cell, found at column 1 in multi mode and column 0 in single mode.
			/// </summary>
			private void GARTEFENDownloadDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
			{
				// A recycled row is loaded again, so its handler is attached once only.
				e.Row.MouseRightButtonDown -= new MouseButtonEventHandler(DataGridRow_MouseRightButtonDown);
				e.Row.MouseRightButtonDown += new MouseButtonEventHandler(DataGridRow_MouseRightButtonDown);

				TextBlock fileNameCell = null;

				if ( m_bMultiDownloadMode == true )
				{
					fileNameCell = this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[1].GetCellContent(e.Row) as TextBlock;
					fileNameCell.UseLayoutRounding = true;
				}
				else
				{
					fileNameCell = this.GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0].GetCellContent(e.Row) as TextBlock;
					fileNameCell.UseLayoutRounding = true;
				}

				if ( fileNameCell != null )
				{
					string szFileAdditionalMessage = (e.Row.DataContext as GARTEFENFileItem).ToolTipFileName;
					if ( string.IsNullOrEmpty(szFileAdditionalMessage) == false )
					{
						ToolTipService.SetToolTip(fileNameCell, (e.Row.DataContext as GARTEFENFileItem).ToolTipFileName);
					}
				}
			}

			/// <summary>
			/// Makes the right-clicked row the selection, so the row a menu entry acts on is also
			/// highlighted.
			/// </summary>
			private void DataGridRow_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
			{
				GARTEFENDownloadDataGrid.GartefenDataGrid.SelectedItem = (sender as DataGridRow).DataContext;
			}

			/// <summary>
			/// While the inner vertical scroll bar is visible, the name column is made 17 pixels
			/// narrower, once; when the bar hides, it is widened by 17 again. Example: a 300-pixel
			/// name column becomes 283, then 300 again. A column of 17 pixels or less is not
			/// narrowed. Errors are swallowed.
			/// </summary>
			private void GARTEFENDownloadDataGrid_LayoutUpdated(object sender, EventArgs e)
			{
				m_scrollBarVertical = GARTEFENConfigUtil.FindScrollBarInVisualTree(GARTEFENDownloadDataGrid.GartefenDataGrid, GARTEFENConstants.DATAGRID_INNER_SCROLLBAR_ID);

				if ( null != m_scrollBarVertical )
				{
					try
					{
						if ( m_scrollBarVertical.Visibility == Visibility.Visible )
						{
							if ( false == m_bColumnSizeResizing )
							{
								if ( m_bMultiDownloadMode == true )
								{
									DataGridColumn nameColumn = (GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[1]);
									double nameColumnWidth = (GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[1]).ActualWidth;

									if ( nameColumnWidth > 17 )
									{
										nameColumn.Width = new DataGridLength(nameColumnWidth - 17, DataGridLengthUnitType.Pixel);
									}
								}
								else
								{
									DataGridColumn firstColumn = (GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0]);
									double firstColumnWidth = (GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0]).ActualWidth;

									if ( firstColumnWidth > 17 )
									{
										firstColumn.Width = new DataGridLength(firstColumnWidth - 17, DataGridLengthUnitType.Pixel);
									}
								}

								m_bColumnSizeResizing = true;
							}
						}
						else
						{
							if ( true == m_bColumnSizeResizing )
							{
								if ( m_bMultiDownloadMode == true )
								{
									DataGridColumn nameColumn = (GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[1]);
									nameColumn.Width = new DataGridLength((GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[1]).ActualWidth + 17, DataGridLengthUnitType.Pixel);
								}
								else
								{
									DataGridColumn firstColumn = (GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0]);
									firstColumn.Width = new DataGridLength((GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0]).ActualWidth + 17, DataGridLengthUnitType.Pixel);
								}

								m_bColumnSizeResizing = false;
							}
						}
					}
					catch
					{
					}
				}
			}

			/// <summary>
			/// Hit-tests at the click point to find the row under the pointer and stores that row's
			/// item in the menu's Tag. A click outside any row clears the Tag, so the per-item
			/// entries then do nothing.
			/// </summary>
			private void GartefenDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
			{
				IEnumerable<UIElement> hitElements = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), this);
				DataGridRow clickedRow = hitElements.Where(IsDataGridRow).Cast<DataGridRow>().FirstOrDefault();

				if ( clickedRow != null )
				{
					m_listContextMenu.Tag = clickedRow.DataContext;
					return;
				}

				m_listContextMenu.Tag = null;
			}

			/// <summary>
			/// Spreads the grid width over the columns, using each column's MinWidth as its share;
			/// when the grid's MinWidth is 0, the share is a percentage. In multi mode column 0 is
			/// pinned to its MinWidth and the other columns share what remains. Example: a
			/// 400-pixel grid, column 0 MinWidth 22 and column 1 MinWidth 75 give column 1 75 × 378
			/// / 100 = 283.5 pixels.
			/// </summary>
			private void GARTEFENDownloadDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
			{
				DataGrid targetDataGrid = (DataGrid) sender;

				if ( m_bMultiDownloadMode == true )
				{
					double dTotalWidth = 0;
					foreach ( DataGridColumn column in targetDataGrid.Columns )
					{
						if ( column == targetDataGrid.Columns[0] )
						{
							column.Width = new DataGridLength(column.MinWidth, DataGridLengthUnitType.Pixel);
							dTotalWidth = column.MinWidth;
						}
						else
						{
							column.Width = ( targetDataGrid.MinWidth > 0 ) ? new DataGridLength(column.MinWidth / targetDataGrid.MinWidth * ( targetDataGrid.ActualWidth - dTotalWidth ), DataGridLengthUnitType.Pixel) : new DataGridLength(column.MinWidth * (targetDataGrid.ActualWidth - dTotalWidth) / 100, DataGridLengthUnitType.Pixel);
						}
					}
				}
				else
				{
					// In single mode, each column with a MinWidth and a measured width gets its
					// share of the full width; columns not yet measured keep their width.
					foreach ( DataGridColumn cellColumn in targetDataGrid.Columns )
					{
						if ( cellColumn.MinWidth > 0 && cellColumn.ActualWidth > 0 )
						{
							cellColumn.Width = ( targetDataGrid.MinWidth > 0 ) ? new DataGridLength(cellColumn.MinWidth / targetDataGrid.MinWidth * targetDataGrid.ActualWidth) : new DataGridLength(cellColumn.MinWidth * targetDataGrid.ActualWidth / 100);
						}
					}
				}
			}

			/// <summary>
			/// Handles the single-mode row button. Choosing a file marks the item ready, opens its
			/// stream, resets its transferred size and asks to start the transfer. Cancelling the
			/// dialog returns the item to unchecked and closes any open stream. Errors are reported
			/// with a dialog-related code.
			/// </summary>
			private void GartefenButtonStackPanel_ClickButtonCallBack(object sender, RoutedEventArgs e)
			{
				try
				{
					Button clickedButton = e.OriginalSource as Button;

					if ( clickedButton != null )
					{
						GARTEFENFileItem fileItem = clickedButton.DataContext as GARTEFENFileItem;
				
						if ( fileItem != null )
						{
							SaveFileDialog saveFileDialog = new SaveFileDialog();
							saveFileDialog.Filter = m_szDialogFilter;
							saveFileDialog.DefaultExt = string.Empty;
							saveFileDialog.FilterIndex = 1;

							if ( saveFileDialog.ShowDialog() == true )
							{
								fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY;
								// The chosen name, without its path, becomes the item's file name,
								// which the monitor is later shown; the indexer entry set by
								// AddFile is not changed.
								fileItem.FileName = saveFileDialog.SafeFileName;
								fileItem.DownloadStream = saveFileDialog.OpenFile();
								fileItem.TransferedSize = 0;

								ControlCenter_CalculateItemForOnLoadingMode();
								ControlCenter_ClickTransferButton();
							}
							else
							{
								fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
								fileItem.FileName = string.Empty;
								fileItem.TransferedSize = 0;

								if ( fileItem.DownloadStream != null )
								{
									fileItem.DownloadStream.Close();
									fileItem.DownloadStream = null;
								}

								ControlCenter_CalculateItemForOnLoadingMode();
							}
						}
					}
				}
				catch ( Exception ex )
				{
					FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_ERRORDESCRIPTION_TEXT, ex.Message, string.Empty);
				}
			}

		#endregion

		#region Context Menu

			/// <summary>
			/// Builds one menu per mode: download, open, separator, cancel one and cancel all in
			/// multi mode, or download and open in single mode. Download is first in both, and
			/// EnableTransferButton and ControlCenter_SetControlsEnabled rely on that through
			/// Items[0]. In multi mode download raises the transfer click; in single mode it asks
			/// for a save target for the right-clicked row.
			/// </summary>
			private void Loaded_CreateContextMenu()
			{
				if ( m_bMultiDownloadMode == true )
				{
					MenuItem miDownloadOption = new MenuItem();
					MenuItem miExcuteOption = new MenuItem();
					MenuItem miCancelOption = new MenuItem();
					MenuItem miMultiCancelOption = new MenuItem();
					Separator menuSeparator = new Separator();

					miDownloadOption.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_DOWNLOAD);
					miExcuteOption.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_EXCUTE);
					miCancelOption.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_CANCEL);
					miMultiCancelOption.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_MULTICANCEL);

					Image imgDownload = new Image();
					Image imgExcute = new Image();
					Image imgCancel = new Image();
					Image imgMultiCancel = new Image();

					imgDownload.Width = 14;
					imgExcute.Width = 14;
					imgCancel.Width = 14;
					imgMultiCancel.Width = 14;

					imgDownload.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_SELECTBUTTON_NORMAL, UriKind.Relative));
					imgExcute.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_EXECUTEBUTTON_NORMAL, UriKind.Relative));
					imgCancel.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_CANCELBUTTON_NORMAL, UriKind.Relative));
					imgMultiCancel.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_MULTICANCELBUTTON_NORMAL, UriKind.Relative));

					miDownloadOption.Icon = imgDownload;
					miExcuteOption.Icon = imgExcute;
					miCancelOption.Icon = imgCancel;
					miMultiCancelOption.Icon = imgMultiCancel;

					miDownloadOption.Tag = new ContextMenuItemAction(ControlCenter_ClickTransferButton);
					miExcuteOption.Tag = new ContextMenuItemAction(ItemFileOpenSetting_ClickCallBack);
					miCancelOption.Tag = new ContextMenuItemAction(ItemCancelSetting_ClickCallBack);
					miMultiCancelOption.Tag = new ContextMenuItemAction(MultiCancelSetting_ClickCallBack);

					miDownloadOption.Click += new RoutedEventHandler(ContextMenuItem_Click);
					miExcuteOption.Click += new RoutedEventHandler(ContextMenuItem_Click);
					miCancelOption.Click += new RoutedEventHandler(ContextMenuItem_Click);
					miMultiCancelOption.Click += new RoutedEventHandler(ContextMenuItem_Click);

					m_listContextMenu = new ContextMenu();
					m_listContextMenu.FontFamily = this.FontFamily;
					m_listContextMenu.FontSize = 11;
					m_listContextMenu.VerticalContentAlignment = VerticalAlignment.Center;

					// The English culture gets a 125-pixel menu; all others get 110.
					if ( GARTEFENConstants.CURRENT_CULTURE_ENG.Equals(Thread.CurrentThread.CurrentCulture.Name.ToUpper()) )
					{
						m_listContextMenu.Width = 125;
					}
					else
					{
						m_listContextMenu.Width = 110;
					}

					m_listContextMenu.Items.Add(miDownloadOption);
					m_listContextMenu.Items.Add(miExcuteOption);
					m_listContextMenu.Items.Add(menuSeparator);
					m_listContextMenu.Items.Add(miCancelOption);
					m_listContextMenu.Items.Add(miMultiCancelOption);

					ContextMenuService.SetContextMenu(GARTEFENDownloadDataGrid.GartefenDataGrid, m_listContextMenu);
				}
				else
				{
					MenuItem miDownloadOption = new MenuItem();
					MenuItem miExcuteOption = new MenuItem();

					miDownloadOption.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_DOWNLOAD);
					miExcuteOption.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_EXCUTE);

					Image imgDownload = new Image();
					Image imgExcute = new Image();

					imgDownload.Width = 14;
					imgExcute.Width = 14;

					imgDownload.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_SELECTBUTTON_NORMAL, UriKind.Relative));
					imgExcute.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_EXECUTEBUTTON_NORMAL, UriKind.Relative));

					miDownloadOption.Icon = imgDownload;
					miExcuteOption.Icon = imgExcute;

					miDownloadOption.Tag = new ContextMenuItemAction(ItemDownloadSetting_ClickCallBack);
					miExcuteOption.Tag = new ContextMenuItemAction(ItemFileOpenSetting_ClickCallBack);

					miDownloadOption.Click += new RoutedEventHandler(ContextMenuItem_Click);
					miExcuteOption.Click += new RoutedEventHandler(ContextMenuItem_Click);

					m_listContextMenu = new ContextMenu();
					m_listContextMenu.Width = 110;
					m_listContextMenu.FontFamily = this.FontFamily;
					m_listContextMenu.FontSize = 11;
					m_listContextMenu.VerticalContentAlignment = VerticalAlignment.Center;

					m_listContextMenu.Items.Add(miDownloadOption);
					m_listContextMenu.Items.Add(miExcuteOption);

					ContextMenuService.SetContextMenu(GARTEFENDownloadDataGrid.GartefenDataGrid, m_listContextMenu);
				}
			}

			/// <summary>
			/// Runs the action stored in the entry's Tag, but only while the entry is enabled.
			/// </summary>
			private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
			{
				MenuItem clickedMenuItem = sender as MenuItem;

				if ( clickedMenuItem.IsEnabled )
				{
					ContextMenuItemAction menuAction = (ContextMenuItemAction)clickedMenuItem.Tag;
					menuAction();
				}
			}

			/// <summary>
			/// Opens the right-clicked item's URL in a named browser window. It does nothing when
			/// popups are not allowed or no row was right-clicked.
			/// </summary>
			private void ItemFileOpenSetting_ClickCallBack()
			{
				if ( HtmlPage.IsPopupWindowAllowed == false )
					return;

				if ( m_listContextMenu.Tag == null )
					return;

				GARTEFENFileItem targetFileItem = (GARTEFENFileItem)m_listContextMenu.Tag;
				HtmlPage.PopupWindow(new Uri(targetFileItem.DownloadURL), GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_DOWNLOAD_WINDOW, null);
			}

			/// <summary>
			/// Same flow as the single-mode row button, applied to the right-clicked item.
			/// </summary>
			private void ItemDownloadSetting_ClickCallBack()
			{
				try
				{
					if ( m_listContextMenu.Tag != null )
					{
						GARTEFENFileItem targetFileItem = (GARTEFENFileItem)m_listContextMenu.Tag;

						if ( null != targetFileItem )
						{
							SaveFileDialog saveAsFileDialog = new SaveFileDialog();
							saveAsFileDialog.Filter = m_szDialogFilter;
							saveAsFileDialog.DefaultExt = string.Empty;
							saveAsFileDialog.FilterIndex = 1;

							if ( saveAsFileDialog.ShowDialog() == true )
							{
								targetFileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY;
								targetFileItem.FileName = saveAsFileDialog.SafeFileName;
								targetFileItem.DownloadStream = saveAsFileDialog.OpenFile();
								targetFileItem.TransferedSize = 0;

								ControlCenter_CalculateItemForOnLoadingMode();
								ControlCenter_ClickTransferButton();
							}
							else
							{
								targetFileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
								targetFileItem.FileName = string.Empty;

								if ( null != targetFileItem.DownloadStream )
								{
									targetFileItem.DownloadStream.Close();
									targetFileItem.DownloadStream = null;
								}

								ControlCenter_CalculateItemForOnLoadingMode();
							}
						}
					}
				}
				catch ( Exception ex )
				{
					FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_SAVEFILEDDIALOG_TITILE_TEXT, ex.Message, string.Empty);
				}
			}

			/// <summary>
			/// Unchecks the right-clicked item's checkbox in column 0 and clears the item's flag.
			/// If that row has no built cell, nothing changes.
			/// </summary>
			private void ItemCancelSetting_ClickCallBack()
			{
				if ( m_listContextMenu.Tag == null )
					return;

				GARTEFENFileItem targetFileItem = (GARTEFENFileItem)m_listContextMenu.Tag;
				StackPanel targetPanel = GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0].GetCellContent(targetFileItem) as StackPanel;

				if ( targetPanel == null )
					return;

				for ( int j = 0; j < targetPanel.Children.Count; j++ )
				{
					if ( targetPanel.Children[j] is CheckBox )
					{
						CheckBox targetCheck = targetPanel.Children[j] as CheckBox;
						targetCheck.IsChecked = false;
						targetFileItem.IsCheckedMultiDownloadItem = false;
					}
				}
			}

			/// <summary>
			/// Does the same for every item, from last to first. Items whose cell is not built are
			/// skipped and keep their flags.
			/// </summary>
			private void MultiCancelSetting_ClickCallBack()
			{
				int nItemCount = m_FileCollection.Count;

				for ( int i = nItemCount; i > 0; i-- )
				{
					GARTEFENFileItem fileItem = m_FileCollection.GetItemAt(i-1);
					StackPanel cellPanel = GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0].GetCellContent(fileItem) as StackPanel;

					if ( null == cellPanel )
						continue;

					for ( int j = 0; j < cellPanel.Children.Count; j++ )
					{
						if ( cellPanel.Children[j] is CheckBox )
						{
							CheckBox cellCheckBox = cellPanel.Children[j] as CheckBox;
							cellCheckBox.IsChecked = false;
							fileItem.IsCheckedMultiDownloadItem = false;
						}
					}
				}
			}

			/// <summary>
			/// The transfer click event is raised only while the transfer button is set visible.
			/// </summary>
			private void ControlCenter_ClickTransferButton()
			{
				if ( m_bVisibleTransferButton )
				{
					FireOnClickTransferButtonEvent();
				}
			}

		#endregion

		#region Public Properties and Methods

			[ScriptableMember(ScriptAlias = "EventPostfixName")]
			public string EventPostfixName
			{
				get
				{
					return m_szEventPostfixName;
				}

				// The value is trimmed, and an empty or blank value is ignored, keeping the
				// previous postfix. Example: " Down " is stored as Down.
				set
				{
					string szPostfixName = value.Trim();
					if ( string.IsNullOrEmpty(szPostfixName) == false )
					{
						m_szEventPostfixName = szPostfixName;
					}
				}
			}

			[ScriptableMember(ScriptAlias = "VisibleBorderLine")]
			public bool VisibleBorderLine
			{
				get
				{
					return m_bVisibleBorderLine;
				}

				set
				{
					m_bVisibleBorderLine = value;

					if ( m_bVisibleBorderLine )
						DownloadManagerRootLine.BorderThickness = new Thickness(1);
					else
						DownloadManagerRootLine.BorderThickness = new Thickness(0);
				}
			}

			[ScriptableMember(ScriptAlias = "VisibleStatusBar")]
			public bool VisibleStatusBar
			{
				get
				{
					return m_bVisibleStatusBar;
				}

				// Takes effect at once by running the layout again.
				set
				{
					m_bVisibleStatusBar = value;
					ControlCenter_ResizeLayout();
				}
			}

			/// <summary>
			/// Serializes the two messenger IDs, in the order the messenger was built with, and a
			/// flag that is true in single mode.
			/// </summary>
			[ScriptableMember(ScriptAlias = "Properties")]
			public string Properties
			{
				get
				{
					GARTEFENPropertiesPacket info = new GARTEFENPropertiesPacket();

					info.RecvLocalMessengerID = App.ConfigUtil.FirstLocalMessageID;
					info.SendLocalMessengerID = App.ConfigUtil.SecondLocalMessageID;

					if ( m_bMultiDownloadMode )
						info.IsSingleDownloadMonitorType = false;
					else
						info.IsSingleDownloadMonitorType = true;

					return GARTEFENConfigUtil.ObjectToString<GARTEFENPropertiesPacket>(info);
				}
			}

			/// <summary>
			/// Adds an item as unchecked, so it counts toward the totals but not the selection
			/// until a save target is chosen. The grid shows theFileName and the size in a constant
			/// format. The item's own file name stays empty until a save dialog sets it.
			/// </summary>
			[ScriptableMember(ScriptAlias = "AddFile")]
			public void AddFile(string theDownloadFileURL, double theFileSize, string theFileName)
			{
				if ( string.IsNullOrEmpty(theDownloadFileURL) )
					return;

				if ( string.IsNullOrEmpty(theFileSize.ToString()) )
					return;

				GARTEFENFileItem nextItem = new GARTEFENFileItem();
				
				nextItem.FileItemType = GARTEFENConstants.TYPEKEY_FILEITEMS;
				nextItem.Key = m_nAutoKeyGenerater++;
				nextItem.UploadedID = string.Empty;
				nextItem.DownloadURL = theDownloadFileURL;
				nextItem.FileName = string.Empty;
				nextItem.FileSize = theFileSize;
				nextItem.UploadStream = null;
				nextItem.DownloadStream = null;
				nextItem.TransferedSize = 0;
				nextItem.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_READY;
				nextItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
				nextItem.IsCheckedMultiDownloadItem = false;
				nextItem.ToolTipFileName = theFileName;
				nextItem[GARTEFENConstants.DATAGRID_COLUMN_FILENAME] = theFileName;
				nextItem[GARTEFENConstants.DATAGRID_COLUMN_FILESIZE] = string.Format(GARTEFENConstants.FILEOPTION_HUMANREADABLE_SHOW, theFileSize);
				// Adding to the bound collection adds a grid row; the status values are recomputed
				// right after.
				m_FileCollection.Add(nextItem);
				ControlCenter_CalculateItemForOnLoadingMode();
			}

			/// <summary>
			/// Derives a name from the URL and forwards it. Text after the last '=' is used when
			/// that '=' comes after the first character; otherwise text after the last '/' is used.
			/// Example: get?name=a.txt gives a.txt, and files/b.zip gives b.zip. With neither sign,
			/// the whole string is used.
			/// </summary>
			[ScriptableMember(ScriptAlias = "AddFile")]
			public void AddFile(string theDownloadFileURL, double theFileSize)
			{
				if ( string.IsNullOrEmpty(theDownloadFileURL) || string.IsNullOrEmpty(theFileSize.ToString()) )
					return;

				string szFileName = string.Empty;

				if ( theDownloadFileURL.LastIndexOf('=') > 0 )
					szFileName = theDownloadFileURL.Substring(theDownloadFileURL.LastIndexOf('=') + 1);
				else
					szFileName = theDownloadFileURL.Substring(theDownloadFileURL.LastIndexOf('/') + 1);

				AddFile(theDownloadFileURL, theFileSize, szFileName);
			}

			/// <summary>
			/// Changes only the column whose index matches; an index outside the columns changes
			/// nothing. Indexes follow the per-mode layout set on load.
			/// </summary>
			[ScriptableMember(ScriptAlias = "SetVisibleDataGridColumnAt")]
			public void SetVisibleDataGridColumnAt(int nColumnIndex, bool isVisible)
			{
				int nMaximumIndex = GARTEFENDownloadDataGrid.GartefenDataGrid.Columns.Count - 1;
				while ( nMaximumIndex >= 0 )
				{
					if ( nMaximumIndex == nColumnIndex )
					{
						if ( true == isVisible )
							GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[nMaximumIndex].Visibility = Visibility.Visible;
						else
							GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[nMaximumIndex].Visibility = Visibility.Collapsed;
					}

					nMaximumIndex--;
				}
			}

			/// <summary>
			/// Attaches or detaches the menu now. ControlCenter_SetControlsEnabled also checks this
			/// flag when toggling the controls.
			/// </summary>
			[ScriptableMember(ScriptAlias = "VisibleContextMenu")]
			public bool VisibleContextMenu
			{
				get
				{
					return m_bVisibleContextMenu;
				}

				set
				{
					m_bVisibleContextMenu = value;

					if ( m_bVisibleContextMenu )
						ContextMenuService.SetContextMenu(GARTEFENDownloadDataGrid.GartefenDataGrid, m_listContextMenu);
					else
						ContextMenuService.SetContextMenu(GARTEFENDownloadDataGrid.GartefenDataGrid, null);
				}
			}

			/// <summary>
			/// Also gates ControlCenter_ClickTransferButton: while the button is hidden, neither
			/// the menu entry nor a row button raises the transfer click.
			/// </summary>
			[ScriptableMember(ScriptAlias = "VisibleTransferButton")]
			public bool VisibleTransferButton
			{
				get
				{
					return m_bVisibleTransferButton;
				}

				set
				{
					m_bVisibleTransferButton = value;

					if ( m_bVisibleTransferButton == true )
						btnMultiDownload.Visibility = Visibility.Visible;
					else
						btnMultiDownload.Visibility = Visibility.Collapsed;
				}
			}

			/// <summary>
			/// Set this only after Loaded has built the context menu, because it uses the menu. The
			/// button, the first menu entry and that entry's visual state all follow the value.
			/// </summary>
			[ScriptableMember(ScriptAlias = "EnableTransferButton")]
			public bool EnableTransferButton
			{
				get
				{
					return m_bEnableTransferButton;
				}

				set
				{
					m_bEnableTransferButton = value;

					btnMultiDownload.IsEnabled = m_bEnableTransferButton;
					((MenuItem)m_listContextMenu.Items[0]).IsEnabled = m_bEnableTransferButton;

					if ( m_bEnableTransferButton )
						VisualStateManager.GoToState((MenuItem)m_listContextMenu.Items[0], GARTEFENConstants.CONTEXTMENU_STATE_NORMAL, true);
					else
						VisualStateManager.GoToState((MenuItem)m_listContextMenu.Items[0], GARTEFENConstants.CONTEXTMENU_STATE_DISABLED, true);
				}
			}

		#endregion

		#region Private Manesoo-Defined Method

			/// <summary>
			/// Marks the run stopped and re-enables the controls. In single mode it also resets
			/// every item to unchecked, clears its name and closes its stream; in multi mode items
			/// keep their state.
			/// </summary>
			private void ControlCenter_ForceStopTransferring()
			{
				m_bManagerClose = true;
				m_bManagerStart = false;

				if ( m_bMultiDownloadMode == false )
				{
					for ( int i = 0; i < m_FileCollection.Count; i++ )
					{
						GARTEFENFileItem fileItem = m_FileCollection.GetItemAt(i);

						fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
						fileItem.FileName = string.Empty;

						if ( fileItem.DownloadStream != null )
						{
							fileItem.DownloadStream.Close();
							fileItem.DownloadStream = null;
						}

						ControlCenter_CalculateItemForOnLoadingMode();
					}
				}

				ControlCenter_SetControlsEnabled(true);
			}

			/// <summary>
			/// Turns sorting and the transfer controls on or off together. In multi mode, enabling
			/// restores the button and the first menu entry only while EnableTransferButton is
			/// true. Checkboxes in column 0, or buttons in column 2, are toggled for rows whose
			/// cells exist. The menu is detached while disabled, but only when VisibleContextMenu
			/// is set.
			/// </summary>
			private void ControlCenter_SetControlsEnabled(bool bEnabled)
			{
				GARTEFENDownloadDataGrid.GartefenDataGrid.CanUserSortColumns = bEnabled;

				if ( m_bMultiDownloadMode == true )
				{
					if ( bEnabled )
					{
						if ( m_bEnableTransferButton )
						{
							btnMultiDownload.IsEnabled = bEnabled;
							btnMultiDownload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
							((MenuItem)m_listContextMenu.Items[0]).IsEnabled = bEnabled;
							VisualStateManager.GoToState((MenuItem)m_listContextMenu.Items[0], GARTEFENConstants.CONTEXTMENU_STATE_NORMAL, true);
						}
					}
					else
					{
						btnMultiDownload.IsEnabled = bEnabled;
						btnMultiDownload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
					}

					for ( int i = m_FileCollection.Count; i > 0; i-- )
					{
						GARTEFENFileItem fileItem = m_FileCollection.GetItemAt(i-1);
						StackPanel cellPanel = GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[0].GetCellContent(fileItem) as StackPanel;

						if ( null == cellPanel )
							continue;

						for ( int j = 0; j < cellPanel.Children.Count; j++ )
						{
							if ( cellPanel.Children[j] is CheckBox )
							{
								CheckBox cellCheckBox = cellPanel.Children[j] as CheckBox;
								cellCheckBox.IsEnabled = bEnabled;
							}
						}
					}
				}
				else
				{
					for ( int i = m_FileCollection.Count; i > 0; i-- )
					{
						GARTEFENFileItem fileItem = m_FileCollection.GetItemAt(i-1);
						StackPanel cellPanel = GARTEFENDownloadDataGrid.GartefenDataGrid.Columns[2].GetCellContent(fileItem) as StackPanel;

						if ( null == cellPanel )
							continue;

						for ( int j = 0; j < cellPanel.Children.Count; j++ )
						{
							if ( cellPanel.Children[j] is Button )
							{
								Button cellButton = cellPanel.Children[j] as Button;

								if ( bEnabled )
								{
									cellButton.IsEnabled = bEnabled;
									cellButton.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
								}
								else
								{
									cellButton.IsEnabled = bEnabled;
									cellButton.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
								}
							}
						}
					}
				}

				if ( m_bVisibleContextMenu )
				{
					if ( bEnabled )
						ContextMenuService.SetContextMenu(GARTEFENDownloadDataGrid.GartefenDataGrid, m_listContextMenu);
					else
						ContextMenuService.SetContextMenu(GARTEFENDownloadDataGrid.GartefenDataGrid, null);
				}
			}

			/// <summary>
			/// Checking a row asks for a save target. On success the item is flagged, marked ready
			/// and given an opened stream. If opening the stream fails, or the dialog is cancelled,
			/// the checkbox is cleared and the item returns to unchecked. Any other exception is
			/// swallowed.
			/// </summary>
			private void GartefenCheckBoxStackPanel_CheckedCheckBoxCallBack(object sender, RoutedEventArgs e)
			{
				try
				{
					CheckBox checkBox = sender as CheckBox;

					if ( checkBox != null )
					{
						GARTEFENFileItem fileItem = checkBox.DataContext as GARTEFENFileItem;

						if ( fileItem != null )
						{
							SaveFileDialog saveFileDialog = new SaveFileDialog();
							saveFileDialog.Filter = m_szDialogFilter;
							saveFileDialog.DefaultExt = string.Empty;
							saveFileDialog.FilterIndex = 1;

							if ( saveFileDialog.ShowDialog() == true )
							{
								try
								{
									fileItem.IsCheckedMultiDownloadItem = true;
									fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY;
									fileItem.FileName = saveFileDialog.SafeFileName;
									fileItem.DownloadStream = saveFileDialog.OpenFile();
									ControlCenter_CalculateItemForOnLoadingMode();
								}
								catch ( Exception ex1 )
								{
									checkBox.IsChecked = false;
									fileItem.IsCheckedMultiDownloadItem = false;
									fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
									ControlCenter_CalculateItemForOnLoadingMode();

									FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_SAVEFILE, ex1.Message, string.Empty);
								}
							}
							else
							{
								checkBox.IsChecked = false;
								fileItem.IsCheckedMultiDownloadItem = false;
								fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
								ControlCenter_CalculateItemForOnLoadingMode();
							}
						}
					}
				}
				catch
				{
				}
			}

			/// <summary>
			/// Unchecking resets the status and transferred size and closes the stream. The closed
			/// stream stays on the item until a later check replaces it. The sender must be a
			/// checkbox bound to an item.
			/// </summary>
			private void GartefenCheckBoxStackPanel_UncheckedCheckBoxCallBack(object sender, RoutedEventArgs e)
			{
				CheckBox checkBox = sender as CheckBox;
				GARTEFENFileItem fileItem = checkBox.DataContext as GARTEFENFileItem;

				fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
				fileItem.TransferedSize = 0;

				if ( fileItem.DownloadStream != null )
				{
					fileItem.DownloadStream.Close();
				}

				ControlCenter_CalculateItemForOnLoadingMode();
			}

			/// <summary>
			/// Trims the text, removes tags and each occurrence of two constant strings, splits on
			/// newlines, drops blank lines and joins the rest with two line breaks. Example:
			/// "a\n\nb" becomes a, two line breaks, then b. The final piece gets no breaks. On
			/// error, the error is posted and the text built so far is returned.
			/// </summary>
			private string StringLinebreakReplaceForHTMLTags(string szSourceString)
			{
				StringBuilder sb = new StringBuilder();

				try
				{
					szSourceString = szSourceString.Trim();

					string szTargetString = GARTEFENConfigUtil.RemoveTags(szSourceString);
					szTargetString = szTargetString.Replace(GARTEFENConstants.LINEBREAK_STRING_REGEX, string.Empty).Replace(GARTEFENConstants.TABSPACE_STRING_REGEX, string.Empty);

					string[] szSourceStringArray = szTargetString.Split(new char[]{'\n'});
					int nLineIndex = 0;

					foreach ( string element in szSourceStringArray )
					{
						nLineIndex ++;

						if ( string.Empty == element.Trim() )
							continue;

						if ( nLineIndex == szSourceStringArray.Length )
						{
							sb.Append(element);
						}
						else
						{
							sb.Append(element + Environment.NewLine + Environment.NewLine);
						}
					}
				}
				catch ( Exception ex )
				{
					this.Dispatcher.BeginInvoke(() => FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_INVALIDFILEITEMROW_INDEX_INFORMATION, ex.Message, ex.StackTrace));
				}

				return sb.ToString();
			}

			/// <summary>
			/// Answers the monitor's load-complete message. It clears the monitor's list, sends one
			/// add packet for each ready, paused or finished item with the running finished total
			/// and rate, and queues the list-complete notice last so it follows the adds. Example:
			/// A (100, finished) and B (300, ready) give a total of 400, and both packets carry 100
			/// finished and 25 percent.
			/// </summary>
			private void ControlCenter_ItemProvider()
			{
				if ( m_LocalMessenger == null )
				{
					FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_LOCAL_MESSENGER_EXCEPTION, LocaleResource.MANAGER_ERR_COMMUNICATION, string.Empty);
					return;
				}

				GARTEFENMessagePacket clearPacket = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.CLEAR_LIST_ITEM, string.Empty);
				this.Dispatcher.BeginInvoke(() => m_LocalMessenger.SendMessagePacket(clearPacket));

				double dTotalFileSize = 0;
				double dDownloadedFileSize = 0;

				foreach ( GARTEFENFileItem fileItem in m_FileCollection )
				{
					if ( fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY ||
						 fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE ||
						 fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH )
					{
						dTotalFileSize += fileItem.FileSize;
					}
				}

				foreach ( GARTEFENFileItem fileItem in m_FileCollection )
				{
					if ( fileItem.FileDownloadStatus != GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY &&
						 fileItem.FileDownloadStatus != GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE &&
						 fileItem.FileDownloadStatus != GARTEFENConstants.FileDownloadStatus.DOWN_FINISH )
						continue;

					AddDownloadGridItemPacket addPacket = new AddDownloadGridItemPacket();

					if ( fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH )
						dDownloadedFileSize += fileItem.FileSize;

					addPacket.FileItemType = fileItem.FileItemType;
					addPacket.Key = fileItem.Key;
					addPacket.FileName = fileItem.FileName;
					addPacket.FileSize = fileItem.FileSize;
					addPacket.DownloadURL = fileItem.DownloadURL;
					addPacket.FileDownloadStatus = fileItem.FileDownloadStatus;
					addPacket.szToolTipFileName = fileItem.ToolTipFileName;
					addPacket.TransfedDownloadTotalFileSize = dDownloadedFileSize;

					// With a total size of zero the division is 0 by 0, giving NaN, which becomes
					// 0.
					double dTransferedRate = dDownloadedFileSize * 100.0 / dTotalFileSize;
					if ( double.IsNaN(dTransferedRate) )
						dTransferedRate = 0;

					addPacket.TransfedDownloadTotalFileRate = dTransferedRate;

					// A paused item is reported with zero bytes transferred.
					if ( fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE )
						addPacket.TransferedSize = 0;
					else
						addPacket.TransferedSize = fileItem.TransferedSize;

					GARTEFENMessagePacket sendPacket = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.ADD_DOWNLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<AddDownloadGridItemPacket>(addPacket));
					this.Dispatcher.BeginInvoke(() => m_LocalMessenger.SendMessagePacket(sendPacket));
				}

				this.Dispatcher.BeginInvoke(new Action(NotifyMessageSender));
			}

			/// <summary>
			/// Starts a run when the monitor asks. Ready and paused items count toward the total;
			/// finished items count toward both the total and the finished bytes. Example: A (100,
			/// finished) and B (300, paused) give count 2, finished 100 and total 400. With nothing
			/// counted, a failed result is sent and a no-file error is raised; otherwise the
			/// monitor is told the count and size, and the chain starts at index 0.
			/// </summary>
			private void ControlCenter_TransferStarter()
			{
				m_dDownloadFileSize = 0;
				m_dTotalFileSize = 0;
				m_llTransferringIndex = 0;
				int nSelectedCount = 0;

				m_bManagerClose = false;

				foreach ( GARTEFENFileItem fileItem in m_FileCollection )
				{
					if ( fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY ||
						 fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE )
					{
						nSelectedCount ++;
						m_dTotalFileSize += fileItem.FileSize;
					}
					else if ( fileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH )
					{
						nSelectedCount ++;
						m_dDownloadFileSize += fileItem.FileSize;
						m_dTotalFileSize += fileItem.FileSize;
					}
				}

				if ( nSelectedCount == 0 )
				{
					this.Dispatcher.BeginInvoke(new Action(NotifyResponseResultToMessageSender));
					FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_NOFILE, LocaleResource.MANAGER_ERR_NOFILE, string.Empty);
					return;
				}

				OpenFileDownloadPacket openPacket = new OpenFileDownloadPacket();
				openPacket.DownloadTotalFileCount = nSelectedCount;
				openPacket.DownloadTotalFileSize = m_dTotalFileSize;

				GARTEFENMessagePacket openMessage = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.OPEN_DOWNLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<OpenFileDownloadPacket>(openPacket));
				this.Dispatcher.BeginInvoke(() => m_LocalMessenger.SendMessagePacket(openMessage));

				FileDownloadStarter(0);
			}

			/// <summary>
			/// One link of a sequential chain over the collection. Reaching the end sends a
			/// successful result. A ready or paused item starts an HTTP request whose callback
			/// continues the chain. A finished item is replayed to the monitor and the next index
			/// follows at once. Other items are skipped.
			/// </summary>
			private void FileDownloadStarter(int nTargetItemIndex)
			{
				try
				{
					if ( nTargetItemIndex == m_FileCollection.Count )
					{
						this.Dispatcher.BeginInvoke(new Action(NotifyResponseResultToMessageSenderAsTrue));
						return;
					}

					GARTEFENFileItem targetFileItem = m_FileCollection.GetItemAt(nTargetItemIndex);

					if ( null == targetFileItem )
						return;

					if ( targetFileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_CHECKEDREADY ||
						 targetFileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE )
					{
						// The client HTTP stack is used, with read buffering off, so
						// OnDownloadHTTPResponse reads the body as it arrives.
						HttpWebRequest downloadRequest = (HttpWebRequest)WebRequestCreator.ClientHttp.Create(new Uri(targetFileItem.DownloadURL));
						downloadRequest.Method = GARTEFENConstants.HTTP_METHOD_GET;

						downloadRequest.AllowReadStreamBuffering = false;
						downloadRequest.AllowWriteStreamBuffering = false;
						downloadRequest.UseDefaultCredentials = true;
						downloadRequest.CookieContainer = new CookieContainer();

						// The page's cookies are copied by hand into a fresh container for the
						// document URI, because the client stack does not share the browser's
						// cookies. The value is all that follows the first '=', so a value that
						// itself contains '=' is kept whole.
						string szCookieValues = HtmlPage.Document.Cookies.Trim();
						string[] eachCookieValues = szCookieValues.Split(new char[]{';'});

						foreach ( string copyCookieValues in eachCookieValues )
						{
							string[] splitCookieValues = copyCookieValues.Trim().Split(new char[]{'='});
							if ( splitCookieValues.Length >= 2 )
							{
								try
								{
									downloadRequest.CookieContainer.Add(new Uri(HtmlPage.Document.DocumentUri.AbsoluteUri, UriKind.Absolute), new Cookie(splitCookieValues[0].Trim(), copyCookieValues.Trim().Substring(splitCookieValues[0].Length + 1).Trim()));
								}
								catch ( Exception ex )
								{
									FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_COOKIE_FAILED, ex.Message, ex.StackTrace);
								}
							}
						}

						// The range comes from a constant format and the bytes already in the save
						// stream, so a paused item asks for the data after what it wrote before
						// the pause.
						downloadRequest.Headers[HttpRequestHeader.Range] = string.Format(GARTEFENConstants.REQUEST_DOWNLOAD_HTTP_HEADER_RESUME, targetFileItem.DownloadStream.Length);

						foreach ( KeyValuePair<string, string> headerField in m_DownloadHTTPHeaders )
						{
							downloadRequest.Headers[headerField.Key] = headerField.Value;
						}

						try
						{
							// The state object carries the index, request and item to the
							// callback, which continues the chain with the index plus one.
							downloadRequest.BeginGetResponse(new AsyncCallback(OnDownloadHTTPResponse), new DownloadBox(){ DownloadFileItemIndex = nTargetItemIndex, Request = downloadRequest, DownloadItem = targetFileItem });
						}
						catch ( WebException ex )
						{
							// A WebException here is reported, and its response body is read, and
							// the run ends with a failed result.
							HttpWebResponse errorResponse = (HttpWebResponse)ex.Response;

							using ( System.IO.Stream serverResponseStream = errorResponse.GetResponseStream() )
							{
								System.IO.StreamReader serverResponseStreamReader = new System.IO.StreamReader(serverResponseStream);
								serverResponseStreamReader.ReadToEnd();

								this.Dispatcher.BeginInvoke(() =>
								{
									FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_REMOTE_SERVER, ex.Message, ex.StackTrace);
									NotifyResponseResultToMessageSender();
								});

								serverResponseStreamReader.Close();
								serverResponseStream.Close();
							}

							errorResponse.Close();
						}
					}
					else if ( targetFileItem.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_FINISH )
					{
						// A finished item is replayed as start, update and finish packets so the
						// monitor shows it complete. Its bytes were already added to the finished
						// total by ControlCenter_TransferStarter, so they are not added again.
						// Example: 100 finished out of 400 gives a rate of 25.
						StartDownloadFilePacket startPacket = new StartDownloadFilePacket();
						startPacket.SelectedItemIndex = m_llTransferringIndex;
						startPacket.DownloadCurFileName = targetFileItem.FileName;
						startPacket.DownloadCurFileSize = targetFileItem.FileSize;
						startPacket.FileDownloadStatus = targetFileItem.FileDownloadStatus;

						GARTEFENMessagePacket startMessage = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.START_DOWNLOAD_FILE, GARTEFENConfigUtil.ObjectToString<StartDownloadFilePacket>(startPacket));
						// Events number items from one, while packets number them from zero.
						long nCurTransferringIndex = m_llTransferringIndex + 1;

						this.Dispatcher.BeginInvoke(() =>
						{
							m_LocalMessenger.SendMessagePacket(startMessage);
							FireStartTransferringItemEvent(nCurTransferringIndex);
						});

						UpdateDownloadFilePacket updatePacket = new UpdateDownloadFilePacket();
						updatePacket.SelectedItemIndex = m_llTransferringIndex;
						updatePacket.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_FINISH;
						updatePacket.TransfedDownloadCurFileSize = targetFileItem.FileSize;
						updatePacket.TransfedDownloadTotalFileSize = m_dDownloadFileSize;

						double dTransferedRate = m_dDownloadFileSize * 100.0 / m_dTotalFileSize;
						if ( double.IsNaN(dTransferedRate) )
							dTransferedRate = 0;

						updatePacket.TransfedDownloadTotalFileRate = dTransferedRate;

						// The speed here is the file size times 1000, and the remaining total time
						// is the unfinished bytes divided by that figure.
						double dCurFileSpeed = targetFileItem.FileSize * 1000.0 / 1.0;
						if ( double.IsInfinity(dCurFileSpeed) )
							dCurFileSpeed = 0;

						updatePacket.TransfedDownloadCurFileSpeed = dCurFileSpeed;
						updatePacket.RemainTimeDownloadCurFile = 0;
						updatePacket.RemainTimeDownloadTotalFile = (m_dTotalFileSize - m_dDownloadFileSize) / updatePacket.TransfedDownloadCurFileSpeed;

						GARTEFENMessagePacket updateMessage = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.UPDATE_DOWNLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<UpdateDownloadFilePacket>(updatePacket));
						this.Dispatcher.BeginInvoke(() => m_LocalMessenger.SendMessagePacket(updateMessage));

						FinishDownloadFilePacket finishPacket = new FinishDownloadFilePacket();
						// The index moves on only after it has been used for the finish packet.
						finishPacket.SelectedItemIndex = m_llTransferringIndex++;
						finishPacket.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_FINISH;

						GARTEFENMessagePacket finishMessage = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_DOWNLOAD_FILE, GARTEFENConfigUtil.ObjectToString<FinishDownloadFilePacket>(finishPacket));
						this.Dispatcher.BeginInvoke(() =>
						{
							m_LocalMessenger.SendMessagePacket(finishMessage);
							FireEndTransferringItemEvent(nCurTransferringIndex);
						});

						FileDownloadStarter(nTargetItemIndex + 1);
					}
					else
					{
						// Unchecked items, and an item that a failed run left loading, are not
						// counted by the starter and are passed over.
						FileDownloadStarter(nTargetItemIndex + 1);
					}
				}
				catch ( Exception ex )
				{
					this.Dispatcher.BeginInvoke(() =>
					{
						FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_STOPSURPROCESSINGBYDEXTUPLOAD_INFORMATION, ex.Message, ex.StackTrace);
						NotifyResponseResultToMessageSender();
					});
				}
			}
			
			/// <summary>
			/// Runs as the request's callback and does the reading and file writing itself, posting
			/// messenger sends and event raises through the Dispatcher. Whatever happens, the
			/// finally block posts cleanup that closes the response and aborts the request; when
			/// the item finished, it also closes the stream and starts the next item.
			/// </summary>
			private void OnDownloadHTTPResponse(IAsyncResult asyncResult)
			{
				DownloadBox downloadBox = (DownloadBox)asyncResult.AsyncState;

				int nDownloadFileItemIndex = 0;
				HttpWebRequest downloadRequest = null;
				HttpWebResponse downloadResponse = null;
				GARTEFENFileItem targetFile = null;

				try
				{
					try
					{
						nDownloadFileItemIndex = downloadBox.DownloadFileItemIndex;
						downloadRequest = downloadBox.Request;
						// A failed request throws a WebException here, handled below.
						downloadResponse = (HttpWebResponse)downloadRequest.EndGetResponse(asyncResult);
						targetFile = downloadBox.DownloadItem;

						StartDownloadFilePacket startPacket = new StartDownloadFilePacket();
						startPacket.SelectedItemIndex = m_llTransferringIndex;
						startPacket.DownloadCurFileName = targetFile.FileName;
						startPacket.DownloadCurFileSize = targetFile.FileSize;
						startPacket.FileDownloadStatus = targetFile.FileDownloadStatus;

						GARTEFENMessagePacket startMessage = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.START_DOWNLOAD_FILE, GARTEFENConfigUtil.ObjectToString<StartDownloadFilePacket>(startPacket));
						long nCurTransferringIndex = m_llTransferringIndex + 1;

						this.Dispatcher.BeginInvoke(() =>
						{
							m_LocalMessenger.SendMessagePacket(startMessage);
							FireStartTransferringItemEvent(nCurTransferringIndex);
						});

						// Start time for the speed figure, in milliseconds.
						int nStartTick = Environment.TickCount;

						using ( System.IO.Stream targetResponseStream = downloadResponse.GetResponseStream() )
						{
							try
							{
								// The buffer is never larger than the file. Example: a 0-byte file
								// gets an empty buffer, so the first read returns 0, the loop
								// never runs, and the item is marked finished.
								byte[] downloadBuffer = new byte[(int)Math.Min(GARTEFENConstants.FILE_DOWNLOAD_BUFFER_SIZE, targetFile.FileSize)];
								double downloadedSize = 0;
								int readSize = 0;

								// A paused item appends after the bytes it already has, and its
								// progress starts from that length; any other item writes from the
								// start of the stream.
								if ( targetFile.FileDownloadStatus == GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE )
								{
									targetFile.DownloadStream.Seek(targetFile.DownloadStream.Length, System.IO.SeekOrigin.Begin);
									downloadedSize += targetFile.DownloadStream.Length;
								}
								else
								{
									targetFile.DownloadStream.Seek(0, System.IO.SeekOrigin.Begin);
								}

								// The item is loading from here on; below it becomes finished or
								// paused.
								targetFile.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_LOADING;

								while ( ( readSize = targetResponseStream.Read(downloadBuffer, 0, downloadBuffer.Length) ) > 0 )
								{
									// The stop flag is checked once per chunk. When it is set, the
									// item is paused with its written bytes kept, the response and
									// request are dropped, and the cancel path is posted. The
									// finally block still runs, sees the paused state and leaves
									// the stream open.
									if ( false == m_bManagerClose )
									{
										targetFile.DownloadStream.Write(downloadBuffer, 0, readSize);
										targetFile.DownloadStream.Flush();
									}
									else
									{
										targetFile.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE;
										targetResponseStream.Close();
										downloadRequest.Abort();

										this.Dispatcher.BeginInvoke(new Action(ControlCenter_OnCloseTransferring));
										return;
									}

									downloadedSize += readSize;

									UpdateDownloadFilePacket updateDataPacket = new UpdateDownloadFilePacket();
									updateDataPacket.SelectedItemIndex = m_llTransferringIndex;
									updateDataPacket.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_LOADING;
									updateDataPacket.TransfedDownloadCurFileSize = downloadedSize;
									updateDataPacket.TransfedDownloadTotalFileSize = m_dDownloadFileSize + downloadedSize;

									double dTransferedRate = (m_dDownloadFileSize + downloadedSize) * 100.0 / m_dTotalFileSize;
									if ( double.IsNaN(dTransferedRate) )
										dTransferedRate = 0;

									updateDataPacket.TransfedDownloadTotalFileRate = dTransferedRate;

									// Bytes per second, from the bytes so far and the elapsed
									// milliseconds; zero elapsed time gives infinity, which
									// becomes 0. Example: 50,000 bytes after 500 ms gives 100,000
									// per second, and a 250,000-byte file then has 2 seconds left.
									double dCurFileSpeed = downloadedSize * 1000.0 / (Environment.TickCount - nStartTick);
									if ( double.IsInfinity(dCurFileSpeed) )
										dCurFileSpeed = 0;

									updateDataPacket.TransfedDownloadCurFileSpeed = dCurFileSpeed;
									updateDataPacket.RemainTimeDownloadCurFile = (targetFile.FileSize - downloadedSize) / updateDataPacket.TransfedDownloadCurFileSpeed;
									updateDataPacket.RemainTimeDownloadTotalFile = (m_dTotalFileSize - (m_dDownloadFileSize + downloadedSize)) / updateDataPacket.TransfedDownloadCurFileSpeed;

									GARTEFENMessagePacket updateMessage = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.UPDATE_DOWNLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<UpdateDownloadFilePacket>(updateDataPacket));

									this.Dispatcher.BeginInvoke(() =>
									{
										// The transferred size is written on the UI thread.
										targetFile.TransferedSize = updateDataPacket.TransfedDownloadCurFileSize;
										m_LocalMessenger.SendMessagePacket(updateMessage);
									});
								}

								// The finished total grows by the file's listed size, not by the
								// bytes read.
								targetFile.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_FINISH;
								m_dDownloadFileSize += targetFile.FileSize;

								FinishDownloadFilePacket finishPacket = new FinishDownloadFilePacket();
								finishPacket.SelectedItemIndex = m_llTransferringIndex;
								finishPacket.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_FINISH;

								GARTEFENMessagePacket finishMessage = m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_DOWNLOAD_FILE, GARTEFENConfigUtil.ObjectToString<FinishDownloadFilePacket>(finishPacket));

								this.Dispatcher.BeginInvoke(() =>
								{
									m_LocalMessenger.SendMessagePacket(finishMessage);
									FireEndTransferringItemEvent(nCurTransferringIndex);
								});

								targetResponseStream.Close();

								// Incremented on the callback thread; the next link reads it after
								// the finally block's posted work starts that link.
								m_llTransferringIndex ++;
							}
							catch ( Exception ex )
							{
								// A read or write failure is reported and ends the run with a
								// failed result. The item stays loading, and the cleanup closes
								// its stream.
								this.Dispatcher.BeginInvoke(() =>
								{
									FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_TRANSFERRING_FAILED_INFORMATION, ex.Message, ex.StackTrace);
									NotifyResponseResultToMessageSender();
								});
							}
						}
					}
					catch ( WebException ex )
					{
						// A failed request is reported and ends the run with a failed result.
						HttpWebResponse errorResponse = (HttpWebResponse)ex.Response;

						// A request that failed without a response, as on a network failure, has
						// nothing to read, and is still reported.
						using ( System.IO.Stream serverResponseStream = ( errorResponse != null ) ? errorResponse.GetResponseStream() : System.IO.Stream.Null )
						{
							System.IO.StreamReader serverResponseStreamReader = new System.IO.StreamReader(serverResponseStream);
							serverResponseStreamReader.ReadToEnd();

							this.Dispatcher.BeginInvoke(() =>
							{
								FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_REMOTE_SERVER, ex.Message, ex.StackTrace);
								NotifyResponseResultToMessageSender();
							});

							serverResponseStreamReader.Close();
							serverResponseStream.Close();
						}

						if ( errorResponse != null )
							errorResponse.Close();
					}
					catch ( Exception ex )
					{
						this.Dispatcher.BeginInvoke(() =>
						{
							FireOnErrorEvent(GARTEFENConstants.DEXTDOWNLOADMANAGERWINDOW_STOPSURPROCESSINGBYDEXTUPLOAD_INFORMATION, ex.Message, ex.StackTrace);
							NotifyResponseResultToMessageSender();
						});
					}
				}
				finally
				{
					// Cleanup runs on the UI thread. A finished item has its stream flushed and
					// closed, the counts refreshed and the next index started. A failed item's
					// stream is closed. A paused item's stream is left open so a later run can
					// resume it.
					this.Dispatcher.BeginInvoke(() =>
					{
						if ( null != downloadResponse )
						{
							downloadResponse.Close();
						}

						if ( null != downloadRequest )
						{
							downloadRequest.Abort();
						}

						if ( null != targetFile )
						{
							if ( GARTEFENConstants.FileDownloadStatus.DOWN_FINISH == targetFile.FileDownloadStatus )
							{
								if ( targetFile.DownloadStream != null )
								{
									targetFile.DownloadStream.Flush();
									targetFile.DownloadStream.Close();
								}

								ControlCenter_CalculateItemForOnLoadingMode();
								FileDownloadStarter(nDownloadFileItemIndex + 1);
							}
							else if ( ( GARTEFENConstants.FileDownloadStatus.DOWN_PAUSE != targetFile.FileDownloadStatus ) && ( targetFile.DownloadStream != null ) )
							{
								targetFile.DownloadStream.Flush();
								targetFile.DownloadStream.Close();
							}
						}
					});
				}
			}

			/// <summary>
			/// Filter for the hit test in GartefenDataGrid_MouseRightButtonDown.
			/// </summary>
			private static bool IsDataGridRow(UIElement e)
			{
				return (e is DataGridRow);
			}
			
			/// <summary>
			/// Tells the monitor that the item list is complete.
			/// </summary>
			private void NotifyMessageSender()
			{
				m_LocalMessenger.SendMessagePacket(m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.COMPLETE_LOAD_TOTALFILE, string.Empty));
			}

			/// <summary>
			/// Sends a failed final result and clears the run flag, so the next start message is
			/// accepted.
			/// </summary>
			private void NotifyResponseResultToMessageSender()
			{
				FinishTotalFilePacket finishPacket = new FinishTotalFilePacket();
				finishPacket.isResponseResult = false;
				m_LocalMessenger.SendMessagePacket(m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_DOWNLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(finishPacket)));

				m_bManagerStart = false;
			}

			/// <summary>
			/// Sends a successful final result, clears the run flag and raises transfer complete
			/// with empty packet text.
			/// </summary>
			private void NotifyResponseResultToMessageSenderAsTrue()
			{
				FinishTotalFilePacket finishPacket = new FinishTotalFilePacket();
				finishPacket.isResponseResult = true;
				m_LocalMessenger.SendMessagePacket(m_LocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_DOWNLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(finishPacket)));

				m_bManagerStart = false;

				FireTransferCompleteEvent(string.Empty);
			}

			/// <summary>
			/// Posted by the read loop after a stop request; clears the run flag and raises the
			/// cancel event.
			/// </summary>
			private void ControlCenter_OnCloseTransferring()
			{
				m_bManagerStart = false;
				FireTransferCancelEvent();
			}

		#endregion

		#region Part

			/// <summary>
			/// Makes InitializeComponent load the markup only once.
			/// </summary>
			private bool _contentLoaded;

			/// <summary>
			/// Elements named in the markup, bound by InitializeComponent.
			/// </summary>
			internal Border DownloadManagerRootLine;
			internal Grid DownloadManagerRoot;
			internal Border CenterPanel;
			internal Border DataGridPanel;
			internal GARTEFENDataGrid GARTEFENDownloadDataGrid;
			internal Grid StatusBarPanel;
			internal StackPanel SingleDownloadStatus;
			internal TextBlock txtSingleStatusFileCount;
			internal TextBlock txtSingleStatusTotalSize;
			internal StackPanel MultiDownloadStatus;
			internal TextBlock txtMultiStatusSelectedCount;
			internal TextBlock txtMultiStatusSelectedSize;
			internal TextBlock txtMultiStatusTotalCount;
			internal TextBlock txtMultiStatusTotalSize;
			internal Button btnMultiDownload;

			/// <summary>
			/// Loads the markup for this control, then binds each named element to its field; a
			/// second call returns at once.
			/// </summary>
			[System.Diagnostics.DebuggerNonUserCode]
			public void InitializeComponent()
			{
				if ( _contentLoaded )
				{
					return;
				}
				_contentLoaded = true;
				System.Windows.Application.LoadComponent(this, new System.Uri("/TeldaLin;component/GARTEFENDownloadManagerWindow.xaml", System.UriKind.Relative));
				this.DownloadManagerRootLine = ((System.Windows.Controls.Border)(this.FindName("DownloadManagerRootLine")));
				this.DownloadManagerRoot = ((System.Windows.Controls.Grid)(this.FindName("DownloadManagerRoot")));
				this.CenterPanel = ((System.Windows.Controls.Border)(this.FindName("CenterPanel")));
				this.DataGridPanel = ((System.Windows.Controls.Border)(this.FindName("DataGridPanel")));
				this.GARTEFENDownloadDataGrid = ((TeldaLin.GARTEFENControls.GARTEFENDataGrid)(this.FindName("GARTEFENDownloadDataGrid")));
				this.StatusBarPanel = ((System.Windows.Controls.Grid)(this.FindName("StatusBarPanel")));
				this.SingleDownloadStatus = ((System.Windows.Controls.StackPanel)(this.FindName("SingleDownloadStatus")));
				this.txtSingleStatusFileCount = ((System.Windows.Controls.TextBlock)(this.FindName("txtSingleStatusFileCount")));
				this.txtSingleStatusTotalSize = ((System.Windows.Controls.TextBlock)(this.FindName("txtSingleStatusTotalSize")));
				this.MultiDownloadStatus = ((System.Windows.Controls.StackPanel)(this.FindName("MultiDownloadStatus")));
				this.txtMultiStatusSelectedCount = ((System.Windows.Controls.TextBlock)(this.FindName("txtMultiStatusSelectedCount")));
				this.txtMultiStatusSelectedSize = ((System.Windows.Controls.TextBlock)(this.FindName("txtMultiStatusSelectedSize")));
				this.txtMultiStatusTotalCount = ((System.Windows.Controls.TextBlock)(this.FindName("txtMultiStatusTotalCount")));
				this.txtMultiStatusTotalSize = ((System.Windows.Controls.TextBlock)(this.FindName("txtMultiStatusTotalSize")));
				this.btnMultiDownload = ((System.Windows.Controls.Button)(this.FindName("btnMultiDownload")));
			}

		#endregion
	}
}
