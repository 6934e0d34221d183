/*
 * Disables box colliders for a guided step by moving each collider's center far away instead of
 * turning the component off, then restores them later. Each Kill method gathers BoxColliders under
 * the UI root, the actor manager or a named lobby object. It skips the given object, anything in
 * the keep-alive list filled by CollectCollider, and anything already recorded. For the rest it
 * stores the collider with its original center in a shared list before moving it.
 * ReviveAllDiedCollider and ReviveColliderOnGameObject put the saved centers back, and IfInGuide
 * reports whether any record remains.
 */
using UnityEngine;
using LuaInterface;
using System.Collections.Generic;

public class HelperSystem : MonoBehaviour
{
	/// <summary>
	/// Only the first instance's Awake sets this; later instances leave it unchanged.
	/// </summary>
	private static HelperSystem instance = null;
	public static HelperSystem Ins{ get { return instance; } }
	private List<ColliderRecord> diedColliderList;
	private List<BoxCollider> nokillList;
	/// <summary>
	/// Assigning this as the center shifts the collider's bounds about 100000 units from its
	/// object, so it no longer covers where the object is drawn.
	/// </summary>
	private static Vector3 DISABLE_CENTER = new Vector3(100000, 100000, 1);
	private Camera uiCamera;
	public GameObject uiRoot;
	public GameObject actorManager;

	/// <summary>
	/// Pairs a collider with the center it had before being moved, so revival can restore exactly
	/// that value.
	/// </summary>
	class ColliderRecord
	{
		public BoxCollider collider;
		public Vector3 colCenter;
	}

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>
	/// The lists are created here, so the Kill, Collect and Revive methods rely on Start having run
	/// first.
	/// </summary>
	void Start()
	{
		uiCamera = NGUITools.FindCameraForLayer(LayersDefine.Ngui);
		diedColliderList = new List<ColliderRecord> ();
		nokillList = new List<BoxCollider> ();
	}
	//获取目标游戏对象的世界坐标
	public Vector3 GetTargetGoPosition(string goName){
		// GameObject.Find only returns active objects, so the named object must exist and be
		// active when this is called.
		GameObject targetObj = GameObject.Find (goName);
	
		return targetObj.transform.position;
	}

	/// <summary>
	/// Linear search by reference over the records, so its cost grows with the number of moved
	/// colliders.
	/// </summary>
	private bool CheckColliderInDiedList(BoxCollider col){
		foreach (var item in diedColliderList) {
			if(item.collider == col){
				return true;
			}
		}
		return false;
	}
	private ColliderRecord GetColliderRecordItem(BoxCollider col){
		foreach (var item in diedColliderList) {
			if(item.collider == col){
				return item;
			}
		}
		return null;
	}

//	控制 UI 的显示问题
	public void KillUICollider(GameObject go, LuaTable ignorePanels = null)
	{
			List<BoxCollider> colsList = new List<BoxCollider > (); //需要杀死的collider 列表
			BoxCollider[] cols = uiRoot.GetComponentsInChildren<BoxCollider> (); //获取 uiRoot 下的所有的BoxCollider
			colsList.AddRange (cols);
			foreach (BoxCollider col in colsList) {
			// Unlike the actor and lobby variants, inactive colliders are skipped here. The
			// died-list check keeps an already moved collider from being recorded again with
			// DISABLE_CENTER as its original center, which revival would then restore.
			if (col.gameObject != go && col.gameObject.activeInHierarchy && ! nokillList.Contains(col) && !CheckColliderInDiedList(col)) {
					ColliderRecord record = new ColliderRecord ();
					record.collider = col;
					record.colCenter = col.center;
					diedColliderList.Add (record);
					col.center = DISABLE_CENTER;
				}
			}
	}
//	控制 3D场景的角色部内模型显示
	public void KillActorMgrCollider(GameObject go)
	{
		List<BoxCollider> colsList = new List<BoxCollider >();
		BoxCollider[] cols = actorManager.GetComponentsInChildren<BoxCollider>();
		colsList.AddRange(cols);
		foreach (BoxCollider col in colsList)
		{
			// There is no activeInHierarchy test here, so inactive colliders under the actor
			// manager are moved too.
			if (col.gameObject != go && !nokillList.Contains(col) && !CheckColliderInDiedList(col))
			{
				ColliderRecord record = new ColliderRecord();
				record.collider = col;
				record.colCenter = col.center;
				diedColliderList.Add(record);
				col.center = DISABLE_CENTER;
			}
		}
	}
	//禁用指定的所有模型；
	public void KillLobbySceneCollider(GameObject go, string mainLobbyName)
	{
		List<BoxCollider> colsList = new List<BoxCollider>();
		GameObject lobby = GameObject.Find(mainLobbyName);
		// If no object has this name, colsList stays empty and nothing is moved.
		if(lobby)
		{
		    BoxCollider[] cols = lobby.GetComponentsInChildren<BoxCollider>();
		    colsList.AddRange(cols);
			
		}
		foreach (BoxCollider col in colsList)
		{
			if (col.gameObject != go && !nokillList.Contains(col) && !CheckColliderInDiedList(col))
			{
				ColliderRecord record = new ColliderRecord();
				record.collider = col;
				record.colCenter = col.center;
				diedColliderList.Add(record);
				col.center = DISABLE_CENTER;
			}
		}
	}
	//收集某个物体下的 Box Collider
	public void CollectCollider(GameObject go)
	{
		if (go) {
			// Clearing replaces the previous keep-alive set instead of adding to it, and the new
			// set lasts until the next call.
			nokillList.Clear();
			foreach (BoxCollider col in go.gameObject.GetComponentsInChildren<BoxCollider> ()) {
				nokillList.Add (col);
			}
		}
	}

	/// <summary>
	/// 将所有解除禁用的碰撞体恢复为正常状态
	/// </summary>
	public void ReviveAllDiedCollider()
	{
		foreach (var colRecord in diedColliderList)
		{
			// Records whose collider has been destroyed are skipped, but they are still dropped by
			// the Clear below.
			if (colRecord.collider != null)
			{
				colRecord.collider.center = colRecord.colCenter;
			}
		}
		diedColliderList.Clear();       //激活完成之后清空collider列表
	}
	//检查在引导中，此方法在解引导前不能失效。
	public bool IfInGuide(){
		// True while at least one moved collider has not been revived.
		return diedColliderList.Count > 0 ? true : false;
	}
	/// <summary>
	/// 将某个GameObject上的碰撞体恢复为正常状态（与以上方法配合使用）（通常是激活某个对话框的黑窗口上的碰撞体）
	/// </summary>
	public void ReviveColliderOnGameObject(GameObject go)
	{
		if (go) {
			foreach (var col in go.gameObject.GetComponentsInChildren<BoxCollider>()) {
				// Only colliders recorded as moved are touched, and removing the record lets a
				// later Kill call move them again.
				if (CheckColliderInDiedList (col)) {
					ColliderRecord cr = GetColliderRecordItem (col);
					if (cr != null) {
						col.center = cr.colCenter;
					}	
					diedColliderList.Remove (cr);
				}
			}
		}
	}

	/// <summary>
	/// Sets the helper text.
	/// </summary>
	/// <param name="content">Content.</param>
	public void SetHelperText(string content)
	{
		if (content == null) {
			Debug.LogWarning("Text is null!!!");
			return;
		}
		// Needs an object named HelpText that has a UILabel.
		GameObject helper_label = GameObject.Find ("HelpText");
		UILabel label = helper_label.GetComponent<UILabel> ();
		label.text = content;
	}

	// 将世界坐标的3D模型对应的位置换成NGUI上的位置；
	/// <param name="go"> 世界坐标的物体</param>
	/// <param name="cameraName"> 摄像头的名称如果没有写相机名称就是主camera</param>
	public Vector3 PositionWorldToUIScrenn(GameObject go, string cameraName)
	{
		Camera worldCamera = null;

		// cameraName must not be null; an empty string selects Camera.main.
		if (cameraName.Length > 0) {
			GameObject targetCameraObj = GameObject.Find (cameraName);
			if (targetCameraObj == null) {
				return Vector3.zero;
			}
			worldCamera = targetCameraObj.GetComponent<Camera> ();
		} else {
			worldCamera = Camera.main;
		}

		if (go != null && worldCamera != null) {
			Vector3 targetPos = worldCamera.WorldToScreenPoint (go.transform.position);
			// The screen point's z is the depth from the world camera, which the UI camera uses
			// here before z is set to 0 to put the point on the UI plane.
			targetPos = uiCamera.ScreenToWorldPoint (targetPos);
			targetPos.z = 0;
			return targetPos;
		}

		return Vector3.zero;
	}
}
