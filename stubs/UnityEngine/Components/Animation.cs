// Stand-in for UnityEngine's (legacy) Animation component (Unity is not available here): no clip data
// exists, so playing a clip changes nothing on screen; a clip plays for one second of game time.
namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		const float ClipLength = 1f;

		string m_playing;
		float m_startTime;

		/// <summary>True while a clip started by Play has not run its length (and the component is active).</summary>
		public bool isPlaying
		{
			get { return m_playing != null && isActiveAndEnabled && Time.time - m_startTime < ClipLength; }
		}

		/// <summary>Plays the named clip from its start.</summary>
		public bool Play(string animation)
		{
			m_playing = animation ?? "";
			m_startTime = Time.time;
			return true;
		}

		public void Stop()
		{
			m_playing = null;
		}
	}
}
