/*
 * Maps server status codes to handlers and runs the matching one when ModelManager reports a
 * failed load. Initialize must run before AddErrorEvent, because the handler dictionary is created
 * there. Initialize also subscribes OnLoadedFailure to ModelManager, and the static flag keeps
 * that to a single subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using Engine.Common;
using ModelSuite;
using LitJson;
using System;
using Game.Bacon.View;

namespace Game.Manager {
    public class ErrorHandlingManager {
		private static bool _initialized;
		private static Dictionary< int, Action<ModelBuilder> > errorEventDict;

        private ErrorHandlingManager() {
		}
		
		private static ErrorHandlingManager _instance = null;
		public static ErrorHandlingManager instance {
			get {
				if (_instance == null)
				{
					_instance = new ErrorHandlingManager ();
					if (_initialized == false) {
						Initialize();
					}
				}
				return _instance;
			}
		}


        public static void Initialize() {
			if (_initialized) return;
			_initialized = true;

			// Init errorEventDict
			errorEventDict = new Dictionary< int, Action<ModelBuilder> >();

			ModelManager.Initialize ();
			// _initialized is already true here, so reading instance builds the object without
			// re-entering Initialize.
			ModelManager.onLoadedFailure += instance.OnLoadedFailure;
		}


		public static Action<ModelBuilder> AddErrorEvent(int errorCode, Action<ModelBuilder> action) {
			if (errorEventDict.ContainsKey(errorCode)) {
                errorEventDict.Remove(errorCode);
			}
			// Any earlier handler for this code is discarded, so each code keeps only the latest
			// action; null plus action leaves just that action.
			errorEventDict.Add(errorCode, null);

			errorEventDict[errorCode] = errorEventDict[errorCode] + action;

			return action;
		}
		/// <summary>
		/// The end is inclusive: AddErrorEventRange(500, 502, a) registers a for 500, 501 and 502.
		/// </summary>
		public static Action<ModelBuilder> AddErrorEventRange(int start, int end, Action<ModelBuilder> action) {
			for (int i = start; i <= end; i++ ) {
				AddErrorEvent(i, action);
			}

			return action;
		}

		private void OnLoadedFailure (ModelBuilder modelBuilder) 
		{
			var status_code = modelBuilder.model.GetMeta().statusCode;

            Debug.Log("OnLoadedFailure " + status_code);

	        // Status codes with no registered handler are only logged.
	        if (errorEventDict.ContainsKey(status_code))
	        {
	            errorEventDict[modelBuilder.model.GetMeta().statusCode]( modelBuilder );
	        }
		}
    }
}
