// Stand-in for FormsToolkit's MessagingService (not served): it hands each message on to
// Xamarin.Forms' MessagingCenter. An unsubscribe undoes the subscriptions of its own form only: the
// untyped one those without arguments, Unsubscribe<TArgs> those with arguments of TArgs.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FormsToolkit
{
    public interface IMessagingService
    {
        void Subscribe(string message, Action<IMessagingService> callback);
        void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback);
        void Unsubscribe(string message);
        void Unsubscribe<TArgs>(string message);
        void SendMessage(string message);
        void SendMessage<TArgs>(string message, TArgs args);
    }

    public class MessagingService : IMessagingService
    {
        public static IMessagingService Current { get; } = new MessagingService();

        // What undoes each subscription, by message and argument type (null without arguments).
        readonly Dictionary<(string, Type), List<Action>> _unsubscribers = new Dictionary<(string, Type), List<Action>>();

        void Remember((string, Type) message, Action unsubscribe)
        {
            lock (_unsubscribers)
            {
                if (!_unsubscribers.TryGetValue(message, out var list))
                    _unsubscribers[message] = list = new List<Action>();
                list.Add(unsubscribe);
            }
        }

        public void Subscribe(string message, Action<IMessagingService> callback)
        {
            var subscriber = new object();
            MessagingCenter.Subscribe<IMessagingService>(subscriber, message, callback);
            Remember((message, null), () => MessagingCenter.Unsubscribe<IMessagingService>(subscriber, message));
        }

        public void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback)
        {
            var subscriber = new object();
            MessagingCenter.Subscribe<IMessagingService, TArgs>(subscriber, message, callback);
            Remember((message, typeof(TArgs)), () => MessagingCenter.Unsubscribe<IMessagingService, TArgs>(subscriber, message));
        }

        public void Unsubscribe(string message) => Unsubscribe((message, null));

        public void Unsubscribe<TArgs>(string message) => Unsubscribe((message, typeof(TArgs)));

        void Unsubscribe((string, Type) message)
        {
            List<Action> list;
            lock (_unsubscribers)
            {
                if (!_unsubscribers.TryGetValue(message, out list))
                    return;
                _unsubscribers.Remove(message);
            }
            list.ForEach(unsubscribe => unsubscribe());
        }

        public void SendMessage(string message) => MessagingCenter.Send<IMessagingService>(this, message);

        public void SendMessage<TArgs>(string message, TArgs args) => MessagingCenter.Send<IMessagingService, TArgs>(this, message, args);
    }
}
