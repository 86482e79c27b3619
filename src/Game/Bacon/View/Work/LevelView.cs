/*
 * Shows a work level result: the level, the experience gained, the experience left to the next
 * level, and a gauge. Init stores the experience table and the before and after totals. UpdateView
 * then draws the starting state, and ExpGaugeAnimation animates the gauge from there to the after
 * total. Each time the animated gauge fills, OnGaugeMax empties it, raises the shown level by one
 * with a floating label, and starts the next pass. _currentProgress holds the amount still to
 * animate.
 */
using System;
using System.Collections.Generic;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;
using Engine.Common;
using static Game.Model.PuzzleEndModel;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.View.Work
{
	public class LevelView : InteractionView
	{
		public UILabel levelLabel;
		public UILabel addExpLabel;
		public UILabel nextExpLabel;
		public UILabel levelUpLabel;
		public ExpGaugeView expGaugeView;

		private List<ExpTableModel> _expMaster;

		private int _beforeExp;
		private int _afterExp;

		/// <summary>
		/// Gauge distance still to animate, in whole levels plus a fraction; each full pass in
		/// StartGaugeAnimation takes one off.
		/// </summary>
		private float _currentProgress;

		/// <summary>
		/// Blanks the labels until UpdateView fills them, and hides the level-up template, because
		/// LevelUp animates copies of it rather than the template itself.
		/// </summary>
		protected override void Start () 
		{
			if(levelLabel != null)
			{
				levelLabel.text = string.Empty;
			}
			if(addExpLabel != null)
			{
				addExpLabel.text = string.Empty;
			}
			if(nextExpLabel != null)
			{
				nextExpLabel.text = string.Empty;
			}
			if(levelUpLabel != null)
			{
				levelUpLabel.alpha = 0f;
			}
		}

		public void Init(List<ExpTableModel> expMaster, int beforeExp, int afterExp)
		{
			_expMaster = expMaster;

			_beforeExp = beforeExp;
			_afterExp = afterExp;
		}

		public void UpdateView()
		{
			var level = new Game.Model.Work.WorkLevelModel(_expMaster);

			//最大レベルか
			if(level.IsMax(_beforeExp))
			{
				UpdateMaxLevel(level);
				return;
			}

			//レベル算出
			var before = level.GetCurrentExpTable(_beforeExp);
			var beforeNext = level.GetNextExpTable(_beforeExp);

			var after = level.GetCurrentExpTable(_afterExp);
			var afterNext = level.GetNextExpTable(_afterExp);

			//nullチェック
			if(before == null || beforeNext == null || after == null || afterNext == null)
			{
				return;
			}

			//レベル
			if(levelLabel != null)
			{
				// Shows the before level; LevelUp adds one for each filled gauge during the
				// animation, so the label ends on the after level.
				levelLabel.text = before.level.ToString();
			}

			//獲得経験値
			if(addExpLabel != null)
			{
				var addExp = _afterExp - _beforeExp;
				addExpLabel.text = "+" + addExp.ToString();
			}


			//次のレベルまで残り
			var nextExp = afterNext.exp - _afterExp;
			if(nextExpLabel != null)
			{
				nextExpLabel.text = nextExp.ToString();
			}
			//ゲージ
			if(expGaugeView != null)
			{
				//現在の経験値
				var progress = (float)(_beforeExp - before.exp) / (float)(beforeNext.exp - before.exp);
				expGaugeView.SetValue(progress);
			}
		}

		/// <summary>
		/// animate is true only when called from ExpGaugeAnimation; UpdateView sets the full gauge
		/// at once.
		/// </summary>
		private void UpdateMaxLevel(Game.Model.Work.WorkLevelModel level, bool animate = false)
		{
			var current = level.GetMaxExpTable();

			//レベル
			if(levelLabel != null)
			{
				levelLabel.text = current.level.ToString();
			}

			//獲得経験値
			if(addExpLabel != null)
			{
				var addExp = _afterExp - _beforeExp;
				addExpLabel.text = "+" + addExp.ToString();
			}

			//次のレベルまで残り
			if(nextExpLabel != null)
			{
				nextExpLabel.text = "-";
			}

			//満タン
			if(expGaugeView != null)
			{
				expGaugeView.SetValue(1f, animate);
			}
		}

		private void LevelUp()
		{
			//SE
			PuzzleManager<SoundManager>.instance.PlaySE(SEType.LevelUp, 8);
			//レベルアップ
			if(levelLabel != null)
			{
				// Reads back the number written by UpdateView or an earlier LevelUp and adds one.
				var level = int.Parse(levelLabel.text);
				levelLabel.text = (level + 1).ToString();
			}
			//上に文字が上がるやつ
			if(levelUpLabel != null)
			{
				// A copy is animated under the same parent, so several level-ups can float at once
				// while the template stays hidden.
				var go = InstantiateTo(levelUpLabel.gameObject, levelUpLabel.transform.parent.gameObject);
				var label = go.GetComponent<UILabel>();
				LevelUpTween(label);
			}
		}

		public void ExpGaugeAnimation()
		{
			if(expGaugeView == null)
			{
				return;
			}
			var level = new Game.Model.Work.WorkLevelModel(_expMaster);
			
			//最大レベルか
			if(level.IsMax(_afterExp))
			{
				UpdateMaxLevel(level, true);
				return;
			}
			
			//レベル算出
			var before = level.GetCurrentExpTable(_beforeExp);
			var after = level.GetCurrentExpTable(_afterExp);
			var afterNext = level.GetNextExpTable(_afterExp);

			// Whole levels gained plus the fraction into the after level, e.g. level 3 to 5 with
			// an after table at 300, the next at 400 and a total of 350 gives 2.5.
			_currentProgress = after.level - before.level;
			_currentProgress += (float)(_afterExp - after.exp) / (float)(afterNext.exp - after.exp);

			//ゲージ設定
			StartGaugeAnimation();
		}

		private void StartGaugeAnimation()
		{
			PuzzleManager<SoundManager>.instance.PlaySE(SEType.GainExp, 1);
			// At 1 or more the gauge fills and OnGaugeMax starts another pass, and the value drops
			// by one each pass. So 2.5 gives two level-ups and a final animation to 0.5 with no
			// callback.
			if(_currentProgress >= 1f)
			{
				expGaugeView.SetValue(_currentProgress, true, OnGaugeMax);
				_currentProgress--;
			}
			else
			{
				expGaugeView.SetValue(_currentProgress, true);
			}
		}

		private void OnGaugeMax()
		{
			// Empties the gauge so the next pass fills from zero.
			expGaugeView.SetValue(0f);
			LevelUp();
			StartGaugeAnimation();
		}

		public Tween LevelUpTween(UIWidget widget, Action onComplete = null)
		{
			if(widget == null)
			{
				// An empty sequence lets callers chain on the result even without a widget.
				return DOTween.Sequence();
			}
			
			widget.alpha = 0f;
			// The label starts 60 units low and rises 60 over 0.75s. It fades in during the first
			// 0.25s and fades out from 0.5s, so it vanishes as the rise ends.
			widget.transform.LocalPositionY(-60f);

			var tween1 = DOTween.To( () => widget.alpha, x => widget.alpha = x, 1f, 0.25f).SetEase(Ease.OutSine);//ふわっと出現
			var tween2 = widget.transform.DOLocalMoveY(widget.transform.localPosition.y + 60f, 0.75f).SetEase(Ease.OutSine);//60だけローカル位置移動
			var tween3 = DOTween.To( () => widget.alpha, x => widget.alpha = x, 0f, 0.25f).SetEase(Ease.OutSine);//ふわっと消える

			var sequence = DOTween.Sequence();
			sequence.Insert(0f, tween1);
			sequence.Insert(0f, tween2);
			sequence.Insert(0.5f, tween3);
			sequence.OnComplete(() => {
				if(onComplete != null)
				{
					onComplete();
				}
			});

			return sequence;
		}
	}
}
