/*
 * Names an event by type and id and resolves it against the master data's eventInfo table.
 */
using Engine.Common;
using ModelSuite;

namespace Game.Model {
	//マスタ「MasterModel」のeventInfoモデルにアクセスするためのModel
	public class EventSummaryModel : ModelSuite.Model {
		public string id;
		public string type;

		public MasterModel.EventModel master() {
			return Singleton<GameInstance>.instance.masterModel.eventInfo[type].events[id];
		}
	}
}
