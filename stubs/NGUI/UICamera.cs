// Stand-in for NGUI (the UI library): UICamera, the component on a camera that turns input into UI
// events. Raycast finds the widget collider under a screen point; the first active UICamera reads
// the stand-in Input's mouse button 0 and touches each frame and sends the objects NGUI's messages:
// OnPress(bool), OnClick(), OnDragStart(), OnDrag(Vector2 delta), OnDragOver/OnDragOut(GameObject
// dragged) and OnDragEnd(), with currentTouch set while they run.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>The state of one pointer (the mouse or a finger).</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject last;
		public bool dragStarted;
	}

	public static List<UICamera> list = new List<UICamera>();

	/// <summary>The camera of the latest raycast hit or of the event being handled.</summary>
	public static Camera currentCamera;
	/// <summary>The pointer whose event is being sent; null outside event handling.</summary>
	public static MouseOrTouch currentTouch;
	/// <summary>The UI object under the pointer as of the latest raycast; null when none.</summary>
	public static GameObject hoveredObject;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static RaycastHit lastHit;

	public int eventReceiverMask = -1;
	public bool useMouse = true;
	public bool useTouch = true;
	public float mouseDragThreshold = 4f;
	public float touchDragThreshold = 40f;

	static readonly MouseOrTouch mouse = new MouseOrTouch();
	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	/// <summary>The UICamera that processes input: the first enabled one.</summary>
	static UICamera eventHandler
	{
		get
		{
			foreach (UICamera c in list) if (c != null && c.isActiveAndEnabled) return c;
			return null;
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
		list.Sort((a, b) => b.cachedCamera.depth.CompareTo(a.cachedCamera.depth));
	}

	void OnDisable()
	{
		list.Remove(this);
		if (currentCamera == cachedCamera) currentCamera = null;
	}

	/// <summary>
	/// Casts a ray from the screen point through each UI camera (highest depth first) against the
	/// colliders on its event layers. On a hit, the object with the deepest widget becomes
	/// hoveredObject and the camera currentCamera, and the hit point is kept in lastWorldPosition.
	/// </summary>
	public static bool Raycast(Vector3 inPos)
	{
		foreach (UICamera uc in list.ToArray())
		{
			if (uc == null || !uc.isActiveAndEnabled) continue;
			Camera cam = uc.cachedCamera;
			if (cam == null || !cam.enabled) continue;
			if (!cam.pixelRect.Contains(new Vector2(inPos.x, inPos.y))) continue;
			Ray ray = cam.ScreenPointToRay(inPos);
			RaycastHit[] hits = Physics.RaycastAll(ray, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask & uc.eventReceiverMask);
			if (hits.Length == 0) continue;
			int best = 0, bestDepth = int.MinValue;
			for (int i = 0; i < hits.Length; ++i)
			{
				UIWidget w = hits[i].collider.GetComponent<UIWidget>();
				int d = w != null ? w.depth : int.MinValue + 1;
				if (d > bestDepth) { best = i; bestDepth = d; }
			}
			lastHit = hits[best];
			lastWorldPosition = lastHit.point;
			hoveredObject = lastHit.collider.gameObject;
			currentCamera = cam;
			return true;
		}
		hoveredObject = null;
		return false;
	}

	void Update()
	{
		if (eventHandler != this) return;
		currentCamera = cachedCamera;
		if (useTouch && Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch t = Input.GetTouch(i);
				MouseOrTouch mt;
				if (!touches.TryGetValue(t.fingerId, out mt)) touches[t.fingerId] = mt = new MouseOrTouch();
				bool ended = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
				ProcessPointer(mt, t.position, t.phase == TouchPhase.Began, ended, touchDragThreshold);
				if (ended) touches.Remove(t.fingerId);
			}
		}
		else if (useMouse)
		{
			ProcessPointer(mouse, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), mouseDragThreshold);
		}
	}

	static void ProcessPointer(MouseOrTouch t, Vector2 pos, bool down, bool up, float dragThreshold)
	{
		t.lastPos = down ? pos : t.pos;
		t.pos = pos;
		t.delta = pos - t.lastPos;
		t.current = Raycast(pos) ? hoveredObject : null;
		currentTouch = t;

		if (down)
		{
			t.pressed = t.current;
			t.last = t.current;
			t.dragStarted = false;
			t.totalDelta = Vector2.zero;
			Notify(t.pressed, "OnPress", true);
		}
		else if (t.pressed != null && t.delta != Vector2.zero)
		{
			t.totalDelta += t.delta;
			if (!t.dragStarted && t.totalDelta.magnitude > dragThreshold)
			{
				t.dragStarted = true;
				Notify(t.pressed, "OnDragStart", null);
			}
			if (t.dragStarted)
			{
				if (t.last != t.current)
				{
					Notify(t.last, "OnDragOut", t.pressed);
					Notify(t.current, "OnDragOver", t.pressed);
					t.last = t.current;
				}
				Notify(t.pressed, "OnDrag", t.delta);
			}
		}

		if (up && t.pressed != null)
		{
			GameObject pressed = t.pressed;
			Notify(pressed, "OnPress", false);
			if (t.dragStarted) Notify(pressed, "OnDragEnd", null);
			else if (t.current == pressed) Notify(pressed, "OnClick", null);
			t.pressed = null;
			t.last = null;
			t.dragStarted = false;
		}
		currentTouch = null;
	}

	/// <summary>Sends the message to an active object (no receiver needed).</summary>
	static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
