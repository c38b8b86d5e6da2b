/*
 * Shows modal confirmation dialogs and self-closing info messages for deleting entries of various
 * tables. Each confirmation method passes a translated header and question to ActionConfirmation.
 * ActionConfirmation builds an ActionConfirmationView, binds it to its view model through
 * Caliburn.Micro and blocks until the dialog closes. Each informing method passes the same header
 * and an error text to DisplayInfoHelper.ShowInfoMessage, whose two-argument overload closes the
 * dialog after one second. Callers use the boolean result to decide whether to go on; nothing here
 * deletes anything.
 */
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Translations;
using System.Collections.Generic;

namespace SELRELIA.CommonViews.Common;

public static  class BaseTableEntryDeleteHelper
{
    /// <summary>
    /// Returns true only when the dialog's DialogResult is true. A dialog that is cancelled (false)
    /// or closed without a result (null) yields false through GetValueOrDefault, so callers treat
    /// any dismissal as a refusal. It creates and shows a WPF window, so it has to run on the UI
    /// thread.
    /// </summary>
    public static bool ActionConfirmation(string header, string message)
    {
        ActionConfirmationView actionView = new ActionConfirmationView();
        ActionConfirmationViewModel actionViewModel = new ActionConfirmationViewModel(header, message);

        // Binding sets the view model as the view's data context and applies Caliburn.Micro's
        // conventions before the window is shown. Without it the dialog would show neither the
        // header nor the message.
        Caliburn.Micro.ViewModelBinder.Bind(actionViewModel, actionView, null);

        return actionView.ShowDialog().GetValueOrDefault();
    }
    #region user confirmation
    /// <summary>
    /// Each method in this region pairs a table-specific header resource with its confirmation
    /// text. The same header resource is reused by the matching method in the informing region, so
    /// both dialogs for one table share a title.
    /// </summary>
    public static bool AppTypeDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.capDelete, Resources.capDeleteConfirm);
    }

    public static bool ArticleDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.articleDelete, Resources.articleDeleteConfirm);
    }

    public static bool GarantorDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.cacDelete, Resources.cacDeleteConfirm);
    }

    public static bool AnameseQuestionDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.caqDelete, Resources.caqDeleteConfirm);
    }

    public static bool MHCategoryDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.mhcDelete, Resources.mhcDeleteConfirm);
    }

    public static bool CNTDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.cntDelete, Resources.cntDeleteConfirm);
    }

    public static bool CCRDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.ccrDelete, Resources.ccrDeleteConfirm);
    }

    public static  bool CISDeletionUserConfiration()
    {
        return ActionConfirmation(Resources.cisDelete, Resources.cisDeleteConfirm);
    }

    public static bool CTTDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.cttDelete, Resources.cttDeleteConfirm);
    }

    public static bool LABDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.labDelete, Resources.labDeleteConfirm);
    }

    public static bool MainGroupDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.mGroupDelete, Resources.mGroupDeleteConfirm);
    }

    public static bool GroupDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.groupDelete, Resources.groupDeleteConfirm);
    }

    public static bool SubGroupDeletionUserConfirmation()
    {
        return ActionConfirmation(Resources.subGroupDelete, Resources.subGroupDeleteConfirm);
    }

    public static bool RemarkTypeDeleteUserConfirmation()
    {
        return ActionConfirmation(Resources.rtDelete, Resources.rtDeleteConfirm);
    }
    #endregion
    #region informing
    /// <summary>
    /// Each informing method shows its table's delete header with an error text instead of a
    /// question. It blocks the caller until the dialog closes, either through the user or on its
    /// own after one second, and returns nothing.
    /// </summary>
    public static void InformUserAppTypeDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.capDelete, Resources.appTypeDeleteError);
    }

    public static void InformUserArticleDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.articleDelete, Resources.articleDeleteError);
    }

    public static void InformUserGarantorDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.cacDelete, Resources.cacDeleteError);
    }
    public static void InformUserAQDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.caqDelete, Resources.caqDeleteError);
    }

    public static void InformUserMHCDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.mhcDelete, Resources.mhcDeleteError);
    }

    public static void InformUserCNTDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.cntDelete, Resources.cntDeleteError);
    }
    public static void InformUserCCRDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.ccrDelete, Resources.ccrDeleteError);
    }

    public static void InformUserCISDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.cisDelete, Resources.cisDeleteError);
    }

    public static void InformUserCTTDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.cttDelete, Resources.cttDeleteError);
    }

    public static void InformUserLABDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.labDelete, Resources.labDeleteError);
    }

    public static void InformUserCustomMainGroupDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.mGroupDelete, Resources.mGroupDeleteError);
    }

    public static void InformUserGroupDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.groupDelete, Resources.groupDeleteError);
    }

    public static void InformUserCustomSubGroupDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.subGroupDelete, Resources.subGroupDeleteError);
    }

    public static void InformUserRemarkTypeDeletingNotPossible()
    {
        DisplayInfoHelper.ShowInfoMessage(Resources.rtDelete, Resources.rtDeleteError);
    }
    #endregion


}
