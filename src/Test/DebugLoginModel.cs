/*
 * JSON-mapped models for a debug login user list; BuildFromJson expects a JSON array of user
 * objects.
 */
using UnityEngine;

using ModelSuite;
using LitJson;
using System.Collections.Generic;

namespace Test {
	public class DebugLoginModel : RemoteAccessModel {
		
		public List<DebugLoginUserModel> models;
		
		public override void BuildFromJson (string jsonString)
		{
			this.models = JsonMapper.ToObject<List<DebugLoginUserModel>>(jsonString);
		}
	}
	public class DebugLoginUserModel : Model {
		
		public int id;
		public string name;
		public string platform;
		public string uiid;
	}
}
