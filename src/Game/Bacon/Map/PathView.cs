/*
 * Builds the connector sprites that link a map node to its neighbouring nodes. InitPath finds
 * neighbours among the node's siblings by name, clears pathContainer, then instantiates the named
 * prefab once per straight link or twice per bent link, keeping each link as one inner list in
 * path. The color setter tints the pieces stored in path, so InitPath ends by reapplying the
 * stored color. AddPath opens a link group and JoinPath extends the newest one.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Engine.Platform.Unity;
using System.Collections.Generic;

namespace Game.Bacon.Map {
	public class PathView : MonoBehaviour {
		[HideInInspector]
		public Transform pathContainer;
		Color _color;
		public Color color{
			// The value is stored even while path is null, so InitPath can apply it later; each
			// piece's sprite gets the color while its "bg" child is set to black at 30% alpha.
			set{
				_color = value;
				if(path == null)return;
				for(int i = 0; i < path.Count; i++){
					for(int j = 0; j < path[i].Count; j++){
						path[i][j].transform.GetComponent<UISprite>().color = value;
						path[i][j].transform.FindChild("bg").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0.3f);
					}
				}
			}
		}

		public List<NodeView> next;
		public NodeView left , right;
		public List<List<GameObject>> path;
		public void InitPath(int length, string prefab){
			pathContainer = transform.FindChild("pathContainer");
			next = new List<NodeView>();
			// Neighbours come from sibling names: a sibling named this name plus "+" becomes left,
			// or joins next when this name already holds "++"; the "-" suffix works the same way
			// for right.
			if(null != transform.parent.FindChild(gameObject.name + "+")){
				if(!gameObject.name.Contains("++")){
					left = transform.parent.FindChild(gameObject.name + "+").GetComponent<NodeView>();
				}else{
					next.Add(transform.parent.FindChild(gameObject.name + "+").GetComponent<NodeView>() );
				}
			}
			if(null != transform.parent.FindChild(gameObject.name + "-")){
				if(!gameObject.name.Contains("--")){
					right = transform.parent.FindChild(gameObject.name + "-").GetComponent<NodeView>();
				}else{
					next.Add(transform.parent.FindChild(gameObject.name + "-").GetComponent<NodeView>() );
				}
			}
			// Only names without "+" or "-" link forward by number: for "3_1" the prefix 3 gives
			// 4, and every sibling whose name starts with "4_" joins next. int.Parse throws if the
			// prefix is not an integer.
			if(!gameObject.name.Contains("-") && !gameObject.name.Contains("+")){
				string id = gameObject.name;
				string[] ss = id.Split('_');
				int np = int.Parse(ss[0]) + 1;
				foreach(Transform t in transform.parent){
					if(t.gameObject.name.Split('_')[0] == np.ToString()){
						next.Add(t.GetComponent<NodeView>() );
					}
				}
			}
			var map = Resources.Load("Prefabs/Map/" + prefab) as GameObject;
			Vector3 top = transform.localPosition;
			path = new List<List<GameObject>>();
			// Runs backwards because DestroyImmediate removes a child at once and would shift
			// later indices; Destroy cannot be used in edit mode and is deferred to the end of the
			// frame in play mode.
			for(int i = pathContainer.childCount - 1; 0 <= i; i--){
				if(!Application.isPlaying){
					DestroyImmediate(pathContainer.GetChild(i).gameObject);
				}else{
					Destroy(pathContainer.GetChild(i).gameObject);
				}
			}
			foreach(NodeView n in next){
				var nextPos = n.transform.localPosition;
				// x - y of each local position picks the link shape: equal values lie on one 45
				// degree line, while zero against a nonzero value needs a bent link. Pairs that
				// match no branch get no piece.
				var length_id = top.x - top.y;
				var length_next = nextPos.x - nextPos.y;
				if(Math.Abs(length_id - length_next) < 0.1f){
					GameObject npath = (GameObject)Instantiate(map);
					AddPath(npath);
					// length / 2 is integer division: length 100 gives 50, placing the piece at
					// about (35.4, 35.4), halfway along the diagonal.
					npath.transform.localPosition = new Vector3(length / 2 * Mathf.Cos(Mathf.PI / 4), length / 2 * Mathf.Sin(Mathf.PI / 4), 0);
					npath.transform.localRotation = Quaternion.Euler(0,0,45);
				}else if(Math.Abs(length_id) < 0.1f && length_next < -0.1f){
					GameObject npath = (GameObject)Instantiate(map);
					int index = AddPath(npath);
					npath.transform.localPosition = new Vector3(-length / 2 * Mathf.Cos(Mathf.PI / 4), length / 2 * Mathf.Sin(Mathf.PI / 4), 0);
					npath.transform.localRotation = Quaternion.Euler(0,0,135);
					// With length 100 and sprite height 20, (int)141.42 = 141, so this piece is
					// 141 - 50 + 10 = 101 wide and the second one 141 - 50 - 10 = 81.
					npath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 + npath.GetComponent<UISprite>().height / 2;
					npath.transform.FindChild("bg").GetComponent<UISprite>().width = 94;
					GameObject rpath = (GameObject)Instantiate(map);
					JoinPath(rpath, index);
					// The second piece is a child of the first, so this position runs along the
					// first piece's rotated axis: x = 101 - 10 = 91 in the example, shifted half
					// the height sideways.
					rpath.transform.localPosition = new Vector3(npath.GetComponent<UISprite>().width - npath.GetComponent<UISprite>().height / 2 , -npath.GetComponent<UISprite>().height / 2, 0);
					rpath.transform.localRotation = Quaternion.Euler(0,0,-90);
					rpath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 - npath.GetComponent<UISprite>().height / 2;
					rpath.transform.FindChild("bg").GetComponent<UISprite>().width = 88;
					// SetParent keeps world placement by default, so the piece stays at its bend
					// while moving under pathContainer; it remains in the same path group for
					// coloring.
					rpath.transform.SetParent(rpath.transform.parent.parent);
				}else if(Math.Abs(length_id) < 0.1f && 0.1f < length_next){
					GameObject npath = (GameObject)Instantiate(map);
					int index = AddPath(npath);
					npath.transform.localPosition = new Vector3(length / 2 * Mathf.Cos(Mathf.PI / 4), -length / 2 * Mathf.Sin(Mathf.PI / 4), 0);
					npath.transform.localRotation = Quaternion.Euler(0,0,-45);
					npath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 + npath.GetComponent<UISprite>().height / 2;
					npath.transform.FindChild("bg").GetComponent<UISprite>().width = 94;
					GameObject rpath = (GameObject)Instantiate(map);
					JoinPath(rpath, index);
					rpath.transform.localPosition = new Vector3(npath.GetComponent<UISprite>().width - npath.GetComponent<UISprite>().height / 2, npath.GetComponent<UISprite>().height / 2, 0);
					rpath.transform.localRotation = Quaternion.Euler(0, 0, 90);
					rpath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 - npath.GetComponent<UISprite>().height / 2;
					rpath.transform.FindChild("bg").GetComponent<UISprite>().width = 88;
					rpath.transform.SetParent(rpath.transform.parent.parent);
				}else if(0.1f < length_id && Math.Abs(length_next) < 0.1f){
					GameObject npath = (GameObject)Instantiate(map);
					int index = AddPath(npath);
					npath.transform.localPosition = new Vector3(length / 2 * Mathf.Cos(Mathf.PI / 4), length / 2 * Mathf.Sin(Mathf.PI / 4), 0);
					npath.transform.localRotation = Quaternion.Euler(0,0,45);
					npath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 + npath.GetComponent<UISprite>().height / 2;
					npath.transform.FindChild("bg").GetComponent<UISprite>().width = 94;
					GameObject rpath = (GameObject)Instantiate(map);
					JoinPath(rpath, index);
					rpath.transform.localPosition = new Vector3(npath.GetComponent<UISprite>().width - npath.GetComponent<UISprite>().height / 2, npath.GetComponent<UISprite>().height / 2, 0);
					rpath.transform.localRotation = Quaternion.Euler(0, 0, 90);
					rpath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 - npath.GetComponent<UISprite>().height / 2;
					rpath.transform.FindChild("bg").GetComponent<UISprite>().width = 88;
					rpath.transform.SetParent(rpath.transform.parent.parent);
				}else if(length_id < -0.1f && Math.Abs(length_next) < 0.1f){
					GameObject npath = (GameObject)Instantiate(map);
					int index = AddPath(npath);
					npath.transform.localPosition = new Vector3(length / 2 * Mathf.Cos(Mathf.PI / 4), length / 2 * Mathf.Sin(Mathf.PI / 4), 0);
					npath.transform.localRotation = Quaternion.Euler(0, 0, 45);
					npath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 + npath.GetComponent<UISprite>().height / 2;
					npath.transform.FindChild("bg").GetComponent<UISprite>().width = 94;
					GameObject rpath = (GameObject)Instantiate(map);
					JoinPath(rpath, index);
					rpath.transform.localPosition = new Vector3(npath.GetComponent<UISprite>().width - npath.GetComponent<UISprite>().height / 2 , -npath.GetComponent<UISprite>().height / 2, 0);
					rpath.transform.localRotation = Quaternion.Euler(0,0,-90);
					rpath.GetComponent<UISprite>().width = (int)(length * Mathf.Sqrt(2f)) - length / 2 - npath.GetComponent<UISprite>().height / 2;
					rpath.transform.FindChild("bg").GetComponent<UISprite>().width = 88;
					rpath.transform.SetParent(rpath.transform.parent.parent);
				}
			}
			// Side neighbours each get one fixed diagonal, up-left for left and down-right for
			// right, whatever their actual positions.
			if(null != left) {
				GameObject lpath = (GameObject)Instantiate(map);
				AddPath(lpath);
				lpath.transform.localPosition = new Vector3(-length / 2 * Mathf.Cos(Mathf.PI / 4), length / 2 * Mathf.Sin(Mathf.PI / 4), 0);
				lpath.transform.localRotation = Quaternion.Euler(0,0,135);
			}
			if(null != right) {
				GameObject rpath = (GameObject)Instantiate(map);
				AddPath(rpath);
				rpath.transform.localPosition = new Vector3(length / 2 * Mathf.Cos(Mathf.PI / 4), -length / 2 * Mathf.Sin(Mathf.PI / 4), 0);
				rpath.transform.localRotation = Quaternion.Euler(0,0,-45);
			}
			color = _color;
		}

		/// <summary>
		/// Opens a new group and returns its index for JoinPath; rotation is reset here and set by
		/// the caller.
		/// </summary>
		int AddPath(GameObject obj){
			path.Add(new List<GameObject>(new GameObject[]{obj}));
			obj.transform.SetParent(pathContainer);
			obj.transform.localScale = Vector3.one;
			obj.transform.localRotation = Quaternion.identity;
			return path.Count - 1;
		}
		/// <summary>
		/// path[index] must be non-empty, which AddPath ensures; the new piece is positioned
		/// relative to the group's latest piece.
		/// </summary>
		void JoinPath(GameObject obj, int index){
			obj.transform.SetParent(path[index][path[index].Count - 1].transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localRotation = Quaternion.identity;
			path[index].Add(obj);
		}
	}
}
