/*
 * User models: parameters for account creation, the user's status fields, and stamina and ticket
 * purchase requests whose diamond cost defaults to constants.
 */
using System.Collections.Generic;

namespace Game.Model {
    public class UserCreateModel : LoginModel {
        /// <summary>
        /// Builds a new dictionary instead of extending the base one, so only uuid and
        /// oneTimeToken, both inherited from LoginModel, are sent.
        /// </summary>
        public override Dictionary<string, object> ToRequestParam() {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("uuid", uuid);
            param.Add("oneTimeToken", oneTimeToken);
            return param;
        }
    }

    public class UserModel : ModelSuite.Model {
        public string id;
        public string name;
        public string targetCharaId;
        public int currentStamina;
        public int maxStamina;
        public int currentTicket;
        public int maxTicket;
        public int diamond;
        public string userCode;
        public string transferCode;
        public int timeTillStaminaUpdate;
        public int staminaRestoreSeconds;
        public string ticketUpdateTime;
    }

    public class UserStaminaModel : ModelSuite.RESTModel {
        /// <summary>
        /// The cost is taken from Constants when the object is built and can be overwritten before
        /// sending.
        /// </summary>
        public int use_diamond = Constants.staminaAddCost;
    }

    public class UserTicketModel : ModelSuite.RESTModel {
        public int count;
        public int use_diamond = Constants.ticketAddCost;
    }
}
