/*
 * Holds the string names that callers pass to DialogStack.Push(string), which hands each one to
 * DialogFactory.Create(name) to load the Resources prefab at DialogFactory.PrefabPath plus that
 * name and put its DialogContent into a new common frame. The names are plain constants, so they
 * add no check of their own: a value with no matching prefab only shows up at run time, when
 * DialogFactory logs an error.
 */
namespace Engine.Platform.Unity.NGUI.Dialog {
    /// <summary>
    /// Names of the dialog contents, which are the names of their prefabs under
    /// Resources "Prefabs/Dialog/". The spelling of each name is the prefab's.
    /// </summary>
    public static class DialogContentType {
        /// <summary>
        /// Each value is appended unchanged to the "Prefabs/Dialog/" path, so renaming or moving a
        /// prefab means changing its constant to match.
        /// </summary>
        public const string AddBoostItem = "AddBoostItem";
        public const string AddDiamond = "AddDiamond";
        public const string AddDiamondShort = "AddDiamondShort";
        public const string AddDiamondSuccess = "AddDiamondSuccess";
        public const string AddStamina = "AddStamina";
        public const string AddStaminaMax = "AddStaminaMax";
        public const string AddStaminaShort = "AddStaminaShort";
        public const string AddStaminaSuccess = "AddStaminaSuccess";
        public const string AddTicketMax = "AddTicketMax";
        public const string AddTicketMulti = "AddTicketMulti";
        public const string AddTicketShort = "AddTicketShort";
        public const string AddTicketSuccess = "AddTicketSuccess";
        public const string BoostItemInfo = "BoostItemInfo";
        public const string Dynamic = "Dynamic";
        public const string Information = "Information";
        public const string PresentBox = "PresentBox";
        public const string PurchaseItemPackConfirm = "PurchaseItemPackConfirm";
        public const string Setting = "Setting";
        public const string SettingTitle = "SettingTitle";
        public const string SlideShow = "SlideShow";
        public const string StoryResult = "StoryResult";
        public const string StoryStart = "StoryStart";
        public const string StoryUnlock = "StoryUnlock";
        public const string StoryUpdateLileDialogContent = "StoryUpdateLileDialogContent";
        public const string WorkContinue = "WorkContinue";
        public const string WorkRetire = "WorkRetire";
    }
}
