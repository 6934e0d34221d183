/*
 * Lays out the active children of this object in one horizontal row centred on its origin. Both
 * methods first rebuild the shared list through GetActiveCount, then set each listed child's local
 * x and zero its local y and z.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoGrid : MonoBehaviour
{
	public AutoGrid()
	{
	}

	void Start()
	{
	}

	//这个过程是按照item父节点的位置进行compose的，所以事先应该根据具体情况设定好父节点的位置
	//compoe之所以要分2个接口实现是因为策划表述不清，导致Composing1只能满足一种布局情况
	public void Composing()
	{
		UIWidget tempWidget = GetComponent<UIWidget>();
		if (null != tempWidget)
		{
			// Cells split the UIWidget width evenly: width 300 with 3 active children gives
			// cellWidth 100 and x positions -100, 0 and 100.
			int count = GetActiveCount();
			cellWidth = tempWidget.localSize.x / count;

			if (count > 0)
			{
				//从最左边重新开始排版，因为有的item可能是隐藏的，所以无法直接判断最左边的值
				float newPosX = (-tempWidget.localSize.x / 2.0f) + cellWidth / 2;
				for (int i = 0; i < count; i++)
				{
					GameObject tempObj = list[i];
					tempObj.transform.localPosition = new Vector3(newPosX, 0, 0);
					newPosX = newPosX + cellWidth;
				}
			}
		}
	}

	//自适应排列,当父节点有指定宽度时，子节点平均分摊宽度
	public void Composing2(float totalWidth, float itemWidth)
	{
		UIWidget tempWidget = GetComponent<UIWidget>();
		float newPosX = (-totalWidth / 2.0f) + itemWidth / 2;
		if (null != tempWidget)
		{
			int count = GetActiveCount();
			// Gaps are equal before, between and after items: total 300, item 60 and count 3 give
			// gap 30, so centres land at -90, 0 and 90.
			float cell = (totalWidth - count * itemWidth) / (count + 1);
			if (count > 0)
			{
				//从最左边重新开始排版，因为有的item可能是隐藏的，所以无法直接判断最左边的值
				for (int i = 0; i < count; i++)
				{
					newPosX = newPosX + cell;
					GameObject tempObj = list[i];
					tempObj.transform.localPosition = new Vector3(newPosX, 0, 0);
					newPosX = newPosX + itemWidth;
				}
			}
		}
	}

	//检查每个子节点是否激活，并存储到列表
	private int GetActiveCount()
	{
		// Inactive children are skipped, so list holds only active children, in hierarchy order.
		list.Clear();
		int count = transform.childCount;
		if (count > 0)
		{
			int c = 0;
			for (int i = 0; i < count; i++)
			{
				GameObject child = transform.GetChild(i).gameObject;
				bool isActive = child.activeSelf;
				if (isActive)
				{
					list.Add(child);
					c++;
				}
			}
			return c;
		}
		return 0;
	}

	void Update()
	{
	}

	private float cellWidth;
	private List<GameObject> list = new List<GameObject>();
}
