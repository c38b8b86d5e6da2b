/*
 * Backs a dialog that creates a new employee when the constructor gets null, or edits the employee
 * it is given. The constructor starts LoadItems without awaiting it, so the salutation and
 * employee-function lists, and the preselection taken from the given employee, can arrive after
 * construction has finished. The user's choices stay in the Selected properties and are copied
 * onto NewEmployee only in Save. Save then inserts or updates through the practitioner endpoint
 * and closes the dialog.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    public class AddEmployeeViewModel : Screen
    {
        #region Fields

        /// <summary>
        /// Kept after construction because Save needs the practitioner endpoint long after
        /// LoadItems has used the same factory.
        /// </summary>
        public EndpointFactory _endpointFactory;

        /// <summary>
        /// Read only in the constructor, to give a new employee the current user's company id.
        /// </summary>
        private User _currentUser;

        private BindableCollection<EmployeeFunction> _EmployeeFunctions;
        private EmployeeFunction _EmployeeFunction;

        private BindableCollection<Salutation> _salutations;
        private Salutation _salutation;

        private BindableCollection<Title> _titles;
        private Title _title;

        /// <summary>
        /// Holds either a fresh Employee stamped with the user's company or the employee passed to
        /// the constructor.
        /// </summary>
        private Employee _newEmployyee;

        private string _actionText;

        #endregion Fields

        #region Properties

        public BindableCollection<EmployeeFunction> EmployeeFunctions
        {
            get
            {
                return _EmployeeFunctions;
            }
            set
            {
                _EmployeeFunctions = value;
                NotifyOfPropertyChange(() => EmployeeFunctions);
            }
        }

        /// <summary>
        /// Set by the user or by the preselection in LoadItems; its id reaches NewEmployee only
        /// when Save runs.
        /// </summary>
        public EmployeeFunction SelectedEmployeeFunction
        {
            get
            {
                return _EmployeeFunction;
            }
            set
            {
                _EmployeeFunction = value;
                NotifyOfPropertyChange(() => SelectedEmployeeFunction);
            }
        }

        public BindableCollection<Salutation> Salutations
        {
            get
            {
                return _salutations;
            }
            set
            {
                _salutations = value;
                NotifyOfPropertyChange(() => Salutations);
            }
        }

        public Salutation SelectedSalutation
        {
            get
            {
                return _salutation;
            }
            set
            {
                _salutation = value;
                NotifyOfPropertyChange(() => SelectedSalutation);
            }
        }

        public BindableCollection<Title> Titles
        {
            get
            {
                return _titles;
            }
            set
            {
                _titles = value;
                NotifyOfPropertyChange(() => Titles);
            }
        }

        public Title SelectedTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                NotifyOfPropertyChange(() => SelectedTitle);
            }
        }

        public Employee NewEmployee
        {
            get
            {
                return _newEmployyee;
            }
            set
            {
                _newEmployyee = value;
                NotifyOfPropertyChange(() => NewEmployee);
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

        #endregion Properties

        #region Constructors

        /// <summary>
        /// actionText is only stored for binding. LoadItems is not awaited, so construction goes on
        /// once LoadItems reaches an unfinished await, and NewEmployee may be set before the lists
        /// arrive.
        /// </summary>
        public AddEmployeeViewModel(User currentUser, EndpointFactory endpointFactory, Employee employee, string actionText)
        {
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            ActionText = actionText;

            LoadItems(_endpointFactory, employee);

            // A null employee means create: a blank Employee gets the current user's company id.
            // Otherwise the given employee is edited.
            if (employee == null)
            {
                NewEmployee = new Employee();
                NewEmployee.IdCompany = _currentUser.IdCompany;
            }
            else
                NewEmployee = employee;
        }

        #endregion Constructors

        #region Task

        /// <summary>
        /// Both lists are fetched one after the other inside one try. A failure in the first fetch
        /// shows the error view and skips the second.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Employee employee)
        {
            try
            {
                var s = await endpointFactory.SalutationEndpoint.GetAllSalutationsTranslated(2);
                Salutations = new BindableCollection<Salutation>(s);

                var ef = await endpointFactory.EmployeeFunctionEndpoint.GetEmployeeFunctionsTranslated(2);
                EmployeeFunctions = new BindableCollection<EmployeeFunction>(ef);
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }

            // For an existing employee, this selects the list entries whose ids match the stored
            // ones. FirstOrDefault leaves a selection null when no entry matches.
            if (employee != null)
            {
                if (employee.IdEmployeeFunction != null)
                {
                    var ids = employee.IdEmployeeFunction;
                    SelectedEmployeeFunction = EmployeeFunctions.Where(x => x.IdEmployeeFunction == ids).FirstOrDefault();
                }
                if (employee.IdSalutation != null)
                {
                    var ids = employee.IdSalutation.GetValueOrDefault(1);
                    SelectedSalutation = Salutations.Where(x => x.IdSalutation == ids).FirstOrDefault();
                }
            }
        }

        #endregion Task

        #region Methods

        /// <summary>
        /// Closes the dialog with a false result, unlike Save.
        /// </summary>
        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }

        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                // Ids are copied only from selections that are set, so an empty combo box keeps
                // whatever id NewEmployee already had.
                if (SelectedSalutation != null)
                    NewEmployee.IdSalutation = SelectedSalutation.IdSalutation;

                if (SelectedEmployeeFunction != null)
                    NewEmployee.IdEmployeeFunction = SelectedEmployeeFunction.IdEmployeeFunction;

                // An IdEmployee of exactly 11 characters is treated as existing and updated. Any
                // other length, such as 0, is inserted. A null IdEmployee throws here and ends in
                // the error view.
                if (NewEmployee.IdEmployee.Length != 11)
                    await _endpointFactory.PractitionerEndpoint.InsertPractitioner(NewEmployee);
                else
                    await _endpointFactory.PractitionerEndpoint.UpdatePractitioner(NewEmployee);
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
            // This sits outside the try, so the dialog closes with true even after a failed insert
            // or update.
            TryCloseAsync(true);
        }

        #endregion Methods
    }
}
