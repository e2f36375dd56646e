/*
 * Uploads selected items over HTTP in one of two ways and reports progress as it goes. One way
 * sends form fields and files together in one request body, and the other sends one file per
 * request as its raw bytes. Both callbacks write in buffered blocks and check _isCanceled between
 * writes. They send start, update and finish packets through gartefenLocalMessenger and raise
 * events, queued on the Dispatcher. They share transferredTotalFileSize, uploadTotalFileSize and
 * responseData, and both hand the request to OnUploadResponse, which appends the reply to
 * responseData. Two script-callable members are included, one toggling data grid columns and one
 * holding a trimmed string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using TeldaLin.GARTEFENClasses;
using TeldaLin.GARTEFENControls;

namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        /// <summary>
        /// Completion callback for the request stream of the single-request path. It runs in three
        /// stages: it counts matching items and sends the open packet, then writes every form field
        /// part, then writes each matching file as a part with a trailing string. It ends with the
        /// closing boundary, after which the response is requested.
        /// </summary>
        private void OnPostRequestStream(IAsyncResult result)
        {
            try
            {
                PostUploadBox postUploadBox = (PostUploadBox)result.AsyncState;
                HttpWebRequest request = postUploadBox.Request;
                // The body stream is only available after this call ends the pending
                // BeginGetRequestStream. Every later write goes to it.
                Stream stream = request.EndGetRequestStream(result);
                OpenFileUploadPacket openFileUploadPacket = new OpenFileUploadPacket();
                int num = 0;
                // The count covers only items whose FileItemType equals the decoded string. Other
                // items are not counted here.
                foreach (GARTEFENFileItem current in postUploadBox.FileItemCollection)
                {
                    if (current.FileItemType == EncodedStrings.Get(11602))
                    {
                        num++;
                    }
                }
                openFileUploadPacket.UploadTotalFileCount = num;
                // uploadTotalFileSize is used as is here. It is also the denominator of every
                // percentage and remaining-time figure below.
                openFileUploadPacket.UploadTotalFileSize = this.uploadTotalFileSize;
                GARTEFENMessagePacket openPacket = this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.OPEN_UPLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<OpenFileUploadPacket>(openFileUploadPacket));
                // The messenger call is queued on the Dispatcher, not made on this callback's
                // thread. The open packet is therefore queued before any body bytes are written,
                // though it is sent later.
                base.Dispatcher.BeginInvoke(delegate
                {
                    this.gartefenLocalMessenger.SendMessagePacket(openPacket);
                });
                // Form fields go out before any file data. Each field becomes its own part, made
                // of the boundary line, a header holding FormKey, two fixed strings, FormValue and
                // a trailing string. The part is encoded with systemDefaultEncoding.
                foreach (CustomFormItem current2 in postUploadBox.FormItemCollection)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(this.multipartBoundaryLine);
                    stringBuilder.Append(string.Format(EncodedStrings.Get(11630), current2.FormKey));
                    stringBuilder.Append(EncodedStrings.Get(11718));
                    stringBuilder.Append(EncodedStrings.Get(11726));
                    stringBuilder.Append(current2.FormValue);
                    stringBuilder.Append(EncodedStrings.Get(11734));
                    byte[] bytes = this.systemDefaultEncoding.GetBytes(stringBuilder.ToString());
                    // Cancellation is checked after each part is built and before it is written.
                    // On cancel the stream is closed, the request aborted and
                    // CancelDuringFormItems queued, and no response is requested. The later cancel
                    // points do the same with their own handler, so the handler shows how far the
                    // body got.
                    if (!this._isCanceled)
                    {
                        this.WriteRequestBlocks(stream, bytes, bytes.Length, false);
                        continue;
                    }
                    stream.Close();
                    request.Abort();
                    base.Dispatcher.BeginInvoke(new Action(this.CancelDuringFormItems));
                    return;
                }
                long num2 = 0L;
                // num2 is the 0-based row index. It counts only items that pass the filter below,
                // so skipped items leave no gap in the indices.
                foreach (GARTEFENFileItem garteFenFileItem in postUploadBox.FileItemCollection)
                {
                    if (garteFenFileItem.FileItemType != EncodedStrings.Get(11742))
                    {
                        continue;
                    }
                    StartUploadFilePacket startUploadFilePacket = new StartUploadFilePacket();
                    startUploadFilePacket.SelectedItemIndex = num2;
                    startUploadFilePacket.UploadCurFileName = garteFenFileItem.FileName;
                    startUploadFilePacket.UploadCurFileSize = garteFenFileItem.FileSize;
                    GARTEFENMessagePacket startPacket = this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.START_UPLOAD_FILE, GARTEFENConfigUtil.ObjectToString<StartUploadFilePacket>(startUploadFilePacket));
                    // curTransferringIndex is a new local each iteration. Because of that, the
                    // delegates queued here and after the file still see this file's 1-based
                    // number after num2 moves on. Example: for the third matching item, num2 is 2
                    // and both events get 3.
                    long curTransferringIndex = num2 + 1L;
                    base.Dispatcher.BeginInvoke(delegate
                    {
                        this.FireOnStartTransferringItemEvent(curTransferringIndex);
                        this.gartefenLocalMessenger.SendMessagePacket(startPacket);
                    });
                    // The tick count is taken per file, so speed is measured from the start of
                    // this file, not from the start of the upload.
                    int tickCount = Environment.TickCount;
                    StringBuilder headerBuilder = new StringBuilder();
                    headerBuilder.Append(this.multipartBoundaryLine);
                    headerBuilder.Append(string.Format(EncodedStrings.Get(11770), this.uploadFileFieldName, garteFenFileItem.FileName));
                    headerBuilder.Append(EncodedStrings.Get(11890));
                    headerBuilder.Append(EncodedStrings.Get(11898));
                    headerBuilder.Append(EncodedStrings.Get(11978));
                    headerBuilder.Append(EncodedStrings.Get(11986));
                    byte[] headerBytes = this.systemDefaultEncoding.GetBytes(headerBuilder.ToString());
                    if (this._isCanceled)
                    {
                        stream.Close();
                        request.Abort();
                        base.Dispatcher.BeginInvoke(new Action(this.CancelBeforeFileHeader));
                        return;
                    }
                    // The part header is written only after the cancel check, so a cancel here
                    // leaves no partial header in the body.
                    this.WriteRequestBlocks(stream, headerBytes, headerBytes.Length, false);
                    FileStream uploadStream = garteFenFileItem.UploadStream;
                    // Seeking to 0 sends the whole file whatever position the stream was left at.
                    uploadStream.Seek(0L, SeekOrigin.Begin);
                    int read = 0;
                    int transferred = 0;
                    // The buffer is never larger than the file. Example: a 1000-byte file gets a
                    // 1000-byte buffer when the constant is larger. An empty file gets a
                    // zero-length buffer, Read returns 0 at once, and only its header and trailer
                    // are written.
                    byte[] array = new byte[Math.Min(GARTEFENConstants.FILE_UPLOAD_BUFFER_SIZE, uploadStream.Length)];
                    while ((read = uploadStream.Read(array, 0, array.Length)) != 0)
                    {
                        if (this._isCanceled)
                        {
                            stream.Close();
                            request.Abort();
                            base.Dispatcher.BeginInvoke(new Action(this.CancelDuringFileData));
                            return;
                        }
                        // Only read bytes are written. The final block may be shorter than the
                        // buffer.
                        this.WriteRequestBlocks(stream, array, read, false);
                        transferred += read;
                        UpdateUploadFilePacket updateUploadFilePacket = new UpdateUploadFilePacket();
                        updateUploadFilePacket.SelectedItemIndex = num2;
                        updateUploadFilePacket.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_LOADING;
                        updateUploadFilePacket.TransfedUploadCurFileSize = transferred;
                        updateUploadFilePacket.TransfedUploadTotalFileSize = this.transferredTotalFileSize + transferred;
                        // Percentage of all selected bytes sent so far, counting earlier files
                        // (transferredTotalFileSize) plus this one. With nothing selected (uploadTotalFileSize is 0) and nothing sent,
                        // 0/0 gives NaN, which is shown as 0.
                        double transfedUploadTotalFileRate = (this.transferredTotalFileSize + transferred) * 100.0 / this.uploadTotalFileSize;
                        if (double.IsNaN(transfedUploadTotalFileRate))
                        {
                            transfedUploadTotalFileRate = 0.0;
                        }
                        updateUploadFilePacket.TransfedUploadTotalFileRate = transfedUploadTotalFileRate;
                        // Elapsed milliseconds since this file's header was built. A zero reading
                        // is replaced by 1 so the division stays finite.
                        double elapsed = (double)(Environment.TickCount - tickCount);
                        double divisor = (elapsed != 0.0) ? elapsed : 1.0;
                        // Speed is in bytes per second. Example: 65536 bytes after 500 ms gives
                        // 65536 × 1000 / 500 = 131072.
                        double speed = transferred * 1000.0 / divisor;
                        if (double.IsInfinity(speed))
                        {
                            speed = 0.0;
                        }
                        updateUploadFilePacket.TransfedUploadCurFileSpeed = speed;
                        // Both remaining times are bytes left divided by this file's current
                        // speed, giving seconds. Example: FileSize 10000, 4000 sent, speed 2000
                        // gives 3. The total estimate uses this file's speed for the other files
                        // too.
                        updateUploadFilePacket.RemainTimeUploadCurFile = (garteFenFileItem.FileSize - transferred) / updateUploadFilePacket.TransfedUploadCurFileSpeed;
                        updateUploadFilePacket.RemainTimeUploadTotalFile = (this.uploadTotalFileSize - (this.transferredTotalFileSize + transferred)) / updateUploadFilePacket.TransfedUploadCurFileSpeed;
                        GARTEFENMessagePacket updatePacket = this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.UPDATE_UPLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<UpdateUploadFilePacket>(updateUploadFilePacket));
                        base.Dispatcher.BeginInvoke(delegate
                        {
                            this.gartefenLocalMessenger.SendMessagePacket(updatePacket);
                        });
                    }
                    // This trailing string ends the file part. It is written before the next
                    // part's boundary line.
                    byte[] bytes2 = this.systemDefaultEncoding.GetBytes(EncodedStrings.Get(11994));
                    if (this._isCanceled)
                    {
                        stream.Close();
                        request.Abort();
                        base.Dispatcher.BeginInvoke(new Action(this.CancelAfterFileData));
                        return;
                    }
                    this.WriteRequestBlocks(stream, bytes2, bytes2.Length, false);
                    // transferredTotalFileSize adds the declared file size, not the bytes counted. The totals for the
                    // next file start from it.
                    this.transferredTotalFileSize += garteFenFileItem.FileSize;
                    // The finish packet and end event are queued only after the trailer is
                    // written.
                    FinishUploadFilePacket finishUploadFilePacket = new FinishUploadFilePacket();
                    finishUploadFilePacket.SelectedItemIndex = num2;
                    finishUploadFilePacket.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_FINISH;
                    GARTEFENMessagePacket finishPacket = this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_FILE, GARTEFENConfigUtil.ObjectToString<FinishUploadFilePacket>(finishUploadFilePacket));
                    base.Dispatcher.BeginInvoke(delegate
                    {
                        this.FireOnEndTransferringItemEvent(curTransferringIndex);
                        this.gartefenLocalMessenger.SendMessagePacket(finishPacket);
                    });
                    // The index advances only after a file has been fully written.
                    num2 += 1L;
                }
                // The closing boundary is the only write here that passes true as the last
                // argument.
                byte[] bytes3 = this.systemDefaultEncoding.GetBytes(this.multipartClosingBoundary);
                if (!this._isCanceled)
                {
                    this.WriteRequestBlocks(stream, bytes3, bytes3.Length, true);
                }
                else
                {
                    stream.Close();
                    request.Abort();
                    // A cancel at this point queues ResumeUpload, unlike the earlier cancel
                    // points.
                    base.Dispatcher.BeginInvoke(new Action(this.ResumeUpload));
                    return;
                }
                // The stream is closed before BeginGetResponse so the body is complete when the
                // reply is requested. The request is passed as the state that OnUploadResponse
                // casts back.
                stream.Close();
                request.BeginGetResponse(new AsyncCallback(this.OnUploadResponse), request);
                // The boundary strings are emptied after the body is done, so they hold values
                // only while one request is being written.
                this.multipartBoundary = string.Empty;
                this.multipartBoundaryLine = string.Empty;
                this.multipartClosingBoundary = string.Empty;
            }
            catch (Exception exception)
            {
                // Any exception from the steps above is reported with its message and stack trace
                // through FireOnErrorEvent on the Dispatcher.
                base.Dispatcher.BeginInvoke(delegate
                {
                    this.FireOnErrorEvent("TeldaLin.OnRequestStream", exception.Message, exception.StackTrace);
                });
            }
        }

        /// <summary>
        /// Callback for the per-file request. The whole body is the raw file bytes with no
        /// multipart framing. currentUploadIndex is the row index shared across these calls; it only advances after
        /// a file finishes.
        /// </summary>
        private void OnPutRequestStream(IAsyncResult result)
        {
            try
            {
                // The state carries the request and the one item it uploads.
                PutUploadBox putUploadBox = (PutUploadBox)result.AsyncState;
                HttpWebRequest request = putUploadBox.Request;
                GARTEFENFileItem uploadItem = putUploadBox.UploadItem;
                StartUploadFilePacket startUploadFilePacket = new StartUploadFilePacket();
                startUploadFilePacket.SelectedItemIndex = this.currentUploadIndex;
                startUploadFilePacket.UploadCurFileName = uploadItem.FileName;
                startUploadFilePacket.UploadCurFileSize = uploadItem.FileSize;
                GARTEFENMessagePacket startPacket = this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.START_UPLOAD_FILE, GARTEFENConfigUtil.ObjectToString<StartUploadFilePacket>(startUploadFilePacket));
                // Captured as a local so the queued delegates keep this file's 1-based number
                // after currentUploadIndex advances at the end.
                long curTransferringIndex = this.currentUploadIndex + 1L;
                base.Dispatcher.BeginInvoke(delegate
                {
                    this.FireOnStartTransferringItemEvent(curTransferringIndex);
                    this.gartefenLocalMessenger.SendMessagePacket(startPacket);
                });
                // Timing starts before the request stream is obtained, so the measured speed also
                // includes the time spent waiting for the stream.
                int tickCount = Environment.TickCount;
                // The using block disposes the stream on every way out, including the cancel
                // return.
                using (Stream stream = request.EndGetRequestStream(result))
                {
                    try
                    {
                        // Seeking to 0 sends the whole file whatever position the stream was left
                        // at.
                        uploadItem.UploadStream.Seek(0L, SeekOrigin.Begin);
                        int num = 0;
                        int num2 = 0;
                        byte[] array = new byte[Math.Min(GARTEFENConstants.FILE_UPLOAD_BUFFER_SIZE, uploadItem.UploadStream.Length)];
                        while ((num = uploadItem.UploadStream.Read(array, 0, array.Length)) != 0)
                        {
                            if (!this._isCanceled)
                            {
                                // True is passed only for the block that leaves the stream
                                // position equal to FileSize, which marks it as the final write.
                                if (uploadItem.UploadStream.Position != uploadItem.FileSize)
                                {
                                    this.WriteRequestBlocks(stream, array, num, false);
                                }
                                else
                                {
                                    this.WriteRequestBlocks(stream, array, num, true);
                                }
                            }
                            else
                            {
                                // On cancel the request is aborted and ContinueUpload is queued.
                                // currentUploadIndex is not advanced, and no response is
                                // requested.
                                stream.Close();
                                request.Abort();
                                base.Dispatcher.BeginInvoke(new Action(this.ContinueUpload));
                                return;
                            }
                            num2 += num;
                            UpdateUploadFilePacket updateUploadFilePacket = new UpdateUploadFilePacket();
                            updateUploadFilePacket.SelectedItemIndex = this.currentUploadIndex;
                            updateUploadFilePacket.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_LOADING;
                            updateUploadFilePacket.TransfedUploadCurFileSize = num2;
                            updateUploadFilePacket.TransfedUploadTotalFileSize = this.transferredTotalFileSize + num2;
                            // Example: 3000 bytes from earlier files, 1000 sent of this file, and
                            // a total of 8000 give 4000 × 100 / 8000 = 50.
                            double transfedUploadTotalFileRate = (double)(100 * (this.transferredTotalFileSize + (double)num2)) / this.uploadTotalFileSize;
                            if (double.IsNaN(transfedUploadTotalFileRate))
                            {
                                transfedUploadTotalFileRate = 0.0;
                            }
                            updateUploadFilePacket.TransfedUploadTotalFileRate = transfedUploadTotalFileRate;
                            double num3 = (double)(Environment.TickCount - tickCount);
                            double num4 = 0.0;
                            num4 = num3;
                            // A zero elapsed time becomes 1 ms, as in the single-request path, so
                            // the speed stays finite.
                            num4 = ((num3 != 0.0) ? num4 : 1.0);
                            double num5 = (double)num2 * 1000.0 / num4;
                            if (double.IsInfinity(num5))
                            {
                                num5 = 0.0;
                            }
                            updateUploadFilePacket.TransfedUploadCurFileSpeed = num5;
                            // Bytes left divided by bytes per second gives seconds. The total
                            // estimate uses this file's speed for all remaining bytes.
                            updateUploadFilePacket.RemainTimeUploadCurFile = (uploadItem.FileSize - num2) / updateUploadFilePacket.TransfedUploadCurFileSpeed;
                            updateUploadFilePacket.RemainTimeUploadTotalFile = (this.uploadTotalFileSize - (this.transferredTotalFileSize + num2)) / updateUploadFilePacket.TransfedUploadCurFileSpeed;
                            GARTEFENMessagePacket updatePacket = this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.UPDATE_UPLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<UpdateUploadFilePacket>(updateUploadFilePacket));
                            base.Dispatcher.BeginInvoke(delegate
                            {
                                this.gartefenLocalMessenger.SendMessagePacket(updatePacket);
                            });
                        }
                        // responseData gathers the reply text. For each file sent here, it records the name
                        // and size before the server's reply is appended.
                        this.responseData.Append(EncodedStrings.Get(12002));
                        this.responseData.Append(uploadItem.FileName);
                        this.responseData.Append(EncodedStrings.Get(12010));
                        this.responseData.Append(uploadItem.FileSize.ToString());
                        // The item is marked finished and its declared size is added to the
                        // running total before the finish packet is built. The next file's totals
                        // start from there.
                        uploadItem.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_FINISH;
                        this.transferredTotalFileSize += uploadItem.FileSize;
                        FinishUploadFilePacket finishUploadFilePacket = new FinishUploadFilePacket();
                        finishUploadFilePacket.SelectedItemIndex = this.currentUploadIndex;
                        finishUploadFilePacket.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_FINISH;
                        GARTEFENMessagePacket finishPacket = this.gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_FILE, GARTEFENConfigUtil.ObjectToString<FinishUploadFilePacket>(finishUploadFilePacket));
                        base.Dispatcher.BeginInvoke(delegate
                        {
                            this.FireOnEndTransferringItemEvent(curTransferringIndex);
                            this.gartefenLocalMessenger.SendMessagePacket(finishPacket);
                        });
                        // Advancing the shared index after the finish packet points the next call
                        // at the next row.
                        this.currentUploadIndex += 1L;
                        num = 0;
                    }
                    catch (Exception ex)
                    {
                        // A failure while writing is reported, and the method returns after
                        // closing the stream. The request gets no response call and currentUploadIndex does not
                        // advance.
                        base.Dispatcher.BeginInvoke(delegate
                        {
                            this.FireOnErrorEvent("TeldaLin.OnPutRequestStream", ex.Message, ex.StackTrace);
                        });
                        stream.Close();
                        return;
                    }
                    // The stream is closed before BeginGetResponse so the body is complete when
                    // the reply is requested.
                    stream.Close();
                }
                // The request is passed as state so that OnUploadResponse can end it.
                request.BeginGetResponse(new AsyncCallback(this.OnUploadResponse), request);
            }
            catch (Exception exception)
            {
                base.Dispatcher.BeginInvoke(delegate
                {
                    this.FireOnErrorEvent("TeldaLin.OnRequestStream", exception.Message, exception.StackTrace);
                });
            }
        }

        /// <summary>
        /// Handles replies from both upload paths. A 200 reply has its body appended to responseData before
        /// ApplyFileNamesAndFinish is queued. A 201 reply's body is not read. Any other status has its body appended and
        /// is reported with the response.
        /// </summary>
        private void OnUploadResponse(IAsyncResult result)
        {
            try
            {
                // AsyncState is the HttpWebRequest passed by either upload callback.
                HttpWebRequest httpWebRequest = (HttpWebRequest)result.AsyncState;
                HttpWebResponse res = (HttpWebResponse)httpWebRequest.EndGetResponse(result);
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream responseStream = ((WebResponse)res).GetResponseStream())
                    {
                        StreamReader streamReader = new StreamReader(responseStream);
                        this.responseData.Append(streamReader.ReadToEnd());
                        // ApplyFileNamesAndFinish is queued after the body is appended. When it
                        // runs, responseData already holds this reply.
                        base.Dispatcher.BeginInvoke(new Action(this.ApplyFileNamesAndFinish));
                        streamReader.Close();
                        responseStream.Close();
                    }
                }
                else if (res.StatusCode == HttpStatusCode.Created)
                {
                    // The 201 branch queues ReleaseSaveByte instead of ApplyFileNamesAndFinish and
                    // reports no error.
                    base.Dispatcher.BeginInvoke(new Action(this.ReleaseSaveByte));
                }
                else
                {
                    using (Stream responseStream2 = ((WebResponse)res).GetResponseStream())
                    {
                        StreamReader streamReader2 = new StreamReader(responseStream2);
                        this.responseData.Append(streamReader2.ReadToEnd());
                        // No exception exists on this path, so a stack frame of this method is
                        // captured and its text stands in as the trace passed to FireOnErrorEvent.
                        StackFrame stackFrame = new StackFrame();
                        base.Dispatcher.BeginInvoke(delegate
                        {
                            this.FireOnErrorEvent("TeldaLin.OnUploadResponse", res.StatusDescription, stackFrame.ToString());
                        });
                        streamReader2.Close();
                        responseStream2.Close();
                    }
                }
                ((WebResponse)res).Close();
            }
            catch (WebException webException)
            {
                // Error statuses arrive as a WebException. The error body goes through RemoveTags before
                // it is appended to responseData. A failure with no reply (a timeout, a lost connection) has no body.
                HttpWebResponse res2 = (HttpWebResponse)webException.Response;
                // With no response, Stream.Null is read instead, so ReadToEnd yields an empty
                // string and nothing is appended.
                using (Stream responseStream3 = res2 != null ? ((WebResponse)res2).GetResponseStream() : Stream.Null)
                {
                    StreamReader streamReader3 = new StreamReader(responseStream3);
                    string text = streamReader3.ReadToEnd();
                    this.responseData.Append(GARTEFENConfigUtil.RemoveTags(text));
                    base.Dispatcher.BeginInvoke(delegate
                    {
                        this.FireOnErrorEvent("TeldaLin.OnUploadResponse", webException.Message, webException.StackTrace);
                    });
                    streamReader3.Close();
                    responseStream3.Close();
                }
                // The response is closed only when one exists.
                if (res2 != null) ((WebResponse)res2).Close();
            }
            catch (Exception exception7)
            {
                // Any other failure is reported, and nothing is appended to responseData.
                base.Dispatcher.BeginInvoke(delegate
                {
                    this.FireOnErrorEvent("TeldaLin.OnUploadResponse", exception7.Message, exception7.StackTrace);
                });
            }
        }

        /// <summary>
        /// Callable from page script. The loop walks column indices down from Count - 1 to 0 and
        /// changes only the column whose index equals nColumnIndex.
        /// </summary>
        [ScriptableMember(ScriptAlias = "SetVisibleDataGridColumnAt")]
        public void SetVisibleDataGridColumnAt(int nColumnIndex, bool isVisible)
        {
            // An index that is negative or not below Count matches no column, so the call changes
            // nothing.
            int num = this.GARTEFENUploadDataGrid.GartefenDataGrid.Columns.Count - 1;
            while (num >= 0)
            {
                if (num == nColumnIndex)
                {
                    if (isVisible)
                    {
                        this.GARTEFENUploadDataGrid.GartefenDataGrid.Columns[num].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.GARTEFENUploadDataGrid.GartefenDataGrid.Columns[num].Visibility = Visibility.Collapsed;
                    }
                }
                num--;
            }
        }

        /// <summary>
        /// Exposed to page script under this alias. It reads and writes szPageURLWithouQueryString
        /// directly.
        /// </summary>
        [ScriptableMember(ScriptAlias = "EventPostfixName")]
        public string EventPostfixName
        {
            // NoInlining keeps each accessor as its own method call rather than being inlined by
            // the JIT.
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return this.szPageURLWithouQueryString;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                // The value is trimmed, and an empty or whitespace-only value leaves the stored
                // string unchanged. Example: "  a " stores "a", while "   " keeps the old value.
                string str = value.Trim();
                if (!string.IsNullOrEmpty(str))
                {
                    this.szPageURLWithouQueryString = str;
                }
            }
        }
    }
}
