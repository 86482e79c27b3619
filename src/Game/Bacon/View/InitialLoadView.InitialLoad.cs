using System;
using System.Collections;
using Engine.Platform.Unity;
using Game.Bacon.Sound;
using Game.Model;
using SceneSuite;
using static Game.Model.MasterModel;

namespace Game.Bacon.View
{
    /// <summary>
    /// The loading step between the title and home: master data, the assets that later screens
    /// take from the pool without loading them, and the sound registrations.
    /// </summary>
    public partial class InitialLoadView
    {
        /// <summary>
        /// Pooled assets read synchronously later: "chibi_theater" by ChibiTheaterManager,
        /// "eventatlas" by SingleEvent, WorkResultView, ConditionView and ReleaseItemView, and the
        /// two chibi atlases by ChibiCharacterController.
        /// </summary>
        private static readonly string[] _commonAssets = new string[] {
            "chibi_theater",
            "eventatlas",
            "sd_effectatlas",
            "sd_extraatlas",
        };

        /// <summary>
        /// Runs in three steps, each behind the loading overlay: the master model together with
        /// the sound files and common assets, then the character art named by the master, then
        /// the sound registrations. Master data is always fetched again, because a master update
        /// or a data transfer sends the player back through the title to this scene. Assets
        /// already in the pool are not requested twice. Ends by going to the home scene.
        /// </summary>
        private IEnumerator InitialLoad()
        {
            LoadingView loading = SingletonBehaviour<LoadingView>.instance;

            MasterModel master = new MasterModel();
            loading.RequestModel(master);
            foreach (SE se in Enum.GetValues(typeof(SE)))
            {
                RequestAsset(loading, se.filename());
            }
            // BGM file names contain a '.', so LoadingView fetches them as raw files.
            foreach (BGM bgm in Enum.GetValues(typeof(BGM)))
            {
                RequestAsset(loading, bgm.filename());
            }
            foreach (string name in _commonAssets)
            {
                RequestAsset(loading, name);
            }
            yield return StartCoroutine(loading.Flush());

            if (!master.IsSuccess())
            {
                // The error handler has already told the player. Nothing works without master
                // data, so the game goes back to the title; if the handler is already taking it
                // there, this Goto is ignored.
                SceneMediator.GetInstance().Goto(new SceneId(sceneId.Parent.path + "/Title"), false);
                yield break;
            }
            GameInstance.instance.masterModel = master;

            // Stands (StoryView, ExtraProfileView, SelectTargetView), portraits (ChapterRouteView,
            // AlbumCharacterSelectView) and chibis (ChibiCharacterController) are fetched without
            // loading. A name is empty when the character has no such art.
            if (null != master.character)
            {
                foreach (CharacterModel character in master.character.Values)
                {
                    RequestAsset(loading, character.StandAssetName());
                    RequestAsset(loading, character.PortraitAssetName());
                    RequestAsset(loading, character.ChibiAssetName());
                }
            }
            yield return StartCoroutine(loading.Flush());

            // Scenes play sounds by alias without registering them. SE registration is immediate;
            // BGM registration reads the cached file, so it is waited for.
            foreach (SE se in Enum.GetValues(typeof(SE)))
            {
                se.Regist();
            }
            int registering = 0;
            foreach (BGM bgm in Enum.GetValues(typeof(BGM)))
            {
                registering++;
                bgm.Regist(() => registering--);
            }
            while (0 < registering)
            {
                yield return null;
            }

            SceneMediator.GetInstance().Goto(new SceneId(sceneId.Parent.path + "/Home"), false);
        }

        /// <summary>
        /// Queues name on the loading overlay unless it is empty or already pooled.
        /// </summary>
        private void RequestAsset(LoadingView loading, string name)
        {
            if (string.IsNullOrEmpty(name) || GameInstance.instance.assetPool.isCached(name))
            {
                return;
            }
            loading.RequestAsset(name);
        }
    }
}
