/*
 * Scene object for the initial load whose lifecycle hooks all finish at once; OnInit only launches
 * InitialLoad.
 */
using System.Collections;
using Game.Bacon.Sound;
using Game.Model;
using UnityEngine;
using SceneSuite;
using Engine.Common;
using System.Collections.Generic;
using static Game.Model.MasterModel;

namespace Game.Bacon.View
{
    public partial class InitialLoadView : SceneObject
    {
        public InitialLoadView() {}

        private void Start() 
        {
        }

        public override IEnumerator OnPreLoad()
        {
            yield break;
        }

        public override IEnumerator OnLoad()
        {
            yield break;
        }

        public override IEnumerator OnInit() 
        {
            // StartCoroutine runs InitialLoad on its own, so OnInit returns without waiting for
            // the load to finish.
            StartCoroutine(InitialLoad());
            yield break;
        }

        public override IEnumerator OnGoto()
        {
            yield break;
        }

        public override IEnumerator OnUnLoad()
        {
            yield break;
        }
    }
}
