// Stand-in for UnityEngine's Animator, AnimatorStateInfo and RuntimeAnimatorController (Unity is not
// available here): no animation data exists, so an Animator only keeps which state each layer plays
// and since when. Every state plays for one second: its normalized time goes from 0 to 1 over one
// second of game time (times `speed`) and keeps growing past 1 afterwards, as a finished clip does.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		protected internal RuntimeAnimatorController() { }
	}

	public struct AnimatorStateInfo
	{
		readonly string m_name;
		readonly float m_normalizedTime;
		readonly float m_length;

		internal AnimatorStateInfo(string name, float normalizedTime, float length)
		{
			m_name = name;
			m_normalizedTime = normalizedTime;
			m_length = length;
		}

		/// <summary>True for the state's name, also when given with its layer ("Base Layer.Name").</summary>
		public bool IsName(string name)
		{
			if (name == null || m_name == null) return false;
			return name == m_name || name.EndsWith("." + m_name, System.StringComparison.Ordinal);
		}

		/// <summary>Plays done: 0 at the start, 1 at the end of the first play.</summary>
		public float normalizedTime { get { return m_normalizedTime; } }

		/// <summary>Length of the state in seconds.</summary>
		public float length { get { return m_length; } }
	}

	public sealed class Animator : Behaviour
	{
		const float StateLength = 1f;

		/// <summary>A layer's state; replaced, never changed, so a cloned Animator may share them.</summary>
		sealed class LayerState
		{
			internal readonly string name;
			internal readonly float startNormalized;
			internal readonly float startTime;

			internal LayerState(string name, float startNormalized, float startTime)
			{
				this.name = name;
				this.startNormalized = startNormalized;
				this.startTime = startTime;
			}
		}

		LayerState[] m_layers = new LayerState[0];
		float m_speed = 1f;
		RuntimeAnimatorController m_controller;

		/// <summary>Playback speed of all layers (1 = normal).</summary>
		public float speed
		{
			get { return m_speed; }
			set
			{
				var rebased = new LayerState[m_layers.Length];
				for (int i = 0; i < m_layers.Length; i++)
					if (m_layers[i] != null) rebased[i] = new LayerState(m_layers[i].name, Normalized(m_layers[i]), Time.time);
				m_layers = rebased;
				m_speed = value;
			}
		}

		/// <summary>The state machine; setting it starts over from the default state.</summary>
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_controller; }
			set
			{
				m_controller = value;
				m_layers = new LayerState[0];
			}
		}

		/// <summary>Plays the state on the layer (-1: the first layer) from normalizedTime; without a
		/// time, a state already playing there goes on and another one starts from 0.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (layer < 0) layer = 0;
			float start = normalizedTime;
			if (float.IsNegativeInfinity(start))
			{
				var current = Layer(layer);
				if (current != null && current.name == stateName) return;
				start = 0f;
			}
			var layers = new LayerState[System.Math.Max(m_layers.Length, layer + 1)];
			System.Array.Copy(m_layers, layers, m_layers.Length);
			layers[layer] = new LayerState(stateName, start, Time.time);
			m_layers = layers;
		}

		/// <summary>Back to the default state on every layer.</summary>
		public void Rebind()
		{
			m_layers = new LayerState[0];
		}

		/// <summary>The state the layer plays; before any Play it is the unnamed default state at time 0.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var state = Layer(layerIndex);
			if (state == null) return new AnimatorStateInfo("", 0f, StateLength);
			return new AnimatorStateInfo(state.name, Normalized(state), StateLength);
		}

		LayerState Layer(int index)
		{
			return index >= 0 && index < m_layers.Length ? m_layers[index] : null;
		}

		float Normalized(LayerState state)
		{
			return state.startNormalized + (Time.time - state.startTime) * m_speed / StateLength;
		}
	}
}
