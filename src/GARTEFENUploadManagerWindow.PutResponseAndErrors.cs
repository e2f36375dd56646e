using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO;
using System.Net;
using System.Windows.Browser;
using TeldaLin.GARTEFENClasses;
using System.Windows.Threading;
using TeldaLin.Resources;

namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResumeUpload()
        {
            // _isTransferringFileItem is cleared before BeginEditUploadDataGrid runs, so it always starts with it false.
            _isTransferringFileItem = false;
            BeginEditUploadDataGrid();
            FireOnTransferCancelEvent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ContinueUpload()
        {
            _isTransferringFileItem = false;
            BeginEditUploadDataGrid();
            FireOnTransferCancelEvent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyFileNamesAndFinish()
        {
            _isTransferringFileItem = false;
            // FireOnTransferCompleteEvent applies responseData before the success packet is sent, so the names are in place when the
            // host learns the transfer finished.
            FireOnTransferCompleteEvent(responseData.ToString());

            FinishTotalFilePacket FinishTotal = new FinishTotalFilePacket();
            FinishTotal.isResponseResult = true;
            GARTEFENMessagePacket openPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(FinishTotal));
            gartefenLocalMessenger.SendMessagePacket(openPacket);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReleaseSaveByte()
        {
            // pendingWriteBytes is cleared before PutNextReadyFile runs, so it never sees the previous buffer.
            pendingWriteBytes = null;
            PutNextReadyFile();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FinishAndApplyFileNames()
        {
            _isTransferringFileItem = false;

            // The order here is the reverse of ApplyFileNamesAndFinish. The finish packet goes out
            // before FireOnTransferCompleteEvent applies responseData, so the receiver sees completion before the names are applied.
            FinishTotalFilePacket FinishTotal = new FinishTotalFilePacket();
            FinishTotal.isResponseResult = true;
            GARTEFENMessagePacket openPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(FinishTotal));
            gartefenLocalMessenger.SendMessagePacket(openPacket);

            FireOnTransferCompleteEvent(responseData.ToString());
        }

        //-----------------------------------------------------------------------------
        //  Name : OnPutResponse()
        //  Desc : [Async] File Transfer 완료 핸들러 
        //-----------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPutResponse(IAsyncResult e)
        {
            HttpWebRequest oRequest = null;
            HttpWebResponse oResponse = null;
            GARTEFENClasses.PutUploadBox putBox = (GARTEFENClasses.PutUploadBox)e.AsyncState;
            try
            {
                oRequest = putBox.Request;
                // This callback runs on a background thread, so every call that touches the UI or
                // SendFileRequest is sent to the dispatcher rather than made here.
                oResponse = (HttpWebResponse)oRequest.EndGetResponse(e);
                if (oResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (isOverwriteModeForPutUpload)
                    {
                        // The counter restarts at 0 whenever an item is moved back to UP_LOADING,
                        // so the next run of generated names starts from index 0.
                        putFileNameSuffix = 0;
                        putBox.UploadItem.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_LOADING;
                        Dispatcher.BeginInvoke(delegate() { SendFileRequest(EncodedStrings.Get(40108), putBox.UploadItem); });
                    }
                    else
                    {
                        // putFileNameSuffix is read and then incremented, so if putFileNameSuffix is 2 this name gets index 2
                        // and the next reply gets 3. putFileBaseName and putFileExtension fill the other two slots.
                        putBox.UploadItem.FileName = string.Format(EncodedStrings.Get(14676), putFileBaseName, putFileNameSuffix++, putFileExtension);

                        Dispatcher.BeginInvoke(delegate() { SendFileRequest(EncodedStrings.Get(40118), putBox.UploadItem); });
                    }
                }

                // The response is closed and the request aborted only when EndGetResponse did not
                // throw.
                oResponse.Close();
                oRequest.Abort();
            }
            catch (WebException ex)
            {
                HttpWebResponse Res = ex.Response as HttpWebResponse;
                // A 404 reply arrives as a WebException, not a status code. It is handled like the
                // isOverwriteModeForPutUpload branch: reset the counter, mark the item UP_LOADING and report with a
                // different key.
                if (Res != null && Res.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    putFileNameSuffix = 0;
                    putBox.UploadItem.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_LOADING;
                    Dispatcher.BeginInvoke(delegate() { SendFileRequest(EncodedStrings.Get(40130), putBox.UploadItem); });
                }
                else
                {
                    // Any other error, with or without a reply, is reported and closes the transfer
                    // as the catch below does.
                    Dispatcher.BeginInvoke(delegate
                    {
                        FireOnErrorEvent(EncodedStrings.Get(40140), ex.Message, ex.StackTrace);
                        FinishTotalFilePacket FinishTotal = new FinishTotalFilePacket();
                        FinishTotal.isResponseResult = false;
                        gartefenLocalMessenger.SendMessagePacket(gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(FinishTotal)));
                    });
                }

                // The error response is closed only when one exists. A WebException with no HTTP
                // response, such as a network failure, ends up here with nothing to close.
                if (Res != null) Res.Close();
            }
            catch (Exception Ex)
            {
                // Any other failure is reported to the host. The whole transfer is then closed
                // with isResponseResult false, so the host still gets a finish packet.
                Dispatcher.BeginInvoke(delegate 
                { 
                    FireOnErrorEvent(EncodedStrings.Get(40140), Ex.Message, Ex.StackTrace);
                    FinishTotalFilePacket FinishTotal = new FinishTotalFilePacket();
                    FinishTotal.isResponseResult = false;
                    GARTEFENMessagePacket openPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.FINISH_UPLOAD_TOTALFILE, GARTEFENConfigUtil.ObjectToString<FinishTotalFilePacket>(FinishTotal));
                    gartefenLocalMessenger.SendMessagePacket(openPacket);
                });
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAuthErrorEvent()
        {
            FireOnErrorEvent(EncodedStrings.Get(14702), TeldaLin.Resources.LocaleResource.MANAGER_ERR_AUTH_INVALIDAUTHKEY, string.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCheckErrorEvent()
        {
            FireOnErrorEvent(EncodedStrings.Get(14722), TeldaLin.Resources.LocaleResource.MANAGER_ERR_AUTH_INVALIDAUTHKEY, string.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnExpireErrorEvent()
        {
            FireOnErrorEvent(EncodedStrings.Get(14742), TeldaLin.Resources.LocaleResource.MANAGER_ERR_AUTH_INVALIDAUTHKEY, string.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnExpireTimeOutErrorEvent()
        {
            // Only the timeout case uses the expiry message. The other auth errors differ only in
            // their key and share the invalid-key text.
            FireOnErrorEvent(EncodedStrings.Get(14762), TeldaLin.Resources.LocaleResource.MANAGER_ERR_AUTH_EXPIRE, string.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnHTTPResponseErrorEvent()
        {
            FireOnErrorEvent(EncodedStrings.Get(14782), TeldaLin.Resources.LocaleResource.MANAGER_ERR_AUTH_INVALIDAUTHKEY, string.Empty);
        }
    }
}
