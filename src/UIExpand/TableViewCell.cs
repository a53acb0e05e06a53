/*
 * One recyclable row of a TableView, holding its current item index, a cached RectTransform and a
 * free UserData slot for callers. TableView sets the index and position each time it reuses the
 * cell and reads its size to lay out the list.
 */
using UnityEngine;
using UnityEngine.UI;
namespace UIExpand
{
    [AddComponentMenu("UI/Table View Cell", 33)]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    [ExecuteInEditMode]
    public class TableViewCell : MonoBehaviour
    {
        [System.NonSerialized]
        public RectTransform _rectTransform;
        int index;
        [HideInInspector]
        public System.Object UserData;
        private void Awake()
        {
            InitRect();
        }
        public void InitRect()
        {
            _rectTransform = GetComponent<RectTransform>();
        }
        public int GetIndex()
        {
            return index;
        }
        public void SetIndex(int index)
        {
            this.index = index;
        }
        public void SetHeight(float height)
        {
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, height);
        }
        public float GetHeight()
        {
            return _rectTransform.sizeDelta.y;
        }
        /// <summary>
        /// Adds to the current y instead of setting it, so repeated calls add up.
        /// </summary>
        public void SetOffsetY(float offset)
        {
            _rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, _rectTransform.anchoredPosition.y + offset);
        }
        /// <summary>
        /// Uses the rect's actual size rather than sizeDelta, so stretched anchors are taken into
        /// account.
        /// </summary>
        public Vector2 GetCellSize()
        {
            return _rectTransform.rect.size;
        }
    }
}
