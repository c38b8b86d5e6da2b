/*
 * Lists the practitioners contracted at one clinic who are not yet active for online booking and
 * lets the user pick one. The constructor stores the factory and the clinic, creates an empty
 * SelectedPractitioners, and starts the load. The load filters the clinic's contracts against
 * SharedData.ActivePractitioners and sorts them by name, and any error goes to ExceptionHelper. A
 * double-click on a row or the add button closes the screen with true, Close closes it with false,
 * and the caller reads SelectedPractitioner.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;

namespace SELRELIA.CommonViews.ViewModels;

public class OASelectPractitionerViewModel : Screen
{
    public EndpointFactory _endpointFactory;

    private BindableCollection<Employee_Clinic> _practitioners;
    public BindableCollection<Employee_Clinic> Practitioners
    {
        get { return _practitioners; }
        set
        {
            _practitioners = value;
            NotifyOfPropertyChange(() => Practitioners);
        }
    }

    private BindableCollection<Employee_Clinic> _selectedPractitioners;
    /// <summary>
    /// Created empty in the constructor; nothing in this class adds to it.
    /// </summary>
    public BindableCollection<Employee_Clinic> SelectedPractitioners
    {
        get { return _selectedPractitioners; }
        set
        {
            _selectedPractitioners = value;
            NotifyOfPropertyChange(() => SelectedPractitioners);
        }
    }

    private Employee_Clinic _selectedPractitioner;
    public Employee_Clinic SelectedPractitioner
    {
        get { return _selectedPractitioner; }
        // A non-null value latches IsPractitionerSelected to true, and clearing the selection
        // later does not reset it.
        set
        {
            _selectedPractitioner = value;
            if (value != null && !IsPractitionerSelected)
            {
                IsPractitionerSelected = true;
            }
            NotifyOfPropertyChange(() => SelectedPractitioner);
        }
    }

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

    private bool _isPractitionerSelected;
    public bool IsPractitionerSelected
    {
        get { return _isPractitionerSelected; }
        set
        {
            _isPractitionerSelected = value;
            NotifyOfPropertyChange(() => IsPractitionerSelected);
        }
    }

    public OASelectPractitionerViewModel(EndpointFactory endpointFactory, Clinic clinic)
    {
        _endpointFactory = endpointFactory;
        Clinic = clinic;
        SelectedPractitioners = new BindableCollection<Employee_Clinic>();

        // Not awaited, so Practitioners is null until the fetch finishes. Clinic is assigned
        // before this call because the load reads Clinic.IdClinic.
        LoadPractitioners();
    }

    public async Task LoadPractitioners()
    {
        try
        {
            var practitionerClinic = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(Clinic.IdClinic);

            // Keeps contracts with IsOAActive false that are either active now or start in the
            // future with no end date, or with an end date after now and not before the start (&&
            // binds before ||). For example, a contract starting tomorrow and ending next week is
            // kept, while one starting tomorrow and ending yesterday is dropped. Its employee must
            // also appear in SharedData.ActivePractitioners.
            Practitioners = new BindableCollection<Employee_Clinic>(practitionerClinic
                .Where(p => p.IsOAActive == false)
                .Where(p =>
                    p.IsActive == true || 
                    (p.ActiveFrom.HasValue && p.ActiveFrom.Value > DateTime.Now && (!p.NotActiveFrom.HasValue || p.NotActiveFrom > DateTime.Now && p.NotActiveFrom >= p.ActiveFrom.Value))
                ).Where(p => SharedData.ActivePractitioners.Any(a => a.IdEmployee == p.IdEmployee))
                .OrderBy(p => p.PractitionerName));
        }
        catch (Exception ex)
        {
            // Failures in the fetch or the filtering are reported here, and Practitioners keeps
            // its previous value.
            ExceptionHelper.ErrorHandling(ex, "Load settings fault");
        }
    }

    public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
    {
        // Only a DataGridRow bound to an Employee_Clinic counts; a double-click on anything else
        // leaves the screen open.
        if (GetHitElement.GetTargetElement(e) is DataGridRow row &&
            row.DataContext is Employee_Clinic selectedPractitioner)
        {
            SelectedPractitioner = selectedPractitioner;
            TryCloseAsync(true);
        }
    }

    /// <summary>
    /// Closes with true using whatever SelectedPractitioner holds, which may be null.
    /// </summary>
    public void AddButtonClick(object sender, EventArgs args) => TryCloseAsync(true);

    public void Close() => TryCloseAsync(false);
}
