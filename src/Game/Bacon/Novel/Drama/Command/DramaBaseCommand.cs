/*
 * Implements the drama script commands. Each command reads positional arguments from an ArgsStack
 * and acts on the interpreter state exposed by IDramaInterprenterAccessor: the current pane's
 * entityDict, paneDict, loaded assetDict, message windows and read info. DramaBaseCommand supplies
 * keyword positioning and actor and texture creation for its subclasses. Commands that override
 * Skip run the same body with a skipping flag, which multiplies durations by zero so the end state
 * is applied at once. Message pauses the process until its window calls back, and it acts on
 * in-text markers through an interrupt callback. Entity commands act on whichever pane PaneSelect
 * last made current.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Elranix;
using Game.Bacon.Novel.Command;
using Game.Bacon;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Novel.Drama.Command {
    /// <summary>
    /// Base for every drama command; the accessor is passed to NovelBaseCommand and also kept here
    /// under its drama-specific interface for subclasses.
    /// </summary>
    public class DramaBaseCommand : NovelBaseCommand {
	
	// 表示記録書き込み定数
	protected const int _bgBaseOrder = 0;
	protected const int _pictBaseOrder = 10;
	protected const int _stillBaseOrder = 50;
	
	/// <summary>
	/// Same object the base constructor receives, typed to reach panes, assets, message windows and
	/// read info.
	/// </summary>
	protected IDramaInterprenterAccessor _intep;

	public DramaBaseCommand(IDramaInterprenterAccessor accessor) : base(accessor) {
	    _intep = accessor;
	}

	/// <summary>
	/// Turns a position argument into an offset from the screen centre. Keywords are not tied to an
	/// axis, so the same mapping serves x and y. With a 1280x720 resolution: left gives -320, right
	/// 320, up 120, down -120, and center or an empty string gives 0.
	/// </summary>
	protected float PositionValue(string key) {
	    switch(key) {
	    case "left":
		return -UIResolution.instance.width / 4f;
	    case "up":
		return  UIResolution.instance.height / 6f;
	    case "center":
		return 0;
	    case "right":
		return  UIResolution.instance.width / 4f;
	    case "down":
		return -UIResolution.instance.height / 6f;
	    case "":
		return 0;
	    }
	    // Any other text must be a number. The invariant culture makes "12.5" parse as 12.5 on
	    // every device locale. Non-numeric text makes float.Parse throw.
	    return float.Parse(key, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Creates a picture entity on the current pane and registers it under its instance name. If
	/// the name is taken, it reports an error and returns the existing entry cast to TextureEntity,
	/// which is null if that entry is another entity type. A missing alias is reported, but the
	/// entity is still placed and registered with the clone's default texture.
	/// </summary>
	protected TextureEntity AddTextureEntity(EntityParam param) {

	    if(_intep.currentPane.entityDict.ContainsKey(param.instance_name)) {
		_intep.Error("表示指定した画像ファイル " + param.instance_name + " は既に生成されています");
		return _intep.currentPane.entityDict[param.instance_name] as TextureEntity;
	    }

	    TextureEntity entity = _intep.textureSrc.Clone<TextureEntity>(_intep.currentPane.gameObject);
	    entity.gameObject.SetActive(true);

	    if(false == _intep.assetDict.ContainsKey(param.alias)) {
		_intep.Error("表示指定した画像ファイル " + param.alias + " はロードされていません");
	    }
	    else {
		entity.tex.mainTexture = _intep.assetDict[param.alias].asset as Texture;
		// Sizes the widget to the texture's native pixels before the scale below multiplies it.
		// With scale 0.5, a 400px texture shows at 200px.
		entity.tex.MakePixelPerfect();
	    }

	    entity.transform.localPosition = new Vector3(PositionValue(param.x), PositionValue(param.y), 0f);
	    entity.transform.localScale = Vector3.one * param.scale;

	    // The final order combines the requested order with the interpreter's orderBase. The
	    // object name embeds that result so the layering can be read in the hierarchy.
	    entity.SetOrder(param.order, _intep.orderBase);
	    entity.gameObject.name = param.instance_name + " (" + entity.order + ")";
	    entity.type = param.type;

	    // The duplicate check above keeps this Add from throwing.
	    _intep.currentPane.entityDict.Add(param.instance_name, entity);

	    return entity;
	}

	/// <summary>
	/// Creates an actor entity on the current pane. The actor's look comes from instantiating the
	/// alias asset as a prefab and taking its IEmotionListView. If the alias is not loaded, an
	/// error is reported and emoList stays unset, but the actor is still registered. Unlike
	/// AddTextureEntity, the transform and order are applied before the asset check.
	/// </summary>
	protected ActorEntity AddActorEntity(EntityParam param) {

	    if(_intep.currentPane.entityDict.ContainsKey(param.instance_name)) {
		_intep.Error("表示指定した人物ファイル " + param.instance_name + " は既に生成されています");
		return _intep.currentPane.entityDict[param.instance_name] as ActorEntity;
	    }

	    ActorEntity entity = _intep.actorSrc.Clone<ActorEntity>(_intep.currentPane.gameObject);

	    entity.gameObject.transform.parent = _intep.currentPane.gameObject.transform;
	    entity.gameObject.SetActive(true);

	    entity.transform.localPosition = new Vector3(PositionValue(param.x), PositionValue(param.y), 0f);
	    entity.transform.localScale = Vector3.one * param.scale;

	    entity.SetOrder(param.order, _intep.orderBase);
	    entity.gameObject.name = param.instance_name + " (" + entity.order + ")";
	    entity.type = param.type;

	    if(false == _intep.assetDict.ContainsKey(param.alias)) {
		_intep.Error("表示指定した人物ファイル " + param.alias + " はロードされていません");
	    }
	    else {
		// Each actor gets its own instance of the prefab, reparented under entity.root. Emotion
		// and option commands later act on this instance.
		entity.emoList = (GameObject.Instantiate(_intep.assetDict[param.alias].asset as GameObject) as GameObject).GetComponent<IEmotionListView>();
		entity.emoList.transform.ResetTo(entity.root);
	    }

	    _intep.currentPane.entityDict.Add(param.instance_name, entity);

	    return entity;
	}

	// インスタンス作成時に使う引数クラス
	protected struct EntityParam {

	    public string alias;
	    public string instance_name;
	    public int order;
	    public string x;
	    public string y;
	    public float scale;
	    public string transition;
	    public string type;

	    /// <summary>
	    /// Builds parameters from an existing entity. The position is kept as text so it can go
	    /// back through PositionValue, and scale is taken from the x component only.
	    /// </summary>
	    public EntityParam(string instancename, Entity entity) {
		order        = entity.order;

		this.x         = entity.transform.localPosition.x.ToString();
		this.y         = entity.transform.localPosition.y.ToString();
		this.scale     = entity.transform.localScale.x;
		this.transition = string.Empty;
		this.type       = entity.type;

		alias = instance_name = instancename;
		if(alias.Contains(":")) {
		    var split  = alias.Split(":"[0]);
		    alias = split[0];
		    instance_name = split[1];
		}
	    }

	    /// <summary>
	    /// Argument order: 0 name, 1 order (default 0), 2 x and 3 y as raw strings (default "0"), 4
	    /// scale (default 1). Type and transition start empty.
	    /// </summary>
	    public EntityParam(ArgsStack args) {

		alias = instance_name = args.RawString(0);
		if(alias.Contains(":")) {
		    var split  = alias.Split(":"[0]);
		    alias = split[0];
		    instance_name = split[1];
		}

		type = string.Empty;
		order  = (int)args.Int(1, 0);
		x      = args.RawString(2, "0");
		y      = args.RawString(3, "0");
		scale  = args.Float(4, 1); // デフォルト 1.0
		transition = string.Empty;
	    }
	}
    }

    /// <summary>
    /// Places an effect prefab directly: the alias asset is instantiated under the current pane and
    /// given an EffectEntity component. No texture or actor source is cloned.
    /// </summary>
    public class Effect : DramaBaseCommand {
	public Effect(IDramaInterprenterAccessor accessor) : base(accessor) { }
	
	// params <name> <x> <y> <scale> <order>*
	public override void Execute(Process process, ArgsStack args) {
	    // 基礎情報取得
	    var param = new EntityParam(args);
	    // Effects sit 20 above the given order, so order 5 becomes 25.
	    param.order += 20;
	    // Comma-separated tags that tag-based commands such as Move can select by.
	    param.type = "stage,object,effect";

	    // Looks up the alias without a ContainsKey check, so an unloaded alias throws
	    // KeyNotFoundException.
	    GameObject go = GameObject.Instantiate(_intep.assetDict[param.alias].asset as GameObject) as GameObject;
	    go.transform.ResetTo(_intep.currentPane.gameObject.transform);
	    EffectEntity entity = go.AddComponent<EffectEntity>();

	    // インスタンス追加
	    entity.gameObject.name = param.instance_name + " (" + entity.order + ")";
	    entity.transform.localPosition = new Vector3(PositionValue(param.x), PositionValue(param.y), 0f);
	    entity.transform.localScale = Vector3.one * param.scale;
	    entity.SetOrder(param.order, _intep.orderBase);
	    entity.type = param.type;

	    // There is no prior ContainsKey check, so reusing an instance name makes Dictionary.Add
	    // throw.
	    _intep.currentPane.entityDict.Add(param.instance_name, entity);
	}
    }

    /// <summary>
    /// Sets an actor's expression after four checks, each of which reports and returns: at least
    /// two arguments, the name exists on the current pane, the entry is exactly an ActorEntity, and
    /// the actor has that emotion.
    /// </summary>
    public class Emo : DramaBaseCommand {
	public Emo(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// emo <instance_name> <emotion> <lifespan>
	public override void Execute(Process process, ArgsStack args) {
	    if(args.Count < 2) {
		_intep.Error("表情指定の引数が不足しています");
		return;
	    }
	    
	    var instance_name = args.RawString(0);
	    var emotion       = args.RawString(1);
	    
	    // 存在しなければ警告
	    if(false == _intep.currentPane.entityDict.ContainsKey(instance_name)) {
		_intep.Error("表情指定の人物 " + instance_name + " は生成されていません");
		return;
	    }
	    // GetType is compared exactly, so a subclass of ActorEntity is rejected too.
	    if(typeof(ActorEntity) != _intep.currentPane.entityDict[instance_name].GetType()) {
		_intep.Error("表情を指定した " + instance_name + " は人物ではありません");
		return;
	    }
	    var entity = _intep.currentPane.entityDict[instance_name] as ActorEntity;
	    
	    if(false == entity.ContainsEmo(emotion)) {
		_intep.Error("表情指定の人物 " + instance_name + " には " + emotion + " の表情がありません");
		return;
	    }
	    
	    // 取りあえずそのまま
	    entity.SetEmo(emotion);
	}
    }

    /// <summary>
    /// Ends a choice block. If the default choice list has entries, the message state is flagged as
    /// read, so Message draws the next text in the read colour.
    /// </summary>
    public class EndChoice : DramaBaseCommand {
	public EndChoice(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// endchoice
	public override void Execute(Process process, ArgsStack args) {
	    // The "__DEFAULT__" key must be present in readInfo.choice, or the indexer throws.
	    if(0 < _intep.readInfo.choice["__DEFAULT__"].Count) {
		_intep.message.read = true;
	    }
	}
    }

    /// <summary>
    /// Passes the eye command string straight to the actor's emotion component.
    /// </summary>
    public class Eye : DramaBaseCommand {
	public Eye(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// eye <instance_name> <eye_command>
	// eye_command := "open" | "middle" | "close";
	public override void Execute(Process process, ArgsStack args) {

	    if(args.Count < 2) {
		_intep.Error("目パチ指定の引数が不足しています");
		return;
	    }

	    var instance_name = args.RawString(0);
	    var eye_command   = args.RawString(1);
	    
	    // The name is indexed without a ContainsKey check, so it must already exist on the current
	    // pane.
	    if(typeof(ActorEntity) != _intep.currentPane.entityDict[instance_name].GetType()) {
		_intep.Error("目パチを指定した " + instance_name + " は人物ではありません");
		return;
	    }
	    var entity = _intep.currentPane.entityDict[instance_name] as ActorEntity;
	    
	    // 開閉は直接操作
	    entity.emotion.Eye(eye_command);
	}
    }

    /// <summary>
    /// Re-orders an entity using the single-argument SetOrder, without the interpreter's orderBase.
    /// The order argument has no default.
    /// </summary>
    public class Layer : DramaBaseCommand {
	public Layer(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// layer <instance_name> <order>
	public override void Execute(Process process, ArgsStack args) {
	    // 読み出し
	    var instance_name = args.RawString(0);
	    var order = (int)args.Int(1);
	    
	    // 加算値を設定
	    _intep.currentPane.entityDict[instance_name].SetOrder(order);
	}
    }

    /// <summary>
    /// Shows one line of dialogue and blocks the script until the window reports it is done. While
    /// skipping, it only logs and counts the line.
    /// </summary>
    public class Message : DramaBaseCommand {
	public Message(IDramaInterprenterAccessor accessor) : base(accessor) { }
	
	public override void Execute(Process process, ArgsStack args) {
	    _Execute(process, args, false);
	}
	public override void Skip(Process process, ArgsStack args) {
	    _Execute(process, args, true);
	}
	
	// message <name[:alias]> <message> <message_window>
	// name           : 名前表示（人物表示がればそちらも参照）
	// alias          : 名前表示を別の文字列に置き換えたい場合
	// message        : 表示メッセージ
	// message_window : 表示メッセージウィンドウ識別子
	private void _Execute(Process process, ArgsStack args, bool skipping) {
	    if(args.Count < 2) {
		_intep.Error("mes命令のパラメータが不足しています");
		return;
	    }
	    
	    // 名前の別名解析
	    string name, char_instance;
	    // The part before the colon is used to find the actor and target the window. The part
	    // after it is the displayed and logged speaker. For example, "hero:???" animates actor
	    // hero but labels the line "???".
	    name = char_instance = args.RawString(0);
	    if(name.Contains(":")) {
		var names = name.Split(":"[0]);
		name = names[0];
		char_instance = names[1];
	    }

	    // 置換文字を展開
	    name = _intep.ReplaceString(name);
	    char_instance = _intep.ReplaceString(char_instance);

	    // A literal backslash-n typed in the script becomes a real line break.
	    var message = args.RawString(1).Replace("\\n", "\n");
	    // Both a missing and an empty third argument fall back to the default window.
	    var window  = args.RawString(2, "__DEFAULT_TEXT_VIEW__");
	    if(string.IsNullOrEmpty(window)) {
		window = "__DEFAULT_TEXT_VIEW__";
	    }
	    
	    message = _intep.ReplaceString(message);

	    // ボイス取得
	    var voice = string.Empty;
	    bool voiceexist = false;
	    // A voice is attached only when the line just before this one is a voice command. Its
	    // second argument names the clip, evaluated against the heap, or the voice is "null" when
	    // that argument is absent.
	    if("voice" == _intep.source[process.ptr-1].Command()) {
		voice = "null";
		voiceexist = true;
		if(1 < _intep.source[process.ptr-1].Length()) {
		    voice = _intep.source[process.ptr-1].args[1].StringValue(process.heap);
		}
	    }

	    // LOGに積む
	    _intep.logger.AddLine(char_instance, message, voice);

	    // 人物の台詞なら口パクを付ける
	    if (_intep.currentPane.entityDict.ContainsKey(name))
	    {
	        // Only for a name that exists on the current pane, and only when the text uses
	        // Japanese quotes. For example, 「やあ」 becomes $m「やあ」$mc, adding the markers that
	        // correspond to the m and mc cases in MessageInterrupt.
	        if (message.StartsWith("「")) message = "$m" + message;
			if (message.EndsWith("」")) message = message + "$mc";
	    }
	    
	    // skip中は即抜ける
	    if(skipping) {
		// The line counts as tapped without a window being shown, and the process stays enabled.
		_intep.readInfo.tap ++;
		return;
	    }
	    
	    WindowTextView msgwin;
	    // Read lines are tinted light blue (0.5, 0.75, 1) and unread ones white. The interrupt
	    // handler is attached only when a window is first created, so a reused window keeps the
	    // one bound to its first process.
	    if(_intep.message.Contains(window)) {
		msgwin = _intep.message.Fetch(window);
		msgwin.targetInstanceName = name;
		if(_intep.message.read) {
		    msgwin.SetMessageColor(new UnityEngine.Color(0.5f, 0.75f, 1f, 1f));
		}
		else {
		    msgwin.SetMessageColor(new UnityEngine.Color(1f, 1f, 1f, 1f));
		}
	    }
	    else {
		msgwin = _intep.message.Create(window);
		if(_intep.message.read) {
		    msgwin.SetMessageColor(new UnityEngine.Color(0.5f, 0.75f, 1f, 1f));
		}
		else {
		    msgwin.SetMessageColor(new UnityEngine.Color(1f, 1f, 1f, 1f));
		}
		msgwin.targetInstanceName = name;
		msgwin.AddInterruptEvent(MessageInterrupt(process));
	    }
	    // Execution pauses here and resumes only when NextMessage's callback runs.
	    process.enable = false;

	    // Each "$c" marker removes two characters, so the count is the removed length divided by
	    // two. Every c interrupt advances ptr by one line, so the lookahead skips those lines too.
	    // For example, two markers give 1 + 4/2 = 3 lines ahead.
	    int msgoffset = 1 + (message.Length - message.Replace("$c", string.Empty).Length) / 2;
	    System.Predicate<string> checkCommand = (string v) => {
		if("choice" == v) return true;
		if("mes"    == v) return true;
		if("voice"  == v) return true;
		if("cvoice" == v) return true;
		if("avoice" == v) return true;
		return false;
	    };

	    bool showArrow = false;
	    
	    // The continue arrow is shown only when the command after the message is not another
	    // message, choice or voice line.
	    if(false == checkCommand(_intep.source[process.ptr + msgoffset].Command())) {
		showArrow = true;
	    }

	    // メッセージ制御
	    _intep.message.Show(window, char_instance, message, voiceexist, showArrow, NextMessage(process));
	}

	/// <summary>
	/// Completion callback for Show. It resumes the process, fades any jingle over 0.05 seconds and
	/// counts the tap.
	/// </summary>
	System.Action NextMessage(Process process) {
	    return () => {
		process.enable = true;

		// 会話に移行したらジングルをフェードアウトさせておく
		Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.StopJingle(0.05f);

		_intep.readInfo.tap++;
	    };
	}

	/// <summary>
	/// Handles markers reached while text is displayed. c resolves the pending branch, m, mo, mm
	/// and mc drive the mouth, and e, eo, em and ec drive the eyes. Any other command string does
	/// nothing.
	/// </summary>
	System.Action<string,string> MessageInterrupt(Process process) {
	    return (target_instance_name, command) => {
		// A narrator or a name not on the current pane has no actor: only the "c" marker, which
		// needs none, is still resolved for it.
		Entity found;
		_intep.currentPane.entityDict.TryGetValue(target_instance_name, out found);
		var entity = found as ActorEntity;
		if(null == entity && "c" != command) {
		    return;
		}

		switch(command) {
		case "c":
		    // 分岐の保存
		    _intep.Solve(process);

		    // 途中で待機状態になったらコルーチンが終わる前に実行が再開してしまう
		    // 解決を１つずらして実行制御するためにはコルーチン同様に
		    // ptrを一つ前に戻して待機フラグを処理した後、次の命令で解決する必要がある
		    // ので、ここで保存してあるコルーチンを実行し、ptrも一つ進めておく
		    if(null != process.coroutine) {
			// コルーチン実行
			_intep.interpreter.StartCoroutine(process.coroutine);
			process.coroutine = null;
		    }
		    // The line just resolved is stepped over, which is why Message counts $c markers in
		    // its lookahead.
		    process.ptr ++;
		    break;
		case "m":
		    entity.emotion.MouseRandom();
		    break;
		case "mo":
		    entity.emotion.MouseOpen();
		    break;
		case "mm":
		    entity.emotion.MouseMiddle();
		    break;
		case "mc":
		    entity.emotion.MouseClose();
		    break;
		case "e":
		    entity.emotion.EyeRandom();
		    break;
		case "eo":
		    entity.emotion.EyeOpen();
		    break;
		case "em":
		    entity.emotion.EyeMiddle();
		    break;
		case "ec":
		    entity.emotion.EyeClose();
		    break;
		}
	    };
	}
    }

    /// <summary>
    /// Finishes and removes the named window if it exists. The process is re-enabled either way, so
    /// a paused script resumes even when no such window was open.
    /// </summary>
    public class MessageClose : DramaBaseCommand {
	public MessageClose(IDramaInterprenterAccessor accessor) : base(accessor) { }
	
	public override void Execute(Process process, ArgsStack args) {
	    var window  = args.RawString(0, "__DEFAULT_TEXT_VIEW__");
	    if(_intep.message.Contains(window)) {
		_intep.message.Fetch(window).Finish();
		_intep.message.Remove(window);
	    }

	    process.enable = true;
	}
    }

    /// <summary>
    /// Passes the mouth command string straight to the actor's emotion component. As in Eye, the
    /// name must already exist.
    /// </summary>
    public class Mouse : DramaBaseCommand {
	public Mouse(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// mouse <instance_name> <mouse_command>
	// mouse_command := "open" | "middle" | "close" | "random" | "stop";
	public override void Execute(Process process, ArgsStack args) {
	    // 引数チェック
	    if(args.Count < 2) {
		_intep.Error("口パク指定の引数が不足しています");
		return;
	    }

	    var instance_name = args.RawString(0);
	    var mouse_command = args.RawString(1);
	    
	    if(typeof(ActorEntity) != _intep.currentPane.entityDict[instance_name].GetType()) {
		_intep.Error("口パクを指定した " + instance_name + " は人物ではありません");
		return;
	    }
	    var entity = _intep.currentPane.entityDict[instance_name] as ActorEntity;
	    
	    entity.emotion.Mouse(mouse_command);
	}
    }

    /// <summary>
    /// Moves one entity, or every entity carrying a tag, with an optional DOTween ease.
    /// </summary>
    public class Move : DramaBaseCommand {
	public Move(IDramaInterprenterAccessor accessor) : base(accessor) { }

	public override void Execute(Process process, ArgsStack args) {
	    _Execute(process, args, false);
	}

	public override void Skip(Process process, ArgsStack args) {
	    _Execute(process, args, true);
	}

	// move <instance_name> <x> <y> <time> <DGEasingString>
	// move 系の命令 : 現在位置からの加算
	// それ以外      : 中央からの絶対位置
	private void _Execute(Process process, ArgsStack args, bool skipping) {
	    var instance_name = args.RawString(0);
	    var x = PositionValue(args.RawString(1));
	    var y = PositionValue(args.RawString(2));
	    // A skip forces the duration to 0, which takes the instant branch below.
	    var time = args.Float(3, 0f) * (skipping ? 0 : 1);
	    // Without an easing argument, the movement is linear.
	    var ease = DGEasingString.Translate(args.RawString(4, "linear"));

	    var movelist = new List<Entity>();

	    // A name found in entityTag is treated as a tag, and every entity of that type on the
	    // current pane moves by the same amount.
	    if(_intep.entityTag.Contains(instance_name)) {
		movelist = _intep.currentPane.EntityListWithType(instance_name);
	    }
	    else {
		// 存在しなければ警告
		if(false == _intep.currentPane.entityDict.ContainsKey(instance_name)) {
		    _intep.Error("移動指定のオブジェクト " + instance_name + " は現在のペイン " + _intep.currentPane.name + " に生成されていません");
		    return;
		}
		movelist.Add(_intep.currentPane.entityDict[instance_name]);
	    }
	    
	    for(int i=0; i<movelist.Count; i++) {
		var mx = x;
		var my = y;

		// Relative only when the running command's name contains "move". Otherwise the value is an
		// absolute offset from the centre. For example, with width 1280, "left" moves an entity at
		// x 100 to -220 under move, but to -320 under another command name.
		if(_intep.source[process.ptr].Command().Contains("move")) {
		    // 現在の位置からの移動
		    mx += movelist[i].transform.localPosition.x;
		    my += movelist[i].transform.localPosition.y;
		}
		// Depth is kept, so movement never changes the draw depth.
		float mz = movelist[i].transform.localPosition.z;

		// A zero or negative time places the entity immediately.
		if(0 < time) {
		    movelist[i].transform.DOLocalMove(new Vector3(mx, my, mz), time).SetEase(ease);
		}
		else {
		    movelist[i].transform.localPosition = new Vector3(mx, my, mz);
		}
	    }
	}
    }

    /// <summary>
    /// Switches an optional part on an actor after the same existence and exact-type checks as Emo,
    /// plus a check that the part is registered.
    /// </summary>
    public class Option : DramaBaseCommand {
	public Option(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// option <instance_name> <option> <on | off>
	public override void Execute(Process process, ArgsStack args) {
	    if(args.Count < 2) {
		_intep.Error("オプション指定の引数が不足しています");
		return;
	    }
	    
	    // 読み出し
	    var instance_name = args.RawString(0);
	    var option        = args.RawString(1);
	    var cmd           = args.Int(2, -1);
	    
	    // 存在しなければ警告
	    if(false == _intep.currentPane.entityDict.ContainsKey(instance_name)) {
		_intep.Error("オプション指定の人物 " + instance_name + " は生成されていません");
		return;
	    }
	    if(typeof(ActorEntity) != _intep.currentPane.entityDict[instance_name].GetType()) {
		_intep.Error("オプションを指定した " + instance_name + " は人物ではありません");
		return;
	    }
	    var entity = _intep.currentPane.entityDict[instance_name] as ActorEntity;
	    
	    // 未登録も警告
	    if(false == entity.ContainsOption(option)) {
		_intep.Error("オプション指定の人物 " + instance_name + " には " + option + " のオプションパーツがありません");
		return;
	    }
	    
	    // 1 adds the part and 0 removes it. Any other value, including the default -1 when the
	    // argument is omitted, toggles it.
	    if(1 == cmd) {
		// 登録
		entity.AddOption(option);
	    }
	    else if(0 == cmd) {
		// 解除
		entity.RemoveOption(option);
	    }
	    else {
		entity.ToggleOption(option);
	    }
	}
    }

    public class PaneAnim : DramaBaseCommand {
	public PaneAnim(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// paneanim <paneid> <animation>
	public override void Execute(Process process, ArgsStack args) {
	    // Both the pane id and the animation name are passed as raw strings.
	    _intep.paneDict[args.RawString(0)].Animation(args.RawString(1));
	}
    }

    /// <summary>
    /// Tints a pane. The r, g and b arguments are required, alpha defaults to 1, and the duration
    /// defaults to 0 and becomes 0 when skipping.
    /// </summary>
    public class PaneColor : DramaBaseCommand {
	public PaneColor(IDramaInterprenterAccessor accessor) : base(accessor) { }

	public override void Execute(Process process, ArgsStack args) {
	    _Execute(process, args, false);
	}

	public override void Skip(Process process, ArgsStack args) {
	    _Execute(process, args, true);
	}

	private void _Execute(Process process, ArgsStack args, bool skipping) {
	    // パラメータ読み出し
	    string pane_name = args.RawString(0);
	    float r = args.Float(1);
	    float g = args.Float(2);
	    float b = args.Float(3);
	    float a = args.Float(4, 1f);
	    float time = args.Float(5, 0f) * (skipping ? 0 : 1);
	    
	    // ペイン色設定へ移行する
	    var color = new UnityEngine.Color(r, g, b, a);
	    _intep.paneDict[pane_name].Color(color, time);
	}
    }

    public class PaneCreate : DramaBaseCommand {
	public PaneCreate(IDramaInterprenterAccessor accessor) : base(accessor) { }

	public override void Execute(Process process, ArgsStack args) {
	    // The pane template is cloned under the interpreter's object, and the clone is registered
	    // under its name before it is activated.
	    var obj = _intep.paneSrc.Clone<Pane>(_intep.interpreter.gameObject);

	    // パラメータ読み出し
	    var pane_name = args.RawString(0);
	    int layer = (int)args.Int(1);
		
	    // objectNameの変更
	    _intep.paneDict.Add(pane_name, obj);

	    // 加算値を設定
	    obj.gameObject.name = pane_name + " (" + layer + ")";
	    obj.gameObject.SetActive(true);
	    obj.layer = layer;
	    // The pane's render-texture camera is initialised only after the object is active.
	    obj.GetComponentInChildren<CameraRenderTexture>().Init();
	}
    }

    public class PaneDelete : DramaBaseCommand {
	public PaneDelete(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// panedelete <paneid>
	public override void Execute(Process process, ArgsStack args) {
	    var pane_name = args.RawString(0);
	    // Destroys the pane object and drops its name, which frees the name for a later
	    // PaneCreate.
	    GameObject.Destroy(_intep.paneDict[pane_name].gameObject);
	    _intep.paneDict.Remove(pane_name);
	}
    }

    /// <summary>
    /// Switches how a pane's render texture is composited, or adds or removes a camera blur or
    /// sepia effect. An unknown filter name does nothing.
    /// </summary>
    public class PaneFilter : DramaBaseCommand {
	public PaneFilter(IDramaInterprenterAccessor accessor) : base(accessor) { }

	public override void Execute(Process process, ArgsStack args) {
	    _Execute(args, false);
	}

	public override void Skip(Process process, ArgsStack args) {
	    _Execute(args, true);
	}

	private void _Execute(ArgsStack args, bool skipping) {
	    var paneName = args.RawString(0);
	    var filter   = args.RawString(1);

	    switch(filter) {
	    case "multiply":
		_intep.paneDict[paneName].targetTexture.material.shader = Shader.Find("Custom/TransitionMultiply");
		// Transparent white is the identity for multiplication, so areas that nothing covers leave
		// what lies beneath unchanged.
		_intep.paneDict[paneName].cam.backgroundColor = new UnityEngine.Color(1, 1, 1, 0);
		break;
	    case "additive":
		_intep.paneDict[paneName].targetTexture.material.shader = Shader.Find("Custom/TransitionAdditive");
		// Transparent black adds nothing, for the same reason, under additive blending.
		_intep.paneDict[paneName].cam.backgroundColor = new UnityEngine.Color(0, 0, 0, 0);
		break;
	    case "normal":
		_intep.paneDict[paneName].targetTexture.material.shader = Shader.Find("Custom/Transition");
		_intep.paneDict[paneName].cam.backgroundColor = new UnityEngine.Color(0, 0, 0, 0);
		break;
	    case "blur":
		if("remove" == args.RawString(2, string.Empty)) {
		    var blur = _intep.paneDict[paneName].cam.gameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
		    // Removal fades the spread from 1 to 0 over argument 3 (default 1 second), then
		    // destroys the component. Adding fades it from 0 to 1.
		    DOTween.To(pNewValue => blur.blurSpread = pNewValue, 1.0f, 0.0f, args.Float(3, 1.0f) * (skipping ? 0 : 1))
			.OnComplete(() => {
				GameObject.Destroy(blur);
			    });
		}
		else {
		    var blur = _intep.paneDict[paneName].cam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Blur>();
		    blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
		    blur.iterations = 2;
		    blur.enabled = true;

		    DOTween.To(pNewValue => blur.blurSpread = pNewValue, 0.0f, 1.0f, args.Float(3, 1.0f) * (skipping ? 0 : 1));
		}
		break;
	    case "sepia":
		if("remove" == args.RawString(2, string.Empty)) {
		    // Only the first CameraMaterial whose material is named sepia is removed. Other camera
		    // materials stay.
		    var blur = _intep.paneDict[paneName].cam.gameObject.GetComponents<CameraMaterial>();
		    foreach(var itr in blur) {
			if((null != itr.material) && ("sepia" == itr.material.name)) {
			    GameObject.Destroy(itr);
			    break;
			}
		    }
		}
		else {
		    var mat = new Material(Shader.Find("Custom/Sepiatone Effect"));
		    // The material is named after the filter, "sepia", which is the name the removal
		    // branch matches.
		    mat.name = filter;

		    var blur = _intep.paneDict[paneName].cam.gameObject.AddComponent<CameraMaterial>();
		    blur.material = mat;
		}
		break;
	    }
	}
    }

    public class PaneHide : DramaBaseCommand {
	public PaneHide(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// panehide <paneid> <type?> <time?> <mask?> <step?>
	public override void Execute(Process process, ArgsStack args) {
	    _Execute(process, args, false);
	}

	public override void Skip(Process process, ArgsStack args) {
	    _Execute(process, args, true);
	}

	/// <summary>
	/// Fades a pane out. An optional asset key supplies a mask texture, and the two trailing
	/// numbers are passed unchanged to FadeOut. When a key is given but not loaded, an error is
	/// reported and no fade happens.
	/// </summary>
	private void _Execute(Process process, ArgsStack args, bool skipping) {
	    var pane_name = args.RawString(0);
	    var type	    = args.RawString(1, string.Empty);
	    var time	    = args.Float(2, 0f) * (skipping ? 0 : 1);
	    var x	    = (int)args.Int(3, 0);
	    var y	    = args.Float(4, 0.2f);

	    Texture tex = null;
	    if(string.Empty != type) {
		if(false == _intep.assetDict.ContainsKey(type)) {
		    _intep.Error("ペイン消去テクスチャ " + type + " はロードされていません");
		    return;
		}
		tex = _intep.assetDict[type].asset as Texture;
	    }

	    _intep.paneDict[pane_name].FadeOut(time, x, y, tex);
	}
    }

    public class PaneLayer : DramaBaseCommand {
	public PaneLayer(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// panelayer <instance_name> <order>
	public override void Execute(Process process, ArgsStack args) {
	    var pane_name = args.RawString(0);
	    // Sets the pane's layer value directly. The object name is not rebuilt.
	    _intep.paneDict[pane_name].layer = (int)args.Int(1);
	}
    }

    public class PaneMask : DramaBaseCommand {
	public PaneMask(IDramaInterprenterAccessor accessor) : base(accessor) { }

	/// <summary>
	/// Passes its seven arguments through to FadeStep, all defaulting to 0 or empty. An unloaded
	/// texture key reports an error and stops.
	/// </summary>
	public override void Execute(Process process, ArgsStack args) {
	    // パラメータ読み出し
	    var pane_name = args.RawString(0);
	    var tex_name = args.RawString(1, string.Empty);
	    var feather = args.Float(2, 0f);
	    var border = args.Float(3, 0f);
	    var type = (int)args.Int(4, 0);
	    var mask_time = args.Float(5, 0f);
	    var no_time = args.Float(6, 0f);

	    Texture tex = null;

	    if(string.Empty != tex_name) {
		if(false == _intep.assetDict.ContainsKey(tex_name)) {
		    _intep.Error("ペイン消去テクスチャ " + tex_name + " はロードされていません");
		    return;
		}
		tex = _intep.assetDict[tex_name].asset as Texture;
	    }
	    
	    // ペイン消去
	    _intep.paneDict[pane_name].FadeStep(feather, border, type, mask_time, tex, no_time);
	}
    }

    public class PaneRename : DramaBaseCommand {
	public PaneRename(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// panerename <before_name> <after_name>
	public override void Execute(Process process, ArgsStack args) {
	    var befor_name = args.RawString(0);
	    var after_name = args.RawString(1);

	    // 参照を入れ替えつつ、元の参照は削除
	    _intep.paneDict.Add(after_name, _intep.paneDict[befor_name]);
	    _intep.paneDict.Remove(befor_name);

	    // index 更新
	    _intep.paneDict[after_name].gameObject.name = after_name + " (" + _intep.paneDict[after_name].layer + ")";
	}
    }

    public class PaneScale : DramaBaseCommand {
	public PaneScale(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// panescale <pane_name> <scale> <time> <easing>
	public override void Execute(Process process, ArgsStack args) {
	    _Execute(process, args, false);
	}

	public override void Skip(Process process, ArgsStack args) {
	    _Execute(process, args, true);
	}

	/// <summary>
	/// Scales a pane uniformly. The tween starts from the current x scale, and the easing defaults
	/// to inquad.
	/// </summary>
	private void _Execute(Process process, ArgsStack args, bool skipping) {
	    // パラメータ読み出し
	    var pane_name = args.RawString(0);
	    var scale = args.Float(1, 1f);
	    var time = args.Float(2, 0f) * (skipping ? 0 : 1);
	    var ease = DGEasingString.Translate(args.RawString(3, "inquad"));
	    
	    if(0 < time) {
		// The setter looks the pane up by name on every tween step rather than holding a
		// reference.
		DOTween.To((pNewValue) => _intep.paneDict[pane_name].gameObject.transform.localScale = Vector3.one * pNewValue, 
			   _intep.paneDict[pane_name].gameObject.transform.localScale.x, 
			   scale, 
			   time).SetEase(ease);
	    }else{
		_intep.paneDict[pane_name].gameObject.transform.localScale = Vector3.one * scale;
	    }
	}
    }

    public class PaneSelect : DramaBaseCommand {
	public PaneSelect(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// paneselect <instance_name>
	public override void Execute(Process process, ArgsStack args) {
	    // 読み出し
	    var instance_name = args.RawString(0);
	    
	    // 存在しなければ警告
	    if(false == _intep.paneDict.ContainsKey(instance_name)) {
		_intep.Error("選択したペイン " + instance_name + " は生成されていません");
		return;
	    }
	    // Every later entity command acts on this pane.
	    _intep.currentPane = _intep.paneDict[instance_name];

	    // The selected name is also stored in the script heap as current_pane, where scripts can
	    // read it.
	    process.heap.RootSet("current_pane", new StringLiteral(args.RawString(0)));
	}
    }

    public class PaneShow : DramaBaseCommand {
	public PaneShow(IDramaInterprenterAccessor accessor) : base(accessor) { }

	// paneshow <paneid> <fadetype> <time> <mask> <step>
	public override void Execute(Process process, ArgsStack args) {
	    _Execute(process, args, false);
	}

	public override void Skip(Process process, ArgsStack args) {
	    _Execute(process, args, true);
	}

	/// <summary>
	/// Mirrors PaneHide but fades the pane in. The optional texture key is checked the same way,
	/// and a missing one stops the command with an error.
	/// </summary>
	private void _Execute(Process process, ArgsStack args, bool skipping) {
	    var pane_name = args.RawString(0);
	    var type	    = args.RawString(1, string.Empty);
	    var time	    = args.Float(2, 0f) * (skipping ? 0 : 1);
	    var x	    = (int)args.Int(3, 0);
	    var y	    = args.Float(4, 0.2f);

	    Texture tex = null;
	    if(string.Empty != type) {
		if(false == _intep.assetDict.ContainsKey(type)) {
		    _intep.Error("ペイン表示テクスチャ " + type + " はロードされていません");
		    return;
		}
		tex = _intep.assetDict[type].asset as Texture;
	    }
	    
	    // ペインを表示
	    _intep.paneDict[pane_name].FadeIn(time, x, y, tex);
	}
    }
}
