/*
 * Fills one page of LevelItem children from DataManager._LevelItems and hides the slots past the
 * end of the list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollItemLayer : HorizontalLayer {
    LevelItem[] Items;

    protected override void Awake()
    {
        base.Awake();
        Items = GetComponentsInChildren<LevelItem>();
    }

    public override void UpdateContent(int itemID)//game data
    {
        //翻页重新初始化
        int index = itemID * 4;
        for (int i = 0; i < Items.Length; i++)
        {
			if (index + i >= DataManager._LevelItems.Count)
			{
				Items[i].HideItem();
				continue;
			}
			else
			{
				if (Items[i].ishide)
				{
					Items[i].ShowItem();
				}
			}
			Items[i].unlockText.text = (i + index + 1).ToString();
            Items[i].id = DataManager._LevelItems[i + index].ID;
            // A locked entry maps to 0 and an open one to 1.
            Items[i].OpenLock(DataManager._LevelItems[i+index].islock ? 0 : 1);
        }
    }
}
