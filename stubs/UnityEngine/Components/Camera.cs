// Stand-in for UnityEngine's Camera (Unity is not available here): nothing is rendered; a camera keeps
// its settings, and maps between world and screen points as an unrotated orthographic camera does:
// its orthographicSize is half the height of its view in world units, centred on its position, drawn
// into its `rect` (fractions of the screen, or of its target texture).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float m_depth;
		int m_cullingMask = -1;
		Color m_backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		RenderTexture m_targetTexture;
		float m_orthographicSize = 5f;
		Rect m_rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged MainCamera, else the first enabled camera; null when none.</summary>
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (var cam in Object.FindObjectsOfType<Camera>())
				{
					if (!cam.isActiveAndEnabled) continue;
					if (cam.CompareTag("MainCamera")) return cam;
					if (any == null) any = cam;
				}
				return any;
			}
		}

		/// <summary>Draw order among cameras (lower first).</summary>
		public float depth
		{
			get { return m_depth; }
			set { m_depth = value; }
		}

		/// <summary>Bit mask of the layers this camera shows.</summary>
		public int cullingMask
		{
			get { return m_cullingMask; }
			set { m_cullingMask = value; }
		}

		public Color backgroundColor
		{
			get { return m_backgroundColor; }
			set { m_backgroundColor = value; }
		}

		/// <summary>Where the camera draws; null for the screen.</summary>
		public RenderTexture targetTexture
		{
			get { return m_targetTexture; }
			set { m_targetTexture = value; }
		}

		public float orthographicSize
		{
			get { return m_orthographicSize; }
			set { m_orthographicSize = value; }
		}

		/// <summary>The part of the screen drawn into, in fractions (0..1) of its width and height.</summary>
		public Rect rect
		{
			get { return m_rect; }
			set { m_rect = value; }
		}

		/// <summary>Screen pixels (origin bottom left) of a world point; z is its distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect pixels = PixelRect();
			Vector2 half = HalfView(pixels);
			Vector3 eye = transform.position;
			float u = half.x > 0f ? (position.x - eye.x) / (2f * half.x) + 0.5f : 0.5f;
			float v = half.y > 0f ? (position.y - eye.y) / (2f * half.y) + 0.5f : 0.5f;
			return new Vector3(pixels.x + u * pixels.width, pixels.y + v * pixels.height, position.z - eye.z);
		}

		/// <summary>The world point at a screen pixel; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect pixels = PixelRect();
			Vector2 half = HalfView(pixels);
			Vector3 eye = transform.position;
			float u = pixels.width > 0f ? (position.x - pixels.x) / pixels.width - 0.5f : 0f;
			float v = pixels.height > 0f ? (position.y - pixels.y) / pixels.height - 0.5f : 0f;
			return new Vector3(eye.x + u * 2f * half.x, eye.y + v * 2f * half.y, eye.z + position.z);
		}

		/// <summary>The camera's rect in pixels of what it draws into.</summary>
		Rect PixelRect()
		{
			float w = m_targetTexture != null ? m_targetTexture.width : Screen.width;
			float h = m_targetTexture != null ? m_targetTexture.height : Screen.height;
			return new Rect(m_rect.x * w, m_rect.y * h, m_rect.width * w, m_rect.height * h);
		}

		/// <summary>Half the width and height of the view in world units.</summary>
		Vector2 HalfView(Rect pixels)
		{
			float aspect = pixels.height > 0f ? pixels.width / pixels.height : 1f;
			return new Vector2(m_orthographicSize * aspect, m_orthographicSize);
		}
	}
}
