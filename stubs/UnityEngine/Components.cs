// Stand-in for the Unity engine's built-in components: cameras that project for real, colliders and
// Physics ray tests, NavMesh on the ground plane y = 0 with agents walking straight, Animator (stored
// parameters and state), legacy Animation (clips played for their length, events called at the end),
// and renderers, particles, audio and GUI that keep their values and draw or play nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Built-in components the engine advances each frame after Update.</summary>
	internal interface ITicker { void Tick(float dt); }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor = Color.black;

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.tag == "MainCamera") return c;
				return null;
			}
		}
		/// <summary>
		/// Returns main at any time in this stub, whereas in Unity current is the camera rendering
		/// at that moment and is usually null outside rendering callbacks.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> l = new List<Camera>();
				foreach (GameObject go in Engine.AllSceneObjects())
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.isActiveAndEnabled) l.Add(c);
				}
				return l.ToArray();
			}
		}
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public float aspect { get { return pixelRect.height == 0 ? 1f : pixelRect.width / pixelRect.height; } }

		float HalfHeight(float depthFromCamera)
		{
			return orthographic ? orthographicSize : depthFromCamera * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(q.z), w = h * aspect;
			return new Vector3(0.5f + q.x / (2f * w), 0.5f + q.y / (2f * h), q.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z), w = h * aspect;
			Vector3 q = new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * q;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d; Vector3 n;
			if (!Intersect(ray, out d, out n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		/// <summary>
		/// A ray that starts inside the box counts as a hit at distance 0 in this stub, whereas
		/// Unity's raycasts do not detect a collider that contains the ray's origin.
		/// </summary>
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - center;
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float half = size[i] * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -half || o[i] > half) { distance = 0f; normal = Vector3.zero; return false; }
					continue;
				}
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Mathf.Min(tmax, t2);
			}
			distance = tmin < 0f ? 0f : tmin;
			Vector3 ln = Vector3.zero;
			if (axis >= 0) ln[axis] = d[axis] > 0 ? -1f : 1f;
			normal = t.TransformDirection(ln);
			return tmax >= Mathf.Max(tmin, 0f);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		/// <summary>
		/// A ray that starts inside the sphere counts as a hit at distance 0 in this stub, whereas
		/// Unity's raycasts do not report a collider that contains the ray's origin.
		/// </summary>
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.TransformPoint(center);
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
			distance = 0f; normal = Vector3.zero;
			if (disc < 0f) return false;
			float sq = Mathf.Sqrt(disc), t0 = -b - sq, t1 = -b + sq;
			if (t1 < 0f) return false;
			distance = t0 >= 0f ? t0 : 0f;
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	public class Collider2D : Behaviour { }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					RaycastHit h;
					if (c.enabled && c.Raycast(ray, out h, distance)) hits.Add(h);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, distance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, DefaultRaycastLayers); }
	}

	public struct NavMeshHit
	{
		public Vector3 position, normal;
		public float distance;
		public int mask;
		public bool hit;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		/// <summary>The stand-in's walkable surface is the ground plane y = 0.</summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			float d = Mathf.Abs(sourcePosition.y);
			hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z), normal = Vector3.up, distance = d, mask = 1, hit = d <= maxDistance };
			return hit.hit;
		}
	}

	/// <summary>Walks in a straight line toward its destination at its speed each frame.</summary>
	public class NavMeshAgent : Behaviour, ITicker
	{
		public float speed = 3.5f, acceleration = 8f, angularSpeed = 120f, stoppingDistance, radius = 0.5f, height = 2f;
		public int avoidancePriority = 50, walkableMask = -1, areaMask = -1;
		public bool updateRotation = true, updatePosition = true;
		Vector3 dest;
		bool hasDest, stopped;
		public Vector3 velocity { get; set; }
		public Vector3 destination { get { return hasDest ? dest : transform.position; } set { SetDestination(value); } }
		/// <summary>
		/// Always returns true and searches for no path, whereas Unity returns false when the
		/// destination cannot be requested.
		/// </summary>
		public bool SetDestination(Vector3 target) { dest = target; hasDest = true; return true; }
		public bool isStopped { get { return stopped; } set { stopped = value; } }
		public void Stop() { stopped = true; velocity = Vector3.zero; }
		public void Stop(bool stopUpdates) { Stop(); }
		public void Resume() { stopped = false; }
		public void Move(Vector3 offset) { transform.position += offset; }
		/// <summary>
		/// acceleration, angularSpeed, radius and avoidance are ignored, unlike in Unity: the agent
		/// moves at full speed from the first frame, turns at once to face its target, follows no
		/// path and passes through other agents.
		/// </summary>
		void ITicker.Tick(float dt)
		{
			if (!hasDest || stopped || !updatePosition || dt <= 0f) { velocity = Vector3.zero; return; }
			Vector3 pos = transform.position, to = dest - pos;
			if (to.magnitude <= Mathf.Max(stoppingDistance, 1e-4f)) { velocity = Vector3.zero; return; }
			Vector3 next = Vector3.MoveTowards(pos, dest, speed * dt);
			velocity = (next - pos) / dt;
			if (updateRotation && new Vector3(to.x, 0, to.z).sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
			transform.position = next;
		}
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		public bool enabled = true;
		public int lightmapIndex = -1;
		/// <summary>
		/// Always has zero size at the transform's position, whereas Unity's bounds is the
		/// world-space box around the rendered mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
		public Material material
		{
			// Returns the shared material itself and creates one only when none is set, so edits
			// reach every user of that material; Unity's getter gives this renderer its own copy
			// of the shared material on first access.
			get { if (mats.Length == 0 || mats[0] == null) sharedMaterial = new Material(Shader.Find("Diffuse")); return mats[0]; }
			set { sharedMaterial = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
		/// <summary>
		/// Only the array is copied and the same shared materials come back, whereas Unity's
		/// materials getter hands out per-renderer copies.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white;
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public float playbackSpeed = 1f, startSize = 1f, startSpeed = 5f, duration = 5f, time;
		public bool loop = true, playOnAwake = true;
		public Color startColor = Color.white;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; if (withChildren) foreach (ParticleSystem p in Children()) p.playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (ParticleSystem p in Children()) p.playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		/// <summary>
		/// Reports only the playing flag, whereas in Unity IsAlive stays true after Stop until the
		/// remaining particles have died.
		/// </summary>
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }
		ParticleSystem[] Children() { return gameObject.GetComponentsInChildren<ParticleSystem>(true); }
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, time;
		public bool loop, playOnAwake = true;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		bool playing;
		public bool isPlaying { get { return playing; } }
		/// <summary>
		/// isPlaying stays true until Stop or Pause even after a non-looping clip would have ended,
		/// whereas Unity clears it when the clip finishes; the delay overload below ignores its
		/// delay.
		/// </summary>
		public void Play() { playing = clip != null; }
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime, length, speed;
		public int nameHash, shortNameHash, fullPathHash, tagHash;
		public bool loop;
		public bool IsName(string n) { return name == n || (name != null && name.EndsWith("." + n)); }
	}

	/// <summary>Stores its parameters and the state last played.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		string state = "";
		float playedAt;
		public float speed = 1f;
		/// <summary>
		/// Always 1 in this stub, and every layer argument below is ignored.
		/// </summary>
		public int layerCount { get { return 1; } }
		public static int StringToHash(string name) { unchecked { int h = 0; foreach (char c in name) h = h * 31 + c; return h; } }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		/// <summary>
		/// The normalizedTime argument is ignored, so the state always restarts from 0, whereas
		/// Unity starts it at the given point.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; playedAt = Time.time; }
		/// <summary>
		/// Switches state at once with transitionDuration ignored, so IsInTransition is always
		/// false, whereas Unity blends over that duration.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName); }
		public void Stop() { state = ""; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			// normalizedTime is seconds since Play times speed, with length fixed at 1, so it
			// passes 1 after one second for any state, whereas Unity divides by the state's real
			// length.
			return new AnimatorStateInfo { name = state, nameHash = StringToHash(state), shortNameHash = StringToHash(state), fullPathHash = StringToHash(state), normalizedTime = (Time.time - playedAt) * speed, length = 1f, speed = speed };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return new AnimatorStateInfo { name = "" }; }
		public bool IsInTransition(int layer) { return false; }
		public void SetLayerWeight(int layer, float weight) { layerWeights[layer] = weight; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		public bool legacy = true;
		/// <summary>Stand-in: the function its event calls at the clip's end (the prefab's Clip event).</summary>
		public string eventFunction;
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time, speed = 1f, weight = 1f;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	/// <summary>Legacy animation: plays clips by name for their length and calls their events at the end.</summary>
	public class Animation : Behaviour, IEnumerable, ITicker
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public void AddClip(AnimationClip c, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = c, name = newName, wrapMode = c.wrapMode });
			if (clip == null) clip = c;
		}
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		/// <summary>
		/// mode is ignored and every state is stopped, not only those on the same layer as Unity
		/// does for PlayMode.StopSameLayer.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState st = this[animation];
			if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState s in states) s.enabled = false;
			st.enabled = true; st.time = 0f;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		/// <summary>
		/// Does nothing, whereas Unity applies the pose of the current states.
		/// </summary>
		public void Sample() { }

		void ITicker.Tick(float dt)
		{
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.time < s.length) continue;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong) s.time -= s.length;
				else if (mode == WrapMode.ClampForever) s.time = s.length;
				else { s.enabled = false; s.time = 0f; }
				if (s.clip.eventFunction != null) gameObject.SendMessage(s.clip.eventFunction, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public bool wordWrap;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; wordWrap = other.wordWrap; font = other.font; normal = new GUIStyleState { textColor = other.normal.textColor }; }
	}
	public class GUISkin : Object { public Font font; public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(); }

	/// <summary>Draws nothing; a label writes its text to the log when the text at its place changes.</summary>
	public static class GUI
	{
		static readonly Dictionary<Rect, string> shown = new Dictionary<Rect, string>();
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white, backgroundColor = Color.white;
		public static int depth;
		public static bool enabled = true;
		public static void Label(Rect position, string text) { Label(position, text, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style)
		{
			string last;
			if (shown.TryGetValue(position, out last) && last == text) return;
			shown[position] = text;
			Debug.Log("GUI.Label: " + text);
		}
		public static void Box(Rect position, string text) { }
	}
}
