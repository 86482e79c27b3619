/*
 * Loads per-model request settings from a JSON resource and runs each model's fetch as a Unity
 * coroutine. BuildModel resolves the model's setting and drives _BuildModel, which either builds a
 * stub or sends a WWW from CreateSendWWW. It then waits with a timeout, reads the JSON envelope's
 * status and hands the content to the model. Failures go to onLoadedFailure, and GET requests are
 * retried. After the last attempt, response headers can trigger the resource and master update
 * handlers. All members share the Config that Initialize loads once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace ModelSuite {
    public class ModelManager {
        private static bool _initialized = false;

        /// <summary>
        /// One entry of Config.modelSettingList, keyed by the model's full type name. NONE and -1
        /// mean unset, and GetModelSetting fills them from the Config defaults.
        /// </summary>
        internal class ModelSetting : Model {
            public Environment environment = Environment.NONE;
            public Method method = Method.NONE;
            public string api = string.Empty;
            public string stub = string.Empty;
            public int retry = -1;
            public string extraUrl = string.Empty;
        }

		/// <summary>
		/// Mapped from the text resource at sourcePath. When arrowDebug is false, every model is
		/// forced to PRODUCTION and staging and static-file URLs are never used.
		/// </summary>
		internal class Config : Model {
            internal static readonly string sourcePath = "Config/ModelSuite";
            public string productionPath = string.Empty;
            public string stagingPath = string.Empty;
            public string staticDirPath = string.Empty;
            public bool arrowDebug = true;
            /// <summary>
            /// In seconds. _BuildModel counts this down by frame time while a request is pending.
            /// </summary>
            public float defaultTimeout = 60; // second
			
            public int defaultRetry;
            public Environment defaultEnvironment;
            public Method defaultMethod;
			
            public Dictionary<string, ModelSetting> modelSettingList;
        }

		internal enum Environment {
            NONE			= 0,
        	PRODUCTION		= 1,
        	STAGING			= 2,
        	STATIC_FILE 	= 3,
        	SOURCE_CODE		= 4,
        }
		
		internal enum Method {
			NONE			= 0,
			GET				= 1,
			POST			= 2,
		}







        // ModelPath
        public static string staticDirPath; 
        /// <summary>
        /// Both accessors call Initialize first, so a value set here is not overwritten when the
        /// resource config loads later.
        /// </summary>
        public static string ProductionPath {
            get {
                Initialize();
                return conf.productionPath;
            }
            set {
                Initialize();
                conf.productionPath = value;
            }
        }
        public static string StagingPath {
            set {
                Initialize();
                conf.stagingPath = value;
            }
        }
		
		// ModelSettings
        static Config conf;                       	// Load from Esources/Config/ModelSuite.json
		
        /// <summary>
        /// Only the first successful call registers the LitJson converters and loads the config;
        /// later calls return at once.
        /// </summary>
        public static void Initialize() {
            if (_initialized == true) {
                return;
            }

            #region set model-settings to ModelManager from resource

            // configureing for Float type
            JsonMapper.RegisterExporter<float>(delegate(float obj, JsonWriter writer){
				// Gives LitJson float output by writing each value as a double.
				writer.Write(Convert.ToDouble(obj));
			});
			
            // On import, JSON doubles are narrowed to float and ints widened to long, so model
            // fields of those types can be filled.
            JsonMapper.RegisterImporter(delegate(double input) {
                return Convert.ToSingle(input);
            });
            JsonMapper.RegisterImporter(delegate(int input) {
                return Convert.ToInt64(input);
            });
			
			var json = (Resources.Load(Config.sourcePath) as TextAsset);
			conf = JsonMapper.ToObject<Config>(json.text);
			staticDirPath = "file://" + Application.dataPath + "/Resources/" + conf.staticDirPath;
            #endregion
			
			// Set only after the config has loaded; if loading throws, the next call tries again.
			_initialized = true;
		}

        public static bool initialized {
            get {
                return _initialized;
            }
        }

        /// <summary>
        /// return Model API
        /// </summary>
        /// <param name="model">get API</param>
        /// <returns></returns>
        public static string GetModelApi(RemoteAccessModel model) {
			// Returns the empty string when the model type has no setting.
			var setting = GetModelSetting(model);
			var api = string.Empty;
            if(setting!=null) {
                api = setting.api;
            }
            return api;
        }
		
		/// <summary>
        /// returns model-setting with env. veribles in it if its undefined 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
		private static ModelSetting GetModelSetting(RemoteAccessModel model) {
            Initialize();
			
            // The key is the namespace-qualified type name, so the keys in the JSON must include
            // the namespace.
            var modelName = model.GetType().ToString();
            if(!conf.modelSettingList.ContainsKey(modelName)){
                Debug.LogWarning("<! Not Exists Setting:"+modelName+" >");
                return null;
            }
            // The stored entry is filled in place, so later lookups get the same completed object.
            var setting = conf.modelSettingList [modelName];
            if(setting.environment == Environment.NONE) {
                setting.environment = conf.defaultEnvironment;
            }
			
			if(setting.method == Method.NONE) {
                setting.method = conf.defaultMethod;
            }
			
            if(setting.retry == -1) {
                setting.retry = conf.defaultRetry;
            }
			
            // With arrowDebug false, every model goes to PRODUCTION, including those configured
            // for SOURCE_CODE or STATIC_FILE.
            if(!conf.arrowDebug) {
                setting.environment = Environment.PRODUCTION;
            }
            else {
                if(setting.environment == Environment.NONE) {
                    setting.environment = conf.defaultEnvironment;
                }
            }
            return setting;
        }
		
        /// <summary>
        /// onLoadedSuccess gets the whole JSON envelope. onLoadedFailure gets the builder after
        /// each failed attempt. The update handlers are coroutines that receive the version header
        /// value.
        /// </summary>
        public delegate void OnLoadedSuccess(JsonData jsonData);
        public delegate IEnumerator OnResourceUpdate(string version);
        public delegate IEnumerator OnMasterUpdate(string version, RemoteAccessModel model);
        public delegate void OnLoadedFailure(ModelBuilder modelBuilder);
        public static event OnLoadedSuccess onLoadedSuccess;
        public static event OnLoadedFailure onLoadedFailure;
        public static event OnResourceUpdate onResourceUpdate;
        public static event OnMasterUpdate onMasterUpdate;
		

        public static IEnumerator BuildModel(RemoteAccessModel model, RemoteAccessModel responce = null) {
            Initialize();
			
            var setting = GetModelSetting(model);
            var model_builder = new ModelBuilder(model, responce);
            if(setting != null) {
                // POST gets one attempt; GET gets retry + 1 attempts. For example, retry 2 runs
                // attempts with 2, 1 and 0 remaining; the counter then reaches -1 and the loop
                // ends.
                int retry = (setting.method == Method.POST)? 0: setting.retry;
                var ie = _BuildModel(model_builder, setting);
                while(retry >= 0) {
                    while(ie.MoveNext()) {
                        yield return ie.Current;
                    }
                    retry --;
                    // Checked on the caller's model, which ModelBuilder.SetStatus updates together
                    // with the response.
                    if(model.IsSuccess()) {
                        break;
                    }
                    // The failure handler runs after every failed attempt, the last one included.
                    OnError(model_builder);
                    // A failure handler can set processable to false to hold the loop here until
                    // something sets it back to true. Setting terminatable stops any further
                    // attempts.
                    while(model_builder.processable == false) {
                        yield return null;
                    }

                    // retry処理を中断できるように
                    if(model_builder.terminatable) {
                        break;
                    }
						
                    if(0 <= retry) {
                        ie = _BuildModel(model_builder, setting);
                    }
                }
            } else {
                // Without a setting there is no retry, and _BuildModel builds the model from its
                // stub.
                var ie = _BuildModel(model_builder, null);
                while(ie.MoveNext()) {
                    yield return ie.Current;
                }
            }
			
			// 静的リソースとマスター情報の更新をクライアントへ伝達
			if (onResourceUpdate != null) {
				// Each handler runs only on success with its header present. The resource handler
				// is iterated to the end before the master handler starts.
				var www = model_builder.www;
				// - リソースの更新判定
                if(model_builder.model.IsSuccess() == true && www != null 
                   && www.responseHeaders != null 
                   && www.responseHeaders.ContainsKey("X_RESOURCE_VERSION")) {
                    var ie = onResourceUpdate(model_builder.www.responseHeaders["X_RESOURCE_VERSION"]);
                    while(ie.MoveNext()) {
                        yield return ie.Current;
                    }
                }
            }
            if (onMasterUpdate != null) {
				var www = model_builder.www;
				// - マスターの更新判定
                if(model_builder.model.IsSuccess() == true && www != null 
                   && www.responseHeaders != null 
                   && www.responseHeaders.ContainsKey("X_MASTER_VERSION")) {
                    var ie = onMasterUpdate(www.responseHeaders["X_MASTER_VERSION"], model_builder.model);
                    while(ie.MoveNext()) {
                        yield return ie.Current;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one attempt. With no setting, or with SOURCE_CODE, it builds the stub; otherwise it
        /// sends the request and reads the "status" and "content" keys of the JSON body. Each
        /// failure path sets a status and ends the attempt early.
        /// </summary>
        static IEnumerator _BuildModel(ModelBuilder modelBuilder, ModelSetting setting) {
            string rawText = string.Empty;
            // Reset on every attempt so flags left by a failure handler do not carry over.
            modelBuilder.processable = true;
            modelBuilder.terminatable = false;
            if(setting != null && setting.environment != Environment.SOURCE_CODE) {
                var reachability = Application.internetReachability;
                if( reachability  == NetworkReachability.NotReachable) {
                    // Without connectivity it waits two seconds before reporting ERROR_NETWORK,
                    // which also spaces out retries.
                    yield return new WaitForSeconds(2);
                    modelBuilder.SetStatus(MetaDataModel.Status.ERROR_NETWORK);
                    yield break;
                }
                var www = CreateSendWWW(modelBuilder.model, setting);
                modelBuilder.model.SetRawData(www);

                if(setting.environment == Environment.STATIC_FILE) {
                    var ta = Resources.Load<TextAsset>(conf.staticDirPath + setting.stub.Replace(".json",string.Empty));
                    rawText = ta.text;
                } else {
                    // The time left shrinks by each frame's deltaTime. At the default of 60, a
                    // request still pending after about 60 seconds is disposed and reported as
                    // REQUEST_TIME_OUT.
                    var network_timeout = conf.defaultTimeout;
                    while(www.isDone == false) {
                        yield return null;
                        network_timeout -= Time.deltaTime;
                        if(network_timeout < 0) {
                            www.Dispose();
                            modelBuilder.SetStatus(MetaDataModel.Status.REQUEST_TIME_OUT);
                            yield break;
                        }
                    }
                }
                modelBuilder.www = www;
                if(www != null && www.error != null) {
                    // Any WWW error becomes ERROR_UNKNOWN, narrowed to ERROR_CONNECTION when the
                    // message contains "couldn't" in any letter case.
                    modelBuilder.SetStatus(MetaDataModel.Status.ERROR_UNKNOWN);
                    if(www.error.ToLower().Contains("couldn't")) {
                        modelBuilder.SetStatus(MetaDataModel.Status.ERROR_CONNECTION);
                    }
                    yield break;
                }
                rawText = (rawText == string.Empty)?www.text:rawText;

                try {
                    var json = JsonMapper.ToObject(rawText);
                    modelBuilder.json = json;
                    // The numeric status in the body decides success. A non-success code ends the
                    // attempt before the content is mapped.
                    modelBuilder.SetStatus((MetaDataModel.Status)int.Parse(json["status"].ToString()));
                    if(!modelBuilder.model.IsSuccess()) {
                        yield break;
                    }
                    // Only the "content" part is mapped; it is serialized back to a string for
                    // BuildFromJson.
                    modelBuilder.BuildFromJson(json["content"].ToJson());
                    if(onLoadedSuccess != null) {
                        onLoadedSuccess(json);
                    }
                } catch(Exception e) {
                    // Bad JSON, a missing key, a non-numeric status or an error inside
                    // BuildFromJson all end the attempt with ERROR_PARSE.
                    Debug.LogWarning(e);
                    modelBuilder.SetStatus(MetaDataModel.Status.ERROR_PARSE);
                    yield break;
                }
            }
            else {
                // BuildFromStub also marks the model SUCCESS.
                modelBuilder.BuildFromStub();
            }
        }
		
        private static void OnError(ModelBuilder model_builder) {
            if(onLoadedFailure != null) {
                onLoadedFailure(model_builder);
            }
        }

        /// <summary>
        /// return WWW object by Model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        private static WWW CreateSendWWW(RemoteAccessModel model, ModelSetting setting) {
			// The URL starts as the production base path and is replaced below according to the
			// environment and debug mode.
			var api = model.GetMeta().api;
			var url = conf.productionPath + api;
            var data = model.ToRequestParam();
			
			// - make cookie from player prefs
            var form = new WWWForm();
            var headers = form.headers;
            // A cookie already held is sent as it is. Otherwise, in STAGING or PRODUCTION, the
            // "sid" stored in PlayerPrefs is sent and also parsed into LoginConfig.Cookie for
            // later requests.
            if (LoginConfig.Cookie != null) {
                headers["COOKIE"] = LoginConfig.Cookie.ToString();
            } else if (setting.environment==Environment.STAGING || setting.environment==Environment.PRODUCTION ) {
                string sid = PlayerPrefs.GetString("sid");
                if( !string.IsNullOrEmpty(sid) ) {
                    LoginConfig.Cookie = LoginConfig.ParseCookie(PlayerPrefs.GetString("sid"));
                    headers["COOKIE"] = PlayerPrefs.GetString("sid");
                }
            }
			
			// - make user-agent
			var user_agent = SystemInfo.operatingSystem;			
			// " android" is appended unless the OS string already contains it, ignoring case; for
			// example, "Windows 10" becomes "Windows 10 android".
			var os = "android";
			if (!user_agent.ToLower().Contains(os)) {
				user_agent = user_agent + " " + os;
			}
			headers["USER-AGENT"] = user_agent;
			
            // - set APP_BUNDLE_VERSION
            headers["X_APP_VERSION"]= Game.BundleVersion.version;
			
            // - make GET parameter
            string parameter = string.Empty;
            // Null values are skipped and the rest are URL-escaped; the leading "&" then becomes
            // "?". For example, {id: 5, name: null} gives "?id=5".
            if(data != null) {
                foreach(string k in data.Keys) {
                    if(data[k] == null) {
                        continue;
                    }
                    parameter += ("&" + k + "=" + WWW.EscapeURL(data[k].ToString()));
                }
                if(parameter.Length > 0) {
                    parameter = "?" + parameter.Substring(1);
                }
            }

            // In debug mode, STAGING and PRODUCTION use extraUrl + api when extraUrl is set, and
            // their configured base path otherwise.
            if(conf.arrowDebug) {
                switch(setting.environment) {
                case Environment.STAGING:
                    url = !string.IsNullOrEmpty(setting.extraUrl)? setting.extraUrl + api: conf.stagingPath + api;
                    break;
                case Environment.PRODUCTION:
                    url = !string.IsNullOrEmpty(setting.extraUrl)? setting.extraUrl + api: conf.productionPath + api;
                    break;
                // Any other environment loads the stub from staticDirPath with no headers or
                // parameters; the query string appears only in the log.
                case Environment.STATIC_FILE:
                default:
                    url = staticDirPath + setting.stub;
                    Debug.Log(string.Format("<Load:{0},{1},{2}>", url + parameter, setting.environment, setting.method));
                    return new WWW(url);
                }
            } else {
                // Outside debug mode, only extraUrl can replace the production base path.
                if(!string.IsNullOrEmpty(setting.extraUrl)) {
                    url = setting.extraUrl + api;
                }
            }
            if(setting.method == Method.GET) {
                return new WWW(url + parameter, null, headers);
            }
			
			// - create json string
			var request = JsonMapper.ToJson(data);
            form.AddField("request", request);
            return new WWW (url, form.data, headers);
        }
    }
}
