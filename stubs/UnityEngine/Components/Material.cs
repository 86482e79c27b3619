// Stand-in for UnityEngine's Material and Shader (Unity is not available here): nothing is drawn, so a
// material only keeps what the game gives it (shader, render queue, named float/color/texture
// properties) and gives it back; a shader is just a name and a render queue.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		const int TransparentQueue = 3000;

		static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();

		int m_renderQueue = TransparentQueue;

		internal Shader() { }

		/// <summary>The queue a material with this shader draws in unless the material sets its own.</summary>
		public int renderQueue { get { return m_renderQueue; } }

		/// <summary>The shader of that name (the same object each time); null for a null name.</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader shader;
			if (!s_found.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				s_found[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		const string ColorProperty = "_Color";
		const string MainTextureProperty = "_MainTex";

		Shader m_shader;
		int m_customQueue = -1;   // -1: the shader's queue
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		/// <summary>The renderer whose `material` getter made this copy (see Renderer.material).</summary>
		internal Renderer m_instanceOf;

		/// <summary>A blank material (missing art), with the default shader.</summary>
		internal Material() : this(Shader.Find("Standard")) { }

		public Material(Shader shader)
		{
			m_shader = shader;
		}

		/// <summary>A copy of the source: shader, queue, name and all property values.</summary>
		public Material(Material source)
		{
			m_shader = source.m_shader;
			m_customQueue = source.m_customQueue;
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			name = source.name;
		}

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}

		/// <summary>The material's own queue once set, otherwise its shader's.</summary>
		public int renderQueue
		{
			get
			{
				if (m_customQueue >= 0) return m_customQueue;
				return m_shader != null ? m_shader.renderQueue : Shader.Find("Standard").renderQueue;
			}
			set { m_customQueue = value; }
		}

		public Color color
		{
			get { return m_colors.ContainsKey(ColorProperty) ? m_colors[ColorProperty] : Color.white; }
			set { SetColor(ColorProperty, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(MainTextureProperty); }
			set { SetTexture(MainTextureProperty, value); }
		}

		public void SetFloat(string name, float value) { m_floats[name] = value; }

		public float GetFloat(string name)
		{
			float value;
			return m_floats.TryGetValue(name, out value) ? value : 0f;
		}

		/// <summary>Integers are kept as floats, as shader properties are.</summary>
		public void SetInt(string name, int value) { m_floats[name] = value; }

		public int GetInt(string name) { return (int)GetFloat(name); }

		public void SetColor(string name, Color value) { m_colors[name] = value; }

		public Color GetColor(string name)
		{
			Color value;
			return m_colors.TryGetValue(name, out value) ? value : default(Color);
		}

		public void SetTexture(string name, Texture value) { m_textures[name] = value; }

		public Texture GetTexture(string name)
		{
			Texture value;
			return m_textures.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>Object.Instantiate(material): the copy gets its own property tables.</summary>
		internal override Object CloneSelf()
		{
			var copy = (Material)base.CloneSelf();
			copy.m_floats = new Dictionary<string, float>(m_floats);
			copy.m_colors = new Dictionary<string, Color>(m_colors);
			copy.m_textures = new Dictionary<string, Texture>(m_textures);
			copy.m_instanceOf = null;
			return copy;
		}
	}
}
