/*
 * Builds one chapter's episode nodes under this route. For each episode model it instantiates the
 * EpisodeNode prefab, places the node on a diagonal grid of 120-unit steps, names it and
 * initialises it, and it sets up every node's PathView only after all nodes exist. _peek tracks
 * the highest zero-based episode number whose node is not disabled. Nodes can be found by episode
 * id and group. PrepareReleaseTransition resets the selected nodes and returns them, and
 * ReleaseTransition then animates them together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Manager;
using Game.Model;
using Engine.Platform.Unity;

namespace Game.Bacon.Map
{
	public class EpisodeRouteView : RouteView {
		private List<EpisodeNodeView> nodes;
		private RouteNodeModel _routeModel;

		public void Init(Game.Bacon.View.EpisodeMapView scene, RouteNodeModel route_model, ChapterNodeModel chapter)
		{
			_routeModel = route_model;
			nodes = new List<EpisodeNodeView>();
			GameObject prefab = Resources.Load("Prefabs/Map/EpisodeNode") as GameObject;
			List<PathView> paths = new List<PathView>();
			foreach(string episodeGroup in chapter.episodes.Keys){
				// Groups with a null entry are skipped and create no nodes.
				if(chapter.episodes[episodeGroup] == null){
					continue;
				}
				foreach(EpisodeNodeModel episodeModel in chapter.episodes[episodeGroup].Values){
					MasterModel.EpisodeModel master = episodeModel.master();
					GameObject instance = GameObject.Instantiate(prefab);
					instance.transform.ResetTo(transform);
					if(master.mini == null){
						// Main nodes step diagonally: episodeNo 3 sits at (240,240). Branch 1
						// shifts by (-120,120), and each further branch adds (240,-240), so branch
						// 2 ends up (120,-120) from the main slot.
						instance.transform.localPosition = new Vector2(120, 120) * (master.episodeNo-1);
						if(0 < master.branch){
							instance.transform.localPosition += new Vector3(-120, 120) * 1;
							instance.transform.localPosition += new Vector3(120, -120) * (master.branch-1) * 2;
						}
					}else{
						// A mini episode starts at its main episode's slot, found in the "main"
						// master group by mainEpisodeId.
						instance.transform.localPosition = new Vector2(120, 120) * (GameInstance.instance.masterModel.episode["main"][master.mini.mainEpisodeId].episodeNo - 1);
					}
					EpisodeNodeView node = instance.GetComponent<EpisodeNodeView>();
					node.Init(scene, _routeModel, episodeModel);
					nodes.Add(node);
					paths.Add(node.GetComponent<PathView>());
					// Names are the episodeNo plus "_branch" for branches. Mini nodes are renamed
					// to their main episode number plus one "+" or "-" per stack step.
					node.gameObject.name = master.episodeNo.ToString();
					if(0 < master.branch){
						node.gameObject.name += "_" + master.branch;
					}
					if(master.mini != null){
						node.gameObject.name = GameInstance.instance.masterModel.episode["main"][master.mini.mainEpisodeId].episodeNo.ToString();
						if(0 < master.mini.stackNo){
							// For a positive stackNo, the first two steps move by (-120,120) and
							// later steps by (120,120), so stackNo 3 adds (-120,360).
							for(int i=0;i<master.mini.stackNo;i++){
								node.gameObject.name += "+";
								if(i < 2){
									node.transform.localPosition += new Vector3(-120, 120);
								}else{
									node.transform.localPosition += new Vector3(120, 120);
								}
							}
						}else if(master.mini.stackNo < 0){
							// For a negative stackNo, the first two steps move by (120,-120) and
							// later steps by (120,120), so stackNo -3 adds (360,-120).
							for(int i=0;i<-master.mini.stackNo;i++){
								node.gameObject.name += "-";
								if(i < 2){
									node.transform.localPosition += new Vector3(120, -120);
								}else{
									node.transform.localPosition += new Vector3(120, 120);
								}
							}
						}
					}
					// Any non-disabled node raises _peek to at least its episodeNo-1.
					if(episodeModel.accessibility != Accessibility.DISABLE.ToString()){
						_peek = Mathf.Max(_peek, master.episodeNo-1);
					}
				}
			}
			// Paths are set up with step 120 and "EpisodePath" only after every node has its final
			// position.
			foreach(PathView path in paths){
				path.InitPath(120, "EpisodePath");
			}
		}

		/// <summary>
		/// Compares the int id's string form with ep.episodeId, so an id written with leading zeros
		/// never matches; returns the first match or null.
		/// </summary>
		public EpisodeNodeView FindWithEpisodeMaster(MasterModel.EpisodeModel ep){
			foreach(EpisodeNodeView node in nodes){
				if(node.id.ToString() == ep.episodeId 
				   && node.episodeModel.episodeGroup == ep.episodeGroup){
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Each non-null list selects nodes of one group, "main", "mini" or "end", by parsed
		/// episodeId. Nodes are returned in that group order and in the order nodes were built.
		/// </summary>
		public List<EpisodeNodeView> PrepareReleaseTransition(List<int> main, List<int> mini, List<int> last)
		{
			List<EpisodeNodeView> list = new List<EpisodeNodeView>();
			if(main != null){
				foreach(EpisodeNodeView node in nodes){
					if(node.episodeModel.episodeGroup == "main" && main.Contains(int.Parse(node.episodeModel.episodeId))){
						node.PrepareReleaseTransition();
						list.Add(node);
					}
				}
			}
			if(mini != null){
				foreach(EpisodeNodeView node in nodes){
					if(node.episodeModel.episodeGroup == "mini" && mini.Contains(int.Parse(node.episodeModel.episodeId))){
						node.PrepareReleaseTransition();
						list.Add(node);
					}
				}
			}
			if(last != null){
				foreach(EpisodeNodeView node in nodes){
					if(node.episodeModel.episodeGroup == "end" && last.Contains(int.Parse(node.episodeModel.episodeId))){
						node.PrepareReleaseTransition();
						list.Add(node);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Starts every node's animation without waiting for them and pauses 0.5s, half of a node's
		/// 1s run, so the caller resumes while the fade-outs continue.
		/// </summary>
		public IEnumerator ReleaseTransition(List<EpisodeNodeView> list)
		{
			foreach(EpisodeNodeView node in list){
				StartCoroutine(node.ReleaseTransition());
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
}
