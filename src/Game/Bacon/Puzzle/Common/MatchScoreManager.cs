/*
 * Shows a floating score for a match: Init fills the shared EffectManager pool with ten
 * MatchScoreEffect instances under one prefab path, and each ShowMatchScoreView call takes one,
 * gives it the match model for its text, places it on the match's main block and plays it.
 */
using UnityEngine;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Effect;

namespace Game.Bacon.Puzzle.Common
{
    public class MatchScoreManager : PuzzleManager<MatchScoreManager>
    {
        private static string _particlePath = "Prefabs/Effects/MatchScore";

        public override void Init(PuzzleRuleModel puzzleRule)
        {
            base.Init(puzzleRule);

            // EffectManager.Init empties every queue, so it has to run before this call for these
            // ten instances to stay in the pool.
            EffectManager.instance.PreEnqueueEffect<MatchScoreEffect>(_particlePath, 10);
        }

        public void ShowMatchScoreView(MatchModel model, GameObject parent = null)
        {
            if (model == null)
            {
                return;
            }

            BlockController mainBlock = model.MainBlock();
            MatchScoreEffect effect = EffectManager.instance.GetEffect<MatchScoreEffect>(_particlePath);
            effect.SetModel(model);
            effect.transform.position = mainBlock.transform.position;
            effect.Play();
        }
    }
}
