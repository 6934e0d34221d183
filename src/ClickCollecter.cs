/*
 * Counts clicks: with exactly one touch, that touch ending adds one; otherwise a left mouse
 * release adds one. ClickCount can be read or reset.
 */
using UnityEngine;

public class ClickCollecter : MonoBehaviour
{
    private int _clickCnt = 0;

    public int ClickCount
    {
        get
        {
            return _clickCnt;
        }
        set
        {
            _clickCnt = value;
        }
    }
		
	void Update ()
	{
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				_clickCnt++;
			}
		}
		else if (Input.GetMouseButtonUp (0))
		{
			_clickCnt++;
		}
	}
}
