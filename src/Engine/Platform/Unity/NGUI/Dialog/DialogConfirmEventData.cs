/*
 * Event data carrying a string code, an int code or both, for passing a result through Confirm or
 * Cancel. A constructor that omits a code leaves it null or 0.
 */
using UnityEngine;
using Engine.Common;

namespace Engine.Platform.Unity.NGUI.Dialog {
    public class DialogConfirmEventData : EventData {
        public string strCode;
        public int intCode;

        public DialogConfirmEventData(string strCode, int intCode) {
            this.strCode = strCode;
            this.intCode = intCode;
        }

        /// <summary>
        /// intCode stays 0 here, so a real 0 can't be told apart from an unset code.
        /// </summary>
        public DialogConfirmEventData(string strCode) {
            this.strCode = strCode;
        }

        public DialogConfirmEventData(int intCode) {
            this.intCode = intCode;
        }
    }
}
