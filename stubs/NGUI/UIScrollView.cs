// Stand-in for NGUI (the UI library): UIScrollView, with the project's additions dragBeginFunc and
// dragEndFunc: Lua callback ids (0 for none) fired through LuaFunSet.FireUIEvent when a drag of
// the scroll view starts (OnDragStart message) and ends (OnDragEnd message).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public double dragBeginFunc = 0;
	public double dragEndFunc = 0;

	void OnDragStart()
	{
		if (dragBeginFunc != 0) LuaFunSet.FireUIEvent(dragBeginFunc);
	}

	void OnDragEnd()
	{
		if (dragEndFunc != 0) LuaFunSet.FireUIEvent(dragEndFunc);
	}
}
