/*
 * A toggle tab that shows its panel while on and hides it while off. Awake applies the starting
 * isOn state once and then listens for later changes. When turned on with a panel already present,
 * it activates the panel and calls uiShowCall. DelayInvoke runs uiCreateCall with the panel and
 * then uiShowCall after a wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UIExpand
{
    [AddComponentMenu("UI/TabView", 33)]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    public class TabView : MyToggle
    {
        public delegate void UICreateCall(GameObject go);

        public RectTransform trParent;
        [System.NonSerialized]
        public UICreateCall uiCreateCall;
        [System.NonSerialized]
        public UnityEngine.Events.UnityAction uiShowCall;
        [HideInInspector]
        public string uiPath;
        public string openStyle;

        GameObject m_ui = null;
        RectTransform m_tr;
        bool m_isLoaded;
        bool m_isOn;
        protected override void Awake()
        {
            base.Awake();
            // The starting state is applied before subscribing, so it takes effect once without
            // waiting for a change.
            OnTabValueChanged(isOn);
            onValueChanged.AddListener(OnTabValueChanged);
        }

        void LoadRes()
        {
            m_ui = Instantiate(Resources.Load<GameObject>(uiPath), trParent, false);
            m_tr = m_ui.GetComponent<RectTransform>();
            m_isLoaded = true;
            m_ui.SetActive(m_isOn);
            StartCoroutine(DelayInvoke(0));
        }
        IEnumerator DelayInvoke(float _time)
        {
            // Both callbacks run only after the wait, and each one only if set.
            yield return new WaitForSeconds(_time);
            if (uiCreateCall != null)
                uiCreateCall(m_ui);
            if (uiShowCall != null)
                uiShowCall();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // All listeners are removed, including any added by other code.
            onValueChanged.RemoveAllListeners();
        }

        void OnTabValueChanged(bool _isOn)
        {
            m_isOn = _isOn;
            if (_isOn)
            {
                // Without a panel yet, turning on goes through LoadRes and does not call
                // uiShowCall here.
                if (m_ui == null)
                {
                    LoadRes();
                }
                else
                {
                    m_ui.SetActive(true);
                    if (uiShowCall != null)
                        uiShowCall();
                }
            }
            else
            {
                if (m_ui != null)
                    m_ui.SetActive(false);
            }
        }
    }
}
