/*
 * Lets page script configure and control the upload manager, and runs PUT uploads one file per
 * request. The ScriptableMember members manage the lowercase exclusion list in
 * lstExcludeExtension, preview visibility and width, button panel position, drag-and-drop and file
 * removal, and most of them end in OnSizeChanged so the layout is recomputed. PutNextReadyFile
 * picks the first ready file item, records its base name and extension, and hands the item to
 * SendFileRequest. SendFileRequest builds the request and starts it asynchronously, passing a
 * PutUploadBox to OnPutRequestStream or OnPutResponse. Build failures raise FireOnErrorEvent and
 * send a FINISH_UPLOAD_TOTALFILE packet with isResponseResult false over gartefenLocalMessenger,
 * while ManagerClose detaches the handlers and drops the shared state.
 */
namespace TeldaLin
{
	using TeldaLin.GARTEFENClasses;
	using TeldaLin.GARTEFENControls;
	using ImageTools;
	using ImageTools.IO.Jpeg;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Browser;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Browser;
	using System.Windows.Controls;
	using System.Windows.Input;

	public partial class GARTEFENUploadManagerWindow : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Only the whole string is trimmed and lowercased before splitting on ';', so
		/// ".EXE;.Bat;;.exe" adds ".exe" and ".bat" while the empty piece and the repeated ".exe"
		/// add nothing. A space after a ';' stays part of its entry, and a null argument throws
		/// inside the try and is reported through FireOnErrorEvent.
		/// </summary>
		[ScriptableMember(ScriptAlias="AddRFilter")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddRFilter(string szAddRFilterItem)
		{
			try 
			{
				string[] names = szAddRFilterItem.Trim().ToLower().Split(new char[] { ';' });
				foreach ( string name in names ) {
					if ((!string.IsNullOrEmpty(name)) && 
						(!this.lstExcludeExtension.Contains(name)))
					{
						this.lstExcludeExtension.Add(name);
					}
				}
			}
			catch ( Exception e ) {  this.FireOnErrorEvent("TeldaLin.AddRFilter", e.Message, e.StackTrace); }
		}

		[ScriptableMember(ScriptAlias="ClearRFilter")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearRFilter()
		{
			// Not wrapped in a try, unlike AddRFilter, so a null list after ManagerClose throws to
			// the caller.
			this.lstExcludeExtension.Clear();
		}

		[ScriptableMember(ScriptAlias="VisibleImagePreview")]
		public bool VisibleImagePreview
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return this.isThumbnailVisible;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				// Storing the flag alone would not change the screen, so OnSizeChanged re-lays out
				// the panels.
				this.isThumbnailVisible = value;
				OnSizeChanged();
				return;
			}
		}

		[ScriptableMember(ScriptAlias="ButtonPanelPosition")]
		public string ButtonPanelPosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return this.buttonPanelPosition;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				// The value is upper-cased before it is compared, and anything other than the two
				// panel constants leaves the position and layout unchanged; a null value throws
				// here.
				string str = value.ToUpper();
				if ((str.Equals(GARTEFENConstants.UPLOAD_MANAGER_BUTTON_PANEL_RIGHT) || str.Equals(GARTEFENConstants.UPLOAD_MANAGER_BUTTON_PANEL_BOTTOM)))
				{
					this.buttonPanelPosition = str;
					OnSizeChanged();
				}
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BeginEditUploadDataGrid()
		{
			// Marks the transfer as cancelled and no longer in progress before the grid is made
			// editable again.
			this._isCanceled = true;
			this._isTransferringFileItem = false;
			// In put mode each item's FileName is restored from putUploadFileNames by position,
			// which relies on both lists being in the same order; if the counts differ, nothing is
			// restored.
			if ( this.isPutMode && this.gartefenDataUploadItem.Count == this.putUploadFileNames.Count )
			{
				for ( int index = 0; index < this.gartefenDataUploadItem.Count; index++ ) {
					GARTEFENFileItem fileItem = (GARTEFENFileItem)this.gartefenDataUploadItem.GetItemAt(index);
					fileItem.FileName = this.putUploadFileNames[index];
				}
			}
			this.SetButtonsEnabled(true);
		}

		[ScriptableMember(ScriptAlias="ImagePreviewWidth")]
		public double ImagePreviewWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)] set {
				try {
					double actualWidth = 0.0;
					// Before layout the host content can report zero width, so the plugin
					// element's clientWidth is read from the HTML page instead.
					if ( System.Windows.Application.Current.Host.Content.ActualWidth == 0.0 ) {
						ScriptObject objElement = (ScriptObject)HtmlPage.Document.GetElementById(HtmlPage.Plugin.Id);
						actualWidth = (double)objElement.GetProperty("clientWidth");
					}
					else {
						actualWidth = System.Windows.Application.Current.Host.Content.ActualWidth;
					}
					// With buttons on the right, 111 pixels are kept for the button panel, so at
					// an available width of 800 a value of 600 is accepted but 700 is not, since
					// the limit is 689.
					if ( this.buttonPanelPosition.Equals(GARTEFENConstants.UPLOAD_MANAGER_BUTTON_PANEL_RIGHT) && this.isButtonMode ) {
						if ( value > 0.0 && value < actualWidth -  111.0 ) {
							this.MainControlPanel.ColumnDefinitions[0].Width = new GridLength(value, GridUnitType.Pixel);
							this.EmptySpace.Width = value;
							this.leftPanelWidth = value;
							this.OnSizeChanged();
						}
						else {
							// An out-of-range width clears the preview and restores the last
							// accepted width, kept in this.leftPanelWidth.
							this.ResetPreviewImage();
							this.MainControlPanel.ColumnDefinitions[0].Width = new GridLength(this.leftPanelWidth, GridUnitType.Pixel);
							this.EmptySpace.Width = this.leftPanelWidth;
							this.OnSizeChanged();
						}
					}
					else if ( value > 0.0 && value < actualWidth - 20.0 ) {
						this.MainControlPanel.ColumnDefinitions[0].Width = new GridLength(value, GridUnitType.Pixel);
						this.EmptySpace.Width = value;
						this.leftPanelWidth = value;
						this.OnSizeChanged();
					}
					else {
						this.ResetPreviewImage();
						this.MainControlPanel.ColumnDefinitions[0].Width = new GridLength(this.leftPanelWidth, GridUnitType.Pixel);
						this.EmptySpace.Width = this.leftPanelWidth;
						this.OnSizeChanged();
					}
				}
				catch ( Exception ) {
				}
			}
		}

		[ScriptableMember(ScriptAlias="EnableDragDrop")]
		public bool EnableDragDrop
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				// The drop setting is only applied when this.canDropFile is set. Otherwise the call is
				// ignored.
				if ( this.canDropFile )
					this.UploadManagerRoot.AllowDrop = value;
			}
		}

		[ScriptableMember(ScriptAlias="RemoveSelectedFile")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveSelectedFile()
		{
			// Acts only while both delete buttons are enabled, so script cannot remove files when
			// the UI would not allow it.
			if ((this.btnBottomFileDelete.IsEnabled) && (this.btnRightFileDelete.IsEnabled))
			{
				this.WhileFileRemove();
			}
		}

		[ScriptableMember(ScriptAlias="RemoveAllFile")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAllFile()
		{
			if ( (this.btnBottomFileDelete.IsEnabled ) && ( this.btnRightFileDelete.IsEnabled ) ) {
                int icount = this.gartefenDataUploadItem.Count;
				// Removing from the last item backwards keeps each index valid as the collection
				// shrinks.
				while(icount > 0) {
					GARTEFENFileItem fileItem = ( GARTEFENFileItem)this.gartefenDataUploadItem.GetItemAt(icount - 1 );
					for ( int j = 0; j < this.customFormItems.Count; j++ ) {
						CustomFormItem formItem = (CustomFormItem)this.customFormItems.ElementAt(j);
						// A custom form item whose FormValue matches the removed file's UploadedID
						// loses its FormKey, unlinking it from that file.
						if(fileItem.UploadedID.Equals(formItem.FormValue))
							formItem.FormKey = "";
					}
					this.gartefenDataUploadItem.Remove(fileItem);
					this.RefreshTotalFileCountAndSize();
                    icount--;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ManagerClose()
		{
			// Each -= builds a new delegate, which still detaches the handler because delegate
			// equality compares target and method.
			base.Loaded -= new RoutedEventHandler(this.UserControl_Loaded);
			this.btnRightFileAppend.Click -= new RoutedEventHandler(this.btnFileAppend_Click);
			this.btnBottomFileAppend.Click -= new RoutedEventHandler(this.btnFileAppend_Click);
			this.btnRightFileDelete.Click -= new RoutedEventHandler(this.btnFileDelete_Click);
			this.btnBottomFileDelete.Click -= new RoutedEventHandler(this.btnFileDelete_Click);
			this.btnBottomFileUpload.Click -= new RoutedEventHandler(this.btnFileUpload_Click);
			this.btnRightFileUpload.Click -= new RoutedEventHandler(this.btnFileUpload_Click);
			this.GARTEFENUploadDataGrid.GartefenDataGrid.SizeChanged -= new SizeChangedEventHandler(this.OnEvent_SizeChanged);
			this.GARTEFENUploadDataGrid.GartefenDataGrid.LayoutUpdated -= new EventHandler(this.OnEvent_LayoutUpdated);
			this.GARTEFENUploadDataGrid.GartefenDataGrid.RemoveHandler(System.Windows.Controls.Control.KeyDownEvent, new KeyEventHandler(this.GARTEFENUploadDataGrid_KeyDown));
			this.GARTEFENUploadDataGrid.GartefenDataGrid.RemoveHandler(System.Windows.Controls.Control.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.GARTEFENUploadDataGrid_MouseLeftButtonDown));
			this.GARTEFENUploadDataGrid.GartefenDataGrid.LoadingRow -= new EventHandler<DataGridRowEventArgs>(this.GartefenDataGrid_LoadingRow);
			this.GARTEFENUploadDataGrid.GartefenDataGrid.MouseRightButtonDown -= new MouseButtonEventHandler(this.GARTEFENUploadDataGrid_MouseRightButtonDown);
			this.UploadManagerRoot.AllowDrop = false;
			this.UploadManagerRoot.Drop -= new DragEventHandler(this.UploadManagerRoot_Drop);
			ContextMenuService.SetContextMenu((DependencyObject)this.GARTEFENUploadDataGrid.GartefenDataGrid, null);
			int colleciontCount = this.gartefenDataUploadItem.Count;
			// Going from the end lets RemoveAt(i) run without shifting the items still to be
			// visited.
			for ( int i = colleciontCount - 1; i >= 0; i -- ) {
				GARTEFENFileItem item = ( GARTEFENFileItem)this.gartefenDataUploadItem.GetItemAt(i);
				if ( item != null ) {
					// An item without a stream throws here; that is swallowed, and the item is
					// removed all the same.
					try {
						item.UploadStream.Close();
						item.UploadStream = null;
					}
					catch {
					}
				}
				this.gartefenDataUploadItem.RemoveAt(i);
			}
			int iCount = this.customFormItems.Count - 1;
			while(iCount > 0) {
				this.customFormItems.RemoveAt(iCount);
				iCount --;
			}
			// After these fields are nulled, members that use the item list, form items or
			// exclusion list fail if called again.
			this.gartefenDataUploadItem = null;
			this.customFormItems = null;
			this.lstExcludeExtension.Clear();
			this.lstExcludeExtension = null;
			this.timerImageResizeConstant.Tick -= new EventHandler(this.OnTimerIntervalMonitor);
			this.gartefenLocalMessenger.MsgSender.SendCompleted -= new EventHandler<System.Windows.Messaging.SendCompletedEventArgs>(this.OnSendCompleted);
			this.gartefenLocalMessenger.MsgReceiver.MessageReceived -= new EventHandler<System.Windows.Messaging.MessageReceivedEventArgs>(this.StartUploadDataGridList);
			this.gartefenLocalMessenger = null;
			System.Windows.Application.Current.Host.Content.Resized -= new EventHandler(this.Content_Resized);
			this.putUploadFileNames.Clear();
			this.httpHeaders.Clear();
			this.responseData = null;
			this.currentIncludeExtension = null;
			this.currentExcludeExtension = null;
			this.rightMouseClickMenu = null;
			this.systemDefaultEncoding = null;
			this.timerImageResizeConstant = null;
			this.putUploadFileNames = null;
			this.httpHeaders = null;
			// Collection and finalizers are forced so the closed streams and released objects are
			// reclaimed now.
			lock ( this ) {
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutNextReadyFile()
		{
			int iCount = 0;
			// At most one request is started per call, since the method returns as soon as it
			// finds an item that is a file entry with UP_READY status.
			foreach ( GARTEFENFileItem fileItem in this.gartefenDataUploadItem ) {
				iCount++;
				if ( fileItem.FileItemType == GARTEFENConstants.TYPEKEY_FILEITEMS && fileItem.FileUploadStatus == GARTEFENConstants.FileUploadStatus.UP_READY ) {
					string szFileName = fileItem.FileName;
					if ( szFileName.IndexOf(".") > 0 || szFileName.LastIndexOf(".") < szFileName.Length ) {
						// For "report.final.pdf" the base name is "report.final" and the extension
						// ".pdf", taken from the last dot.
						this.putFileBaseName = Path.GetFileNameWithoutExtension(szFileName);
						this.putFileExtension = Path.GetExtension(szFileName);
					}
					else {
						this.putFileBaseName = szFileName;
						this.putFileExtension = string.Empty;
					}
					this.SendFileRequest("PUT", fileItem);
					return;
				}
			}
			// Reached when the loop ends without starting a request; FinishAndApplyFileNames is
			// queued on the dispatcher and runs later on the UI thread.
			if ( iCount == this.gartefenDataUploadItem.Count )
				base.Dispatcher.BeginInvoke(new Action(this.FinishAndApplyFileNames));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SendFileRequest(string szMethod, GARTEFENFileItem fileItem)
		{
			try {
				Uri requestUri;
				// UrlEncode writes spaces as '+', which a path segment would not read as a space,
				// so "my file.txt" becomes "my%20file.txt" before being joined to uploadURL with a
				// single '/'.
				string szEncodedName = HttpUtility.UrlEncode(fileItem.FileName).Replace("+", "%20");
				if ( this.uploadURL.EndsWith("/") )
					requestUri = new Uri(string.Format("{0}{1}", this.uploadURL, szEncodedName));
				else
					requestUri = new Uri(string.Format("{0}/{1}", this.uploadURL, szEncodedName));

				// ClientHttp uses the client HTTP stack, which supports PUT and the per-request
				// cookie container filled below.
				HttpWebRequest request = (HttpWebRequest)WebRequestCreator.ClientHttp.Create(requestUri);
				// GET turns off both read and write buffering; PUT turns off write buffering,
				// which requires ContentLength to be set up front from FileSize. Any other method
				// returns without a request or an error.
				if ( szMethod.Equals("GET") ) {
					request.Method = szMethod;
					request.AllowReadStreamBuffering = false;
					request.AllowWriteStreamBuffering = false;
				}
				else if ( szMethod.Equals("PUT") ) {
					request.Method = szMethod;
					request.AllowWriteStreamBuffering = false;
					request.ContentLength = Convert.ToInt64(fileItem.FileSize);
				}
				else {
					return;
				}

				// Each request gets a new container filled from the page's document.cookie for the
				// page URI; an entry without '=' is skipped.
				request.CookieContainer = new CookieContainer();
				string[] cookies = HtmlPage.Document.Cookies.Trim().Split(new char[] { ';' });
				foreach ( string cookie in cookies ) {
					// The value is all that follows the first '=', so a value that itself contains
					// '=' is kept whole.
					string[] pair = cookie.Trim().Split(new char[] { '=' });
					if ( pair.Length < 2 )
						continue;
					try {
						request.CookieContainer.Add(new Uri(HtmlPage.Document.DocumentUri.AbsoluteUri, UriKind.Absolute), new Cookie(pair[0].Trim(), cookie.Trim().Substring(pair[0].Length + 1).Trim()));
					}
					catch ( Exception ex ) {
						// A cookie that cannot be added is reported and a failed-finish packet is
						// sent, but the loop continues and the request is still started.
						this.FireOnErrorEvent("TeldaLin.SendFileRequest", ex.Message, ex.StackTrace);
						FinishTotalFilePacket cookiePacket = new FinishTotalFilePacket();
						cookiePacket.isResponseResult = false;
						this.gartefenLocalMessenger.SendMessagePacket(this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(cookiePacket)));
					}
				}

				foreach ( KeyValuePair<string, string> header in this.httpHeaders ) {
					// Headers are assigned by key, so a stored header replaces any value already
					// set under that name.
					request.Headers[header.Key] = header.Value;
				}
				request.UseDefaultCredentials = true;

				// The box carries the request and its item into the async callback; GET goes
				// straight to the response, while PUT first opens the request stream for the file
				// body.
				PutUploadBox uploadBox = new PutUploadBox();
				uploadBox.Request = request;
				uploadBox.UploadItem = fileItem;
				if ( szMethod.Equals("GET") )
					request.BeginGetResponse(new AsyncCallback(this.OnPutResponse), uploadBox);
				else
					request.BeginGetRequestStream(new AsyncCallback(this.OnPutRequestStream), uploadBox);
			}
			catch ( Exception e ) {
				// Any failure while building or starting the request ends the upload with an
				// unsuccessful finish packet, so the receiver of the local message learns the
				// transfer stopped.
				this.FireOnErrorEvent("TeldaLin.SendFileRequest", e.Message, e.StackTrace);
				FinishTotalFilePacket finishPacket = new FinishTotalFilePacket();
				finishPacket.isResponseResult = false;
				this.gartefenLocalMessenger.SendMessagePacket(this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(finishPacket)));
			}
		}
	}
}
