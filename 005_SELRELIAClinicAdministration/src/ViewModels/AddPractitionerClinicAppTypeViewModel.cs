/*
 * Backs a dialog for a practitioner's clinic appointment types, which either edits one type or
 * copies types onto the practitioner in bulk. The constructor derives Visible and Disable from
 * whether actionText is "Edit". It fills a Practitioner_ClinicAppointmentType link record from the
 * given appointment type, then starts LoadItems without awaiting it. LoadItems fetches the
 * company's clinics and the practitioner, preselects the clinic and duration, and builds the
 * duration choices. Save writes the link only in edit mode. CopyFromClinic and CopyFromGroup hand
 * the practitioner and clinic ids to the endpoint, and close the dialog with true once they get
 * past their selection checks.
 */
using Caliburn.Micro;
using ColourManager;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    public class AddPractitionerClinicAppTypeViewModel : Screen
    {
        #region Fields

        /// <summary>
        /// Kept for Save and the copy methods, which run long after construction.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private User _currentUser;

        /// <summary>
        /// These are the choices for SelectedDuration. LoadItems fills them as 0, 15, 30 and so on
        /// up to 120.
        /// </summary>
        private BindableCollection<int> _durations;
        private int _selectedDuration;
        private BindableCollection<AppointmentTypeGroup> _appointmentTypeGroups;
        private AppointmentTypeGroup _selectedAppointmentTypeGroups;
        private ClinicAppointmentType _clinicAppointmentType;
        private Practitioner_ClinicAppointmentType _practitionerClinicAppointmentType;
        private BindableCollection<Clinic> _clinics;
        private Clinic _selectedClinic;
        /// <summary>
        /// A hex colour string with a leading "#". It is set only when the appointment type has a
        /// colour and stays null otherwise.
        /// </summary>
        private string _contractColour;
        private string _actionText;
        private Employee _selectePractitioner;
        /// <summary>
        /// Set once in the constructor as opposites: Visible is true and Disable false only when
        /// actionText is "Edit".
        /// </summary>
        private bool _visible;
        private bool _disable;

        #endregion Fields

        #region Properties

        public BindableCollection<int> Durations
        {
            get
            {
                return _durations;
            }
            set
            {
                _durations = value;
                NotifyOfPropertyChange(() => Durations);
            }
        }

        public int SelectedDuration
        {
            get
            {
                return _selectedDuration;
            }
            set
            {
                _selectedDuration = value;
                NotifyOfPropertyChange(() => SelectedDuration);
            }
        }

        public BindableCollection<AppointmentTypeGroup> AppointmentTypeGroups
        {
            get
            {
                return _appointmentTypeGroups;
            }
            set
            {
                _appointmentTypeGroups = value;
                NotifyOfPropertyChange(() => AppointmentTypeGroups);
            }
        }

        public AppointmentTypeGroup SelectedAppointmentTypeGroups
        {
            get
            {
                return _selectedAppointmentTypeGroups;
            }
            set
            {
                _selectedAppointmentTypeGroups = value;
                NotifyOfPropertyChange(() => SelectedAppointmentTypeGroups);
            }
        }

        public ClinicAppointmentType SelectedClinicAppointmentType
        {
            get
            {
                return _clinicAppointmentType;
            }
            set
            {
                _clinicAppointmentType = value;
                NotifyOfPropertyChange(() => SelectedClinicAppointmentType);
            }
        }

        public Practitioner_ClinicAppointmentType SelectedPractitionerClinicAppointmentType
        {
            get
            {
                return _practitionerClinicAppointmentType;
            }
            set
            {
                _practitionerClinicAppointmentType = value;
                NotifyOfPropertyChange(() => SelectedPractitionerClinicAppointmentType);
            }
        }

        public BindableCollection<Clinic> Clinics
        {
            get
            {
                return _clinics;
            }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        public Clinic SelectedClinic
        {
            get
            {
                return _selectedClinic;
            }
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        public string ContractColour
        {
            get
            {
                return _contractColour;
            }
            set
            {
                _contractColour = value;
                NotifyOfPropertyChange(() => ContractColour);
            }
        }

        public string ActionText
        {
            get
            {
                return _actionText;
            }
            set
            {
                _actionText = value;
                NotifyOfPropertyChange(() => ActionText);
            }
        }

        public Employee SelectedPractitioner
        {
            get
            {
                return _selectePractitioner;
            }
            set
            {
                _selectePractitioner = value;
                NotifyOfPropertyChange(() => SelectedPractitioner);
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                NotifyOfPropertyChange(() => Visible);
            }
        }

        public bool Disable
        {
            get
            {
                return _disable;
            }
            set
            {
                _disable = value;
                NotifyOfPropertyChange(() => Disable);
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// actionText is compared to "Edit" with case-sensitive string equality, so "edit" selects
        /// the non-edit mode here and in Save. IdEmployee is used both to load the practitioner and
        /// to fill the link record.
        /// </summary>
        public AddPractitionerClinicAppTypeViewModel(
            User curentUser,
            EndpointFactory endpointFactory,
            ClinicAppointmentType clinicAppointmentType,
            string actionText,
            string IdEmployee)
        {
            _endpointFactory = endpointFactory;
            _currentUser = curentUser;
            ActionText = actionText;
            if (actionText == "Edit")
            {
                Visible = true;
                Disable = false;
            }
            else
            {
                Visible = false;
                Disable = true;
            }

            // A new link record is created on every construction. For an existing appointment type
            // it receives the clinic, employee and type ids below; otherwise its ids stay unset.
            SelectedPractitionerClinicAppointmentType = new Practitioner_ClinicAppointmentType();
            // Not awaited, so the code below can run before the clinics, the practitioner and the
            // durations are loaded.
            LoadItems(_currentUser, _endpointFactory, clinicAppointmentType, IdEmployee);

            if (clinicAppointmentType != null)
            {
                SelectedClinicAppointmentType = clinicAppointmentType;
                // Colour is only set when the appointment type has one. The colour is shown as "#"
                // plus the hex string from RGBManager.
                if (SelectedClinicAppointmentType.Colour.HasValue)
                    ContractColour = "#" + RGBManager.IntToHexString(SelectedClinicAppointmentType.Colour.Value);
                // These three ids identify the link that Save updates: the appointment type's
                // clinic and id, plus the practitioner id passed in.
                SelectedPractitionerClinicAppointmentType.IdClinic = clinicAppointmentType.IdClinic;
                SelectedPractitionerClinicAppointmentType.IdEmployee = IdEmployee;
                SelectedPractitionerClinicAppointmentType.IdClinicAppointmentType = clinicAppointmentType.IdClinicAppointmentType;
            }
            else
            {
                // With no appointment type, an empty one is bound instead, so
                // SelectedClinicAppointmentType is not null after construction.
                SelectedClinicAppointmentType = new ClinicAppointmentType();
            }
        }

        #endregion Constructors

        #region Task

        /// <summary>
        /// The steps run in order inside one try, so a failure at any await shows the error view
        /// and skips every later step. Durations is created first, so after such a failure it stays
        /// an empty collection rather than null.
        /// </summary>
        public async Task LoadItems(User currentUser, EndpointFactory endpointFactory, ClinicAppointmentType clinicAppointmentType, string IdEmployee)
        {
            try
            {
                Durations = new BindableCollection<int>();
                var c = await endpointFactory.CompanyEndpoint.GetClinicsByCompany(currentUser.IdCompany);
                Clinics = new BindableCollection<Clinic>(c);

                // The copy methods read IdEmployee from this. If the call fails,
                // SelectedPractitioner stays null.
                SelectedPractitioner = await endpointFactory.PractitionerEndpoint.GetPractitionerById(IdEmployee);

                if (clinicAppointmentType != null)
                {
                    var ids = clinicAppointmentType.IdClinic;
                    // FirstOrDefault gives null when the appointment type's clinic is not among
                    // the company's clinics.
                    SelectedClinic = Clinics.Where(x => x.IdClinic == ids).FirstOrDefault();
                }

                AppointmentTypeGroups = null;
                // i takes 0, 15, 30 and so on up to 120, which is nine values, because 135 fails i
                // < 125.
                for (int i = 0; i < 125; i += 15)
                {
                    Durations.Add(i);
                }

                if (clinicAppointmentType != null)
                {
                    // This is set after Durations is filled. A stored duration off the 15-step
                    // grid, such as 50, has no matching entry in the list.
                    SelectedDuration = clinicAppointmentType.Duration;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        #endregion Task

        #region Methods

        /// <summary>
        /// Only "Edit" mode sends anything. In any other mode Save just closes the dialog with
        /// true.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                if (ActionText == "Edit")
                {
                    // The chosen duration goes both onto the link record sent to the server and
                    // onto the displayed appointment type. IsActive is copied from the appointment
                    // type onto the link.
                    SelectedPractitionerClinicAppointmentType.Duration = SelectedDuration;
                    SelectedPractitionerClinicAppointmentType.IsActive = SelectedClinicAppointmentType.IsActive;
                    SelectedClinicAppointmentType.Duration = SelectedDuration;
                    await _endpointFactory.PractitionerClinicAppTypeEndPoint.UpdatePractitionerClinicAppType(SelectedPractitionerClinicAppointmentType);
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }

            // This is outside the try, so the dialog closes with true even when the update failed.
            TryCloseAsync(true);
        }

        public async Task CopyFromClinic(object sender, EventArgs args)
        {
            try
            {
                // Returning here, inside the try, also skips TryCloseAsync, so the dialog stays
                // open when no clinic is chosen.
                if (SelectedClinic == null) return;

                // Sends the practitioner's id and the chosen clinic's id. If SelectedPractitioner
                // failed to load, reading IdEmployee throws, and the error view is shown before
                // the dialog closes.
                await _endpointFactory.ClinicAppointmentTypeEndpoint.AddAllClinicAppTypesToPractitioner(
                   SelectedPractitioner.IdEmployee,
                   SelectedClinic.IdClinic);
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
            TryCloseAsync(true);
        }

        public async Task CopyFromGroup(object sender, EventArgs args)
        {
            try
            {
                // Both a clinic and a group are required. If either is missing, the method returns
                // early and the dialog stays open.
                if (SelectedClinic == null || SelectedAppointmentTypeGroups == null) return;
                await _endpointFactory.ClinicAppointmentTypeEndpoint.AddClinicAppTypesGroupToPractitioner(
                    SelectedPractitioner.IdEmployee,
                    SelectedClinic.IdClinic,
                    SelectedAppointmentTypeGroups.IdAppointmentTypeGroup);
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }

            TryCloseAsync(true);
        }

        /// <summary>
        /// Closes with false and takes no event arguments, unlike the Close methods in the employee
        /// and room dialogs.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }

        #endregion Methods
    }
}
