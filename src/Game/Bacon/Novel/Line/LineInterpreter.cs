/*
 * Runs a chat-style script: commands registered on the base interpreter define users, set a clock,
 * post messages and stamps, and branch on choices. Left-side messages become LogView bubbles that
 * can swap text after a delay. Right-side messages are typed out in TypingView and logged only
 * once sent. Script flow is held by setting process.enable to false until a callback sets it back
 * to true, or by assigning a wait coroutine. Resume replays saved reading progress, given as tap
 * counts and choice picks, so the script restarts after the last read line.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using Elranix;

using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;

using Game.Bacon.Novel.Drama;

namespace Game.Bacon.Novel.Line
{
	public class LineInterpreter : NovelBaseInterpreter
	{
		[SerializeField]
		const float _defaultFadeDuration = 0.2f;

		[SerializeField]
		const float _autoScrollDelay=2.0f;

		enum Side
		{
			RIGHT,
			
			LEFT,
		}
		Dictionary<string, Side> _userSide;
		Dictionary<string, Texture> _userTex;
		
		[SerializeField] LogView _log;
		[SerializeField] TypingView _typing;
		[SerializeField] ChoiceView _choice;
		[SerializeField] UILabel _users;
		[SerializeField] Transform _bg;
		[SerializeField] InteractionView _wholeInteraction;

		/// <summary>
		/// Seconds since midnight on the chat clock. It starts at 12:00, is advanced by Update in
		/// real time and is reset by the time command.
		/// </summary>
		float _time=3600*12;

		/// <summary>
		/// Gives each background animator a random scale, horizontal offset, start phase, speed and
		/// faint colour.
		/// </summary>
		void Awake()
		{
			foreach(var anim in _bg.GetComponentsInChildren<Animator>())
			{
				var size = UnityEngine.Random.Range(2.0f, 8.0f);
				anim.gameObject.transform.localScale = Vector3.one*size;
				var pos = UnityEngine.Random.Range(-400, 400);
				anim.gameObject.transform.parent.localPosition = Vector3.right*pos;
				anim.Play("ChatBG_bubble", 0, UnityEngine.Random.Range(0.0f, 1.0f));
				anim.speed = UnityEngine.Random.Range(0.02f, 0.012f);
				anim.GetComponent<UISprite>().color = HSV.hsv(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0.5f, 0.7f), 1f, UnityEngine.Random.Range(0.05f, 0.1f));
				anim.transform.parent.localScale = Vector3.one*UnityEngine.Random.Range(0.75f, 1f);
			}
		}

		protected override void InitExt()
		{
			base.InitExt();

			_userSide = new Dictionary<string, Side>();
			_userTex = new Dictionary<string,Texture>();

			_choice.gameObject.SetActive(false);

			AddCommand("hide_ui", Command_HideUI);
			AddCommand("show_ui", Command_ShowUI);

			AddCommand("bg", Command_BG);
			AddCommand("time", Command_Time);
			AddCommand("user", Command_User);
			AddCommand("room_name", Command_RoomName);

			AddCommand("mes", Command_Message);
			AddCommand("stamp", Command_Stamp);
			AddCommand("mes_read", Command_MessageRead);

			AddCommand("choice", Command_Choice);
			// Both commands share one handler, which switches to image choices when the command
			// name contains "stamp".
			AddCommand("stamp_choice", Command_Choice);
			AddCommand("choice_item", Command_ChoiceItem);
			AddCommand("endchoice", Command_EndChoice);
			
			AddCommand("particle", Command_Particle);

			// A tap anywhere is forwarded to the typing view, which ignores it until the typing
			// has finished.
			_wholeInteraction.tappedAction += (obj)=>_typing.Send(obj);
		}
		
		void Update()
		{
			_time += Time.deltaTime;
		}
		
		string TimeString()
		{
			// For example, _time = 45300 gives 45300/3600 = 12.58, so hr = 12, and 45300/60 = 755,
			// 755 % 60 = 35, giving "12:35". Hours wrap modulo 24.
			var hr = (int)(_time/60/60)%24;
			var mi = (int)(_time/60%60);

			return hr.ToString("00")+":"+mi.ToString("00");
		}

		List<int> _choiceResume;

		/// <summary>
		/// Walks the script counting each mes and stamp as one tap, and replays each saved choice
		/// by jumping into its branch. It then inserts a skip label and a fade-in trigger right
		/// after the last line already read.
		/// </summary>
		public override void Resume(int tap, List<int> choicing)
		{
			// The copy is taken first because the loop below removes entries from choicing;
			// Command_Choice later consumes this copy.
			_choiceResume = new List<int>(choicing.ToArray());
			int ptr;
			// Stops one line before the first mes. If there is none, ptr ends at Length and the
			// replay loop does nothing.
			for (ptr = 0; ptr < _source.Length(); ptr++)
			{
				if("mes"==_source[ptr].Command())
				{
					ptr--;
					break;
				}
			}
			int n = 0;
			for (; ptr < _source.Length()&&0<tap; ptr++)
			{
				if ("mes" == _source[ptr].Command())
				{
					tap--;
				}
				else if("stamp"==_source[ptr].Command())
				{
					tap--;
				}
				else if("choice"==_source[ptr].Command()||"stamp_choice"==_source[ptr].Command())
				{
					// For chc = 1, the while loop advances past the first choice_item (cur becomes
					// 1) and stops on the second (cur becomes 2), so ptr rests on the chosen item.
					var chc =  choicing[0];
					var cur = 0;
					choicing.RemoveAt(0);
					while (cur <= chc)
					{
						ptr++;
						if("choice_item"==_source[ptr].Command())
						{
							cur++;
						}
					}
					_rootHeap.Set("choicing_index_" + n, new NumberLiteral(chc));
					n++;
				}
				else if("choice_item"==_source[ptr].Command())
				{
					// Reaching another choice_item means the chosen branch's body is finished, so
					// the pointer skips to the endchoice.
					for (; "endchoice" != _source[ptr].Command(); ptr++) ;
				}
			}
			// The loop increments ptr after the last counted tap, so for a final mes at index 5
			// the label goes in at index 6.
			_source.Insert(ptr, "skip:");
			_source.Insert(ptr+1, "trigger\tfadein");
		}


		void Command_ShowUI(Process process, ArgsStack args)
		{}

		void Command_HideUI(Process process, ArgsStack args)
		{}

		void Command_BG(Process process, ArgsStack args)
		{}

		void Command_Time(Process process, ArgsStack args)
		{
			var hr = args.Int(0, 12);
			var mi = args.Int(1, 0);
			
			_time = hr*60*60+mi*60;
		}

		void Command_User(Process process, ArgsStack args)
		{
			var user = args.RawString(0);
			var asset = args.RawString(1);
			var side = args.RawString(2);

			user = ReplaceString(user);

			// Any side value other than right (右) or left (左) falls back to LEFT.
			Side si = Side.LEFT;
			if("右"==side || "right"==side)
			{
				si = Side.RIGHT;
			}
			else if("左"==side||"left"==side)
			{
				si = Side.LEFT;
			}

			// An avatar is stored only when the asset was loaded. Both Add calls throw if the same
			// user is defined twice.
			if(_assetDict.ContainsKey(asset))
			{
				_userTex.Add(user, _assetDict[asset].asset as Texture);
			}
			_userSide.Add(user, si);
		}

		void Command_RoomName(Process process, ArgsStack args)
		{
			if (string.Empty == _users.text)
			{
				_users.text = args.String(0);
			}
			else
			{
				_users.text += (", " + args.String(0));
			}
		}

		void Command_Message(Process process, ArgsStack args)
		{
			var name = args.RawString(0);
			var message = ReplaceString(args.RawString(1).Replace("\\n","\n"));

			name = ReplaceString(name);
			if(name.Contains(":"))
			{
				// A name written as "name:suffix" is reduced to its part before the first colon.
				name = name.Split(':')[0];
			}
			message = ReplaceString(message);

			// Each message adds one tap; Resume counts mes and stamp lines in the same way.
			read.tap++;

			if(!_userSide.ContainsKey(name))
			{
				Error("チャットユーザー "+name+" は定義されていません");
			}

			Texture tex = null;
			if(_userTex.ContainsKey(name))
			{
				tex = _userTex[name];
			}

			// Right side: the script pauses until the typing view hands the text to OnSend. Skip
			// mode sends it at once instead of typing it.
			if(Side.RIGHT==_userSide[name])
			{
				float preserve = args.Float(2, 0.0f);
				process.enable = false;
				if(_mode!=MODE.SKIP)
				{
					_typing.Typing(message, OnSend(process, preserve, tex, name));
				}
				else
				{
					_typing.Instant(message, OnSend(process, preserve, tex, name));
				}
			}
			else
			{
				// The default delay is one second per 20 characters, so 40 characters give 2.0 s.
				// Skip mode multiplies it by zero.
				float preserve = args.Float(2, message.Length/20.0f)
					*(_mode==MODE.SKIP? 0.0f : 1.0f);
				if(preserve<0.0f)
				{
					preserve = args.Float(2);
				}
				// The bubble first shows "…". With a positive delay it swaps to the message after
				// that time; with a negative one it is removed after the absolute time. In both
				// cases the script waits that long.
				var view = _log.CreateLeft(tex, name, "…", string.Empty);
				_log.PreserveSwap(view, preserve, message);
				_log.PreserveOption(view, Mathf.Abs(preserve), TimeString());
				_log.Append(view);
				if(0.0f<preserve)
				{
					process.coroutine = WaitProcess(preserve);
				}else if(preserve<0.0f){
					process.coroutine = WaitProcess(-preserve);
				}
			}
		}

		protected IEnumerator WaitProcess(float t)
		{
			yield return new WaitForSeconds(t);
		}

		void Command_Stamp(Process process, ArgsStack args)
		{
			var name = args.RawString(0);
			var stamp = args.RawString(1);
			var preserve = args.Float(2, 0.0f)*(_mode==MODE.SKIP? 0.0f : 1.0f);

			name = ReplaceString(name);

			read.tap++;

			if(!_userSide.ContainsKey(name))
			{
				Error("チャットユーザー "+name+" は定義されていません");
			}

			if(!_assetDict.ContainsKey(stamp))
			{
				Error("スタンプ画像 "+stamp+" はロードされていません");
			}

			Texture tex = null;
			if (_userTex.ContainsKey(name))
			{
				tex = _userTex[name];
			}
			
			Texture stampPath = null;
			if(_assetDict.ContainsKey(stamp))
			{
				stampPath = _assetDict[stamp].asset as Texture;
			}

			if(Side.RIGHT==_userSide[name])
			{
				var view = _log.CreateRight(tex, name, stampPath, TimeString());
				_log.PreserveOption(view, preserve, "READ");
				_log.Append(view);
			}
			else
			{
				var view = _log.CreateLeft(tex, name, stampPath, TimeString());
				_log.Append(view);
			}
		}

		/// <summary>
		/// Builds the send callback for the typing view. It logs the sent text as a right bubble,
		/// adds "READ" after the delay and lets the script continue.
		/// </summary>
		Action<string> OnSend(Process process, float delay, Texture tex, string label)
		{
			return (message) =>
			{
				var view = _log.CreateRight(tex, label, message, TimeString());
				_log.PreserveOption(view, delay, "READ");
				_log.Append(view);
				process.enable = true;
			};
		}

		void Command_MessageRead(Process process, ArgsStack args)
		{}

		void Command_Choice(Process process, ArgsStack args)
		{
			process.enable = false;
			List<string> items = new List<string>();
			List<int> pointers = new List<int>();
			// Tracks nesting depth n from 1, starting just after this line. It collects only the
			// top-level choice_items and ends at the endchoice that brings n to 0.
			for (int index = process.ptr+1, n=1;0<n && index<_source.Length();index++)
			{
				if("choice"==_source[index].Command()||"stamp_choice"==_source[index].Command())
				{
					n++;
				}
				if (1==n&&"choice_item"==_source[index].Command())
				{
					var tmp = ReplaceString(_source[index].args[0].RawStringValue(process.heap));
					// Text options chosen before are shown greyed out; a stamp option's text is its
					// asset key, so it stays as it is.
					if(!args.command.Contains("stamp")&&read.choice["__DEFAULT__"].Contains(items.Count))
					{
						tmp = "[666666]" + tmp;
					}

					items.Add(tmp);
					pointers.Add(index);
				}
				else if("endchoice"==_source[index].Command())
				{
					n--;
				}
			}

			// During Resume, the saved pick is applied at once: the script jumps to the chosen
			// item's line and no UI is shown.
			if(null!=_choiceResume&&0<_choiceResume.Count)
			{
				var res = _choiceResume[0];
				_rootHeap.Set("choicing_index_0", new NumberLiteral(res));
				_choiceResume.RemoveAt(0);
				process.ptr = pointers[res];
				process.enable = true;
				return;
			}

			
			var seq = new TaskSequencer();


			ChoiceParam param;
			if (!args.command.Contains("stamp"))
			{
				param = new StringChoiceParam(items, pointers, 0.0f, new Vector2(0f,-100f));
				seq.Append(
					()=>
					{
						_choice.Init(param);
						_choice.onFinish += OnChoice(process, false);
					});
			}
			else
			{
				var tex = new List<Texture>();
				for(var i=0; i<items.Count; ++i)
				{
					// For stamp choices, each item's text is an asset key that must be loaded,
					// since the lookup uses the indexer.
					tex.Add(_assetDict[items[i]].asset as Texture);
				}
				param = new TextureChoiceParam(tex, pointers, 0.0f, new Vector2(160f,0f));
				seq.Append(()=>
					{
						// Slides the log up by 200 and the typing bar to 200 before the image
						// choices appear; OnChoice reverses both moves.
						_log.transform.DOLocalMoveY(_log.transform.localPosition.y+200.0f, _defaultFadeDuration);
						_typing.transform.DOLocalMoveY(200.0f, _defaultFadeDuration);
					});
				seq.Append(new DelayObserver(_defaultFadeDuration, null));
				seq.Append(
					()=>
					{
						_choice.Init(param);
						_choice.onFinish += OnChoice(process, true);
					});
			}

			seq.Run();
		}

		/// <summary>
		/// Records the picked index and resumes the script on the line after the chosen
		/// choice_item. For stamp choices the view is hidden only once the slide back has finished.
		/// </summary>
		private Action<int, int> OnChoice(Process process, bool is_stamp)
		{
			return (index,ptr)=>
			{
				_rootHeap.Set("choicing_index_0", new NumberLiteral(index));
				process.ptr = ptr+1;

				process.enable = true;
				if(!is_stamp)
				{
					_choice.gameObject.SetActive(false);
				}else{
					_log.transform.DOLocalMoveY(_log.transform.localPosition.y-200.0f, _defaultFadeDuration);
					_typing.transform.DOLocalMoveY(0.0f, _defaultFadeDuration)
						.OnComplete(()=> _choice.gameObject.SetActive(false));
				}
			};
		}

		/// <summary>
		/// Runs when a branch's body reaches the next option. It skips forward with the same depth
		/// count to the matching endchoice.
		/// </summary>
		void Command_ChoiceItem(Process process, ArgsStack args)
		{
			int ptr = process.ptr;
			for (var n = 1; 0 < n && ptr < _source.Length(); ptr++)
			{
				if ("choice" == _source[ptr].Command() || "stamp_choice" == _source[ptr].Command())
				{
					n++;
				}
				else if ("endchoice" == _source[ptr].Command())
				{
					n--;
				}
			}
			// The loop increments once more after n reaches 0, so ptr - 1 is the endchoice line
			// itself, whose command does nothing.
			process.ptr = ptr-1;
		}

		void Command_EndChoice(Process process, ArgsStack args)
		{}

		void Command_Particle(Process process, ArgsStack args)
		{
			var src = _assetDict[args.RawString(0)].asset as GameObject;
			var obj = GameObject.Instantiate(src) as GameObject;
			obj.transform.ResetTo(this.gameObject);
			obj.transform.localPosition = src.transform.localPosition;
			obj.transform.localRotation = src.transform.localRotation;

			foreach (var par in obj.GetComponentsInChildren<ParticleSystemRenderer>())
			{
				// Looks the shader up again by its own name and assigns the result to the
				// material.
				par.material.shader = Shader.Find(par.material.shader.name);
				// Puts the particles 10 queue slots after the log panel's starting queue, so they
				// draw after its first widgets.
				par.material.renderQueue = _log.scroll.GetComponent<UIPanel>().startingRenderQueue+10;
			}
		}
	}
}
