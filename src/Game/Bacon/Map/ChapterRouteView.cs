/*
 * Builds the chapter route for one character. It groups the route's chapters by chapter number,
 * creates one ChapterNodeView per group along a diagonal line, and sets up the ChapterRouteBg
 * backdrop. Each node gets its label, averaged progress and lock state. The node holding the
 * current story chapter also gets the current highlight, which positions the backdrop strips; when
 * no node is picked, the backdrop shows no current chapter. The coroutine methods start a backdrop
 * transition and wait for its duration, so callers can yield on them.
 */
using Game.Bacon.View;
using System.Collections;
using System.Collections.Generic;
using Game.Manager;
using UnityEngine;
using Engine.Common;
using Engine.Platform.Unity;
using Game.Model;

namespace Game.Bacon.Map
{
	/// <summary>
	/// チャプタールートビュー.
	/// </summary>
	public class ChapterRouteView : RouteView
	{
		
		public ChapterRouteBg bg;
		
		public string characterId;
		public string eventType;
		
		private RouteNodeModel _model;
		
				
		public void Init(ChapterMapView scene, string character_id, RouteNodeModel route, StoryAnchorInfoModel current, System.Type bg_transition_type)
		{
			_model = route;
			characterId = character_id;
			eventType = scene.EventType;
			
			var category = new Dictionary<int, List<ChapterNodeModel>>();
			// A portrait is created only when the character master exists and has a non-empty
			// portrait asset name; bg.Init still runs without one, to set the colours and the
			// transition.
			if (null != _model.characterMaster() && string.Empty != _model.characterMaster().PortraitAssetName())
			{
				var portrait = Object.Instantiate(GameInstance.instance.assetPool.Fetch(_model.characterMaster().PortraitAssetName()).asset as GameObject) as GameObject;
				bg.Init(portrait, characterId, bg_transition_type);
			}
			else
			{
				bg.Init(null, characterId, bg_transition_type);
			}
			
			foreach(var cmodel in _model.chapters.Values)
			{
				var master = cmodel.master();
				var key = master.chapterNo;
				
				// no をインデックスとして振り分け
				if(!category.ContainsKey(key))
				{
					category.Add(key, new List<ChapterNodeModel>());
				}

				// 同タイプを追加する
				category[key].Add(cmodel);
			}
			
			var prefab = Resources.Load("Prefabs/Map/ChapterNode") as GameObject;
			
			// チャプターをカテゴリ分生成する
			int n = 0;
			
			bool isSelect = false;
			
            int currentChapterId = 0;

            if( current != null )
            {
                currentChapterId = current.chapterId;
            }

			foreach(int key in category.Keys)
			{
				var list = category[key];
				var go = Object.Instantiate(prefab) as GameObject;
				go.transform.ResetTo(transform);
				
				// Nodes are tilted -45 degrees and spaced 355 units apart, matching the backdrop's
				// step.
				go.transform.localRotation = Quaternion.Euler(0f, 0f, -45f);
				go.transform.localPosition = Vector3.right * 355f * n;
				
				// 全て読んでいたら Progress == 1
				
				// 初期 -1f
				// カテゴリ別のPeekを求める
				float spr = -1f;
				// spr stays -1 if every progress is negative; otherwise it becomes the sum of the
				// non-negative values.
				for(int i = 0; i < list.Count; i++)
				{
					var progress = list[i].progress;
					if(0 <= progress)
					{
						if(0 > spr)
						{
							spr = 0f;
						}
						spr += progress;
					}
				}
				
				// 平均化
				spr /= list.Count;
				
				// アプデ前のプレイヤーなど0で起動してしまう場合のためPeekのための+= 1とは切り離す
				if(0 <= spr)
				{
					// _peek counts the groups that have at least one unlocked chapter.
					_peek++;
				}
				
				var chapter = go.GetComponent<ChapterNodeView>();
				
				var charapterModelMaster = list[0].master();
				
				if ("prologue" == charapterModelMaster.type)
				{
					// Prologueは章の名前をつけない海域の名前を表示
					chapter.Init(scene, string.Empty, charapterModelMaster.title);
				}
				else if ("end" == charapterModelMaster.type)
				{
					chapter.Init(scene, string.Empty, charapterModelMaster.title);
				}
				else
				{
					chapter.Init (scene, "Chapter " + charapterModelMaster.chapterNo, charapterModelMaster.title);
				}
				
				// カテゴリがナニシタノカを指定
				chapter.SetTarget (character_id, key);
				
				// 各ノードにパーセンテージを適用させ、バー&ラベルを初期化
				// Sequence
				chapter.SetPercentage(spr, 0.25f, 1f);
				
				// Progress -1に関しては全て非アクセシブルでよし
				chapter.SetAccesibility(list[0].progress);
				
				n++;

				// n is incremented before this line, so node names start at "1".
				go.name = n.ToString();
				
				if (null != current)
				{
					for (int i = 0; i < list.Count; i++)
					{
						// chapterId is a string here and the anchor id is an int, so the anchor id
						// is converted before comparing.
						if (list[i].chapterId == currentChapterId.ToString())
						{
							chapter.SetAsCurrent (character_id);
							if ("prologue" == list[i].master().type)
							{
								// The prologue uses -1 in SetCurrentPanel; other chapters pass
								// their chapterNo.
								bg.SetCurrentPanel(-1);
							}
							else
							{
								bg.SetCurrentPanel (list[i].master().chapterNo);
							}
							isSelect = true;
						}
					}
				}
				// プロローグは無条件で選ぶ
				else if("prologue" == charapterModelMaster.type)
				{
					isSelect = true;
					chapter.SetAsCurrent (character_id);
					bg.SetCurrentPanel(-1);
				}
			}

			if (false == isSelect)
			{
				bg.SetCurrentAsNull();
			}
		}
        public IEnumerator NewtralTransition(bool instant)
        {
            // instant gives a duration of 0; otherwise the backdrop runs for 0.25 seconds, and
            // that time is waited out after the transition starts.
            float duration = 0.25f * (instant ? 0 : 1);

            bg.NewtralTransition(duration);

			yield return new WaitForSeconds(duration);
        }

        public IEnumerator FocusTransition(bool instant)
        {
            float duration = 0.25f * (instant ? 0 : 1);

            bg.FocusTransition(duration);

			yield return new WaitForSeconds(duration);
        }

        public IEnumerator CloseTransition(bool instant)
        {
            float duration = 0.25f * (instant ? 0 : 1);

            bg.HideTransition(duration);

			yield return new WaitForSeconds(duration);
        }
	}
}
