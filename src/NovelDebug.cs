/*
 * A debug scene script that runs the assigned novel interpreter once the asset bundle manifest has
 * loaded. It initialises the interpreter, loads the define text and then the scenario text, sets
 * four volume registers and an affection register to defaults, adds name replacement strings, and
 * then runs it.
 */
using UnityEngine;

using Engine.Common;
using Engine.Platform.Unity.Asset;

using Game;
using Game.Bacon.Novel;

public class NovelDebug : MonoBehaviour {

	public NovelBaseInterpreter novel;

	public TextAsset define, scenario;
	private static System.Action<string> yn  = null;
	void Start(){
		AssetPool pool = Singleton<AssetPool>.instance;
		// The failure callback is empty, so if the manifest fails to load the novel never starts.
		pool.LoadManifest(Constants.bundleManifestFile, (string[] obj) => {
			
			
			novel.Init();
			// The define text is loaded before the scenario text.
			novel.LoadText (define.text);
			novel.LoadText (scenario.text);
			
			novel.SetDefaultRegister("vol_知夏", 1.0f);
			novel.SetDefaultRegister("vol_一秋", 1.0f);
			novel.SetDefaultRegister("vol_真冬", 1.0f);
			novel.SetDefaultRegister("vol_春人", 1.0f);
			
			
			novel.SetDefaultRegister("親愛度", 0);
			novel.SetReplaceString("＠苗字＠＠", "千歳");
			novel.SetReplaceString("＠名前＠＠", "知夏");
			novel.SetReplaceString("＠３", "ＬＩＥＮ");
			
			novel.Run ();
			
		}, (string obj) => {});
	}
}
