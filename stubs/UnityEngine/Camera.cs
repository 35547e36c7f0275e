// Stand-in for UnityEngine's Camera: a perspective projection from its transform onto its screen rect.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.tag == "MainCamera") return c;
				return null;
			}
		}

		public float aspect => rect.width * Screen.width / (rect.height * Screen.height);

		// Half the view's height and width at distance 1.
		float HalfH => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		float HalfW => HalfH * aspect;

		/// <summary>
		/// Always projects in perspective and never reads orthographicSize, while Unity projects
		/// orthographically for an orthographic camera.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return ViewportToScreenPoint(new Vector3(0.5f + 0.5f * l.x / (l.z * HalfW), 0.5f + 0.5f * l.y / (l.z * HalfH), l.z));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) =>
			new Vector3((position.x - rect.x * Screen.width) / (rect.width * Screen.width), (position.y - rect.y * Screen.height) / (rect.height * Screen.height), position.z);

		public Vector3 ViewportToScreenPoint(Vector3 position) =>
			new Vector3((rect.x + position.x * rect.width) * Screen.width, (rect.y + position.y * rect.height) * Screen.height, position.z);

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 off = new Vector3((2f * v.x - 1f) * HalfW, (2f * v.y - 1f) * HalfH, 0f);
			return new Ray(transform.position, (transform.rotation * (off + Vector3.forward)).normalized);
		}
	}
}
