/*
 * Puzzle-side front end for audio. It turns BGM and SE identifiers into names and forwards them to
 * the shared audio manager singleton. PlayBGM(BGM) looks the asset up by type.alias(), while
 * LoadBGM fetches by type.filename(), and playback happens only if RawFetch finds an asset under
 * the name used. SE enum values index SoundName.seNames, so the enum order and that array must
 * line up. The Separate SE helpers map block types and item rarities to specific effects, and
 * PlayMatchSE reads the fever flag from the inherited _puzzleRule.
 */
using UnityEngine;
using System.Collections;
using Engine.Common;
using Engine.Sound;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using Game.Bacon;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Sound;
namespace Game.Bacon.Puzzle.Sound
{
	#region ItemReiryoku
	// 音周りのマネージャー
	#endregion
	public class SoundManager : PuzzleManager<SoundManager>
	{
		public IEnumerator LoadBGM (BGM type)
		{
			// Returns the coroutine without running it, so the caller must yield it or start it.
			return AssetPoolHelper.CoRawFetch (type.filename ());
		}

		public void PlayBGM (BGM type)
		{
			this.PlayBGM (type.alias ());
		}

		public void PlayBGM (string fileName)
		{
			IAsset asset = GameInstance.instance.assetPool.RawFetch (fileName);
			// An asset that is not in the pool gives a warning and no playback, not an exception.
			if (asset == null) {
				Debug.LogWarning ("BGM is not Loaded : " + fileName);
				return;
			}
			// Playback starts only inside the registration callback, at a fixed volume of 0.4.
			Singleton<AudioManagerHolder>.instance.audioManager.RegistBGM (fileName, asset.path, delegate() {
				Singleton<AudioManagerHolder>.instance.audioManager.PlayBGM (fileName, 0.4f);
			});
		}

		/// <summary>
		/// BGM を停止する
		/// </summary>
		/// <param name="duration">Duration.</param>
		public void StopBGM (float duration = 1.0f)
		{
			Singleton<AudioManagerHolder>.instance.audioManager.StopBGM (duration);
		}

		public float GetBGMLength (string fileName)
		{
			return Singleton<AudioManagerHolder>.instance.audioManager.GetBGMLength (fileName);
		}
		/// <summary>
		/// 効果音を再生する
		/// </summary>
		/// <param name="type">Type.</param>
		public void PlaySE (SEType type, int limitation = 1, bool isLoop = false, float volume = 0.1f, float duration = 0.0f)
		{
			// The (int)type index reads seNames directly, so an SEType value past the end of the
			// array throws IndexOutOfRangeException.
			Singleton<AudioManagerHolder>.instance.audioManager.PlaySE (SoundName.seNames [(int)type], volume, limitation, isLoop, duration);

		}

		public void StopSE (SEType type)
		{
			Singleton<AudioManagerHolder>.instance.audioManager.StopSE (SoundName.seNames [(int)type], 0.25f);
		}


		#region Separate SE

		/// <summary>
		/// ブロック生成時のSE
		/// </summary>
		/// <param name="type">Type.</param>
		public void PlayGenerateSE (Type.BlockType type)
		{
			// Drink uses the same sound as both bomb types, and any type not listed plays nothing.
			switch (type) {
			case Game.Bacon.Puzzle.Type.BlockType.Drink:
			case Game.Bacon.Puzzle.Type.BlockType.Bomb:
			case Game.Bacon.Puzzle.Type.BlockType.CrossBomb:
				PlaySE (SEType.BombGenerate);
				break;
			case Game.Bacon.Puzzle.Type.BlockType.Character:
				PlaySE (SEType.CharacterGenerate);
				break;
			}
		}

		/// <summary>
		/// ブロックマッチ時のSE
		/// </summary>
		/// <param name="type">Type.</param>
		public void PlayMatchSE (Type.BlockType type)
		{
			switch (type) {
			case Game.Bacon.Puzzle.Type.BlockType.Normal:
				// Normal blocks make a sound only during fever time. Outside fever they are
				// silent.
				if (_puzzleRule.isFeverTime) {
					PuzzleManager<SoundManager>.instance.PlaySE (SEType.FeverErase);
				}
				break;
			case Game.Bacon.Puzzle.Type.BlockType.Character:
			case Game.Bacon.Puzzle.Type.BlockType.Bomb:
			case Game.Bacon.Puzzle.Type.BlockType.CrossBomb:
				PlaySE (SEType.EffectBomb);
				break;
			case Game.Bacon.Puzzle.Type.BlockType.Drink:
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// アイテムブロックマッチ時のSE
		/// </summary>
		/// <param name="rarity">Rarity.</param>
		public void PlayItemGetSE (Game.Bacon.Puzzle.Model.ItemRarity rarity)
		{
			// Normal and Rare share one sound. Any other rarity plays nothing.
			switch (rarity) {
			case Game.Bacon.Puzzle.Model.ItemRarity.Normal:
			case Game.Bacon.Puzzle.Model.ItemRarity.Rare:
				PlaySE (SEType.ItemGetNormal);
				break;
			case Game.Bacon.Puzzle.Model.ItemRarity.SuperRare:
				PlaySE (SEType.ItemGetRare);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// アイテムブロック生成時のSE
		/// </summary>
		/// <param name="rarity">Rarity.</param>
		public void PlayItemGenerateSE (Game.Bacon.Puzzle.Model.ItemRarity rarity)
		{
			// Same grouping as PlayItemGetSE: Normal and Rare share a sound, and other rarities
			// are silent.
			switch (rarity) {
			case Game.Bacon.Puzzle.Model.ItemRarity.Normal:
			case Game.Bacon.Puzzle.Model.ItemRarity.Rare:
				PlaySE (SEType.ItemGenerateNormal);
				break;
			case Game.Bacon.Puzzle.Model.ItemRarity.SuperRare:
				PlaySE (SEType.ItemGenerateRare);
				break;
			default:
				break;
			}
		}
		#endregion

	}
}
