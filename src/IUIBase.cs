/*
 * Contract for each UI window: it loads, opens, closes with an optional immediate flag and
 * callback, toggles active, and exposes its root and name.
 */
using UnityEngine;

public interface IUIBase
{
    void Open();
    void Close(bool isImmediateClose = false,Callback call = null);
    void SetActive(bool active);
    GameObject Load();
    RectTransform GetRootRect();
    string GetUIName();
}
