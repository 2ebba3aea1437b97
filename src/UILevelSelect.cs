/*
 * Shows the level list as a recycled vertical scroll list of rows, with one row for every four
 * level items. HCTMoving counts the level items, builds one data entry per row and assigns
 * CellData, whose setter sizes the content and calls ReloadData(true). That reset clears all rows,
 * jumps to the top and fires the ScrollRect's value-changed event directly, so OnScrollChange runs
 * FillCells at once. From then on, each scroll moves rows that have left the active band to the
 * other end of the linked list and refills the tail. Only rows near the viewport exist as objects.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 这个类实现关卡选择场景的循环滚动视图
/// </summary>
public class UILevelSelect : BaseView
{
    private GameObject content;                            // content对应的GameObject
    /// <summary>
    /// Last normalized scroll position seen by OnScrollChange; the next event subtracts it to get
    /// the scroll direction.
    /// </summary>
    private Vector2 scrollPosition;                          // 记录scrollRect的滚动值
    private Text unlockText;                                  // 解锁等级
    private ScrollRect scrollRect;                            // scrollRect组件
    private RectTransform scrollRectTransform;      // scrollRect对应的transform
    private HCTweenRectTranPosition HCTRectMoving;
    public RectOffset contentPadding;                       // 距scrollRect的上下左右四个边距
    /// <summary>
    /// Rows are created or kept while they lie within this distance above or below the visible
    /// area.
    /// </summary>
    public float activePadding;                               // cells上下两侧激活范围的大小
    private GameObject levelItemPerfab;                       // item模板

    // cells用于记录当前激活态的cell
    private LinkedList<HorizontalLayer> cells = new LinkedList<HorizontalLayer>();                             // 存储、管理创建出来的cell(也就是存储子物体信息，用来排序)
    private float defaultCellSize = 240f;                                          // cell默认的尺寸大小
    private float spacing = 22f;                                                                              // cell间的水平间距(排版用的)
    /// <summary>
    /// One entry per row; each value is the row's own index as built by initUILevel, and it is what
    /// UpdateContent receives.
    /// </summary>
    private List<int> cellData = new List<int>();                                               // 用来存储cell的显示数据
    protected List<int> CellData
    {
        get
        {
            return cellData;
        }
        // Assigning always triggers a full reset, so the list is rebuilt from the top each time.
        set
        {
            cellData = value;           // 赋值显示数据
            ReloadData(true);           // 编辑在cell种存入数据后重新加载内容
        }
    }

    // 已创建Cells的头部边界值
    private float CellsHeadEdge              // 计算列表头部边界=第一个cell的头部到content的顶部距离+content顶部边界外边距
    {
        get
        {
            // Cells hang at negative Top values below the content's top edge, so negating gives a
            // positive distance from the top; with no cells the top padding is returned.
            return cells.Count > 0 ? -(cells.First.Value.Top) : contentPadding.top;
        }
    }
    // 已创建Cells的尾部边界值
    private float CellsTailEdge                // 计算出列表尾部边界=最后一个元素的尾部到content的顶部距离+content底部边距+content内容区域
    {
        get
        {
            // Same idea for the last row's Bottom; with no cells the bottom padding is returned.
            return cells.Count > 0 ? -(cells.Last.Value.Bottom) : contentPadding.bottom;
        }
    }
    // 尾部激活范围值
    private float ActiveTailEdge                   // content位置Y值+可视区域高度+尾部激活范围值
    {
        get
        {
            float edge = this.activePadding;          // cells底部可见范围
            // content.anchoredPosition.y grows as the list scrolls down, so this is the distance
            // from content top to viewport bottom plus activePadding: y 500, viewport 1000 and
            // padding 100 give 1600.
            edge += this.scrollRect.content.anchoredPosition.y + this.scrollRectTransform.rect.height;     // content的尾部位置＋scrollRect的可见高度
            return edge;
        }
    }
    // 头部激活范围值
    private float ActiveHeadEdge                     // content头部位置－cells顶部可见范围
    {
        get
        {
            float edge = -this.activePadding;         // cells头部可见范围
            // Distance from content top to viewport top, minus activePadding: y 500 with padding
            // 100 gives 400.
            edge += this.scrollRect.content.anchoredPosition.y;
            return edge;
        }
    }

    private void Awake()
    {
        scrollRect = transform.Find("CenterContent/Scroll View").GetComponent<ScrollRect>();
        scrollRectTransform = transform.Find("CenterContent/Scroll View").GetComponent<RectTransform>();
        content = transform.Find("CenterContent/Scroll View/Viewport/Content").gameObject;
        HCTRectMoving = transform.Find("CenterContent").GetComponent<HCTweenRectTranPosition>();

        // 设置content的锚点为X轴拉伸
        RectTransform contentRectTransform = this.scrollRect.content.GetComponent<RectTransform>();
        // Anchoring the content to the top edge and stretching it horizontally makes
        // anchoredPosition.y the scroll offset the edge properties read, and lets rows hang
        // downward from the top.
        contentRectTransform.anchorMin = Vector2.up;                // (0,1)
        contentRectTransform.anchorMax = Vector2.one;             // (1,1)
        contentRectTransform.anchoredPosition = Vector2.zero;  // 轴心位置
        contentRectTransform.sizeDelta = Vector2.zero;            // 大小偏移
        // Every scroll drives reuse and filling through OnScrollChange.
        scrollRect.onValueChanged.AddListener(OnScrollChange);
        levelItemPerfab = mGameData.levelItemPerfab;
    }

    private void initUILevel()
    {
        // Requires the level builder's item DB to be loaded before the list is built.
        int itembdCount = GameController._instance.mapRoot.levelBuilder.levelItemDB.Count;
        int rowCount = 0;
        List<int> tempList = new List<int>();
        // Ceiling of itembdCount / 4: 30 items give 1 for the remainder plus 28 / 4 = 7, so 8
        // rows; 0 items give no rows.
        if (itembdCount % 4 != 0)
        {
            rowCount++;
        }
        rowCount += ((itembdCount - (itembdCount % 4)) / 4);
        for (int i = 0; i < rowCount; i++)
        {
            tempList.Add(i);
        }

        // Sets the property, not the field, so ReloadData(true) runs.
        CellData = tempList;
    }

    public void HCTMoving()
    {
        // Jumping to Form before PlayForward restarts the slide-in from its start each time; the
        // list is then rebuilt.
        HCTRectMoving.transform.position = HCTRectMoving.Form;
        HCTRectMoving.PlayForward();
        initUILevel();
    }

    public void UpdateLevelSelect()
    {
        for (int i = 0; i < mGameData.levelItemlist.Count; i++)
        {
            // Pairs entries with DataManager._LevelItems by index, so that list must be at least
            // as long; a locked level passes 0, an unlocked one 1.
            mGameData.levelItemlist[i].OpenLock(DataManager._LevelItems[i].islock ? 0 : 1, false);
        }
    }

    protected void ReloadData(bool isReset = false)
    {
        Vector2 contentSize = this.scrollRect.content.sizeDelta;
        float contentHW = 0;
        // 遍历数据 逐个设置其尺寸大小
        for (int i = 0; i < cellData.Count; i++)
        {
            // Row heights plus spacing between rows, none before the first: 8 rows of 240 with 22
            // spacing give 1920 + 154 = 2074, before vertical padding.
            contentHW += this.GetCellSize(i) + ((i > 0) ? this.spacing : 0);
        }
        contentHW += this.contentPadding.vertical;
        // Never smaller than the viewport, so a short or empty list still fills the visible area.
        contentSize.y = contentHW > scrollRectTransform.rect.height ? contentHW : scrollRectTransform.rect.height;
        this.scrollRect.content.sizeDelta = contentSize;

        if (isReset)
        {
            // 如果需要刷新  首先把列表全部Cell删除，再把列表位置归零，最后重新填充
            foreach (HorizontalLayer item in this.cells)
            {
                // Reset destroys current rows; new ones come from the pool or the prefab in
                // FillCells.
                GameObject.Destroy(item.gameObject);
            }
            this.cells.Clear();

            // anchorMin is (0,1), so this sets horizontal 0 and vertical 1, the top of the list.
            this.scrollRect.normalizedPosition = this.scrollRect.content.GetComponent<RectTransform>().anchorMin;
            // Invoked directly so the refill happens now; with cells empty, OnScrollChange skips
            // reuse and FillCells builds rows from index 0.
            this.scrollRect.onValueChanged.Invoke(this.scrollRect.normalizedPosition);
        }
        else
        {
            // 如果不是刷新显示 则分别执行如下两个函数  刷新每个Cell内容 并把Cell缺位 进行填充
            this.UpdateCells();
            // UpdateCells re-binds and re-lays out existing rows first, so FillCells measures the
            // tail from their new positions.
            this.FillCells();
        }
    }

    /// <summary>
    /// 刷新显示内容
    /// </summary>
    private void UpdateCells()
    {
        if (cells.Count == 0)
            return;

        LinkedListNode<HorizontalLayer> node = cells.First;                                    // 把链表中的第一个节点赋值给node
        // The first row keeps its index and position; each later row takes the previous index plus
        // one and sits spacing below it, so the rows stay contiguous after data or size changes.
        this.UpdateCell(node.Value, node.Value.dataIndex);                              // 更新当前cell
        node = node.Next;                                                                               // 把下一个节点赋值给node节点
        while (node != null)                                                                        // 遍历节点，从第一个开始刷新，并修改限位为直接填充
        {
            this.UpdateCell(node.Value, node.Previous.Value.dataIndex + 1);   // 更新node的item数据
            node.Value.Top = node.Previous.Value.Bottom - this.spacing;  // 计算node和node上一个cell之间的排版间距
            node.Value.SetOffsetHorizontal(this.contentPadding.left, this.contentPadding.right);   // 对cell的限定，直接设置本cell和content之间的水平边距
            node = node.Next;
        }
    }

    /// <summary>
    /// 滚动监听
    /// </summary>
    public void OnScrollChange(Vector2 vec2)
    {
        // vec2为当前滚动值，减去记录值得到滚动增量
        this.ReuseCells(vec2 - this.scrollPosition);                        // 重用之前的Cell
        // Reuse runs before filling so recycled rows are in place before new ones are created.
        this.FillCells();                                                           // 填充
        // Stored after handling so the next event sees only the change since this one.
        this.scrollPosition = vec2;                                                // 记录滚动值
    }

    /// <summary>
    /// .滚动复用 判断scrollRect的滚动方向，更新cell可见情况
    /// </summary>
    private void ReuseCells(Vector2 scrollVector)
    {
        if (this.cells.Count == 0)
            return;

        // In normalized coordinates vertical 1 is the top, so a positive delta means the view
        // moves toward earlier rows and rows drop off the bottom.
        if (scrollVector.y > 0)                           // 根据滚动增量判断滚动方向，当上滑增量结果数如果为正(竖值)值大于0，说明此时滚动条在上滑
        {
            // Subtracting the last row's size gives its upper edge; while that edge is at or past
            // the active tail, the row goes to the head with index first minus one.
            while (this.CellsTailEdge - this.GetCellSize(this.cells.Last.Value.dataIndex) >= this.ActiveTailEdge)
            {
                MoveCellLastToFirst();              // 当cell的底部边界-本身cell高度整体值大于cell的底部显示高度值，说明此时Cell穿过了底部显示的区域，则调用方法
            }
        }
        else if (scrollVector.y < 0)                       // 反之亦然
        {
            // Mirror case: while the first row's lower edge is at or above the active head, it
            // moves to the tail with index last plus one.
            while (this.CellsHeadEdge + this.GetCellSize(this.cells.First.Value.dataIndex) <= this.ActiveHeadEdge)
            {
                MoveCellFirstToLast();               // 这里计算方式同上，只是这个时候Cell的头部已经穿过了头部显示区域，则调用方法
            }
        }
    }

    /// <summary>
    /// 填充Cells 
    /// </summary>
    private void FillCells()
    {
        if (cells.Count == 0)               // 当cell内容缺失时调用方法
        {
            // Empty list starts at index 0; with empty CellData this row still exists but
            // UpdateCell hides it.
            this.CreateCell(0);
        }
        // 对尾部Cell进行填充 当前列表最后一个cell的尾部边界值是否大于尾部激活范围值，若小于则填充
        while (this.CellsTailEdge + this.spacing <= this.ActiveTailEdge)
        {
            // Appends the next index while the gap below the last row still lies inside the active
            // tail: with a 1000 viewport, no padding, 240 rows and 22 spacing, tails 240, 502 and
            // 764 pass, and 1026 + 22 > 1000 stops at four rows.
            this.CreateCell(this.cells.Last.Value.dataIndex + 1);
        }
    }

    protected virtual float GetCellSize(int index)
    {
        // Every row has the same height unless a subclass overrides this.
        return this.defaultCellSize;
    }

    /// <summary>
    /// 创建一个新的Cell
    /// </summary>
    private void CreateCell(int index)          // index为数据的下标
    {
        HorizontalLayer item;
        // Takes the front item of the shared pool before falling back to instantiating the prefab.
        if (mGameData.tempLoadingLevelItemsPool.Count > 0)		// 判断temp_levelItemsPool是否为空，是否存在LevelItem
        {
            item = mGameData.tempLoadingLevelItemsPool[0];
            mGameData.tempLoadingLevelItemsPool.RemoveAt(0);	// 移除链表中的第一个
        }
        else
        {
            item = GameObject.Instantiate(levelItemPerfab).GetComponent<HorizontalLayer>();
        }
        item.SetAnchors(scrollRect.content.anchorMin, scrollRect.content.anchorMax);
        // worldPositionStays false keeps the item's local layout values when it is re-parented
        // under the content.
        item.transform.SetParent(this.scrollRect.content.transform, false);
        // UpdateCell sets Height before Top is assigned below.
        this.UpdateCell(item, index);         // 根据数据为Cell设置显示
        // The first row sits at the top padding; later rows sit spacing below the current last
        // row's Bottom.
        item.Top = this.cells.Count > 0 ? this.cells.Last.Value.Bottom - this.spacing : -this.contentPadding.top;
        item.SetOffsetHorizontal(this.contentPadding.left, this.contentPadding.right);
        this.cells.AddLast(item);
    }

    /// <summary>
    /// 把cells的尾部Cell节点立即移到列表头(此时刷新cell对应于成对应于content的优先级关系，要刷新下面的cell)
    /// </summary>
    private void MoveCellLastToFirst()
    {
        if (this.cells.Count == 0)
            return;

        HorizontalLayer mItem = this.cells.Last.Value;              // 最后一个元素为mItem
        HorizontalLayer firstCell = this.cells.First.Value;       // 第一个元素为firstCell
        // The index can become -1 above the first data row; UpdateCell then hides the row, but it
        // keeps its slot.
        UpdateCell(mItem, firstCell.dataIndex - 1);           // 刷新参数1的显示数据(最后一个元素的显示数据都显示为第一个层的上一层数据)
        // Placed by its Bottom so it ends spacing above the current first row.
        mItem.Bottom = firstCell.Top + this.spacing;        // 计算该Cell的底部位置(Bottom.值为第一个cell层的头部值减去边界值)
        mItem.SetOffsetHorizontal(this.contentPadding.left, this.contentPadding.right);         // 设置Cell和边界内容的水平边距
        // The list stays ordered top to bottom with consecutive indices.
        this.cells.RemoveLast();
        this.cells.AddFirst(mItem);           // 修改Cell数据
    }

    /// <summary>
    /// 把Cells的头部Cell节点立即移到列表尾
    /// </summary>
    private void MoveCellFirstToLast()
    {
        if (this.cells.Count == 0)
            return;

        HorizontalLayer firstCell = this.cells.First.Value;
        HorizontalLayer lastCell = this.cells.Last.Value;
        // The index can pass the end of the data; UpdateCell hides such rows.
        UpdateCell(firstCell, lastCell.dataIndex + 1);
        firstCell.Top = lastCell.Bottom - this.spacing;
        firstCell.SetOffsetHorizontal(this.contentPadding.left, this.contentPadding.right);
        this.cells.RemoveFirst();
        this.cells.AddLast(firstCell);
    }

    /// <summary>
    ///刷新显示cell的数据信息
    /// </summary>
    private void UpdateCell(HorizontalLayer cell, int index)
    {
        // Stored even when out of range, because neighbouring rows derive their indices from it.
        cell.dataIndex = index;                                                                     //cell对应有索引值
        if (cell.dataIndex >= 0 && cell.dataIndex < this.cellData.Count)            // 当Cell对应的索引不小于0 且小于列表显示数据总长度
        {
            cell.Height = GetCellSize(cell.dataIndex);                                   // 刷新显示cell的数据信息，cell控制管理自己item的显示应用和数据
            cell.UpdateContent(cellData[cell.dataIndex]);
            cell.gameObject.SetActive(true);                                                    // 激活显示状态
        }
        else
        {
            cell.gameObject.SetActive(false);
        }
    }
}
