// Stand-in for the Unity 3 engine's physics (PhysX is not rebuilt): a small step on flat ground.
// Forces change a body's velocity; grounded wheels drive, brake and steer it; trigger boxes and
// touching bodies get their messages; rays find the nearest box of the mask's layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public PhysicMaterial material = new PhysicMaterial();
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		/// <summary>The world box around the rotated box.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 e = size / 2, r = transform.right, u = transform.up, f = transform.forward;
				Vector3 ext = new Vector3(
					Math.Abs(r.x) * e.x + Math.Abs(u.x) * e.y + Math.Abs(f.x) * e.z,
					Math.Abs(r.y) * e.x + Math.Abs(u.y) * e.y + Math.Abs(f.y) * e.z,
					Math.Abs(r.z) * e.x + Math.Abs(u.z) * e.y + Math.Abs(f.z) * e.z);
				return new Bounds(transform.TransformPoint(center), ext * 2);
			}
		}
	}

	public struct JointSpring { public float spring, damper; }

	public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }

	public struct WheelHit
	{
		public Vector3 point, normal;
		public Collider collider;
		public float forwardSlip, sidewaysSlip;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance, steerAngle, motorTorque, brakeTorque;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		public float rpm { get; internal set; }
		internal float forwardSlip, sidewaysSlip;

		internal Collider Ground()
		{
			Vector3 p = transform.position;
			foreach (Collider c in Physics.grounds)
			{
				Bounds b = c.bounds;
				float above = p.y - b.max.y;
				if (p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z && above >= -0.05f && above <= radius + suspensionDistance + 0.1f) return c;
			}
			return null;
		}

		public bool isGrounded => Ground() != null;

		public bool GetGroundHit(out WheelHit hit)
		{
			Collider ground = Ground();
			Vector3 p = transform.position;
			hit = ground == null ? default : new WheelHit
			{
				point = new Vector3(p.x, ground.bounds.max.y, p.z), normal = Vector3.up, collider = ground,
				forwardSlip = forwardSlip, sidewaysSlip = sidewaysSlip
			};
			return ground != null;
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity, angularVelocity, centerOfMass;
		public bool freezeRotation;
		internal Vector3 force;
		internal HashSet<Collider> inside = new HashSet<Collider>();
		internal HashSet<Rigidbody> touching = new HashSet<Rigidbody>();

		internal override void Cloned()
		{
			inside = new HashSet<Collider>();
			touching = new HashSet<Rigidbody>();
		}
		public void AddRelativeForce(Vector3 f) => force += transform.TransformDirection(f);
		/// <summary>
		/// The position is ignored, so the force never turns the body; in Unity a force applied
		/// away from the centre of mass also adds torque.
		/// </summary>
		public void AddForceAtPosition(Vector3 f, Vector3 position) => force += f;
	}

	public struct ContactPoint { public Vector3 point; }

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public static class Physics
	{
		internal static List<Collider> grounds = new List<Collider>();
		static List<BoxCollider> boxes = new List<BoxCollider>();

		internal static void Reset() { grounds.Clear(); boxes.Clear(); }

		internal static void Step(float dt)
		{
			var live = Engine.Objects();
			boxes = live.SelectMany(g => g.components).OfType<BoxCollider>().ToList();
			grounds = boxes.Where(c => !c.isTrigger && c.rigidbody == null).Cast<Collider>().ToList();
			var bodies = live.Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null).ToList();
			foreach (Rigidbody body in bodies) Move(body, dt);
			foreach (Rigidbody body in bodies)
				foreach (BoxCollider trigger in boxes.Where(c => c.isTrigger))
				{
					// Leaving a trigger only drops it from the set, with no OnTriggerExit as Unity
					// sends. The trigger's own object is never told either, while Unity sends
					// OnTriggerEnter to both objects.
					if (!trigger.bounds.Contains(body.transform.position)) body.inside.Remove(trigger);
					else if (body.inside.Add(trigger)) SendAll(body.gameObject, "OnTriggerEnter", trigger);
				}
			for (int i = 0; i < bodies.Count; i++)
				for (int j = i + 1; j < bodies.Count; j++) Touch(bodies[i], bodies[j]);
		}

		static void Move(Rigidbody body, float dt)
		{
			Transform t = body.transform;
			Vector3 v = body.velocity + body.force / body.mass * dt;
			body.force = Vector3.zero;
			var wheels = body.gameObject.Hierarchy().Where(g => g.active).Select(g => g.GetComponent<WheelCollider>()).Where(w => w != null).ToList();
			var grounded = wheels.Where(w => w.isGrounded).ToList();
			if (grounded.Count == 0)
			{
				v.y -= 9.81f * dt;
			}
			else
			{
				Vector3 fwd = new Vector3(t.forward.x, 0, t.forward.z).normalized;
				float before = Vector3.Dot(body.velocity, fwd), speed = Vector3.Dot(v, fwd);
				speed += grounded.Sum(w => w.motorTorque / w.radius) / body.mass * dt;
				float stop = grounded.Sum(w => w.brakeTorque / w.radius) / body.mass * dt;
				// The step that stops the body may end a hair past zero, as in the engine.
				speed = speed > 0 ? Math.Max(-0.01f, speed - stop) : Math.Min(0, speed + stop);
				var local = wheels.Select(w => t.InverseTransformPoint(w.transform.position).z).ToList();
				float wheelbase = Math.Max(1, local.Max() - local.Min());
				var steering = grounded.Where(w => w.steerAngle != 0).ToList();
				float angle = steering.Count == 0 ? 0 : steering.Average(w => w.steerAngle) * Mathf.Deg2Rad;
				float turn = speed * (float)Math.Tan(angle) / wheelbase;
				t.rotation = Quaternion.AngleAxis(turn * dt * Mathf.Rad2Deg, Vector3.up) * t.rotation;
				fwd = new Vector3(t.forward.x, 0, t.forward.z).normalized;
				v = fwd * speed;
				body.angularVelocity = new Vector3(0, turn, 0);
				foreach (WheelCollider w in wheels)
				{
					w.sidewaysSlip = speed * turn;
					w.forwardSlip = (speed - before) / dt;
					w.rpm = speed / (2 * Mathf.PI * w.radius) * 60;
				}
			}
			body.velocity = v;
			t.position += v * dt;
		}

		static void Touch(Rigidbody a, Rigidbody b)
		{
			BoxCollider ca = a.GetComponent<BoxCollider>(), cb = b.GetComponent<BoxCollider>();
			if (ca == null || cb == null) return;
			bool meet = ca.bounds.Intersects(cb.bounds);
			if (meet && a.touching.Add(b))
			{
				b.touching.Add(a);
				Vector3 point = (a.transform.position + b.transform.position) / 2;
				SendAll(a.gameObject, "OnCollisionEnter", Hit(b, a.velocity - b.velocity, point));
				SendAll(b.gameObject, "OnCollisionEnter", Hit(a, b.velocity - a.velocity, point));
			}
			else if (!meet && a.touching.Remove(b))
			{
				b.touching.Remove(a);
				SendAll(a.gameObject, "OnCollisionExit", Hit(b, a.velocity - b.velocity, a.transform.position));
				SendAll(b.gameObject, "OnCollisionExit", Hit(a, b.velocity - a.velocity, b.transform.position));
			}
		}

		static Collision Hit(Rigidbody other, Vector3 relative, Vector3 point) =>
			new Collision { gameObject = other.gameObject, relativeVelocity = relative, contacts = new[] { new ContactPoint { point = point } } };

		static void SendAll(GameObject g, string message, object arg)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, message, arg);
		}

		/// <summary>
		/// Only box colliders are tested here, so a wheel or other collider is never hit, while
		/// Unity's Raycast tests every collider on the mask's layers.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = default;
			Vector3 d = direction.normalized;
			float best = distance;
			foreach (BoxCollider c in boxes)
			{
				if (c.isTrigger || !c || !c.gameObject.active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				if (b.Contains(origin)) continue;
				float near = 0, far = best;
				if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref near, ref far) || !Slab(origin.y, d.y, b.min.y, b.max.y, ref near, ref far) || !Slab(origin.z, d.z, b.min.z, b.max.z, ref near, ref far)) continue;
				best = near;
				hit = new RaycastHit { collider = c };
			}
			return hit.collider != null;
		}

		static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (Math.Abs(d) < 1e-6f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}
}
