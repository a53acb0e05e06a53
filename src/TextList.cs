/*
 * Shows a stack of short coloured messages. The newest sits at y 0 and each older one is
 * verticalPadding higher. Each message stays opaque for holdTime and then fades over fadeTime.
 * When numOfShow messages are already shown, the oldest entry is reused for the new text. Each
 * added message gets a brief scale pop through DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class TextList : MonoBehaviour
{
    public enum TextType
    {
        Normal,
        Warning,
        Error,
    }
    public Color normalColor;
    public Color warningColor;
    public Color errorColor;
    public int numOfShow = 3;
    public int verticalPadding = 35;
    public float holdTime = 2f;
    public float fadeTime = 1f;
    public int moveSpeed = 80;

    public class TextElem
    {
        public RectTransform rect;
        public Text text;
        public float time;
    }
    /// <summary>
    /// First holds the newest message and Last the oldest, because AddText always inserts at the
    /// front.
    /// </summary>
    LinkedList<TextElem> textElems = new LinkedList<TextElem>();
    private void Update()
    {
        if (textElems.Count == 0)
            return;
        foreach (var elem in textElems)
        {
            elem.time += Time.deltaTime;
            Color color = elem.text.color;
            // Example: with holdTime 2 and fadeTime 1, a message 2.5 seconds old gets alpha 1 -
            // (0.5 / 1) = 0.5.
            color.a = Mathf.Lerp(1, 0, Mathf.Clamp01((elem.time - holdTime) / fadeTime));
            elem.text.color = color;
        }
        // Only the back is checked, and the back is the oldest message, so each message is removed
        // once it has fully faded.
        while (textElems.Count > 0)
        {
            TextElem elem = textElems.Last.Value;
            if (elem != null && elem.time - holdTime > fadeTime)
            {
                Destroy(elem.rect.gameObject);
                textElems.RemoveLast();
            }
            else
            {
                break;
            }
        }

    }
    /// <summary>
    /// Maps the message type to its configured colour; any other value adds nothing.
    /// </summary>
    public void AddText(string str, TextType type)
    {
        switch (type)
        {
            case TextType.Normal:
                {
                    AddText(str, normalColor);
                    break;
                }
            case TextType.Warning:
                {
                    AddText(str, warningColor);
                    break;
                }
            case TextType.Error:
                {
                    AddText(str, errorColor);
                    break;
                }
        }
    }

    public bool HasSpace()
    {
        if (textElems.Count >= numOfShow)
            return false;
        else
            return true;
    }
    public void AddText(string str, Color textColor)
    {
        TextElem elem = null;
        if (HasSpace())
        {
            elem = CreateTextControl(str, textColor);
        }
        else
        {
            elem = DequeueTextControl(str, textColor);
        }
        // The new message goes to the front, and all messages are then restacked so older ones
        // move up.
        textElems.AddFirst(elem);
        ResetTextsPosition();
        // Grows to 1.2 over 0.1 s, then shrinks back to 1 over the next 0.1 s.
        elem.rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f);
        elem.rect.DOScale(Vector3.one, 0.1f).SetDelay(0.1f);
    }

    public void ResetTextsPosition()
    {
        int idx = 0;
        foreach (var elem in textElems)
        {
            // Example: with a padding of 35, messages from newest to oldest get y 0, 35 and 70.
            elem.rect.anchoredPosition = new Vector2(elem.rect.anchoredPosition.x, idx);
            idx += verticalPadding;
        }
    }
    public TextElem DequeueTextControl(string str, Color color)
    {
        // Reuses the oldest message. Its scale is reset to 1 and its timer to 0, so it restarts
        // the hold and fade as a fresh message.
        TextElem elem = textElems.Last.Value;
        elem.text.text = str;
        elem.text.color = color;
        elem.rect.localScale = Vector3.one;
        elem.time = 0;
        textElems.RemoveLast();
        return elem;
    }
    public TextElem CreateTextControl(string str, Color color)
    {
        GameObject go = new GameObject("Text", typeof(RectTransform));
        TextElem elem = new TextElem();
        elem.rect = go.GetComponent<RectTransform>();
        elem.rect.SetParent(transform, false);
        elem.text = go.AddComponent<Text>();
        elem.text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        elem.text.text = str;
        elem.text.color = color;
        return elem;
    }
}
