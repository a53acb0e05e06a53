/*
 * Declares the play modes, the event identifiers and a listener signature that takes any number of
 * untyped arguments.
 */
using UnityEngine;

public enum GameMode
{
    NormalMode,
    LiveMode,
    SingleMode
}

public enum EventType
{
    UPDATE_MONEY,
    LEVEL_UP,
    SKIN_CHANGE
}

public delegate void EventListenerDelegate(params object[] objs);
