/*
 * Event hub keyed by EventType. Each type maps to one multicast EventListenerDelegate that
 * listeners join and leave, and Broadcast passes its argument array to every listener of that
 * type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : Singleton<NotificationCenter>
{
    private Dictionary<EventType, EventListenerDelegate> notifications = new Dictionary<EventType, EventListenerDelegate>();

    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="type">监听类型</param>
    /// <param name="listener">监听添加的类的方法</param>
    public EventListenerDelegate AddListener(EventType type, EventListenerDelegate listener)
    {
        if (listener == null)
        {
            Debug.LogError("AddListener: listener不能为空");
            return null;
        }

        Debug.Log("NotificationCenter: 添加监视" + type);

        if (notifications.ContainsKey(type))
        {
            notifications[type] += listener;
        }
        else
        {
            notifications[type] = listener;
        }

        // The same delegate is returned so the caller can keep it and later pass it to
        // RemoveListener.
        return listener;
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="type"></param>
    public void RemoveListener(EventType type, EventListenerDelegate listener)
    {
        if (listener == null)
        {
            Debug.LogError("RemoveListener: listener不能为空");
            return;
        }

        Debug.Log("NotificationCenter: 移除监视" + type);

        if (notifications.ContainsKey(type))
        {
            notifications[type] -= listener;
            if (notifications[type] == null)
            {
                notifications.Remove(type);
            }
        }
        else
        {
            Debug.Log("NotificationCenter: 没有监听者 " + type);
        }
    }

    public void RemoveAllListener()
    {
        // Drops every listener of every type at once.
        notifications.Clear();
    }

    // 广播操作
    // 有其余的地方会使用到,所以使用public
    // 支持多参数,参数都是可变参数型
    // 支持无参数
    public void Broadcast(EventType type, params object[] objs)
    {
        EventListenerDelegate d;
        if (notifications.TryGetValue(type, out d))
        {
            try
            {
                // With no arguments, objs is an empty array. Listeners run in the order they were
                // added. An exception from one stops the rest and is rethrown, wrapped with the
                // event type and the inner stack trace.
                d(objs);
            }
            catch (Exception e)
            {
                throw new Exception("Error dispatching event" + type + ": " + e.Message + " " + e.StackTrace, e);
            }
        }
    }
}
