/*
 * Lets a remote model fill placeholders in its API path; for example, "user/{0}" with "42" becomes
 * "user/42".
 */
using UnityEngine;
using LitJson;

namespace ModelSuite {
    /// <summary>
    /// REST model.
    /// </summary>
    public class RESTModel : RemoteAccessModel {
        public RESTModel() {}
        public void SetParameters(params string[] args) {
			var meta = GetMeta();
			meta.api = string.Format(meta.api, args);           
        }
    }

}
