// Stand-in for UnityEngine's ParticleSystem (Unity is not available here): no particles are simulated
// or drawn. A play lasts `duration` seconds of game time (forever when looping), and the system is
// alive while a play lasts. Play/Stop/IsAlive act on the child systems too unless told otherwise.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		const float DefaultDuration = 1f;

		float m_duration = DefaultDuration;
		bool m_loop;
		bool m_playing;
		float m_startTime;

		/// <summary>Length of one play in seconds.</summary>
		public float duration { get { return m_duration; } }

		public bool loop
		{
			get { return m_loop; }
			set { m_loop = value; }
		}

		public bool isPlaying { get { return SelfPlaying(); } }

		/// <summary>Starts a play (a system already playing goes on).</summary>
		public void Play(bool withChildren = true)
		{
			ForEach(withChildren, ps =>
			{
				if (ps.SelfPlaying()) return;
				ps.m_playing = true;
				ps.m_startTime = Time.time;
			});
		}

		public void Stop(bool withChildren = true)
		{
			ForEach(withChildren, ps => ps.m_playing = false);
		}

		public bool IsAlive(bool withChildren = true)
		{
			bool alive = false;
			ForEach(withChildren, ps => alive |= ps.SelfPlaying());
			return alive;
		}

		bool SelfPlaying()
		{
			if (!m_playing) return false;
			if (m_loop || Time.time - m_startTime < m_duration) return true;
			m_playing = false;
			return false;
		}

		/// <summary>This system, then (when asked) those of its active children.</summary>
		void ForEach(bool withChildren, Action<ParticleSystem> action)
		{
			action(this);
			if (!withChildren || gameObject == null) return;
			foreach (var ps in GetComponentsInChildren<ParticleSystem>())
				if (!ReferenceEquals(ps, this)) action(ps);
		}
	}
}
