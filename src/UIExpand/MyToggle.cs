/*
 * A Toggle that shows its graphic's GameObject only while isOn is true. It syncs once in Awake and
 * again on every value change, and it turns the object off instead of fading it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UIExpand
{
    /// <summary>
    /// 增加状态切换时候的处理方法
    /// </summary>
    [AddComponentMenu("UI/MyToggle", 33)]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    public class MyToggle : Toggle
    {
        protected override void Awake()
        {
            base.Awake();
            OnMyToggleValueChanged(isOn);
            onValueChanged.AddListener(OnMyToggleValueChanged);
        }
        void OnMyToggleValueChanged(bool _isOn)
        {
            if (graphic != null)
                graphic.gameObject.SetActive(_isOn);
        }
    }
}
