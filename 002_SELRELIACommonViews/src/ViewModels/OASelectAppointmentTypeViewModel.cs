/*
 * Shows the appointment types a given practitioner has at one clinic that are active but not yet
 * offered for online booking, and lets the user pick one. The constructor stores the endpoint
 * factory and the passed Employee_Clinic, then starts the load, which reads the employee and
 * clinic IDs from SelectedPractitioner. A double-click on a data row or the add button closes the
 * screen with true, and Close closes it with false. The caller then reads
 * SelectedPractitionerClinicAppointmentType.
 */
using Caliburn.Micro;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;

namespace SELRELIA.CommonViews.ViewModels;

public class OASelectAppointmentTypeViewModel : Screen
{
    public EndpointFactory _endpointFactory;

    private BindableCollection<Practitioner_ClinicAppointmentType> _practitionerClinicAppointmentTypes;
    public BindableCollection<Practitioner_ClinicAppointmentType> PractitionerClinicAppointmentTypes
    {
        get { return _practitionerClinicAppointmentTypes; }
        set
        {
            _practitionerClinicAppointmentTypes = value;
            NotifyOfPropertyChange(() => PractitionerClinicAppointmentTypes);
        }
    }

    private Practitioner_ClinicAppointmentType _practitionerClinicAppointmentType;
    public Practitioner_ClinicAppointmentType SelectedPractitionerClinicAppointmentType
    {
        get { return _practitionerClinicAppointmentType; }
        // A non-null value latches IsAppTypeSelected to true, and a later null leaves it true, so
        // the flag only records that a choice has been made at some point.
        set
        {
            _practitionerClinicAppointmentType = value;
            if (value != null && !IsAppTypeSelected)
            {
                IsAppTypeSelected = true;
            }
            NotifyOfPropertyChange(() => SelectedPractitionerClinicAppointmentType);
        }
    }

    private Employee_Clinic _selectedPractitioner;
    public Employee_Clinic SelectedPractitioner
    {
        get { return _selectedPractitioner; }
        set
        {
            _selectedPractitioner = value;
            NotifyOfPropertyChange(() => SelectedPractitioner);
        }
    }

    /// <summary>
    /// Set only by the SelectedPractitionerClinicAppointmentType setter, and nothing in this class
    /// resets it to false.
    /// </summary>
    private bool _isAppTypeSelected;
    public bool IsAppTypeSelected
    {
        get { return _isAppTypeSelected; }
        set
        {
            _isAppTypeSelected = value;
            NotifyOfPropertyChange(() => IsAppTypeSelected);
        }
    }

    public OASelectAppointmentTypeViewModel(EndpointFactory endpointFactory, Employee_Clinic pract)
    {
        _endpointFactory = endpointFactory;
        SelectedPractitioner = pract;
        // The returned task is not awaited, so the constructor returns before the list exists, and
        // PractitionerClinicAppointmentTypes stays null until the fetch completes.
        LoadPractitionerClinicAppointmentTypes();
    }

    public async Task LoadPractitionerClinicAppointmentTypes()
    {
        var allPractitionerClinicAppointmentsTypes = await _endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(SelectedPractitioner.IdEmployee, SelectedPractitioner.IdClinic);

        // Keeps only types with IsAvailableOA false and IsActive true, sorted by the linked type's
        // Name; for example, an active type already offered online, or an inactive one, is
        // dropped.
        PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>(allPractitionerClinicAppointmentsTypes.Where(p => p.IsAvailableOA == false && p.IsActive == true).OrderBy(p => p.ClinicAppointmentType.Name));
    }

    public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
    {
        // Only a double-click whose target resolves to a DataGridRow bound to a
        // Practitioner_ClinicAppointmentType selects that row and closes; a click elsewhere keeps
        // the screen open.
        if (GetHitElement.GetTargetElement(e) is DataGridRow row &&
            row.DataContext is Practitioner_ClinicAppointmentType selectedPractitionerClinicAppointmentType)
        {
            SelectedPractitionerClinicAppointmentType = selectedPractitionerClinicAppointmentType;
            TryCloseAsync(true);
        }
    }

    /// <summary>
    /// Closes with true without touching the selection, so the result is whatever
    /// SelectedPractitionerClinicAppointmentType currently holds, which may be null.
    /// </summary>
    public void AddButtonClick(object sender, EventArgs args) => TryCloseAsync(true);

    public void Close() => TryCloseAsync(false);
}
