/*
 * Runs a dialog that adds or edits a clinic's acceptor company. The constructor either builds a
 * new record with an empty id or leaves the record unset for LoadClinicAcceptorCompany to fetch.
 * It also starts loading the postal codes and the acceptor company types. Postal code and city
 * live in their own bound properties: entering a PLC looks up its city in the cached PostalCodes,
 * and OpenSelectPLCVIew offers a pick list instead. Save copies PLC, City and the selected type id
 * into the record, then SaveAsync inserts or updates it depending on whether the id is empty. The
 * dialog closes with true only when SaveAsync has flagged no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System.Windows.Controls;
using PelleZo.ApiRequest;
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditClinicAcceptorCompanyViewModel : Screen
    {
        /// <summary>
        /// Gives the acceptor company and region endpoints used by every load and save below; the
        /// constructor sets it.
        /// </summary>
        public EndpointFactory _endpointFactory;

        private Clinic _clinic;
        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        private AcceptorCompanyType _selectedAcceptorCompanyType;
        public AcceptorCompanyType SelectedAcceptorCompanyType
        {
            get { return _selectedAcceptorCompanyType; }
            set
            {
                _selectedAcceptorCompanyType = value;
                NotifyOfPropertyChange(() => SelectedAcceptorCompanyType);
            }
        }

        private BindableCollection<AcceptorCompanyType> _acceptorCompanyTypes;
        public BindableCollection<AcceptorCompanyType> AcceptorCompanyTypes
        {
            get { return _acceptorCompanyTypes; }
            set
            {
                _acceptorCompanyTypes = value;
                NotifyOfPropertyChange(() => AcceptorCompanyTypes);
                NotifyOfPropertyChange(() => LimitedAcceptorCompanyTypes);
            }
        }

        /// <summary>
        /// Has no field of its own and is rebuilt as a new collection on each read. It holds only
        /// the types whose IsGarant is true, and is empty while the types are not loaded. The
        /// AcceptorCompanyTypes setter raises its change notice so bindings refresh with it.
        /// </summary>
        public BindableCollection<AcceptorCompanyType> LimitedAcceptorCompanyTypes
        {
            get
            {
                if (_acceptorCompanyTypes == null)
                    return new BindableCollection<AcceptorCompanyType>();
                return new BindableCollection<AcceptorCompanyType>(_acceptorCompanyTypes.Where(x => x.IsGarant == true));
            }
        }

        private ClinicAcceptorCompany _selectedClinicAcceptorCompany;

        public ClinicAcceptorCompany SelectedClinicAcceptorCompany
        {
            get { return _selectedClinicAcceptorCompany; }
            set
            {
                _selectedClinicAcceptorCompany = value;
                NotifyOfPropertyChange(() => SelectedClinicAcceptorCompany);
            }
        }

        private string _plc;

        public string PLC
        {
            get { return _plc; }
            set
            {
                _plc = value;
                // Writes through to the record and then runs FindCity, so
                // SelectedClinicAcceptorCompany must be set before PLC is assigned. FindCity
                // contains no await, so any city it picks is set before PLC's own notice is
                // raised.
                SelectedClinicAcceptorCompany.PLC = value;
                FindCity();
                NotifyOfPropertyChange(() => PLC);
            }
        }

        private string _city;

        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                NotifyOfPropertyChange(() => City);
            }
        }

        /// <summary>
        /// Cache filled by UpdatePostalCodes for the first country in SharedData.Countries;
        /// FindCity searches it on each PLC change.
        /// </summary>
        private List<PostalCode> _postalCodes;

        public List<PostalCode> PostalCodes
        {
            get { return _postalCodes; }
            set
            {
                _postalCodes = value;
                NotifyOfPropertyChange(() => PostalCodes);
            }
        }

        private bool _isDarkMode;
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public AddEditClinicAcceptorCompanyViewModel(EndpointFactory endpointFactory, Clinic clinic, ClinicAcceptorCompany clinicAcceptorCompany)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            // Started without awaiting, so the postal code cache fills in after the constructor
            // returns.
            UpdatePostalCodes();
            // A null record means add mode: the empty id makes SaveAsync insert, and the record is
            // tied to this clinic and the first shared country. In edit mode the record stays
            // unset here until LoadClinicAcceptorCompany fetches it.
            if(clinicAcceptorCompany == null)
            {
                SelectedClinicAcceptorCompany = new PelleZo.ApiResponse.ClinicAcceptorCompany();
                SelectedClinicAcceptorCompany.IdClinicAcceptorCompany = "";
                SelectedClinicAcceptorCompany.IdClinic = Clinic.IdClinic;
                SelectedClinicAcceptorCompany.IdCountry = SharedData.Countries.FirstOrDefault().IdCountry;
            }

            // Loads the type list; the passed record, if any, only decides which type is
            // preselected.
            LoadDataAsync(clinicAcceptorCompany);

        }

        public async Task LoadClinicAcceptorCompany(ClinicAcceptorCompany clinicAcceptorCompany)
        {
            // Replaces the passed instance with a copy fetched by its id, then mirrors its PLC and
            // City into the bound properties. Assigning PLC also runs FindCity against the cache.
            SelectedClinicAcceptorCompany = await _endpointFactory.ClinicAcceptorCompanyEndpoint.GetClinicAcceptorCompanyById(clinicAcceptorCompany.IdClinicAcceptorCompany);

            PLC = SelectedClinicAcceptorCompany.PLC;
            City = SelectedClinicAcceptorCompany.City;
        }

        public async Task LoadDataAsync(ClinicAcceptorCompany ClinicAcceptorCompany)
        {
            // The clinic's language id picks the translation, and 2 is passed when the clinic has
            // none.
            var acceptorCompanyTypeDatas = await _endpointFactory.ClinicAcceptorCompanyEndpoint.GetAllAcceptorCompanyTypeTranslated(_clinic.IdLanugage.GetValueOrDefault(2));
            AcceptorCompanyTypes = new BindableCollection<AcceptorCompanyType>(acceptorCompanyTypeDatas);

            // Edit mode preselects the type whose id matches the record, giving null if none
            // matches; add mode takes the first type, or null for an empty list.
            if (ClinicAcceptorCompany != null)
            {
                SelectedAcceptorCompanyType = AcceptorCompanyTypes.FirstOrDefault(x => x.IdAcceptorCompanyType == ClinicAcceptorCompany.IdAcceptorCompanyType);
            }
            else
                SelectedAcceptorCompanyType = AcceptorCompanyTypes.FirstOrDefault();
        }

        public void Close()
        {
            // Closes with a false result; Save is the path that closes with true.
            TryCloseAsync(false);
        }

        private bool _saveFailed;

        /// <summary>
        /// The button is disabled for the whole save and is re-enabled when SaveAsync fails. A src that
        /// is not a Button throws, and the catch below handles it.
        /// </summary>
        public async Task Save(object src)
        {
            try
            {
                (src as Button).IsEnabled = false;
                // Only PLC writes through to the record on change, so PLC, City and the type are
                // all copied here before saving. A null SelectedAcceptorCompanyType throws and
                // ends in the catch below.
                SelectedClinicAcceptorCompany.PLC = PLC;
                SelectedClinicAcceptorCompany.City = City;
                SelectedClinicAcceptorCompany.IdAcceptorCompanyType = SelectedAcceptorCompanyType.IdAcceptorCompanyType;
                await SaveAsync();
                // The dialog stays open when SaveAsync has caught and reported an error itself.
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as Button).IsEnabled = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on saving Garantor");
            }
        }

        public async Task SaveAsync()
        {
            // Reset on each call so a failure from an earlier attempt does not keep the dialog
            // open after a retry succeeds.
            _saveFailed = false;
            try
            {
                // An empty id, as the constructor sets for a new record, means insert and stamps
                // EntryDate with local time. Any other id updates the existing record.
                if (SelectedClinicAcceptorCompany.IdClinicAcceptorCompany == "")
                {
                    SelectedClinicAcceptorCompany.EntryDate = DateTime.Now;
                    await _endpointFactory.ClinicAcceptorCompanyEndpoint.InsertClinicAcceptorCompany(SelectedClinicAcceptorCompany);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.garantorSavedSuccessfully, true, InfoType.Success);
                }
                else
                {
                    await _endpointFactory.ClinicAcceptorCompanyEndpoint.UpdateClinicAcceptorCompany(SelectedClinicAcceptorCompany);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.garantorUpdatedSuccessfully, true, InfoType.Success);
                }
            }
            catch (Exception ex)
            {
                // Reported and only flagged, not rethrown, so Save reads _saveFailed to decide
                // whether to close.
                _saveFailed = true;
                ExceptionHelper.ErrorHandling(ex, "Error on saving Garantor");
            }
        }

        public async Task OpenSelectPLCVIew()
        {
            // Fetches the codes again for the first shared country rather than reading the
            // PostalCodes cache.
            List<PostalCode> postalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(SharedData.Countries.FirstOrDefault().IdCountry);

            SelectPLCView view = new SelectPLCView();
            SelectPLCViewModel viewModel = new SelectPLCViewModel(postalCodes);

            ViewModelBinder.Bind(viewModel, view, null);

            // ShowDialog blocks until the pick list closes; nothing changes unless it returns true
            // with a code selected.
            if (view.ShowDialog() == true)
            {
                if (viewModel.PLC != null)
                {
                    SelectedClinicAcceptorCompany.PLC = viewModel.PLC.PLC;
                    // Setting PLC also runs FindCity, which can open the PLCView chooser when
                    // several codes share this PLC. City is assigned afterwards from this pick, so
                    // that value is the one kept.
                    PLC = viewModel.PLC.PLC;
                    SelectedClinicAcceptorCompany.City = viewModel.PLC.City;
                    City = viewModel.PLC.City;
                }
            }
        }

        public async Task UpdatePostalCodes()
        {
            PostalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(SharedData.Countries.FirstOrDefault().IdCountry);
        }

        public async Task FindCity()
        {
            // Matches PLC exactly. Example: one match sets City directly. Two matches open the
            // PLCView chooser listing just those two. Zero matches leave City as it was.
            List<PostalCode> pLCs = PostalCodes.Where(p => p.PLC == PLC).ToList();
            if (pLCs.Count() == 1)
            {
                City = pLCs.First().City;
            }
            else if (pLCs.Count() > 1)
            {
                PLCView view = new PLCView();
                PLCViewModel viewModel = new PLCViewModel(pLCs);

                ViewModelBinder.Bind(viewModel, view, null);

                if (view.ShowDialog() == true)
                {
                    if (viewModel.PLC != null)
                    {
                        City = viewModel.PLC.City;
                    }
                }
            }
        }


    }
}
