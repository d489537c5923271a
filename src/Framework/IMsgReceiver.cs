using System;
using System.Collections.Generic;

namespace RalvoRo.LabEvent
{
    /// <summary>An object that handles messages of the lab's message bus by name.</summary>
    public interface IMsgReceiver
    {
    }

    /// <summary>
    /// The lab's message bus, with one channel for lab actions and one for messages from the UI: handlers
    /// registered under a message name get each message sent under that name on their channel, with its
    /// payload.
    /// </summary>
    public static class LabMsg
    {
        private static readonly Dictionary<string, Action<string, object>> handlers = new Dictionary<string, Action<string, object>>();
        private static readonly Dictionary<string, Action<string, object>> uiHandlers = new Dictionary<string, Action<string, object>>();

        public static void RegisterMsgLabAction(this IMsgReceiver receiver, string msgName, Action<string, object> handler)
        {
            Add(handlers, msgName, handler);
        }

        public static void RegisterMsgUI(this IMsgReceiver receiver, string msgName, Action<string, object> handler)
        {
            Add(uiHandlers, msgName, handler);
        }

        /// <summary>Sends a lab action to every handler registered under its name.</summary>
        public static void Send(string msgName, object payload)
        {
            Raise(handlers, msgName, payload);
        }

        /// <summary>Sends a message from the UI to every handler registered under its name.</summary>
        public static void SendUI(string msgName, object payload)
        {
            Raise(uiHandlers, msgName, payload);
        }

        private static void Add(Dictionary<string, Action<string, object>> channel, string msgName, Action<string, object> handler)
        {
            Action<string, object> registered;
            channel.TryGetValue(msgName, out registered);
            channel[msgName] = registered + handler;
        }

        private static void Raise(Dictionary<string, Action<string, object>> channel, string msgName, object payload)
        {
            Action<string, object> registered;
            if (channel.TryGetValue(msgName, out registered))
            {
                registered(msgName, payload);
            }
        }
    }
}
