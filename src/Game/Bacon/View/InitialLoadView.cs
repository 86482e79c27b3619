using Engine.Asset;
using Engine.Net;
using System.Collections;
using Game.Bacon.Control;
using Game.Bacon.App;
using Game.Bacon.Sound;
using Game.Context.DataStore;
using Game.Context.Iid;
using Game.Context.Master;
using Game.Context.Master.BinaryReader;
using Game.Model;
using Game.Model.BinaryMasterModel;
using UnityEngine;
using SceneSuite;
using Engine.Common;
using System.Collections.Generic;
using Game.Model.MasterModel;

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

        /// <summary>
        /// Loading starts as its own coroutine, so OnInit ends at once without waiting for it.
        /// </summary>
        public override IEnumerator OnInit() 
        {
            // InitialLoad is defined in another part of this partial class.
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
