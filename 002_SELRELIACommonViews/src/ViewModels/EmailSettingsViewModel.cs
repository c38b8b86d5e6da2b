/*
 * Edits the email settings of one clinic in a dialog. Construction starts LoadItems without
 * waiting for it. LoadItems loads the clinic's general settings through SettingsManagment, fetches
 * EmailSettings from MessagesEndPoint, and then records the clinic id in
 * SettingsManagment.ClinicId. The view edits that EmailSettings object in place. Save sends the
 * same object back, and TestEmailSettings sends it to be checked. Close first reloads
 * SettingsManagment for SharedData.SelectedClinic and then closes the dialog.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using PelleZo;
using PelleZo.ApiResponse;
using Screen = Caliburn.Micro.Screen;

namespace SELRELIA.CommonViews.ViewModels;

public class EmailSettingsViewModel : Screen
{
    public BindableCollection<string> Printers { get; private set; } = new();

    public EndpointFactory _endpointFactory;

    private User _currentUser;

    private BindableCollection<Clinic> _clinics;

    private EmailSettings _emailSettings;

    private bool _isDarkMode;

    public BindableCollection<Clinic> Clinics
    {
        get => _clinics;
        set
        {
            _clinics = value;
            NotifyOfPropertyChange(() => Clinics);
        }
    }

    public EmailSettings EmailSettings
    {
        get => _emailSettings;
        set
        {
            _emailSettings = value;
            NotifyOfPropertyChange(() => EmailSettings);
        }
    }

    public bool IsDarkMode
    {
        get => _isDarkMode;
        set
        {
            _isDarkMode = value;
            NotifyOfPropertyChange(() => IsDarkMode);
        }
    }


    public EmailSettingsViewModel(User currentUser, EndpointFactory endpointFactory, Clinic clinic)
    {
        _endpointFactory = endpointFactory;
        _currentUser = currentUser;
        _isDarkMode = false;
        // LoadItems is not awaited, so the constructor returns before any data arrive, and
        // EmailSettings stays null until the endpoint call completes; LoadItems handles its own
        // failures.
        LoadItems(clinic);
    }

    public async Task LoadItems(Clinic clinic)
    {
        try
        {
            // Clinics is replaced by a new list that holds only the clinic that was passed in.
            Clinics = new BindableCollection<Clinic>();
            Clinics.Add(clinic);

            await SettingsManagment.LoadSettings(_endpointFactory, clinic.IdClinic);
            EmailSettings = await _endpointFactory.MessagesEndPoint.GetEmailSettingsByClinic(clinic.IdClinic);
            // ClinicId is set only after both loads succeed; if either one throws, ClinicId keeps
            // its previous value.
            SettingsManagment.ClinicId = clinic.IdClinic;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Load settings fault");
        }
    }

    public async Task Save()
    {
        await SaveEMAILsettings();
    }

    public async Task DiscardModificatons()
    {
        try
        {
            // This reloads from SharedData.SelectedClinic, not from the clinic given to the
            // constructor, so it restores the same clinic only when the two match.
            await SettingsManagment.LoadSettings(_endpointFactory, SharedData.SelectedClinic.IdClinic);
            SettingsManagment.ClinicId = SharedData.SelectedClinic.IdClinic;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Saving settings failed");
        }
    }


    public async Task SaveEMAILsettings()
    {
        try
        {
            await _endpointFactory.MessagesEndPoint.UpdateEmailSettings(_emailSettings);
            DisplayInfoHelper.ShowShortInfoMessage(Resources.emailSettingsSaved, true, InfoType.Success);
            // The dialog closes with false even after a successful save; on failure the exception
            // skips this line and the dialog stays open.
            TryCloseAsync(false);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Saving EMAIL settings failed");
        }
    }

    public async Task TestEmailSettings()
    {
        try
        {
            await _endpointFactory.MessagesEndPoint.TestEmailSettings(_emailSettings);
            DisplayInfoHelper.ShowShortInfoMessage(Resources.settingsCorrect, true, InfoType.Info);
        }
        catch (Exception e)
        {
            // A failed test is shown as a warning toast with the exception text, instead of going
            // through ExceptionHelper as the other methods do.
            DisplayInfoHelper.ShowShortInfoMessage(Resources.incorrectEmailSettingsReason + " " + e.Message, true,
                InfoType.Warning);
        }
    }

    public async Task Close()
    {
        await DiscardModificatons();
        TryCloseAsync(false);
    }
}
