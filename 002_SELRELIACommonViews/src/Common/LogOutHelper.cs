using SELRELIA.Translations;

namespace SELRELIA.CommonViews.Common
{
    public static class LogOutHelper
    {
        /// <summary>
        /// Asks whether to sign out of the program; true only when the user confirms.
        /// </summary>
        public static bool LogOutConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.logOut, Resources.logOutConfirm);
        }
    }
}
