// Stand-in for Silverlight's System.Windows.Messaging (local messaging between plug-ins of one
// browser): LocalMessageSender, LocalMessageReceiver and their event arguments and exceptions.
// The host loads each plug-in in its own AssemblyLoadContext, so the receivers are kept
// process-wide in AppDomain data, holding only framework types: receiver name -> a function that
// hands a message to the receiver (on the UI thread).
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Windows.Messaging
{
    internal static class ReceiverRegistry
    {
        const string Key = "Silverlight.LocalMessageReceivers";

        internal static Dictionary<string, Action<string>> Receivers
        {
            get
            {
                lock (typeof(object))
                {
                    var receivers = AppDomain.CurrentDomain.GetData(Key) as Dictionary<string, Action<string>>;
                    if (receivers == null)
                    {
                        receivers = new Dictionary<string, Action<string>>();
                        AppDomain.CurrentDomain.SetData(Key, receivers);
                    }
                    return receivers;
                }
            }
        }
    }

    public sealed class LocalMessageReceiver
    {
        readonly string receiverName;
        Action<string> deliver;
        Application owner;

        public LocalMessageReceiver(string receiverName)
        {
            if (receiverName == null)
                throw new ArgumentNullException("receiverName");
            this.receiverName = receiverName;
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Starts receiving the messages sent to the receiver's name.</summary>
        public void Listen()
        {
            if (deliver != null)
                throw new InvalidOperationException("The receiver is already listening.");
            owner = Application.Current;
            Action<string> handler = Receive;
            var receivers = ReceiverRegistry.Receivers;
            lock (receivers)
            {
                if (receivers.ContainsKey(receiverName))
                    throw new ListenFailedException("The receiver name '" + receiverName + "' is already in use.");
                receivers.Add(receiverName, handler);
            }
            deliver = handler;
            // A plug-in that exits stops listening.
            if (owner != null)
                owner.Exit += delegate { lock (receivers) receivers.Remove(receiverName); };
        }

        // Runs on the UI thread: raises MessageReceived.
        void Receive(string message)
        {
            MessageReceivedEventArgs e = new MessageReceivedEventArgs(message);
            EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
            // An error in the handler is the receiving plug-in's, as in the browser.
            try
            {
                if (handler != null)
                    handler(this, e);
            }
            catch (Exception ex)
            {
                if (owner == null || !owner.ReportUnhandled(ex)) throw;
            }
        }
    }

    public sealed class LocalMessageSender
    {
        const int MaxMessageLength = 40 * 1024;
        readonly string receiverName;

        public LocalMessageSender(string receiverName)
        {
            if (receiverName == null)
                throw new ArgumentNullException("receiverName");
            this.receiverName = receiverName;
        }

        public event EventHandler<SendCompletedEventArgs> SendCompleted;

        /// <summary>Queues the message for the receiver of that name; SendCompleted reports that it
        /// was delivered, or a SendFailedException when no receiver listens under that name.</summary>
        public void SendAsync(string message)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            if (message.Length > MaxMessageLength)
                throw new ArgumentOutOfRangeException("message", "A message is at most 40 KB.");
            var dispatcher = Deployment.Current.Dispatcher;
            dispatcher.BeginInvoke(() =>
            {
                Action<string> deliver;
                var receivers = ReceiverRegistry.Receivers;
                lock (receivers)
                {
                    receivers.TryGetValue(receiverName, out deliver);
                }
                Exception error = null;
                if (deliver == null)
                    error = new SendFailedException("No receiver listens under the name '" + receiverName + "'.");
                else
                    deliver(message);
                dispatcher.BeginInvoke(() =>
                {
                    EventHandler<SendCompletedEventArgs> handler = SendCompleted;
                    if (handler != null)
                        handler(this, new SendCompletedEventArgs(error));
                });
            });
        }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public sealed class SendCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SendCompletedEventArgs(Exception error)
            : base(error, false, null)
        {
        }
    }

    public class SendFailedException : Exception
    {
        public SendFailedException(string message) : base(message)
        {
        }
    }

    public class ListenFailedException : Exception
    {
        public ListenFailedException(string message) : base(message)
        {
        }
    }
}
