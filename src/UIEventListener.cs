/*
 * Relays EventSystem callbacks from EventTrigger overrides to public delegate fields, passing the
 * host GameObject and the event data; unset fields are skipped. Get returns the listener on a
 * GameObject, adding one on first use, so handlers attach through UIEventListener.Get(go).
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UIEventListener : EventTrigger
{
    /// <summary>
    /// Pointer and drag events use VoidDelegate with PointerEventData; cancel and selection events
    /// carry only BaseEventData.
    /// </summary>
    public delegate void VoidDelegate(GameObject go, PointerEventData data);
    public delegate void BaseDelegate(GameObject go, BaseEventData data);

    public VoidDelegate onClick;
	public VoidDelegate onDown;
	public VoidDelegate onEnter;
	public VoidDelegate onExit;
    public VoidDelegate onUp;
    public VoidDelegate onBeginDrag;
	public VoidDelegate onDrag;
	public VoidDelegate onEndDrag;
    public VoidDelegate onDrop;

    public BaseDelegate onCancel;
    public BaseDelegate onSelect;
    public BaseDelegate onUpdateSelected;
    public BaseDelegate onDeselect;
    /// <summary>
    /// No base call is made, so EventTrigger's own trigger entries do not run for the overridden
    /// events.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
	{
		if (onClick != null)
        {
            onClick(gameObject, eventData);
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		if (onDown != null)
        {
            onDown(gameObject, eventData);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (onEnter != null)
        {
            onEnter(gameObject, eventData);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (onExit != null)
        {
            onExit(gameObject, eventData);
		}
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject, eventData);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
	{
		if (onBeginDrag != null)
        {
            onBeginDrag(gameObject, eventData);
		}
	}

	public override void OnDrag(PointerEventData eventData)
	{
		if (onDrag != null)
        {
            onDrag(gameObject, eventData);
		}
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		if (onEndDrag != null)
        {
            onEndDrag(gameObject, eventData);
		}
    }

    public override void OnDrop(PointerEventData eventData)
    {
        if (onDrop != null)
        {
            onDrop(gameObject, eventData);
        }
    }

    public override void OnCancel(BaseEventData eventData)
    {
        if (onCancel != null)
        {
            onCancel(gameObject, eventData);
        }
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (onSelect != null)
        {
            onSelect(gameObject, eventData);
        }
    }

    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (onUpdateSelected != null)
        {
            onUpdateSelected(gameObject, eventData);
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        if (onDeselect != null)
        {
            onDeselect(gameObject, eventData);
        }
    }

    /// <summary>
    /// Repeated calls return the same component, so assigning a field with = replaces earlier
    /// handlers while += adds to them.
    /// </summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
