/*
 * Shows a dialog that lists the practitioners of one clinic and lets the user choose one. One
 * constructor fetches the active practitioners for the clinic through the endpoint factory and
 * sorts them by first name. The other constructor takes a list that is already loaded and makes no
 * call. SelectedPractitioner turns on IsPractitionerSelected when the first non-null value
 * arrives. A row double-click or the select button closes the dialog with true, and the close
 * button closes it with false.
 */
using CalculationsService;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SelectPractitionerViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        private BindableCollection<Employee> _practitioners;
        private Employee _selectedPractitioner;
        private Clinic _clinic;
        private bool _isPractitionerSelected;

        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        public Employee SelectedPractitioner
        {
            get { return _selectedPractitioner; }
            set
            {
                _selectedPractitioner = value;
                // The flag is only ever set to true here, so clearing the selection later leaves
                // it on.
                if (value != null && !IsPractitionerSelected)
                    IsPractitionerSelected = true;
                NotifyOfPropertyChange(() => SelectedPractitioner);
            }
        }

        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        public bool IsPractitionerSelected
        {
            get { return _isPractitionerSelected; }
            set
            {
                _isPractitionerSelected = value;
                NotifyOfPropertyChange(() => IsPractitionerSelected);
            }
        }

        public SelectPractitionerViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            try
            {
                _endpointFactory = endpointFactory;
                Clinic = clinic;
                // The call is not awaited, so the constructor returns before the list arrives and
                // Practitioners stays null until then. Errors raised while loading are shown by
                // the catch inside LoadPractitioners, not by the catch below.
                LoadPractitioners();
            }
            catch (Exception ex)
            {
                var errorView = new ErrorView();
                var errorViewModel = new ErrorViewModel(_endpointFactory, "Fehler", "Bitte versuchen Sie es später noch einmal!", ex, null);
                ViewModelBinder.Bind(errorViewModel, errorView, null);
                errorView.ShowDialog();
            }
        }

		/// <summary>
		/// Uses the supplied collection as given, without sorting it or calling the endpoint.
		/// </summary>
		public SelectPractitionerViewModel(EndpointFactory endpointFactory, Clinic clinic, BindableCollection<Employee> practitioners)
		{
			try
			{
				_endpointFactory = endpointFactory;
				Clinic = clinic;
				Practitioners = practitioners;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ShowErrorView(ex);
			}
		}


        public async Task LoadPractitioners()
        {
            try
            {
                // Clinic is read inside the try, so a null Clinic is reported through the error
                // view like a failed request.
                var result = await _endpointFactory.PractitionerEndpoint.GetActivePractitionersOnlyForClinic(Clinic.IdClinic);
                // Replaces the collection as a whole, so the setter's change notice refreshes the
                // view.
                Practitioners = new BindableCollection<Employee>(result.OrderBy(p => p.FirstName));
            }
            catch (Exception ex)
            {
				ExceptionHelper.ShowErrorView(ex);
			}
        }

		public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
		{
				DataGridRow row = GetHitElement.GetTargetElement(e) as DataGridRow;
				if (row != null)
				{
					var model = row.DataContext as Employee;
					if (model != null)
					{
						// Setting SelectedPractitioner before closing also turns on
						// IsPractitionerSelected for the caller.
						SelectedPractitioner = model;
						TryCloseAsync(true);
					}
				}
		}


		public void SelectButtonClick(object sender, EventArgs args)
        {
            // Closes with true and keeps whatever SelectedPractitioner currently holds, which may
            // be null.
            TryCloseAsync(true);
        }

        public void CloseButtonClick(object sender, EventArgs args)
        {
            TryCloseAsync(false);
        }
    }

}
