/*
 * Backs a dialog for creating or editing a clinic's laboratory, with its postal code and city. The
 * constructor starts loading the postal codes of the first shared country and, when no laboratory
 * is passed, prepares a new one with an empty id. For editing, LoadLaboratory must run before PLC
 * is set, since the PLC setter writes into SelectedLaboratory. Setting PLC looks the city up
 * through FindCity. Save copies PLC and City into SelectedLaboratory and calls SaveAsync, which
 * inserts or updates by the empty-id rule, and closes the dialog with true only when that
 * succeeded.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Views;
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELRELIA.Translations;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditLaboratoryViewModel : Screen
    {

        /// <summary>
        /// Gives access to the laboratory and region endpoints used for loading, saving and postal
        /// code lookups.
        /// </summary>
        public EndpointFactory _endpointFactory;
        Clinic _clinic;
        Laboratory _selectedLaboratory;
        /// <summary>
        /// Bound copies of the laboratory's postal code and city; Save writes them back into
        /// SelectedLaboratory before saving.
        /// </summary>
        string _plc;
        string _city;
        List<PostalCode> _postalCodes;
        bool _isDarkMode;

        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        public Laboratory SelectedLaboratory
        {
            get { return _selectedLaboratory; }
            set
            {
                _selectedLaboratory = value;
                NotifyOfPropertyChange(() => SelectedLaboratory);
            }
        }

        public string PLC
        {
            get { return _plc; }
            set
            {
                _plc = value;
                SelectedLaboratory.PLC = value;
                // FindCity contains no await, so it runs to completion inside this setter,
                // including any modal city picker it opens, before the change is announced.
                FindCity();

                NotifyOfPropertyChange(() => PLC);
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                NotifyOfPropertyChange(() => City);
            }
        }

        public List<PostalCode> PostalCodes
        {
            get { return _postalCodes; }
            set
            {
                _postalCodes = value;
                NotifyOfPropertyChange(() => PostalCodes);
            }
        }

        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public AddEditLaboratoryViewModel(EndpointFactory endpointFactory, Clinic clinic, Laboratory laboratory)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;

            // Not awaited, so PostalCodes stays unset until the request completes, and FindCity
            // reads it.
            UpdatePostalCodes();

            if (laboratory == null)
            {
                // An empty id marks the record as new, which makes SaveAsync insert rather than
                // update.
                SelectedLaboratory = new Laboratory();
                SelectedLaboratory.IdLaboratory = "";
                SelectedLaboratory.IdCompany = Clinic.IdCompany;
            }
        }

        public async Task LoadLaboratory(Laboratory laboratory)
        {
            try
            {
                // Replaces the passed instance with the server copy, so later edits go to that
                // copy.
                SelectedLaboratory = await _endpointFactory.LaboratoryEndpoint.GetLaboratoryById(laboratory.IdLaboratory);
                // Setting PLC runs FindCity, which may set City or open a picker; City is assigned
                // afterwards, so the stored city wins, e.g. a stored city stays even when the code
                // matches a single other city.
                PLC = SelectedLaboratory.PLC;
                City = SelectedLaboratory.City;
            }
            catch (Exception e)
            {
                Common.ExceptionHelper.ErrorHandling(e, "Error on loading Laboratory");
            }
        }

        public void Close()
        {
            TryCloseAsync(false);
        }
        /// <summary>
        /// Disables the pressed button so a double click cannot save twice; the button is enabled
        /// again when SaveAsync fails, since only a successful save closes the dialog.
        /// </summary>
        public async Task Save(object src)
        {
            try
            {
                (src as System.Windows.Controls.Button).IsEnabled = false;

                SelectedLaboratory.PLC = PLC;
                SelectedLaboratory.City = City;

                // SaveAsync handles its own errors and reports them through _saveFailed, so
                // failure is checked here rather than caught.
                await SaveAsync();
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as System.Windows.Controls.Button).IsEnabled = true;
            }
            catch (Exception e)
            {
                Common.ExceptionHelper.ErrorHandling(e, "Error on saving Laboratory");
            }
        }

        private bool _saveFailed;

        /// <summary>
        /// Chooses insert or update by the empty-id rule; errors are shown here and not rethrown,
        /// so Save keeps the dialog open after a failed save.
        /// </summary>
        public async Task SaveAsync()
        {
            _saveFailed = false;
            try
            {
                if (SelectedLaboratory.IdLaboratory == "")
                {
                    await _endpointFactory.LaboratoryEndpoint.InsertLaboratory(SelectedLaboratory);
                    Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.laboratorySaved, true, Common.InfoType.Success);
                }
                else
                {
                    await _endpointFactory.LaboratoryEndpoint.UpdateLaboratory(SelectedLaboratory);
                    Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.laboratoryUpdated, true, Common.InfoType.Success);
                }
            }
            catch (Exception e)
            {
                _saveFailed = true;
                Common.ExceptionHelper.ErrorHandling(e, "Error on saving Laboratory");
            }
        }

        public async Task OpenSelectPLCVIew()
        {
            // Fetches a fresh list for the first entry of SharedData.Countries instead of using
            // PostalCodes.
            List<PostalCode> plcForCountry = await _endpointFactory.RegionEndpoint.GetPLCForCountry(SharedData.Countries.FirstOrDefault().IdCountry);

            SelectPLCView view = new SelectPLCView();
            SelectPLCViewModel viewModel = new SelectPLCViewModel(plcForCountry);
            Caliburn.Micro.ViewModelBinder.Bind(viewModel, view, null);

            // ShowDialog blocks until the picker closes; only an accepted dialog with a chosen
            // entry changes anything.
            bool? retult = view.ShowDialog();

            if (retult == true && viewModel.PLC != null)
            {
                SelectedLaboratory.PLC = viewModel.PLC.PLC;
                // The PLC setter also runs FindCity, so a code shared by several cities opens the
                // city picker too; City is assigned last, so the entry chosen here decides it.
                PLC = viewModel.PLC.PLC;
                SelectedLaboratory.City = viewModel.PLC.City;
                City = viewModel.PLC.City;
            }
        }

        public async Task UpdatePostalCodes()
        {
            PostalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(SharedData.Countries.FirstOrDefault().IdCountry);
        }

        /// <summary>
        /// Exactly one match fills City; several let the user pick one; no match changes nothing.
        /// </summary>
        public async Task FindCity()
        {
            // Matches by exact string equality with PLC; e.g. two entries with the typed code give
            // a count of 2 and open the picker.
            List<PostalCode> postalCodes = PostalCodes.Where(p => p.PLC == PLC).ToList();

            if (postalCodes.Count() == 1)
            {
                City = postalCodes.First().City;
            }
            else if (postalCodes.Count() > 1)
            {
                // IsDarkMode is true only while the picker is open and is reset whatever the
                // dialog returns.
                IsDarkMode = true;
                PLCView view = new PLCView();
                PLCViewModel viewModel = new PLCViewModel(postalCodes);
                Caliburn.Micro.ViewModelBinder.Bind(viewModel, view, null);

                bool? retult = view.ShowDialog();

                if (retult == true && viewModel.PLC != null)
                {
                    City = viewModel.PLC.City;
                }
                IsDarkMode = false;
            }
        }
    }
}
