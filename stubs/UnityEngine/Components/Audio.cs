// Stand-in for UnityEngine's AudioClip and AudioSource (Unity is not available here): there is no
// audio device, so sources "play" silently. A source is playing for its clip's length (divided by its
// pitch) on the real clock, forever while looping; pausing holds the playback position. A clip is just
// a name and a length; a blank clip (missing art) lasts one second.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		const int BlankFrequency = 44100;

		readonly int m_samples;
		readonly int m_frequency;

		/// <summary>A blank clip (missing art): one second long.</summary>
		internal AudioClip() : this("", BlankFrequency, BlankFrequency) { }

		internal AudioClip(string name, int lengthSamples, int frequency)
		{
			this.name = name;
			m_samples = lengthSamples;
			m_frequency = frequency;
		}

		/// <summary>Length in seconds.</summary>
		public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_clip;
		bool m_clipGiven;        // the game set `clip` (even to null)
		float m_volume = 1f;
		float m_pitch = 1f;
		bool m_loop;
		bool m_mute;
		bool m_playOnAwake = true;

		bool m_playing;          // the main clip was started and has not ended or been stopped
		bool m_paused;
		float m_position;        // playback position (seconds of the clip) at m_stamp, or held while paused/stopped
		float m_stamp;           // real time at which m_position was taken
		float m_oneShotsLeft;    // seconds of one-shot sound still to play, counted from m_stamp (or held while paused)

		static float Now { get { return Time.realtimeSinceStartup; } }

		/// <summary>Clip-seconds played per real second.</summary>
		float Rate { get { return Math.Abs(m_pitch); } }

		/// <summary>The clip to play. A source built from scene or prefab data that names no clip stands
		/// for one whose sound is missing art: it gets a blank clip.</summary>
		public AudioClip clip
		{
			get
			{
				if (m_clip == null && !m_clipGiven && m_fromData) m_clip = new AudioClip { name = name };
				return m_clip;
			}
			set
			{
				if (m_playing) StopMain();   // a new clip stops the old one, as in Unity
				m_clip = value;
				m_clipGiven = true;
			}
		}

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_pitch; }
			set
			{
				Advance();
				m_pitch = value;
			}
		}

		public bool loop
		{
			get { return m_loop; }
			set
			{
				Advance();
				m_loop = value;
			}
		}

		/// <summary>Silences the source; it goes on playing.</summary>
		public bool mute
		{
			get { return m_mute; }
			set { m_mute = value; }
		}

		/// <summary>Kept for the game to set and read. Engine components get no activation messages
		/// here, so no source starts by itself: each plays when Play is called.</summary>
		public bool playOnAwake
		{
			get { return m_playOnAwake; }
			set { m_playOnAwake = value; }
		}

		/// <summary>Playback position in seconds of the clip. Set while stopped, it is where Play starts.</summary>
		public float time
		{
			get
			{
				Advance();
				return m_position;
			}
			set
			{
				Advance();
				float length = ClipLength();
				m_position = Mathf.Clamp(value, 0f, length);
			}
		}

		/// <summary>True while the clip or a one-shot is sounding (not while paused).</summary>
		public bool isPlaying
		{
			get
			{
				Advance();
				return !m_paused && (m_playing || m_oneShotsLeft > 0f);
			}
		}

		/// <summary>Plays the clip: from the start, from the held position when paused, or from `time` when set while stopped.</summary>
		public void Play()
		{
			Advance();
			var c = clip;
			if (c == null) return;
			if (m_playing && !m_paused) m_position = 0f;
			m_playing = true;
			m_paused = false;
		}

		/// <summary>Plays a clip once over whatever else plays (volume does not change its length).</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null) return;
			Advance();
			float seconds = Rate > 0f ? clip.length / Rate : float.PositiveInfinity;
			m_oneShotsLeft = Math.Max(m_oneShotsLeft, seconds);
		}

		public void Stop()
		{
			Advance();
			StopMain();
			m_paused = false;
			m_oneShotsLeft = 0f;
		}

		public void Pause()
		{
			Advance();
			m_paused = true;
		}

		public void UnPause()
		{
			Advance();
			m_paused = false;
		}

		void StopMain()
		{
			m_playing = false;
			m_position = 0f;
		}

		float ClipLength()
		{
			var c = clip;
			return c == null ? 0f : c.length;
		}

		/// <summary>Brings position and one-shots up to the real clock; a clip that reached its end stops.</summary>
		void Advance()
		{
			float now = Now;
			float elapsed = now - m_stamp;
			m_stamp = now;
			if (m_paused || elapsed <= 0f) return;

			m_oneShotsLeft = Math.Max(0f, m_oneShotsLeft - elapsed);
			if (!m_playing) return;

			float length = ClipLength();
			m_position += elapsed * Rate;
			if (m_loop)
			{
				m_position = length > 0f ? m_position % length : 0f;
			}
			else if (m_position >= length)
			{
				StopMain();
			}
		}
	}
}
