/*
 * Loads, plays and unloads character voice clips through the shared audio manager. Each voice is
 * loaded as an asset and registered under its own name as an SE, then played by that name.
 * _currentVoice keeps the last started name so isPlaying can ask about it. PlayVoice by type picks
 * a name from VoiceName.voiceNames using the character id and the VoiceType index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Engine.Common;
using Engine.Platform.Unity.Asset;
using Game.Bacon.Puzzle.Common;

namespace Game.Bacon.Puzzle.Sound
{
	#region ItemReiryoku
	// ボイス周りの管理を行う
	#endregion
	public class VoiceManager : PuzzleManager<VoiceManager>
	{
		/// <summary>
		/// Stays empty until a PlayVoice call gets past both early returns.
		/// </summary>
		string _currentVoice = string.Empty;

		public string currentVoiceName {
			get {
				return _currentVoice;
			}
		}

		public bool isPlaying() 
		{
			return Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.IsPlayingVoice (_currentVoice);
		}

		/// <summary>
		/// TYPE指定でボイスを再生する
		/// </summary>
		/// <param name="charaId">CharaI.</param>
		/// <param name="type">Type.</param>
		public void PlayVoice (string charaId, VoiceType type)
		{
			// An unknown charaId throws KeyNotFoundException from the dictionary indexer, and a
			// type index past the forty entries throws as well.
			PlayVoice (VoiceName.voiceNames [charaId] [(int)type]);
		}

		/// <summary>
		/// 名称指定でボイスを再生する
		/// </summary>
		/// <param name="name">Name.</param>
		public void PlayVoice (string name, float volume = 1.0f)
		{
			// ボイスがなければ何もしない...エラーではないのでログも出さない
			if (string.IsNullOrEmpty (name)) {
				return;
			}
			// 再生中のものがあればなにもしない
			if (Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.IsPlayingVoice (name)) {
				// A voice that is already playing is not restarted, and _currentVoice stays
				// unchanged in that case.
				return;
			}
			_currentVoice = name;
			Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.PlayVoice (name, volume);
		}

		/// <summary>
		/// 単体のボイスをロードする
		/// </summary>
		/// <returns>The voice.</returns>
		/// <param name="voiceName">Voice name.</param>
		public IEnumerator LoadVoice (string voiceName)
		{
			yield return AssetPoolHelper.CoLoad (voiceName);
			// Fetches only after CoLoad has finished. Single loads register at volume 1.0, while
			// batch loads use 0.95.
			IAsset asset = GameInstance.instance.assetPool.Fetch (voiceName);
			Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.RegistSE (voiceName, asset.asset, 1.0f);
		}

		/// <summary>
		/// 複数のボイスをロードする
		/// </summary>
		/// <returns>The voice.</returns>
		/// <param name="voiceNames">Voice identifiers.</param>
		public IEnumerator LoadVoice (string[] voiceNames)
		{
		
			// Loads one name after another, yielding once per name. A null array throws on Length.
			for (int i = 0; i < voiceNames.Length; i++) {
				yield return AssetPoolHelper.CoLoad (voiceNames [i]);
				IAsset asset = GameInstance.instance.assetPool.Fetch (voiceNames [i]);
				Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.RegistSE (voiceNames [i], asset.asset, 0.95f);
			}
		}

		/// <summary>
		/// キャラのボイスデータをアンロードする
		/// </summary>
		/// <param name="charaId">Chara identifier.</param>
		public void UnLoadVoice (string charaId)
		{
		
			// Throws for an unknown id. It calls UnloadSE for every listed name, whether or not
			// that name was loaded.
			var voiceNames = VoiceName.voiceNames [charaId];
			for (int i = 0; i < voiceNames.Length; i++) {
				Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.UnloadSE (voiceNames [i]);
			}
		}

	}
}
