/*
 * Backs a dialog that adds a new clinic or edits an existing one. The constructor keeps the user
 * and endpoint factory, starts LoadItems without awaiting it, and sets NewClinic to the passed
 * clinic or to a fresh one owned by the user's company. LoadItems fetches languages and regions,
 * then preselects the clinic's own region and language. Save copies the selections into NewClinic,
 * then inserts or updates it, linking a newly inserted clinic to the current user.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    public class AddClinicViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        PelleZo.User _currentUser;
        BindableCollection<Region> _regions;
        Region _region;
        BindableCollection<Language> _languages;
        Language _language;
        Clinic _newClinic;
        string _actionText;
        

        public BindableCollection<Region> Regions
        {
            get { return _regions; }
            set
            { _regions = value; NotifyOfPropertyChange(() => Regions); }
        }

        public Region SelectedRegion
        {
            get { return _region; }
            set
            { _region = value; NotifyOfPropertyChange(() => SelectedRegion); }
        }

        public BindableCollection<Language> Languages
        {
            get { return _languages; }
            set
            { _languages = value; NotifyOfPropertyChange(() => Languages); }
        }

        public Language SelectedLanguage
        {
            get { return _language; }
            set
            { _language = value; NotifyOfPropertyChange(() => SelectedLanguage); }
        }

        public Clinic NewClinic
        {
            get { return _newClinic; }
            set
            { _newClinic = value; NotifyOfPropertyChange(() => NewClinic); }
        }
        public string ActionText
        {
            get { return _actionText; }
            set
            { _actionText = value; NotifyOfPropertyChange(() => ActionText); }
        }
       
        public AddClinicViewModel(PelleZo.User currentUser, EndpointFactory endpointFactory, Clinic clinic, string actionText)
        {
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            ActionText = actionText;
            // LoadItems awaits endpoint calls, so it can return at its first await; the lists and
            // selections may be set after the constructor has finished assigning NewClinic.
            LoadItems(_endpointFactory, clinic);
            if (clinic == null)
            {
                NewClinic = new Clinic();
                NewClinic.IdCompany = _currentUser.IdCompany;
            }
            else
            {
                NewClinic = new Clinic();
                NewClinic = clinic;            
            }


        }

        public async Task LoadItems(EndpointFactory endpointFactory,Clinic clinic)
        {
            // Languages are requested for the shared selected clinic's language id, or 2 when that
            // id is null; regions use that shared clinic's IdCompany, not the clinic being edited.
            var langList = await endpointFactory.LanguageEndpoint.GetAllLanguages(SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2));
            Languages = new BindableCollection<Language>(langList);

            var regionsList = await endpointFactory.RegionEndpoint.GetRegionForCountry(SharedData.SelectedClinic.IdCompany);
            Regions = new BindableCollection<Region>(regionsList);

            if (clinic != null)
            {
                // IdRegion takes precedence over the Region code: a clinic with both set is
                // matched by id only. No match leaves SelectedRegion null.
                if (clinic.IdRegion.HasValue || !string.IsNullOrEmpty(clinic.Region))
                {
                    if (clinic.IdRegion.HasValue)
                        SelectedRegion = Regions.Where(x => x.IdRegion == clinic.IdRegion).FirstOrDefault();
                    else
                        SelectedRegion = Regions.Where(x => x.Code == clinic.Region).FirstOrDefault();
                }
                if (clinic.IdLanugage.HasValue)
                {
                    // A language id with no matching entry leaves SelectedLanguage null, and Save
                    // then keeps the clinic's current IdLanugage.
                    var langId = clinic.IdLanugage.GetValueOrDefault(1);
                    SelectedLanguage = Languages.Where(x => x.IdLanguage == langId).FirstOrDefault();
                }          
            }

        }
        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                // Null selections leave the clinic's existing language and region fields
                // unchanged.
                if (SelectedLanguage != null)
                {
                    NewClinic.IdLanugage = SelectedLanguage.IdLanguage;
                }
                if (SelectedRegion != null)
                {
                    NewClinic.IdRegion = SelectedRegion.IdRegion;
                    NewClinic.Region = SelectedRegion.Code;
                }

                // An IdClinic of exactly 11 characters is treated as an existing clinic and
                // updated; any other length inserts a new clinic.
                if (NewClinic.IdClinic.Length != 11)
                {
                    // The clinic returned by the insert supplies the IdClinic for the user-clinic
                    // link, which is not marked as the user's default.
                    var result = await _endpointFactory.ClinicEndpoint.InsertClinic(NewClinic);
                    PelleZo.ApiResponse.User_Clinic user_Clinic = new User_Clinic();
                    user_Clinic.IdAspNetUser = _currentUser.Id;
                    user_Clinic.IdClinic = result.IdClinic;
                    user_Clinic.IsDefault = false;
                    user_Clinic.EntryDate = DateTime.Now;
                    await _endpointFactory.UserClinicEndpoint.InsertUserClinic(user_Clinic);
                }
                else
                {
                    await _endpointFactory.ClinicEndpoint.UpdateClinic(NewClinic);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            // Reached after the catch as well, so the dialog closes with true even when saving
            // failed.
            TryCloseAsync(true);

        }
    }
}
