/*
 * Drives a login dialog that switches the shared session into advance mode. The user picks an
 * employee, preselected from the last saved user, and enters a numeric security code in a
 * PasswordBox that the command passes in. When the endpoint accepts the code, the employee's
 * clinic privileges set the shared admin and base-table flags. The short name is then saved as
 * last user and the dialog closes with a true result; otherwise ErrorMessage reports the failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Threading.Tasks;
using System.Windows.Automation.Provider;
using Caliburn.Micro;

using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.CommonViews.Common;
using System.Linq;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews;

namespace SELRELIA.ViewModels
{
    public class GoToAdvanceModeViewModel :Screen
    {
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

        private BindableCollection<Employee> _employees;

        public BindableCollection<Employee> Employees
        {
            get { return _employees; }
            set
            {
                _employees = value;
                NotifyOfPropertyChange(() => Employees);
            }
        }

        private Employee _selectedEmployees;

        public Employee SelectedEmployees
        {
            get { return _selectedEmployees; }
            set
            {
                _selectedEmployees = value;
                NotifyOfPropertyChange(() => SelectedEmployees);
            }
        }

        private string _securityCode;

        public string SecurityCode
        {
            get { return _securityCode; }
            set
            {
                _securityCode = value;
                NotifyOfPropertyChange(() => SecurityCode);
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Fields are set directly because no view is bound yet; CheckSettings then sets the
        /// selection through the notifying property.
        /// </summary>
        public GoToAdvanceModeViewModel(EndpointFactory endpointFactory, Clinic clinic, BindableCollection<Employee> employees)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _employees = employees;
            CheckSettings();
           
        }

        public void CheckSettings()
        {
            try
            {
                // Picks the employee whose ShortName equals the saved last user. With no match,
                // FirstOrDefault leaves SelectedEmployees null and the user must choose.
                if (!string.IsNullOrEmpty(ClientSettingsManager.ClientSettings.LastUser))
                {
                    SelectedEmployees = Employees.FirstOrDefault(x => x.ShortName == ClientSettingsManager.ClientSettings.LastUser);
                }
            }
            catch (Exception ex)
            {
                // A failure reading settings is shown, and construction goes on without a
                // preselected employee.
                ExceptionHelper.ShowErrorView(ex);
                return;
            }

        }
        public void Close()
        {
            TryCloseAsync(false);
        }

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get
            {
                // Created once, on first read. CanExecute is always true, so all checks happen
                // inside Login. The command parameter must be the PasswordBox, because Login reads
                // its Password itself.
                return _clickCommand ?? (_clickCommand = new RelayCommand(async (o) => { await Login(o); }, (o) =>
                {
                    return true;
                }));
            }
        }

        public async Task Login(object parameter)
        {
            try
            {
                int securityCode;
                // A code that is not a whole number, such as "12a" or an empty box, fails parsing
                // and shows the same message as a wrong code, without calling the server.
                if (int.TryParse((parameter as PasswordBox).Password, out securityCode))
                {
                    // With no employee selected, nothing happens and no message is set.
                    if (SelectedEmployees != null)
                    {
                        if (await _endpointFactory.PractitionerEndpoint.CheckSecurityCode(SelectedEmployees.IdEmployee, securityCode))
                        {
                            SharedData.SetAdvanceMode(SelectedEmployees);

                            foreach (var item in
                            await _endpointFactory.EmployeePrivilegeEndpoint.GetByClinicAndPractitioner(Clinic.IdClinic, SelectedEmployees.IdEmployee))
                            {
                                // Privilege names are matched exactly. These flags are only set to
                                // true here, so a user without the privilege leaves them as they
                                // were.
                                if (item.PrivilegeName == "Clinic Administrator")
                                {
                                    SharedData.SetIsAdmin(true);
                                }

                                if (item.PrivilegeName == "Base Tabels")
                                {
                                    SharedData.SetAllowedBaseTabels(true);
                                }
                            }

                            // The last user is saved only after a successful check, so failed
                            // attempts don't change the preselection.
                            ClientSettingsManager.ClientSettings.LastUser = SelectedEmployees.ShortName;
                            ClientSettingsManager.SaveSettings();

                            TryCloseAsync(true);
                        }
                        else
                        {
                            ErrorMessage = "Incorrect Security Code";
                        }
                    }
                }
                else
                {
                    ErrorMessage = "Incorrect Security Code";
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a parameter that is not a PasswordBox, ends in
                // this generic message and leaves the dialog open.
                ErrorMessage = "Error, please contact administrator!";
            }
        }
    }
}
