/*
 * Shows a loading overlay and counts pending work: _model is the number of REST requests in
 * flight, _max the number of assets requested and _asset the number finished. Callers queue work
 * with RequestModel and RequestAsset, then run Flush. Flush shows the overlay only if something is
 * pending, waits for the models and then the assets, and ends with Cleanup. Cleanup stops the
 * request coroutines, hides the overlay and resets every counter. Asset progress callbacks drive
 * the percentage, the bar and the count labels.
 */
using ModelSuite;
using DG.Tweening;
using Engine;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using SceneSuite;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Engine.Platform.Unity.NGUI.Dialog;

namespace Game.Bacon.View {
	public class LoadingView : SingletonBehaviour<LoadingView>, IVisible {

		[SerializeField]
		private InteractionView _interation;

		[SerializeField]
		private Transform _connectionObject;

		[SerializeField]
		private Transform _downloadingObject;

		[SerializeField]
		private UILabel _countLabel;

		[SerializeField]
		private UILabel _progressLabel;

		[SerializeField]
		private UISprite _progressSprite;

		[SerializeField]
		private UIPanel _panel;

		/// <summary>
		/// Starts true so that the Hide in Initialize really plays the dismiss animation.
		/// </summary>
		private bool _isVisible = true;

		private int _model;
		private int _asset;
		private int _max;

		private Dictionary<string, IAssetLoadState> _stateDict;
		private List<Coroutine> _requestList;
		
		private bool _assetLoadSuccess;

		private Tween _tween;
		
		protected override void OnAwake() {
			base.OnAwake();
			Initialize();
		}
		
		private void Start() {
		}

		private void Initialize() {
			Hide();
			_stateDict = new Dictionary<string, IAssetLoadState>();
			_requestList = new List<Coroutine>();
		}
		
		private void OnDestroy() {
		}
		
		/// <summary>
		/// Acts only while hidden, and kills any running tween first so show and dismiss animations
		/// do not overlap. The downloading panel appears when assets have been requested and the
		/// connection panel otherwise.
		/// </summary>
		public void Show() {
		    if (_interation == null) {
		        return;
		    }
		    
			if (!_isVisible) {
				_isVisible = true;
				if (_tween != null) {
					DOTween.Kill(_tween);
				}
				_tween = InteractionViewAnimation.ShowAnimation(_interation);
				
				_progressLabel.text = "connecting";
				_countLabel.text = string.Empty;
				_progressSprite.fillAmount = 0f;
				_connectionObject.gameObject.SetActive(false);
				_downloadingObject.gameObject.SetActive(false);
				if (0 < _max) {
					_downloadingObject.gameObject.SetActive(true);
				}
				else {
					_connectionObject.gameObject.SetActive(true);
				}
			}
		}

		public void Hide() {
            if (_interation == null) {
                return;
            }
		    
			if (_isVisible) {
				_isVisible = false;
				if (_tween != null) {
					DOTween.Kill(_tween);
				}
				_tween = InteractionViewAnimation.DismissAnimation(_interation);
			}
		}
		
		public bool isVisible {
			get {
				return _isVisible;
			}
			set {
				_isVisible = value;
			}
		}

		/// <summary>
		/// The coroutine is kept so Cleanup can stop it. _model rises here and falls once Build and
		/// the callback have run.
		/// </summary>
		public void RequestModel<MODEL>(MODEL model, Action<MODEL> onComplete = null) where MODEL : RESTModel {
			_model++;
			_requestList.Add(StartCoroutine(RequestModelProcess<MODEL>(model, onComplete)));
        }

		private IEnumerator RequestModelProcess<MODEL>(MODEL model, Action<MODEL> onComplete) where MODEL : RESTModel {
			yield return StartCoroutine(model.Build());
			if (onComplete != null) {
				onComplete(model);
			}
		    
			_model--;
		}
		
		public void RequestAsset(string filename) {
		    if (string.IsNullOrEmpty(filename)) {
		        Debug.LogWarning("LoadingView :: null asset requested");
		        return;
		    }
		    
			// A filename already requested is ignored, so it counts only once toward _max. Names
			// containing a dot go through RawFetch and all others through Load.
			if (_stateDict.ContainsKey(filename)) {
				return;
			}
			_max++;
			if (filename.Contains(".")) {
				IAssetLoadState assetLoadState = Singleton<GameInstance>.instance.assetPool.RawFetch(filename, RequestAssetFinish);
				_stateDict.Add(filename, assetLoadState);
				assetLoadState.OnProgress += UpdateProgressHandler;
			}
			else {
				IAssetLoadState assetLoadState = Singleton<GameInstance>.instance.assetPool.Load(filename, RequestAssetFinish);
				_stateDict.Add(filename, assetLoadState);
				assetLoadState.OnProgress += UpdateProgressHandler;
			}
		}
		
		/// <summary>
		/// On error the load is marked as failed in assetLoadSuccess and counted as finished, so
		/// Flush does not wait on it.
		/// </summary>
		private void RequestAssetFinish(IAsset asset) {
			if (!String.IsNullOrEmpty(asset.error)) {
				_stateDict[asset.assetName].OnProgress -= UpdateProgressHandler;
				_assetLoadSuccess = false;
			}
			// A failed load still counts as finished, so Flush can stop waiting.
			_asset++;
		}

		/// <summary>
		/// While REST requests are pending, the label keeps saying connecting. Afterwards it shows
		/// overall progress and the finished/requested count.
		/// </summary>
		private void UpdateProgressHandler(float p) {
			if (0 < _model) {
				_progressLabel.text = "connecting";
			}
			else {
				_progressLabel.text = progress.ToString("P");
				_countLabel.text = _asset.ToString() + "/" + _max.ToString();
			}
			_progressSprite.fillAmount = progress;
		}
		
		/// <summary>
		/// The average of each asset's progress over _max: three assets at 1, 0.5 and 0 give 0.5.
		/// With no assets requested, it returns 0.
		/// </summary>
		public float progress {
			get {
				if (_max == 0) {
					return 0f;
				}
				
				float total = 0f;
				foreach (IAssetLoadState state in _stateDict.Values) {
					total += state.progress;
				}
				return total / (float)_max;
			}
		}
		
		public bool HasLoading() {
			if (0 < _model) {
				return true;
			}
			if (0 < _max && progress < 1f) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets assetLoadSuccess to true, so only failures reported while this runs turn it false.
		/// Once all assets finish, one more frame passes before the bar is set to full. Cleanup
		/// always runs at the end, so the next batch starts from zero.
		/// </summary>
		public IEnumerator Flush() {
			_assetLoadSuccess = true;
			if (0 < _model || (0 < _max && progress < 1f)) {
				Show();
			}
			while(0 < _model) {
				yield return null;
			}
			if (0 < _max && _asset < _max) {
				while(_asset < _max) {
					yield return null;
				}
				yield return null;
				SetProgress(_asset, _max, 1f);
			}
			Cleanup();
		}
		
		public void Cleanup() {
			foreach (Coroutine coroutine in _requestList) {
				StopCoroutine(coroutine);
			}
			_requestList.Clear();
			
			Hide();
			_stateDict = new Dictionary<string, IAssetLoadState>();
			_model = 0;
			_asset = 0;
			_max = 0;
		}
		
		public bool assetLoadSuccess {
			get {
				return _assetLoadSuccess;
			}
		}
		
		/// <summary>
		/// Switches to the downloading panel and writes the given values straight to the labels and
		/// bar.
		/// </summary>
		public void SetProgress(int count, int max, float progress) {
			_connectionObject.gameObject.SetActive(false);
			_downloadingObject.gameObject.SetActive(true);
			_progressLabel.text = progress.ToString("P");
			_progressSprite.fillAmount = progress;
			_countLabel.text = count.ToString() + "/" + max.ToString();
		}
		
		#region implemented abstract members of Visible
		
		Transform IVisible.transform {
			get {
				return transform;
			}
		}
		#endregion
	}
}
