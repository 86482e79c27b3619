/*
 * A debug overlay that shows the counters of a StageResultModel in labels. SetModel stores the
 * model and refreshes the labels. A tap switches the overlay between shown and hidden by setting
 * the widget's alpha to 1 or 0.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Utility;
using UnityEngine;

namespace Game.Bacon.Puzzle.View
{
    public class DebugLogView : InteractionView
    {
        public UILabel blockLabel;
        public UILabel matchLabel;
        public UILabel comboLabel;
        public UILabel feverLabel;
        public UILabel drinkLabel;
        public UILabel bombLabel;
        public UILabel itemLabel;
        public UILabel itemGetLabel;
        public UILabel targetLabel;
        public UILabel targetGetLabel;
        
        private StageResultModel _model;
        
        public void UpdateView()
        {
            if (_model == null)
            {
                return;
            }
            // Labels left unassigned are skipped, because SetText ignores null labels.
            UILabelExtension.SetText(blockLabel, _model.blockNum);
            UILabelExtension.SetText(matchLabel, _model.matchNum);
            UILabelExtension.SetText(comboLabel, _model.comboNum);
            UILabelExtension.SetText(feverLabel, _model.feverNum);
            UILabelExtension.SetText(drinkLabel, _model.drinkNum);
            UILabelExtension.SetText(bombLabel, _model.bombNum);
            UILabelExtension.SetText(itemLabel, _model.dropItemNum);
            UILabelExtension.SetText(itemGetLabel, _model.dropItemNum);
            UILabelExtension.SetText(targetLabel, _model.targetNum);
            UILabelExtension.SetText(targetGetLabel, _model.targetGetNum);
        }
        
        // MARK: - Data

        public StageResultModel model
        {
            get { return _model; }
        }
        
        public void SetModel(StageResultModel model)
        {
            // A null model is ignored. The old model and the text already on screen stay as they
            // are.
            if (model == null)
            {
                return;
            }
            _model = model;
            // The labels are refreshed only here. After the model's counters change, UpdateView
            // has to be called again to show them.
            UpdateView();
        }

        public void Show()
        {
            if (widget != null)
            {
                widget.alpha = 1;
            }
        }

        public void Dismiss()
        {
            if (widget != null)
            {
                widget.alpha = 0;
            }
        }

        public override void OnTapped()
        {
            // The exact comparison with 0 works because Dismiss sets 0 exactly. Any other alpha
            // counts as shown, so the tap hides the overlay.
            if (this.widget.alpha == 0f)
            {
                Show();
            }
            else
            {
                Dismiss();
            }
        }
    }
}
