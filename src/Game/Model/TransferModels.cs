/*
 * Request models for checking a transfer code and for executing a transfer by atomic hash.
 */
namespace Game.Model {
    public class TransferCodeCheckModel : ModelSuite.RESTModel {
        public string transferCode;
        public string atomicHash;
        public string userCode;
    }

    public class TransferExecuteModel : ModelSuite.RESTModel {
        public string atomicHash;
    }
}
