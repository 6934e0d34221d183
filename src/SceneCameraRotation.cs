/*
 * Turns the main camera's local yaw to a requested angle on a RotateSceneCamera event, lerping a
 * step per frame and disabling itself when done.
 */
using UnityEngine;

/*选人场景镜头旋转
 * */
public class SceneCameraRotation : MonoBehaviourX
{
	Quaternion sourceAngle;//原始旋转四元数
	Quaternion targetAngle;//目标旋转四元数
	float leap = 0;
	float speed = 0.1f;
	
	void Awake()
	{
		scope.Listen("RotateSceneCamera", delegate(object[] args) {
			if (Camera.main == null)
				return;

			float y = (float)(double)args[0];
			speed = (float)(double)args[1];
			
			// Speed is clamped to [0.0001, 1]; each frame adds it to leap, so 0.1 reaches the
			// target in about 10 frames.
			if (speed > 1)
				speed = 1;
			else if (speed < 0.0001f)
				speed = 0.0001f;
			sourceAngle = Camera.main.transform.localRotation;
			Vector3 euler = sourceAngle.eulerAngles;
			euler.y = y;	//飞入相机旋转的角度
			targetAngle = Quaternion.Euler(euler); 
			leap = 0;
			enabled = true;
		});
		
		enabled = false;
	}// Use this for initialization
	
	void Update ()
	{
		if (leap >= 1)
		{
			leap = 1;
			enabled = false;
		}
		leap += speed;
		if (Camera.main == null)
			return;
		Camera.main.transform.localRotation = Quaternion.Lerp(sourceAngle, targetAngle, leap);
		
	}
}
