/*
 * Downloads a scenario text file with WWW inside a coroutine run on the given MonoBehaviour. The
 * asset version is added as a query string, a failed request is retried, and the result goes to
 * onsucces as text or to onerror as the failed request.
 */
namespace Game.Bacon.Novel
{
	using UnityEngine;
	using System;
	using System.Collections;
	
	using Game;

	
	public class StoryLoader
	{
		public static void Load(MonoBehaviour instance, string fileanem, Action<string> onsucces,  Action<WWW> onerror)
		{
			instance.StartCoroutine(LoadProcess(fileanem, onsucces, onerror));
		}


		private static IEnumerator LoadProcess(string fileanem, Action<string> onsucces,  Action<WWW> onerror){

			// Each of the five passes waits for the current request and recreates it on error, so
			// up to five fresh requests may follow the first one; once a request succeeds, the
			// later passes just see it finished.
			int retry = 5;
			var key = "?version="+Constants.assetVersion;
			var www = new WWW(Constants.scenarioURL+fileanem+".txt"+key);
			
			while(0<retry){
				//		www loading...
				while (!www.isDone) yield return null;
				
				if( www.error != null ) {
					www.Dispose();
					www = new WWW(Constants.scenarioURL+fileanem+".txt"+key);
				}
				retry--;
			}
			//		www loading...
			while (!www.isDone) yield return null;
			
			// Download Error
			if( www.error != null ) {
				Debug.LogWarning(www.url);
				Debug.LogWarning(www.error);
				onerror(www);
				yield break;
			}
			
			// Even when WWW reports no error, a STATUS header that lacks "200" is sent to onerror.
			if (!www.responseHeaders["STATUS"].Contains("200")){
				
				Debug.LogWarning(www.url);
				Debug.LogWarning(www.responseHeaders["STATUS"]);
				onerror(www);
				yield break;
			}
			
			
			// The text is read before Dispose releases the request.
			string src = www.text;
			www.Dispose();

			onsucces(src);

		}


	}
}
