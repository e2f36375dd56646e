// Stand-in for Silverlight's System.Windows.Messaging (local messaging between plug-ins of one
// browser): LocalMessageSender, LocalMessageReceiver and their event arguments and exceptions.
// The host loads each plug-in in its own AssemblyLoadContext, so the receivers are kept
// process-wide in AppDomain data, holding only framework types: receiver name -> a function that
// hands a message to the receiver (on the UI thread) and returns its response.
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Windows.Messaging
{
    internal static class ReceiverRegistry
    {
        const string Key = "Silverlight.LocalMessageReceivers";

        internal static Dictionary<string, Func<string, string>> Receivers
        {
            get
            {
                lock (typeof(object))
                {
                    var receivers = AppDomain.CurrentDomain.GetData(Key) as Dictionary<string, Func<string, string>>;
                    if (receivers == null)
                    {
                        receivers = new Dictionary<string, Func<string, string>>();
                        AppDomain.CurrentDomain.SetData(Key, receivers);
                    }
                    return receivers;
                }
            }
        }
    }

    public sealed class LocalMessageReceiver : IDisposable
    {
        readonly string receiverName;
        Func<string, string> deliver;
        Application owner;

        public LocalMessageReceiver(string receiverName)
        {
            if (receiverName == null)
                throw new ArgumentNullException("receiverName");
            this.receiverName = receiverName;
        }

        public string ReceiverName
        {
            get { return receiverName; }
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Starts receiving the messages sent to ReceiverName.</summary>
        public void Listen()
        {
            if (deliver != null)
                throw new InvalidOperationException("The receiver is already listening.");
            owner = Application.Current;
            Func<string, string> handler = Receive;
            var receivers = ReceiverRegistry.Receivers;
            lock (receivers)
            {
                if (receivers.ContainsKey(receiverName))
                    throw new ListenFailedException("The receiver name '" + receiverName + "' is already in use.");
                receivers.Add(receiverName, handler);
            }
            deliver = handler;
        }

        /// <summary>Stops receiving and frees the receiver name.</summary>
        public void Dispose()
        {
            if (deliver == null)
                return;
            var receivers = ReceiverRegistry.Receivers;
            lock (receivers)
            {
                Func<string, string> current;
                if (receivers.TryGetValue(receiverName, out current) && current == deliver)
                    receivers.Remove(receiverName);
            }
            deliver = null;
        }

        // Runs on the UI thread: raises MessageReceived and gives back the receiver's response.
        string Receive(string message)
        {
            MessageReceivedEventArgs e = new MessageReceivedEventArgs(message, receiverName);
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
            return e.Response;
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

        public string ReceiverName
        {
            get { return receiverName; }
        }

        public event EventHandler<SendCompletedEventArgs> SendCompleted;

        public void SendAsync(string message)
        {
            SendAsync(message, null);
        }

        /// <summary>Queues the message for the receiver named ReceiverName; SendCompleted reports the
        /// receiver's response, or a SendFailedException when no receiver listens under that name.</summary>
        public void SendAsync(string message, object userState)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            if (message.Length > MaxMessageLength)
                throw new ArgumentOutOfRangeException("message", "A message is at most 40 KB.");
            var dispatcher = Deployment.Current.Dispatcher;
            dispatcher.BeginInvoke(() =>
            {
                Func<string, string> deliver;
                var receivers = ReceiverRegistry.Receivers;
                lock (receivers)
                {
                    receivers.TryGetValue(receiverName, out deliver);
                }
                Exception error = null;
                string response = null;
                if (deliver == null)
                    error = new SendFailedException("No receiver listens under the name '" + receiverName + "'.");
                else
                    response = deliver(message);
                dispatcher.BeginInvoke(() =>
                {
                    EventHandler<SendCompletedEventArgs> handler = SendCompleted;
                    if (handler != null)
                        handler(this, new SendCompletedEventArgs(error, message, receiverName, response, userState));
                });
            });
        }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(string message, string receiverName)
        {
            Message = message;
            ReceiverName = receiverName;
        }

        public string Message { get; private set; }
        public string ReceiverName { get; private set; }

        /// <summary>The answer the receiver gives the sender (SendCompletedEventArgs.Response).</summary>
        public string Response { get; set; }
    }

    public sealed class SendCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SendCompletedEventArgs(Exception error, string message, string receiverName, string response, object userState)
            : base(error, false, userState)
        {
            Message = message;
            ReceiverName = receiverName;
            Response = response;
        }

        public string Message { get; private set; }
        public string ReceiverName { get; private set; }
        public string Response { get; private set; }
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
