/*
 * Lets a user view and edit which privileges a practitioner's active contract grants at one clinic
 * of the current user's company. Construction loads the company's clinics and preselects the one
 * matching SharedData.SelectedClinic; RefreshContracts then fills Practitioners and the active
 * Contracts for SelectedClinic and selects the first contract. RefreshPrivileges loads the full
 * privilege list and sets each item's Active flag from the contract's stored EmployeePrivileges.
 * Save compares those flags with EmployeePrivileges, deletes or inserts rows, and reloads
 * EmployeePrivileges, so it needs RefreshPrivileges to have run first for the same
 * _selectedContract.
 */
using Caliburn.Micro;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    /// <summary>
    /// PrivilegeViewModel
    /// </summary>
    public class PrivilegeViewModel : Screen
    {
        /// <summary>
        /// Every server call in this class goes through this factory's endpoints.
        /// </summary>
        public EndpointFactory _endpointFactory;

        private User _currentUser;
        public User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                _currentUser = value;
                NotifyOfPropertyChange(() => CurrentUser);
            }
        }
        private BindableCollection<Privilege> _privileges;
        public BindableCollection<Privilege> Privileges
        {
            get { return _privileges; }
            set
            {
                _privileges = value;
                NotifyOfPropertyChange(() => Privileges);
            }
        }
        private BindableCollection<EmployeePrivilege> _employeePrivileges;
        public BindableCollection<EmployeePrivilege> EmployeePrivileges
        {
            get { return _employeePrivileges; }
            set
            {
                _employeePrivileges = value;
                NotifyOfPropertyChange(() => EmployeePrivileges);
            }
        }
        private BindableCollection<Clinic> _clinics;
        public BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }
        private Clinic _selectedClinic;
        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set
            {
                _selectedClinic = value;

                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }
        private BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }
        private Employee_Clinic _selectedContract;
        public Employee_Clinic SelectedContract
        {
            get { return _selectedContract; }
            set
            {
                _selectedContract = value;
                NotifyOfPropertyChange(() => SelectedContract);
            }
        }
        private BindableCollection<Employee_Clinic> _contracts;

        public BindableCollection<Employee_Clinic> Contracts
        {
            get { return _contracts; }
            set
            {
                _contracts = value;
                NotifyOfPropertyChange(() => Contracts);
            }
        }


        /// <summary>
        /// Constructor. Create a new instance of the class.
        /// </summary>
        /// <param name="endpointFactory"></param>
        /// <param name="currentUser"></param>
        public PrivilegeViewModel(EndpointFactory endpointFactory, User currentUser)
        {
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            // The returned task is not awaited, so the constructor returns before Clinics and
            // SelectedClinic are filled.
            LoadItems(_endpointFactory, currentUser);
        }

        /// <summary>
        /// Load Items
        /// </summary>
        /// <param name="endpointFactory"></param>
        /// <param name="currentUser"></param>
        /// <returns></returns>
        public async Task LoadItems(EndpointFactory endpointFactory, User currentUser)
        {
            // Reads the factory from the field set in the constructor and filters clinics by the
            // user's IdCompany.
            List<Clinic> lstClinics = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(currentUser.IdCompany);
            Clinics = new BindableCollection<Clinic>(lstClinics);
            // Matches on IdClinic only; SelectedClinic becomes null when no loaded clinic has the
            // id held in SharedData.SelectedClinic.
            SelectedClinic = Clinics.FirstOrDefault(x => x.IdClinic == SharedData.SelectedClinic.IdClinic);
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
            // Asks Caliburn to close this screen with a false dialog result; the task is not
            // awaited.
            TryCloseAsync(false);
        }


        /// <summary>
        /// Save
        /// </summary>
        /// <returns></returns>
        public async Task Save() 
        {
            //verify if employee has privileges at DB level that are now disabled on the form. Used to DELETE privilege from DB
            BindableCollection<EmployeePrivilege> employeePrivileges = new BindableCollection<EmployeePrivilege>(EmployeePrivileges.Where(x => x.IdEmployee == _selectedContract.IdEmployee && x.IdClinic == _selectedContract.IdClinic));
            // Only stored rows for the selected contract's employee and clinic are candidates for
            // deletion.
            foreach (EmployeePrivilege ep in employeePrivileges)
            {
                //check privileges from the form and delete the ones that are disabled
                if (Privileges.FirstOrDefault(x => x.IdPrivilege == ep.IdPrivilege)?.Active == false)
                {
                    // A privilege missing from Privileges yields null from the lookup, and null ==
                    // false is false, so such rows are kept rather than deleted.
                    await _endpointFactory.EmployeePrivilegeEndpoint.DeleteEmployeePrivilege(ep);
                }
            }

            // Example: stored ids {1, 2} and form Active on {2, 3} delete 1 in the loop above and
            // insert 3 here, leaving 2 untouched.
            foreach(Privilege p in Privileges)
            {
                //verify if privileges in form has active state and add to DB if that privilege does not exist on employee_privileges already
                if (p.Active && EmployeePrivileges.FirstOrDefault(x => x.IdPrivilege == p.IdPrivilege) == null)
                {
                    EmployeePrivilege employeePrivilege = new EmployeePrivilege();
                    employeePrivilege.IdPrivilege = p.IdPrivilege;
                    employeePrivilege.IdEmployee = _selectedContract.IdEmployee;
                    employeePrivilege.IdClinic = _selectedContract.IdClinic;
                    await _endpointFactory.EmployeePrivilegeEndpoint.InsertEmployeePrivilege(employeePrivilege);
                }
            }

            //Refresh employeePrivilege list
            List<EmployeePrivilege> lstEmployeePrivileges = await _endpointFactory.EmployeePrivilegeEndpoint.GetByClinicAndPractitioner(_selectedContract.IdClinic, _selectedContract.IdEmployee);
            EmployeePrivileges = new BindableCollection<EmployeePrivilege>(lstEmployeePrivileges);
        }

        /// <summary>
        /// RefreshContracts
        /// </summary>
        /// <returns></returns>
        public async Task RefreshContracts()
        {
            // SelectedClinic must be non-null here, since its IdClinic is read directly.
            List<Employee> lstPractitioners = await _endpointFactory.PractitionerEndpoint.GetAllPractitionersFromClinic(SelectedClinic.IdClinic);
            Practitioners = new BindableCollection<Employee>(lstPractitioners);
            List<Employee_Clinic> lstContracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(SelectedClinic.IdClinic);
            Contracts = new BindableCollection<Employee_Clinic> (lstContracts);

            // Clears the privilege grid so flags from a previously selected contract are not shown
            // for the new clinic.
            Privileges = new BindableCollection<Privilege> ();

            // Keep only active contracts
            Contracts = new BindableCollection<Employee_Clinic> (Contracts.Where(x => x.IsActive));
            // With no active contracts SelectedContract is left as it was, which may still point
            // to a contract of another clinic.
            if (Contracts.Count > 0)
            {
                SelectedContract = Contracts[0];
            }
        }

        /// <summary>
        /// RefreshPrivileges
        /// </summary>
        /// <returns></returns>
        public async Task RefreshPrivileges()
        {
            // Without a selected contract neither Privileges nor EmployeePrivileges is touched.
            if(_selectedContract != null)
            {
                List<Privilege> lstPrivileges = await _endpointFactory.EmployeePrivilegeEndpoint.GetListOfPrivilegeTranslated(2);
                Privileges = new BindableCollection<Privilege>(lstPrivileges);

                // Uses the same clinic and employee key that Save uses when inserting and
                // reloading.
                List<EmployeePrivilege> lstEmployeePrivileges = await _endpointFactory.EmployeePrivilegeEndpoint.GetByClinicAndPractitioner(_selectedContract.IdClinic, _selectedContract.IdEmployee);
                EmployeePrivileges = new BindableCollection<EmployeePrivilege>(lstEmployeePrivileges);

                BindableCollection<Privilege> privileges = Privileges;
                foreach (Privilege p in privileges)
                {
                    // Active is derived purely from membership: a privilege is checked exactly
                    // when the employee has a stored row with its IdPrivilege.
                    if(EmployeePrivileges.FirstOrDefault(x => x.IdPrivilege == p.IdPrivilege) == null)
                    {
                        p.Active = false;
                    }
                    else
                    {
                        p.Active = true;
                    }
                }

                // Assigns a new collection over the same Privilege objects after their Active
                // flags were changed in place, so bindings receive a new reference and re-read the
                // items.
                Privileges = new BindableCollection<Privilege>(privileges);
            }
        }
    }
}
