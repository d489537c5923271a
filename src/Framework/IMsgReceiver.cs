using System;
using System.Collections.Generic;

namespace RalvoRo.LabEvent
{
    /// <summary>An object that handles messages of the lab's message bus by name.</summary>
    public interface IMsgReceiver
    {
    }

    /// <summary>
    /// The lab's message bus: handlers registered under a message name get each message sent under that
    /// name, with its payload.
    /// </summary>
    public static class LabMsg
    {
        private static readonly Dictionary<string, Action<string, object>> handlers = new Dictionary<string, Action<string, object>>();

        public static void RegisterMsgLabAction(this IMsgReceiver receiver, string msgName, Action<string, object> handler)
        {
            Action<string, object> registered;
            handlers.TryGetValue(msgName, out registered);
            handlers[msgName] = registered + handler;
        }

        /// <summary>Sends a message to every handler registered under its name.</summary>
        public static void Send(string msgName, object payload)
        {
            Action<string, object> registered;
            if (handlers.TryGetValue(msgName, out registered))
            {
                registered(msgName, payload);
            }
        }
    }
}
