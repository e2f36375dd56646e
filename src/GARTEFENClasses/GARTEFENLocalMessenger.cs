/*
 * Wraps a pair of Silverlight local-messaging endpoints: a sender bound to one name and a receiver
 * bound to another, which starts listening as soon as it is built. Packets are built with
 * CreateMessagePacket, serialized to text by GARTEFENConfigUtil.ObjectToString and handed to the
 * sender asynchronously. Incoming messages arrive through MsgReceiver, whose events callers
 * subscribe to themselves.
 */
#region Using directives
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Windows.Controls.Data.DataForm;
using System.Reflection.Emit;
using System.ComponentModel.DataAnnotations;
using System.Net.Configuration;
using System.Runtime.Serialization.Json;
using ImageTools;
using ImageTools.IO.Gif;
using ImageTools.IO.Jpeg;
using ImageTools.IO.Bmp;
using System.ServiceModel.Web;
using System.Windows.Messaging;
#endregion

namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// Sends packets to other plugin instances on the page, and listens for theirs.
    /// </summary>
    public class GARTEFENLocalMessenger 
    {
        public LocalMessageSender MsgSender;
        public LocalMessageReceiver MsgReceiver;
        /// <summary>
        /// receiverName is the name other instances send to, and senderName must match the receiver
        /// name of the instance this one talks to; Listen is called here, so receiving is active
        /// from construction on.
        /// </summary>
        public GARTEFENLocalMessenger(string receiverName, string senderName)
        {
            MsgSender = new LocalMessageSender(senderName);
            MsgReceiver = new LocalMessageReceiver(receiverName);
            MsgReceiver.Listen();
        }
        public void SendMessagePacket(GARTEFENMessagePacket msgPacket)
        {
            string sMsgPacket;
            // The loop body runs once: a null or empty serialization ends the call without sending
            // anything, otherwise it breaks out with the text.
            while (true)
            {
                sMsgPacket = GARTEFENConfigUtil.ObjectToString<GARTEFENMessagePacket>(msgPacket);
                if (string.IsNullOrEmpty(sMsgPacket))
                {
                    return;
                }
                else
                {
                    break;
                }
            }
            try
            {
                // SendAsync returns at once; the outcome is reported later through the sender's
                // SendCompleted event, which this class does not subscribe to.
                MsgSender.SendAsync(sMsgPacket);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public GARTEFENMessagePacket CreateMessagePacket(MESSAGE_TYPE msgType, string msgData)
        {
            GARTEFENMessagePacket dMsg = new GARTEFENMessagePacket();
            dMsg.MsgType = msgType;
            dMsg.MsgData = msgData;
            return dMsg;
        }
    }
}
