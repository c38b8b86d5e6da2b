/*
 * Looks up postal code entries by their PLC value and, when several entries share it, lets the
 * user pick one in a modal PLCView.
 */
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRELIA.CommonViews.Common;

public  static  class CommonStaticMethods
{
    public static PostalCode? FindCity(string plc, List<PostalCode> postalCodes)
    {
        // One match is returned directly and no match returns null without a dialog. For example,
        // two entries with the same PLC lead to the selection dialog.
        List<PostalCode> postalCodesForSelection = postalCodes.Where(p => p.PLC == plc).ToList();
        if (postalCodesForSelection.Count() == 1)
        {
            return postalCodesForSelection.First();
        }
        else if (postalCodesForSelection.Count() > 1)
        {
            var actionView = new Views.PLCView();

            var actionViewModel = new ViewModels.PLCViewModel(postalCodesForSelection);

            Caliburn.Micro.ViewModelBinder.Bind(actionViewModel, actionView, null);
            // A cancelled dialog, or a confirmed one whose view model holds no selection, makes
            // the method return null.
            bool answer = actionView.ShowDialog().GetValueOrDefault();
            if (answer)
            {
                PostalCode? postalCode = actionViewModel.PLC;
                if (postalCode != null)
                {
                    return postalCode;
                }
                else return null;
            }
            else return null;
        }
        return null;
    }
}
