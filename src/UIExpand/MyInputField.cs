/*
 * An InputField that, each time it is selected, starts a coroutine which waits one frame and then
 * moves the caret to the end of the text, passing false so nothing gets selected.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UIExpand
{
    /// <summary>
    /// 解决主动选中输入框时，输入框处于第0个位置
    /// </summary>
    [AddComponentMenu("UI/MyInputField", 33)]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    public class MyInputField : InputField
    {
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            StartCoroutine(MoveTextEndNextFrame());
        }

        //没有次方法，选中InputField时候，会出现光标在字符串之前的情况
        IEnumerator MoveTextEndNextFrame()
        {
            yield return 0;  // 跳过一帧 
            MoveTextEnd(false);
        }
    }
}
