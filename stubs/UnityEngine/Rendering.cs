// Stand-in for UnityEngine's rendering classes: Renderer, MeshRenderer, Material, Light, RenderSettings, GUITexture and ParticleSystem (state only; nothing is drawn).
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue = 2000;

		Material() { }

		public Material(string name) { this.name = name; }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			renderQueue = source.renderQueue;
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		Material _material, _instance;

		public Material sharedMaterial
		{
			get => _material;
			set => _material = value;
		}

		// The first read gives this renderer its own copy, named "<name> (Instance)"; a material set here is used as is.
		public Material material
		{
			get
			{
				if (_material == null || !ReferenceEquals(_material, _instance))
				{
					_instance = new Material(_material ?? new Material("Default-Material"));
					_instance.name += " (Instance)";
					_material = _instance;
				}
				return _material;
			}
			set => _material = _instance = value;
		}

		public Bounds bounds => new Bounds(transform.position, Collider.Abs(transform.lossyScale));
	}

	public class MeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public int cullingMask = -1;
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color fogColor;
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}
}
