using UnityEngine;

/// <summary>
/// Drives the Animation by hand on real time while Time.timeScale is 0; at any positive time scale
/// Update only notes the time and returns.
/// </summary>
public class AnimationIgnoreTimeHelper : MonoBehaviourX
{
	public AnimationClip myAnim;
	private AnimationClip lastAnim;
    
    private AnimationState _currState; 
 
    // TimeSacle == 0 时的对应的协程
    private Coroutine co;
    private bool finish;
    
    // 当前播放的时间点
    private float _progressTime = 0f;
	
	// 上一帧的真实世界时间
	private float _timeAtLastFrame = 0f; 
	// 当前帧的真实世界时间
	private float _timeAtCurrentFrame = 0f;
	private float deltaTime;
	
	private bool playing = true;

    /// <summary>
    /// 当脚本初始化之后，会执行此方法。
    /// </summary>
    private void Start()
    {
		if (myAnim == null) 
		{
			// Without an assigned clip, follow the Animation's default clip; lastAnim lets Update
			// spot later swaps.
			myAnim = animation.clip;
              lastAnim = myAnim;
			ResetState ();
		}
		else
		{
			lastAnim = animation.clip;
			ResetState ();
		}       
    }

	void OnEnable()
	{
                        if (myAnim == null) 
                {
                        myAnim = animation.clip;
                        lastAnim = myAnim;
                        ResetState ();
                }
		else
		{
			lastAnim = animation.clip;
			ResetState();
		}
	}
  
    void Update()
    {
		if (Time.timeScale > 0)
		{
			_timeAtLastFrame = Time.realtimeSinceStartup;
		    return;
		}
        
		
      // Clip swaps are only noticed while paused.
      if (animation.clip != lastAnim) 
        {
                myAnim = animation.clip;
                lastAnim = myAnim;
                ResetState();
        }
 
        //更新时间
		if (!playing)
			return;
		_timeAtCurrentFrame = Time.realtimeSinceStartup;
		// Real time, unaffected by timeScale; _timeAtLastFrame is also refreshed while running, so
		// the first paused frame's delta spans one frame only.
		deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
		_timeAtLastFrame = _timeAtCurrentFrame;
        _progressTime += deltaTime;
            //更新当前播放的进度
        _currState.normalizedTime = _progressTime / _currState.length;
        animation.Sample();
 
       //当规定时间后停止更新
        if( _progressTime >= _currState.length ) {
                        //循环模式不需要清零
            if (_currState.wrapMode != WrapMode.Loop)
            {
                _progressTime = 0.0f;
				playing = false; 
            }
            else
		{
                _progressTime = 0.0f;
            }
        }
    }


	
    /// <summary>
    /// 恢复初始状态
    /// </summary>
   private void ResetState()
    {
		// No clip: nothing is driven until a clip is set; the timers stay as they were.
		if (myAnim == null) 
		{
			playing = false;
			return;
		}
                _currState = animation[myAnim.name];
	              animation.Play(myAnim.name);
        //动画时间,复位
	        _timeAtLastFrame = Time.realtimeSinceStartup;
		playing = true;
    }
}
