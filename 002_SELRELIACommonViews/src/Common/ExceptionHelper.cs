/*
 * Turns exceptions whose message carries a JSON error payload into an ErrorModel and shows the
 * error in a modal ErrorView. The message is parsed twice: first into a JSON value, whose string
 * form is then deserialized as ErrorModel. This handles both a plain JSON object and a JSON string
 * that itself holds the object. In both IsConcurrencyException and ErrorHandling, status code 428
 * marks the case of a record already modified by someone else.
 */
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SELRELIA.CommonViews.Common;

public static class ExceptionHelper
{
    public static bool IsConcurrencyException(Exception ex)
    {
        try
        {
            var errorModel = JsonConvert.DeserializeObject<ErrorModel>(JsonConvert.DeserializeObject(ex.Message).ToString());
            // A message that is not such JSON, a null exception or a null model all end in the
            // catch, which returns false.
            return errorModel.StatusCode == 428;
        }
        catch (Exception)
        {
            return false;
        }
        
    }
    public static void ShowErrorView(this Exception ex)
    {
        ErrorView errorView = new ();
        // Unlike ErrorHandling, this passes the shared endpoint factory and no preformatted error
        // text to the view model.
        ErrorViewModel errorViewModel = new(SharedData.EndpointFactory, Resources.errorPopupTitle, Resources.errorPopupHeaderMessage,ex, null);
        Caliburn.Micro.ViewModelBinder.Bind(errorViewModel, errorView, null);
        errorView.ShowDialog();
    }
    public static bool ErrorHandling(Exception ex, string root )
    {
        string alreadyModified = "Record already modified by someone else! It has to be reloaded before update.";
        ErrorModel errorModel;
        // A message that cannot be parsed is wrapped in an ErrorModel that holds the exception,
        // its message and status 500. A null exception gets a placeholder model, also with status
        // 500.
        if (ex != null)
        {
            try
            {
                errorModel = JsonConvert.DeserializeObject<ErrorModel>(JsonConvert.DeserializeObject(ex.Message).ToString());
            }
            catch (Exception)
            {
                errorModel = new ErrorModel(ex, ex.Message, 500);
            }
        }
        else
        {
            errorModel = new ErrorModel("ErrorHandling without error sent", 500);
        }

        string completeError = "";
        // Each ErrorClasses entry goes on its own line. When the list is empty, status 428 gives
        // the fixed already-modified text and any other status gives the inner exception's text.
        // Null ErrorClasses leave the text empty.
        if (errorModel != null && errorModel.ErrorClasses != null)
        {
            if (errorModel.ErrorClasses.Count > 0)
            {
                foreach (var e in errorModel.ErrorClasses)
                {
                    completeError += e.ToString() + Environment.NewLine;
                }
            }
            else
            {
                if (errorModel.StatusCode == 428)
                {
                    completeError += alreadyModified + Environment.NewLine;
                }
                else
                {
                    completeError += errorModel.InnerException.ToString() + Environment.NewLine;
                }
            }
        }
        ErrorView errorView = new();
        ErrorViewModel errorViewModel = new(null,Resources.errorPopupTitle, Resources.errorPopupHeaderMessage, ex, completeError);
        Caliburn.Micro.ViewModelBinder.Bind(errorViewModel, errorView, null);
        // Returns the dialog's result, or false when the dialog closes without one.
        bool answer = errorView.ShowDialog().GetValueOrDefault();
        return answer;
    }
}
