/*
 * Builds a two-level collapsible menu under this RectTransform: title cells are stacked top to
 * bottom, and each title owns a clipping Mask child that holds its content cells and grows
 * downward when the title's toggle is switched on. Register creates the titles once, and the
 * ...ByOrder methods then insert or remove single titles or contents, each shifting the cells
 * below and resizing the root by hand, because the LayoutGroup layout passes are left empty.
 * Content cells are instantiated only the first time a title opens; until then the title keeps
 * just a count. Clicking a title flips its Toggle, whose listener ChangeMenu resizes the root and
 * then either snaps the mask open or shut or starts the Move coroutine. The parallel lists
 * m_TitleList and ContentList, indexed by title order, and the NowSize/GoalSize pair on each
 * Content are the shared state that every method keeps in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UIExpand
{
    /// <summary>
    /// Inherits padding and SetProperty from LayoutGroup, but every layout pass below is empty, so
    /// cell positions come only from the arithmetic in this class.
    /// </summary>
    [AddComponentMenu("UI/SortDropDownMenu", 33), SelectionBase, RequireComponent(typeof(RectTransform))]
    public class SortDropDownMenu : LayoutGroup
    {
        /// <summary>
        /// The type of the animation.
        /// 动画类型
        /// </summary>
        public enum AnimType
        {
            /// <summary>
            /// The mask and the titles below it jump to their final place in one call, and the
            /// controls are re-enabled at once.
            /// </summary>
            None,
            /// <summary>
            /// Mask height and the titles below it are interpolated over eight frames by Move, and
            /// further clicks are blocked until it finishes.
            /// </summary>
            DropDown,
        }

        /// <summary>
        /// the delegate of the function that will call when create the content object
        /// Obj:the content object
        /// NowTitleNum:the Index of the content in the title
        /// NowContentNum:if this args is -1;the content is a title;orthewise the order of the content in the title
        /// IsClickBack:if this content is click;this args will change to true;
        /// callback function that when you create a menu obj,which order of the obj you have created if creat.
        /// 对于内容对象调用的回调方法，用于定义生成后的初始化。
        /// </summary>
        public delegate void CreatObj(GameObject Obj, int NowTitleNum, int NowContentNum =-1, bool IsClickBack = false);
        /// <summary>
        /// Read on every open or close in OpenOrClose, so changing it at runtime affects the next
        /// toggle.
        /// </summary>
        [SerializeField] protected AnimType m_StartAnimType = AnimType.DropDown;

        /// <summary>
        /// When true, opening a title also moves the whole root so that title sits near the top;
        /// see ChangeMenu.
        /// </summary>
        [SerializeField] protected bool m_IsTopShow;
        /// <summary>
        /// Used for the gap between titles, between content cells, and for the gap left under a
        /// title above its topmost content.
        /// </summary>
        [SerializeField] protected float m_Spacing;

        /// <summary>
        /// Size given to every title; its y also drives all vertical offsets between titles.
        /// </summary>
        [SerializeField] protected Vector2 m_TitleCellSize = new Vector2(100f, 100f);
        /// <summary>
        /// Size of every content cell; each cell adds ContentCellSize.y + spacing to its mask and,
        /// while open, to the root.
        /// </summary>
        [SerializeField] protected Vector2 m_ContentCellSize = new Vector2(100f, 100f);

        /// <summary>
        /// Per the GetComponent calls, this prefab needs a RectTransform, a Button and a
        /// SpriteChanger, plus a child Toggle that carries its own SpriteChanger and Image.
        /// </summary>
        [SerializeField, Tooltip("The Title Original Button Prefab For User To Set")]
        public GameObject TitleCell;

        /// <summary>
        /// Per the GetComponent calls, this prefab needs a RectTransform, a Button and a
        /// SpriteChanger.
        /// </summary>
        [SerializeField, Tooltip("The Content Original Button Prefab For User To Set")]
        public GameObject ContentCell;

        /// <summary>
        /// Index k here and index k in ContentList describe the same title; every insert and remove
        /// below touches both lists at the same index.
        /// </summary>
        [NonSerialized] private List<RectTransform> m_TitleList = new List<RectTransform>();
        /// <summary>
        /// One Content record per title, in title order, holding its mask, sizes, count and built
        /// cells.
        /// </summary>
        private List<Content> ContentList = new List<Content>();

        #region The Enhanced Variable
        /// <summary>
        /// Set by Register and cleared only by CancelAll, so Register runs once per menu lifetime
        /// unless CancelAll comes between.
        /// </summary>
        private bool IsRegist;
        /// <summary>
        /// Currently highlighted title and content; their SpriteChanger is set to index 1 while
        /// selected and reset to 0 when the selection moves.
        /// </summary>
        GameObject NowSelectTitle;
        GameObject NowSelectContent;
        /// <summary>
        /// True while a Move coroutine is running; TitleSelect and ChangeMenu refuse to act while
        /// it is set.
        /// </summary>
        bool isCoroutine;
        #endregion

        #region 编辑器参数

        public AnimType startAnimType { get => m_StartAnimType; set => m_StartAnimType = value; }
        public bool IsTopShow { get => m_IsTopShow; set => m_IsTopShow = value; }
        /// <summary>
        /// SetProperty only stores the value and marks layout dirty; since the layout passes are
        /// empty, cells already placed keep their positions and only later operations use the new
        /// value.
        /// </summary>
        public float spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }
        public Vector2 TitleCellSize { get => m_TitleCellSize; set => SetProperty(ref m_TitleCellSize, value); }
        public Vector2 ContentCellSize { get => m_ContentCellSize; set => SetProperty(ref m_ContentCellSize, value); }
        protected List<RectTransform> TitleList { get => m_TitleList; }

        #endregion

        protected SortDropDownMenu()
        { }

        /// <summary>
        /// 注册菜单，用于实例化并设置排版和啊事件。
        /// </summary>
        /// <param name="TitleNum">The number of TitleCell</param>
        /// <param name="ContentNum">The number Array of ContentCell ever TitleNum</param>
        /// <param name="callback">the function which would be call after create and initialize</param>
        public void Register(int TitleNum, int[] ContentNum, CreatObj callback)
        {

            // A second call is rejected so the titles are not built twice on top of the existing
            // lists.
            if (IsRegist)
            {
                Debug.LogError("Had Regist;you can only regist one time,if you want to regist more,use RegisterTitleByOrder");
                return;
            }
            // ContentNum must have at least TitleNum entries, since ContentNum[i] is read for each
            // title.
            for (int i = 0; i < TitleNum; i++)
            {
                GameObject Title;
                Title = GameObject.Instantiate(TitleCell);
                var Trect = Title.GetComponent<RectTransform>();
                TitleInit(ref Title, i);

                // A title with no contents hides its toggle, so it cannot be expanded and
                // TitleSelect skips flipping it.
                if (ContentNum[i] == 0)
                {
                    Toggle toggle = Title.GetComponentInChildren<Toggle>();
                    toggle.gameObject.SetActive(false);
                }

                // The callback runs before the Content record adds the Mask child, so at that
                // point it sees only the prefab's own children.
                Title.transform.SetAsLastSibling();
                callback(Title, i);
                m_TitleList.Add(Trect);
                // The Content constructor creates the Mask object as a child of this title, so
                // destroying the title later also destroys its mask and contents.
                Content _content = new Content(Title);
                _content.Num = ContentNum[i];

                _content.callback = callback;
                ContentList.Add(_content);

                // Trect is declared inside the loop, so each listener captures its own title;
                // TitleSelect looks up its index with IndexOf, which keeps it right after inserts
                // and removals.
                Title.GetComponent<Button>().onClick.AddListener(() => TitleSelect(Trect));
            }

            // Height is TitleNum rows minus the last trailing spacing, plus padding; for 3 titles
            // of height 100, spacing 10 and zero padding this gives 330 - 10 = 320.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, (TitleCellSize.y + spacing) * TitleList.Count - spacing
                 + padding.top + padding.bottom);
            // Titles are placed only here; the later ...ByOrder methods move them by relative
            // offsets from these positions.
            SetCellsAlongAxis();

            IsRegist = true;
        }

        /// <summary>
        /// This Function will Add a NewTitle by your order;it is used after Register();
        /// </summary>
        /// <param name="i">Your order for NewTitle</param>
        /// <param name="num">the number of the content in NewTitle</param>
        /// <param name="callback">The function:that the button will call after initialize</param>
        public void RegisterTitleByOrder(int i, int num, CreatObj callback)
        {
            // Index Count is accepted and means append after the last title.
            if (i > TitleList.Count)
            {
                Debug.LogError("The parameter of incoming is outrange");
                return;
            }

            Vector3 localPosition;
            // Appending places the new title one spacing below the current bottom; with height
            // 320, zero padding, spacing 10 and title height 100, the centre is -320 - 10 - 50 =
            // -380, just under the old last title whose bottom is at -320.
            if (i == TitleList.Count)
            {
                // With an empty menu registered with 0 titles, the height is -spacing + top +
                // bottom, so this gives -top - TitleCellSize.y / 2, the same centre
                // SetCellsAlongAxis would give index 0.
                localPosition = new Vector3(padding.left + TitleCellSize.x * 0.5f, -rectTransform.sizeDelta.y +
                                                padding.bottom - spacing - TitleCellSize.y * 0.5f, 0);
            }
            else { localPosition = TitleList[i].anchoredPosition3D; }


            GameObject Title;
            Title = GameObject.Instantiate(TitleCell);
            var Trect = Title.GetComponent<RectTransform>();

            // TitleInit parents the title last, so the sibling index is set afterwards to match
            // the list order.
            TitleInit(ref Title, i);

            Title.transform.SetSiblingIndex(i);
            m_TitleList.Insert(i, Trect);

            // Runs after the insert into TitleList but before the matching insert into
            // ContentList.
            callback(Title, i);

            if (num == 0)
            {
                Toggle toggle = Title.GetComponentInChildren<Toggle>();
                toggle.gameObject.SetActive(false);
            }

            Content _content = new Content(Title);
            _content.Num = num;

            _content.callback = callback;
            ContentList.Insert(i, _content);

            Title.GetComponent<Button>().onClick.AddListener(() => TitleSelect(Trect));

            // The root grows by one title row, leaving any expanded mask heights as they were.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + TitleCellSize.y + spacing);
            // Inserting at an existing index takes that title's old position, and the loop below
            // pushes it and every later title down by one row.
            Trect.anchoredPosition3D = localPosition;

            // Starts at i + 1 so the new title keeps the position just assigned.
            for (int j = i + 1; j < TitleList.Count; j++)
            {
                TitleList[j].anchoredPosition = new Vector2(TitleList[j].anchoredPosition.x,
                                                    TitleList[j].anchoredPosition.y - TitleCellSize.y - spacing);
            }
        }

        /// <summary>
        /// This Function will CancelTitle by your order;it is used after Register();
        /// </summary>
        /// <param name="i">Your order for NewTitle</param>
        public void CancelTitleByOrder(int i)
        {
            // Index Count is rejected here, unlike RegisterTitleByOrder, because there must be an
            // existing title to remove.
            if (i >= TitleList.Count)
            {
                Debug.LogError("The parameter of incoming is outrange");
                return;
            }

            // Read before the title is destroyed; an open title frees its row plus its mask height
            // of (ContentCellSize.y + spacing) per built content.
            bool IsShow = false;
            if (ContentList[i].IsCreat && TitleList[i].GetComponentInChildren<Toggle>().isOn)
            { IsShow = true; }

            // Starts at i, so the removed title is moved too; it is destroyed right after, so only
            // the titles below matter.
            for (int j = i; j < TitleList.Count; j++)
            {
                if (IsShow)
                {
                    TitleList[j].anchoredPosition = new Vector2(TitleList[j].anchoredPosition.x,
                            TitleList[j].anchoredPosition.y + TitleCellSize.y + spacing + (ContentCellSize.y + spacing)* ContentList[i].content.Count);
                }
                else
                {
                    TitleList[j].anchoredPosition = new Vector2(TitleList[j].anchoredPosition.x,
                                                    TitleList[j].anchoredPosition.y + TitleCellSize.y + spacing);
                }

            }

            // Shrinks the root by the same amount the titles moved up, keeping the height equal to
            // the visible stack.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,
                     rectTransform.sizeDelta.y - (TitleCellSize.y + spacing + (IsShow ? (ContentCellSize.y + spacing) * ContentList[i].content.Count : 0)));
            // Cleared before DestroyImmediate so the field is not left referring to a destroyed
            // object.
            if (NowSelectTitle == TitleList[i].gameObject)
            {
                NowSelectTitle = null;
            }
            DestroyImmediate(TitleList[i].gameObject);


            // Both lists drop index i together so the title/content pairing stays aligned.
            m_TitleList.RemoveAt(i);
            ContentList.RemoveAt(i);
        }

        /// <summary>
        /// This function will add a content by your order,IT is used after Register();
        /// </summary>
        /// <param name="i">the order for your Title</param>
        /// <param name="order">The order of Content in Title you want add</param>
        /// <param name="callback">The funcion call after add a content</param>
        public void RegisterContentByOrder( int i, int order,CreatObj callback)
        {
            // The check on i comes first, so ContentList[i] is never read for an out-of-range
            // title; order may equal Num to append.
            if (i >= TitleList.Count || order > ContentList[i].Num)
            {
                Debug.LogError("The parameter of incoming is outrange");
                return;
            }
            // Before the first open, only the count changes; the cells are built later by
            // CreatContentByTitle with the new Num, using the callback stored earlier rather than
            // the one passed here.
            if (!ContentList[i].IsCreat)
            {
                ContentList[i].Num++;
                // The true argument also finds an inactive toggle, which is needed because a title
                // with no contents has its toggle hidden.
                var toggle = TitleList[i].GetComponentInChildren<Toggle>(true);
                Debug.Log(toggle.name);
                if(!toggle.gameObject.activeSelf)
                { toggle.gameObject.SetActive(true); }
                return;
            }

            GameObject obj = GameObject.Instantiate(ContentCell);
            Vector3 localpos;
            var Mask = ContentList[i].Mask;
            // Appending puts the cell at the full expanded height; one of NowSize.y and GoalSize.y
            // is always the full height and the other is the collapsed one, so the max picks the
            // full one.
            if (order == ContentList[i].content.Count)
            {
                // For 3 built cells of height 100 with spacing 10, the full height is 330, which
                // is exactly (100 + 10) * 3, the slot rule used for index 3.
                float y = ContentList[i].NowSize.y > ContentList[i].GoalSize.y ? ContentList[i].NowSize.y : ContentList[i].GoalSize.y;
                localpos = new Vector3(0, y, 0);
            }
            else
            {
                // Inserting mid-list takes the slot of the cell now at that index; the loops below
                // then push it and later cells up by one slot.
                localpos = ContentList[i].content[order].GetComponent<RectTransform>().anchoredPosition3D;
            }

            // The open state decides whether the change is applied now to the mask and root, or
            // saved in GoalSize for the next open.
            bool IsShow = TitleList[i].GetComponentInChildren<Toggle>().isOn;

            obj.transform.SetParent(Mask.transform);
            obj.transform.localScale = Vector3.one;
            // Cells are stored bottom-up in the list but in reverse in the hierarchy, because
            // CreatContentByTitle uses SetAsFirstSibling; with Count existing cells, list index
            // order maps to sibling Count - order.
            obj.transform.SetSiblingIndex(ContentList[i].content.Count - order);
            var rect = obj.transform.GetComponent<RectTransform>();
            rect.anchorMax = new Vector2(0.5f, 0);
            rect.anchorMin = new Vector2(0.5f, 0);
            rect.pivot = new Vector2(0.5f, 0);
            rect.sizeDelta = ContentCellSize;
            Debug.Log(localpos);
            rect.anchoredPosition3D = localpos;
            obj.SetActive(true);

            ContentList[i].content.Insert(order, obj);

            // Replaces the stored callback, so later clicks and rebuilds for this title call the
            // new function.
            ContentList[i].callback = callback;
            ContentList[i].callback(obj, i, order);
            // Num is incremented after the callback, so the callback still sees the old count if
            // it reads it.
            ContentList[i].Num++;

            var Trect = TitleList[i];
            // ContentSelect resolves both indices with IndexOf at click time, so captured
            // references stay correct after later inserts.
            obj.GetComponent<Button>().onClick.AddListener(() => ContentSelect(Trect, obj));

            // While open, NowSize holds the full height and GoalSize is 0, so only NowSize needs
            // updating here.
            if (IsShow)
            {
                // The mask hangs from its top pivot, so growing it moves its bottom edge and all
                // bottom-anchored cells down by one slot.
                var size = Mask.GetComponent<RectTransform>().sizeDelta;
                Mask.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y + ContentCellSize.y + spacing);
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,
                                                    rectTransform.sizeDelta.y + ContentCellSize.y + spacing);
                ContentList[i].NowSize = Mask.GetComponent<RectTransform>().sizeDelta;

                // Cells above the insert point are pushed up one slot, which cancels the downward
                // move of the bottom edge and leaves them where they were on screen.
                for (int j = order + 1; j < ContentList[i].content.Count; j++)
                {
                    RectTransform ContentRect = ContentList[i].content[j].GetComponent<RectTransform>();
                    ContentRect.anchoredPosition = new Vector2(ContentRect.anchoredPosition.x,
                                                            ContentRect.anchoredPosition.y + ContentCellSize.y + spacing);
                }
                // Titles below this one move down by one content slot, matching the root's growth.
                for (int j = i + 1; j < TitleList.Count; j++)
                {
                    TitleList[j].anchoredPosition = new Vector2(TitleList[j].anchoredPosition.x,
                                                    TitleList[j].anchoredPosition.y - ContentCellSize.y - spacing);
                }
            }
            else
            {
                // While closed the mask height is 0, so only the cell positions and the saved
                // GoalSize change.
                for (int j = order + 1; j < ContentList[i].content.Count; j++)
                {
                    RectTransform ContentRect = ContentList[i].content[j].GetComponent<RectTransform>();
                    ContentRect.anchoredPosition = new Vector2(ContentRect.anchoredPosition.x,
                                                            ContentRect.anchoredPosition.y + ContentCellSize.y + spacing);
                }
                // GoalSize.y = Num * (ContentCellSize.y + spacing), so the next open expands to
                // include the new cell.
                ContentList[i].GoalSize = new Vector2(ContentCellSize.x + padding.left + padding.right, ContentList[i].Num * (ContentCellSize.y + spacing));
            }
        }

        /// <summary>
        /// This Function will CancelContent by your order;it is used after Register();
        /// </summary>
        /// <param name="i">Your order for Title</param>
        /// <param name="order">your order for Content</param>
        public void CancelContentByOrder(int i, int order)
        {
            // Checks order against Num, which also counts cells that are not built yet.
            if (i >= TitleList.Count || order >= ContentList[i].Num)
            {
                Debug.LogError("The parameter of incoming is outrange");
                return;
            }
            // Before the first open, removing is just a count change.
            if (!ContentList[i].IsCreat)
            {
                // Always true after the guard above, since order < Num.
                if (ContentList[i].Num > order)
                {
                    ContentList[i].Num--;
                    // A title left with zero contents hides its toggle so it can no longer be
                    // expanded.
                    if (ContentList[i].Num == 0)
                    {
                        Toggle toggle = TitleList[i].GetComponentInChildren<Toggle>();
                        toggle.gameObject.SetActive(false);
                    }
                }
                else { Debug.LogError("The parameter 'order' is over the Content's count"); }
            }
            else
            {
                RectTransform MaskRect = ContentList[i].Mask.GetComponent<RectTransform>();


                // Cleared before destruction so the selection field is not left referring to a
                // destroyed object.
                if ( NowSelectContent == ContentList[i].content[order])
                {
                    NowSelectContent = null;
                }
                DestroyImmediate(ContentList[i].content[order]);

                ContentList[i].content.RemoveAt(order);
                ContentList[i].Num--;

                // Mirrors RegisterContentByOrder: an open title shrinks now, and a closed one only
                // updates the saved GoalSize.
                bool IsShow = TitleList[i].GetComponentInChildren<Toggle>().isOn;
                if (IsShow)
                {

                    // The mask shrinks from the bottom, so every cell moves up one slot with the
                    // bottom edge.
                    var Imageheight = MaskRect.sizeDelta;
                    MaskRect.sizeDelta = new Vector2(Imageheight.x, Imageheight.y - ContentCellSize.y - spacing);
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,
                                                        rectTransform.sizeDelta.y - ContentCellSize.y - spacing);
                    ContentList[i].NowSize = MaskRect.sizeDelta;
                    // Cells that were above the removed one move back down a slot, so they keep
                    // their screen place and close the gap.
                    for (int j = order; j < ContentList[i].content.Count; j++)
                    {
                        RectTransform _ContentRect = ContentList[i].content[j].GetComponent<RectTransform>();
                        _ContentRect.anchoredPosition = new Vector2(_ContentRect.anchoredPosition.x,
                                                                    _ContentRect.anchoredPosition.y - ContentCellSize.y - spacing);
                    }

                    // Titles below move up by one content slot, matching the root shrinking.
                    for (int j = i + 1; j < TitleList.Count; j++)
                    {
                        TitleList[j].anchoredPosition = new Vector2(TitleList[j].anchoredPosition.x,
                                                        TitleList[j].anchoredPosition.y + ContentCellSize.y + spacing);
                    }
                }
                else
                {
                    for (int j = order; j < ContentList[i].content.Count; j++)
                    {
                        RectTransform _ContentRect = ContentList[i].content[j].GetComponent<RectTransform>();
                        _ContentRect.anchoredPosition = new Vector2(_ContentRect.anchoredPosition.x,
                                                                    _ContentRect.anchoredPosition.y - ContentCellSize.y - spacing);
                    }
                    // Keeps GoalSize.y equal to Num slots for the next open.
                    ContentList[i].GoalSize = new Vector2(ContentCellSize.x + padding.left + padding.right, ContentList[i].Num * (ContentCellSize.y + spacing));
                }

                // When the last cell goes, the title reverts to the unbuilt state, so a later
                // RegisterContentByOrder takes the count-only path.
                if (ContentList[i].Num == 0)
                {
                    Toggle toggle = TitleList[i].GetComponentInChildren<Toggle>();
                    // Setting isOn raises onValueChanged; if the title was open and no animation
                    // is running, ChangeMenu runs its close path with Num already 0 and
                    // zero-height sizes, so nothing moves and only the toggle sprite resets.
                    toggle.isOn = false;
                    toggle.gameObject.SetActive(false);
                    ContentList[i].IsCreat = false;
                }
            }
        }

        /// <summary>
        /// This function will Cancel all the object;if other function used,you should Register again
        /// </summary>
        public void CancelAll()
        {
            // Destroying each title also destroys its mask and content cells, since they are its
            // children.
            for (int i = 0; i < TitleList.Count; i++)
            {
                GameObject NowTitle = TitleList[i].gameObject;
                DestroyImmediate(NowTitle);
            }

            m_TitleList.Clear();
            ContentList.Clear();

            // Allows Register to run again on the emptied menu.
            IsRegist = false;
            // Stopping a running Move here and clearing the flag keeps a coroutine from touching
            // lists that were just cleared and would otherwise leave clicks blocked.
            StopAllCoroutines();
            isCoroutine = false;
            NowSelectContent = null;
            NowSelectTitle = null;
            // The height is reset to padding only, with no rows.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, padding.top + padding.bottom);

        }

        /// <summary>
        /// No bounds check; an order outside the list throws from the list indexer.
        /// </summary>
        public GameObject GetTitle(int order)
        {
            return TitleList[order].gameObject;
        }

        /// <summary>
        /// Get the order of content to do something.
        /// </summary>
        /// <param name="Torder">The Order of title</param>
        /// <param name="Corder">The Order of content</param>
        /// <returns></returns>
        public GameObject GetContent(int Torder, int Corder)
        {
            // Returns null while the title has never been opened, because its cells do not exist
            // yet even if Num is above 0.
            if (ContentList[Torder].IsCreat)
            {
                return ContentList[Torder].content[Corder];
            }
            return null;
        }

        #region 封装的函数
        /// <summary>
        /// Shared by Register and RegisterTitleByOrder for parenting, anchoring and toggle wiring;
        /// the position is set by each caller.
        /// </summary>
        private void TitleInit(ref GameObject Title, int i)
        {
            RectTransform Trect = Title.GetComponent<RectTransform>();

            //UI设置
            Title.transform.SetParent(this.transform);
            Title.transform.localScale = Vector3.one;
            // Anchors at the parent's top-left, so anchoredPosition is measured from that corner,
            // with y going negative downward.
            Trect.anchorMin = Vector2.up;
            Trect.anchorMax = Vector2.up;
            Trect.sizeDelta = TitleCellSize;
            Trect.pivot = new Vector2(0.5f, 0.5f);

            Toggle btn = Title.GetComponentInChildren<Toggle>();
            // Reset before the listener is added, so this assignment does not trigger ChangeMenu.
            btn.isOn = false;
            // The handler reads btn.isOn instead of its argument; both hold the new toggle state.
            btn.onValueChanged.AddListener((bool ison) => { ChangeMenu(btn.isOn, Trect); });
            Title.SetActive(true);
        }

        /// <summary>
        /// Handles a click on the title's Button: it moves the highlight and opens or closes the
        /// title by flipping its toggle, which calls ChangeMenu through the toggle's listener.
        /// </summary>
        private void TitleSelect(RectTransform titlerect)
        {//设置上次点击和当前选择

            // Clicks during an animation are dropped entirely, with no highlight change and no
            // callback.
            if (isCoroutine)
            {
                return;
            }
            int Nowindex = TitleList.IndexOf(titlerect);
            if (NowSelectTitle != null)
            {
                // Clicking the already selected title only opens or closes it and does not call
                // the callback again.
                if (NowSelectTitle == titlerect.gameObject)
                {
                    if (ContentList[Nowindex].Num != 0)
                    {
                        Toggle _toggle = titlerect.GetComponentInChildren<Toggle>();
                        _toggle.isOn = !_toggle.isOn;
                    }
                    return;
                }
                else
                {
                    // Moving to another title clears both the old title's and the old content's
                    // highlight.
                    NowSelectTitle.GetComponent<SpriteChanger>().ChangeToIndex(0);
                    if (NowSelectContent != null)
                    {
                        NowSelectContent.GetComponent<SpriteChanger>().ChangeToIndex(0);
                    }
                }
            }

            NowSelectTitle = titlerect.gameObject;
            var nowchanger = titlerect.GetComponent<SpriteChanger>();
            nowchanger.ChangeToIndex(1);

            // Titles with Num 0 have a hidden toggle, so they are selected and reported but not
            // expanded.
            if (ContentList[Nowindex].Num != 0)
            {
                Toggle _toggle = titlerect.GetComponentInChildren<Toggle>();
                _toggle.isOn = !_toggle.isOn;
            }
            // NowContentNum -1 marks a title click and IsClickBack true marks a click, as opposed
            // to creation.
            ContentList[Nowindex].callback(NowSelectTitle, Nowindex, -1, true);
        }

        /// <summary>
        /// Handles a click on a content cell: it highlights the cell and its owning title and
        /// reports both indices to the title's callback.
        /// </summary>
        private void ContentSelect(RectTransform titleRect, GameObject contentobj)
        {
            // Both indices are looked up at click time, so they match the current list order after
            // inserts and removals.
            int titleindex = TitleList.IndexOf(titleRect);
            int contentindex = ContentList[titleindex].content.IndexOf(contentobj);
            if (NowSelectTitle != null)
            {
                if (NowSelectTitle == titleRect.gameObject)
                {
                    if (NowSelectContent != null)
                    {
                        // Clicking the selected content again does nothing and sends no callback.
                        if (contentobj == NowSelectContent)
                        {
                            return;
                        }
                        else
                        {
                            // Within the same title only the previous content loses its highlight;
                            // the title keeps its own.
                            NowSelectContent.GetComponent<SpriteChanger>().ChangeToIndex(0);
                        }
                    }
                }
                else
                {
                    // Selecting a cell under another title moves the title highlight as well.
                    NowSelectTitle.GetComponent<SpriteChanger>().ChangeToIndex(0);
                    if (NowSelectContent != null)
                    {
                        NowSelectContent.GetComponent<SpriteChanger>().ChangeToIndex(0);
                    }
                }
            }

            NowSelectTitle = titleRect.gameObject;
            var nowchanger = titleRect.GetComponent<SpriteChanger>();
            nowchanger.ChangeToIndex(1);
            NowSelectContent = contentobj;
            NowSelectContent.GetComponent<SpriteChanger>().ChangeToIndex(1);
            // The callback gets the title index and the content's current position in the list,
            // with IsClickBack true.
            ContentList[titleindex].callback(NowSelectContent, titleindex, contentindex, true);
        }
        #endregion

        #region protected

        /// <summary>
        /// Left empty so the component does no work of its own on start.
        /// </summary>
        protected override void Start()
        {
        }

        /// <summary>
        /// Left empty, which replaces the base behaviour of marking layout dirty when children
        /// change; added or removed children are handled by the methods above.
        /// </summary>
        protected override void OnTransformChildrenChanged()
        {
        }

        private void CheckChild()
        {
            m_TitleList.Clear();
            if (rectChildren != null && rectChildren.Count != 0)
            {
                m_TitleList = rectChildren;
                return;
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform rect = transform.GetChild(i).GetComponent<RectTransform>();
                if (rect.gameObject.activeSelf && !m_TitleList.Contains(rect))
                {
                    m_TitleList.Add(rect);
                }
            }

        }

        /// <summary>
        /// All four layout passes are empty, so Unity's layout system never repositions the titles
        /// or contents.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
        }

        public override void CalculateLayoutInputVertical()
        {
        }

        public override void SetLayoutHorizontal()
        {
        }

        public override void SetLayoutVertical()
        {
        }

        /// <summary>
        /// Positions every title from scratch by index: x is padding.left plus half the width, y is
        /// the negative of padding.top + i rows + half a title.
        /// </summary>
        private void SetCellsAlongAxis()
        {
            for (int i = 0; i < TitleList.Count; i++)
            {
                // With top padding 0, height 100 and spacing 10, the centres are -50, -160 and
                // -270, each 110 apart.
                TitleList[i].anchoredPosition3D = new Vector3(
                    padding.left + TitleCellSize.x * 0.5f,
                    -(padding.top + (TitleCellSize.y + spacing) * i + TitleCellSize.y * 0.5f),
                    0);
            }
        }

        #endregion

        #region 功能实现

        /// <summary>
        /// Toggle listener that applies an open (ison true) or close: it locks the title's
        /// controls, resizes the root, builds contents on the first open and hands the mask
        /// animation to OpenOrClose.
        /// </summary>
        private void ChangeMenu(bool ison, RectTransform Trect)

        {
            // During an animation the toggle is flipped back without firing the listener again,
            // since NowSize and GoalSize are swapped only when the running animation ends and a
            // second run would reuse the stale pair.
            if (isCoroutine)
            {
                Trect.GetComponentInChildren<Toggle>().SetIsOnWithoutNotify(!ison);
                return;
            }

            //判定当前菜单是否变换过内容
            //当菜单状态从关转变为开，若第一次显示则创建子内容
            int NowTitleNum = TitleList.IndexOf(Trect);
            // Outside play mode the toggle state changes but nothing is built or moved.
            if (!Application.isPlaying)
            {
                return;
            }
            GameObject obj = Trect.gameObject;
            Toggle btn = obj.GetComponentInChildren<Toggle>();
            // Both the toggle and the title button stay disabled until OpenOrClose or Move
            // re-enables them, so one title cannot be toggled twice mid-change.
            btn.GetComponent<Toggle>().interactable = false;
            obj.GetComponent<Button>().interactable = false;
            SpriteChanger changer = btn.GetComponent<SpriteChanger>();
            Image image = btn.GetComponent<Image>();

            if (!ison)
            {
                changer.ChangeToIndex(0);
            }
            else
            {
                changer.ChangeToIndex(1);
            }
            // Resizes the toggle image to the chosen sprite's native size.
            image.SetNativeSize();

            if (ison)
            {
                // The root grows or shrinks by Num slots, equal to the mask's full height; for 3
                // cells of height 100 with spacing 10 that is 330.
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 
                    rectTransform.sizeDelta.y + ContentList[NowTitleNum].Num * (ContentCellSize.y + spacing));
                // Worked example: a title centred at -270 with height 100 and spacing 10 gives
                // NowY = -210, so the root's y becomes 210, which is the title's top offset (-220)
                // plus spacing.
                if (IsTopShow)
                {
                    //竖值朝下比较好理解
                    float NowY = TitleList[NowTitleNum].anchoredPosition.y + 
                        (TitleCellSize.y / 2) + spacing;
                    rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x,
                                                    -NowY);


                }
            }
            else
            {
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,
                    rectTransform.sizeDelta.y - ContentList[NowTitleNum].Num * (ContentCellSize.y + spacing));
            }

            // Contents must exist before OpenOrClose, which reads the GoalSize this call sets on
            // the first open.
            if (!ContentList[NowTitleNum].IsCreat)
            {
                CreatContentByTitle(NowTitleNum, ContentList[NowTitleNum].Num);
            }
            //调整重排视图
            //调整下方菜单按钮重排
            //增加或减少头部长度
            //偏移按钮以下的所有组件及之下的按钮

            OpenOrClose(ison, NowTitleNum);
        }

        /// <summary>
        /// Mask:
        /// ->Height:Now;Goal;
        /// ->NowNum
        /// Titles:
        /// ->NowTitleObject
        /// 创建新菜单，设置其父级，初始化属性，创建子内容对象，子内容对象设置父级并初始化属性。
        /// </summary>
        /// <param name="NowTitleNum"></param>
        /// <param name="num"></param>
        private void CreatContentByTitle(int NowTitleNum, int num)
        {
            //创建菜单及父级下各个菜单物体

            GameObject obj = TitleList[NowTitleNum].gameObject;
            RectTransform Trect = obj.GetComponent<RectTransform>();

            GameObject Mask = ContentList[NowTitleNum].Mask;
            // The mask starts at width ContentCellSize.x plus horizontal padding and height 0, and
            // NowSize mirrors that, so the first open animates from 0 up to GoalSize.
            Mask.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentCellSize.x + padding.left + padding.right, 0);
            ContentList[NowTitleNum].NowSize = Mask.GetComponent<RectTransform>().sizeDelta;
            // For num 3, cell height 100 and spacing 10, the GoalSize height is 330.
            ContentList[NowTitleNum].GoalSize = new Vector2(ContentCellSize.x + padding.left + padding.right,
                                                                num * (ContentCellSize.y + spacing));

            // Builds all num cells at once; num is the current count, which may have changed since
            // Register through the count-only paths.
            for (int i = 0; i < num; i++)
            {
                //layout initialize
                GameObject _Content;
                _Content = GameObject.Instantiate(ContentCell);
                _Content.transform.SetParent(Mask.transform);
                _Content.transform.localScale = Vector3.one;
                // Each new cell goes first in the hierarchy, so the hierarchy order is the reverse
                // of the list order.
                _Content.transform.SetAsFirstSibling();
                RectTransform _ContentRect = _Content.transform.GetComponent<RectTransform>();
                _ContentRect.anchorMax = new Vector2(0.5f, 0);
                _ContentRect.anchorMin = new Vector2(0.5f, 0);
                _ContentRect.pivot = new Vector2(0.5f, 0);
                _ContentRect.sizeDelta = ContentCellSize;
                // Cells are anchored at the mask's bottom centre, with index i placed i slots
                // above the bottom; with height 100 and spacing 10 they sit at 0, 110 and 220, the
                // top one ending at 320 and leaving a 10 gap under the title.
                _ContentRect.anchoredPosition3D = new Vector3(0,
                   (ContentCellSize.y + spacing) * i, 0);
                _Content.SetActive(true);

                // _Content is declared inside the loop, so each listener captures its own cell.
                _Content.GetComponent<Button>().onClick.AddListener(() => ContentSelect(Trect, _Content));

                ContentList[NowTitleNum].content.Add(_Content);
                // The stored callback receives the title index and the cell's index, with
                // IsClickBack left false.
                ContentList[NowTitleNum].callback(_Content, NowTitleNum, i);
            }
            // Set only after every cell exists; later inserts and removals use it to choose
            // between the count-only and the built paths.
            ContentList[NowTitleNum].IsCreat = true;

        }

        /// <summary>
        /// Moves the mask from NowSize to GoalSize and the titles below by the same difference,
        /// then swaps the two sizes so the next toggle runs the other way.
        /// </summary>
        private void OpenOrClose(bool IsShow, int NowTitleNum)
        {
            switch (startAnimType)
            {
                case AnimType.None:
                    RectTransform rect = ContentList[NowTitleNum].Mask.GetComponent<RectTransform>();
                    // Snaps the mask to the target height in one step.
                    rect.sizeDelta = ContentList[NowTitleNum].GoalSize;

                    for (int i = NowTitleNum + 1; i < TitleList.Count; i++)
                    {
                        // Titles below move by the height change; opening from 0 to 330 moves them
                        // by -330, and closing moves them back by +330.
                        TitleList[i].anchoredPosition3D = new Vector3(TitleList[i].anchoredPosition.x, TitleList[i].anchoredPosition.y - rect.sizeDelta.y + ContentList[NowTitleNum].NowSize.y);
                    }

                    // After the swap, GoalSize holds the previous height and NowSize the current
                    // one, ready for the reverse toggle.
                    ContentList[NowTitleNum].GoalSize = ContentList[NowTitleNum].NowSize;
                   
                    ContentList[NowTitleNum].NowSize = rect.sizeDelta;

                    TitleList[NowTitleNum].GetComponentInChildren<Toggle>().interactable = true;
                    TitleList[NowTitleNum].GetComponent<Button>().interactable = true;
                    break;
                case AnimType.DropDown:
                    // Set before StartCoroutine, since the coroutine runs up to its first yield at
                    // once and clears the flag itself when it ends.
                    isCoroutine = true;
                    StartCoroutine(Move(NowTitleNum));
                    break;
            }
        }

        /// <summary>
        /// Animates one title's mask and the titles below it over frames; Mathf.Lerp clamps frame /
        /// 8 at 1, so the mask reaches GoalSize on the eighth frame.
        /// </summary>
        private IEnumerator Move(int NowTitleNum)
        {
            RectTransform Titlemask = ContentList[NowTitleNum].Mask.GetComponent<RectTransform>();
            int frame = 0;
            List<Vector3> MoveStartPos = new List<Vector3>();
            // Start positions are taken once, so each frame interpolates from fixed points; entry
            // 0 is the animated title itself, hence the i - NowTitleNum indexing below.
            for (int i = NowTitleNum; i < TitleList.Count; i++)
            {
                MoveStartPos.Add(TitleList[i].anchoredPosition);
            }
            // If the mask is already within 0.2 of the goal, the loop is skipped and only the swap
            // and re-enable run.
            while (Mathf.Abs(Titlemask.sizeDelta.y - ContentList[NowTitleNum].GoalSize.y) > 0.2f)
            {
                frame += 1;

                // Worked example: with NowSize.y 0 and GoalSize.y 330, frame 4 gives a mask height
                // of 165.
                Titlemask.sizeDelta =
                    new Vector2(Titlemask.sizeDelta.x,
                    Mathf.Lerp(ContentList[NowTitleNum].NowSize.y, ContentList[NowTitleNum].GoalSize.y, (frame / 8f)));

                for (int i = NowTitleNum + 1; i < TitleList.Count; i++)
                {
                    // Each title below ends at its start minus (GoalSize.y - NowSize.y), so at
                    // frame 4 of a 330 open they are 165 lower.
                    TitleList[i].anchoredPosition3D =
                        new Vector3(MoveStartPos[i - NowTitleNum].x,
                                    Mathf.Lerp(MoveStartPos[i - NowTitleNum].y,
                                    MoveStartPos[i - NowTitleNum].y - ContentList[NowTitleNum].GoalSize.y + ContentList[NowTitleNum].NowSize.y,
                                    (frame / 8f)));
                }
                // Waits one frame per step, so the animation lasts eight frames whatever the frame
                // rate.
                yield return 0;
            }

            // The same swap as the None case keeps the pair ready for the opposite toggle.
            ContentList[NowTitleNum].GoalSize = ContentList[NowTitleNum].NowSize;
            ContentList[NowTitleNum].NowSize = Titlemask.sizeDelta;

            TitleList[NowTitleNum].GetComponentInChildren<Toggle>().interactable = true;
            TitleList[NowTitleNum].GetComponent<Button>().interactable = true;

            isCoroutine = false;
        }

        #endregion

        /// <summary>
        /// The content Structure
        /// </summary>
        private class Content
        {
            /// <summary>
            /// Set per title by Register or RegisterTitleByOrder and replaced by
            /// RegisterContentByOrder; it is called for content creation and for clicks.
            /// </summary>
            protected CreatObj m_callback;
            public GameObject Title;
            /// <summary>
            /// Clipping container parented under the title; its height is the expanded content
            /// height.
            /// </summary>
            public GameObject Mask;
            /// <summary>
            /// Current mask size; while open it holds the full height and while closed it holds 0.
            /// </summary>
            public Vector2 NowSize;
            /// <summary>
            /// Size for the next toggle to reach; while closed it holds the full height and while
            /// open it holds 0.
            /// </summary>
            public Vector2 GoalSize;
            /// <summary>
            /// Intended number of contents; it can differ from content.Count until the cells are
            /// built.
            /// </summary>
            public int Num;
            public bool IsCreat;
            /// <summary>
            /// Built cells in bottom-up order; index 0 sits at the mask's bottom edge.
            /// </summary>
            public List<GameObject> content = new List<GameObject>();

            /// <summary>
            /// Builds the mask as a child of the given title, with zero size so it shows nothing
            /// until opened.
            /// </summary>
            public Content(GameObject title)
            {
                Title = title;
                Mask = new GameObject("Mask");
                var rect = Mask.AddComponent<RectTransform>();
                Image image = Mask.AddComponent<Image>();
                // The Image supplies the stencil shape that the Mask clips to.
                Mask mask = Mask.AddComponent<Mask>();

                Mask.transform.SetParent(Title.transform);
                rect.anchorMin = new Vector2(0.5f, 0);
                rect.anchorMax = new Vector2(0.5f, 0);
                // Anchored at the title's bottom centre with a top pivot, so the mask hangs below
                // the title and grows downward as its height rises.
                rect.pivot = new Vector2(0.5f, 1);
                rect.sizeDelta = Vector2.zero;
                Mask.transform.localScale = Vector3.one;
                rect.anchoredPosition3D = Vector3.zero;
                // Clips children to the mask area without drawing the Image itself.
                Mask.GetComponent<Mask>().showMaskGraphic = false;
            }

            public CreatObj callback { get => m_callback; set => m_callback = value; }
        }

        /// <summary>
        /// Only clears the lists; the title objects are children of this object and are destroyed
        /// with it.
        /// </summary>
        protected override void OnDestroy()
        {   
            base.OnDestroy();
            m_TitleList.Clear();
            ContentList.Clear();

        }
    }
}
