/*
 * Ends the process, either directly or after removing every cached MSAL account from the shared
 * App.PublicClientApp, and can also just close its screen.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using Microsoft.Identity.Client;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace SELRELIA.ViewModels
{
    public class ExitAppViewModel : Screen
    {
        private readonly EndpointFactory _endpointFactory;

        public ExitAppViewModel(EndpointFactory endpointFactory)
        {
            _endpointFactory = endpointFactory;
        }   

        public async Task SingOutAndExit()
        {            
            try
            {
                var app = App.PublicClientApp;
                //get all accounts it could be more than 1
                var accounts = await app.GetAccountsAsync();
                foreach (var account in accounts)
                {

                    // A failed removal is shown but does not stop the loop, so the remaining
                    // accounts are still removed.
                    try
                    {
                        //Each user could have more than 1 account and for each account we need to call RemoveAsync
                        await app.RemoveAsync(account);
                    }
                    catch (MsalException ex)
                    {
                        ExceptionHelper.ShowErrorView(ex);
                    }
                } 

                // Reached even when some removals failed. If GetAccountsAsync throws, the outer
                // catch shows the error and the process keeps running.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void Exit()
        {
            try
            {
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void Close()
        {
            // Closes the screen with a false dialog result, leaving the app running.
            TryCloseAsync(false);
        }
    }
}
