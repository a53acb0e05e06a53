/*
 * A ScrollRect that shows numOfCell items but keeps live cell objects only for the visible ones.
 * ReloadData loads a cell template from Resources, lays out one start position per item plus an
 * end marker, sizes the content and runs the visibility pass. Every scroll event reruns that pass.
 * The pass turns the scroll position into a first and last index, parks cells outside that range
 * in a free queue, and fills any gaps from the queue or with clones of the template.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
namespace UIExpand
{
    [AddComponentMenu("UI/Table View", 33)]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    public class TableView : ScrollRect
    {
        /// <summary>
        /// Template cell: it sets cellSize and is cloned when the free queue is empty.
        /// </summary>
        TableViewCell cellTemp;
        [HideInInspector]
        public string cellAssetPath;
        public int numOfCell = 1;
        public Vector2 cellsOffset = Vector2.zero;
        [System.NonSerialized]
        public Vector2 viewSize;
        [System.NonSerialized]
        public Vector2 cellSize;
        /// <summary>
        /// Start of each item in content space, with y growing downward, plus one end entry, so
        /// after a layout it holds numOfCell + 1 values.
        /// </summary>
        List<Vector2> mCellPositions = new List<Vector2>();
        RectTransform rt;

        public CellCall cellCreateCall;
        public CellCall cellUpdateCall;

        /// <summary>
        /// Number of items placed side by side across the scroll axis; recomputed on every layout.
        /// </summary>
        int numCellsPerRow = 1;
        public Vector2 padding = new Vector2(5, 5);
        [System.NonSerialized]
        List<TableViewCell> mCellsUsed = new List<TableViewCell>();  
        /// <summary>
        /// Parked cells waiting to be reused; they stay active but sit far off-screen.
        /// </summary>
        private Queue<TableViewCell> mCellsFreed = new Queue<TableViewCell>();
        /// <summary>
        /// Indices of the live cells, checked by the visibility pass to skip items already shown.
        /// </summary>
        private List<int> mIndices = new List<int>();
        [HideInInspector]
        public bool reloading;
        protected override void Start()
        {
            // Nothing is laid out or shown until ReloadData runs; from then on, every scroll
            // reruns the visibility pass.
            onValueChanged.AddListener(OnScrollViewValueChanged);
        }
        public void ReloadData()
        {
            // Every live cell is parked at -10000,-10000 and queued, so the pass below rebuilds
            // the visible set from scratch.
            for (int i = 0; i < mCellsUsed.Count; i++)
            {
               TableViewCell cell = mCellsUsed[i];
                cell._rectTransform.anchoredPosition = new Vector2(-10000, -10000);
                mCellsFreed.Enqueue(cell);
            }
            mCellsUsed.Clear();
            mIndices.Clear();
            viewSize = GetViewSize();
            if (cellAssetPath != string.Empty)
            {
                // The template is loaded only once, so changing cellAssetPath later has no effect.
                if (cellTemp == null)
                {
                    GameObject go = Resources.Load<GameObject>(cellAssetPath);
                    cellTemp = go.GetComponent<TableViewCell>();
                    if (cellTemp == null)
                    {
                        cellTemp = go.AddComponent<TableViewCell>();
                    }
                    // The loaded prefab asset has not run Awake, so its RectTransform reference is
                    // fetched by hand before use.
                    cellTemp.InitRect();
                    // A top-left anchor and pivot make a cell's localPosition its top-left corner,
                    // matching how the positions are stored.
                    cellTemp._rectTransform.anchorMin = new Vector2(0, 1);
                    cellTemp._rectTransform.anchorMax = new Vector2(0, 1);
                    cellTemp._rectTransform.pivot = new Vector2(0f, 1f);

                    cellSize = cellTemp.GetCellSize();
                }
                // Horizontal positions are stored up from the bottom, vertical ones down from the top.
                content.pivot = horizontal ? Vector2.zero : new Vector2(0, 1);
                _updateCellPositions();
                _updateContentSize();
                // The view always jumps back to the start after a reload.
                content.anchoredPosition = Vector2.zero;
            }
            reloading = true;
            OnScrollViewValueChanged(Vector2.one);
            reloading = false;
        }

        /// <summary>
        /// Refills one item only while it is live; for an item scrolled out of view this does
        /// nothing.
        /// </summary>
        public void ReloadCell(int index)
        {
            TableViewCell cell = CellAtIndex(index);
            if (cell != null && cellCreateCall != null)
            { cellCreateCall(this, cell); }
        }

        public void ReloadAllCell()
        {
            int length = mCellsUsed.Count;
            for (int i = 0; i < length; i++)
            {
                if (mCellsUsed[i] != null && cellCreateCall != null)
                { cellCreateCall(this, mCellsUsed[i]); }
            }
        }

        /// <summary>
        /// Example: with 10 items and live cells 3–6, removing index 4 leaves numOfCell at 9 and
        /// moves cells 5 and 6 to indices 4 and 5. The first live cell with index 4 is still the
        /// removed item's cell, so it takes index 6 (the old highest index, since 6 &lt; 9), is
        /// positioned there and refilled. If the highest index was already past the end, that cell
        /// is parked instead.
        /// </summary>
        public void RemoveCell(int index)
        {
            if (index >= numOfCell)
                return;
            // Dropping the last entry keeps the list one longer than the new item count.
            mCellPositions.RemoveAt(numOfCell);
            --numOfCell;
            int lastIndex = -1;
            TableViewCell changed = null;
            for (int i = 0; i < mCellsUsed.Count; i++)
            {
                int cellIndex = mCellsUsed[i].GetIndex();
                if (cellIndex > lastIndex)
                    lastIndex = cellIndex;
                if (cellIndex > index)
                {
                    changed = mCellsUsed[i];
                    changed.SetIndex(cellIndex - 1);
                    changed._rectTransform.localPosition = OffsetFromIndex(cellIndex - 1);
                }
            }
            changed = CellAtIndex(index);
            if (changed != null)
            {
                if (lastIndex < numOfCell)
                {
                    changed.SetIndex(lastIndex);
                    changed._rectTransform.localPosition = OffsetFromIndex(lastIndex);
                    if (cellCreateCall != null)
                        cellCreateCall(this, changed);
                }
                else
                {
                    _moveCellOutOfSight(changed);
                }
            }
            // Indices changed above, so the live list is resorted and mIndices rebuilt from it.
            mCellsUsed.Sort((TableViewCell cell1, TableViewCell cell2) => cell1.GetIndex().CompareTo(cell2.GetIndex()));
            mIndices = mCellsUsed.ConvertAll(cell => cell.GetIndex());
            _updateContentSize();
        }

        /// <summary>
        /// Scrolls so the given item lands at a fixed place in the view. For a vertical list, a
        /// stored y of 500, a view height of 400, a cell height of 100 and offset 0 give a content
        /// y of 500 + 400 - 100 = 800.
        /// </summary>
        public void SetPositionByIndex(int firstCellIndex = 0, float offset = 0)
        {
            if (mCellPositions == null)
            {
                return;
            }
            if (firstCellIndex >= mCellPositions.Count)
            {
                return;
            }

            Vector2 pos = OffsetFromIndex(firstCellIndex);
            if (horizontal)
            {
                content.anchoredPosition = new Vector2(-pos.x + offset - CellSize().x, 0);
            }
            else
            {
                content.anchoredPosition = new Vector2(0, -pos.y + viewSize.y + offset - CellSize().y);
            }
        }

        public Vector2 CellSize()
        {
            // Reads the template's current rect size, so ReloadData must have loaded the template
            // first.
            return cellTemp.GetCellSize();
        }
        /// <summary>
        /// Binary search over the intervals between neighbouring start positions along the scroll
        /// axis. Reading index + 1 relies on the end entry in mCellPositions. Items in the same row
        /// share a start, so their intervals are empty and the search may land on any item of the
        /// row.
        /// </summary>
        private int __indexFromOffset(float offset)
        {
            int low = 0;
            int high = numOfCell - 1;
            while (high >= low)
            {
                int index = low + (high - low) / 2;
                float cellStart = horizontal ? mCellPositions[index].x : mCellPositions[index].y;
                float cellEnd = horizontal ? mCellPositions[index + 1].x : mCellPositions[index + 1].y;
                if (offset >= cellStart && offset <= cellEnd)
                {
                    return index;
                }
                else if (offset < cellStart)
                {
                    high = index - 1;
                }
                else
                {
                    low = index + 1;
                }
            }
            // An offset before the first item maps to 0; an offset past the last item gives -1.
            if (low <= 0)
            {
                return 0;
            }
            return -1;
        }
        public Vector2 GetViewSize()
        {
            if (rt == null)
                rt = GetComponent<RectTransform>();
            return new Vector2(rt.rect.width, rt.rect.height);
        }
        /// <summary>
        /// A vertical offset is turned into a distance from the content top by subtracting it from
        /// content.rect.height. For example, a height of 1000 and an offset of 800 give 200, which
        /// finds the item whose span contains 200.
        /// </summary>
        public int IndexFromOffset(float offset)
        {
            int maxIndex = numOfCell - 1;
            int index = 0;
            if (horizontal)
            {
                index = __indexFromOffset(offset);
            }
            else
            {
                index = __indexFromOffset(content.rect.height - offset);
            }
            if (index != -1)
            {
                index = Mathf.Max(0, index);
                if (index > maxIndex)
                {
                    index = -1;
                }
            }
            return index;
        }

        /// <summary>
        /// Vertical positions are stored with y growing downward, so y is negated here to place
        /// cells below the content's top pivot.
        /// </summary>
        public Vector2 OffsetFromIndex(int index)
        {
            if (horizontal)
            {
                return mCellPositions[index];
            }
            else
            {
                return new Vector2(mCellPositions[index].x, -mCellPositions[index].y);
            }
        }

        /// <summary>
        /// A cell is reparented and given its axis pivot only on first use. Either way it is
        /// recorded in both mCellsUsed and mIndices, which must stay in step.
        /// </summary>
        private void _addCellIfNecessary(TableViewCell cell)
        {
            if (cell.transform.parent != content.transform)
            {
                cell._rectTransform.SetParent(content.transform, false);
                if (horizontal)
                {
                    cell._rectTransform.pivot = Vector2.zero;
                }
                else
                {
                    cell._rectTransform.pivot = new Vector2(0f, 1f);
                }
                cell._rectTransform.localPosition = OffsetFromIndex(cell.GetIndex());
            }
            mCellsUsed.Add(cell);
            mIndices.Add(cell.GetIndex());
        }

        /// <summary>
        /// Parking a cell by moving it far off-screen avoids deactivating it, and leaves it ready
        /// to be handed out again by updateCellAtIndex.
        /// </summary>
        void _moveCellOutOfSight(TableViewCell cell)
        {
            mCellsFreed.Enqueue(cell);
            mCellsUsed.Remove(cell);
            mIndices.Remove(cell.GetIndex());
            cell._rectTransform.anchoredPosition = new Vector2(-10000, -10000);
        }

        /// <summary>
        /// Sets the scroll position as a fraction of the content size. For example, 0.5 with a
        /// content height of 2000 gives y = 1000.
        /// </summary>
        public void SetOffsetPercent(float i)
        {
            if (content == null)
            {
                return;
            }
            if (horizontal)
            {
                content.anchoredPosition = new Vector2(-content.sizeDelta.x * i, content.anchoredPosition.y);
            }
            else
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.sizeDelta.y * i);
            }
        }
        public delegate void CellCall(TableView view, TableViewCell cell);
        public delegate Vector2 IndexCellCall(int index);
        /// <summary>
        /// The visibility pass: find the first and last visible index, park cells outside that
        /// range from both ends of the sorted live list, create the missing ones, and then run
        /// cellUpdateCall on every live cell.
        /// </summary>
        void OnScrollViewValueChanged(Vector2 axisMoved)
        {
            int minIndex = 0;
            int maxIndex = 0;
            int index = 0;
            int uplimit = 0;
            float start = horizontal ? -content.offsetMin.x : viewSize.y - content.offsetMin.y;
            uplimit = Mathf.Max(numOfCell - 1, 0);
            minIndex = IndexFromOffset(start);
            // Rounds down to the start of a row. For example, with 3 per row an index of 7 becomes
            // 6, so partly visible rows are filled from their first item.
            if (minIndex != -1 && minIndex % numCellsPerRow != 0)
                minIndex = minIndex - minIndex % numCellsPerRow;
            // An offset past the end makes the first index the last item.
            if (minIndex == -1)
            {
                minIndex = numOfCell - 1;
            }
            if (horizontal)
            {
                // Moving start by one view length finds the item at the far edge of the view.
                start += viewSize.x;
            }
            else
            {
                start -= viewSize.y;
            }
            maxIndex = IndexFromOffset(start);
            if (maxIndex == -1)
            {
                maxIndex = numOfCell - 1;
            }
            // Cells below minIndex are parked from the front of the list, which works because
            // mCellsUsed is sorted by index.
            if (mCellsUsed.Count > 0)
            {
                TableViewCell cell = mCellsUsed[0];
                index = cell.GetIndex();
                while (index < minIndex)
                {
                    _moveCellOutOfSight(cell);
                    if (mCellsUsed.Count > 0)
                    {
                        cell = mCellsUsed[0];
                        index = cell.GetIndex();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            if (mCellsUsed.Count > 0)
            {
                TableViewCell cell = mCellsUsed[mCellsUsed.Count - 1];
                index = cell.GetIndex();

                // Only cells above maxIndex that are still valid items are parked from the back.
                while (index <= uplimit && index > maxIndex)
                {
                    _moveCellOutOfSight(cell);
                    if (mCellsUsed.Count > 0)
                    {
                        cell = mCellsUsed[mCellsUsed.Count - 1];
                        index = cell.GetIndex();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            bool needSort = false;
            // Each index in range that is not already live gets a cell.
            for (int i = minIndex; i <= maxIndex; i++)
            {
                if (mIndices.IndexOf(i) != -1)
                {
                    continue;
                }
                needSort = updateCellAtIndex(i);
            }
            // New cells are appended at the end, so the list is resorted by index to keep the
            // front and back trimming correct.
            if (needSort)
            {
                mCellsUsed.Sort((TableViewCell cell1, TableViewCell cell2) =>
                {
                    return cell1.GetIndex().CompareTo(cell2.GetIndex());
                }
                        );
            }
            if (cellUpdateCall != null)
            {
                for (int i = 0; i < mCellsUsed.Count; i++)
                {
                    cellUpdateCall(this, mCellsUsed[i]);
                }
            }
        }

        /// <summary>
        /// Returns the first live cell holding that index, or null when the item is not shown.
        /// </summary>
        public TableViewCell CellAtIndex(int idx)
        {
            return mCellsUsed.Find((TableViewCell a) => { return (a.GetIndex() == idx); });
        }

        bool updateCellAtIndex(int idx)
        {
            if (idx == -1)
            {
                return false;
            }
            // Indices of -1 or above numOfCell are rejected, and so is any index when the list is
            // empty.
            if (numOfCell == 0 || idx > numOfCell)
            {
                return false;
            }

            // If the index is already live, its cell is parked first, so it may be dequeued again
            // straight away.
            TableViewCell cell = CellAtIndex(idx);
            if (cell)
            {
                _moveCellOutOfSight(cell);
            }
            if (mCellsFreed.Count > 0)
            {
                cell = mCellsFreed.Dequeue();
            }
            else
            {
                // A clone is made only when no parked cell is left.
                cell = GameObject.Instantiate(cellTemp);
            }
            cell.SetIndex(idx);
            cell._rectTransform.localPosition = OffsetFromIndex(idx);
            _addCellIfNecessary(cell);
            if (cellCreateCall != null)
                cellCreateCall(this, cell);

            return true;
        }

        /// <summary>
        /// Fills mCellPositions. Example: a vertical view 300 wide, cells 95 wide and padding 5
        /// give (300 + 5) / (95 + 5) = 3 per row. Items 0–2 start at y 0 with x 0, 100 and 200;
        /// items 3–5 start one cell height plus padding lower.
        /// </summary>
        void _updateCellPositions()
        {
            mCellPositions.Clear();
            if (numOfCell > 0 && cellTemp != null)
            {
                if (horizontal)
                {
                    // In a horizontal list the count runs down the view's height, so a row here is
                    // a column.
                    numCellsPerRow = Mathf.Max(1, (int)((viewSize.y + padding.y) / (cellSize.y + padding.y)));
                }
                else
                {
                    numCellsPerRow = Mathf.Max(1, (int)((viewSize.x + padding.x) / (cellSize.x + padding.x)));
                }
                var offset = cellsOffset;
                cellSize = cellTemp.GetCellSize();
                int yCount = 0;
                for (int i = 0; i < numOfCell; i++)
                {
                    // Integer division gives the row of item i; the main-axis offset steps forward
                    // once each time a new row begins.
                    if (i / numCellsPerRow > yCount)
                    {
                        if (horizontal)
                        {
                            offset.x += cellSize.x + padding.x;
                        }
                        else
                        {
                            offset.y += cellSize.y + padding.y;
                        }
                        yCount = i / numCellsPerRow;
                    }
                    if (numCellsPerRow > 1)
                    {
                        if (horizontal)
                        {
                            // Horizontal cells have a bottom-left pivot, so slot k sits at height
                            // - (k + 1) × step. For example, a height of 300 with a step of 100
                            // puts slot 0 at 200.
                            offset.y = cellsOffset.y + content.rect.height - (i % numCellsPerRow + 1) * (cellSize.y + padding.y);
                        }
                        else
                        {
                            offset.x = cellsOffset.x + (i % numCellsPerRow) * (cellSize.x + padding.x);
                        }
                    }
                    mCellPositions.Add(offset);
                }

                if (horizontal)
                {
                    offset.x += cellSize.x + padding.x;
                }
                else
                {
                    offset.y += cellSize.y + padding.y;
                }
                // The end entry marks where the last row ends; __indexFromOffset reads it as the
                // far edge of the last interval.
                mCellPositions.Add(offset);
            }
        }

        /// <summary>
        /// Content length is the last item's start plus cellsOffset and one cell plus padding, but
        /// never less than the view. Example: 10 items at 3 per row with a step of 105 put the last
        /// row at 315, so the length is 315 + 105 = 420, which stays 420 in a 400-high view.
        /// </summary>
        void _updateContentSize()
        {
            if (numOfCell > 0)
            {
                float length = horizontal ? mCellPositions[numOfCell - 1].x : mCellPositions[numOfCell - 1].y;
                if (horizontal)
                {
                    length += cellsOffset.x + cellSize.x + padding.x;
                    if (length < viewSize.x)
                    {
                        length = viewSize.x;
                    }
                    content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, length);
                }
                else
                {
                    length += cellsOffset.y + cellSize.y + padding.y;
                    if (length < viewSize.y)
                    {
                        length = viewSize.y;
                    }
                    content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, length);
                }

            }
        }
    }
}
