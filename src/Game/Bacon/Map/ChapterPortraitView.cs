/*
 * Tints a set of portrait textures according to the user's gitai flag and fades them in or out.
 * OnGitai runs once in Awake for the current flag, and again whenever UserDataManager reports a
 * change; it is subscribed in Start and removed in OnDestroy. The colour path and the fade path
 * share _hidden and _alphaTweener. While the portrait is hidden, a colour change keeps each
 * texture's current alpha, and a running fade is finished first so that this alpha is the fade's
 * end value.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game.Manager;
using UnityEngine;

namespace Game.Bacon.Map
{
	/// <summary>
	/// チャプターポートレートビュー.
	/// </summary>
	public class ChapterPortraitView : MonoBehaviour
	{
		[SerializeField] private List<UITexture> texList;
		[SerializeField] private Color gitaiColor;
		
		private bool _gitai = false;
		private bool _hidden = false;
		private Tweener _alphaTweener;
		
		// 隠れているか公開プロパティ
		public bool IsHidden
		{
			get
			{
				return _hidden;
			}
		}
		
		
		private void Awake()
		{
			OnGitai (UserDataManager.instance.gitai);
		}
		
		
		private void Start()
		{
			UserDataManager.instance.gitaiListener += OnGitai;
		}
		
		
		private void OnDestroy()
		{
			UserDataManager.instance.gitaiListener -= OnGitai;
		}
		
		
		private void OnGitai(bool gitai)
		{
			_gitai = gitai;
			
			// Complete jumps the fade to its target before the colours are reassigned.
			if (null != _alphaTweener && true == _alphaTweener.IsPlaying ())
			{
				_alphaTweener.Complete ();
			}
			
			// ギタイの場合はギタイカラー
			if (gitai)
			{
				for (int i = 0; i < texList.Count; i++)
				{
					// t ? a : b である t が true なら a を、そうでない場合 b を返す
					float a = _hidden ? texList [i].alpha : gitaiColor.a;
					// Assigning color also overwrites alpha, so alpha is restored on the next
					// line; unhidden textures take gitaiColor.a.
					texList [i].color = gitaiColor;
					texList [i].alpha = a;
				}
			}
			else
			{
				for (int i = 0; i < texList.Count; i++)
				{
					// t ? a : b である t が true なら a を、そうでない場合 b を返す
					float a = _hidden ? texList [i].alpha : 1f;
					// Without gitai the textures are gray at full alpha, unless hidden.
					texList [i].color = Color.gray;
					texList [i].alpha = a;
				}
			}
		}
		
		
		// ギタイカラー決定
		public void SetGitaiColor(Color color)
		{
			gitaiColor = color;			
			OnGitai (UserDataManager.instance.gitai);
		}
		
		
		// 透明にする
		public void FadeToTransparent(float dur)
		{
			_hidden = true;
			
			if(null != _alphaTweener && true == _alphaTweener.IsPlaying())
			{
				// Kill stops the old fade where it is, and the new fade starts from
				// texList[0].alpha, so the list needs at least one texture.
				_alphaTweener.Kill();
			}
			
			// 各アルファ値を管理
			_alphaTweener = 
				DOTween.To((float val)=>
				           {
					foreach(var tex in texList)
					{
						tex.alpha = val;
					}
				}, texList[0].alpha,  0f, dur);
		}
		
		
		// ギタイカラーで現す
		public void FadeToCurrentColor(float dur)
		{
			_hidden = false;
			
			if(null != _alphaTweener && true == _alphaTweener.IsPlaying())
			{
				_alphaTweener.Kill();
			}
			
			// 各アルファ値を管理
			_alphaTweener = 
				DOTween.To((float val)=>
				           {
					foreach(var tex in texList)
					{
						tex.alpha = val;
					}
				}, texList[0].alpha
				           , _gitai ? gitaiColor.a : 1f, dur);
		}
	}
}
