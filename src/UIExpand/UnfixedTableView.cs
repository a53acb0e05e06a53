/*
 * Vertical ScrollRect that shows numOfCell cells of varying height while keeping only the cells
 * that overlap the visible range as live TableViewCell objects. ReloadData must run first: it
 * loads the template cell from cellAssetPath, anchors content to the top or bottom according to
 * createSequence, and lays out cells until the viewport is filled. On every scroll,
 * OnScrollViewValueChanged computes the visible range, parks cells outside it in mCellsFreed, and
 * places new cells beyond the outermost live ones, growing content height as it goes. Cells are
 * reused from mCellsFreed and filled through cellCreateCall, which decides each cell's height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


namespace UIExpand {

    /**  垂直排列的不定长滚动列表（不定长指的是每个cell的大小是不定的，单横轴方向大小一致，可理解为相同列数的表格，但不能横向滚动）.
       *   多用于 聊天框、游戏的好友列表、商品列表、词条列表等。
	*/
    [AddComponentMenu("UI/Unfixed Table View", 33), RequireComponent(typeof(RectTransform)), SelectionBase]
    public class UnfixedTableView : ScrollRect
    {
        public delegate void CellCall(UnfixedTableView view, TableViewCell cell);
        public delegate Vector2 IndexCellCall(int index);

        /// <summary>
        /// Template cloned when mCellsFreed is empty; it is also enqueued itself, so it serves as
        /// the first real cell.
        /// </summary>
        TableViewCell cellTemp;

        [HideInInspector]
        public string cellAssetPath;
        RectTransform _rt;

        // cell距离content上边界的距离。从第一个cell的correctivePosToTop 距离 第N个cell的correctivePosToTop是逐渐变化的。
        public Vector2 cellsOffset = Vector2.zero;

        // 是否保存cell的高度
        public bool saveHeight = false;
        // 滚动板块的长度自动跟随cell的个数而变化。
        public bool matchCellsSize = false;
        // 强制top对齐。如果cells不够填满viewport，则top对齐(除非cell之间的距离是滚动上去的，设置无效)
        private bool forceAlignTop = false;
        /// <summary>
        /// TopToBottom puts index 0 at the top of content; BottomToTop anchors content at the
        /// bottom with the last index lowest, as in a chat log.
        /// </summary>
        public enum CreateSequence
        {
            TopToBottom,
            BottomToTop,
        };
        public CreateSequence createSequence = CreateSequence.BottomToTop;

        /// <summary>
        /// Logical row count; AddCellToEnd and RemoveCell change it without a rebuild, while
        /// ReloadData rebuilds from it.
        /// </summary>
        public int numOfCell = 1;
        // 需要resize的cell index
        [NonSerialized]
        public int resizeIndex = -1;
        // 两个cell 间隔值。
        public float padding = 5;

        // 默认cell大小，用于view的调整。
        private float defaultSize = -1.0f;
        /// <summary>
        /// defaultSize and defaultViewPortSize use -1 as not yet measured; ReloadData records them
        /// once and matchCellsSize uses their difference.
        /// </summary>
        private float defaultViewPortSize = -1.0f;

        // 存储每个cell的高度
        [NonSerialized]
        private List<float> savedHeight = new List<float>();

        // 相对于content的大小，占了content的大小中的一部分，表示可见部分的开始和结束位置。
        // 当移动content时，移出部分隐藏，同时加载viewStart到viewEnd部分。
        [System.NonSerialized]
        public Vector2 viewSize;
        /// <summary>
        /// Visible range in content space, measured from the content's anchored edge (top for
        /// TopToBottom, bottom for BottomToTop), set by UpdateView.
        /// </summary>
        private float viewStart = 0;
        private float viewEnd = 0;
        /// <summary>
        /// Every live cell has a distinct index, which CellAtIndex relies on; freed cells are
        /// parked far outside the view and reused before any new clone.
        /// </summary>
        private List<TableViewCell> mCellsUsed = new List<TableViewCell>();
        private Queue<TableViewCell> mCellsFreed = new Queue<TableViewCell>();

        /// <summary>
        /// cellCreateCall fills a cell for its index and sets its height; cellRefreshCall only
        /// updates live cells and never moves them.
        /// </summary>
        public CellCall cellCreateCall;
        public CellCall cellRefreshCall;

        protected override void Awake()
        {
            base.Awake();
            _rt = this.GetComponent<RectTransform>();
        }


        /// <summary>
        /// The scroll listener is added here, so cells are maintained only once Start has run.
        /// </summary>
        protected override void Start()
        {
            onValueChanged.AddListener(this.OnScrollViewValueChanged);
        }



        /// <summary>
        /// Parks every live cell, resets resize and alignment state, and rebuilds from index 0 or
        /// numOfCell-1 depending on createSequence; the scroll position returns to the anchored
        /// edge.
        /// </summary>
        public void ReloadData()
        {
            if (defaultSize < 0)
            {
                // First call only: this rect's and the viewport's heights are kept for
                // matchCellsSize.
                defaultSize = _rt.rect.height;
                defaultViewPortSize = viewport.rect.height;
            }
            foreach (var cell in mCellsUsed)
            {
                cell._rectTransform.anchoredPosition = new Vector2(-10000, -10000);
                mCellsFreed.Enqueue(cell);
            }

            mCellsUsed.Clear();
            resizeIndex = -1;
            forceAlignTop = false;

            viewSize = this.GetViewSize();
            // The template is loaded and instantiated only once; later reloads reuse the cells
            // already created.
            if (this.cellAssetPath != string.Empty)
            {
                if (cellTemp == null)
                {
                    GameObject ob = GameObject.Instantiate(Resources.Load<GameObject>(cellAssetPath));
                    cellTemp = ob.GetComponent<TableViewCell>();
                    if (cellTemp == null)
                    {
                        cellTemp = ob.AddComponent<TableViewCell>();
                    }
                    cellTemp._rectTransform.SetParent(this.content, false);
                    cellTemp._rectTransform.anchoredPosition = new Vector2(-10000, -10000);
                    mCellsFreed.Enqueue(cellTemp);
                }
                if (cellTemp == null)
                {
                    return;
                }
            }

            // Content is reset to viewport height first so _ReloadCells compares against a fresh
            // size.
            _updateContentSize(viewport.rect.height);
            Vector2 v;
            if (CreateSequence.TopToBottom == this.createSequence)
            {
                // (0,1) anchors and pivots content and cells at the top-left, so cell y runs
                // downward as negative values; (0,0) anchors at the bottom-left with positive y.
                v = new Vector2(0, 1);
            }
            else
            {
                this.forceAlignTop = false;
                v = new Vector2(0, 0);
            }
            cellTemp._rectTransform.anchorMin = v;
            cellTemp._rectTransform.anchorMax = v;
            cellTemp._rectTransform.pivot = v;
            this.content.anchorMin = v;
            this.content.anchorMax = v;
            this.content.pivot = v;
            this.content.anchoredPosition = Vector2.zero;
            this._ReloadCells();
        }

        /// <summary>
        /// Places cells one after another from the anchored edge until their running height reaches
        /// viewSize.y or cells run out. Example: viewport 400, cells 150 high, padding 5: positions
        /// 0, 155 and 310, and the loop stops with height 465.
        /// </summary>
        void _ReloadCells()
        {
            float viewSizeY = this.viewSize.y;
            float height = 0;

            float contentHeight = this.content.sizeDelta.y;

            // 安装数量创建足够的位置保存cell height
            if (saveHeight)
            {
                // savedHeight gets one zero slot per index; zero marks a height not yet measured.
                savedHeight.Clear();
                for(int i = 0; i < this.numOfCell; i++)
                {
                    savedHeight.Add(0);
                }
            }
            
            TableViewCell cell = null;
            if (this.createSequence == CreateSequence.TopToBottom)
            {
                for (int i = 0; height < viewSizeY && i < this.numOfCell; i++)
                {
                    cell = this.updateCellAtIndex(i);
                    cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, -height);
                    height += cell._rectTransform.sizeDelta.y + this.padding;
                }
            }
            else
            {
                // Starts from the last index at y 0 and stacks earlier indices upward.
                for (int i = this.numOfCell - 1; height < viewSizeY && i >= 0; i--)
                {
                    cell = this.updateCellAtIndex(i);
                    cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, height);
                    height += cell._rectTransform.sizeDelta.y + this.padding;

                }
                // BottomToTop with too few cells: every cell shifts up by the blank space so the
                // block sits at the top, and forceAlignTop tells AddCellToEnd to keep that layout.
                // E.g. viewport 500 and height 300 move every cell up 200.
                if (height < this.viewport.rect.height)
                {
                    this.forceAlignTop = true;
                    float blankHeight = this.viewport.rect.height - height;
                    MoveCells(blankHeight);
                }
                

            }

            // 若cell填不满所有viewport，则修改ScrollRect长度。设置matchCellsSize=true
            if (height + padding > contentHeight)
            {
                // Content grows to hold the placed cells plus one trailing padding.
                _updateContentSize(height + padding); //保证最底部padding一致
            }
            else if (matchCellsSize)
            {
                //  把 ScrollRect 的size 大小设置为cell相同大小
                float offset = defaultSize - defaultViewPortSize;
                // offset keeps the frame around the viewport: e.g. defaultSize 600 and viewport
                // 560 give 40, so 300 of cells makes this rect 340 and content and viewport 300.
                this._rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height + offset);
                this.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                this.viewport.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }


        }

        /// <summary>
        /// Re-fills the live cell at index through cellCreateCall and shifts its neighbours by the
        /// height change; a cell that is not live is ignored. In TopToBottom the cells below
        /// (higher indices) move by -delta, in BottomToTop the cells above (lower indices) by
        /// +delta; e.g. a height of 80 growing to 120 gives delta 40.
        /// </summary>
        public void ReloadCell(int index)
        {
            TableViewCell cell = this.CellAtIndex(index);
            if (cell == null)
            {
                return;
            }
            float oldHeight = cell.GetHeight();

            if (this.cellCreateCall!=null)
            {
                this.cellCreateCall.Invoke(this, cell);
                // 此处需要等 drawCall后self._rectTransform.sizeDelta.y 才会更新
            }

            float delta = cell.GetHeight() - oldHeight;
            if (this.createSequence == CreateSequence.TopToBottom)
            {
                for (int i = 0; i < this.mCellsUsed.Count; i++)
                {
                    if (this.mCellsUsed[i].GetIndex() > cell.GetIndex())
                    {
                        this.mCellsUsed[i].SetOffsetY(-delta);
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.mCellsUsed.Count; i++)
                {
                    if (this.mCellsUsed[i].GetIndex() < cell.GetIndex())
                    {
                        this.mCellsUsed[i].SetOffsetY(delta);
                    }
                }
            }

            // The view is refreshed before content grows by delta, so cell loading still sees the
            // old content height.
            this.OnScrollViewValueChanged(Vector2.zero);
            _updateContentSize(this.content.rect.height + delta);
            
        }
        /// <summary>
        /// Only live cells are refreshed; an index outside the visible range is ignored.
        /// </summary>
        public void RefreshCell(int index)
        {
            TableViewCell cell = this.CellAtIndex(index);
            if (cell == null)
            {
                return;
            }

            if (this.cellRefreshCall!=null)
            {
                this.cellRefreshCall.Invoke(this, cell);
            }
        }

        public void RefreshAllCell()
        {
            if (this.cellRefreshCall == null)
            {
                return;
            }
            for (int i = 0; i < this.mCellsUsed.Count; i++)
            {
                this.cellRefreshCall.Invoke(this, this.mCellsUsed[i]);
            }
        }

        /// <summary>
        /// Falls back to this object's own RectTransform when no viewport is assigned and stores it
        /// as the viewport.
        /// </summary>
        public Vector2 GetViewSize()
        {
            if (this.viewport == null)
            {
                this.viewport = this.GetComponent<RectTransform>();
            }
            return new Vector2(this.viewport.rect.width, this.viewport.rect.height);
        }

        //底部的cell：用于 添加cell调整位置
        public TableViewCell GetBottomCell()
        {

            // Highest-index live cell, which is the lowest on screen in BottomToTop; null when no
            // cell is live.
            if (this.mCellsUsed.Count == 0)
            {
                return null;
            }
            var cell = this.mCellsUsed[0];
            for (int i = 0; i < mCellsUsed.Count; i++)
            {
                if (mCellsUsed[i].GetIndex() > cell.GetIndex())
                {
                    cell = mCellsUsed[i];
                }
            }
            return cell;
        }


        //可用于向下下拉刷新加载更多。siblingIndex 大于cell数量时自动加入list末尾
        public bool AddCellToEnd()
        {
            // Returns true only when a new cell was created and placed; the savedHeight slot is
            // added first so updateCellAtIndex can index it. In TopToBottom only numOfCell grows,
            // and the row appears once scrolled to.
            if (saveHeight)
            {
                savedHeight.Add(0);
            }
            if (this.createSequence == CreateSequence.TopToBottom)
            {
                numOfCell += 1;
                return false;
            }
            else
            {

                //不是最底部的cell resize大小
                TableViewCell bottomCell = this.GetBottomCell();
                // The last row is off screen: the row is only counted, and resizeIndex records the
                // first such pending row so CreateCellsBottomToTop can make room when it scrolls
                // into view.
                if (bottomCell != null && bottomCell.GetIndex() + 1 != numOfCell)
                {

                    if (this.resizeIndex < 0)
                    {
                        this.resizeIndex = this.numOfCell;
                    }
                    numOfCell += 1;
                    return false;
                }

                float height = 0;
                // Built at index numOfCell before the count grows, which updateCellAtIndex allows.
                TableViewCell cell = this.updateCellAtIndex(this.numOfCell);
                numOfCell += 1;
                
                if (forceAlignTop)
                {
                    float yp;
                    //底部没有cell了
                    if (bottomCell == null)
                    {
                        // With no live cell, the new cell's top edge sits cellsOffset.y below the
                        // viewport top.
                        yp = this.viewport.rect.height - this.cellsOffset.y - cell.GetHeight();
                    }
                    else
                    {
                        yp = bottomCell._rectTransform.anchoredPosition.y - cell.GetHeight() - padding;
                    }
                    cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, yp);
                    // A negative offset means the new cell reaches below cellsOffset.y; content
                    // then grows by that overflow and every cell shifts up, ending top alignment.
                    // E.g. yp -30 with cellsOffset.y 0 grows content to viewport height + 30 and
                    // moves cells up 30.
                    float offset = yp - this.cellsOffset.y;
                    if (offset < 0)
                    {
                        forceAlignTop = false;
                        this._updateContentSize(this.viewport.rect.height - offset);
                        MoveCells(-offset);
                    }
                }
                else
                {
                    // Placed one row below the bottom edge; every cell then moves up by that
                    // height so the new cell lands at y 0, and content scrolls back to the bottom.
                    height += cell._rectTransform.sizeDelta.y + this.padding;
                    cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, -height);
                    // 装载完最后的cell，则需要向上移动，显示出最后的cell
                    MoveCells(height);
                    this.content.anchoredPosition = new Vector2(this.content.anchoredPosition.x, 0);
                    UpdateView();
                    RemoveOutOfViewportCells();
                }
                return true;
            }
        }

        // 基于index移除cell
        public void RemoveCell(int index)
        {
            // Removes a row and closes the gap: the live cell, if any, is parked, rows after it
            // are renumbered, and cells on the side away from the anchored edge shift by the
            // removed height plus padding.
            if (index >= numOfCell)
            {
                return;
            }
            // A pending resize for the last row is cancelled when that row is removed.
            if (index == resizeIndex && index == numOfCell - 1)
            {
                resizeIndex = -1;
            }
            numOfCell -= 1;

            var cell = this.CellAtIndex(index);
            float height = 0;
            if (cell != null)
            {
                height = cell.GetHeight() + padding;
                cell._rectTransform.anchoredPosition = new Vector2(-10000, -10000);
                this.mCellsUsed.Remove(cell);
                this.mCellsFreed.Enqueue(cell);
                

            }
            if (saveHeight)
            {
                // With saveHeight the stored height is used even when the cell is not live;
                // otherwise a row that is not live gives height 0, and nothing is shifted or
                // resized.
                height = savedHeight[index] + padding;
                savedHeight.RemoveAt(index);
            }

            if (height > 0)
            {
                if (this.createSequence == CreateSequence.TopToBottom)
                {
                    for (int i = 0; i < this.mCellsUsed.Count; i++)
                    {
                        if (this.mCellsUsed[i].GetIndex() > index)
                        {
                            this.mCellsUsed[i].SetIndex(this.mCellsUsed[i].GetIndex() - 1); //上拉
                            this.mCellsUsed[i].SetOffsetY(height);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.mCellsUsed.Count; i++)
                    {
                        if (this.mCellsUsed[i].GetIndex() > index)
                        {
                            this.mCellsUsed[i].SetIndex(this.mCellsUsed[i].GetIndex() - 1); //上拉
                        }
                        if (this.mCellsUsed[i].GetIndex() < index)
                        {
                            this.mCellsUsed[i].SetOffsetY(-height);
                        }
                    }
                }
                //更改content 大小
                _updateContentSize(this.content.rect.height - height);
                this.OnScrollViewValueChanged(Vector2.zero);
            }
        }

        /// <summary>
        /// Parks every live cell lying wholly outside [viewStart, viewEnd]; topPos and bottomPos
        /// are the cell's edges measured from the content's anchored edge.
        /// </summary>
        void RemoveOutOfViewportCells()
        {
            if (mCellsUsed.Count == 0)
            {
                return;
            }
            TableViewCell cell;
            int minIndex = int.MaxValue;
            int maxIndex = int.MinValue;
            float topPos;
            float bottomPos;

            for (int i = 0; i < mCellsUsed.Count; i++)
            {
                cell = mCellsUsed[i];

                if (this.createSequence == CreateSequence.TopToBottom)
                {
                    topPos = -cell._rectTransform.anchoredPosition.y; //从上往下计算。anchoredPosition.y 是负的。
                }
                else
                {
                    topPos = cell._rectTransform.anchoredPosition.y;
                }

                bottomPos = topPos + cell._rectTransform.sizeDelta.y;
                if (bottomPos < viewStart || topPos > viewEnd)
                {
                    if (i < minIndex)
                    {
                        minIndex = i;
                    }
                    if (i >= maxIndex)
                    {
                        maxIndex = i;
                    }
                    mCellsFreed.Enqueue(cell);
                    cell._rectTransform.anchoredPosition = new Vector2(-10000, -10000);
                }
            }

            // minIndex and maxIndex only show whether any cell was parked; RemoveAll then drops
            // every live cell that is now in the freed queue.
            if (maxIndex >= minIndex) //删除区域间距
            {
                mCellsUsed.RemoveAll(a => mCellsFreed.Contains(a));
            }

        }
        // 负责从顶部往下依次添加cell
        void CreateCellsTopToBottom()
        {
            // Needs at least one live cell. Extends the live block upward with lower indices while
            // its top is below viewStart, and downward with higher indices while its bottom is
            // above viewEnd, then grows content if the new bottom passes it. Example: live rows 3
            // to 5 covering 300 to 800 with view 250 to 900: row 2 is placed ending at 300, and
            // rows from 6 on are added from 800 until 900 is covered.
            TableViewCell firstCell = mCellsUsed[0];
            TableViewCell lastCell = mCellsUsed[0];
            // 找出最大最小的index，第一个才是真正的第一个。最后一个才是真正的最后一个。
            for (int i = 0; i < mCellsUsed.Count; i++)
            {
                if (firstCell.GetIndex() > mCellsUsed[i].GetIndex())
                {
                    firstCell = mCellsUsed[i];
                }
                if (lastCell.GetIndex() < mCellsUsed[i].GetIndex())
                {
                    lastCell = mCellsUsed[i];
                }
            }

            float topPos;
            float bottomPos;
            float contentSizeY;
            //  content已经显示的区域为 [topPos ~ bottomPos]; 若需要显示的区域区域viewPortStartPos ~ viewPortEnd;
            topPos = -firstCell._rectTransform.anchoredPosition.y;// 从上往下滑动，anchorY 是负的，所以取负。
            // bottomPos includes the trailing padding, so the next cell starts one gap after the
            // last one.
            bottomPos = -lastCell._rectTransform.anchoredPosition.y + lastCell._rectTransform.sizeDelta.y + this.padding;

            contentSizeY = this.content.sizeDelta.y;

            if (topPos > viewStart)
            {
                for (int i = firstCell.GetIndex() - 1; topPos > viewStart && i >= 0; i--)
                {
                    TableViewCell cell = this.updateCellAtIndex(i);
                    float h = cell._rectTransform.sizeDelta.y + padding;
                    cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, -(topPos - h));
                    topPos -= h;
                }

            }
            if (bottomPos < viewEnd)
            {
                for (int i = lastCell.GetIndex() + 1; bottomPos < viewEnd && i < this.numOfCell; i++)
                {
                    TableViewCell cell = this.updateCellAtIndex(i);
                    if (this.createSequence == CreateSequence.TopToBottom)
                    {
                        cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, -bottomPos);
                    }
                    else
                    {
                        cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, bottomPos);
                    }
                    bottomPos += cell._rectTransform.sizeDelta.y + this.padding;
                    if (bottomPos > contentSizeY)
                    {
                        contentSizeY = bottomPos + padding; //包含上次位置，保证最底部padding一致
                    }
                }
            }
            this._updateContentSize(contentSizeY);
        }


        // 负责从下往上依次添加cell
        void CreateCellsBottomToTop()
        {
            // Same idea with positions measured upward from the content bottom: firstCell is the
            // highest index, lowest on screen, and lastCell the lowest index, highest on screen.
            // Higher indices are added below while topPos is above viewStart, and lower indices
            // above while bottomPos is below viewEnd.
            TableViewCell firstCell = mCellsUsed[0];
            TableViewCell lastCell = mCellsUsed[0];
            // 找出最大最小的index，第一个才是真正的第一个。最后一个才是真正的最后一个。
            for (int i = 0; i < mCellsUsed.Count; i++)
            {
                if (firstCell.GetIndex() < mCellsUsed[i].GetIndex())
                {
                    firstCell = mCellsUsed[i];
                }
                if (lastCell.GetIndex() > mCellsUsed[i].GetIndex())
                {
                    lastCell = mCellsUsed[i];
                }
            }

            float topPos;
            float bottomPos;
            float contentSizeY;
            //  content已经显示的区域为 [topPos ~ bottomPos]; 若需要显示的区域区域viewPortStartPos ~ viewPortEnd;
            topPos = firstCell._rectTransform.anchoredPosition.y;
            bottomPos = lastCell._rectTransform.anchoredPosition.y + lastCell._rectTransform.sizeDelta.y + this.padding;

            contentSizeY = this.content.sizeDelta.y;

            if (topPos > viewStart)
            {
                for (int i = firstCell.GetIndex() + 1; topPos > viewStart && i < this.numOfCell; i++)
                {
                    TableViewCell cell = this.updateCellAtIndex(i);
                    float h = cell._rectTransform.sizeDelta.y + padding;
                    cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, topPos - h);
                    topPos -= h;
                    // resize 索引 cellIndex: resizeIndex 高度

                    // 保证resize调用顺序，必须也顺序且反序
                    if (i == this.resizeIndex)
                    {
                        // A row appended while the bottom was off screen: every cell moves up by h
                        // and content moves down by h, so visible cells stay put on screen while
                        // the new row gets room. resizeIndex then moves to the next pending row,
                        // or to -1 after the last.
                        this.MoveCells(h);
                        this.content.anchoredPosition = new Vector2(this.content.anchoredPosition.x, this.content.anchoredPosition.y - h);
                        this.resizeIndex++;
                        if (this.resizeIndex == numOfCell)
                        {
                            this.resizeIndex = -1;
                        }
                    }
                }
            }

            if (bottomPos < viewEnd)
            {
                for (int i = lastCell.GetIndex() - 1; bottomPos < viewEnd && i >= 0; i--)
                {
                    TableViewCell cell = this.updateCellAtIndex(i);
                    cell._rectTransform.anchoredPosition = new Vector2(this.cellsOffset.x, bottomPos);
                    bottomPos += cell._rectTransform.sizeDelta.y + this.padding;
                    if (bottomPos > contentSizeY)
                    {
                        contentSizeY = bottomPos + padding; //包含上次位置，保证最底部padding一致
                    }
                }
            }
            this._updateContentSize(contentSizeY);
        }

        // 由于content向上移动，必定会load出新的cell。所以为了显示cell，先要把新增加的cell覆盖到前面会影响的cell，再往上移动content
        void MoveCells(float offset)
        {
            // Shifts every live cell by offset on y; the content itself is not moved.
            RectTransform rt;
            for (int i = 0; i < this.mCellsUsed.Count; i++)
            {
                rt = this.mCellsUsed[i]._rectTransform;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + offset);
            }
        }

        // 更新，当content移动时，store area应该随之改变，超出该范围的应该被隐藏，增加可见范围part对应的cell。
        void UpdateView()
        {
            // Example for TopToBottom with viewport 400 and content 1000: anchored y 250 gives 250
            // to 650, overscroll to -30 gives 0 to 400, and y 700 would reach 1100, so it is
            // trimmed to 600 to 1000.
            if (this.createSequence == CreateSequence.TopToBottom)
            {
                viewStart = this.content.anchoredPosition.y; //向上部移动的距离
            }
            else
            {
                viewStart = -this.content.anchoredPosition.y;
            }

            viewEnd = viewStart + this.viewport.rect.height;

            if (viewStart < 0)
            { //往下拉时，显示storeArea 到最大长度。
                viewStart = 0;
                viewEnd = Math.Min(this.viewport.rect.height - viewStart, this.content.rect.height);
            }
            if (viewEnd > this.content.rect.height)
            {
                viewEnd = this.content.rect.height;
                float offset = viewEnd - this.content.rect.height;
                viewStart = Math.Max(this.content.rect.height - this.viewport.rect.height - offset, 0);
            }

        }

        /// <summary>
        /// Runs on every scroll and, with Vector2.zero, after structural changes; it parks hidden
        /// cells, then fills the gaps. With no live cell left, nothing is created here.
        /// </summary>
        void OnScrollViewValueChanged(Vector2 axisMoved)
        {
            UpdateView();
            RemoveOutOfViewportCells();
            if (this.mCellsUsed.Count == 0)
            {
                return;
            }

            if (this.createSequence == CreateSequence.TopToBottom)
            {
                CreateCellsTopToBottom();
            }
            else
            {
                CreateCellsBottomToTop();

            }
        }


        /// <summary>
        /// Linear search over live cells; null when the index is not live.
        /// </summary>
        public TableViewCell CellAtIndex(int idx)
        {
            // 返回idx -> Cell唯一的一个，没有相同的，所以可用Find
            return mCellsUsed.Find(a => a.GetIndex() == idx);
        }

        // 保证idx的索引的cell一定存在，并加载到最新。并返回
        TableViewCell updateCellAtIndex(int idx)
        {
            // Returns the live cell for idx, or takes a freed one (else clones cellTemp), assigns
            // idx and fills it through cellCreateCall. idx may equal numOfCell, so AddCellToEnd
            // can build the new row before counting it.
            if (numOfCell < 0 || idx > numOfCell)
            {
                return null;
            }
            var cell = this.CellAtIndex(idx);
            if (cell != null)
            {
                return cell;
            }

            //重用cell:
            if (mCellsFreed.Count > 0)
            {
                cell = mCellsFreed.Dequeue();
            }
            else
            {
                cell = GameObject.Instantiate<TableViewCell>(cellTemp);
            }

            cell.SetIndex(idx);
            cell._rectTransform.SetParent(this.content.transform, false);

            mCellsUsed.Add(cell);
            if (this.cellCreateCall != null)
            {
                this.cellCreateCall.Invoke(this, cell);
            }

            // 保存每个cell的高度
            if (saveHeight)
            {
                // The first measurement is stored; a later change of more than 0.1 corrects
                // content height by the difference, e.g. saved 100 and now 130 grows content by
                // 30.
                if (savedHeight[idx] <= 0.1)
                {
                    savedHeight[idx] = cell.GetHeight();
                }
                else if (Mathf.Abs(savedHeight[idx] - cell.GetHeight()) > 0.1)
                {
                    this._updateContentSize(this.content.rect.height + cell.GetHeight() - savedHeight[idx]);
                    savedHeight[idx] = cell.GetHeight();
                }
            }
            return cell;
        }

        /// 更新区域
        void _updateContentSize(float contentSize)
        {
            // 更新区域。
            if (contentSize < this.viewport.rect.height)
            {
                // Content is never smaller than the viewport, and its size is left unchanged while
                // numOfCell is 0.
                contentSize = this.viewport.rect.height;
            }
            if (this.numOfCell > 0)
            {
                if (base.horizontal)
                {
                    this.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentSize);
                }
                else
                {
                    this.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentSize);
                }
            }

        }

    }


}
