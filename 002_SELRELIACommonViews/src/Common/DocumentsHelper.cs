/*
 * Asks for confirmation before deleting selected documents or moving them to a category, and
 * returns true only when the user confirms.
 */
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Translations;
using System;

namespace SELRELIA.CommonViews.Common
{
    public static class DocumentsHelper
    {
       

        public static bool DocuemntsDeleteUserConfirmation()
        {

            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.deleteSelectedDocument, Resources.deleteSelectedDocumentConfirm);
        }
        public static bool DocuemntsMoveUserConfirmation(string categoryName)
        {
            // The move message is built by replacing the literal text folderName in the translated
            // string with the category name.
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.moveSelectedDocument, 
                Resources.moveSelectedDocumentTo.Replace("folderName",categoryName));
        }


    }
}
