// Stand-in for Unity's engine (UnityEngine): the engine's own components, plain: cameras, renderers,
// animation, audio, particles, colliders and rigidbodies keep the state the scripts set and read back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds the state of the built-in components, with nothing drawn, heard or simulated.
	/// Animation, AudioSource and ParticleSystem advance their time by Time.deltaTime in Tick and
	/// stop playing when that time runs out. EngineCopyFrom copies each component's settings when
	/// an object is cloned.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float aspect
		{
			get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// The enabled camera tagged MainCamera. When the loaded scene has none, the stand-in adds the
		// "Main Camera" that such a scene holds.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
						return c;
				}
				if (Engine.s_loadedLevel < 0)
					return null;
				GameObject cam = new GameObject("Main Camera");
				cam.tag = "MainCamera";
				return cam.AddComponent<Camera>();
			}
		}

		public void Render()
		{
		}

		// Viewport (0..1) <-> world, from the camera's transform and projection.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			if (orthographic)
			{
				float h = orthographicSize;
				float w = h * aspect;
				return new Vector3((local.x / w + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
			}
			float z = local.z;
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(z) < 1E-06f)
				z = 1E-06f;
			return new Vector3((local.x / (z * t * aspect) + 1f) * 0.5f, (local.y / (z * t) + 1f) * 0.5f, z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local;
			if (orthographic)
			{
				float h = orthographicSize;
				float w = h * aspect;
				local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
			}
			else
			{
				float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				local = new Vector3((position.x * 2f - 1f) * position.z * t * aspect, (position.y * 2f - 1f) * position.z * t, position.z);
			}
			return transform.TransformPoint(local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return ViewportToWorldPoint(new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = pixelRect;
			float vx = r.width > 0f ? (position.x - r.x) / r.width : 0f;
			float vy = r.height > 0f ? (position.y - r.y) / r.height : 0f;
			Vector3 near = ViewportToWorldPoint(new Vector3(vx, vy, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(vx, vy, nearClipPlane + 1f));
			return new Ray(orthographic ? near : transform.position, far - near);
		}
	}

	public class Renderer : Component
	{
		private Material[] m_materials = new Material[] { new Material() };
		private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material material
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set
			{
				if (m_materials.Length == 0)
					m_materials = new Material[1];
				m_materials[0] = value;
			}
		}

		public Material sharedMaterial
		{
			// Gives the same object as material, whereas Unity's material getter makes the
			// renderer its own copy of the shared one.
			get { return material; }
			set { material = value; }
		}

		public Material[] materials
		{
			// Hands out the renderer's own array, so setting an element changes the renderer at
			// once, whereas Unity returns a copy that takes effect only when assigned back.
			get { return m_materials; }
			set { m_materials = value ?? new Material[0]; }
		}

		public Bounds bounds
		{
			// A box at the object's position sized by its scale, not the extent of the mesh as in
			// Unity.
			get { return new Bounds(transform.position, transform.lossyScale); }
		}

		internal override void EngineCopyFrom(Component source)
		{
			Renderer r = (Renderer)source;
			m_enabled = r.m_enabled;
			m_materials = (Material[])r.m_materials.Clone();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		private Mesh m_mesh;

		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
					m_mesh = new Mesh();
				return m_mesh;
			}
			set { m_mesh = value; }
		}

		public Mesh sharedMesh
		{
			// Creates an empty mesh when none is set, whereas Unity gives null. It is also the
			// same object as mesh, which Unity copies for the filter.
			get { return mesh; }
			set { m_mesh = value; }
		}

		internal override void EngineCopyFrom(Component source)
		{
			m_mesh = ((MeshFilter)source).m_mesh;
		}
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public class AnimationClip : Object
	{
		private readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

		public float length { get; set; }
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }

		// Events fire as the clip's time passes theirs: a message to the animated object.
		public AnimationEvent[] events
		{
			get { return m_events.ToArray(); }
			set { m_events.Clear(); if (value != null) m_events.AddRange(value); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			m_events.Add(evt);
		}
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;
	}

	public class AnimationState
	{
		internal Animation m_animation;
		internal bool m_playing;

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get { return m_playing; } set { m_playing = value; } }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}
	}

	// Plays clips by name: a state plays for its clip's length (looping ones until stopped). With
	// playAutomatically set, the default clip plays on its own from the first frame the object is
	// active. The flag starts off here: the host's layouts stand for prefabs whose clips the code
	// plays.
	public class Animation : Behaviour, IEnumerable, ITicking
	{
		private readonly List<AnimationState> m_states = new List<AnimationState>();
		private bool m_autoPlayed;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		private AnimationState Find(string name)
		{
			foreach (AnimationState s in m_states)
			{
				if (s.name == name)
					return s;
			}
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
				return;
			AnimationState s = Find(newName);
			if (s == null)
			{
				s = new AnimationState { m_animation = this, name = newName };
				m_states.Add(s);
			}
			s.clip = clip;
			s.wrapMode = clip.wrapMode;
			if (this.clip == null)
				this.clip = clip;
		}

		public int GetClipCount()
		{
			return m_states.Count;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		public bool isPlaying
		{
			get { return m_states.Exists(s => s.m_playing); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.m_playing;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// Stops the other clips of its layer; the clip plays on from its time (set there to play
		// it backwards from its end).
		public bool Play(string animation)
		{
			AnimationState s = Find(animation);
			if (s == null)
				return false;
			foreach (AnimationState other in m_states)
			{
				if (other != s && other.layer == s.layer)
					other.m_playing = false;
			}
			s.m_playing = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.m_playing = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
			{
				s.m_playing = false;
				s.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states)
				s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
				s.time = 0f;
		}

		/// <summary>
		/// Poses nothing, since no animated values are kept, whereas Unity applies the states at
		/// their current times.
		/// </summary>
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return m_states.ToArray().GetEnumerator();
		}

		void ITicking.Tick()
		{
			if (!enabled || !gameObject.activeInHierarchy)
				return;
			if (!m_autoPlayed)
			{
				m_autoPlayed = true;
				if (playAutomatically)
					Play();
			}
			foreach (AnimationState s in m_states)
			{
				if (!s.m_playing)
					continue;
				float previous = s.time;
				s.time += Time.deltaTime * s.speed;
				FireEvents(s, previous);
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
					continue;
				if (s.speed < 0f ? s.time <= 0f : s.time >= s.length)
				{
					s.m_playing = false;
					s.time = 0f;
				}
			}
		}

		// The clip's events whose time lies in (previous, now] of one loop of the clip.
		private void FireEvents(AnimationState s, float previous)
		{
			if (s.clip == null || s.length <= 0f)
				return;
			AnimationEvent[] evts = s.clip.events;
			if (evts.Length == 0)
				return;
			float from = previous % s.length;
			float to = from + (s.time - previous);
			foreach (AnimationEvent evt in evts)
			{
				if ((evt.time > from && evt.time <= to) || (evt.time + s.length > from && evt.time + s.length <= to))
				{
					// Only the string parameter is ever sent, whereas Unity can also pass the
					// float, int or object reference parameter, or the event itself.
					if (evt.stringParameter != null)
						gameObject.SendMessage(evt.functionName, evt.stringParameter, evt.messageOptions);
					else
						gameObject.SendMessage(evt.functionName, evt.messageOptions);
				}
			}
		}

		internal override void EngineCopyFrom(Component source)
		{
			Animation a = (Animation)source;
			clip = a.clip;
			playAutomatically = a.playAutomatically;
			wrapMode = a.wrapMode;
			foreach (AnimationState s in a.m_states)
				AddClip(s.clip, s.name);
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// Evaluate interpolates between the keys (Hermite with the keys' tangents), clamped at the ends.
	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			m_keys = keys ?? new Keyframe[0];
			Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
		}

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				// Keeps the given array and sorts it in place, so the caller's array is reordered
				// and later writes to it reach the curve, whereas Unity copies the keys.
				m_keys = value ?? new Keyframe[0];
				Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (m_keys.Length == 0)
				return 0f;
			if (time <= m_keys[0].time)
				return m_keys[0].value;
			Keyframe last = m_keys[m_keys.Length - 1];
			if (time >= last.time)
				return last.value;
			for (int i = 0; i < m_keys.Length - 1; i++)
			{
				Keyframe a = m_keys[i];
				Keyframe b = m_keys[i + 1];
				if (time > b.time)
					continue;
				float dt = b.time - a.time;
				if (dt <= 0f)
					return b.value;
				float t = (time - a.time) / dt;
				float t2 = t * t;
				float t3 = t2 * t;
				float h00 = 2f * t3 - 3f * t2 + 1f;
				float h10 = t3 - 2f * t2 + t;
				float h01 = -2f * t3 + 3f * t2;
				float h11 = t3 - t2;
				if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
					return a.value;
				return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
			}
			return last.value;
		}
	}

	// Plays for the clip's length (looping ones until stopped).
	public class AudioSource : Behaviour, ITicking
	{
		private bool m_playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float time { get; set; }
		public float maxDistance { get; set; } = 500f;
		public bool isPlaying
		{
			get { return m_playing; }
		}

		public void Play()
		{
			m_playing = clip != null;
			time = 0f;
		}

		public void Stop()
		{
			m_playing = false;
			time = 0f;
		}

		public void Pause()
		{
			m_playing = false;
		}

		// A one-shot sound plays over the source's own and is not reported by isPlaying.
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		void ITicking.Tick()
		{
			if (!m_playing || !enabled || !gameObject.activeInHierarchy)
				return;
			time += Time.deltaTime * pitch;
			if (clip == null || time >= clip.length)
			{
				if (loop && clip != null && clip.length > 0f)
					time = Mathf.Repeat(time, clip.length);
				else if (!loop || clip == null)
				{
					m_playing = false;
					time = 0f;
				}
			}
		}

		internal override void EngineCopyFrom(Component source)
		{
			AudioSource a = (AudioSource)source;
			clip = a.clip;
			volume = a.volume;
			pitch = a.pitch;
			loop = a.loop;
			mute = a.mute;
			maxDistance = a.maxDistance;
		}
	}

	// Plays for its duration (and start delay) unless it loops.
	public class ParticleSystem : Component, ITicking
	{
		/// <summary>
		/// Starts false, so nothing plays until Play is called, unlike Unity's systems, which play
		/// on awake by default.
		/// </summary>
		private bool m_playing;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startDelay { get; set; }
		public bool enableEmission { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get { return m_playing; } }
		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (withChildren)
				return GetComponentsInChildren<ParticleSystem>(true);
			return new ParticleSystem[] { this };
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.m_playing)
					p.time = 0f;
				p.m_playing = true;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				// Play ends at once, so IsAlive turns false straight away, whereas in Unity a
				// stopped system stops emitting and stays alive until its particles die.
				p.m_playing = false;
			}
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
		}

		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (p.m_playing)
					return true;
			}
			return false;
		}

		void ITicking.Tick()
		{
			if (!m_playing || !gameObject.activeInHierarchy)
				return;
			time += Time.deltaTime;
			if (!loop && time >= startDelay + duration)
			{
				m_playing = false;
				time = 0f;
			}
		}

		internal override void EngineCopyFrom(Component source)
		{
			ParticleSystem p = (ParticleSystem)source;
			duration = p.duration;
			loop = p.loop;
			startDelay = p.startDelay;
			enableEmission = p.enableEmission;
		}
	}

	public class Collider : Component
	{
		private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger { get; set; }

		// The Rigidbody that the collider moves with: on its object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return bounds.ClosestPoint(position);
		}

		internal override void EngineCopyFrom(Component source)
		{
			m_enabled = ((Collider)source).m_enabled;
			isTrigger = ((Collider)source).isTrigger;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				// Rotation is ignored, so a turned box keeps the extents of its unturned size,
				// whereas Unity's bounds enclose the rotated box.
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override void EngineCopyFrom(Component source)
		{
			base.EngineCopyFrom(source);
			center = ((BoxCollider)source).center;
			size = ((BoxCollider)source).size;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
				size[direction] = Mathf.Max(height, radius * 2f);
				// Each axis is scaled on its own, whereas Unity scales the radius by the larger of
				// the two cross axes, so unevenly scaled capsules get different bounds here.
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override void EngineCopyFrom(Component source)
		{
			base.EngineCopyFrom(source);
			CapsuleCollider c = (CapsuleCollider)source;
			center = c.center;
			radius = c.radius;
			height = c.height;
			direction = c.direction;
		}
	}

	// Holds its settings; the stand-in's physics only uses it to decide which colliders send trigger
	// messages.
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		internal override void EngineCopyFrom(Component source)
		{
			isKinematic = ((Rigidbody)source).isKinematic;
			useGravity = ((Rigidbody)source).useGravity;
		}
	}
}
