/*
 * Provides the shared footer bar, a singleton that owns the back, home, settings and gitai buttons
 * and slides the whole bar in and out. Scenes call SetPrevious, ShowHome and the mode methods to
 * choose which buttons show and where back and settings lead. The bar keeps the gitai button
 * sprite in step with the user data manager through a listener added in Initialize and removed in
 * OnDestroy.
 */
namespace Game.Bacon.View
{
    using System;
    using UnityEngine;
    using Engine.Common;
    using Engine.Platform.Unity;
    using Engine.Platform.Unity.NGUI;
    using Engine.Sound;
    using Game.Bacon.Sound;
    using SceneSuite;
    using DG.Tweening;
	using Engine.Platform.Unity.NGUI.Dialog;
	using UnityEngine.UI;
	using System.Collections.Generic;

    public class FooterView : SingletonBehaviour<FooterView>, IVisible
    {
        /// <summary>
        /// The InteractionView on this same object. Show and Hide animate it, and they do nothing
        /// while it is missing.
        /// </summary>
        private InteractionView _footerView;
#pragma warning disable 0649
        [SerializeField]private UISprite _bg;
        [SerializeField]private InteractionView _back;
        [SerializeField]private InteractionView _home;
        [SerializeField]private InteractionView _setting;
        [SerializeField]private InteractionView _gitai;
        [SerializeField]private UISprite _gitaiSprite;
#pragma warning restore 0649

        SceneId _previousSceneId;
        bool _isVisible = true;
        string _settingScreenName = DialogContentType.SettingTitle;

        protected override void OnAwake()
        {
            base.OnAwake();

            Initialize();

            // Back button
            if (_back != null)
            {
                _back.tappedAction += (obj) =>
                {
                    Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(Game.Bacon.Sound.SE.CANCEL.alias());
                    Back();
                };
            }

            // Home button.
            if (_home != null)
            {
                _home.tappedAction += (obj) =>
                {
                    Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(Game.Bacon.Sound.SE.CANCEL.alias());
                    Home();
                };
            }

            if (_setting)
            {
                _setting.tappedAction += (obj) => 
                {
                    Settings();
                };
            }
            
            if (_gitai != null)
            {
                _gitai.tappedAction += (obj) => 
                {
                    Gitai();
                };
            }
        }

        void Start(){}

        void Initialize()
        {
			Game.Manager.UserDataManager.instance.gitaiListener += OnGitaiUpdate;
            if (_footerView == null)
            {
                _footerView = GetComponent<InteractionView>();
            }

            // The bar starts hidden: the flag is cleared and the dismiss animation runs with zero
            // duration, so the first Show call animates the bar in.
            _isVisible = false;
            InteractionViewAnimation.DismissAnimation(_footerView, 0.0f, null);
            OnGitaiUpdate(Game.Manager.UserDataManager.instance.gitai);
        }
		void OnDestroy(){
			Game.Manager.UserDataManager.instance.gitaiListener -= OnGitaiUpdate;
		}

        #region IVisible
        /// <summary>
        /// <see cref="Engine.Platform.Unity.IVisible.Show()"/>
        /// </summary>
        public void Show()
        {
            if (_footerView == null)
            {
                return;
            }

            // The flag stops repeated Show or Hide calls from replaying the animation. The
            // isVisible setter changes only the flag and runs no animation.
            if (!_isVisible)
            {
                _isVisible = true;
                InteractionViewAnimation.ShowAnimation(_footerView, 0.25f, null);
            }
        }
        /// <summary>
        /// <see cref="Engine.Platform.Unity.IVisible.Hide()"/>
        /// </summary>
        public void Hide()
        {
            if (_footerView == null)
            {
                return;
            }

            if (_isVisible)
            {
                _isVisible = false;
                InteractionViewAnimation.DismissAnimation(_footerView, 0.25f, null);
            }
        }
        /// <summary>
        /// <see cref="Engine.Platform.Unity.IVisible.isVisible"/>
        /// </summary>
        public bool isVisible 
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        Transform IVisible.transform
        {
            get { return this.transform; }
        }
        #endregion
    
        /// <summary>
        /// The home and back buttons are shown and hidden only through alpha.
        /// </summary>
        public void ShowHome(){
            _home.alpha = 1f;
        }
        public void HideHome(){
            _home.alpha = 0f;
        }

        public void SetPrevious(string scene_path, Query query = null)
        {
            // With a query, a new SceneId is built from the query's raw data, and its extra object
            // and key values are copied in, so Back later reuses the same parameters.
            if(null != query)
            {
                _previousSceneId = new SceneId(scene_path, query.rawData);
                _previousSceneId.query.SetExtraObject(query.extraObject);
                foreach(var key in query.keyValues.Keys)
                {
                    _previousSceneId.query.keyValues.Add(key, query.keyValues[key]);
                }
            }
			else
			{
				_previousSceneId = new SceneId(scene_path);
			}
            _back.alpha = 1f;
        }

        public void HidePrevious()
        {
           _back.alpha = 0f;
        }

		/// <summary>
		/// Each mode sets which parts are visible and which dialog the settings button opens.
		/// TitleMode uses the title variant, while StoryMode and NormalMode use the normal one.
		/// Only NormalMode shows the background, at half alpha.
		/// </summary>
		public void TitleMode()
		{
			_bg.alpha = 0f;
			_back.alpha = 0f;
			_home.alpha = 0f;
			_setting.alpha = 1f;
			_settingScreenName = DialogContentType.SettingTitle;
		}
		public void StoryMode()
		{
			_bg.alpha = 0f;
			_back.alpha = 0f;
			_home.alpha = 0f;
			_setting.alpha = 0f;
			_settingScreenName = DialogContentType.Setting;
		}
		public void NormalMode()
		{
			_bg.alpha = 0.5f;
			_back.alpha = 1f;
			_home.alpha = 1f;
			_setting.alpha = 1f;
			_settingScreenName = DialogContentType.Setting;
		}
        public void Home()
        {
            SceneMediator.GetInstance().Goto(new SceneId("/Game/Home"));
        }
        public void Back()
        {
            // Back does nothing until a scene has called SetPrevious.
            if(null == _previousSceneId)
            {
                return;
            }
            SceneMediator.GetInstance().Goto(_previousSceneId);
        }
		public void Gitai()
		{
            // This only flips the stored state. The sprite changes only when OnGitaiUpdate is
            // called, for example by the listener registered in Initialize.
            bool state = Game.Manager.UserDataManager.instance.gitai;
			Game.Manager.UserDataManager.instance.UpdateGitai(!state);
		}
        public void Settings()
        {
            Singleton<DialogStack>.instance.Push(_settingScreenName).OnConfirmPop();
        }

		public void OnGitaiUpdate(bool gitai){
            if(gitai)
            {
                // 一番最初に擬態を切り替えたときだけチュートリアルを表示
                if(false == string.IsNullOrEmpty(Game.Manager.UserDataManager.instance.userModel.userCode) &&
                    false == Game.Manager.UserDataManager.instance.IsComplete(Game.Manager.UserDataManager.TutorialType.Gitai))
                {
                    // Marking the tutorial complete before pushing the dialog keeps it from
                    // appearing on later switches, and an empty userCode skips it entirely.
                    Game.Manager.UserDataManager.instance.SetComplete(Game.Manager.UserDataManager.TutorialType.Gitai, true);
                    var dialog = Singleton<DialogStack>.instance.Push(DialogContentType.SlideShow).content as SlideShowDialogContent;
                    var images = new List<string>(new string[]{"gitai_tutorial_00.png"});
                    dialog.span = 570;
                    dialog.AsyncSetImages(images);
                    dialog.dialog.OnConfirmPop();
                }
                // Swapping the suffix in the current sprite name keeps the base name. A name
                // without the suffix is left unchanged, so repeated calls with the same state have
                // no further effect.
                _gitaiSprite.spriteName = _gitaiSprite.spriteName.Replace("_off", "_on");
            }
            else
            {
                _gitaiSprite.spriteName = _gitaiSprite.spriteName.Replace("_on", "_off");
            }

		}


    }
}
