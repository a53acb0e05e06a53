/*
 * Pager of the skin shop. It sits beside a horizontal ScrollRect whose content holds one page per
 * child. When a swipe ends it settles on the nearest page, easing the content there, and calls
 * OnPageChanged with that page's index when the page changed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageView : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public Callback<int> OnPageChanged;
    public float smoothing = 8;

    private ScrollRect scrollRect;
    private int curPage;
    private float targetPos;
    private bool isDrag;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Update()
    {
        if (!isDrag)
        {
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targetPos, Time.deltaTime * smoothing);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        int lastPage = scrollRect.content.childCount - 1;
        int page = lastPage > 0 ? Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * lastPage) : 0;
        targetPos = lastPage > 0 ? (float)page / lastPage : 0;
        if (page != curPage)
        {
            curPage = page;
            if (OnPageChanged != null)
            {
                OnPageChanged(page);
            }
        }
    }
}
