/*
 * Shows one chapter node on the route map: its labels, a circular progress fill and a tint for the
 * chapter's character. ChapterRouteView calls Init, SetTarget, SetPercentage and SetAccesibility
 * in that order, then SetAsCurrent for the selected node. Because SetAsCurrent runs last, its
 * character colours override the white or dimmed colours set earlier. SetTarget stores the
 * character and chapter that Goto later hands to the scene when an unlocked node is tapped.
 */
using Game.Bacon.View;
using Game.Manager;
using Game.Model;
using DG.Tweening;
using UnityEngine;
using Engine.Platform.Unity;

namespace Game.Bacon.Map
{
	/// <summary>
	/// チャプターノードビュー.
	/// </summary>
	public class ChapterNodeView : NodeView
	{
		[SerializeField] private UISprite circleSprite;
		[SerializeField] private UISprite bgSprite;
		[SerializeField] private UILabel chapterLabel;
		[SerializeField] private UILabel titleLabel;
		[SerializeField] private UILabel percentageLabel;
		[SerializeField] private UILabel achieveLabel;
		
		private Bacon.View.ChapterMapView _scene;
		private int _characterId;
		private int _chapterNo;
		
		
		// 初期化
		public void Init(ChapterMapView scene, string chapter_text, string title_text)
		{
			_scene = scene;
			
			chapterLabel.text = chapter_text;
			titleLabel.text = title_text;
		}
		
		
		// 現在地として色付け
		public void SetAsCurrent(string character_id)
		{
			// character_id must parse as an int that indexes both Constants colour lists; a
			// non-numeric id throws here.
			int id = int.Parse (character_id);
			Color col = Constants.characterLabelColorList [id];
			
			// ラベルを指定キャラクターカラーにする
			chapterLabel.color = col;
			titleLabel.color = col;
			percentageLabel.color = col;
			achieveLabel.color = col;
			
			// Circleの色を変更ニャ
			circleSprite.spriteName = circleSprite.spriteName.Replace ("white", Constants.characterColorStringList [int.Parse (character_id)]);
			
			// Bgの色を変更ニャ
			bgSprite.spriteName = bgSprite.spriteName.Replace ("white", Constants.characterColorStringList [int.Parse (character_id)]);
		}
		
		
		// ノードのタイプごとのタグを設定して色を変更する
		public void SetTarget(string character_id, int chapter)
		{
			_characterId = int.Parse (character_id);
			_chapterNo = chapter;
			
			// Character "0" gets plain white labels; other ids keep the prefab colours.
			if ("0" == character_id)
			{
				chapterLabel.color = Color.white;
				titleLabel.color = Color.white;
				percentageLabel. color = Color.white;
				achieveLabel.color = Color.white;
			}
		}
		
		
		// ノードごとにパーセンテージを適用させ、バー&ラベルを初期化
		// 段階的に進捗率を変更
		public void SetPercentage(float p, float delay, float duration)
		{
			// A negative value marks a locked chapter, and the fill and label then stay as the
			// prefab set them.
			if(0 > p)
			{
				return;
			}
			
			TaskSequencer seq = new TaskSequencer();
			seq.Append (new DelayObserver(delay, null));
			
			seq.Append (()=>
			            {
				// Tweens from 0 to p after the delay, treating the value as a percentage: p = 50
				// gives fillAmount 0.5 and the label "50%", with the text truncated to a whole
				// number.
				DOTween.To((pNewValue)=>
				{
					circleSprite.fillAmount = pNewValue / 100f;
					percentageLabel.text = ((int)pNewValue) + "%";
				}, 0, p, duration)
					.SetEase (Ease.OutQuad);
			});
			seq.Run ();
		}
		
		
		// ノードのアクセスの可不可を適用する
		// UnlockされているかどうかはProgressが-1より大きいかで判定
		public void SetAccesibility(int flag)
		{
			// 開放されている場合
			if (0 <= flag)
			{
				// ノードタップしたらタイプ別で飛ばす
				this.tappedAction += Goto;
			}
			// 開放されていない場合
			else
			{
				// Locked chapters hide their title and draw every label in white at 25% alpha.
				titleLabel.text = "?????";
				chapterLabel.color = new Color(1, 1, 1, .25f);
				titleLabel.color = new Color(1, 1, 1, .25f);
				percentageLabel.color = new Color(1, 1, 1, .25f);
				achieveLabel.color = new Color(1, 1, 1, .25f);
			}
		}
		
		
		// エピソードシーンに飛ばす
		private void Goto(Object obj)
		{
			// Uses the ids stored by SetTarget and the scene stored by Init.
			_scene.GotoEpisode(_characterId, _chapterNo);
		}
	}
}
