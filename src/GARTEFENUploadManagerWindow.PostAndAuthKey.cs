/*
 * Builds a multipart form-data POST for the queued upload, checks an access key against the page
 * host locally and sometimes with a server, and loads the window's XAML, in one partial class of
 * the upload window. PostGARTEFENUpload merges the form fields, computes the exact body length,
 * copies the page cookies and custom headers, then hands a PostUploadBox to OnPostRequestStream.
 * WriteRequestBlocks sends outgoing bytes in fixed-size blocks and carries any remainder in
 * pendingWriteBytes between calls. Failures on these paths call FireOnErrorEvent and send a
 * FINISH_UPLOAD_TOTALFILE packet with isResponseResult false. The cancel and finish helpers clear
 * _isTransferringFileItem and report to the messenger or to event listeners.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net.Browser;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography;
using ImageTools;
using System.Windows.Browser;

namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        #region Over PostUpload

        /// <summary>
        /// Nothing is written here; the body is written in OnPostRequestStream once the request
        /// stream is ready. Any exception thrown while the request is set up is caught below and
        /// ends the upload with a failed finish packet on the calling thread.
        /// </summary>
        private void PostGARTEFENUpload()
        {
            // Trigger elements come first, and the configured custom form items are added after
            // them. Each custom item is copied into a new CustomFormItem, so later changes to the
            // list sent with the request leave customFormItems untouched.
            List<TeldaLin.GARTEFENClasses.CustomFormItem> tmpcollection = GetTriggerElements();

            foreach (TeldaLin.GARTEFENClasses.CustomFormItem tmpiformitem in this.customFormItems)
            {
                TeldaLin.GARTEFENClasses.CustomFormItem objformitem = new TeldaLin.GARTEFENClasses.CustomFormItem();
                objformitem.FormKey = tmpiformitem.FormKey;
                objformitem.FormValue = tmpiformitem.FormValue;
                tmpcollection.Add(objformitem);
            }

            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequestCreator.ClientHttp.Create(new Uri(uploadURL));

                Random rand = new Random();
                // The boundary is a run of dashes followed by five non-negative random integers,
                // so it is unlikely to appear inside file data. It is kept on the instance rather
                // than in a local.
                multipartBoundary = string.Format("---------------------------{0}{1}{2}{3}{4}", rand.Next(), rand.Next(), rand.Next(), rand.Next(), rand.Next());
                multipartBoundaryLine = "--" + multipartBoundary + "\r\n";
                multipartClosingBoundary = "--" + multipartBoundary + "--\r\n";

                // Write buffering is turned off below, so ContentLength must equal the body byte
                // for byte. The total is the byte count of each form part, plus each file header,
                // file size and trailing CRLF, plus the closing boundary. All counts use
                // systemDefaultEncoding, so the writer must encode with the same encoding.
                long contentlength = 0;
                byte[] buffer = null;

                foreach (TeldaLin.GARTEFENClasses.CustomFormItem tmpcustmformitem in tmpcollection)
                {
                    StringBuilder sb = new StringBuilder();
                    // The loop body runs exactly once, because the condition is false.
                    do
                    {
                        sb = new StringBuilder();
                        sb.Append(this.multipartBoundaryLine);
                        sb.Append(string.Format("Content-Disposition: form-data; name=\"{0}\"", tmpcustmformitem.FormKey));
                    } while (false);

                    // Each form part is a boundary line, a disposition line, a blank line, the
                    // value, then CRLF. For a key k with value v, that is "--boundary", a line
                    // naming k, an empty line, then "v".
                    sb.Append("\r\n");
                    sb.Append("\r\n");
                    sb.Append(tmpcustmformitem.FormValue);
                    sb.Append("\r\n");

                    buffer = systemDefaultEncoding.GetBytes(sb.ToString());
                    contentlength += buffer.Length;
                }

                foreach (TeldaLin.GARTEFENClasses.GARTEFENFileItem fileitem in this.gartefenDataUploadItem)
                {
                    StringBuilder header = new StringBuilder();
                    // Only items of type TYPEKEY_FILEITEMS add a header and a size. The box below
                    // still receives the whole gartefenDataUploadItem list, so the writer has to
                    // skip the other types in the same way, or the length will not match.
                    if (fileitem.FileItemType != GARTEFENClasses.GARTEFENConstants.TYPEKEY_FILEITEMS)
                    {
                        continue;
                    }

                    header.Append(this.multipartBoundaryLine);
                    header.Append((string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", this.uploadFileFieldName, fileitem.FileName)));
                    header.Append("\r\n");
                    header.Append("Content-Type: application/octet-stream");
                    header.Append("\r\n");
                    header.Append("\r\n");

                    buffer = systemDefaultEncoding.GetBytes(header.ToString());
                    contentlength += buffer.Length;

                    // The file bytes themselves are counted through FileSize rather than read
                    // here. If a file changes size before it is sent, the declared length no
                    // longer matches the body.
                    contentlength += Convert.ToInt64(fileitem.FileSize);
                    contentlength += systemDefaultEncoding.GetBytes("\r\n").Length;
                }

                contentlength += systemDefaultEncoding.GetBytes(this.multipartClosingBoundary).Length;

                webRequest.ContentType = string.Format("multipart/form-data; boundary={0}", multipartBoundary);

                webRequest.Method = "POST";

                webRequest.AllowReadStreamBuffering = false;
                webRequest.AllowWriteStreamBuffering = false;
                webRequest.ContentLength = contentlength;

                // The browser's cookie string is copied into a fresh container because this
                // request is created through ClientHttp.
                webRequest.CookieContainer = new CookieContainer();
                string[] cookies, cks;
                string stCookie = System.Windows.Browser.HtmlPage.Document.Cookies.Trim();
                cookies = stCookie.Split(';');
                foreach (string strpairkey in cookies)
                {
                    // A pair with no '=' yields a single element and is skipped. The value is
                    // taken as everything after the first '=', so "a=b=c" becomes the cookie a
                    // with the value "b=c".
                    cks = strpairkey.Trim().Split('=');
                    if (cks.Length >= 2)
                    {
                        try
                        {
                            webRequest.CookieContainer.Add(
                                new Uri(HtmlPage.Document.DocumentUri.AbsoluteUri,
                                    UriKind.Absolute), new Cookie(cks[0].Trim(), strpairkey.Trim().Substring(cks[0].Length + 1).Trim()));
                        }
                        catch (Exception ex)
                        {
                            // A cookie that cannot be added is reported, and the loop goes on with
                            // the remaining pairs.
                            this.FireOnErrorEvent("SendHeader", ex.Message, ex.StackTrace);
                        }
                    }
                }

                // Custom headers are applied last, so they replace any header of the same name set
                // earlier.
                foreach (KeyValuePair<string, string> tmpitem in httpHeaders)
                {
                    webRequest.Headers[tmpitem.Key] = tmpitem.Value;
                }
                webRequest.UseDefaultCredentials = true;

                GARTEFENClasses.PostUploadBox pubox = new GARTEFENClasses.PostUploadBox();

                pubox.Request = webRequest;
                pubox.FileItemCollection = this.gartefenDataUploadItem;
                pubox.FormItemCollection = tmpcollection;

                // The box carries the request together with both item lists to the asynchronous
                // callback, which runs off the UI thread.
                webRequest.BeginGetRequestStream(new AsyncCallback(OnPostRequestStream), pubox);
            }
            catch (Exception er)
            {
                this.FireOnErrorEvent("GOGOUploadStart", er.Message, er.StackTrace);
                this.gartefenLocalMessenger.SendMessagePacket(this.gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<GARTEFENClasses.FinishTotalFilePacket>(
                    new GARTEFENClasses.FinishTotalFilePacket(){
                        isResponseResult = false
                    }
                  )
                ));
            }
        }

        /// <summary>
        /// Combines pendingWriteBytes, the bytes left from the previous call, with the first
        /// writebufferlen bytes of writebuffer. It writes as many whole FILE_UPLOAD_BUFFER_SIZE
        /// blocks as fit and keeps the rest in pendingWriteBytes for the next call. When bwrite is
        /// true, the remainder is written as well and the carry is cleared. Pass bwrite true on the
        /// last call, or the tail of the body is never sent.
        /// </summary>
        private void WriteRequestBlocks(Stream reqstream, byte[] writebuffer, int writebufferlen, bool bwrite)
        {
            try
            {
                using (MemoryStream memoryfilestream = new MemoryStream())
                {
                    if (this.pendingWriteBytes != null)
                    {
                        memoryfilestream.Write(pendingWriteBytes, 0, pendingWriteBytes.Length);
                        memoryfilestream.Flush();
                    }

                    if (0 < writebufferlen)
                    {
                        memoryfilestream.Write(writebuffer, 0, writebufferlen);
                        memoryfilestream.Flush();
                    }
                    memoryfilestream.Seek(0L, SeekOrigin.Begin);

                    int readcnt = 0;
                    long availablesize = 0L;

                    // If the combined length is under one block, nothing is written now and all of
                    // it becomes the carry.
                    if (memoryfilestream.Length < GARTEFENClasses.GARTEFENConstants.FILE_UPLOAD_BUFFER_SIZE)
                    {
                        availablesize = memoryfilestream.Length;
                    }
                    else
                    {
                        // With blocks of size B and 2.5B combined bytes, blockend takes the values
                        // B and 2B, so two blocks are written, then 3B ends the loop and 0.5B
                        // stays. With exactly 2B, both blocks are written and no carry remains.
                        long blockend = GARTEFENClasses.GARTEFENConstants.FILE_UPLOAD_BUFFER_SIZE;
                        while (blockend <= memoryfilestream.Length)
                        {
                            blockend += GARTEFENClasses.GARTEFENConstants.FILE_UPLOAD_BUFFER_SIZE;
                            byte[] blockbuffer = new byte[GARTEFENClasses.GARTEFENConstants.FILE_UPLOAD_BUFFER_SIZE];
                            readcnt = memoryfilestream.Read(blockbuffer, 0, blockbuffer.Length);
                            // If Read returns less than a full block, the block is filled one byte
                            // at a time with ReadByte, so each write is exactly one full block.
                            while (readcnt < GARTEFENClasses.GARTEFENConstants.FILE_UPLOAD_BUFFER_SIZE)
                            {
                                blockbuffer[readcnt++] = Convert.ToByte(memoryfilestream.ReadByte());
                            }
                            reqstream.Write(blockbuffer, 0, blockbuffer.Length);
                            reqstream.Flush();
                        }
                        availablesize = memoryfilestream.Length - memoryfilestream.Position;
                    }

                    // Cleared before it is refilled, so a call whose bytes exactly fill whole
                    // blocks leaves no stale carry behind.
                    pendingWriteBytes = null;
                    if (0 < availablesize)
                    {
                        pendingWriteBytes = new byte[availablesize];
                        readcnt = memoryfilestream.Read(pendingWriteBytes, 0, Convert.ToInt32(availablesize));
                        while (readcnt < availablesize)
                        {
                            pendingWriteBytes[readcnt++] = Convert.ToByte(memoryfilestream.ReadByte());
                        }
                    }

                    if (bwrite)
                    {
                        if (pendingWriteBytes != null)
                        {
                            reqstream.Write(pendingWriteBytes, 0, pendingWriteBytes.Length);
                        }
                        reqstream.Flush();
                        pendingWriteBytes = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error may come from a background stream callback, so the error event and the
                // failed finish packet are marshalled to the UI thread.
                this.Dispatcher.BeginInvoke(delegate()
                {

                    FireOnErrorEvent("UploadFileProgressChanged", ex.Message, ex.StackTrace);
                    gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<GARTEFENClasses.FinishTotalFilePacket>(
                        new GARTEFENClasses.FinishTotalFilePacket(){
                            isResponseResult= false
                        }
                      )
                    ));
                });
            }
        }
        #endregion


        #region Local Authenticate

        /// <summary>
        /// Returns true when the key's prefix is recognised, the key decrypts, any expiry date has
        /// not passed, and the page host matches the key's policy. In most false cases, the append,
        /// delete and upload buttons are disabled asynchronously on the UI thread, so the return
        /// value arrives before the buttons change.
        /// </summary>
        public bool LocalCheckAuthKey(String szAuthKey)
        {
            try
            {
                bool bchkresult = false;

                // For an empty key only the right-panel buttons are disabled; the bottom buttons
                // keep their state.
                if (string.IsNullOrEmpty(szAuthKey))
                {
                    bchkresult = false;
                    this.Dispatcher.BeginInvoke(delegate()
                        {
                            this.btnRightFileAppend.IsEnabled = false;
                            this.btnRightFileDelete.IsEnabled = false;
                            this.btnRightFileUpload.IsEnabled = false;
                        }
                    );
                }
                else
                {
                    bool isChkType = true;
                    // The prefix sets the expected field count: three fields after
                    // "GARTEFEN_RAIX", or four after "DEXTRAIX", where the fourth field is an
                    // expiry date. Any other prefix fails at once.
                    if (szAuthKey.StartsWith("GARTEFEN_RAIX", StringComparison.OrdinalIgnoreCase)) { isChkType = true; }
                    else if (szAuthKey.StartsWith("DEXTRAIX", StringComparison.OrdinalIgnoreCase)) { isChkType = false; }
                    else
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            this.btnBottomFileAppend.IsEnabled = false;
                            this.btnBottomFileDelete.IsEnabled = false;
                            this.btnBottomFileUpload.IsEnabled = false;

                            this.btnRightFileAppend.IsEnabled = false;
                            this.btnRightFileDelete.IsEnabled = false;
                            this.btnRightFileUpload.IsEnabled = false;
                        }
                        );

                        return false;
                    }
                    
                    // The first eight characters are dropped whatever the prefix was, and the rest
                    // goes to GARTEFENDecrypt_AES.
                    string encstr = szAuthKey.Substring(8);
                    string strDecodingStringFromBase64 = string.Empty;
                    try
                    {
                        strDecodingStringFromBase64 = GARTEFENClasses.GARTEFENConfigUtil.GARTEFENDecrypt_AES(encstr);       
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            this.btnBottomFileAppend.IsEnabled = false;
                            this.btnBottomFileDelete.IsEnabled = false;
                            this.btnBottomFileUpload.IsEnabled = false;

                            this.btnRightFileAppend.IsEnabled = false;
                            this.btnRightFileDelete.IsEnabled = false;
                            this.btnRightFileUpload.IsEnabled = false;
                        }
                        );
                        return false;
                    }

                    // The decrypted text is split on '|'. Field 0 is not read; field 1 is the
                    // policy type and field 2 is a ';'-separated host list.
                    string[] arrdec= strDecodingStringFromBase64.Split('|');
                    int declen = arrdec.Length;

                    if (isChkType == false && declen==4)
                    {
                        string isexp = arrdec[3];
                        // The expiry must be eight digits in year, month, day order, such as
                        // 20240131. The key still passes on the expiry day itself, because only a
                        // negative difference from today fails. A field of any other length
                        // returns false without disabling buttons.
                        if (isexp.Length == 8)
                        {
                            DateTime exptime = new DateTime(int.Parse(isexp.Substring(0,4)),int.Parse(isexp.Substring(4,2)),int.Parse(isexp.Substring(6,2)));
                            TimeSpan exp = (exptime-DateTime.Today);
                            if (0 > exp.Ticks)
                            {
                                this.Dispatcher.BeginInvoke(delegate()
                                {
                                    this.btnBottomFileAppend.IsEnabled = false;
                                    this.btnBottomFileDelete.IsEnabled = false;
                                    this.btnBottomFileUpload.IsEnabled = false;

                                    this.btnRightFileAppend.IsEnabled = false;
                                    this.btnRightFileDelete.IsEnabled = false;
                                    this.btnRightFileUpload.IsEnabled = false;
                                }
                                );
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // A field count that does not match the prefix's form falls through to the
                    // final check, which disables the buttons and returns false.
                    if ((isChkType && declen == 3) || (!isChkType && declen == 4))
                    {
                        string szHostDomain = string.Empty;
                        string stPolicyType = arrdec[1];
                        string stPolicyLists = arrdec[2];
                        string[] PolicyList = stPolicyLists.Split(';');
                        int iPolicyType = int.Parse(stPolicyType);

                        // The host is lowercased, and the policy entries are lowercased before the
                        // exact comparisons, so host matching ignores case.
                        szHostDomain = HtmlPage.Document.DocumentUri.Host.ToLower();

                        // Loopback host names pass under every policy type.
                        if (szHostDomain.Equals("localhost") || szHostDomain.ToLower().Equals("127.0.0.1"))
                        {
                            bchkresult = true;
                            return bchkresult;
                        }

                        foreach (string tmpitem in PolicyList)
                        {
                            // Type 1 tests entries that start with "*." with Contains against the
                            // host, and tests every other entry for an exact match. Type 2 accepts
                            // only exact matches. For example, the list "host1;host2" with type 2
                            // passes on host2 and nowhere else.
                            if (iPolicyType == 1)
                            {
                                if (tmpitem.StartsWith("*."))
                                {
                                    if (szHostDomain.Contains(tmpitem))
                                    {
                                        bchkresult = true;
                                        return bchkresult;
                                    }
                                }
                                else if (tmpitem.ToLower().Equals(szHostDomain))
                                {
                                    bchkresult = true;
                                    return bchkresult;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (iPolicyType == 2)
                            {
                                if (tmpitem.ToLower().Equals(szHostDomain))
                                {
                                    bchkresult = true;
                                    return bchkresult;
                                }
                            }
                            else if (iPolicyType == 3)
                            {
                                bchkresult = true;
                                return bchkresult;
                            }
                            else
                            {
                                this.Dispatcher.BeginInvoke(delegate()
                                {
                                    this.btnBottomFileAppend.IsEnabled = false;
                                    this.btnBottomFileDelete.IsEnabled = false;
                                    this.btnBottomFileUpload.IsEnabled = false;

                                    this.btnRightFileAppend.IsEnabled = false;
                                    this.btnRightFileDelete.IsEnabled = false;
                                    this.btnRightFileUpload.IsEnabled = false;
                                }
                               );
                                return false;
                            }
                        }
                    }
                    else
                    {
                        bchkresult = false;
                    }

                    if (!bchkresult)
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            this.btnBottomFileAppend.IsEnabled = false;
                            this.btnBottomFileDelete.IsEnabled = false;
                            this.btnBottomFileUpload.IsEnabled = false;

                            this.btnRightFileAppend.IsEnabled = false;
                            this.btnRightFileDelete.IsEnabled = false;
                            this.btnRightFileUpload.IsEnabled = false;
                        }
                        );
                    }

                }
                            
                return bchkresult;

            }
            catch (Exception ex)
            {
                // Parse failures, such as a non-numeric policy type or date, land here.
                return true; //exception인 경우 강제 통과시키고, 서버 인증이 의미 있도록 한다.
            }

        }

        #endregion;

        #region Authentiate

        /// <summary>
        /// Decides whether to check szAuthKey with the server at authUrl before the upload begins.
        /// Next(4) returns 0 to 3, so on three calls in four, and on loopback hosts, the request is
        /// skipped and RunUploadMethod(isPutMode) starts directly, unless a file transfer is
        /// already running.
        /// </summary>
        private void ServerSendAuthKey(string authUrl, string szAuthKey)
        {
            // Captured by the timer closure and by both catch blocks. Once it is set, the next
            // tick no longer takes the random early return.
            bool isTimeOut = false;

            if (new Random().Next(4) != 0)
            {
                if (!_isTransferringFileItem)
                {
                    this.RunUploadMethod(isPutMode);
                }
                return;
            }

            string reqhost = HtmlPage.Document.DocumentUri.Host.ToLower();
            if (reqhost.Equals("localhost") || reqhost.Equals("127.0.0.1"))
            {
                if (!_isTransferringFileItem)
                {
                    this.RunUploadMethod(isPutMode);
                }
                return;
            }

            #region Network

            try
            {
                // BrowserHttp is used here, where the upload request uses ClientHttp.
                HttpWebRequest req = (HttpWebRequest)WebRequestCreator.BrowserHttp.Create(new Uri(authUrl));
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";

                #region Timeout

                DispatcherTimer Timer = new DispatcherTimer();
                Timer.Interval = TimeSpan.FromSeconds(3);
                // The tick fires every three seconds. While isTimeOut is false, three ticks in
                // four return at once. A tick that goes on stops the timer, aborts the request and
                // starts the upload with false rather than isPutMode.
                Timer.Tick += delegate
                {
                    if (!isTimeOut && (new Random()).Next(4) != 0)
                    {
                        return;
                    }

                    try
                    {
                        Timer.Stop();
                        req.Abort();

                        if (!_isTransferringFileItem)
                        {
                            RunUploadMethod(false);
                        }

                        {
                            bool existsinRight = false, existsinBottom = false;

                            // The buttons are found by full type name and by Name among the direct
                            // children of RightPanel and CenterStatusBarPanel. A button placed
                            // deeper in the tree is not found, and it stays enabled.
                            foreach (var item in this.RightPanel.Children)
                            {
                                if (item.GetType().ToString().Equals("TeldaLin.GARTEFENClasses.GARTEFENBasicButton"))
                                {
                                    GARTEFENClasses.GARTEFENBasicButton button = (GARTEFENClasses.GARTEFENBasicButton)item;
                                    if (button.Name.Equals("btnRightFileUpload"))
                                    {
                                        existsinRight = true;

                                        button.IsEnabled = false;
                                        break;
                                    }
                                }
                            }

                            foreach (var item in this.CenterStatusBarPanel.Children)
                            {
                                if (item.GetType().ToString().Equals("TeldaLin.GARTEFENClasses.GARTEFENBasicButton"))
                                {
                                    GARTEFENClasses.GARTEFENBasicButton button = (GARTEFENClasses.GARTEFENBasicButton)item;
                                    if (button.Name.Equals("btnBottomFileUpload"))
                                    {
                                        existsinBottom = true;
                                        button.IsEnabled = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Stop may not have run when this catch is reached, so the timer can tick
                        // again, and setting the flag makes that next tick skip the random check.
                        isTimeOut = true;

                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            FireOnErrorEvent("TimerFunc", ex.Message, ex.StackTrace);

                            gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<GARTEFENClasses.FinishTotalFilePacket>(
                                new GARTEFENClasses.FinishTotalFilePacket() { isResponseResult = false }
                              )
                             )
                            );

                        }
                       );
                    }
                };

                #endregion;

                // The box below carries the form fields and the password field built from
                // szAuthKey.
                System.Collections.Generic.IDictionary<string, string> objformitem = new System.Collections.Generic.Dictionary<string, string>();

                objformitem.Add("WANTASSETIDS", "true");
                objformitem.Add("Origin", HtmlPage.Document.DocumentUri.Host);
                objformitem.Add("Accept", "application/json");
                objformitem.Add("Content-type", "application/x-www-form-urlencoded");
                objformitem.Add("WANTNODEIDS", "true");
                objformitem.Add("GARTEFEN_PASSWD", szAuthKey);
                // The timer starts before the request does, so the timeout window also covers the
                // request stream step.
                Timer.Start();

                GARTEFENClasses.PostAuthBox pauthbox = new GARTEFENClasses.PostAuthBox();

                pauthbox.GoGoRequest = req;
                pauthbox.AuthItemCollection = objformitem;

                // The callback runs off the UI thread, so both the success handler and the error
                // report go through Dispatcher.BeginInvoke.
                req.BeginGetRequestStream(delegate(IAsyncResult ar)
                {
                    try
                    {
                        GARTEFENClasses.PostAuthBox httpwquestbox = (GARTEFENClasses.PostAuthBox)ar.AsyncState;
                        httpwquestbox.GoGoRequest.EndGetResponse(ar);

                        this.Dispatcher.BeginInvoke(OnHTTPResponseErrorEvent);
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            FireOnErrorEvent("BeginGetRequestStream", ex.Message, ex.StackTrace);

                            gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<GARTEFENClasses.FinishTotalFilePacket>(
                                new GARTEFENClasses.FinishTotalFilePacket() { isResponseResult = false }
                              )
                             )
                            );

                        }
                        );
                    }

                }, pauthbox);
            }
            catch (Exception ex)
            {
                // Reached when the request cannot be created or started. The timer may already be
                // running, and this flag lets its next tick proceed.
                isTimeOut = true;

                this.Dispatcher.BeginInvoke(delegate()
                {
                    FireOnErrorEvent("WebRequestCreator.Create", ex.Message, ex.StackTrace);

                    gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<GARTEFENClasses.FinishTotalFilePacket>(
                            new GARTEFENClasses.FinishTotalFilePacket() { isResponseResult = false }
                           ))
                    );

                }
                );
            }
            #endregion;
        }
        
        #endregion

        #region Part

        /// <summary>
        /// The _contentLoaded guard makes later calls do nothing, so the XAML is loaded and the
        /// fields are bound once. FindName returns null for a name that is absent from the XAML, so
        /// a field with that name stays null rather than causing an error here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/TeldaLin;component/GARTEFENUploadManagerWindow.xaml", System.UriKind.Relative));
            this.UploadManagerMainGrid = ((System.Windows.Controls.Grid)(this.FindName("UploadManagerMainGrid")));
            this.MainControlPanel = ((System.Windows.Controls.Grid)(this.FindName("MainControlPanel")));
            this.LeftPanel = ((System.Windows.Controls.Border)(this.FindName("LeftPanel")));
            this.imgThumbnailImage = ((System.Windows.Controls.Image)(this.FindName("imgThumbnailImage")));
            this.CenterPanel = ((System.Windows.Controls.Border)(this.FindName("CenterPanel")));
            this.CenterDataGridPanel = ((System.Windows.Controls.Border)(this.FindName("CenterDataGridPanel")));
            this.GARTEFENUploadDataGrid = ((TeldaLin.GARTEFENControls.GARTEFENDataGrid)(this.FindName("GARTEFENUploadDataGrid")));
            this.CenterStatusBarPanel = ((System.Windows.Controls.Grid)(this.FindName("CenterStatusBarPanel")));
            this.txtStatusTotalNumber = ((System.Windows.Controls.TextBlock)(this.FindName("txtStatusTotalNumber")));
            this.txtStatusTotalBytes = ((System.Windows.Controls.TextBlock)(this.FindName("txtStatusTotalBytes")));
            this.RightPanel = ((System.Windows.Controls.Grid)(this.FindName("RightPanel")));
            this.RightButtonBarPanel = ((System.Windows.Controls.StackPanel)(this.FindName("RightButtonBarPanel")));
            this.btnRightFileAppend = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnRightFileAppend")));
            this.btnRightFileDelete = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnRightFileDelete")));
            this.btnRightFileUpload = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnRightFileUpload")));
            this.HorizontalButtonBarPanel = ((System.Windows.Controls.Grid)(this.FindName("HorizontalButtonBarPanel")));
            this.EmptySpace = ((System.Windows.Controls.Border)(this.FindName("EmptySpace")));
            this.btnBottomFileAppend = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnBottomFileAppend")));
            this.btnBottomFileDelete = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnBottomFileDelete")));
            this.btnBottomFileUpload = ((TeldaLin.GARTEFENClasses.GARTEFENBasicButton)(this.FindName("btnBottomFileUpload")));
            UploadManagerRootLine = ((System.Windows.Controls.Border)(this.FindName("UploadManagerRootLine")));
            UploadManagerRoot = ((System.Windows.Controls.Grid)(this.FindName("UploadManagerRoot")));
        }
        #endregion

        /// <summary>
        /// Reports the end of the whole upload to the local messenger as not successful.
        /// </summary>
        private void SendTotalFinished()
        {
            this.gartefenLocalMessenger.SendMessagePacket(this.gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<GARTEFENClasses.FinishTotalFilePacket>(
                    new GARTEFENClasses.FinishTotalFilePacket()
                    {
                        isResponseResult= false
                    }
                  )
                ));
        }

        /// <summary>
        /// The packet has an empty string as its body.
        /// </summary>
        private void SendCompleteLoadTotalFile()
        {
            gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.COMPLETE_LOAD_TOTALFILE,string.Empty));
        }


        /// <summary>
        /// This method and IsCheckDataGridRow run the same type test.
        /// </summary>
        private static bool IsDataGridRow(UIElement e)
        {
            return (e is DataGridRow);
        }

        private static bool IsCheckDataGridRow(UIElement e)
        {
            return (e is DataGridRow);
        }

        #region Finish with no file

        /// <summary>
        /// Clears the transfer flag before it sends the failed finish packet, so a later server
        /// check that runs after this can start a new upload.
        /// </summary>
        private void FinishWithNoFile()
        {
            _isTransferringFileItem = false;
            this.gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(GARTEFENClasses.MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<GARTEFENClasses.FinishTotalFilePacket>(
                    new GARTEFENClasses.FinishTotalFilePacket(){
                        isResponseResult = false
                    }
                  )
                ));
        }
        #endregion

        #region Cancel during form items

        /// <summary>
        /// Each of the four cancel methods resets the same state: it clears the transfer flag,
        /// reopens the grid for editing and raises the cancel event. The region names only mark the
        /// point in the body at which the cancel happened.
        /// </summary>
        private void CancelDuringFormItems()
        {
            _isTransferringFileItem = false;
            BeginEditUploadDataGrid();
            FireOnTransferCancelEvent();
        }
        #endregion

        #region Cancel before file header

        private void CancelBeforeFileHeader()
        {
            _isTransferringFileItem = false;
            BeginEditUploadDataGrid();
            FireOnTransferCancelEvent();
        }
        #endregion


        #region Cancel during file data

        private void CancelDuringFileData()
        {
            _isTransferringFileItem = false;
            BeginEditUploadDataGrid();
            FireOnTransferCancelEvent();
        }
        #endregion

        #region Cancel after file data

        /// <summary>
        /// Same reset as the other cancel methods, used after a file's data has been written.
        /// </summary>
        private void CancelAfterFileData()
        {
            _isTransferringFileItem = false;
            BeginEditUploadDataGrid();
            FireOnTransferCancelEvent();
        }
        #endregion
    }
}
