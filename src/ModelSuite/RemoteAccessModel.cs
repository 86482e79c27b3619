/*
 * Base for models fetched from the server. Each instance holds a MetaDataModel with its status,
 * API path and raw request object. Build hands the model to ModelManager.BuildModel, which later
 * calls SetStatus, SetRawData and BuildFromJson or BuildFromStub on it. Request parameters come
 * from the model's public fields by reflection.
 */
using System;
using System.Collections;
using UnityEngine;
using LitJson;
using System.Reflection;
using System.Collections.Generic;

namespace ModelSuite {
    public abstract class RemoteAccessModel : Model {
        /// <summary>
        /// Shared by all instances: the generic JsonMapper.ToObject&lt;T&gt;(string) overload. The
        /// constructor finds it as the ToObject whose first parameter is a string and whose return
        /// type is not JsonData.
        /// </summary>
        private static MethodInfo jsonToObject = null;
        protected MetaDataModel meta;
        public DateTime time;
		
        public RemoteAccessModel() {
            if(jsonToObject == null) {
                var methods = typeof(JsonMapper).GetMethods();
                foreach(var f in methods) {
                    if(f.Name == "ToObject" && f.ReturnType != typeof(JsonData) && f.GetParameters()[0].ParameterType == typeof(string)) {
                        jsonToObject = f;
                        break;
                    }
                }
            }
			// This calls ModelManager.GetModelApi, so constructing a model loads the configuration
			// if it is not loaded yet.
			InitMeta();
        }
		
        public void SetStatus(int value) {
            meta.statusCode = value;
        }

        public void SetStatus(MetaDataModel.Status value) {
            SetStatus((int)value);
        }

        public void SetRawData(object value) {
            meta.rawData = value;
        }
		
        /// <summary>
        /// ModelのMetaデータを取得
        /// </summary>
        /// <returns></returns>
        public MetaDataModel GetMeta() {
            return meta;
        }

        /// <summary>
        /// API_SUCCESS
        /// </summary>
        /// <returns></returns>
        public bool IsSuccess() {
            // Success means a code from 10000 to 19999. SUCCESS (10000/10000 = 1) and LOGIN_BONUS
            // pass; MAINTENANCE (quotient 2) and the initial 0 fail.
            return (meta.statusCode / 10000) == 1;
        }

		protected virtual void InitMeta() {
			if(meta != null) {
                return;
            }
            meta = new MetaDataModel();

            meta.statusCode = 0;
            meta.api = ModelManager.GetModelApi(this);
		}
        public virtual IEnumerator Build(){
            return ModelManager.BuildModel(this, null);
        }
        public virtual IEnumerator Build(RemoteAccessModel response){
            return ModelManager.BuildModel(this, response);
        }

        /// <summary>
        /// Build by JSON string
        /// </summary>
        /// <param name="jsonString"></param>
        public virtual void BuildFromJson(string jsonString) {
            // Parses the string into a new object of this model's own runtime type; CopyParam then
            // copies that object's public fields and writable properties into this instance.
            var json_to_model = jsonToObject.MakeGenericMethod(new Type[] { GetType() });
            CopyParam(json_to_model.Invoke(this, new object[]{jsonString}) as RemoteAccessModel);
        }

        /// <summary>
        /// Build by Source code
        /// </summary>
        public virtual void BuildFromStub() {
			Debug.Log("<BuildStub:" + GetType().ToString() + ">");
        }
        /// <summary>
        /// Dataで使用するリクエスト生成用メソッド
        /// リクエストで使用するデータ構造の定義
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<string,object> ToRequestParam() {
            var param = new Dictionary<string, object>();
            // Inherited public fields such as time are included, while the protected meta is not.
            var fileds = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach(var filed in fileds) {
                param.Add(filed.Name, filed.GetValue(this));
            }
            return param;
        }
    }
}
