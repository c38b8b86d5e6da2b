/*
 * Lets the user pick either a clinic or a doctor from one shared ListView and closes the dialog
 * once a pick is made. The constructor receives the candidate collections, any preselected entries
 * and a ClinicView flag that chooses which list is shown. When the ListView first loads,
 * PractitionersLoaded captures it and calls LoadClinics or LoadPractitioners, which build the
 * items in code and mark the current selection. A left mouse-up stores the clicked entity in
 * SelectedClinic or SelectedDoctor and closes the dialog with a true result. Outside login mode,
 * losing window activation closes the dialog.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using MaterialDesignThemes.Wpf;
using System;
using PelleZo;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelleZo.ApiResponse;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SelectDoctorViewModel : Screen
    {
        private Employee _selectedDoctor;
        private Clinic _selectedClinic;
        private bool _isLogin;
        private User _user;
        /// <summary>
        /// Set once from the Loaded event's sender; both Load methods fill this same control, so it
        /// must be set before either of them runs.
        /// </summary>
        ListView _practitionerListView;
        private BindableCollection<Employee> _practitioners;
        private BindableCollection<Clinic> _Clinics;
        /// <summary>
        /// True shows clinics and false shows practitioners; it decides both which list is built
        /// and which property a click writes to.
        /// </summary>
        private bool ClinicView = true;
        EndpointFactory _endpointFactory;

        public Employee SelectedDoctor
        {
            get { return _selectedDoctor; }
            set
            {
                _selectedDoctor = value;
                NotifyOfPropertyChange(() => SelectedDoctor);
            }
        }

        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        public bool IsLogin
        {
            get { return _isLogin; }
            set
            {
                _isLogin = value;
                NotifyOfPropertyChange(() => IsLogin);
            }
        }

        public User User
        {
            get { return _user; }
            set
            {
                _user = value;
                NotifyOfPropertyChange(() => User);
            }
        }

        /// <summary>
        /// The collections are stored as passed in, not copied, so the Load methods read the
        /// caller's lists. isLogin is written to the field directly, so no change notification is
        /// raised for it here.
        /// </summary>
        public SelectDoctorViewModel(EndpointFactory endpointFactory, Employee selectedDoctor,
            BindableCollection<Employee> practitioners, Clinic selectedClinic, BindableCollection<Clinic> clinics,
            bool clinicView, bool isLogin, User user)
        {
            _endpointFactory = endpointFactory;
            SelectedDoctor = selectedDoctor;
            Practitioners = practitioners;
            SelectedClinic = selectedClinic;
            Clinics = clinics;
            ClinicView = clinicView;
            _isLogin = isLogin;
            User = user;
        }


        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        public BindableCollection<Clinic> Clinics
        {
            get { return _Clinics; }
            set
            {
                _Clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        
        public ListView PractitionerListView
        {
            get { return _practitionerListView; }
            set
            {
                _practitionerListView = value;
                NotifyOfPropertyChange(() => PractitionerListView);
            }
        }

        /// <summary>
        /// The ListView's SelectedItem is one of the ListViewItem objects created by the Load
        /// methods, so the chosen entity is read from that item's DataContext rather than from the
        /// item itself.
        /// </summary>
        public async Task ListViewSelectPract_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                object selectedItem = (sender as ListView).SelectedItem;
                if (selectedItem != null)
                {
                    ListViewItem lvi = selectedItem as ListViewItem;
                    if (ClinicView)
                    {
                        SelectedClinic = lvi.DataContext as Clinic;
                    }
                    else
                    {
                        SelectedDoctor = lvi.DataContext as Employee;
                    }

                    // Passing true gives the caller a positive dialog result, which it can use to
                    // read SelectedClinic or SelectedDoctor.
                    TryCloseAsync(true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task PractitionersLoaded(object sender, EventArgs args)
        {
            try
            {
                // Once the ListView has been captured, later Loaded events return here, so the
                // items are built only once.
                if (PractitionerListView != null)
                    return;
                PractitionerListView = sender as ListView;
                if (ClinicView)
                {
                    await LoadClinics();
                    return;
                }
                await LoadPractitioners();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void Deactivated(object sender, EventArgs args)
        {
            // In login mode the dialog stays open when it loses focus. Otherwise it closes with no
            // dialog result, which is neither a true nor a false pick.
            if (_isLogin == false)
            {
                TryCloseAsync();
            }
        }

        /// <summary>
        /// Rebuilds the ListView with one item per practitioner and selects the entry whose
        /// IdEmployee matches the preset SelectedDoctor. For example, with a preset Id of "7" and
        /// employees with Ids 3, 7 and 9, the second item is selected, and SelectedDoctor is
        /// replaced by the list's own instance.
        /// </summary>
        public async Task LoadPractitioners()
        {
            try
            {
                PractitionerListView.Items.Clear();
                bool first = true;
                ListViewItem listViewItemToSelect = null;
                foreach (Employee employee in Practitioners)
                {
                    ListViewItem lvi = new ListViewItem();
                    // Only the first employee is checked here. If no doctor was preset, or its Id
                    // is null or empty, that first employee becomes the selection, so a non-empty
                    // list always ends up with a selected doctor.
                    if (first)
                    {
                        first = false;
                        if (String.IsNullOrEmpty(SelectedDoctor?.IdEmployee))
                        {
                            SelectedDoctor = employee;
                            listViewItemToSelect = lvi;
                        }
                    }

                    // This also matches a preset doctor that appears later in the list. If the
                    // preset Id matches no employee, listViewItemToSelect stays null and the
                    // ListView shows no selection.
                    if (SelectedDoctor != null && employee.IdEmployee == SelectedDoctor.IdEmployee)
                    {
                        SelectedDoctor = employee;
                        listViewItemToSelect = lvi;
                    }

                    lvi.DataContext = employee;
                    StackPanel stackpanel = new StackPanel { Orientation = Orientation.Horizontal };
                    lvi.HorizontalContentAlignment = HorizontalAlignment.Left;

                    TextBlock textblock = new TextBlock
                    {
                        Text = employee.FirstName + " " + employee.LastName,
                        Margin = new Thickness(20, 10, 20, 10),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    // Uses the employee's picture when one is found, at 50×50, and otherwise a
                    // 50×50 doctor icon, so every row lines up the same way.
                    Image image = ImageManager.GetPractitionerImageFast(employee, SharedData.AllEmployees);
                    if (image != null)
                    {
                        image.Width = 50;
                        image.Height = 50;
                        stackpanel.Children.Add(image);
                    }
                    else
                    {
                        PackIcon packIcon = new PackIcon
                        {
                            Kind = PackIconKind.Doctor,
                            Width = 50,
                            Height = 50
                        };
                        stackpanel.Children.Add(packIcon);
                    }

                    stackpanel.Children.Add(textblock);
                    lvi.Content = stackpanel;
                    // The item style is read from the view's resources, so this method needs the
                    // view to be attached to this view model.
                    Style? resource =
                        (GetView() as SelectDoctorView).Resources["ListViewItemColumnNoStyle"] as Style;
                    lvi.Style = resource;
                    PractitionerListView.Items.Add(lvi);
                }

                // SelectedDoctor can be null here only if Practitioners had no items, because the
                // first pass sets it whenever the list is non-empty.
                if (SelectedDoctor == null)
                {
                    SelectedDoctor = Practitioners[0];

                    PractitionerListView.SelectedItem = PractitionerListView.Items[0];
                }
                else
                {
                    PractitionerListView.SelectedItem = listViewItemToSelect;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Works like LoadPractitioners, but uses clinics and IdClinic, and shows a fixed hospital
        /// icon instead of a picture.
        /// </summary>
        public async Task LoadClinics()
        {
            try
            {
                PractitionerListView.Items.Clear();
                bool first = true;
                ListViewItem listViewItemToSelect = null;
                foreach (Clinic clinic in Clinics)
                {
                    ListViewItem lvi = new ListViewItem();
                    if (first)
                    {
                        first = false;
                        // If no clinic was preset, or its Id is null or empty, the first clinic is
                        // chosen and its item is marked for selection.
                        if (String.IsNullOrEmpty(SelectedClinic?.IdClinic))
                        {
                            SelectedClinic = clinic;
                            listViewItemToSelect = lvi;
                        }
                    }

                    if (SelectedClinic != null && clinic.IdClinic == SelectedClinic.IdClinic)
                    {
                        SelectedClinic = clinic;
                        listViewItemToSelect = lvi;
                    }

                    lvi.DataContext = clinic;
                    StackPanel stackpanel = new StackPanel { Orientation = Orientation.Horizontal };
                    lvi.HorizontalContentAlignment = HorizontalAlignment.Left;

                    TextBlock textblock = new TextBlock
                    {
                        Text = clinic.Name,
                        Margin = new Thickness(20, 10, 20, 10),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    PackIcon packIcon = new PackIcon
                    {
                        Kind = PackIconKind.Hospital,
                        Width = 50,
                        Height = 50
                    };
                    stackpanel.Children.Add(packIcon);
                    stackpanel.Children.Add(textblock);
                    lvi.Content = stackpanel;
                    Style? resource =
                        (GetView() as SelectDoctorView).Resources["ListViewItemColumnNoStyle"] as Style;
                    lvi.Style = resource;
                    PractitionerListView.Items.Add(lvi);
                }

                // SelectedClinic can be null here only if Clinics had no items, because the first
                // pass otherwise assigns one.
                if (SelectedClinic == null)
                {
                    SelectedClinic = Clinics[0];

                    PractitionerListView.SelectedItem = PractitionerListView.Items[0];
                }
                else
                {
                    PractitionerListView.SelectedItem = listViewItemToSelect;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
    }
}
