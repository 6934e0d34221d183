/*
 * Scrolls its object leftward from a start position at a set speed until it has travelled the
 * given distance, then stops. When the run ends it fires the stored callback id through
 * LuaFunSet.FireUIEvent, unless that id is 0. MoveLabel starts or restarts a run, and Update
 * advances it each frame.
 */
using UnityEngine;
using LuaInterface;

public class HorseLampLabel : MonoBehaviour {

	private bool _enable;
	private float _distance;
	private float _totalMove;
	private float _speed;
	private float _moveValue;
	private Vector3 _startPos;
	private double _lf;

	void Start () {
	
	}

	void Update()
	{
		if (_enable)
		{
			float delta = Time.deltaTime * _speed;
			_totalMove += delta;
			if (_totalMove > _distance)
			{
				_enable = false;
				if (_lf != 0)
				{
					LuaFunSet.FireUIEvent(_lf);
				}
				return;
			}
			transform.localPosition = new Vector3(_startPos.x - _totalMove, _startPos.y, 0);
		}
	}
	public void MoveLabel(Vector3 start, float distance, double lf, float speed)
	{
		transform.localPosition = start;
		_distance = distance;
		_totalMove = 0;
		_enable = true;
		_startPos = start;
		_speed = speed;
		_lf = lf;
	}
}
