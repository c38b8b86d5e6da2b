/*
 * Shows an error dialog and reports the error. The constructor copies the title, the header and
 * the exception message into bound properties. It uses the given EndpointFactory or falls back to
 * SharedData.EndpointFactory, then starts LogAndSendAsync without waiting. That method stores an
 * ErrorLog through ErrorLogEndpoint and then, outside developer mode, emails a similar report to
 * the configured support address. Email lets the user send an extra message before the dialog
 * closes.
 */
using System.Configuration;
using Caliburn.Micro;
using SELRELIA.CommonViews.Classes;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Screen = Caliburn.Micro.Screen;

namespace SELRELIA.CommonViews.ViewModels;

public class ErrorViewModel : Screen
{
    private string _header;

    private readonly Exception _ex;

    private readonly string _apiMessage;

    private string _message;

    private string _top;

    public EndpointFactory _endpointFactory;

    public string Header
    {
        get => _header;
        set
        {
            _header = value;
            NotifyOfPropertyChange(() => Header);
        }
    }

    public string Message
    {
        get => _message;
        set
        {
            _message = value;
            NotifyOfPropertyChange(() => Message);
        }
    }

    public string Top
    {
        get => _top;
        set
        {
            _top = value;
            NotifyOfPropertyChange(() => Top);
        }
    }

    public ErrorViewModel(EndpointFactory endpointFactory, string windowTitle, string header, Exception ex, string apiMessage = null)
    {
        _header = header;
        _ex = ex;
        _apiMessage = apiMessage;
        // ex must not be null, because its Message is read here and its stack trace is read later.
        _message = ex.Message;
        _top = windowTitle;
        if (endpointFactory != null)
        {
            _endpointFactory = endpointFactory;
        }
        else
        {
            _endpointFactory = SharedData.EndpointFactory;
        }

        // Not awaited, so the dialog can show while logging and emailing are still running.
        LogAndSendAsync();
    }

    private async Task LogAndSendAsync()
    {
        try
        {
            // Combines the API message, the exception message and the stack trace, plus the inner
            // exception's message and trace when present; the ?. operators keep a null
            // InnerException or a null SelectedClinic from throwing.
            var log = new ErrorLog
            {
                IdClinic = SharedData.SelectedClinic?.IdClinic,
                Message = $"ApiMessage: {_apiMessage}\r\nMessage: {_message}\r\nStackTrace: {_ex.StackTrace}\r\nInnerEx: {_ex.InnerException?.Message}\r\nInnerExStackTrace: {_ex.InnerException?.StackTrace}",
                Version = $"{AutoUpdaterCore.GetEntryAssemblyVersion()}",
                ComputerInfo = Environment.MachineName,
                Date = DateTime.Now
            };
            await _endpointFactory.ErrorLogEndpoint.InsertErrorLog(log);

            // The email is skipped only when the DeveloperMode app setting is exactly "true"; a
            // missing key or the value "True" still sends it.
            if (ConfigurationManager.AppSettings["DeveloperMode"] != "true")
            {
                var email = new EmailMessage
                {
                    Subject = "EasyDent - Error message",
                    Body = $"\r\nClinic: {SharedData.SelectedClinic?.Name}\r\nMessage: {_message}\r\nVersion: {log.Version} \r\nComputer: {log.ComputerInfo}\r\nStackTrace: {_ex.StackTrace}\r\nApiMessage: {_apiMessage}\r\nInnerEx: {_ex.InnerException?.Message}\r\nInnerExStackTrace: {_ex.InnerException?.StackTrace}",
                    To = ConfigurationManager.AppSettings["SupportEmail"],
                    IdClinic = SharedData.SelectedClinic?.IdClinic
                };
                // Runs only after InsertErrorLog completes, so no email is sent when storing the
                // log throws.
                await _endpointFactory.MessagesEndPoint.SendEmail(email);
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Log and send error");
            throw;
        }
    }

    public void Close()
    {
        TryCloseAsync(false);
    }

    public void Email()
    {
        var emailView = new SendInfoEmailView();
        var emailViewModel = new SendInfoEmailViewModel();
        ViewModelBinder.Bind(emailViewModel, emailView, null);
        // ShowDialog blocks until the email window closes, and then this dialog closes with true.
        emailView.ShowDialog();
        TryCloseAsync(true);
    }
}
