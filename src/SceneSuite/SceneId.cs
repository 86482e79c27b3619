/*
 * Holds an absolute, slash-separated scene path with an optional query and a load mode. Every
 * constructor goes through Create, which splits off the query, normalises the path and counts its
 * segments. Slice, Parent and GetParent build new ids from path segments, and Contains, SameParent
 * and Equals compare paths segment by segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SceneSuite
{
	public class SceneId
	{
		private string _path;
		private int _length;
		private Query _query;
		public LoadLevelMode loadLevelMode;
		public const string RelativePrefix = "./";

		public SceneId(string scenePath)
		{
			Create(scenePath, string.Empty, LoadLevelMode.Normal);
		}
		
		public SceneId(string scenePath, string query)
		{
			Create(scenePath, query, LoadLevelMode.Normal);
		}
		
		public SceneId(string scenePath, string query, LoadLevelMode loadLevelMode)
		{
			Create(scenePath, query, loadLevelMode);
		}

		public string path {
			get {
				return _path;
			}
		}
		
		public int length {
			get {
				return _length;
			}
		}

		public Query query
		{
			get {
				return _query;
			}
		}

		public SceneId Parent
		{
			get {
				// Root "/" has length 1 and a one-segment path has length 1, so both yield root;
				// "/a/b" (length 2) gives Slice(0, 1), which is "/a".
				if(this.length < 2){
					return new SceneId("/");
				}
				return this.Slice(0, this.length - 1);
			}
		}
		
		public static string FormatPath(string rawPath)
		{
			// One trailing slash is dropped, every dot is removed, then double slashes collapse:
			// "/a/./b/" becomes "/a/./b", then "/a//b", then "/a/b".
			if(rawPath != "/" && rawPath.LastIndexOf('/') == rawPath.Length-1){
				rawPath = rawPath.Substring(0, rawPath.Length-1);
			}
			rawPath = rawPath.Replace(".", string.Empty);
			rawPath = rawPath.Replace("//", "/");
			return rawPath;
		}
		
		private void Create(string scenePath, string query, LoadLevelMode loadLevelMode)
		{
			if(IsRelativePath(scenePath)){
				throw new Exception("SceneIdを生成するには絶対パスが必要です");
			}
			// A non-empty query argument wins over any query written after '?' in the path.
			_path = scenePath.Split(new char[]{'?'})[0];
			if(query != string.Empty){
				_query = new Query(query);
			}else if(scenePath.Split(new char[]{'?'}).Length>1){
				_query = new Query(scenePath.Split(new char[]{'?'})[1]);
			}else{
				_query = new Query(string.Empty);
			}
			_path = FormatPath(_path);
			// "/a/b" splits into "", "a", "b", so the length is 2.
			_length = _path.Split(new char[] { '/' }).Length - 1;
			this.loadLevelMode = loadLevelMode;
		}

		public SceneId Slice(int startIndex)
		{
			return this.Slice(startIndex, int.MaxValue);
		}

		public SceneId Slice(int startIndex, int endIndex)
		{
			List<string> pathArray = new List<string>(_path.Split(new char[] { '/' }));
			// Dropping the empty entry before the leading slash makes index 0 the first segment.
			// Indices are clamped, and an empty or reversed range returns this id unchanged;
			// "/a/b/c".Slice(1) gives "/b/c".
			pathArray.RemoveRange(0, 1);
			startIndex = Mathf.Min(pathArray.Count-1, startIndex);
			endIndex = Mathf.Min(pathArray.Count, endIndex);
			if(endIndex == startIndex || endIndex <= startIndex){
				return this;
			}
			
			pathArray = pathArray.GetRange(startIndex, endIndex - startIndex);
			return new SceneId("/" + string.Join("/", pathArray.ToArray()));
		}
		
		/// <summary>
		/// Only paths of equal depth can match; all segments but the last are compared.
		/// </summary>
		public bool SameParent(SceneId sceneId)
		{
			List<string> pathArray = new List<string>(_path.Split(new char[] { '/' }));
			List<string> argPathArray = new List<string>(sceneId._path.Split(new char[] { '/' }));
			if(pathArray.Count == argPathArray.Count){
				pathArray.RemoveAt(pathArray.Count-1);
				argPathArray.RemoveAt(argPathArray.Count-1);
				if(string.Join(string.Empty, pathArray.ToArray()) == string.Join(string.Empty, argPathArray.ToArray())){
					return true;
				}
			}
			return false;
		}

		public SceneId GetParent()
		{
			List<string> pathArray = new List<string>(_path.Split(new char[] { '/' }));
			// Dropping the last segment of "/a" leaves an empty string, which is mapped to root.
			pathArray.RemoveAt(pathArray.Count-1);
			string parentPath = string.Join("/", pathArray.ToArray());
			return new SceneId(parentPath == string.Empty ? "/" : parentPath);
		}
		
		public static bool IsRelativePath(string path)
		{
			// Only the first character is checked.
			return path.Substring(0, 1) != "/";
		}
		
		public static bool IsRefferenceParent(string path)
		{
			return (path.Substring(0, 2) == "..");
		}

		/// <summary>
		/// Root contains every id. Otherwise the argument must be strictly deeper and share every
		/// leading segment: "/a" contains "/a/b" but not "/a" or "/ab".
		/// </summary>
		public bool Contains(SceneId sceneId)
		{
			if(_path == "/"){
				return true;
			}
			string[] pathArray = _path.Split(new char[] { '/' });
			string[] argPathArray = sceneId._path.Split(new char[] { '/' });
			if(pathArray.Length >= argPathArray.Length){
				return false;
			}
			for(int i=0, l=pathArray.Length; i<l; i++){
				if(pathArray[i] != argPathArray[i]){
					return false;
				}
			}
			return true;
		}

		public bool IsRoot()
		{
			return (_path == "/");
		}
		
		public bool Equals(SceneId sceneId)
		{
			return this.Equals(sceneId, false);
		}
		
		/// <summary>
		/// The query is compared only when matchQuery is true.
		/// </summary>
		public bool Equals(SceneId sceneId, bool matchQuery)
		{
			if(_path == sceneId._path){
				if(!matchQuery) return true;
				if(_query.Equals(sceneId._query)) return true;
			}
			return false;
		}
		
		public SceneId Clone()
		{
			return new SceneId(_path, _query.rawData, this.loadLevelMode);
		}

		public override string ToString()
		{
			// The query part appears only when it is non-empty.
			if(this._query.ToString() != string.Empty){
				return "[path:"+_path+'?'+_query.ToString()+", LLM:"+this.loadLevelMode+"]";
			}else{
				return "[path:"+_path+","+this.loadLevelMode+"]";
			}
		}
	}
}
