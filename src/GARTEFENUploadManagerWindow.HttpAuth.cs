/*
 * Authenticates before an upload by posting form fields to a server, then decides from the reply
 * whether to start the upload or report an error. HttpAuthPost chains asynchronous steps: open the
 * request stream, write the body, then read the response. These callbacks run off the UI thread,
 * so UI work and RunUploadMethod are marshalled through Dispatcher.BeginInvoke. Every path inside
 * the callbacks sets isTimeOut. HttpAuthTimeOut's 20-second DispatcherTimer checks that flag to
 * decide whether to abort a still-pending request and start the upload itself. Uploads are started
 * only while _isTransferringFileItem is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.IO;
using System.Threading;
using System.Windows.Controls.Primitives;
using TeldaLin.GARTEFENClasses;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using TeldaLin.Resources;
using System.Windows.Resources;

namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        private delegate void GARTEFENDel();

        /// <summary>
        /// Flag shared by the auth callbacks and the timer: true means the auth round has ended one
        /// way or another, so the timer must not abort or restart anything. Background callbacks
        /// write it and the UI thread reads it, with no locking.
        /// </summary>
        private bool isTimeOut;

        #region HTTP AUTH Method
        /// <summary>
        /// state must be a PostAuthBox holding the prepared HttpWebRequest and the fields to post.
        /// The same box is passed back as AsyncState so the callback can recover both.
        /// </summary>
        private void HttpAuthPost(object state)
        {
            try
            {
                PostAuthBox authInfo = state as PostAuthBox;

                HttpWebRequest wreq = authInfo.GoGoRequest;
                IDictionary<string, string> authItems = authInfo.AuthItemCollection;


                // Only synchronous failures of this call reach the outer catch; failures inside
                // the callbacks are handled by their own catch blocks.
                wreq.BeginGetRequestStream(delegate(IAsyncResult outterAsyncResult)
                {
                    PostAuthBox preqInnerAuthInfo = (PostAuthBox)outterAsyncResult.AsyncState;

                    HttpWebRequest reqInner = preqInnerAuthInfo.GoGoRequest;
                    IDictionary<string, string> authItemsInner = preqInnerAuthInfo.AuthItemCollection;


                    try
                    {
                        using (Stream post = reqInner.EndGetRequestStream(outterAsyncResult))
                        using (StreamWriter bodyWriter = new StreamWriter(post))
                        {
                            StringBuilder appendBody = new StringBuilder();

                            int i = 0;
                            // Builds key=value pairs joined by '&', with keys and values written
                            // as given and no encoding. The counter keeps the separator off the
                            // last pair, so {a=1, b=2} becomes a=1&b=2, and an empty dictionary
                            // posts an empty body.
                            foreach (KeyValuePair<string, string> keyPair in authItemsInner)
                            {
                                i++;
                                appendBody.Append(keyPair.Key);
                                appendBody.Append("=");
                                appendBody.Append(keyPair.Value);

                                if (i != authItemsInner.Count)
                                {
                                    appendBody.Append("&");
                                }
                            }


                            // The StringBuilder goes through Write(object), which writes its
                            // ToString() text. The body must be flushed and the stream closed
                            // before BeginGetResponse is called.
                            bodyWriter.Write(appendBody);
                            bodyWriter.Flush();
                            bodyWriter.Close();

                            post.Close();
                        }

                        // reqInner is passed as state, so the inner callback gets the
                        // HttpWebRequest directly instead of the PostAuthBox.
                        reqInner.BeginGetResponse(delegate(IAsyncResult innerAsyncResult)
                        {
                            HttpWebRequest req = innerAsyncResult.AsyncState as HttpWebRequest;

                            try
                            {

                                HttpWebResponse resp = (HttpWebResponse)req.EndGetResponse(innerAsyncResult);

                                string RespContent = string.Empty;

                                // Only a 200 reply is read. Any other status falls to the else
                                // below, which starts the upload when no transfer is running, just
                                // as a failed request does.
                                if (resp.StatusCode == HttpStatusCode.OK)
                                {
                                    using (Stream respStream = resp.GetResponseStream())
                                    using (StreamReader sr = new StreamReader(respStream))
                                    {
                                        RespContent = sr.ReadToEnd();

                                        // Reply 1000 and any unrecognised text both start the
                                        // upload. Replies 5001 and 5002 are reported as auth
                                        // errors with different localized messages. Those two end
                                        // the batch by sending FINISH_UPLOAD_TOTALFILE with
                                        // isResponseResult false and never start the upload.
                                        if (RespContent.Equals("1000"))
                                        {
                                            isTimeOut = true;

                                            // Skipped while a file is already transferring, so no
                                            // upload run is started while one is in progress.
                                            if (!_isTransferringFileItem)
                                            {
                                                Dispatcher.BeginInvoke(delegate
                                                {
                                                    RunUploadMethod(isPutMode);
                                                });
                                            }
                                        }
                                        else if (RespContent.Equals("5001"))
                                        {
                                            isTimeOut = true;

                                            Dispatcher.BeginInvoke(delegate
                                            {
                                                FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_REMOTE_AUTH, LocaleResource.MANAGER_ERR_AUTH_INVALIDDOMAIN, string.Empty);
                                                gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(new FinishTotalFilePacket() { isResponseResult = false })));
                                            });
                                        }
                                        else if (RespContent.Equals("5002"))
                                        {
                                            isTimeOut = true;

                                            Dispatcher.BeginInvoke(delegate
                                            {
                                                FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_REMOTE_AUTH, LocaleResource.MANAGER_ERR_AUTH_EXPIRE, string.Empty);
                                                gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(new FinishTotalFilePacket() { isResponseResult = false })));
                                            });

                                        }
                                        else
                                        {
                                            isTimeOut = true;

                                            if (!_isTransferringFileItem)
                                            {
                                                Dispatcher.BeginInvoke(delegate
                                                {
                                                    RunUploadMethod(isPutMode);
                                                });
                                            }

                                        }


                                    }

                                }
                                else
                                {
                                    isTimeOut = true;


                                    if (!_isTransferringFileItem)
                                    {
                                        Dispatcher.BeginInvoke(delegate
                                        {
                                            RunUploadMethod(isPutMode);
                                        });
                                    }
                                }


                                // Reached only when nothing above threw; an exception skips this
                                // close and goes to the catch below.
                                resp.Close();


                            }
                            catch (Exception responseEx)
                            {
                                // A failure while ending or reading the response is treated like a
                                // non-OK status: the upload still starts and no error is reported.
                                isTimeOut = true;

                                if (!_isTransferringFileItem)
                                {

                                    Dispatcher.BeginInvoke(delegate
                                    {
                                        RunUploadMethod(isPutMode);
                                    });
                                }
                            }
                            finally
                            {

                                if (req != null)
                                {
                                    // The request is aborted on every outcome, including success.
                                    // isTimeOut is set once more, so the timer treats the round as
                                    // finished.
                                    req.Abort();
                                    req = null;
                                }

                                isTimeOut = true;

                            }

                        }, reqInner);

                    }
                    catch (Exception requestEx)
                    {
                        // Failures opening or writing the request stream also fall back to
                        // starting the upload, after which the request is aborted.
                        isTimeOut = true;

                        if (!_isTransferringFileItem)
                        {
                            Dispatcher.BeginInvoke(delegate
                            {
                                RunUploadMethod(isPutMode);
                            });
                        }

                        if (reqInner != null)
                        {
                            reqInner.Abort();
                            reqInner = null;
                        }
                    }




                }, authInfo);
            }
            catch (Exception Ex)
            {
                // Reports the exception text through FireOnErrorEvent and ends the batch. It does
                // not set isTimeOut, so while that flag is false, a pending HttpAuthTimeOut tick
                // can still abort the request and start the upload.
                Dispatcher.BeginInvoke(delegate
                {
                    FireOnErrorEvent(GARTEFENConstants.ERROR_NUM_REMOTE_AUTH, Ex.Message, Ex.StackTrace);
                    gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(new FinishTotalFilePacket() { isResponseResult = false })));
                });
            }
        }

        /// <summary>
        /// Starts a one-shot 20-second timer for Req. DispatcherTimer ticks on the UI thread, so
        /// RunUploadMethod is called directly here, without Dispatcher.BeginInvoke.
        /// </summary>
        private void HttpAuthTimeOut(HttpWebRequest Req)
        {
            System.Windows.Threading.DispatcherTimer Timer = new System.Windows.Threading.DispatcherTimer();
            Timer.Tick += delegate(object s, EventArgs e)
            {
                // Stopping on the first tick makes the timer fire once. If isTimeOut is already
                // true, the auth callbacks have handled the outcome and the tick does nothing.
                Timer.Stop();
                Timer = null;

                if (isTimeOut)
                {
                    return;
                }

                // Otherwise the request is still outstanding and is aborted. That makes the
                // pending End call in HttpAuthPost throw, and its catch also queues
                // RunUploadMethod whenever _isTransferringFileItem is still false at that moment.
                Req.Abort();
                Req = null;

                if (!_isTransferringFileItem)
                {
                    RunUploadMethod(isPutMode);
                }



            };

            Timer.Interval = new TimeSpan(0, 0, 20);
            Timer.Start();
        }
        #endregion

    }
}
