/*
 * Drives the two chibi characters and their speech bubbles beside a puzzle in reaction to puzzle
 * events. Init must run first: it loads the target character's ChibiTheaterModel from the
 * ChibiTheaterManager singleton, caches the combo cycle length and voice volume, builds one
 * MessageQueue per side and starts both characters idling. Event methods such as PuzzleStart,
 * FeverStart, ComboUpdate, LastBonus and DrinkFull pull a ChibiActionModel from that model and
 * send it through PlayTargetAction, which plays the voice, shows the line and plays the motion
 * together. Chika only changes motion and never gets a voice here.
 */
using UnityEngine;
using Engine.Common;
using Game.Bacon.Puzzle.View;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.View.ChibiCharacter;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Type;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.Puzzle
{
	public class ChibiTheaterController : MonoBehaviour
	{
		Model.ChibiTheaterModel _targetModel;
		/// <summary>
		/// Used when Init is not called. Init overwrites it and passes it both to the manager
		/// lookup and to the target character's Init.
		/// </summary>
		string _targetCharacterId = "2";
		/// <summary>
		/// Number of combo actions in one cycle, read once from the model. ComboUpdate wraps any
		/// combo count into the range 1 to this value.
		/// </summary>
		int _comboKeyMax;
		MessageQueue _chikaMessage;
		MessageQueue _targetMessage;
		float _volume = 1.0f;
		
		public GameObject chikaMessageContent;
		public GameObject targetMessageContent;
		public ChibiCharacterController chikaCharacter;
		public ChibiCharacterController targetCharacter;

		void Start()
		{


		}

		public void Init(string targetCharacterId)
		{

			_targetCharacterId = targetCharacterId;
			//対象モデルの取得
			_targetModel = Singleton<ChibiTheaterManager>.instance.GetChibiTheater(_targetCharacterId);

			_comboKeyMax = _targetModel.ComboKeyMax();


			_volume = _targetModel.GetVolume();

			//メッセージ生成
			_chikaMessage = MessageQueue.Create(gameObject, NGUIText.Alignment.Right);
			// Each queue is reparented under its content object when one is assigned, then zeroed
			// locally so it sits at that anchor's origin.
			if(chikaMessageContent != null) _chikaMessage.transform.parent = chikaMessageContent.transform;
			_chikaMessage.transform.localPosition = Vector3.zero;			


			_targetMessage = MessageQueue.Create(gameObject, NGUIText.Alignment.Left);
			if(targetMessageContent != null) _targetMessage.transform.parent = targetMessageContent.transform;
			_targetMessage.transform.localPosition = Vector3.zero;


			if(chikaCharacter != null)
			{
				chikaCharacter.Init("1", CharacterType.Hero);
				chikaCharacter.SetScale(0.68f, 0.68f);
				chikaCharacter.Play(ChibiState.DW_Wait);				
			}

			if(targetCharacter != null)
			{
				targetCharacter.Init(_targetCharacterId, CharacterType.Target);
				// The target gets a negative x scale where chika's is positive, so the two are set
				// up opposite each other.
				targetCharacter.SetScale(-0.68f, 0.68f);
				targetCharacter.Play(ChibiState.Wait);
			}

		}

		public void PlayTargetAction(ChibiActionModel action)
		{
            // Model getters can return null when no action is set for an event, and this makes
            // those calls do nothing.
            if(action == null) return;

			// An action is dropped whole, with no line and no motion, while any voice is still
			// playing, or when its voice matches the one last played, so one repeated event cannot
			// restart the same voice.
			if (PuzzleManager<VoiceManager>.instance.isPlaying() || PuzzleManager<VoiceManager>.instance.currentVoiceName == action.voice) {
				return;
			}

			// ボイスはかぶらないように
            PuzzleManager<VoiceManager>.instance.PlayVoice(action.voice, _volume);

            //メッセージセット
            PushTargetMessage(action.serifu);

            //モーションセット
            targetCharacter.Play(action.motion);
        }

		public void PushChikaMessage(string message, float duration = 1f, bool immediately=false)
		{
			if(_chikaMessage != null)
			{
				_chikaMessage.PushMessage(message, duration, immediately);
			}			
		}

		public void PushTargetMessage(string message, float duration = 1f, bool immediately=false)
		{
			// Empty or null lines are skipped, so actions with voice and motion but no text show
			// no bubble.
			if(_targetMessage != null && !string.IsNullOrEmpty(message))
			{
				_targetMessage.PushMessage(message, duration, immediately);
			}
		}

		public void PuzzleStart()
		{

            ChibiActionModel action = _targetModel.GetStartAction();
            PlayTargetAction(action);
            chikaCharacter.Play(ChibiState.DW_Wait);
		}

		public void PuzzleEnd()
		{
			targetCharacter.Play(ChibiState.Delight);
			chikaCharacter.Play(ChibiState.DW_Delight);
		}

		public void FeverStart()
		{
            ChibiActionModel action = _targetModel.GetFeverAction();
            PlayTargetAction(action);
            chikaCharacter.Play(ChibiState.DW_Fever);
		}

		public void FeverEnd()
		{
			targetCharacter.Play(ChibiState.Wait);
			
			// Only a fever motion is reset, so a different state set while fever ran, such as
			// DW_Hurry from CountDownStart, is kept.
			if(chikaCharacter.state == ChibiState.DW_Fever)
			{
				chikaCharacter.Play(ChibiState.DW_Wait);
			}
		}

		public void ComboUpdate(int combo)
		{
			int index;
			
			// Maps the combo count into 1 to _comboKeyMax rather than 0 to max minus 1. With a max
			// of 5, combo 7 gives 2 and combo 10 gives 5, so every fifth combo uses the last key.
			if((combo % _comboKeyMax) == 0)
			{
				index = _comboKeyMax;
			}
			else
			{
				index = combo % _comboKeyMax;
			}
			
			// Combo steps with no action set in the model are skipped and play nothing.
			if(_targetModel.ExistsComboAction(index))
			{
				ChibiActionModel action = _targetModel.GetComboAction(index);
				PlayTargetAction(action);
			}
		}

		public void ComboEnd()
		{

		}

		public void CountDownStart()
		{
			chikaCharacter.Play(ChibiState.DW_Hurry);
		}

		public void LastBonus()
		{
			ChibiActionModel action = _targetModel.GetLastBonusAction();
			PlayTargetAction(action);
			chikaCharacter.Play(ChibiState.DW_Happy);
		}

		public void DrinkFull()
		{
			PlayTargetAction(_targetModel.GetEnergyDrinkAction());
		}

        public void ExecuteEffectBlock(BlockType type)
        {
            if (type == BlockType.Character)
            {
                PlayTargetAction(_targetModel.GetSpecialAction());
            }
        }

		public void StateChange(string id)
		{

		}

		public void StateExtend()
		{
			chikaCharacter.Play(ChibiState.DW_Hurry);
		}

		public void ResetBlocks()
		{

		}
	}
}
