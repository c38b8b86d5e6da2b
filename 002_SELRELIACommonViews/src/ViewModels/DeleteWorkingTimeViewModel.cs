/*
 * Lets the user choose how much of a practitioner's working time to delete, then sends the
 * matching delete call. The constructor stores the selected working-time entry and seeds two date
 * ranges from its date, and the view binds the five option flags and the date pickers. Save checks
 * the flags in a fixed order. The single-entry option calls a delete-by-id endpoint. Every other
 * option fills one request object, attaches the header and the practitioner-clinic contract
 * fetched from the endpoints, and sends it to the repeating-delete endpoint. On success the dialog
 * closes with true; if a call throws, the error is shown and the dialog stays open.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    public class DeleteWorkingTimeViewModel : Screen
    {
        public PractitionerWorkingTime practitionerWorkingTime { get; set; }
        /// <summary>
        /// Starting true makes deleting only the selected entry the default choice; the other four
        /// flags start false.
        /// </summary>
        private bool _thisWt = true;
        private bool _thisGrWt;
        private bool _thisGrWtFt;
        private bool _allWt;
        private bool _allWtFt;

        private string IdClinic = "";
        private string IdEmployee = "";

        /// <summary>
        /// Created once in the constructor and filled in by Save, where each option overwrites only
        /// the fields it uses.
        /// </summary>
        private DeleteWorkingTimeRequest deleteWorkingTimeRequest;

        private EndpointFactory _endpointFactory;

        public DeleteWorkingTimeViewModel(EndpointFactory ef, string idClinic, string idEmployee, PractitionerWorkingTime pwt)
        {
            deleteWorkingTimeRequest = new DeleteWorkingTimeRequest();
            practitionerWorkingTime = pwt;
            _endpointFactory = ef;
            IdEmployee = idEmployee;
            IdClinic = idClinic;
            // Both date ranges start at the entry's date and end 30 days later, e.g. an entry on 1
            // March gives 1 March to 31 March.
            SelectedDateFrom = pwt.Date;
            SelectedDateFrom1 = pwt.Date;
            SelectedDateTo = pwt.Date.AddDays(30);
            SelectedDateTo1 = pwt.Date.AddDays(30);

        }

        private DateTime _selectedDateFrom;
        public DateTime SelectedDateFrom
        {
            get { return _selectedDateFrom; }
            set
            {
                _selectedDateFrom = value;
                NotifyOfPropertyChange(() => SelectedDateFrom);
            }
        }

        /// <summary>
        /// This second range feeds the whole-contract-for-period option, while
        /// SelectedDateFrom/SelectedDateTo feed the repeating-group-for-period option.
        /// </summary>
        private DateTime _selectedDateFrom1;
        public DateTime SelectedDateFrom1
        {
            get { return _selectedDateFrom1; }
            set
            {
                _selectedDateFrom1 = value;
                NotifyOfPropertyChange(() => SelectedDateFrom1);
            }
        }

        private DateTime _selectedDateTo;
        public DateTime SelectedDateTo
        {
            get { return _selectedDateTo; }
            set
            {
                _selectedDateTo = value;
                NotifyOfPropertyChange(() => SelectedDateTo);
            }
        }

        private DateTime _selectedDateTo1;
        public DateTime SelectedDateTo1
        {
            get { return _selectedDateTo1; }
            set
            {
                _selectedDateTo1 = value;
                NotifyOfPropertyChange(() => SelectedDateTo1);
            }
        }

        /// <summary>
        /// The flags are not made mutually exclusive here; Save tests ThisWt, ThisGrWt, ThisGrWtFt,
        /// AllWt and AllWtFt in that order and acts on the first one that is true.
        /// </summary>
        public bool ThisWt
        {
            get { return _thisWt; }
            set
            {
                _thisWt = value;
                NotifyOfPropertyChange(() => ThisWt);
            }
        }
        public bool ThisGrWt
        {
            get { return _thisGrWt; }
            set
            {
                _thisGrWt = value;
                NotifyOfPropertyChange(() => ThisGrWt);
            }
        }
        public bool ThisGrWtFt
        {
            get { return _thisGrWtFt; }
            set
            {
                _thisGrWtFt = value;
                NotifyOfPropertyChange(() => ThisGrWtFt);
            }
        }
        public bool AllWt
        {
            get { return _allWt; }
            set
            {
                _allWt = value;
                NotifyOfPropertyChange(() => AllWt);
            }
        }
        public bool AllWtFt
        {
            get { return _allWtFt; }
            set
            {
                _allWtFt = value;
                NotifyOfPropertyChange(() => AllWtFt);
            }
        }

        /// <summary>
        /// Closing with false lets the caller tell a cancel apart from a completed delete.
        /// </summary>
        public void Close(object sender, EventArgs args)
        {
            TryCloseAsync(false);
        }

        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                // Deleting a single entry needs only its id, so no header or contract is fetched
                // on this path.
                if (ThisWt)
                {
                    await _endpointFactory.PractitionerWorkingTimeEndpoint.DeletePractitionerWorkingTimeById(practitionerWorkingTime.IdPractitionerWorkingTime);
                }
                else
                {
                    if (ThisGrWt)
                    {
                        deleteWorkingTimeRequest.DeleteOption = Delete.RepeatingWorkingTime;
                        // Only From is set, so the repeating delete starts at the selected entry's
                        // own date rather than at a picked date.
                        deleteWorkingTimeRequest.From = practitionerWorkingTime.Date;
                    }
                    else if(ThisGrWtFt)
                    {
                        deleteWorkingTimeRequest.DeleteOption = Delete.RepeatingWorkingTimeForPeriod;
                        deleteWorkingTimeRequest.From = SelectedDateFrom;
                        deleteWorkingTimeRequest.To = SelectedDateTo;
                    }
                    else if (AllWt)
                    {
                        // No dates are set, since this option covers the whole contract.
                        deleteWorkingTimeRequest.DeleteOption = Delete.AllForContract;
                    }
                    else if (AllWtFt)
                    {
                        deleteWorkingTimeRequest.DeleteOption = Delete.ForContractForPeriod;
                        deleteWorkingTimeRequest.From = SelectedDateFrom1;
                        deleteWorkingTimeRequest.To = SelectedDateTo1;
                    }
                    // Both lookups complete before the request is sent, and they are attached for
                    // every option except the single-entry one.
                    deleteWorkingTimeRequest.Header = await _endpointFactory.PractitionerWorkingTimeEndpoint.GetHeaderById(practitionerWorkingTime.IdWorkingTimeHeader);
                    deleteWorkingTimeRequest.Contract = await _endpointFactory.PractitionerClinicEndpoint.GetPractitinerClinicById(IdEmployee, IdClinic);
                    await _endpointFactory.PractitionerWorkingTimeEndpoint.DeleteRepeatingWorkingTime(deleteWorkingTimeRequest);
                }
                // Reached only when none of the awaited calls threw; true signals to the caller
                // that the delete went through.
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                // The error is shown to the user and the dialog stays open, so the user can retry
                // or cancel.
                ExceptionHelper.ShowErrorView(ex);
            }
        }
    }
}
