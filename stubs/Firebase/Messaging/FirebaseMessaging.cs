// Stand-in for Firebase Cloud Messaging (Firebase.Messaging.FirebaseMessaging and its message
// types): the device's registration token is handed to each TokenReceived handler when attached,
// topic subscriptions are recorded, and DeliverMessage plays a push arriving from the service
// (to this device, or to a topic it follows).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        private static EventHandler<MessageReceivedEventArgs> messageReceived;
        private static EventHandler<TokenReceivedEventArgs> tokenReceived;
        private const string RegistrationToken = "standin-fcm-token-1";
        private static HashSet<string> subscribedTopics = new HashSet<string>();

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add { messageReceived += value; }
            remove { messageReceived -= value; }
        }

        // Attaching a handler queues a call with the device's registration token.
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                MainThreadQueue.Run(() =>
                {
                    if (IsAttached(tokenReceived, value))
                    {
                        value(null, new TokenReceivedEventArgs(RegistrationToken));
                    }
                });
            }
            remove { tokenReceived -= value; }
        }

        // Stand-in control: the topics this device is subscribed to.
        public static ISet<string> SubscribedTopics
        {
            get { return subscribedTopics; }
        }

        public static Task Subscribe(string topic)
        {
            Exception error = CheckTopic(topic);
            if (error != null)
            {
                return Task.FromException(error);
            }
            subscribedTopics.Add(topic);
            return Task.CompletedTask;
        }

        public static Task Unsubscribe(string topic)
        {
            Exception error = CheckTopic(topic);
            if (error != null)
            {
                return Task.FromException(error);
            }
            subscribedTopics.Remove(topic);
            return Task.CompletedTask;
        }

        // Stand-in control: handlers detached, no topics.
        public static void Reset()
        {
            messageReceived = null;
            tokenReceived = null;
            subscribedTopics = new HashSet<string>();
        }

        // Stand-in control: a notification push arrives; MessageReceived is raised later. A push sent
        // to a topic reaches the device only while it is subscribed to that topic.
        public static void DeliverMessage(string title, string body, string topic = null)
        {
            if (topic != null && !subscribedTopics.Contains(topic))
            {
                return;
            }
            FirebaseMessage message = new FirebaseMessage(new FirebaseNotification(title, body));
            MainThreadQueue.Run(() =>
            {
                EventHandler<MessageReceivedEventArgs> handler = messageReceived;
                if (handler != null)
                {
                    handler(null, new MessageReceivedEventArgs(message));
                }
            });
        }

        private static bool IsAttached(Delegate handlers, Delegate handler)
        {
            return handlers != null && Array.IndexOf(handlers.GetInvocationList(), handler) >= 0;
        }

        // Topic names the service accepts: 1 to 900 of [a-zA-Z0-9-_.~%].
        private static Exception CheckTopic(string topic)
        {
            if (string.IsNullOrEmpty(topic) || topic.Length > 900)
            {
                return new ArgumentException("Invalid topic name: '" + topic + "'");
            }
            foreach (char c in topic)
            {
                bool ok = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.~%".IndexOf(c) >= 0;
                if (!ok)
                {
                    return new ArgumentException("Invalid topic name: '" + topic + "'");
                }
            }
            return null;
        }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public sealed class FirebaseMessage
    {
        internal FirebaseMessage(FirebaseNotification notification)
        {
            Notification = notification;
        }

        // Null for a notification push, as from the service.
        public byte[] RawData { get; }
        public FirebaseNotification Notification { get; }
    }

    public sealed class FirebaseNotification
    {
        internal FirebaseNotification(string title, string body)
        {
            Title = title;
            Body = body;
        }

        public string Title { get; }
        public string Body { get; }
    }
}
