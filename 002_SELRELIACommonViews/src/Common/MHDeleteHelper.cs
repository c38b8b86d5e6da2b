using SELRELIA.Translations;

namespace SELRELIA.CommonViews.Common
{
    /// <summary>
    /// Confirmation before a medical history record is deleted; a dismissed dialog reads as a
    /// refusal.
    /// </summary>
    public static class MHDeleteHelper
    {
        public static bool MHeDeletionUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.mhDelete, Resources.mhDeleteConfirm);
        }
    }
}
