/*
 * Root scene. During OnInit it shows the logo and plays its sound, then whites out. On systems
 * whose parsed major version is at least 5, it copies a bundled BGM file to persistent storage. It
 * then enables UI and goes to the Title scene. Start links UI input to SceneMediator processing,
 * so input is off while a scene change runs.
 */
using Engine.Common;
using Engine.Sound;
using Engine.Platform.Unity;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Type;
using Game.Manager;
using Game.Model;
using SceneSuite;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Game.Bacon.View
{
  public class RootView : SceneObject
  {
    public GameObject foregroundPanel;
    public GameObject logoView;

    private bool _processing;

    private void Start()
    {
      // If a start arrives while already processing, UI is briefly re-enabled and then disabled
      // again. Input stays off until the completion callback.
      SceneMediator.GetInstance().onProcessStart.Add(() =>{
        if( _processing ){
          UICameraSet.EnableUI(true);
        }
        _processing = true;
        UICameraSet.EnableUI(false);
      });
      SceneMediator.GetInstance().onProcessComplete.Add(() => { _processing = false; UICameraSet.EnableUI(true); });

        LoggingManager.Initialize();
    }

		/// <summary>
		/// ロードの前に呼ばれる
		/// </summary>
		public override IEnumerator OnPreLoad ()
    {
			yield break;
		}

		/// <summary>
		/// ロード
		/// </summary>
		public override IEnumerator OnLoad ()
    {
			yield break;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override IEnumerator OnInit ()
    {
			if (logoView != null)
      {
				logoView.SetActive (true);
			}
			// Timing: one second with the logo shown, then its sound, one more second, then a
			// one-second white-out.
			yield return new WaitForSeconds (1);

			logoView.GetComponent<AudioSource>().Play ();
			yield return new WaitForSeconds (1);

			ContentFade.WhiteOut (null, 1);
			while (!ContentFade.FadeCompleted ())
				yield return null;

			if (logoView != null)
			{
				logoView.SetActive (false);
			}

      // Takes the last space-separated word before the first dot of the OS string. For "Android OS
      // 6.0.1" that gives "6". A failed parse leaves 0, which skips the copy.
      string androidVersionStr = SystemInfo.operatingSystem;
      androidVersionStr = androidVersionStr.Split('.')[0];
      string[] stringSplits = androidVersionStr.Split(' ');
      androidVersionStr = stringSplits[stringSplits.Length - 1];
      int topVersionNum;
      int.TryParse(androidVersionStr, out topVersionNum);
      if (5 <= topVersionNum)
      {
        string path = Application.streamingAssetsPath + "/BGM_system_maintheme.mp3";
        WWW www = new WWW(path);

        // Waits one frame at a time until the streaming asset has been read.
        while (!www.isDone)
        {
          yield return null;
        }
        string toPath = Application.persistentDataPath + "/BGM_system_maintheme.mp3";
        File.WriteAllBytes(toPath, www.bytes);

        www.Dispose();
      }

      UICameraSet.EnableUI(true);
      SceneMediator.GetInstance().Goto(new SceneId(scenePath + "/Title"), false);
    }

    public override IEnumerator OnGoto ()
    {
			yield break;
		}

		/// <summary>
		/// アンロード
		/// </summary>
		public override IEnumerator OnUnLoad ()
    {
			yield break;
		}

    private void OnTapped( Object view )
    {
    }
  }
}
