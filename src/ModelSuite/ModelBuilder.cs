/*
 * Carries one build request through ModelManager. It holds the model whose status the retry loop
 * checks, the object that receives the parsed content, and the JSON and WWW from the last attempt.
 * When no separate response is given, both slots hold the same model, so content and status land
 * on one object.
 */
using UnityEngine;
using LitJson;

namespace ModelSuite {
    // Handling building Model object instance
    public class ModelBuilder {
        public RemoteAccessModel model; 		// built model
        public RemoteAccessModel responce;		// built model
        public JsonData	   json;				// json data gotten by API
        public WWW		   www;					// e.x.) http://api.../10...json
        public bool		   processable;			//	Model生成が可能(Errorの場合はレスポンスを待つため生成不可)
        public bool		   terminatable;		//	モデル生成情報が捨てていい場合。（ローカル通信終了待ちの場合に使用）

        public ModelBuilder(RemoteAccessModel model, RemoteAccessModel responce){
            this.model = model;
            this.responce = responce;
            if (responce == null)
                this.responce = model;
            this.json = null;
            this.www = null;
        }
        public ModelBuilder(RemoteAccessModel model, RemoteAccessModel responce, JsonData json, WWW www) {
            this.model = model;
            this.responce = responce;
            if (responce == null)
                this.responce = model;
            this.json = json;
            this.www = www;
        }

        /// <summary>
        /// The status goes to both objects, so the caller's model reflects the outcome even when
        /// the content is built into a separate response.
        /// </summary>
        public void SetStatus(MetaDataModel.Status status){
            model.SetStatus (status);
            if(responce!=null)
                responce.SetStatus (status);
        }

        public void BuildFromJson(string json) {
			if (responce != null) {
				responce.BuildFromJson(json);	
			} else {
				model.BuildFromJson (json);
			}
        }
		
		/// <summary>
		/// The stub is built on the response, but SUCCESS is set on the model, because that is the
		/// object BuildModel checks.
		/// </summary>
		public void BuildFromStub() {
			if (responce != null) {
				responce.BuildFromStub();	
				model.SetStatus (MetaDataModel.Status.SUCCESS);
			} else {
				model.BuildFromStub ();
				model.SetStatus (MetaDataModel.Status.SUCCESS);
			}
		}
    }
}
