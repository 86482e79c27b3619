/*
 * Fills a result dialog for a finished episode with the character's full name as the title, the
 * result message, an optional affection-gain line and a route gauge. Init must run first, because
 * it builds _panelList. ShowTransition walks that list and fades each panel in, starting a new one
 * every 0.25 seconds. Gain lines are clones of a template label.
 */
namespace Game.Bacon.Novel
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using DG.Tweening;
	using Engine.Platform.Unity.NGUI.Dialog;
	using Engine.Platform.Unity.NGUI;
	using Engine.Platform.Unity;
	
	using Game.Model;
	using static Game.Model.MasterModel;
	using Game.Bacon.Map;
	
	
	public class StoryResultDialogContent : DialogContent
	{

		[SerializeField]
		private UILabel titleLabel;
		
		[SerializeField]
		private UILabel descriptionLabel;
		
		[SerializeField]
		private InteractionView okButton;
		
		private StoryResultModel _model;
		

		[SerializeField]
		private RouteGaugeView _gauge;
		
		private List<UIPanel> _panelList;


		[SerializeField]
		private UILabel _lineLabelSrc;

		[SerializeField]
		private UILabel _lineValueSrc;
		
		private List<GameObject> _lines;



		public void Init(StoryResultModel model, EpisodeModel episode)
		{
			_lines = new List<GameObject>();
			_panelList = new List<UIPanel>();


			// An episode with an event type shows a blank first gauge label instead of "Sad".
			var isEvent = !string.IsNullOrEmpty(episode.eventType);


			_model = model;
			
			titleLabel.text = episode.charaMaster().FullNameJp();
			descriptionLabel.text = _model.displayMessage;
			
			okButton.tappedAction += _ => {
				dialog.Confirm(new EventData());
			};
			
			// A gain line appears only when affection rose. A negative choiceIndex labels it as a
			// scenario clear, otherwise as a choice; for example, going from 10 to 15 shows "+5".
			if(model.beforeLove < model.afterLove){
				if(model.choiceIndex < 0){
					AddLine("シナリオクリア", model.afterLove-model.beforeLove);
				}else{
					AddLine("選択肢", model.afterLove-model.beforeLove);
				}
			}

			// The template is hidden only after AddLine has cloned it, so any clones keep the
			// active state they were copied with.
			_lineLabelSrc.gameObject.SetActive(false);
			
			
			
			// With loveMax at zero the gauge is not set up, and its panel never joins _panelList.
			if(_model.loveMax == 0) return;
			
			var labels = new string[]{"Sad", "Good", "True"};
			if(isEvent){
				labels = new string[]{" ", "Good", "True"};			
			}

			// The three thresholds pair in order with the three labels.
			_gauge.Init (new List<string>(labels),
			             new List<int>(new int[]{model.loveNormalThreshold, model.loveHappyThreshold, model.loveMax}),
			             model.beforeLove, model.afterLove,
			             Color.white, new Color(0.5f, 0.5f, 0.0f), Color.white);

			_panelList.Add(_gauge.GetComponent<UIPanel>());

		}
		
		
		private IEnumerator ShowTransition(){
			
			foreach(var panel in _panelList){
				PanelTransition(panel);
				yield return new WaitForSeconds(0.25f);
			}
			
		}
		
		
		private void PanelTransition(UIPanel panel)
		{
			
			DOTween.To (delegate (float pNewValue) {
				panel.alpha = pNewValue;
				panel.Update();
			}, 0.0f, 1.0f, 0.5f);
		}
		
		
		/// <summary>
		/// Writes the texts onto the template and then clones it. Each new line sits 50 units lower
		/// per existing line, so the first clone sits at the template position and a second one 50
		/// below.
		/// </summary>
		private void AddLine(string label, int value)
		{
			_lineLabelSrc.text = label;
			_lineValueSrc.text = "+"+value;
			var line = Object.Instantiate(_lineLabelSrc.gameObject) as GameObject;
			line.transform.ResetTo(gameObject);
			
			line.transform.localPosition = _lineLabelSrc.transform.localPosition;
			line.transform.localPosition += Vector3.down*_lines.Count*50.0f;
			
			_lines.Add(line);
			
			// Registers the panel on the clone's parent so ShowTransition fades it in.
			_panelList.Add(line.transform.parent.GetComponent<UIPanel>());
		}
		
		
	}

}
