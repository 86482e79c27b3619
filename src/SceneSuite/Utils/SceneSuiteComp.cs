/*
 * Provides a base class for coroutine-driven scene components, a component that navigates to a
 * configured scene path, and elapsed-time helpers. GotoComp turns the path into an absolute,
 * formatted one in Start, so Start must run before Execute builds the SceneId and hands it to
 * SceneMediator. TimeOutIterator advances a wrapped enumerator only while its TimeOutChecker
 * duration has not elapsed.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SceneSuite.Utils
{
	public class GotoComp : SceneSuiteComp
	{
		public string scenePath;
		public string query;
		public object extraObject;
		public LoadLevelMode loadLevelMode;
	
		void Start()
		{
			if (SceneId.IsRelativePath(scenePath))
			{
				SceneObject parent = SceneObject.SearchParent(this.transform, 4);
				if(parent == null)
					throw new Exception("コンテナシーンが見つからないため、相対パスを解決できません");
				
				if(SceneId.IsRefferenceParent(scenePath))
				{
					// Each "../" drops one trailing segment from the container's absolute path,
					// and the tail from the last "./" is appended; for "../../a" two segments are
					// removed and "./a" is added.
					MatchCollection matches = Regex.Matches(scenePath, @"\.\./");
					string sub_string = scenePath.Substring(scenePath.LastIndexOf("./"));
					scenePath = SceneObject.Relative2Absolute(parent, 4);
					SceneId sid = new SceneId(scenePath);
					scenePath = SceneId.FormatPath(sid.Slice(0, sid.length - matches.Count).path + sub_string);
				}
				else
				{
					// Otherwise the relative path's first character is dropped and the remainder
					// is appended to the container's absolute path.
					scenePath = SceneObject.Relative2Absolute(parent, 4) + scenePath.Substring(1);
					scenePath = SceneId.FormatPath(scenePath);
				}
				
			}
			else
			{
				scenePath = SceneId.FormatPath(scenePath);
			}
		}
		
		public void Goto()
		{
			StartCoroutine(Execute());
		}

		public override IEnumerator Execute(){
			SceneId si = new SceneId(scenePath, query,loadLevelMode);
			si.query.SetExtraObject(extraObject);
			SceneMediator.GetInstance().Goto(si, false);
			_isComplete = true;
			yield return null;
		}

	}
	
	
	public abstract class SceneSuiteComp : MonoBehaviour
	{
		protected bool _isComplete = false;
		void Start ()
		{
			
		}
		
		public virtual bool isComplete {get{return _isComplete;}}
		public abstract IEnumerator Execute();
	}

	public class TimeOutChecker
	{
		protected float _startTime;
		protected float _pastTime;

		public float duration = 1f;
		
		public TimeOutChecker(float duration=1f)
		{
			this.duration = duration;
			Reset();
		}
		
		public float PastTime{
			get
			{
				return Time.time - _startTime;
			}
		}
		
		public bool IsTimeOut()
		{
			return PastTime >= duration;
		}

		public void Reset()
		{
			_startTime = Time.time;
		}
	}
	
	public class TimeOutIterator : TimeOutChecker
	{
		public IEnumerator iterator;
		
		public TimeOutIterator(float duration = 1f , IEnumerator iterator = null):base(duration)
		{
			this.iterator = iterator;
		}
		
		/// <summary>
		/// Returns false once duration has elapsed, without advancing the iterator; before that,
		/// iterator must be non-null.
		/// </summary>
		public bool IsTimeOutAndMoveNext()
		{
			if(IsTimeOut())
				return false;

			return iterator.MoveNext();
		}
	}
}
