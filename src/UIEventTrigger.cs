/*
 * Static helpers that attach and detach pointer callbacks on a GameObject through its EventTrigger
 * component. Get finds or adds the component, and every add or remove helper goes through it, so
 * calling any of them on an object without a trigger adds an empty one. Each event type is meant
 * to live in one entry whose callback list grows with each listener. The double-click helper sits
 * on top of PointerClick and keeps its time and position in static fields shared by all objects.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIEventTrigger {

    //这里消耗一个EventTrigger组件最好放在最基础的UI界面SetData,或先Del再Get
    public static EventTrigger Get(GameObject go) {

        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (trigger == null) {
            trigger = go.AddComponent<EventTrigger>();
        }
        return trigger;
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so a Get on the same object in the same frame
    /// still finds the old trigger.
    /// </summary>
    public static void Del(GameObject go) {
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (trigger != null) {
            GameObject.Destroy(trigger);
        }
    }

    /// <summary>
    /// Reuses the first entry whose eventID matches, so one entry per type collects all listeners;
    /// only when none matches is a new entry with a fresh TriggerEvent appended.
    /// </summary>
    public static void AddEvent(GameObject _go, EventTriggerType _type, UnityAction<BaseEventData> _action) {
        List<EventTrigger.Entry> triggers = Get(_go).triggers;
        foreach (EventTrigger.Entry et in triggers) {
            if (et.eventID == _type) {
                et.callback.AddListener(_action);
                return;
            }
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = _type;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(_action);
        triggers.Add(entry);
    }
    /// <summary>
    /// Only the first matching entry is changed; if no entry has this type, nothing happens apart
    /// from Get adding a trigger.
    /// </summary>
    public static void RemoveEvent(GameObject _go, EventTriggerType _type, UnityAction<BaseEventData> _action) {
        List<EventTrigger.Entry> triggers = Get(_go).triggers;
        foreach (EventTrigger.Entry et in triggers) {
            if (et.eventID == _type) {
                et.callback.RemoveListener(_action);
                break;
            }
        }
    }
    public static void RemoveAllEvent(GameObject _go, EventTriggerType _type) {
        List<EventTrigger.Entry> triggers = Get(_go).triggers;
        foreach (EventTrigger.Entry et in triggers) {
            if (et.eventID == _type) {
                et.callback.RemoveAllListeners();
                break;
            }
        }
    }


    // 扩展点击类型 ，增加了双击
    private static float lastTime = -10000;
    /// <summary>
    /// Both fields are static, so every object registered through AddDoubleClickEvent shares one
    /// last click.
    /// </summary>
    private static Vector2 lastPos = Vector2.zero;

    public static void AddDoubleClickEvent(GameObject _go, UnityAction<BaseEventData> _action) {

        AddEvent(_go, EventTriggerType.PointerClick, (BaseEventData _data) => {
            // -10000 marks that no click has been recorded yet. A later click fires _action when
            // it comes within 0.2 seconds and 0.1 units of the recorded one: clicks at 3.00 and
            // 3.15 on one spot fire it. lastTime is not updated on a fire, so a third click at
            // 3.18 fires again.
            if (lastTime == -10000) {
                lastTime = Time.time;
                lastPos = (_data as PointerEventData).position;
            }
            else if ((Time.time - lastTime <= 0.2f) && Vector2.Distance(lastPos, (_data as PointerEventData).position) <= 0.1f) {
                _action?.Invoke(_data);
            }
            else {
                lastTime = Time.time;
                lastPos = (_data as PointerEventData).position;
            }
        });
    }

    public static void AddClickEvent(GameObject _go, UnityAction<BaseEventData> _action) {
        AddEvent(_go, EventTriggerType.PointerClick, _action);
    }

}
