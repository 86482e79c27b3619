/*
 * Runs drama scripts on top of the base novel interpreter. It wires the log, hide, auto and
 * suspend controls, builds the message controller and pane table, gives the source prefabs a
 * shared animator controller, and maps each command name to a handler. Handlers reach the
 * interpreter's private state through DramaInterpreterAccessor, so panes, the current pane, tags
 * and source prefabs are shared by all of them. Resume fast-forwards a reloaded script by
 * inserting a skip point after the already-read messages.
 */
using UnityEngine;
using Elranix;
using Game.Bacon.Novel.Drama.Command;
using Engine.Platform.Unity;
using System;
using DG.Tweening;
using System.Collections.Generic;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.View;
using Game.Manager;
namespace Game.Bacon.Novel.Drama {
	public class DramaInterpreter : NovelBaseInterpreter {
		Dictionary<string, Pane> _paneDict = null;
		MessageWindowController _message = null;
		/// <summary>
		/// This is the pane that entity commands act on; commands can replace it through the
		/// accessor's setter.
		/// </summary>
		Pane currentPane = null;
		/// <summary>
		/// These are group names that a command target can use instead of an entity name, as Rotate
		/// and Scale do.
		/// </summary>
		List<string> _entityTag = null;

		[SerializeField] Transform _ui = null;

		[SerializeField] Pane _paneSrc = null;		//!< ペインのコピー元
		[SerializeField] Entity _textureSrc = null;	//!< テクスチャのコピー元
		[SerializeField] Entity _actorSrc = null;	//!< エンティティのコピー元
		[SerializeField] WindowTextView _textSrc = null;
		[SerializeField] Transform _textContainer = null;

		[SerializeField] ChoiceView _choice = null;
		[SerializeField] Logger _logger = null;

		[SerializeField] InteractionView _logBtn = null;
		[SerializeField] InteractionView _hideBtn = null;
		[SerializeField] InteractionView _autoBtn = null;
		[SerializeField] InteractionView _uiHide = null;
		/// <summary>
		/// This base is passed with each entity's order to SetOrder; EffectEntity adds it into the
		/// render queue offset.
		/// </summary>
		[SerializeField] int _orderBase = 3000;

		void Awake() {
			_ui.gameObject.SetActive(false);
			_textSrc.gameObject.SetActive(false);
			_choice.gameObject.SetActive(false);
			UserDataManager.instance.gitaiListener += OnGitai;
		}
		public override void OnDestroy() {
			base.OnDestroy();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			GameObject.Destroy(_logger.gameObject);
			UserDataManager.instance.gitaiListener -= OnGitai;
		}
		
		protected override void InitExt() {
			base.InitExt();
			_message = new MessageWindowController(_textSrc, _textContainer);
			_paneDict = new Dictionary<string, Pane>();

			// Opening the log pushes the text container 2000 units sideways and sets timeScale to
			// 0. The logger's onInactive handler below reverses both, so every open must be
			// matched by a close or the offsets add up.
			_logBtn.tappedAction += (obj) => {
				_logger.Active();
				_logger.Init();
				_textContainer.transform.localPosition += Vector3.right * 2000.0f;
				Time.timeScale = 0;
				_message.auto = false;
			};

			_logger.onInactive += () => {
				_textContainer.transform.localPosition -= Vector3.right * 2000.0f;
				Time.timeScale = 1;
			};

			_hideBtn.tappedAction += (obj) => {
				// The position is set absolutely, so hiding twice still leaves the UI at x 2000;
				// tapping _uiHide puts it back at zero.
				_ui.transform.localPosition = Vector3.right * 2000.0f;
				_uiHide.Active();
				_message.auto = false;
			};

			_uiHide.tappedAction += (a) => {
				_ui.transform.localPosition = Vector3.zero;
				_uiHide.Inactive();
			};

			_autoBtn.tappedAction += (a) => {
				// Auto cannot be toggled while a choice is on screen.
				if(null != _choice && _choice.gameObject.activeSelf) {
					return;
				}
				_message.auto = ! _message.auto;
				// Only turning auto on changes the button alpha and the sleep timeout. RemoveAuto
				// restores them when the controller raises onAutoEnd.
				if(_message.auto) {
					_autoBtn.GetComponent<UISprite>().alpha = 0.5f;
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
				}
			};

			_message.onAutoEnd += () => {
				RemoveAuto();
			};

			_entityTag = new List<string>( new string[] 
			{
				"stage",
				"bg",
				"object",
				"sprite",
				"actor",
				"particle",
				"still",
			} );

			// The button is placed relative to the centre; for example, a 1136 x 640 UI gives
			// (528, 240).
			int x = UIResolution.instance.width / 2 - 40;
			int y = UIResolution.instance.height / 2 - 80;
			_suspendButton.transform.localPosition = new Vector3(x, y, 0);
			_suspendButton.Inactive();
			_suspendButton.tappedAction += (obj) => {
				_message.auto = false;
			};

			// Both source prefabs get the controller and are rebound, so entities copied from them
			// animate with it. Without the asset they keep whatever controller they had.
			RuntimeAnimatorController controller = _assetPool.Fetch("entityanimator").asset as RuntimeAnimatorController;
			if (null != controller)
			{
				_actorSrc.GetComponent<Animator>().runtimeAnimatorController = controller;
				_actorSrc.GetComponent<Animator>().Rebind();
				_textureSrc.GetComponent<Animator>().runtimeAnimatorController = controller;
				_textureSrc.GetComponent<Animator>().Rebind();
			}
			// UIコントロール
			AddCommand("hide_ui", Command_HideUI);
			AddCommand("show_ui", Command_ShowUI);
			AddCommand("hide_fg", Command_HideForeground);
			AddCommand("show_fg", Command_ShowForeground);

			// ペインコントロール

			AddCommand("pane_create",	new Command.PaneCreate(new DramaInterpreterAccessor(this)));
			AddCommand("pane_select",	new Command.PaneSelect(new DramaInterpreterAccessor(this)));
			AddCommand("pane_layer",	new Command.PaneLayer(new DramaInterpreterAccessor(this)));
			AddCommand("pane_rename",	new Command.PaneRename(new DramaInterpreterAccessor(this)));
			AddCommand("pane_anim",		new Command.PaneAnim(new DramaInterpreterAccessor(this)));
			AddCommand("pane_scale",	new Command.PaneScale(new DramaInterpreterAccessor(this)));
			AddCommand("pane_hide",		new Command.PaneHide(new DramaInterpreterAccessor(this)));
			AddCommand("pane_show",		new Command.PaneShow(new DramaInterpreterAccessor(this)));
			AddCommand("pane_color",	new Command.PaneColor(new DramaInterpreterAccessor(this)));
			AddCommand("pane_filter",	new Command.PaneFilter(new DramaInterpreterAccessor(this)));
			AddCommand("pane_del",		new Command.PaneDelete(new DramaInterpreterAccessor(this)));
			AddCommand("pane_mask",		new Command.PaneMask(new DramaInterpreterAccessor(this)));

			// 基本パーツコントロール
			AddCommand("bg",		new Command.BG(new DramaInterpreterAccessor(this)));
			AddCommand("sprite",	new Command.Sprite(new DramaInterpreterAccessor(this)));
			AddCommand("effect",	new Command.Effect(new DramaInterpreterAccessor(this)));
			AddCommand("particle",	new Command.Particle(new DramaInterpreterAccessor(this)));
			AddCommand("actor",		new Command.Actor(new DramaInterpreterAccessor(this)));
			AddCommand("still",		new Command.Still(new DramaInterpreterAccessor(this)));
			AddCommand("rename",	new Command.Rename(new DramaInterpreterAccessor(this)));
			AddCommand("replace",	new Command.Replace(new DramaInterpreterAccessor(this)));

			// オブジェクトコントロール
			AddCommand("anim",		new Command.Anim(new DramaInterpreterAccessor(this)));
			// pos and move are two names for the same Move command.
			AddCommand("pos",	new Command.Move(new DramaInterpreterAccessor(this)));
			AddCommand("move",	new Command.Move(new DramaInterpreterAccessor(this)));
			AddCommand("scale",		new Command.Scale(new DramaInterpreterAccessor(this)));
			AddCommand("rotate",	new Command.Rotate(new DramaInterpreterAccessor(this)));
			AddCommand("color",		new Command.Color(new DramaInterpreterAccessor(this)));
			AddCommand("layer",		new Command.Layer(new DramaInterpreterAccessor(this)));
			AddCommand("clone",		new Command.Clone(new DramaInterpreterAccessor(this)));
			AddCommand("del",		new Command.Del(new DramaInterpreterAccessor(this)));
			AddCommand("wear",		new Command.Wear(new DramaInterpreterAccessor(this)));
			AddCommand("emo",		new Command.Emo(new DramaInterpreterAccessor(this)));
			AddCommand("mouse",		new Command.Mouse(new DramaInterpreterAccessor(this)));
			AddCommand("eye",		new Command.Eye(new DramaInterpreterAccessor(this)));
			AddCommand("option",	new Command.Option(new DramaInterpreterAccessor(this)));

			// メッセージウインドウコントロール
			AddCommand("voice",		new Command.Voice(new DramaInterpreterAccessor(this)));
			AddCommand("cvoice",	new Command.Voice(new DramaInterpreterAccessor(this)));
			AddCommand("avoice",	new Command.Voice(new DramaInterpreterAccessor(this)));
			AddCommand("mes",		new Command.Message(new DramaInterpreterAccessor(this)));
			AddCommand("mes_close",	new Command.MessageClose(new DramaInterpreterAccessor(this)));

			// 選択肢
			AddCommand("choice",		new Command.Choice(new DramaInterpreterAccessor(this)));
			AddCommand("choice_item",	new Command.ChoiceItem(new DramaInterpreterAccessor(this)));
			AddCommand("endchoice",		new Command.EndChoice(new DramaInterpreterAccessor(this)));

			AddCommand("select_target", new Command.SelectTarget(new DramaInterpreterAccessor(this)));
		}

		/// <summary>
		/// Stops auto mode only when isRomance is true and the flag is set.
		/// </summary>
		void OnGitai(bool gitai) {
			if(isRomance && gitai) {
				_message.auto = false;
			}
		}

		void RemoveAuto() {
			_autoBtn.GetComponent<UISprite>().alpha = 1.0f;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		/// <summary>
		/// Marks the message window as read when the default choice record has any entries after
		/// the base call.
		/// </summary>
		public override void SetSelectedChoice(int[] index) {
			base.SetSelectedChoice(index);
			if(0 < read.choice["__DEFAULT__"].Count) {
				_message.read = true;
			}
		}

		/// <summary>
		/// Re-enters a script after a reload. It walks the source counting tap message lines and
		/// replaying recorded choices, then inserts a skip: line and a trigger fadein line where
		/// the walk stopped.
		/// </summary>
		public override void Resume(int tap, List<int> choicing) {
			base.Resume(tap, choicing);
			// The walk starts one line before the first mes line. With no mes line, l ends at the
			// length and the two lines are appended at the end.
			int l = 0;
			for (; l < _source.Length(); l++){
				if("mes" == _source[l].Command()){
					l--;
					break;
				}
			}
			int i = 0;
			// Each mes uses one tap, and the loop's increment then moves past the tap-th mes. For
			// example, with mes lines at 1 and 3 and tap 2, l stops at 4.
			for (; l < _source.Length() && 0 < tap; l++) {
				if("mes" == _source[l].Command()) {
					tap--;
				} else if("choice" == _source[l].Command()) {
					// Recorded choices are consumed from the front of the caller's list, which
					// needs one entry per choice line passed.
					int c = choicing[0];
					int j = 0;
					choicing.RemoveAt(0);
					// Advances until c+1 choice_item lines are passed, leaving l on the chosen
					// item; for example, c = 1 stops on the second item.
					while(j <= c) {
						l++;
						if("choice_item" == _source[l].Command()) {
							j++;
						}
					}
					// The replayed index is stored in the root heap as choicing_index_0,
					// choicing_index_1 and so on.
					_rootHeap.Set("choicing_index_" + i, new NumberLiteral(c));
					i++;
				} else if("choice_item" == _source[l].Command()) {
					for (; "endchoice" != _source[l].Command(); l++) { }
				}
			}

			_source.Insert(l, "skip:");
			_source.Insert(l + 1, "trigger\tfadein");
		}

		void Command_ShowUI(Process process, ArgsStack args) {
			_ui.gameObject.SetActive(true);
		}
		void Command_HideUI(Process process, ArgsStack args) {
			_ui.gameObject.SetActive(false);
		}
		/// <summary>
		/// Shows the footer in story mode and enables the suspend button; hiding reverses both.
		/// </summary>
		void Command_ShowForeground(Process process, ArgsStack args) {
			SingletonBehaviour<FooterView>.instance.Show();
			SingletonBehaviour<FooterView>.instance.StoryMode();

			_suspendButton.Active();
		}
		void Command_HideForeground(Process process, ArgsStack args) {
			SingletonBehaviour<FooterView>.instance.Hide();

			_suspendButton.Inactive();
		}


		/// <summary>
		/// Exposes the interpreter's private fields to command objects. The constructor casts, so
		/// it must be given a DramaInterpreter.
		/// </summary>
		protected class DramaInterpreterAccessor : NovelInterpreterAccessor, IDramaInterprenterAccessor {
			DramaInterpreter _p;
			public DramaInterpreterAccessor(Interpreter p) : base(p) {
				this._p = (DramaInterpreter)p;
			}

			public int orderBase {
				get {
					return this._p._orderBase;
				}
			}

			/// <summary>
			/// The setter lets a command switch which pane later commands work on.
			/// </summary>
			public Pane currentPane {
				get {
					return this._p.currentPane;
				}
				set {
					this._p.currentPane = value;
				}
			}

			public Pane paneSrc {
				get {
					return this._p._paneSrc;
				}
			}

			public Entity textureSrc {
				get {
					return this._p._textureSrc;
				}
			}
			public Entity actorSrc {
				get {
					return this._p._actorSrc;
				}
			}
			public ChoiceView choiceView {
				get {
					return this._p._choice;
				}
			}

			public Dictionary<string, Pane> paneDict {
				get {
					return this._p._paneDict;
				}
			}

			public MessageWindowController message {
				get {
					return _p._message;
				}
			}

			public List<string> entityTag {
				get {
					return _p._entityTag;
				}
			}

			public Logger logger {
				get {
					return _p._logger;
				}
			}
		}
	}
}
