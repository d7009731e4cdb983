/*
 * A static publish and subscribe channel keyed by message type. Listeners are held in one list per
 * type, and Annouce calls each listener of the message's type in the order they subscribed. The
 * payload travels as an untyped object that the listener must cast. To stop listening, a
 * subscriber must pass the same delegate instance to Unsubscribe.
 */
using System;
using System.Collections.Generic;

public enum MessageBusType
{
    ProgressLoading
}

public class Message
{
    public MessageBusType type;
    public object data;

    public Message(MessageBusType type, object data)
    {
        this.type = type;
        this.data = data;
    }
}

/// <summary>
/// Hands each announced message to the listeners of its type.
/// </summary>
public static class MessageBus
{
    private static readonly Dictionary<MessageBusType, List<Action<Message>>> listeners = new Dictionary<MessageBusType, List<Action<Message>>>();

    public static void Subscribe(MessageBusType type, Action<Message> listener)
    {
        if (!listeners.ContainsKey(type))
        {
            listeners[type] = new List<Action<Message>>();
        }
        // A listener added twice is called twice per message, and each Unsubscribe removes only
        // one copy.
        listeners[type].Add(listener);
    }

    public static void Unsubscribe(MessageBusType type, Action<Message> listener)
    {
        if (listeners.ContainsKey(type))
        {
            listeners[type].Remove(listener);
        }
    }

    public static void Annouce(Message message)
    {
        if (listeners.ContainsKey(message.type))
        {
            // Looping over a copy lets a listener subscribe or unsubscribe during the
            // announcement; such changes take effect from the next message.
            foreach (Action<Message> listener in listeners[message.type].ToArray())
            {
                listener(message);
            }
        }
    }
}
