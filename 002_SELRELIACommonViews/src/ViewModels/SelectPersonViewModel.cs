/*
 * Lets the user choose a patient from a searchable grid. The constructor loads the shared people
 * marked as patients, sorted by last name, into AllPeople and makes a working copy in People. Each
 * text change filters AllPeople by the words in Word and replaces People with the result. A
 * double-click on a row, or the select button, closes the dialog with true, and the close button
 * closes it with false.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SelectPersonViewModel : Screen
    {
        public Person _person;
        private bool _isPersonSelected;
        public string _word;
        public EndpointFactory _endpointFactory;

        /// <summary>
        /// The first assignment of a person switches IsPersonSelected to true. Nothing in this
        /// class sets it back to false.
        /// </summary>
        public Person Person
        {
            get { return _person; }
            set
            {
                _person = value;
                if (!IsPersonSelected)
                    IsPersonSelected = true;
                NotifyOfPropertyChange(() => Person);
            }
        }

        public bool IsPersonSelected
        {
            get { return _isPersonSelected; }
            set
            {
                _isPersonSelected = value;
                NotifyOfPropertyChange(() => IsPersonSelected);
            }
        }

        public string Word
        {
            get { return _word; }
            set
            {
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }

        /// <summary>
        /// People and AllPeople are auto-properties that raise no change notification, so any code
        /// that replaces People must notify about it explicitly, as FilterPersons does.
        /// </summary>
        public BindableCollection<Person> People { get; set; }
        public BindableCollection<Person> AllPeople { get; set; }


        public SelectPersonViewModel(EndpointFactory endpointFactory)
        {
            _endpointFactory = endpointFactory;
            AllPeople = new BindableCollection<Person>(
                SharedData.People.Where(p => p.IsPatient).OrderBy(p => p.LastName));
            People = new BindableCollection<Person>(AllPeople);
        }

        private async void InitializePeopleDataAsync()
        {
            try
            {
                List<Person> loadedPeople = await SharedData.LazyPeopleLoader.Value;

                People = await PeopleManager.ResetPatientSearch(Word, _endpointFactory, 20);
                AllPeople = new BindableCollection<Person>(loadedPeople);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        protected void FilterPersons(string searchString)
        {
            try
            {
                People = SearchPersons(AllPeople, searchString);
                // Needed because the People setter does not notify, and without it the grid would
                // keep showing the old list.
                NotifyOfPropertyChange(() => People);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Every space-separated word must match at least one field, compared in upper case, so the
        /// words narrow the list one after another. For example, "ann 1980" keeps a person whose
        /// first name contains "ANN" and whose birthday reads 03.04.1980. Each pass re-sorts the
        /// list by last name, then first name. Two spaces in a row create an empty word, which
        /// matches every person.
        /// </summary>
        public static BindableCollection<Person> SearchPersons(BindableCollection<Person> patients, string text)
        {
            var tmpStore = patients.ToList();
            var words = text.Split(' ');
            foreach (var searchString in words)
            {
                tmpStore = tmpStore.Where(p =>
                        (p.PersonNo.ToString().Contains(searchString.ToUpper())
                         || p.FirstName.ToUpper().Contains(searchString.ToUpper())
                         || p.LastName.ToUpper().Contains(searchString.ToUpper())
                         || (p.City != null && (p.City).ToUpper().Contains(searchString.ToUpper()))
                         || (p.PLC != null && (p.PLC).ToUpper().Contains(searchString.ToUpper()))
                         || (p.Address != null && (p.Address).ToUpper().Contains(searchString.ToUpper()))
                         || (p.Phone1 != null && (p.Phone1).ToUpper().Contains(searchString.ToUpper()))
                         || (p.Phone2 != null && (p.Phone2).ToUpper().Contains(searchString.ToUpper()))
                         || (p.Phone3 != null && (p.Phone3).ToUpper().Contains(searchString.ToUpper()))
                         || (p.Birthday.HasValue &&
                             (p.Birthday.Value.ToString("dd.MM.yyyy")).ToUpper().Contains(searchString.ToUpper())))
                    ).OrderBy(p=>p.LastName).ThenBy(p=>p.FirstName).ToList();
                // Stops checking further words as soon as no one is left, because later words
                // could only keep the list empty.
                if (!tmpStore.Any())
                {
                    return new BindableCollection<Person>();
                }
            }

            return new BindableCollection<Person>(tmpStore);
        }

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            DataGridRow? dgr = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (dgr != null)
            {
                Person? person = dgr.DataContext as Person;

                if (person != null)
                {
                    Person = person;
                    TryCloseAsync(true);
                }
            }
        }

        public void TextChanged(object sender, EventArgs args)
        {
            // Filters from the full AllPeople list each time, not from the current results, so
            // deleting characters widens the matches again.
            FilterPersons(Word);
        }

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
