// Stand-in for the Unity engine (namespace UnityEngine). Not Unity: only the members these scripts call, and
// `Engine`, the frame loop and scene list that the host drives in Unity's place (Start/Update, coroutines in
// game time, Instantiate, scene loads keeping DontDestroyOnLoad objects). Prints one line for each log, URL,
// quit and scene load, so a run can be read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_DontDestroy;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public static T Instantiate<T> (T original) where T : Object
		{
			return Engine.Clone (original);
		}

		/// <summary>
		/// Destroys at once here: the object compares equal to null and OnDestroy has run before
		/// this returns, unlike Unity, which puts destruction off until after the current Update
		/// loop.
		/// </summary>
		public static void Destroy (Object obj)
		{
			Engine.Destroy (obj);
		}

		[Obsolete ("use Object.Destroy")]
		public static void DestroyObject (Object obj)
		{
			Engine.Destroy (obj);
		}

		public static void DontDestroyOnLoad (Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null)
				go.transform.Root ().gameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType (Type type)
		{
			Object[] found = FindObjectsOfType (type);
			return found.Length > 0 ? found [0] : null;
		}

		public static Object[] FindObjectsOfType (Type type)
		{
			List<Object> found = new List<Object> ();
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (type.IsInstanceOfType (c))
							found.Add (c);
			return found.ToArray ();
		}

		internal Object ShallowCopy ()
		{
			return (Object)MemberwiseClone ();
		}

		public static bool operator == (Object x, Object y)
		{
			bool xNull = (object)x == null || x.m_Destroyed;
			bool yNull = (object)y == null || y.m_Destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals (x, y);
		}

		public static bool operator != (Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals (object other)
		{
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		public override string ToString ()
		{
			return name + " (" + GetType ().FullName + ")";
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component> ();
		bool m_Active = true;

		public GameObject () : this ("New Game Object")
		{
		}

		public GameObject (string _Name)
		{
			name = _Name;
			AddComponent<Transform> ();
			Engine.Objects.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)m_Components [0]; } }
		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy
		{
			get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool _Value)
		{
			m_Active = _Value;
		}

		public T GetComponent<T> ()
		{
			foreach (Component c in m_Components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T> ()
		{
			List<T> found = new List<T> ();
			foreach (Component c in m_Components)
				if (c is T)
					found.Add ((T)(object)c);
			return found.ToArray ();
		}

		public Component GetComponent (string _Type)
		{
			foreach (Component c in m_Components)
				if (c.GetType ().Name == _Type)
					return c;
			return null;
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent (typeof(T));
		}

		public Component AddComponent (Type _Type)
		{
			foreach (RequireComponent r in _Type.GetCustomAttributes (typeof(RequireComponent), true))
				if (GetComponent (r.m_Type.Name) == null)
					AddComponent (r.m_Type);
			// No Awake or OnEnable is ever called here, unlike Unity, which calls Awake on a
			// component added to an active object; Engine calls only Start, Update and OnDestroy.
			Component c = (Component)Activator.CreateInstance (_Type, true);
			c.m_GameObject = this;
			c.name = name;
			m_Components.Add (c);
			return c;
		}

		/// <summary>
		/// The name is compared whole, so a path such as "Parent/Child" finds nothing here, unlike
		/// Unity, which follows such a path through the hierarchy.
		/// </summary>
		public static GameObject Find (string _Name)
		{
			foreach (GameObject go in Engine.Objects)
				if (go.name == _Name && go.activeInHierarchy)
					return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { base.name = value; } }

		public T GetComponent<T> ()
		{
			return m_GameObject.GetComponent<T> ();
		}

		public Component GetComponent (string _Type)
		{
			return m_GameObject.GetComponent (_Type);
		}
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform> ();
		Vector3 m_LocalPosition;

		public Transform parent { get { return m_Parent; } }
		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		/// <summary>
		/// Starts as (0, 0, 0) here, unlike Unity, where a new object's scale is (1, 1, 1).
		/// </summary>
		public Vector3 localScale { get; set; }

		public Vector3 position
		{
			// Only adds up local positions, unlike Unity, which also applies each parent's
			// rotation and scale: a parent at (2, 0, 0) with scale 2 and a child at local (1, 0,
			// 0) give (3, 0, 0) here and (4, 0, 0) in Unity.
			get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
			set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
		}

		/// <summary>
		/// Keeps localPosition, so the world position shifts with the new parent, unlike Unity's
		/// SetParent, which by default keeps the world position.
		/// </summary>
		public void SetParent (Transform _Parent)
		{
			if (m_Parent != null)
				m_Parent.m_Children.Remove (this);
			m_Parent = _Parent;
			if (_Parent != null)
				_Parent.m_Children.Add (this);
		}

		internal Transform Root ()
		{
			return m_Parent == null ? this : m_Parent.Root ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;

		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;

		public Coroutine StartCoroutine (IEnumerator _Routine)
		{
			return Engine.StartCoroutine (this, _Routine);
		}

		public void StopCoroutine (Coroutine _Routine)
		{
			_Routine.m_Done = true;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal float m_ResumeAt;
		internal Coroutine m_WaitCoroutine;
		internal int m_Frame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds (float _Seconds)
		{
			m_Seconds = _Seconds;
		}
	}

	/// <summary>The frame loop, the scene list and the output that the host drives in Unity's place.</summary>
	public static class Engine
	{
		public static readonly List<GameObject> Objects = new List<GameObject> ();
		/// <summary>Scene builders by name; a name not here is not in the build.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action> ();
		/// <summary>Every line printed, in order.</summary>
		public static readonly List<string> Log = new List<string> ();
		public static TextWriter Output = Console.Out;
		public static string SceneName;
		public static bool QuitRequested;

		static readonly List<Coroutine> s_Coroutines = new List<Coroutine> ();
		static string s_PendingScene;
		static int s_Frame;
		internal static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode> ();

		public static float FrameTime
		{
			get { return 1.0f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
		}

		public static void Print (string _Line)
		{
			Log.Add (_Line);
			if (Output != null)
				Output.WriteLine (_Line);
		}

		/// <summary>Drops every object, coroutine and pending input, as when the program starts again.</summary>
		public static void Reset ()
		{
			foreach (GameObject go in Objects) {
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
			}
			Objects.Clear ();
			s_Coroutines.Clear ();
			KeysUp.Clear ();
			s_PendingScene = null;
			SceneName = null;
			QuitRequested = false;
			Time.time = 0;
			Application.targetFrameRate = 0;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Unload ();
		}

		public static void PressKey (KeyCode _Key)
		{
			KeysUp.Add (_Key);
		}

		public static void LoadScene (string _Name)
		{
			s_PendingScene = _Name;
		}

		/// <summary>Runs frames until that much game time has passed.</summary>
		public static void Run (float _Seconds)
		{
			float end = Time.time + _Seconds - FrameTime * 0.5f;
			do {
				Tick ();
			} while (Time.time < end && !QuitRequested);
		}

		/// <summary>One frame: Start for new behaviours, Update, coroutines, then a pending scene load.</summary>
		public static void Tick ()
		{
			Time.deltaTime = FrameTime;
			Time.time += Time.deltaTime;
			s_Frame++;
			foreach (MonoBehaviour b in ActiveBehaviours ())
				if (!b.m_Started) {
					b.m_Started = true;
					Call (b, "Start");
				}
			foreach (MonoBehaviour b in ActiveBehaviours ())
				if (b.m_Started && !b.m_Destroyed)
					Call (b, "Update");
			foreach (Coroutine c in s_Coroutines.ToArray ()) {
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)
					c.m_Done = true;
				else if (c.m_Done || c.m_Frame == s_Frame || c.m_WaitCoroutine != null && !c.m_WaitCoroutine.m_Done || Time.time < c.m_ResumeAt)
					continue;
				else
					Step (c);
			}
			s_Coroutines.RemoveAll (delegate(Coroutine c) { return c.m_Done; });
			KeysUp.Clear ();
			if (s_PendingScene != null) {
				string next = s_PendingScene;
				s_PendingScene = null;
				SwitchScene (next);
			}
		}

		/// <summary>Replaces the scene's objects (but those kept on load) with the named scene's.</summary>
		public static void SwitchScene (string _Name)
		{
			Print ("LoadScene " + _Name);
			if (!Scenes.ContainsKey (_Name)) {
				Print ("Scene '" + _Name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in Objects.ToArray ())
				if (go.transform.parent == null && !go.m_DontDestroy)
					Destroy (go);
			SceneName = _Name;
			Scenes [_Name] ();
		}

		static List<MonoBehaviour> ActiveBehaviours ()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour> ();
			foreach (GameObject go in Objects.ToArray ())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled)
							list.Add ((MonoBehaviour)c);
			return list;
		}

		static void Call (Component _Target, string _Message)
		{
			for (Type t = _Target.GetType (); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod (_Message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) {
					try {
						m.Invoke (_Target, null);
					} catch (TargetInvocationException e) {
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
					}
					return;
				}
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour _Owner, IEnumerator _Routine)
		{
			Coroutine c = new Coroutine ();
			c.m_Owner = _Owner;
			c.m_Routine = _Routine;
			s_Coroutines.Add (c);
			Step (c);
			return c;
		}

		static void Step (Coroutine c)
		{
			c.m_WaitCoroutine = null;
			c.m_Frame = s_Frame;
			if (!c.m_Routine.MoveNext ()) {
				c.m_Done = true;
				return;
			}
			object current = c.m_Routine.Current;
			c.m_ResumeAt = Time.time;
			if (current is WaitForSeconds)
				c.m_ResumeAt = Time.time + ((WaitForSeconds)current).m_Seconds;
			else if (current is Coroutine)
				c.m_WaitCoroutine = (Coroutine)current;
			else if (current is WWW)
				((WWW)current).Complete ();
		}

		internal static void Destroy (Object _Obj)
		{
			if ((object)_Obj == null || _Obj.m_Destroyed)
				return;
			GameObject go = _Obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.m_Children.ToArray ())
					Destroy (child.gameObject);
				go.transform.SetParent (null);
				Objects.Remove (go);
				foreach (Component c in go.m_Components) {
					Call (c, "OnDestroy");
					c.m_Destroyed = true;
				}
			} else if (_Obj is Component) {
				Call ((Component)_Obj, "OnDestroy");
				((Component)_Obj).gameObject.m_Components.Remove ((Component)_Obj);
			}
			_Obj.m_Destroyed = true;
		}

		internal static T Clone<T> (T _Original) where T : Object
		{
			GameObject source = _Original is Component ? ((Component)(Object)_Original).gameObject : _Original as GameObject;
			if (source == null)
				return (T)_Original.ShallowCopy ();
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			GameObject copy = CloneTree (source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component && !(pair.Value is Transform))
					Remap (pair.Value, map);
			return (T)map [_Original];
		}

		static GameObject CloneTree (GameObject _Source, Transform _Parent, Dictionary<Object, Object> _Map)
		{
			GameObject go = new GameObject (_Source.name);
			go.SetActive (_Source.activeSelf);
			go.transform.localPosition = _Source.transform.localPosition;
			go.transform.localScale = _Source.transform.localScale;
			go.transform.SetParent (_Parent);
			_Map [_Source] = go;
			_Map [_Source.transform] = go.transform;
			foreach (Component c in _Source.m_Components) {
				if (c is Transform)
					continue;
				// Every field, private ones included, is copied from the original here, unlike
				// Unity's Instantiate, which copies only serialized fields.
				Component cc = (Component)c.ShallowCopy ();
				cc.m_GameObject = go;
				if (cc is MonoBehaviour)
					((MonoBehaviour)cc).m_Started = false;
				go.m_Components.Add (cc);
				_Map [c] = cc;
			}
			foreach (Transform child in _Source.transform.m_Children)
				CloneTree (child.gameObject, go.transform, _Map);
			return go;
		}

		static void Remap (Object _Copy, Dictionary<Object, Object> _Map)
		{
			for (Type t = _Copy.GetType (); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue (_Copy);
					if (value is Object && _Map.ContainsKey ((Object)value))
						f.SetValue (_Copy, _Map [(Object)value]);
					else if (value is Array) {
						Array array = (Array)((Array)value).Clone ();
						if (array.Rank == 1)
							for (int i = 0; i < array.Length; i++)
								if (array.GetValue (i) is Object && _Map.ContainsKey ((Object)array.GetValue (i)))
									array.SetValue (_Map [(Object)array.GetValue (i)], i);
						f.SetValue (_Copy, array);
					} else if (value is IList && value.GetType ().IsGenericType) {
						IList list = (IList)Activator.CreateInstance (value.GetType ());
						foreach (object item in (IList)value)
							list.Add (item is Object && _Map.ContainsKey ((Object)item) ? _Map [(Object)item] : item);
						f.SetValue (_Copy, list);
					}
				}
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type;

		public RequireComponent (Type _Type)
		{
			m_Type = _Type;
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2 (float _X, float _Y)
		{
			x = _X;
			y = _Y;
		}

		public override string ToString ()
		{
			return "(" + x + ", " + y + ")";
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float _X, float _Y, float _Z)
		{
			x = _X;
			y = _Y;
			z = _Z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float _R, float _G, float _B, float _A)
		{
			r = _R;
			g = _G;
			b = _B;
			a = _A;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float _X, float _Y, float _Width, float _Height)
		{
			x = _X;
			y = _Y;
			width = _Width;
			height = _Height;
		}
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode { get; set; }
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	/// <summary>Keeps the image's bytes as they were loaded; reads the size of a PNG.</summary>
	public class Texture2D : Texture
	{
		byte[] m_Bytes = new byte[0];

		public Texture2D (int _Width, int _Height)
		{
			width = _Width;
			height = _Height;
		}

		/// <summary>
		/// Always returns true and reads a size only from PNG data, other data keeping the
		/// constructor's size, unlike Unity, which decodes the image and returns false for data it
		/// can't read.
		/// </summary>
		public bool LoadImage (byte[] _Data)
		{
			m_Bytes = _Data;
			if (_Data.Length >= 24 && _Data [1] == 'P' && _Data [2] == 'N' && _Data [3] == 'G') {
				width = _Data [16] << 24 | _Data [17] << 16 | _Data [18] << 8 | _Data [19];
				height = _Data [20] << 24 | _Data [21] << 16 | _Data [22] << 8 | _Data [23];
			}
			return true;
		}

		/// <summary>
		/// Returns the bytes last given to LoadImage, or an empty array, instead of encoding the
		/// pixels as Unity does.
		/// </summary>
		public byte[] EncodeToPNG ()
		{
			return m_Bytes;
		}
	}

	public class Sprite : Object
	{
		/// <summary>
		/// Ignores every argument and returns an empty sprite, unlike Unity, which builds one from
		/// that part of the texture.
		/// </summary>
		public static Sprite Create (Texture2D _Texture, Rect _Rect, Vector2 _Pivot, float _PixelsPerUnit)
		{
			return new Sprite ();
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	/// <summary>A sound placeholder: it has a length and nothing to play.</summary>
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }

		/// <summary>
		/// Plays nothing here, unlike Unity, and leaves isPlaying unchanged.
		/// </summary>
		public void PlayOneShot (AudioClip _Clip)
		{
		}

		public void Play ()
		{
			// isPlaying then stays true until Stop or Pause, unlike Unity, where it turns false
			// when a clip that doesn't loop ends.
			m_Playing = true;
		}

		public void Stop ()
		{
			m_Playing = false;
		}

		public void Pause ()
		{
			m_Playing = false;
		}
	}

	public class Camera : Behaviour
	{
		public float aspect { get; set; }
	}

	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class Animator : Behaviour
	{
		public string LastTrigger { get; private set; }

		public void SetTrigger (string _Name)
		{
			LastTrigger = _Name;
			Engine.Print ("Animator " + name + " " + _Name);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Random
	{
		static System.Random s_Random = new System.Random ();

		public static void InitState (int _Seed)
		{
			s_Random = new System.Random (_Seed);
		}

		public static int Range (int _Min, int _Max)
		{
			return _Max <= _Min ? _Min : s_Random.Next (_Min, _Max);
		}

		public static float Range (float _Min, float _Max)
		{
			return _Min + (float)s_Random.NextDouble () * (_Max - _Min);
		}
	}

	public static class Debug
	{
		public static void Log (object _Message)
		{
			Engine.Print ("Debug.Log " + _Message);
		}

		public static void LogWarning (object _Message)
		{
			Engine.Print ("Debug.LogWarning " + _Message);
		}

		public static void LogError (object _Message)
		{
			Engine.Print ("Debug.LogError " + _Message);
		}
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		static string s_PersistentDataPath = Path.Combine (Path.GetTempPath (), "slots-player");

		/// <summary>
		/// Starts at 0 here, unlike Unity, whose default is -1; Engine.FrameTime treats 0 or less
		/// as 30 frames a second.
		/// </summary>
		public static int targetFrameRate { get; set; }
		public static string productName = "Slots";
		public static string bundleIdentifier = "com.example.slots";
		public static string version = "1.0";
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static string persistentDataPath
		{
			get {
				Directory.CreateDirectory (s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		public static void OpenURL (string _Url)
		{
			Engine.Print ("Application.OpenURL " + _Url);
		}

		public static void Quit ()
		{
			// Only sets QuitRequested, which ends Engine.Run after the current frame, unlike
			// Unity's player, which quits.
			Engine.Print ("Application.Quit");
			Engine.QuitRequested = true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = "device-" + Environment.MachineName.ToLowerInvariant ();
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		public static bool GetKeyUp (KeyCode _Key)
		{
			return Engine.KeysUp.Contains (_Key);
		}
	}

	/// <summary>A form posted as application/x-www-form-urlencoded.</summary>
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>> ();

		public void AddField (string _Name, string _Value)
		{
			m_Fields.Add (new KeyValuePair<string, string> (_Name, _Value));
		}

		public void AddField (string _Name, int _Value)
		{
			AddField (_Name, _Value.ToString ());
		}
	}

	/// <summary>A real HTTP request (GET, or POST with a form); the coroutine that yields it waits until it is done.</summary>
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds (20) };
		readonly Task<HttpResponseMessage> m_Request;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		bool m_Completed;

		public WWW (string _Url)
		{
			m_Request = Send (delegate { return s_Client.GetAsync (_Url); });
		}

		public WWW (string _Url, WWWForm _Form)
		{
			m_Request = Send (delegate { return s_Client.PostAsync (_Url, new FormUrlEncodedContent (_Form.m_Fields)); });
		}

		static Task<HttpResponseMessage> Send (Func<Task<HttpResponseMessage>> _Request)
		{
			try {
				return _Request ();
			} catch (Exception e) {
				return Task.FromException<HttpResponseMessage> (e);
			}
		}

		/// <summary>
		/// Blocks the thread until the response arrives, so a coroutine yielding this resumes the
		/// next frame with no game time spent waiting, unlike Unity, where frames go on while the
		/// request runs.
		/// </summary>
		internal void Complete ()
		{
			if (m_Completed)
				return;
			m_Completed = true;
			try {
				HttpResponseMessage response = m_Request.GetAwaiter ().GetResult ();
				m_Bytes = response.Content.ReadAsByteArrayAsync ().GetAwaiter ().GetResult ();
				if (!response.IsSuccessStatusCode)
					m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				m_Error = e.GetBaseException ().Message;
			}
		}

		public string error { get { Complete (); return m_Error; } }
		public string text { get { Complete (); return System.Text.Encoding.UTF8.GetString (m_Bytes); } }

		public void LoadImageIntoTexture (Texture2D _Texture)
		{
			Complete ();
			if (m_Error == null)
				_Texture.LoadImage (m_Bytes);
		}

		public void Dispose ()
		{
		}
	}
}
