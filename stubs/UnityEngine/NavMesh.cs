// Stand-in for UnityEngine's NavMesh, NavMeshHit and NavMeshAgent: all ground is walkable and an agent walks straight to its destination.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position;
		public bool hit;
	}

	public static class NavMesh
	{
		public static int GetNavMeshLayerFromName(string layerName) => layerName == "Default" ? 0 : -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			hit = new NavMeshHit { position = sourcePosition, hit = (allowedMask & 1) != 0 };
			return hit.hit;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, acceleration = 8f;
		Vector3 _destination, _velocity;
		bool _hasDestination, _moving;

		// Disabling the agent drops its path, as in the engine.
		public override bool enabled
		{
			get => base.enabled;
			set { if (!value) { _moving = false; _velocity = Vector3.zero; } base.enabled = value; }
		}

		public Vector3 destination
		{
			get => _hasDestination ? _destination : transform.position;
			set => SetDestination(value);
		}

		public Vector3 velocity => enabled ? _velocity : Vector3.zero;

		public bool SetDestination(Vector3 target)
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			_destination = target;
			_hasDestination = _moving = true;
			return true;
		}

		void Update()
		{
			_velocity = Vector3.zero;
			if (!_moving) return;
			Vector3 to = _destination - transform.position;
			float dist = to.magnitude, step = speed * Time.deltaTime;
			if (dist <= step)
			{
				transform.position = _destination;
				_moving = false;
				return;
			}
			_velocity = to * (speed / dist);
			transform.position += to * (step / dist);
		}
	}
}
