/*
 * Browses a remote list of scenario files and launches the chosen one in a novel interpreter for
 * testing. Awake sets up audio loops and the shared history queue, then loads the asset manifest
 * and starts Load once it succeeds. Load fetches the file list and builds a Node tree from it,
 * which OnGUI shows as buttons. Picking a leaf runs LoadFile, which fetches the scenario and
 * define.txt, creates the interpreter its initialize command selects, hooks up callbacks and runs
 * it. Reset reloads the scene, while the static history and folder fields keep their values across
 * reloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Bacon.Novel;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using Engine.Sound;

using Elranix;
using Engine.Common;

public class NovelDebugLoad : MonoBehaviour {
	
	/// <summary>
	/// One level of the file-name tree: dir maps each name segment to a child, and parent links let
	/// Path rebuild the full name.
	/// </summary>
	private class Node {
		public string key;
		public Dictionary<string, Node> dir;
		public Node parent;
		
		public Node(string key) {
			this.key = key;
			this.dir = new Dictionary<string, Node>();
		}
		
		/// <summary>
		/// Consumes path destructively, one segment per level, so the caller's list is empty
		/// afterwards; path must hold at least one element or path[0] throws. Existing children are
		/// reused, so files sharing a prefix share branches.
		/// </summary>
		public void Append(List<string> path) {
			string key = path[0];
			path.RemoveAt(0);
			if (!this.dir.ContainsKey(key)) {
				this.dir.Add(key, new Node(key));
				this.dir[key].parent = this;
			}
			if (0 < path.Count) {
				this.dir[key].Append(path);
			}
		}
		
		/// <summary>
		/// Joins keys from the root down with "_". The root's key is empty, so results start with
		/// "_"; for example the node ch01 under ep? gives "_ch01", which is why callers
		/// TrimStart('_').
		/// </summary>
		public string Path() {
			string re = this.key;
			if (this.parent != null) {
				re = this.parent.Path() + "_" + re;
			}
			
			return re;
		}
	}
	
	// data
	List<string> _list;
	
	/// <summary>
	/// Static so the last scenarios picked survive Application.LoadLevel reloads; LoadFile caps it
	/// at three entries.
	/// </summary>
	static public Queue<string> history;
	
	// param
	public static string folder = "main";
	
	public string listfile;
	
	// as
	public string auth;
	
	// decentral
	Node _root;
	
	// gui
	Node _currentNode;
	
	private bool run;
	
	// central
	[SerializeField]
	NovelBaseInterpreter normalSrc;
	[SerializeField]
	NovelBaseInterpreter romanceSrc;
	[SerializeField]
	NovelBaseInterpreter lineSrc;
	
	[SerializeField]
	UILabel error;
	[SerializeField]
	UILabel console;
	[SerializeField]
	UILabel loaded;
	
	/// <summary>
	/// Starts as six empty lines; onProcess appends one line and drops the first, so the console
	/// always shows the latest six.
	/// </summary>
	string _consoleCache = "\n\n\n\n\n";
	
	/// <summary>
	/// Runs until stopped by name; every exit path of Load and LoadFile calls
	/// StopCoroutine("Connecting"), so it must be started by its string name as well.
	/// </summary>
	private IEnumerator Connecting() {
		loaded.alignment = NGUIText.Alignment.Left;
		while (true) {
			loaded.text = "通信中.";
			yield return new WaitForSeconds(0.5f);
			loaded.text = "通信中.";
			yield return new WaitForSeconds(0.5f);
			loaded.text = "通信中..";
			yield return new WaitForSeconds(0.5f);
			loaded.text = "通信中...";
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Registers loop settings per audio file name with the audio manager before any scenario
	/// plays.
	/// </summary>
	void Awake() {
		// マスタデータとの紐付け
		UnityAudioManager.instance.DefineLoopLength("BGM_system_home.mp3",		0.0f , 29.543f);
		UnityAudioManager.instance.DefineLoopLength("BGM_story_daily.mp3",		0.0f , 22.857f);
		UnityAudioManager.instance.DefineLoopLength("BGM_story_bluelagoon.mp3",	0.0f , 30.316f);
		UnityAudioManager.instance.DefineLoopLength("BGM_story_stress.mp3",		0.0f , 24.001f);
		UnityAudioManager.instance.DefineLoopLength("BGM_story_uneasy.mp3",		0.0f , 22.860f);
		UnityAudioManager.instance.DefineLoopLength("BGM_story_boss.mp3",		0.0f , 22.588f);
		UnityAudioManager.instance.DefineLoopLength("BGM_story_happiness.mp3",	14.155f , 42.353f);
		UnityAudioManager.instance.DefineLoopLength("BGM_puzzlein.mp3",			7.5f , 3.75f);
		UnityAudioManager.instance.DefineLoopLength("BGM_puzzleout.mp3",		0.0f , 2.0f );
		UnityAudioManager.instance.DefineLoopLength("JINGLE_puzzle_rezult.mp3",	4.970f , 0.0f );
		UnityAudioManager.instance.DefineLoopLength("BGM_story_romance_painful.mp3",0.0f , 33.687f );
		UnityAudioManager.instance.DefineLoopLength("BGM_story_romance_happy.mp3",	0.0f , 32.0f );
		UnityAudioManager.instance.DefineLoopLength("BGM_story_outdoor_usual.mp3",	0.0f , 31.578f );
		UnityAudioManager.instance.DefineLoopLength("BGM_story_sadness.mp3",		0.0f , 29.454f);
		
		UnityAudioManager.instance.DefineLoopLength("BGM_system_maintheme.m4a",11.851f , 47.407f );
		UnityAudioManager.instance.DefineLoopLength("ss_BGM01_maintheme.ogg" ,11.851f , 47.407f );
		
		// Created only on the first Awake, so history from earlier loads of this scene is kept.
		if( null == history ) {
			history = new Queue<string>();
		}
		
		StartCoroutine("Connecting");
		
		// The file list is fetched only after the manifest loads; on failure the message goes to
		// the error label and nothing else runs.
		AssetPool.instance.LoadManifest(Game.Constants.bundleManifestFile,
										(string[] obj)=>{
											StartCoroutine(Load());
										}, (string obj)=>{
											error.text = obj;
										});
	}
	
	
	IEnumerator Load() {
		Singleton<AudioManagerHolder>.instance.audioManager.StopSE(0.15f);
		Singleton<AudioManagerHolder>.instance.audioManager.StopJingle(0.15f);
		Singleton<AudioManagerHolder>.instance.audioManager.StopBGM(0.15f);
		
		var form = new WWWForm();
		var headers = form.headers;
		
		byte[] rawData = null;
		// HTTP Basic authorization header built from the auth field encoded as ASCII then Base64.
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(auth));
		
		WWW www = new WWW(Game.Constants.assetURL + "exclude/" + this.listfile + "?dir=" + NovelDebugLoad.folder, rawData, headers);
		
		while( !www.isDone ) yield return null;
		
		if( null != www.error ) {
			Debug.LogWarning(www.error);
			error.text += "\n" + www.url;
			error.text += "\n" + www.error;
			
			StopCoroutine("Connecting");
			loaded.text = "ぐえー";
			yield break;
		}
		// ヘッダに200が含まれないものはエラー
		if( !www.responseHeaders["STATUS"].Contains("200") ) {
			Debug.LogWarning(www.url);
			Debug.LogWarning(www.responseHeaders["STATUS"]);
			error.text += "\n" + www.url;
			error.text += "\n" + www.responseHeaders["STATUS"];
			
			StopCoroutine("Connecting");
			loaded.text = "ぐえー";
			yield break;
		}
		
		string src = www.text;
		www.Dispose();
		
		
		
		// One entry per line; the filters below drop lines that are not scenario text files.
		_list = new List<string>(src.Split("\n"[0]));
		
		yield return null;
		
		_root = new Node(string.Empty);
		foreach(var node in _list) {
			if( !node.Contains(".txt") ) {
				continue;
			}
			if( node.EndsWith(".") ) {
				continue;
			}
			if( node.Contains(".meta") ) {
				continue;
			}
			
			// Splits into at most three parts, so "a_b_c_d.txt" becomes a, b, "c_d.txt": two
			// folder levels and a leaf. Prologue files get only one folder level:
			// "prologue_x_y.txt" becomes prologue, "x_y.txt".
			List<string> list = new List<string>(node.Split(new char[]{'_'}, 3));
			if( "prologue" == list[0] ) {
				list = new List<string>(node.Split(new char[]{'_'}, 2));
			}
			
			_root.Append(list);
		}
		
		// Setting _currentNode is what makes OnGUI start drawing the browser, since it returns
		// while this is null.
		_currentNode = _root;
		
		StopCoroutine("Connecting");
		loaded.alignment = NGUIText.Alignment.Right;
		loaded.text = string.Empty;
	}
	
	#region デバッグで使う
#pragma warning disable
	bool log = true;
	
	/// <summary>
	/// When debug is shown and a scenario is running, only the hide and reset buttons appear.
	/// Otherwise the history buttons, the back button, the current path and the contents of the
	/// current node are drawn.
	/// </summary>
	void OnGUI() {
		if( log ) {
			if( GUI.Button(new Rect(Screen.width/2-50, 10, 100, 50), "hide debug") ) {
				log = false;
				error.enabled = false;
				console.enabled = false;
			}
			if( run ) {
				if( GUI.Button(new Rect(Screen.width-110, 60, 100, 50), "reset") ) {
					Singleton<AudioManagerHolder>.instance.audioManager.StopSE(0f);
					Application.LoadLevel("Test_Novel");
				}
				return;
			}
		}
		
		if( null == _currentNode ) {
			return;
		}
		
		int count;
		
		// 履歴
		
		count = 0;
		foreach(var obj in NovelDebugLoad.history ) {
			if( GUI.Button(new Rect(Screen.width - 150 - 10, 60 + count * 50, 150, 50), obj) ) {
				// false keeps a replayed entry from being enqueued again.
				StartCoroutine(LoadFile(false, obj));
				return;
			}
			count++;
		}
		
		
		
		int windowAreaX = 0;
		int windowAreaY = 0;
		
		GUIStyle style = new GUIStyle("button");
		style.alignment = TextAnchor.MiddleLeft;
		style.normal.textColor = Color.white;
		style.fontSize = 15;
		
		if( null != _currentNode.parent ) {
			if( GUI.Button(new Rect(10 + windowAreaX, 110 + windowAreaY, 250, 50), "back") ) {
				_currentNode = _currentNode.parent;
			}
		}
		windowAreaY += 50;
		
		GUIStyle labelStyle = new GUIStyle();
		labelStyle.alignment = TextAnchor.MiddleLeft;
		labelStyle.normal.textColor = Color.white;
		labelStyle.fontSize = 20;
		GUI.Label(new Rect(10 + windowAreaX, 110 + windowAreaY, 600, 50), _currentNode.Path(), labelStyle);
		windowAreaY += 60;
		
		scrollViewVector = GUI.BeginScrollView(new Rect(windowAreaX, windowAreaY, Screen.width - 10 - windowAreaX, Screen.height - 210 - windowAreaY), scrollViewVector, new Rect(0,0,2000,Screen.height - 310 - windowAreaY));
		int _x = 0;
		int _y = 0;
		foreach(var hoge in _currentNode.dir.Keys) {
			if( GUI.Button(new Rect(10 + _x, 110 + _y, 150, 50), hoge, style) ) {
				// Nodes with children are folders and navigate; childless nodes are files and
				// load.
				if( 0 < _currentNode.dir[hoge].dir.Count ) {
					_currentNode = _currentNode.dir[hoge];
				}
				else {
					// Rebuilds the file name; for example Path "_ch01_ep02" plus "scene.txt" gives
					// "_ch01_ep02_scene.txt", trimmed to "ch01_ep02_scene.txt".
					StartCoroutine(LoadFile(true, (_currentNode.Path() + "_" + hoge).TrimStart('_') ));
				}
			}
			_y += 60;
			// Buttons stack 60 px apart and wrap into a new 160 px column once _y passes the
			// available height.
			if( (Screen.height - 360 - windowAreaY) < _y ) {
				_y = 0;
				_x += 160;
			}
		}
		GUI.EndScrollView();		
		
		
		if( GUI.Button(new Rect(Screen.width-110, Screen.height-60, 100, 50), "root") ) {
			Application.LoadLevel("Test_Root");
		}
	}
	#pragma warning restore
	#endregion
	Vector2 scrollViewVector = Vector2.zero;
	
	IEnumerator LoadFile(bool history, string scenario_file_name) {
		StartCoroutine("Connecting");
		if( history ) {
			NovelDebugLoad.history.Enqueue(scenario_file_name);
			if( 3 < NovelDebugLoad.history.Count ) {
				NovelDebugLoad.history.Dequeue();
			}
		}
		
		// Nulling _currentNode hides the browser while loading, so no second load can start. Each
		// failure path restores lastNode; after success it stays null.
		Node lastNode = _currentNode;
		_currentNode = null;
		
		
		var form = new WWWForm();
		var headers = form.headers;
		
		byte[] rawData = null;
		headers.Add("Authorization", "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(auth)));
		
		// The random Guid query makes each request URL unique.
		WWW www = new WWW(Game.Constants.scenarioURL + NovelDebugLoad.folder + "/" + scenario_file_name + "?" + System.Guid.NewGuid(), rawData, headers);
		
		while( !www.isDone ) yield return null;
		
		if( null != www.error ) {
			Debug.LogWarning(www.error);
			error.text += "\n" + www.url;
			error.text += "\n" + www.error;
			
			StopCoroutine("Connecting");
			loaded.text = "ぐえー";
			_currentNode = lastNode;
			yield break;
		}
		// ヘッダに200が含まれないものはエラー
		if( !www.responseHeaders["STATUS"].Contains("200") ) {
			Debug.LogWarning(www.url);
			Debug.LogWarning(www.responseHeaders["STATUS"]);
			error.text += "\n" + www.url;
			error.text += "\n" + www.responseHeaders["STATUS"];
			
			StopCoroutine("Connecting");
			loaded.text = "ぐえー";
			_currentNode = lastNode;
			yield break;
		}
		
		string src = www.text;
		www.Dispose();
		
		// Sent without the Authorization header. An error counts only when it is neither null nor
		// empty.
		WWW define_www = new WWW(Game.Constants.scenarioURL + "define.txt" + "?" + System.Guid.NewGuid());
		
		while( !define_www.isDone ) yield return null;
		
		if( null != define_www.error && string.Empty != define_www.error ) {
			Debug.LogWarning(define_www.error);
			error.text += "\n" + define_www.url;
			error.text += "\n" + define_www.error;
			
			StopCoroutine("Connecting");
			loaded.text = "ぐえー";
			_currentNode = lastNode;
			yield break;
		}
		
		
		string define = define_www.text;
		define_www.Dispose();
		
		
		NovelBaseInterpreter novel = null;
		// The script's initialize command picks the layout: normal and line use portrait 640x1136,
		// romance uses landscape 1136x640. If none matches, novel stays null and loading stops
		// with an error.
		if( src.Contains("initialize_normal") ) {
			GetComponentInParent<UIRoot>().manualWidth = 640;
			GetComponentInParent<UIRoot>().manualHeight = 1136;
			novel = GameObject.Instantiate(normalSrc) as NovelBaseInterpreter;
			Screen.orientation = ScreenOrientation.Portrait;
			
			CameraSet.Fetch("UI").backgroundColor = Color.black;
		}
		else if( src.Contains("initialize_line") ) {
			GetComponentInParent<UIRoot>().manualWidth = 640;
			GetComponentInParent<UIRoot>().manualHeight = 1136;
			novel = GameObject.Instantiate(lineSrc) as NovelBaseInterpreter;
			Screen.orientation = ScreenOrientation.Portrait;
			CameraSet.Fetch("UI").backgroundColor = new Color(0.5f, 0.25f, 0.25f, 1.0f);
		}
		else if( src.Contains("initialize_romance") ) {
			GetComponentInParent<UIRoot>().manualWidth = 1136;
			GetComponentInParent<UIRoot>().manualHeight = 640;
			novel = GameObject.Instantiate(romanceSrc) as NovelBaseInterpreter;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			CameraSet.Fetch("UI").backgroundColor = Color.black;
		}
		if( null == novel ) {
			error.text += "\n" + scenario_file_name;
			StopCoroutine("Connecting");
			loaded.text = "ぐえー";
			_currentNode = lastNode;
			yield break;
		}
		// Parented under this object's parent so it sits in the same UI hierarchy; the scale is
		// reset to one after reparenting.
		novel.transform.parent = this.gameObject.transform.parent;
		novel.transform.localScale = Vector3.one;
		
		// Finishing reloads the scene, so this object starts again from Awake with history intact.
		novel.onFinish += (string obj) => {
			Application.LoadLevel("Test_Novel");
		};
		
		// Appends the message and drops the first line once there are more than five lines.
		novel.onError += (string obj) => {
			var list = new List<string>(error.text.Split("\n"[0]));
			list.Add(obj);
			if( 5 < list.Count ) {
				list.RemoveAt(0);
			}
			error.text = string.Join("\n", list.ToArray());
		};
		novel.onProcess += (int obj) => {
			_consoleCache += "\n" + novel.ToString(obj);
			_consoleCache= _consoleCache.Substring( _consoleCache.IndexOf("\n") + 1 );
			console.text = _consoleCache;
		};
		novel.onLoadProgress += (int arg1, int arg2, float arg3) => {
			// Example: arg1 = 2, arg3 = 0.5, arg2 = 5 gives (2.5 × 100) / 5 = 50, shown as
			// "50.00％".
			float ratio = (arg1 + arg3)*100.0f / arg2;
			loaded.text = ratio.ToString("##0.00") + "％" ;
		};
		
		// For an "onload" trigger, the process is paused, a message shows after 0.25 s, it is
		// cleared after another 0.25 s, and then the process resumes. Other triggers are ignored.
		novel.onTrigger += (ArgsStack args, IProcess process) => {
			if( "onload" != args.String(0) ) {
				return;
			}
			
			process.Stop();
			
			TaskSequencer seq = new TaskSequencer();
			seq.Append(new DelayObserver(0.25f, null));
			seq.Append(()=>{
				loaded.text = "ハジマルヨー";
			});
			seq.Append(new DelayObserver(0.25f, null));
			seq.Append(()=>{
				loaded.text = string.Empty;
			});
			seq.Append(process.Play);
			
			seq.Run();
		};
		
		StopCoroutine("Connecting");
		loaded.alignment = NGUIText.Alignment.Right;
		loaded.text = string.Empty;
		// Init comes first, define.txt is loaded before the scenario, and registers and
		// replacement strings are set before Run.
		novel.Init();
		novel.LoadText(define);
		novel.LoadText(src);
		
		
		//シナリオ情報のレジストリを作る
		novel.SetDefaultRegister("vol_知夏", 1.0f);
		novel.SetDefaultRegister("vol_一秋", 1.0f);
		novel.SetDefaultRegister("vol_真冬", 1.0f);
		novel.SetDefaultRegister("vol_春人", 1.0f);
		novel.SetDefaultRegister("親愛度", 0);
		
		novel.SetReplaceString("＠苗字＠＠", "千歳");
		novel.SetReplaceString("＠名前＠＠", "知夏");
		novel.SetReplaceString("＠３", "ＬＩＥＮ");
		
		novel.Run();
		run = true;
	}

}
