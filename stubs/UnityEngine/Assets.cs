// Stand-in for Unity 4's assets and media (UnityEngine): sound sources, shaders, materials, textures,
// sprites, renderers and particle systems. Blank placeholders with a name: nothing is drawn or heard.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object { }

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
		}
	}

	public class Sprite : Object
	{
		public Texture texture { get; set; }
	}

	public class Renderer : Component
	{
		public Material material { get; set; }

		// Each copy gets its own material, as Renderer.material gives in Unity.
		internal override Component Copy()
		{
			var copy = (Renderer)base.Copy();
			if (material != null) copy.material = new Material(material);
			return copy;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class ParticleSystem : Component { }
}
