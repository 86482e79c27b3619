using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Engine.Sound;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  AudioSource で再生するオーディオマネージャです。
	/// </summary>
	/// <remarks>
	///  Channels: one BGM source (looping, with the loop region set by DefineLoopLength), one
	///  jingle source and one voice source, and as many SE sources as are needed. Voices and
	///  jingles play clips registered with RegistSE (or RegistBGM); while one plays, the BGM is
	///  turned down to its ducking factor (1 = not at all). A played volume is scaled by the master
	///  volume of its kind (the jingle by the BGM one). Fades run on unscaled time.
	///  BGM files are registered by path and read with WWW; SEs are registered as AudioClips.
	/// </remarks>
	public class UnityAudioManager : SingletonBehaviour<UnityAudioManager>, IAudioManager
	{
		const string	SEVolumeKey		= "masterSEVolume";
		const string	BGMVolumeKey	= "masterBGMVolume";
		const string	VoiceVolumeKey	= "masterVoiceVolume";
		const float		DefaultVolume	= 1.0f;

		/// <summary>
		///  登録済みの効果音
		/// </summary>
		class Sound
		{
			public AudioClip	clip;
			public float		volume;

			public Sound(AudioClip clip, float volume)
			{
				this.clip	= clip;
				this.volume	= volume;
			}
		}

		/// <summary>
		///  再生チャンネル
		/// </summary>
		class Channel
		{
			public AudioSource	source;
			public string		key;
			public float		volume;
			public float		ducking		= 1.0f;
			public float		fade		= 1.0f;
			public float		fadeFrom;
			public float		fadeTo;
			public float		fadeTime;
			public float		fadeElapsed;
			public bool			stopAtEnd;
			public int			order;

			public bool isPlaying
			{
				get { return null != key && source.isPlaying; }
			}
		}

		Dictionary<string, AudioClip>	_bgms		= new Dictionary<string, AudioClip>();
		Dictionary<string, string>		_bgmPaths	= new Dictionary<string, string>();
		Dictionary<string, Sound>		_ses		= new Dictionary<string, Sound>();
		Dictionary<string, Vector2>		_loops		= new Dictionary<string, Vector2>();

		Channel			_bgm;
		Channel			_jingle;
		Channel			_voice;
		List<Channel>	_seChannels	= new List<Channel>();
		int				_order		= 0;
		float			_lastBgmTime;

		float			_masterSEVolume		= DefaultVolume;
		float			_masterBGMVolume	= DefaultVolume;
		float			_masterVoiceVolume	= DefaultVolume;

		protected override void OnAwake()
		{
			_bgm	= NewChannel();
			_jingle	= NewChannel();
			_voice	= NewChannel();

			_masterSEVolume		= PlayerPrefs.GetFloat(SEVolumeKey, DefaultVolume);
			_masterBGMVolume	= PlayerPrefs.GetFloat(BGMVolumeKey, DefaultVolume);
			_masterVoiceVolume	= PlayerPrefs.GetFloat(VoiceVolumeKey, DefaultVolume);

			// The music goes on across scene loads.
			if ( null == transform.parent ) DontDestroyOnLoad(gameObject);
		}

		// --------------------------------------------------------
		// Volume
		// --------------------------------------------------------
		public float masterSEVolume
		{
			get { return _masterSEVolume; }
			set { _masterSEVolume = value; Refresh(0); }
		}

		public float masterBGMVolume
		{
			get { return _masterBGMVolume; }
			set { _masterBGMVolume = value; Refresh(0); }
		}

		public float masterVoiceVolume
		{
			get { return _masterVoiceVolume; }
			set { _masterVoiceVolume = value; Refresh(0); }
		}

		public void SavePreferences()
		{
			PlayerPrefs.SetFloat(SEVolumeKey, _masterSEVolume);
			PlayerPrefs.SetFloat(BGMVolumeKey, _masterBGMVolume);
			PlayerPrefs.SetFloat(VoiceVolumeKey, _masterVoiceVolume);
			PlayerPrefs.Save();
		}

		/// <summary>
		///  Sets the default volumes; they are stored by SavePreferences.
		/// </summary>
		public void RestoreDefaults()
		{
			_masterSEVolume		= DefaultVolume;
			_masterBGMVolume	= DefaultVolume;
			_masterVoiceVolume	= DefaultVolume;
			Refresh(0);
		}

		// --------------------------------------------------------
		// Setup
		// --------------------------------------------------------
		/// <summary>
		///  Reads the file at raw_path (a local path, or a URL) as the BGM key. oncomplete runs
		///  when that is done, also when it failed (then the key stays unregistered).
		/// </summary>
		public void RegistBGM(string key, string raw_path, Action oncomplete)
		{
			string path;
			if ( _bgms.ContainsKey(key) && _bgmPaths.TryGetValue(key, out path) && path == raw_path )
			{
				if ( null != oncomplete ) oncomplete();
				return;
			}
			StartCoroutine(LoadBGM(key, raw_path, oncomplete));
		}

		IEnumerator LoadBGM(string key, string raw_path, Action oncomplete)
		{
			string url = raw_path.Contains("://") ? raw_path : "file://" + raw_path;
			WWW www = new WWW(url);
			yield return www;

			AudioClip clip = null;
			if ( string.IsNullOrEmpty(www.error) )
			{
				clip = www.GetAudioClip(false, true);
			}
			if ( null != clip )
			{
				_bgms[key]		= clip;
				_bgmPaths[key]	= raw_path;
			}
			else
			{
				Debug.LogWarning("UnityAudioManager :: BGM not loaded : " + key + " (" + url + ") " + www.error);
			}
			www.Dispose();

			if ( null != oncomplete ) oncomplete();
		}

		/// <summary>
		///  se_asset must be an AudioClip; anything else is not registered. oncomplete runs in any
		///  case.
		/// </summary>
		public void RegistSE(string key, object se_asset, float defeault_volume = 1.0f, Action oncomplete = null)
		{
			AudioClip clip = se_asset as AudioClip;
			if ( null != clip )
			{
				_ses[key] = new Sound(clip, defeault_volume);
			}
			else
			{
				Debug.LogWarning("UnityAudioManager :: not an AudioClip : " + key);
			}
			if ( null != oncomplete ) oncomplete();
		}

		public void UnloadSE(string key)
		{
			if ( !_ses.Remove(key) ) return;
			foreach ( var ch in _seChannels )
			{
				if ( ch.key == key ) StopChannel(ch);
			}
			if ( _voice.key == key ) StopChannel(_voice);
			if ( _jingle.key == key ) StopChannel(_jingle);
		}

		public void UnloadSEAll()
		{
			foreach ( var key in new List<string>(_ses.Keys) ) UnloadSE(key);
		}

		/// <summary>
		///  Instant SEs are clips in Resources, registered by their path.
		/// </summary>
		public void RegistInstantSE(string key, float defeault_volume, Action oncomplete)
		{
			RegistSE(key, Resources.Load(key) as AudioClip, defeault_volume, oncomplete);
		}

		public void UnloadInstantSE(string key)
		{
			UnloadSE(key);
		}

		/// <summary>
		///  Loop region of a BGM: after loopStartSec + loopLengthSec (or the end of the clip when
		///  the length is 0) it goes on from loopStartSec.
		/// </summary>
		public void DefineLoopLength(string bgm, float loopStartSec, float loopLengthSec)
		{
			_loops[bgm] = new Vector2(loopStartSec, loopLengthSec);
		}

		// --------------------------------------------------------
		// Get
		// --------------------------------------------------------
		public bool IsPlayingSE(string key)
		{
			foreach ( var ch in _seChannels )
			{
				if ( ch.key == key && ch.isPlaying ) return true;
			}
			return false;
		}

		public bool IsPlayingVoice(string key)
		{
			return _voice.key == key && _voice.isPlaying;
		}

		public float GetBGMLength(string bgm)
		{
			AudioClip clip;
			if ( _bgms.TryGetValue(bgm, out clip) && null != clip ) return clip.length;
			return 0.0f;
		}

		// --------------------------------------------------------
		// Play
		// --------------------------------------------------------
		/// <summary>
		///  The BGM already playing under that key goes on (only its volume changes).
		/// </summary>
		public void PlayBGM(string bgm, float volume = 1.0f)
		{
			AudioClip clip;
			if ( !_bgms.TryGetValue(bgm, out clip) )
			{
				Debug.LogWarning("UnityAudioManager :: BGM not registered : " + bgm);
				return;
			}
			if ( _bgm.key == bgm && _bgm.isPlaying && !_bgm.stopAtEnd )
			{
				_bgm.volume = volume;
				Refresh(0);
				return;
			}
			Begin(_bgm, clip, bgm, volume, true, 0);
			_lastBgmTime = 0;
		}

		public void PlayJingle(string jingle, float volume, float ducking)
		{
			AudioClip clip = Clip(jingle);
			if ( null == clip ) return;
			_jingle.ducking = ducking;
			Begin(_jingle, clip, jingle, volume, false, 0);
		}

		public void PlayVoice(string vo)
		{
			PlayVoice(vo, 1.0f, 1.0f);
		}

		public void PlayVoice(string voice, float volume, float ducking = 1.0f)
		{
			AudioClip clip = Clip(voice);
			if ( null == clip ) return;
			_voice.ducking = ducking;
			Begin(_voice, clip, voice, volume, false, 0);
		}

		/// <summary>
		///  Plays at the volume it was registered with.
		/// </summary>
		public void PlaySE(string se)
		{
			Sound sound;
			float volume = _ses.TryGetValue(se, out sound) ? sound.volume : 1.0f;
			PlaySE(se, volume, 1, false, 0);
		}

		/// <summary>
		///  With limitation copies of se already sounding, the oldest of them starts again;
		///  duration is a fade-in.
		/// </summary>
		public void PlaySE(string se, float volume, int limitation, bool loop, float duration = 0.0f)
		{
			AudioClip clip = Clip(se);
			if ( null == clip ) return;

			Channel oldest = null;
			int count = 0;
			foreach ( var ch in _seChannels )
			{
				if ( ch.key != se || !ch.isPlaying ) continue;
				count++;
				if ( null == oldest || ch.order < oldest.order ) oldest = ch;
			}

			Channel channel = ( 0 < limitation && limitation <= count ) ? oldest : FreeSEChannel();
			Begin(channel, clip, se, volume, loop, duration);
		}

		public void PlayInstantSE(string se)
		{
			PlaySE(se);
		}

		// --------------------------------------------------------
		// Stop
		// --------------------------------------------------------
		public void StopBGM(float duration = 0.0f)
		{
			FadeOut(_bgm, duration);
		}

		public void StopJingle(float duration)
		{
			FadeOut(_jingle, duration);
		}

		public void StopSE(float duration)
		{
			foreach ( var ch in _seChannels ) FadeOut(ch, duration);
		}

		public void StopSE(string se, float duration)
		{
			foreach ( var ch in _seChannels )
			{
				if ( ch.key == se ) FadeOut(ch, duration);
			}
		}

		// --------------------------------------------------------
		// Internals
		// --------------------------------------------------------
		void Update()
		{
			Refresh(Time.unscaledDeltaTime);
			KeepLoop();
		}

		Channel NewChannel()
		{
			var ch = new Channel();
			ch.source = gameObject.AddComponent<AudioSource>();
			return ch;
		}

		Channel FreeSEChannel()
		{
			foreach ( var ch in _seChannels )
			{
				if ( !ch.isPlaying ) return ch;
			}
			var channel = NewChannel();
			_seChannels.Add(channel);
			return channel;
		}

		/// <summary>
		///  SE clips first, then BGM clips (a jingle may be registered as either).
		/// </summary>
		AudioClip Clip(string key)
		{
			Sound sound;
			if ( _ses.TryGetValue(key, out sound) ) return sound.clip;
			AudioClip clip;
			if ( _bgms.TryGetValue(key, out clip) ) return clip;
			Debug.LogWarning("UnityAudioManager :: not registered : " + key);
			return null;
		}

		void Begin(Channel ch, AudioClip clip, string key, float volume, bool loop, float fade_in)
		{
			ch.source.Stop();
			ch.source.clip	= clip;
			ch.source.loop	= loop;
			ch.key			= key;
			ch.volume		= volume;
			ch.order		= ++_order;
			ch.stopAtEnd	= false;
			if ( 0 < fade_in )
			{
				SetFade(ch, 0.0f, 1.0f, fade_in);
			}
			else
			{
				ch.fade		= 1.0f;
				ch.fadeTime	= 0;
			}
			ch.source.time = 0;
			ch.source.Play();
			Refresh(0);
		}

		void FadeOut(Channel ch, float duration)
		{
			if ( !ch.isPlaying ) return;
			if ( duration <= 0 )
			{
				StopChannel(ch);
				return;
			}
			SetFade(ch, ch.fade, 0.0f, duration);
			ch.stopAtEnd = true;
		}

		void SetFade(Channel ch, float from, float to, float duration)
		{
			ch.fade			= from;
			ch.fadeFrom		= from;
			ch.fadeTo		= to;
			ch.fadeTime		= duration;
			ch.fadeElapsed	= 0;
		}

		void StopChannel(Channel ch)
		{
			ch.source.Stop();
			ch.key			= null;
			ch.fadeTime		= 0;
			ch.stopAtEnd	= false;
		}

		/// <summary>
		///  Advances the fades by dt seconds and sets every source's volume.
		/// </summary>
		void Refresh(float dt)
		{
			if ( null == _bgm ) return;

			float ducking = 1.0f;
			if ( _voice.isPlaying && _voice.ducking < ducking ) ducking = _voice.ducking;
			if ( _jingle.isPlaying && _jingle.ducking < ducking ) ducking = _jingle.ducking;

			RefreshChannel(_bgm, dt, _masterBGMVolume * ducking);
			RefreshChannel(_jingle, dt, _masterBGMVolume);
			RefreshChannel(_voice, dt, _masterVoiceVolume);
			foreach ( var ch in _seChannels ) RefreshChannel(ch, dt, _masterSEVolume);
		}

		void RefreshChannel(Channel ch, float dt, float master)
		{
			if ( null == ch.key ) return;
			if ( 0 < ch.fadeTime )
			{
				ch.fadeElapsed += dt;
				float t = ch.fadeElapsed < ch.fadeTime ? ch.fadeElapsed / ch.fadeTime : 1.0f;
				ch.fade = ch.fadeFrom + (ch.fadeTo - ch.fadeFrom) * t;
				if ( 1.0f <= t )
				{
					ch.fadeTime = 0;
					if ( ch.stopAtEnd )
					{
						StopChannel(ch);
						return;
					}
				}
			}
			ch.source.volume = ch.volume * ch.fade * master;
		}

		/// <summary>
		///  Keeps the BGM inside its loop region.
		/// </summary>
		void KeepLoop()
		{
			Vector2 loop;
			if ( !_bgm.isPlaying || !_loops.TryGetValue(_bgm.key, out loop) ) return;

			float time = _bgm.source.time;
			if ( 0 < loop.y && loop.x + loop.y <= time )
			{
				// Past the end of the region: on from its start.
				_bgm.source.time = loop.x + (time - (loop.x + loop.y));
			}
			else if ( time < _lastBgmTime && time < loop.x )
			{
				// The clip came round to its beginning: on from the region's start.
				_bgm.source.time = loop.x + time;
			}
			_lastBgmTime = _bgm.source.time;
		}
	}	//	UnityAudioManager
}	//	Engine.Platform.Unity
