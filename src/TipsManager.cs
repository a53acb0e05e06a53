/*
 * Builds short-lived popups from UI prefabs: a message box with confirm and cancel buttons, and a
 * floating tip that rises and removes itself. Both are attached to the object at UI/Canvas and
 * centred there. Each call makes a new instance, so several can be on screen at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class TipsManager : Singleton<TipsManager>
{
    public TipsManager()
    {
    }

    public void Init()
    {

    }


    public void ShowMessageBox(string title, string content, Callback okCallback, Callback cancelCallback)
    {
        RectTransform rt = UIPrefabs.GetInstance("MessageBoxUI").GetComponent<RectTransform>();
        Text titleText = rt.Find("Panel/Title").GetComponent<Text>();
        Text contentText = rt.Find("Panel/Text").GetComponent<Text>();
        titleText.text = title;
        contentText.text = content;

        RectTransform canvas = GameObject.Find("UI/Canvas").GetComponent<RectTransform>();
        // false keeps the prefab's local layout instead of its world position; the popup is then
        // centred.
        rt.SetParent(canvas, false);
        rt.transform.localPosition = Vector3.zero;

        rt.Find("Panel/sureBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.PlayClick();

            if(okCallback!=null)
                okCallback();

            // The callback runs before the box is destroyed; a null callback just closes it.
            GameObject.Destroy(rt.gameObject);
        });

        rt.Find("Panel/exitBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.PlayClick();

            if (cancelCallback != null)
                cancelCallback();

            // Cancel does the same with its own callback.
            GameObject.Destroy(rt.gameObject);
        });
    }

    public void ShowTips(string str, float dist=200f, float duration=3f)
    {
        RectTransform rt = UIPrefabs.GetInstance("FloatTipsUI").GetComponent<RectTransform>();
        Text contentText = rt.Find("Panel/name").GetComponent<Text>();
        contentText.text = str;

        RectTransform canvas = GameObject.Find("UI/Canvas").GetComponent<RectTransform>();
        rt.SetParent(canvas, false);
        rt.transform.localPosition = Vector3.zero;

        // Rises dist units over duration seconds (200 and 3 by default), then destroys itself when
        // the tween completes.
        Tweener t = rt.DOLocalMoveY(dist, duration, false);
        t.OnComplete(()=> {
            GameObject.Destroy(rt.gameObject);
        });
    }
}
