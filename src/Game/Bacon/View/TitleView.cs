/*
 * Drives the title screen as a scene object. OnLoad hides the title and background animators and
 * whites the screen out. OnInit then sets up the footer and header, fades in, and shows the
 * background and title animations one second apart. It also starts the theme music and the pulsing
 * start label. Tapping that label calls TapStart, which logs in and then moves to the InitialLoad
 * scene beside this one. OnGoto whites the screen out again before the scene changes.
 */
using Game.Manager;
using Velrovia.Util;
using UnityEngine;
using System.Collections;
using SceneSuite;
using Engine.Common;
using Engine.Sound;
using DG.Tweening;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Model;
using ModelSuite;

namespace Game.Bacon.View
{

	public class TitleView : SceneObject
	{
		
		InteractionView	 	_view;
		
		const string bgmFileName = "BGM_system_maintheme.mp3";
		
		public UILabel startLabel;
		public UILabel connectLabel;
		public UILabel versionLabel;
		public UILabel bundleIdLabel;

		public Animator titleAnim;
		public Animator bgAnim;

		void Awake()
		{
			if (versionLabel != null) {
				versionLabel.text = "ver" + BundleVersion.version;
			}
			if (connectLabel != null)
			{
				connectLabel.gameObject.SetActive(false);
			}
			if (bundleIdLabel != null)
			{
				bundleIdLabel.gameObject.SetActive(false);
			}
		}

		void Start()
		{
			LoggingManager.Initialize();
		}

		public override IEnumerator OnPreLoad()
		{
			yield break;
		}

		public override IEnumerator OnLoad()
		{
			if (_view == null)
			{
				_view = GetComponent<InteractionView>();
				_view.alpha = 0f;
			}
			titleAnim.gameObject.SetActive(false);
			bgAnim.gameObject.SetActive(false);
			ContentFade.WhiteOut(null,0);
			yield break;
		}

		public override IEnumerator OnInit()
		{
			SingletonBehaviour<FooterView>.instance.Show();
			SingletonBehaviour<FooterView>.instance.TitleMode();

			SingletonBehaviour<HeaderView>.instance.Hide();
			// BGM
			Singleton<AudioManagerHolder>.instance.audioManager.StopBGM(0.25f);

			// Picks the folder the BGM file is read from: streaming assets by default, or
			// persistent data when the leading OS version number is 5 or more. The OS string is
			// cut at its first '.', and its last space-separated word is parsed. For example,
			// "Android OS 6.0.1 / API-23" gives "Android OS 6", then "6", which selects
			// persistentDataPath. If parsing fails, topVersionNum stays 0 and the streaming assets
			// path is kept.
			var path = Application.streamingAssetsPath;
			var androidVersionStr = UnityEngine.SystemInfo.operatingSystem;
			androidVersionStr = androidVersionStr.Split('.')[0];
			string[] stringSplits = androidVersionStr.Split(' ');
			androidVersionStr = stringSplits[stringSplits.Length - 1];
			int topVersionNum;
			int.TryParse(androidVersionStr, out topVersionNum);
			if (5 <= topVersionNum)
			{
				path = Application.persistentDataPath;
			}

			_view.alpha = 1f;
			startLabel.alpha = 0;
			
			while ( !ContentFade.FadeCompleted() ) {
				yield return null;
			}
			ContentFade.FadeIn(null,1);

			bgAnim.gameObject.SetActive(true);
			yield return new WaitForSeconds(1);

			titleAnim.gameObject.SetActive(true);
			yield return new WaitForSeconds(1);

			// The BGM is played only from the registration callback, after the file at path + "/"
			// + name is registered; that registration is not awaited here.
			Singleton<AudioManagerHolder>.instance.audioManager.RegistBGM(bgmFileName, path+"/"+bgmFileName, ()=>{
				Singleton<AudioManagerHolder>.instance.audioManager.PlayBGM(bgmFileName, 0.25f);
			});
			while ( !ContentFade.FadeCompleted() ) {
				yield return null;
			}

			StartLabelAnimation();

			LoggingManager.instance.TapJoyPlacement("TitleView");
			yield break;
		}

		public override IEnumerator OnGoto()
		{
			SingletonBehaviour<FooterView>.instance.Hide();
			ContentFade.WhiteOut(null);
			while (!ContentFade.FadeCompleted()) {
				yield return null;
			}
			yield break;
		}

		public override IEnumerator OnUnLoad()
		{
			yield break;
		}

		public void TapStart()
		{
			// With a stored UUID the agreement is skipped. Both paths end in GameInstance's Login
			// with CheckPendingTransactions as the callback, which goes to InitialLoad.
			if (UUID.HasUUID())
			{
				StartCoroutine(GameInstance.instance.Login(CheckPendingTransactions));
				return;
			}
			
			// Confirm and cancel both pop the dialog, but only confirm starts the login;
			// cancelling leaves the title waiting for another tap.
			Dialog dialog = DialogStack.instance.Push("Agreement").OnConfirmPop().OnCancelPop();
			dialog.OnConfirmEvent(() => StartCoroutine(GameInstance.instance.Login(CheckPendingTransactions)));
		}

		private void CheckPendingTransactions()
		{
			ShowHome();
		}

		private void ShowHome()
		{
			SceneMediator.GetInstance().Goto(new SceneId(sceneId.Parent.path + "/InitialLoad"), false);
		}

		IEnumerator Login()
		{
			LoginModel model = new LoginModel();
			model.uuid = UUID.GetUserUUID();
			yield return StartCoroutine(PostRequest(model));
			if (model.IsSuccess())
			{
				CheckPendingTransactions();
			}
			else if (model.GetMeta().statusCode == 40006)
			{
				// もし、
				// 未登録ユーザーならUserCreateへ進む。
				StartCoroutine(UserCreate(model.oneTimeToken));

			}
		}

		IEnumerator UserCreate(string oneTimeToken)
		{
			if (string.IsNullOrEmpty(oneTimeToken))
				yield break;

			UserCreateModel model = new UserCreateModel();
			model.uuid = UUID.GetUserUUID();
			model.oneTimeToken = oneTimeToken;
			yield return StartCoroutine(PostRequest(model));
			if (model.IsSuccess())
			{
				CheckPendingTransactions();
			}
		}

		/// <summary>
		/// RESTAPIのバックエンド呼び出し処理
		/// </summary>
		IEnumerator PostRequest(RESTModel model, System.Action onFailure = null)
		{
			// Queues the model on the shared LoadingView and waits for Flush, so the model's
			// success state is set before it is checked.
			SingletonBehaviour<LoadingView>.instance.RequestModel<RESTModel>(model);
			yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

			if (model.IsSuccess())
			{
				LoggingManager.instance.SetUserID(UserDataManager.instance.userModel.id);
				SetCookie(model);
			}
		}

		/// <summary>
		/// Because of the Conditional attributes, calls to this method are compiled in only when
		/// UNITY_EDITOR or UNITY_ANDROID is defined. It reads only a WWW raw response, and parses
		/// that response's SET-COOKIE header into LoginConfig.Cookie.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		[System.Diagnostics.Conditional("UNITY_ANDROID")]
		private void SetCookie(RemoteAccessModel model)
		{
			WWW result = model.GetMeta().rawData as WWW;
			if (result == null) {
				return;
			}
			if (result.responseHeaders.ContainsKey("SET-COOKIE")) {
				LoginConfig.Cookie = LoginConfig.ParseCookie(result.responseHeaders["SET-COOKIE"]);
			}
		}

		public void StartLabelAnimation()
		{
			if (startLabel == null)
			{
				return;
			}

			startLabel.alpha = 1;
			// Builds a linear pulse: alpha goes from 1 to 0.2 over 1.5 s, then back to 1 over 1.5
			// s, and SetLoops(-1) repeats the 3-second cycle without end.
			var anim1 = DOTween.To(() => startLabel.alpha, (x) => startLabel.alpha = x, 0.2f, 1.5f).SetEase(Ease.Linear);
			var anim2 = DOTween.To(() => startLabel.alpha, (x) => startLabel.alpha = x, 1, 1.5f).SetEase(Ease.Linear);
			var seq = DOTween.Sequence();
			seq.Append(anim1);
			seq.Append(anim2);
			seq.SetLoops(-1);
			startLabel.GetComponent<InteractionView>().tappedAction += obj =>
			{
				TapStart();
			};
		}
	}
}
