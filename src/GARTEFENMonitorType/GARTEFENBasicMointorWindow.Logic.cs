/*
 * Entry points that page script calls on this monitor, plus the start of a transfer. Setting
 * Properties builds the local messenger, hooks its send and receive handlers and announces that
 * the monitor has loaded. Until that happens, each request that needs the messenger returns
 * without effect. Transfer, Cancel and Close act only while the matching button is enabled, so
 * script calls follow the same rules as clicks.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Messaging;
using TeldaLin.Resources;
using TeldaLin.GARTEFENClasses;

namespace TeldaLin.GARTEFENMonitorType
{
    public partial class GARTEFENBasicMointorWindow : UserControl
    {
        #region Logic

        /// <summary>
        /// Host쪽에서 전달 받은 값 처리
        /// </summary>
        [ScriptableMemberAttribute(ScriptAlias = "Properties")]
        public string Properties
        {
            set
            {
                // Write-only. The host string is deserialized and passed to OnInit, which creates
                // a new _localMessenger each time the property is set.
                OnInit(GARTEFENConfigUtil.StringToObject<GARTEFENPropertiesPacket>(value));
            }
        }

        [ScriptableMemberAttribute(ScriptAlias = "Transfer")]
        public void Transfer()
        {
            // Checking IsEnabled keeps script calls in step with the button. The button stays
            // disabled from load until the ready event, and again while a transfer runs.
            if (btnTransfer.IsEnabled)
            {
                StartTransfer();
            }
        }

        //전송중지/Close 구분이 사용자가 쉽지 않아, 1개의 버튼으로 처리.
        [ScriptableMemberAttribute(ScriptAlias = "Cancel")]
        public void Cancel()
        {
            // Cancel and Close share one two-state action: depending on _isCloseMode, it either
            // sends a cancel request or raises the close event.
            if (btnCancelCloseMode.IsEnabled)
            {
                CancelOrCloseTransfer();
            }
        }

        [ScriptableMemberAttribute(ScriptAlias = "Close")]
        public void Close()
        {
            if (btnCancelCloseMode.IsEnabled)
            {
                CancelOrCloseTransfer();
            }
        }

        /// <summary>
        /// sender, receiver 지정 초기화 수행 메서드
        /// </summary>
        /// <param name="anonymousPacket"></param>
        private void OnInit(GARTEFENPropertiesPacket anonymousPacket)
        {
            try
            {
                // Exceptions from creating the messenger or hooking its handlers land in the catch
                // below. They are reported through FireOnErrorEvent instead of being thrown back
                // to the page.
                _localMessenger = new GARTEFENLocalMessenger(anonymousPacket.SendLocalMessengerID, anonymousPacket.RecvLocalMessengerID);      //Local간 통신 설정

                // setup msg receiver and sender
                _localMessenger.MsgSender.SendCompleted += new EventHandler<SendCompletedEventArgs>(MsgSender_SendCompleted);
                _localMessenger.MsgReceiver.MessageReceived += new EventHandler<MessageReceivedEventArgs>(MsgReceiver_MessageReceived);

                CompleteLoadMonitorPacket packet = new CompleteLoadMonitorPacket();
                packet.isRequestCompleteLoadTotalFilePacket = false;

                GARTEFENMessagePacket newMsgPacket = _localMessenger.CreateMessagePacket(
                                                 MESSAGE_TYPE.MONITOR_LOAD_COMPLETE,
                                                 GARTEFENConfigUtil.ObjectToString<CompleteLoadMonitorPacket>(packet));

                // The send is queued on the dispatcher, so it runs after this setter has returned
                // and after both handlers are attached.
                this.Dispatcher.BeginInvoke(() => _localMessenger.SendMessagePacket(newMsgPacket));
            }
            catch (Exception oException)
            {
                FireOnErrorEvent("GARTEFENLocalMessenger", oException.Message, oException.StackTrace);
            }
        }

        /// <summary>
        /// 전송 시작 요청을 Sender쪽에 보낸다.
        /// </summary>
        private void StartTransfer()
        {
            if (_localMessenger == null)
            {
                return;
            }

            GARTEFENMessagePacket sendPacket;
            if (_isUploadMode)
            {
                sendPacket = _localMessenger.CreateMessagePacket(MESSAGE_TYPE.START_UPLOAD_TOTALFILE, string.Empty);
            }
            else
            {
                sendPacket = _localMessenger.CreateMessagePacket(MESSAGE_TYPE.START_DOWNLOAD_TOTALFILE, string.Empty);
            }
            this.Dispatcher.BeginInvoke(() => _localMessenger.SendMessagePacket(sendPacket));

            // The UI state changes at once, before the queued send runs. Clearing _isCloseMode
            // makes the next Cancel press send a cancel request. Setting _isTransferring makes
            // DataGrid_LayoutUpdated leave the column widths alone.
            _isCloseMode = false;
            _isTransferring = true;
            btnTransfer.IsEnabled = false;
            btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
            btnCancelCloseMode.Content = LocaleResource.MONITOR_BTN_CANCEL;
        }

        private void btnTransfer_Click(object sender, RoutedEventArgs e)
        {
            StartTransfer();
        }
        #endregion Logic
    }
}
