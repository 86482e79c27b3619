/*
 * Builds a scrolling episode map for one route. Init places one EpisodeRouteView per chapter along
 * a diagonal under the container, widens the scroll range, sets the title and applies a layout
 * chosen by type. Later calls look up episode views by their master record across all routes:
 * Focus adds anchor markers, ScrollTo centres the scroll on one node, and PrepareReleaseTransition
 * followed by ReleaseTransition collects and plays unlock animations one at a time.
 * PremiumAppealTransition is a coroutine that loads an asset, shows a character appeal view and
 * moves it onto the premium node. Every method except Init reads the route list that Init fills,
 * so Init must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using DG.Tweening;

using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;

using Game.Bacon.View;
using Game.Bacon.Novel;
using Game.Model;

namespace Game.Bacon.Map
{
    public class EpisodeScrollView : InteractionView
    {
		/// <summary>
		/// Parent for the instantiated route views and the anchor markers.
		/// </summary>
		[SerializeField] private       Transform   _container;
        [SerializeField] private    GameObject  _anchorPrefab;
        [SerializeField] private       UILabel   _chapterTitle;
				/// <summary>
				/// Holds one entry per chapter, in the order of the chapter list given to Init.
				/// </summary>
				private  List<EpisodeRouteView>  _routeList;

		public void Init(EpisodeMapView scene, RouteNodeModel route, List<ChapterNodeModel> chapter_list, System.Type layout_type)
		{
				this._routeList = new List<EpisodeRouteView>();

				GameObject prefab = Resources.Load("Prefabs/Map/EpisodeRoute") as GameObject;
			const float width = 120.0f;
			const float height = 120.0f;
				
				// The start point puts the midpoint of the diagonal at the origin. With 3 chapters
				// the routes sit at (-120,120,0), then (0,0,0), then (120,-120,0).
				Vector3 startPos = new Vector3(-width, height, 0.0f) * (chapter_list.Count-1) / 2.0f;
				float max_peek = 0.0f;
				foreach(ChapterNodeModel chapter in chapter_list)
				{
					GameObject obj = (GameObject)GameObject.Instantiate(prefab);
					obj.transform.ResetTo(this._container);
					obj.transform.localPosition = startPos;
					startPos += new Vector3(width, -height, 0.0f);

					this._routeList.Add(obj.GetComponent<EpisodeRouteView>());
					obj.GetComponent<EpisodeRouteView>().Init(scene, route, chapter);

					// Keeps the largest route peek for the initial scroll. The SlopeScroll max is
					// only ever raised here, so it ends at the longest route length or at any
					// larger existing max.
					max_peek = Mathf.Max(max_peek, obj.GetComponent<EpisodeRouteView>().peek);
					this.GetComponent<SlopeScroll>().max = Mathf.Max(this.GetComponent<SlopeScroll>().max, obj.GetComponent<EpisodeRouteView>().length);
				}

				// 章題名
					this._chapterTitle.text = chapter_list[0].master().title;
					// The title comes from the first chapter, so chapter_list must not be empty.
					// The layout is built by reflection: layout_type needs a public constructor
					// that takes a UILabel and must implement IEpisodeScrollLayout, or the invoke
					// or the cast throws.
					IEpisodeScrollLayout layout = (IEpisodeScrollLayout)layout_type.InvokeMember(
							null, System.Reflection.BindingFlags.CreateInstance,
							null, null,
							new object[] { this._chapterTitle }
						);
					layout.Layout();
				
			// The initial scroll scales the largest peek by 120, the same step as the route
			// spacing.
			this.GetComponent<SlopeScroll>().ScrollTo(-max_peek*120.0f, 0.0f);
		}

		public void Focus(StoryAnchorInfoModel current)
		{
			if(current == null)
				return;
			
			for(int i=0; i<this._routeList.Count; ++i)
			{
					// Every route is searched, so an episode found in more than one route gets an
					// anchor in each of them.
					EpisodeNodeView view = this._routeList[i].FindWithEpisodeMaster(current.episodeMaster());
					if(null != view)
					{
						// 最終到達点のアンカー
						GameObject obj = GameObject.Instantiate(this._anchorPrefab);
						obj.transform.ResetTo(this.gameObject);
						obj.transform.SetParent(this._container);
						// The anchor is set by world position so it lands on the node even though
						// it is parented to the container.
						obj.transform.position = view.transform.position;
					}
			}
		}

		public void ScrollTo(EpisodeNodeModel node)
		{
			if(node == null)
				return;
			
			for(int i=0; i<this._routeList.Count; ++i)
			{
					// The scroll target is (x + y) / -2 of the node's local position; for example
					// x=100, y=-20 gives -40. If several routes match, the last match decides the
					// final scroll.
					EpisodeNodeView view = this._routeList[i].FindWithEpisodeMaster(node.master());
					if(null != view)
						this.GetComponent<SlopeScroll>().ScrollTo((view.transform.localPosition.x + view.transform.localPosition.y)/-2.0f, 0.0f);
			}
		}
		public List<EpisodeNodeView> PrepareReleaseTransition(List<int> main, List<int> mini, List<int> last)
		{
				List<EpisodeNodeView> list = new List<EpisodeNodeView>();
		
				// Returns null, not an empty list, when all three id lists are null or empty.
				// ReleaseTransition treats null as nothing to play.
				if((null == main || main.Count == 0) && (null == mini || mini.Count == 0) && (null == last || last.Count == 0))
					return null;
		
				foreach(EpisodeRouteView view in this._routeList)
				{
					// Each route selects its own nodes for the given ids, and the results are
					// joined in route order.
					list.AddRange(view.PrepareReleaseTransition(main, mini, last));
				}
				
				return list;
		}

        public IEnumerator ReleaseTransition(List<EpisodeNodeView> list)
        {
			if(null == list)
				yield break;
			foreach(EpisodeRouteView routeView in this._routeList)
			{
				foreach(EpisodeNodeView node in list)
				{
						// Nodes are matched again against each route by episode master, so a node
						// plays once for every route that contains it.
						EpisodeNodeView view = routeView.FindWithEpisodeMaster(node.episodeModel.master());
						if(null != view)
						{
							view.gameObject.SetActive(true);
							view.GetComponent<Animation>().Play("unlock_on");
							
							// Polls every 0.1 s until the animation stops, so unlocks play one
							// after another rather than at the same time.
							while(view.GetComponent<Animation>().isPlaying == true)
								yield return new WaitForSeconds(0.1f);
						}
				}
			}
		}

        public IEnumerator PremiumAppealTransition(string event_type, string event_id, MasterModel.ChapterModel chapter, List<EpisodeNodeView> list)
        {
				// Ends early when there is nothing to show: an empty list, no appeal text, or no
				// premium episode.
				if(null == list || list.Count == 0)
					yield break;
				if(string.IsNullOrEmpty(chapter.premiumAppealText))
					yield break;
					
				// "premium" なエピソードを特定する
				EpisodeNodeView node = null;
				foreach(EpisodeNodeView episode in list)
				{
					// When several premium episodes are present, the last one in the list is used.
					if("premium" == episode.episodeModel.master().episodeType)
						node = episode;
				}
				if(null == node)
					yield break;

				// アセットの取得
					string filename = chapter.premiumAppealFilename(event_type, event_id);
					object texture = null;
					var state = Singleton<GameInstance>.instance.assetPool.Fetch(filename, (asset) => {
							texture = asset.asset;
						});
				// Waits frame by frame until the Fetch callback stores the asset.
				for(; texture==null; )
				{
						yield return null;
				}

        		// The prefab name uses the character id as a two-digit number, so id "7" gives
        		// PremiereAppeal_07. The id must parse as an int.
        		GameObject prefab = Resources.Load("Prefabs/Novel/PremiereAppeal_"+int.Parse(node.episodeModel.master().charaId()).ToString("00")) as GameObject;
        		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
        		obj.transform.ResetTo(this.gameObject);
        		
        		Game.Bacon.Novel.PremiumAppealView view = obj.GetComponent<Game.Bacon.Novel.PremiumAppealView>();
				view.Init(texture as Texture, chapter.premiumAppealText);

				bool end = false;
                TaskSequencer seq = new TaskSequencer();
                // The callback given to the AnimatorObserver sets end. The coroutine waits on end
                // before it finishes.
                seq.Append(new AnimatorObserver(view.anim, "PremiereAppeal2", ()=> {
					end = true;
						}));
				seq.Run();

				yield return new WaitForSeconds(10.583333f);

				// After a fixed delay the view tweens to the premium node's world position. The
				// loop below then holds the caller until end is set.
				obj.transform.DOMove(node.gameObject.transform.position, 0.41666666f);

				for(; end==false; )
				{
						yield return null;
				}
        }
	}
}
