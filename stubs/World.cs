// Stand-in of the engine's world: box colliders and ray casts, rigid bodies with gravity and
// collision messages, an orthographic camera, straight-line navigation, a character controller
// on flat ground, animators whose parameters send the messages their clips' events would, and
// plain audio, particles, lights, LODs, renderers and materials. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform => collider?.transform;
	}

	// Every collider is a box (center and size in local units, scaled, rotation ignored).
	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal (Vector3 min, Vector3 max) Bounds()
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2;
			Vector3 h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			return (c - h, c + h);
		}

		internal bool Holds(Vector3 p)
		{
			var (min, max) = Bounds();
			return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
		}

		public Vector3 ClosestPoint(Vector3 position)
		{
			var (min, max) = Bounds();
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}

		// Distance along a unit direction to the box, or -1; a box holding the origin is not hit.
		internal float Cast(Vector3 origin, Vector3 dir)
		{
			var (min, max) = Bounds();
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dir[i]) < 1e-8f)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return -1;
					continue;
				}
				float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far && near > 0 ? near : -1;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Cast(origin, direction, out hitInfo, maxDistance, c => (layerMask & (1 << c.gameObject.layer)) != 0);

		internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, Func<Collider, bool> filter)
		{
			hitInfo = default;
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || !filter(c))
					continue;
				float d = c.Cast(origin, dir);
				if (d >= 0 && d <= best)
				{
					best = d;
					hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d };
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Transform transform => gameObject.transform;
	}

	// A body of mass 1: forces add velocity over one physics step; gravity pulls a body that is not
	// kinematic, and the first collider its path crosses stops it with OnCollisionEnter on both (as
	// does one that holds the body's position on its first step, such as a bullet fired point-blank).
	public class Rigidbody : Component, ITick
	{
		bool stepped;
		public bool isKinematic;
		public bool freezeRotation;
		public Vector3 velocity;

		public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;

		void ITick.Tick()
		{
			if (isKinematic || Time.deltaTime <= 0)
				return;
			velocity += Physics.gravity * Time.deltaTime;
			Vector3 move = velocity * Time.deltaTime;
			Transform root = transform.root;
			Collider start = stepped ? null : Object.FindObjectsOfType<Collider>().FirstOrDefault(c => c.enabled && c.transform.root != root && c.Holds(transform.position));
			stepped = true;
			RaycastHit hit = new RaycastHit { collider = start, point = transform.position };
			if (start != null || Physics.Cast(transform.position, move, out hit, move.magnitude, c => c.transform.root != root))
			{
				transform.position = hit.point;
				velocity = Vector3.zero;
				Collider own = GetComponent<Collider>();
				Tell(gameObject, new Collision { gameObject = hit.collider.gameObject, collider = hit.collider });
				Tell(hit.collider.gameObject, new Collision { gameObject = gameObject, collider = own });
			}
			else
				transform.position += move;
		}

		static void Tell(GameObject g, Collision collision)
		{
			foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
				Engine.Send(b, "OnCollisionEnter", collision);
		}
	}

	// Moves by Move; the ground is the plane y = 0.
	public class CharacterController : Component
	{
		public bool isGrounded { get; private set; }

		public void Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			isGrounded = p.y <= 0;
			if (isGrounded)
				p.y = 0;
			transform.position = p;
		}
	}

	// An orthographic camera looking along its forward axis.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

		float Aspect => (float)Screen.width / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float x = (position.x / Screen.width - 0.5f) * 2 * orthographicSize * Aspect;
			float y = (position.y / Screen.height - 0.5f) * 2 * orthographicSize;
			return transform.position + transform.right * x + transform.up * y + transform.forward * position.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			float x = Vector3.Dot(d, transform.right) / (2 * orthographicSize * Aspect) + 0.5f;
			float y = Vector3.Dot(d, transform.up) / (2 * orthographicSize) + 0.5f;
			return new Vector3(x * Screen.width, y * Screen.height, Vector3.Dot(d, transform.forward));
		}

		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
	}

	// Holds, for each parameter, the message its clips' events send (parameter -> method).
	public class RuntimeAnimatorController : Object
	{
		public Dictionary<string, string> events = new Dictionary<string, string>();
	}

	// Parameters by name; a set trigger sends its message once, a true bool every frame.
	public class Animator : Behaviour, ITick
	{
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		HashSet<string> triggers = new HashSet<string>();

		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public void SetTrigger(string name) => triggers.Add(name);

		void ITick.Tick()
		{
			var fired = triggers.ToArray();
			triggers.Clear();
			var events = runtimeAnimatorController?.events;
			if (events == null)
				return;
			foreach (string p in fired.Concat(parameters.Where(p => p.Value is true).Select(p => p.Key)).ToArray())
				if (events.TryGetValue(p, out string message))
					gameObject.SendMessage(message);
		}

		internal override void Copied()
		{
			parameters = new Dictionary<string, object>(parameters);
			triggers = new HashSet<string>();
		}
	}

	public class AudioClip : Object { }

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows = LightShadows.Soft;
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;
		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		LOD[] lods = new LOD[0];
		public LOD[] GetLODs() => (LOD[])lods.Clone();
		public void SetLODs(LOD[] value) => lods = (LOD[])value.Clone();
		internal override void Copied() => lods = (LOD[])lods.Clone();
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; }
	}

	// Each renderer gets its own copy of its material the first time `material` is read.
	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		bool own;

		public Material material
		{
			get
			{
				if (!own)
				{
					shared = shared == null ? new Material() : new Material(shared);
					own = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				own = false;
			}
		}

		public Material sharedMaterial => shared;

		internal override void Copied() => own = false;
	}

	public class Gradient { }
}

namespace UnityEngine.AI
{
	// Moves straight to its destination at speed, stops within stoppingDistance and faces where it
	// goes.
	public class NavMeshAgent : Behaviour, ITick
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool isStopped;
		public Vector3 velocity { get; private set; }
		public float remainingDistance { get; private set; }
		public Vector3 destination { get; private set; }
		bool hasPath;

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			Vector3 d = target - transform.position;
			remainingDistance = new Vector3(d.x, 0, d.z).magnitude;
			return true;
		}

		void ITick.Tick()
		{
			velocity = Vector3.zero;
			if (!hasPath)
				return;
			Vector3 d = destination - transform.position;
			d.y = 0;
			remainingDistance = d.magnitude;
			if (isStopped || remainingDistance <= stoppingDistance || Time.deltaTime <= 0)
				return;
			Vector3 dir = d / remainingDistance;
			float step = Math.Min(speed * Time.deltaTime, remainingDistance - stoppingDistance);
			velocity = dir * speed;
			transform.position += dir * step;
			transform.rotation = Quaternion.LookRotation(dir);
			remainingDistance -= step;
		}
	}
}
