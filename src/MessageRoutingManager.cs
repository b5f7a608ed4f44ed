/*
 * A single instance is created on first use. It keeps one multicast delegate per message name, so
 * dispatch calls every listener added under that name, in the order they were added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Delivers named events to the listeners registered under that name.
/// </summary>
public class MessageRoutingManager
{
    public class MessageArg
    {
    }

    static MessageRoutingManager instance;

    Dictionary<string, Action<MessageArg>> listeners = new Dictionary<string, Action<MessageArg>>();

    public static MessageRoutingManager gs_oInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new MessageRoutingManager();
            }

            return instance;
        }
    }

    public void AddEventListener(string message, Action<MessageArg> listener)
    {
        Action<MessageArg> current;
        listeners.TryGetValue(message, out current);
        // A missing key leaves current null, and null plus a listener is that listener. Adding the
        // same listener twice makes it run twice.
        listeners[message] = current + listener;
    }

    public void RemoveEventListener(string message, Action<MessageArg> listener)
    {
        Action<MessageArg> current;
        if (listeners.TryGetValue(message, out current))
        {
            // Removes the last-added copy of the listener; once every listener is removed, a null
            // entry remains, which DispatchEvent skips.
            listeners[message] = current - listener;
        }
    }

    public void DispatchEvent(string message, MessageArg arg)
    {
        Action<MessageArg> current;
        if (listeners.TryGetValue(message, out current) && current != null)
        {
            current(arg);
        }
    }
}
