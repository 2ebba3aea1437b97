/*
 * One row of the level select list. Anchored at the top of the content with its pivot at its own
 * top, so Top is anchoredPosition.y and Bottom = Top - Height; UILevelSelect places rows by them.
 */
using UnityEngine;

public class HorizontalLayer : MonoBehaviour
{
    [HideInInspector]
    public int dataIndex;           //显示的数据下标

    private RectTransform mRectTransform;

    #region Public Attribute
    private RectTransform RectTran
    {
        get
        {
            if (mRectTransform == null)
            {
                mRectTransform = this.GetComponent<RectTransform>();
            }
            return mRectTransform;
        }
    }

    public float Top
    {
        get { return this.RectTran.anchoredPosition.y; }
        set
        {
            Vector2 pos = this.RectTran.anchoredPosition;
            pos.y = value;
            this.RectTran.anchoredPosition = pos;
        }
    }

    public float Bottom
    {
        get { return this.Top - this.Height; }
        set { this.Top = value + this.Height; }
    }

    public float Height
    {
        get { return this.RectTran.sizeDelta.y; }
        set
        {
            Vector2 size = this.RectTran.sizeDelta;
            size.y = value;
            this.RectTran.sizeDelta = size;
        }
    }
    #endregion

    protected virtual void Awake()
    {
        this.RectTran.pivot = new Vector2(0.5f, 1f);    //轴心在顶部
    }

    public void SetAnchors(Vector2 min, Vector2 max)
    {
        this.RectTran.anchorMin = min;
        this.RectTran.anchorMax = max;
    }

    /// <summary>
    /// 设置与 content 左右两边的距离
    /// </summary>
    public void SetOffsetHorizontal(float left, float right)
    {
        this.RectTran.offsetMin = new Vector2(left, this.RectTran.offsetMin.y);
        this.RectTran.offsetMax = new Vector2(-right, this.RectTran.offsetMax.y);
    }

    public virtual void UpdateContent(int index)
    {
    }
}
