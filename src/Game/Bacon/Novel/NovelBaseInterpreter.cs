/*
 * Runs a novel script and loads its assets. The interpreter registers resource, load and audio
 * commands. Before running, it rewrites the script so that a load line for each asset named by the
 * known commands comes ahead of the script body. Commands reach the interpreter's private
 * dictionaries, asset pool and audio manager through a NovelInterpreterAccessor. Load disables the
 * running process until the pool calls back, and counts finished loads against the expected total
 * for onLoadProgress. A trigger line inserted after the loads activates the suspend button, and
 * when the script finishes all sound is stopped.
 */
using UnityEngine;
using Elranix;
using Elranix.Command;
using Engine.Common;
using Engine.Sound;
using Engine.Platform.Unity.NGUI;
using System;
using System.Collections.Generic;
using Game.Bacon.Novel.Command;

namespace Game.Bacon.Novel
{
	/// <summary>
	/// Resume position as a tap count plus choices by key; the single-choice constructor stores its
	/// value under "__DEFAULT__".
	/// </summary>
	public class ResumeInfo
	{
		public int tap;
		public Dictionary<string, int> choice;
		
		public ResumeInfo( int tap )
		{
			this.tap = tap;
			choice = new Dictionary<string, int>();
		}

		public ResumeInfo( int tap, int choice )
		{
			this.tap = tap;
			this.choice = new Dictionary<string, int>();
			this.choice.Add( "__DEFAULT__", choice );
		}
	}
	
	public class NovelBaseInterpreter :  Interpreter
	{
		protected Dictionary<string, string> _resourceDict;
		protected Dictionary<string, IAsset> _assetDict;
		protected IAssetPool _assetPool;
		protected IAudioManager _audioManager;
		protected List<string> _seList;

		protected Dictionary<string, string> _replaceDict;
		
		/// <summary>
		/// _resourceCount is the expected number of loads: explicit "load" lines plus every load or
		/// raw_load that AutoLoadInsert adds. _loadedResourceCount rises once per finished, failed
		/// or skipped load, and both are passed to onLoadProgress.
		/// </summary>
		private int _resourceCount = 0;
		private int _loadedResourceCount = 0;
		
		[HideInInspector]
		public bool isRomance = false;
		[HideInInspector]
		public List<string> cgNameList;
		
		/// <summary>
		/// Names (with suffix) already inserted by Run. This keeps an asset from being loaded twice
		/// and makes revisiting a script line harmless.
		/// </summary>
		private List<string> _autoLoadList;
		
		public InteractionView _suspendButton;

		public ReadingInfo read;
		public ResumeInfo resume;
		
		public event System.Action<int,int,float> onLoadProgress;
		public event System.Action onSuspend;

		protected override void InitExt ()
		{
			_resourceDict = new Dictionary<string, string>();
			_assetDict = new Dictionary<string, IAsset>();
			_assetPool = GameInstance.instance.assetPool;
			_audioManager = AudioManagerHolder.instance.audioManager;
			_replaceDict = new Dictionary<string, string>();
			_seList = new List<string>();
			_autoLoadList = new List<string>();
			cgNameList = new List<string>();
			read = new ReadingInfo( 0, new int[0] );
			resume = new ResumeInfo( 0 );

			// Each command gets its own accessor, but every accessor reads the same fields of this
			// interpreter.
			AddCommand( "resource_define", new ResourceDefine( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "load", new Load( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "raw_load", new RawLoad( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "unload", new Unload( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "regist_bgm", new RegistBGM( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "regist_se", new RegistSE( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "api", new Api( new NovelInterpreterAccessor( this ) ) );
			
			AddCommand( "se", new SE( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "se_loop", new SELoop( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "se_stop", new SEStop( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "jingle", new Jingle( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "jingle_stop", new JingleStop( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "bgm", new BGM( new NovelInterpreterAccessor( this ) ) );
			AddCommand( "bgm_stop", new BGMStop( new NovelInterpreterAccessor( this ) ) );

			// The button is wired only if it was assigned before InitExt runs; the handler invokes
			// onSuspend at tap time.
			if( null != _suspendButton )
			{
				_suspendButton.tappedAction += (obj) => {
					onSuspend();
				};
			}

			// No-op handlers keep both events non-null, so onSuspend and onLoadProgress can be
			// invoked without a null check even when nobody subscribes.
			onLoadProgress += (arg1, arg2, arg3) => {};
			onSuspend += () => {};
			
			// "onload" is the trigger line Run inserts after the auto loads, so the suspend button
			// is activated only after those loads have run.
			onTrigger += ( args, process ) => {
				// _suspendButton is checked for null here and in onFinish, as above.
				if( "onload" == args.String( 0 ) )
				{
					if( null != _suspendButton ) _suspendButton.Active();
				}
				else if( "fadein" == args.String( 0 ) )
				{
					Game.Bacon.View.ContentFade.FadeIn( null, 0.25f );
				}
			};
			
			// When the script ends, the suspend button is deactivated and SE, jingle and BGM are
			// stopped, each with 0.15f.
			onFinish += ( name ) => {
				if( null != _suspendButton ) _suspendButton.Inactive();
				AudioManagerHolder.instance.audioManager.StopSE( 0.15f );
				AudioManagerHolder.instance.audioManager.StopJingle( 0.15f );
				AudioManagerHolder.instance.audioManager.StopBGM( 0.15f );
			};
		}
		
		/// <summary>
		/// Rewrites _source before running: loads go at commandInsertTopOffset, which starts at the
		/// last "initialize_*" line (or 0) and advances with each insert, so loads keep their scan
		/// order.
		/// </summary>
		public override void Run()
		{
			if( null == _source ) return;

			int commandInsertTopOffset = 0;	// 前に挿入する
			int commandInsertBottomOffset = 0;	// 後に挿入する
			// First pass: the offsets end at the index of the last line whose command starts with
			// "initialize" (0 if none), and explicit load lines are added to _resourceCount.
			for( int i = 0; i < _source.Length(); ++i )
			{
				if( _source[ i ].Command().StartsWith( "initialize" ) )
				{
					commandInsertTopOffset = i;
					commandInsertBottomOffset = i;
				}
				
				if( "load" == _source[ i ].Command() )
				{
					++_resourceCount;
				}
			}

			// Second pass: an insert at or before i shifts the current line down by one. Cases
			// that read the line again do ++i to follow it. Where the loop's own ++i lands on the
			// same line again, AutoLoadInsert finds the name in _autoLoadList and inserts nothing.
			for( int i = 0; i < _source.Length(); ++i )
			{
				switch( _source[ i ].Command() )
				{
				case "bg":
				case "actor":
				case "sprite":
				case "effect":
				case "particle":
				case "still":
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg, string.Empty ) )
					{
						++commandInsertTopOffset;
					}
					break;
				case "pane_show":
				case "pane_hide":
				case "pane_anim":
				case "pane_mask":
				case "wear":
				case "replace":
				case "stamp":
				case "user":
					// These commands take the asset as their second argument and skip it entirely
					// when it contains ':'. With fewer than two arguments nothing is loaded.
					if( 1 < _source[ i ].args.Count )
					{
						if( !_source[ i ].args[ 1 ].arg.Contains( ":" ) && AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 1 ].arg, string.Empty ) )
						{
							++commandInsertTopOffset;
						}
					}
					break;
				case "モブ":
				case "ピクチャー":
				case "スチル":
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg, string.Empty ) )
					{
						++commandInsertTopOffset;
					}
					break;
				// Loads the first argument, then reads the shifted line at i + 1 and loads the
				// same name with "_256" appended; e.g. "背景 park" yields "load park" then "load
				// park_256". The second load is tried only when the first one was inserted.
				case ( "背景" ):
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg, string.Empty ) )
					{
						++commandInsertTopOffset;
						if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i + 1 ].args[ 0 ].arg, "_256" ) )
						{
							++i; ++commandInsertTopOffset;
						}
					}
					break;
				// After the first insert, ++i points i back at this line, so the second load uses
				// its own first argument joined to its third; e.g. "a" and "b" give "ab". It is
				// tried even when the first name was already loaded, and it needs at least three
				// arguments.
				case ( "人物" ):
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg, string.Empty ) )
					{
						++i; ++commandInsertTopOffset;
					}
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg + _source[ i ].args[ 2 ].arg, string.Empty ) )
					{
						++commandInsertTopOffset;
					}
					break;
				// Joins the first two arguments; e.g. "a" and "b" load "ab".
				case ( "衣装" ):
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg + _source[ i ].args[ 1 ].arg, string.Empty ) )
					{
						++commandInsertTopOffset;
					}
					break;
				case "白ワイプ":
				case "黒ワイプ":
				case "白ワイプ終了":
				case "黒ワイプ終了":
				case "クロスフェード":
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg, "フェード" ) )
					{
						++commandInsertTopOffset;
					}
					break;
				// A loaded sound is also registered under its own name. The regist_se line goes
				// right after its load line, so registration runs after that load.
				case ( "se" ):
				case ( "se_loop" ):
				case ( "jingle" ):
					if( AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 0 ].arg, string.Empty ) )
					{
						++i; ++commandInsertTopOffset;
						_source.Insert( commandInsertTopOffset, "regist_se\t" + _source[ i ].args[ 0 ].arg + "\t" + _source[ i ].args[ 0 ].arg );
						++commandInsertTopOffset;
					}
					break;
				// Music uses raw_load and regist_bgm, in the same load-then-register order.
				case "bgm":
					if( AutoLoadInsert( commandInsertTopOffset, "raw_load", _source[ i ].args[ 0 ].arg, string.Empty ) )
					{
						++i; ++commandInsertTopOffset;
						_source.Insert( commandInsertTopOffset, "regist_bgm\t" + _source[ i ].args[ 0 ].arg + "\t" + _source[ i ].args[ 0 ].arg );
						++commandInsertTopOffset;
					}
					break;
				case "voice":
				case "cvoice":
					// アセット
					if( 1 < _source[ i ].Length() && AutoLoadInsert( commandInsertTopOffset, "load", _source[ i ].args[ 1 ].arg, string.Empty ) )
					{
						++i; ++commandInsertTopOffset;
						// 再生コマンド化
						_source.Insert( commandInsertTopOffset, "regist_se\t" + _source[ i ].args[ 1 ].arg + "\t" + _source[ i ].args[ 1 ].arg );
						++commandInsertTopOffset;
						// リソース定義
						_source.Insert( commandInsertBottomOffset, "resource_define\t" + _source[ i + 1 ].args[ 1 ].arg.ToLower() + "\t" + _source[ i + 1 ].args[ 1 ].arg );
						++commandInsertTopOffset;
					}
					break;
				default:
					break;
				}
			}
			
			// Inserted after every auto-inserted line, so the "onload" trigger fires once those
			// lines have run.
			_source.Insert( commandInsertTopOffset, "trigger\tonload" );
			
			base.Run();
		}
		
		/// <summary>
		/// Inserts "command&lt;TAB&gt;name" at ptr and counts it toward _resourceCount. Everything
		/// from the first ':' is dropped first, so "chara:0.5" with "_256" becomes "chara_256".
		/// Returns false without inserting for an empty name, one starting with ':', or one already
		/// inserted; callers advance their insert point only on true.
		/// </summary>
		private bool AutoLoadInsert( int ptr, string command, string alias, string append )
		{
			if( alias.Length == 0 ) return false;
			if( alias.StartsWith( ":" ) ) return false; // 調整値
			
			if( alias.Contains( ":" ) ) alias = alias.Split( ":"[0] )[ 0 ]; // アルファ等

			if( _autoLoadList.Contains( alias + append ) ) return false;
			
			_source.Insert( ptr, command + "\t" + alias + append );
			++_resourceCount;
			_autoLoadList.Add( alias + append );
			return true;
		}
		
		/// <summary>
		/// Adds the key or overwrites its value, so the latest call wins.
		/// </summary>
		public void SetReplaceString( string key, string value )
		{
			if( !_replaceDict.ContainsKey( key ) )
			{
				_replaceDict.Add( key, value );
			}
			else
			{
				_replaceDict[ key ] = value;
			}
		}
		
		
		/// <summary>
		/// Applies every pair in dictionary enumeration order, each to the previous result, so a
		/// replacement value that contains another key may be replaced again.
		/// </summary>
		protected string ReplaceString( string src )
		{
			// すべての文字列で置換対象があるかチェックする
			foreach( var key in _replaceDict.Keys )
			{
				src = src.Replace( key, _replaceDict[ key ] );
			}
			
			return src;
		}
		
		/// <summary>
		/// Appends the indices to the "__DEFAULT__" list of read.choice; null is ignored.
		/// </summary>
		public virtual void SetSelectedChoice( int[] index )
		{
			if( null != index )
			{
				read.choice[ "__DEFAULT__" ].AddRange( index );
			}
		}
		
		/// <summary>
		/// Only the first choice is kept; a null or empty list gives a ResumeInfo with an empty
		/// choice map.
		/// </summary>
		public virtual void Resume( int tap, System.Collections.Generic.List<int> choice )
		{
			if( null != choice && 0 < choice.Count )
			{
				resume = new ResumeInfo( tap, choice[ 0 ] );
			}
			else
			{
				resume = new ResumeInfo( tap );
			}
		}
		
		/// <summary>
		/// Releases every SE name in _seList and every asset in _assetDict, including assets stored
		/// after failed loads.
		/// </summary>
		public virtual void OnDestroy()
		{
			foreach( var seName in _seList )
			{
				AudioManagerHolder.instance.audioManager.UnloadSE( seName );
			}
			
			foreach( var asset in _assetDict.Values )
			{
				_assetPool.Unload( asset );
			}
		}
		
		/// <summary>
		/// Shared by the load commands: action starts loading a path and hands the asset to a
		/// callback. The process is disabled here and re-enabled when the load is over. An alias
		/// with no definition, or one already in _assetDict, counts as loaded at once with progress
		/// 0f, so the counter can still reach _resourceCount.
		/// </summary>
		private void Load( Process process, ArgsStack args, Func<string, Action<IAsset>, IAssetLoadState> action )
		{
			var alias = args.RawString( 0 );
			
			process.enable = false;
			
			if( !_resourceDict.ContainsKey( alias ) )
			{
				Error( "読み込もうとしたファイル " + alias + " は定義されていません" );
				++_loadedResourceCount;
				onLoadProgress( _loadedResourceCount, _resourceCount, 0f );
				process.enable = true;
				return;
			}
			
			if( _assetDict.ContainsKey( alias ) )
			{
				UnityEngine.Debug.LogWarning( "load key " + alias + " already exist" );
				++_loadedResourceCount;
				onLoadProgress( _loadedResourceCount, _resourceCount, 0f );
				process.enable = true;
				return;
			}
			
			IAssetLoadState asset = action( _resourceDict[ alias ], OnResourceLoad( alias, process ) );
			asset.OnProgress += OnProgress();
			
		}
		

		/// <summary>
		/// Reports the fraction for the load in progress together with the finished and expected
		/// counts.
		/// </summary>
		private Action<float> OnProgress()
		{
			return ( progress ) => {
						onLoadProgress( _loadedResourceCount, _resourceCount, progress );
					};
		}
		
		/// <summary>
		/// Stores the result even when it is null or has an error, so a later load of the same
		/// alias takes the "already exist" branch. It then counts the load and re-enables the
		/// process.
		/// </summary>
		private Action<IAsset> OnResourceLoad( string alias, Process process )
		{
			return ( asset ) => {
						_assetDict.Add( alias, asset );
						if( asset == null || asset.error != null )
						{
							Error( "読み込もうとしたファイル " + alias + " でエラー（" + ( null == asset ? "null" : asset.error ) + "）が発生しました " );
						}
						++_loadedResourceCount;
						onLoadProgress( _loadedResourceCount, _resourceCount, 0f );
						process.enable = true;
					};
		}

		
		/// <summary>
		/// Gives command objects the interpreter's private state. The properties return the
		/// interpreter's own dictionaries and lists, so changes made by commands are seen here. The
		/// constructor casts, so it accepts only a NovelBaseInterpreter; new hides the base class's
		/// nested accessor.
		/// </summary>
		protected new class NovelInterpreterAccessor : Interpreter.InterpreterAccessor, IInterpreterAccessor, INovelInterprenterAccessor
		{
			private NovelBaseInterpreter _p;
			
			public NovelInterpreterAccessor( Interpreter p ) : base( p )
			{
				_p = (NovelBaseInterpreter)p;
			}
			
			public NovelBaseInterpreter interpreter
			{
				get
				{
					return _p;
				}
			}
			
			public Dictionary<string, string> resourceDict
			{
				get
				{
					return _p._resourceDict;
				}
			}
			
			public Dictionary<string, IAsset> assetDict
			{
				get
				{
					return _p._assetDict;
				}
			}
			
			public IAssetPool assetPool
			{
				get
				{
					return _p._assetPool;
				}
			}
			
			public IAudioManager audioManager
			{
				get
				{
					return _p._audioManager;
				}
			}
			
			public List<string> seList
			{
				get
				{
					return _p._seList;
				}
			}
			
			public ReadingInfo readInfo
			{
				get
				{
					return _p.read;
				}
			}
			
			public ResumeInfo resumeInfo
			{
				get
				{
					return _p.resume;
				}
			}
			
			public string ReplaceString( string src )
			{
				return _p.ReplaceString( src );
			}
			
			public void Load( Process process, ArgsStack args, Func<string, Action<IAsset>, IAssetLoadState> action )
			{
				_p.Load( process, args, action );
			}
		}
	}
}
