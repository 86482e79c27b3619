/*
 * Lists remote scenario folders as buttons. Choosing one stores it in NovelDebugLoad.folder and
 * loads the novel test scene. Another button opens the sound test scene. The list is fetched once
 * in Awake with Basic authorization and split by newline. Empty entries are skipped but keep their
 * index, leaving a gap in the layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestRoot : MonoBehaviour {
	
	public string auth;
	
	List<string> dir;
	
	void Awake() {
		StartCoroutine(hogee());
	}
	
	IEnumerator hogee() {
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		
		byte[] rawData = null;
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(auth));
		
		WWW www = new WWW(Game.Constants.assetURL + "exclude/list_dir.php", rawData, headers);
		
		while( !www.isDone ) yield return null;
		dir = new List<string>(www.text.Split ("\n" [0]));
	}
	
	void OnGUI() {
		if( dir == null ) {
			return;
		}
		for( int i = 0 ; dir.Count > i ; i++ ) {
			if( string.Empty == dir [i] ) {
				continue;
			}
			if( GUI.Button (new Rect (50, 50 + 100 * (i), 300, 80), this.dir [i])) {
				// Static, so the value carries into the next scene, where NovelDebugLoad reads it.
				NovelDebugLoad.folder = this.dir [i];
				Application.LoadLevel ("Test_Novel");
			}
		}
		
		
		if( GUI.Button(new Rect(400, 50, 200, 80), "SOUND") ) {
			Application.LoadLevel("Test_Sound");
		}
	}
}
