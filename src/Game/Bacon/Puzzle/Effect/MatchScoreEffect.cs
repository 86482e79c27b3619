/*
 * Shows a match's score as a label that fades out while rising. SetModel stores the model and
 * writes its score into the label, Play restarts the fade-and-rise sequence built by
 * ShowAnimation, and when that sequence completes the effect calls onStop so the pool can take it
 * back. Stop kills the sequence and hides the label.
 */
using UnityEngine;
using DG.Tweening;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Effect
{
    public class MatchScoreEffect : Effect
    {
        public UILabel label;

        private MatchModel _model;
        public MatchModel model
        {
            get { return _model; }
        }

        private Tween _tween;

        public void SetModel(MatchModel model)
        {
            // A null model is ignored, so the label keeps whatever text it had.
            if (model == null)
            {
                return;
            }

            _model = model;

            SetText(_model.score.ToString());
        }

        public void SetText(string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }

        public override void Play(UIDrawCall drawCall)
        {
            // Killing the old sequence first keeps two from running on the same label; a killed
            // sequence skips its OnComplete.
            if (_tween != null)
            {
                _tween.Kill();
            }
            _tween = ShowAnimation();
        }

        public override void Play()
        {
            Play(null);
        }

        public override void Stop()
        {
            if (_tween != null)
            {
                _tween.Kill();
            }

            if (label != null)
            {
                label.alpha = 0f;
            }
        }

        public Tween ShowAnimation(System.Action callback = null)
        {
            if (label == null)
            {
                // Without a label there is nothing to animate and no sequence is returned.
                return null;
            }

            label.alpha = 1f;

            // Both tweens start at 0 and run 0.5 s together: alpha goes from 1 to 0, and the label
            // rises 25 units from where it currently sits, e.g. y 10 to 35.
            Tween tween1 = DOTween.To(() => label.alpha, (x) => { label.alpha = x; }, 0f, 0.5f).SetEase(Ease.Linear);
            Tween tween2 = label.transform.DOLocalMoveY(label.transform.localPosition.y + 25f, 0.5f).SetEase(Ease.OutSine);

            Sequence seq = DOTween.Sequence();
            seq.Insert(0f, tween1);
            seq.Insert(0f, tween2);
            seq.OnComplete(() =>
            {
                if (onStop != null)
                {
                    onStop(this);
                }
            });

            return seq;
        }
    }
}
