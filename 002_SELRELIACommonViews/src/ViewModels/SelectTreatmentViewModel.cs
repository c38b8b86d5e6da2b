/*
 * Backs a dialog that lists treatments and lets the user pick one. Built with a person, it fetches
 * that person's treatments through the endpoint factory and sorts them by title. Built with a
 * ready collection, it shows that collection as given. A pick comes from a double-clicked grid row
 * or from the bound selection. The dialog closes with true for a choice or false for cancel, and
 * the choice is left in SelectedTreatment.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SelectTreatmentViewModel : Screen
    {
        public EndpointFactory _endpointFactory;

        private BindableCollection<Treatment> _treatments;
        public BindableCollection<Treatment> Treatments
        {
            get { return _treatments; }
            set
            {
                _treatments = value;
                NotifyOfPropertyChange(() => Treatments);
            }
        }

        private Treatment _selectedTreatment;
        public Treatment SelectedTreatment
        {
            get { return _selectedTreatment; }
            set
            {
                _selectedTreatment = value;

                // Latches to true: the first non-null selection sets it, and setting the selection
                // back to null leaves it true, so anything bound to it stays enabled after the
                // first pick.
                if (value != null && !IsTreatmentSelected)
                {
                    IsTreatmentSelected = true;
                }

                NotifyOfPropertyChange(() => SelectedTreatment);
            }
        }

        private Person _selectedPerson;
        public Person SelectedPerson
        {
            get { return _selectedPerson; }
            set
            {
                _selectedPerson = value;
                NotifyOfPropertyChange(() => SelectedPerson);
            }
        }

        private bool _isTreatmentSelected;
        public bool IsTreatmentSelected
        {
            get => _isTreatmentSelected;
            set
            {
                _isTreatmentSelected = value;
                NotifyOfPropertyChange(() => IsTreatmentSelected);
            }
        }

        public SelectTreatmentViewModel(EndpointFactory endpointFactory, Person person)
        {
            try
            {
                _endpointFactory = endpointFactory;
                SelectedPerson = person;
                // Starts the load without waiting for it. The list appears when the task finishes
                // and the Treatments setter raises change notification, and errors inside the load
                // are shown by its own handler.
                LoadPractitioners();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Uses the caller's collection directly, with no fetch or sorting. SelectedPerson stays
        /// null here, so calling LoadPractitioners on this instance fails on the null person and
        /// only shows an error.
        /// </summary>
        public SelectTreatmentViewModel(EndpointFactory endpointFactory, BindableCollection<Treatment> treatments)
        {
            try
            {
                _endpointFactory = endpointFactory;
                Treatments = treatments;               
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
                var p = await _endpointFactory.TreatmentEndpoint.GetAllByPerson(SelectedPerson.IdPerson);
                // Replaces the whole collection rather than refilling the old one, so the view
                // rebinds through the property notification. Titles sort ascending, e.g. Massage
                // and Acupuncture list as Acupuncture, Massage.
                Treatments = new BindableCollection<Treatment>(p.OrderBy(t => t.TreatmentTitle));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Hit-tests the click. Double clicks on headers or empty grid space find no row
            // holding a Treatment and do nothing.
            if (GetHitElement.GetTargetElement(e) is DataGridRow row)
            {
                if (row.DataContext is Treatment p)
                {
                    SelectedTreatment = p;
                    TryCloseAsync(true);
                }
            }
        }

        /// <summary>
        /// Closes with true and keeps whatever SelectedTreatment already holds, which may be null
        /// if nothing was chosen.
        /// </summary>
        public void SelectButtonClick(object sender, EventArgs args)
        {
            TryCloseAsync(true);
        }

        public void CloseButtonClick(object sender, EventArgs args)
        {
            TryCloseAsync(false);
        }
    }
}
