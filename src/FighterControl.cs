/*
 * Flies one spawned fighter in toward the mothership. Start picks a random direction, places the
 * fighter far out along it and turns it to face the mothership. Update then accelerates it from
 * rest for TIMES seconds, reports its final position with its id to Lua, and disables itself.
 * AddFighter sets id after spawning, and FighterName reads namePosObj every frame.
 */
using UnityEngine;

public class FighterControl : MonoBehaviour {

	public static float TIMES = 3.5f;
	public static float ACCELERATOR = 40.0f;
	public static float RADIUS = 250.0f;
	
	public static float RANGEMIN = 2.4f;
	public static float RANGEMAX = 3.6f;
	public static float ANGLEOFFSET = -0.2617994f; //-15度
	
	public static float ZMIN = 0f;
	public static float ZMAX = 1f;
	
	public static string ANIMATOR_NODE = "MotherShip_Fighter_AG";
	public float leftTime = 0.0f;
	public int id = 0;
	public GameObject namePosObj = null;
	
	protected Vector3 speed = Vector3.zero;
	protected Vector3 acceleration = Vector3.zero;
	protected Vector3 shift = Vector3.zero;
	
	private void Start () {
		namePosObj = GameObjectHelper.FindChildByName(gameObject, FighterManager.UI_NAME_POSITION);
		if (namePosObj == null) {
			Debug.LogWarning("FIGHTER_CONTROL cannot find " + FighterManager.UI_NAME_POSITION);
			namePosObj = gameObject;
		}
		GameObject mothership = GameObjectHelper.Find(FighterManager.MOTHERSHIP_OBJECT);
		if (mothership == null) {
			Debug.LogError("FIGHTER_CONTROL cannot find renleimujian_G");
			// With no mothership, leftTime stays 0, so Update never moves the fighter or reports
			// it.
			return;
		}
		float angle = Random.Range(0.0f, Mathf.PI * 2.0f);
		float axis = Mathf.PI * 0.5f;
		float offset = -ANGLEOFFSET;
		if (angle > Mathf.PI) {
			axis *= 3.0f;
			offset = -offset;
		}
		// Squeezes the random angle to 60% around π/2 or 3π/2 and tilts it by 0.2618 rad. With x =
		// sin and y = cos, angle π/2 becomes direction (0.966, -0.259) and 3π/2 becomes (-0.966,
		// -0.259), before the random z is added.
		angle = (angle - axis) * 0.6f + axis + offset;
		float a = Mathf.Sin(angle);
		float b = Mathf.Cos(angle);
		float c = Random.Range(ZMIN, ZMAX);
		Vector3 direction = new Vector3(a, b, c);
		float range = Random.Range(RANGEMIN, RANGEMAX);
		
		speed = Vector3.zero;
		acceleration = direction.normalized * range * ACCELERATOR;
		
		// The start offset is the constant-acceleration distance 0.5·a·TIMES² plus RADIUS, so the
		// flight ends about RADIUS short of the mothership. For |a| = 96 that is 0.5·96·12.25 =
		// 588, so the fighter starts 838 units out.
		shift = - acceleration * 0.5f * TIMES * TIMES - acceleration.normalized * RADIUS;
		gameObject.transform.position = mothership.transform.position + shift;
		gameObject.transform.LookAt(mothership.transform);	
		leftTime = TIMES;
	}
	
	private void Update () {
		
		if (leftTime > 0.0f) {
			leftTime -= Time.deltaTime;
			
			//Shift = [v0 + v1] * 0.5 * t
			//Velocity = v0 + a * t
			Vector3 old_speed = speed;
			speed += Time.deltaTime * acceleration;
			// A trapezoid step on old and new speed is exact under constant acceleration, so the
			// distances summed over frames add up to 0.5·a·t².
			gameObject.transform.position += (speed + old_speed) * 0.5f * Time.deltaTime;
			
			if (leftTime <= 0.0f) {
				LuaFunSet.FigherControlCallBackEvent(id, gameObject.transform.position);
				
				//如果不disable掉script的话,飞机会飞过头朝反方向飞回来!!!
				enabled = false;
			}
		}
	}
	
	public void PlayState(string animation) {
		GameObject animation_node = GameObjectHelper.FindChildByName(gameObject, ANIMATOR_NODE);
		if (animation_node == null) {
			Debug.LogError("FIGHTER_CONTROL cannot find animator node:" + id);
			return;
		}
		Animator animator = animation_node.GetComponent <Animator>();
		if (animator == null) {
			Debug.LogError("FIGHTER_CONTROL cannot find animator component:" + id);
			return;
		}
		animator.Play(animation);
	}
}
