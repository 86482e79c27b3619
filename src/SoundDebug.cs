/*
 * Plays sounds listed in define.txt from a button grid for testing. Start loads the asset
 * manifest, then Load fetches define.txt and collects the second tab-separated field of
 * resource_define lines: se for ss_se_ and bgm for ss_BGM and ss_JIN. OnGUI draws nothing until
 * the lists exist. BGM buttons fetch the raw asset and register and play it by path. SE buttons
 * load the asset and register and play it. Both lists share one stop button each.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Engine.Common;
using Engine.Sound;
using Game;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;

public class SoundDebug : MonoBehaviour {
	
	List<string> bgm;
	List<string> se;
	
	void Start() {
		AssetPool.instance.LoadManifest(Game.Constants.bundleManifestFile, (string[] obj) => {
			StartCoroutine( Load() );
		}, (string obj) => {
		});
	}
	
	IEnumerator Load() {
		WWW define_www = new WWW( Constants.scenarioURL + "define.txt" + "?" + System.Guid.NewGuid() );
		
		while( !define_www.isDone ) yield return null;
		
		string define = define_www.text;
		define_www.Dispose();
		
		
		string[] lines = define.Split('\n');
		bgm = new List<string>();
		se = new List<string>();
		foreach(var line in lines) {
			if( line.StartsWith("resource_define\tss_se_")  ) {
				se.Add(line.Split('\t')[1]);
			}
			
			if( line.StartsWith("resource_define\tss_BGM")  ) {
				bgm.Add(line.Split('\t')[1]);
			}
			if( line.StartsWith("resource_define\tss_JIN")  ) {
				bgm.Add(line.Split('\t')[1]);
			}
		}
	}
	
	void OnGUI() {
		// se and bgm are both assigned in Load before its loop, so checking se covers both.
		if( null == se ) {
			return;
		}
		
		for(int i = 0; i < bgm.Count; i++) {
			if( GUI.Button(new Rect(0, 100 + i*50, 150, 50), bgm[i]) ) {
				AssetPool.instance.RawFetch(bgm[i], bgmfetch(bgm[i]) );
			}
		}
		if( GUI.Button(new Rect(0, 100 + (bgm.Count)*50, 150, 50), "STOP_BGM") ) {
			Singleton<AudioManagerHolder>.instance.audioManager.StopBGM(0.0f);
		}
		
		int x = 200;
		int y = 100;
		for(int i = 0 ; i < se.Count ; i++) {
			if( GUI.Button(new Rect(x, y, 100, 50), se[i]) ) {
				AssetPool.instance.Load(se[i], sefetch(se[i]) );
			}
			y += 50;
			// SE buttons wrap into a new 100 px column before reaching the bottom of the screen.
			if( Screen.height <= (y+50) ) {
				y = 100;
				x += 100;
			}
		}
		if( GUI.Button(new Rect(x, y, 100, 50), "STOP_SE") ) {
			Singleton<AudioManagerHolder>.instance.audioManager.StopSE(0.0f);
		}
		
	}
	
	/// <summary>
	/// Captures the name so the asset callback registers it under that name and plays it only after
	/// registration completes.
	/// </summary>
	Action<IAsset> bgmfetch(string bgm) {
		return (IAsset obj) => {
			Singleton<AudioManagerHolder>.instance.audioManager.RegistBGM(bgm, obj.path, () => {
				Singleton<AudioManagerHolder>.instance.audioManager.PlayBGM(bgm, 1.0f);
			});
		};
	}
	
	Action<IAsset> sefetch(string se){
		return (IAsset obj) => {
			Singleton<AudioManagerHolder>.instance.audioManager.RegistSE(se, obj.asset, 1.0f, () => {
				Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(se);
			});
		};
	}
}
