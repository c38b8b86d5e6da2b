/*
 * A Caliburn.Micro screen that lists a clinic's notes and lets the user add, edit, delete and
 * complete them, and toggle whether finished notes are shown. The constructor starts LoadData
 * without awaiting it, and LoadData in turn starts LoadNotes unawaited before filling the note
 * types, patients and practitioners. LoadNotes fetches every note into AllNotes and derives the
 * visible Notes from IsAllShown and the optional DueDate. Each add, edit, delete or complete
 * action writes through NoteEndpoint and then reloads through LoadNotes, while ShowAll only
 * refilters AllNotes locally. Exceptions are reported through ExceptionHelper instead of being
 * rethrown.
 */
using AgendaWpf.Views;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using SELRELIA.Translations;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AgendaWpf.ViewModels
{
    public class DisplayNoteViewModel : Screen
    {
        /// <summary>
        /// Supplies the note, note-type and practitioner endpoints used by every load and write
        /// below.
        /// </summary>
        private readonly EndpointFactory _endpointFactory;

        /// <summary>
        /// The filtered, ordered subset bound to the list; it is always replaced with a new
        /// collection rather than edited in place.
        /// </summary>
        private BindableCollection<Note> _notes;
        public BindableCollection<Note> Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                _notes = value;
                NotifyOfPropertyChange(() => Notes);
            }
        }

        /// <summary>
        /// The unfiltered result of the last LoadNotes; ShowAll filters from this field directly,
        /// so it has to be loaded before ShowAll runs.
        /// </summary>
        private BindableCollection<Note> _allNotes;
        public BindableCollection<Note> AllNotes
        {
            get
            {
                return _allNotes;
            }
            set
            {
                _allNotes = value;
                NotifyOfPropertyChange(() => AllNotes);
            }
        }

        private Note _note;
        public Note Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
                NotifyOfPropertyChange(() => Note);
            }
        }
        /// <summary>
        /// When true, notes with a FinishedDate are included; only ShowAll changes it, after
        /// rebuilding Notes.
        /// </summary>
        private bool _isAllShown;
        public bool IsAllShown
        {
            get
            {
                return _isAllShown;
            }
            set
            {
                _isAllShown = value;
                NotifyOfPropertyChange(() => IsAllShown);
            }
        }
        /// <summary>
        /// Optional upper bound on DateToDo; when it is set, notes whose DateToDo equals it are
        /// ordered ahead of earlier ones.
        /// </summary>
        private DateTime? _dueDate;
        public DateTime? DueDate
        {
            get
            {
                return _dueDate;
            }
            set
            {
                _dueDate = value;
                NotifyOfPropertyChange(() => DueDate);
            }
        }

        /// <summary>
        /// Starts as the "show" text because IsAllShown starts false.
        /// </summary>
        private string _buttonText = Resources.showCompletedNotes;
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
                NotifyOfPropertyChange(() => ButtonText);
            }
        }

        private BindableCollection<ClinicNoteType> _noteTypes;
        public BindableCollection<ClinicNoteType> NoteTypes
        {
            get
            {
                return _noteTypes;
            }
            set
            {
                _noteTypes = value;
                NotifyOfPropertyChange(() => NoteTypes);
            }
        }

        public BindableCollection<Person> _people;
        public BindableCollection<Person> People
        {
            get
            {
                return _people;
            }
            set
            {
                _people = value;
                NotifyOfPropertyChange(() => People);
            }
        }

        public BindableCollection<Treatment> _treatments;
        public BindableCollection<Treatment> Treatments
        {
            get
            {
                return _treatments;
            }
            set
            {
                _treatments = value;
                NotifyOfPropertyChange(() => Treatments);
            }
        }

        public BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get
            {
                return _practitioners;
            }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        /// <summary>
        /// The LoadData task is discarded, so the constructor returns before any data arrives; this
        /// catch only sees synchronous failures, and LoadData reports its own.
        /// </summary>
        public DisplayNoteViewModel(EndpointFactory endpointFactory, DateTime? dueDate = null)
        {
            try
            {
                _endpointFactory = endpointFactory;
                DueDate = dueDate;
                _ = LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadData()
        {
            try
            {
                // Not awaited, so notes load alongside the lookups below; a failure there is shown
                // by LoadNotes' own catch and does not stop this method.
                _ = LoadNotes();

                var noteTypes = await _endpointFactory.ClinicNoteTypeEndpoint.GetAllByIdClinic(SharedData.SelectedClinic.IdClinic);
                NoteTypes = new BindableCollection<ClinicNoteType>(noteTypes);

                // Takes the people already held in SharedData, keeping only those whose IsPatient
                // equals true, with no server call.
                var people = SharedData.People.Where(p => p.IsPatient == true);
                People = new BindableCollection<Person>(people);

                var practitioners = await _endpointFactory.PractitionerEndpoint.GetActivePractitionersOnlyForClinic(SharedData.SelectedClinic.IdClinic);
                Practitioners = new BindableCollection<Employee>(practitioners);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadNotes()
        {
            try
            {
                var notes = await _endpointFactory.NoteEndpoint.GetAll(SharedData.SelectedClinic.IdClinic);
                AllNotes = new BindableCollection<Note>(notes);

                // Four cases follow: finished notes shown or hidden, each with or without a
                // DueDate bound.
                if (IsAllShown)
                {
                    if (DueDate == null)
                    {
                        // OrderBy on a bool puts false first, so unfinished notes come before
                        // finished ones, each group with the latest DateToDo first.
                        Notes = new BindableCollection<Note>(AllNotes.OrderBy(n => n.FinishedDate != null).ThenByDescending(n => n.DateToDo));
                        return;
                    }
                    // For DueDate 10 May and notes due 12, 10 and 8 May, the 12 May note is
                    // dropped; unfinished notes come first, and within each group the 10 May note
                    // precedes 8 May.
                    Notes = new BindableCollection<Note>(AllNotes.Where(n => n.DateToDo <= DueDate).OrderBy(n => n.FinishedDate != null).ThenBy(n => n.DateToDo != DueDate).ThenByDescending(n => n.DateToDo));
                    return;
                }

                if (DueDate == null)
                {
                    // Only unfinished notes, latest DateToDo first.
                    Notes = new BindableCollection<Note>(AllNotes.Where(n => n.FinishedDate == null).OrderByDescending(n => n.DateToDo));
                    return;
                }
                // Finished notes are already filtered out, so the FinishedDate key is the same for
                // every note and the order is decided by the DueDate match and then by descending
                // DateToDo.
                Notes = new BindableCollection<Note>(AllNotes.Where(n => n.FinishedDate == null && n.DateToDo <= DueDate).OrderBy(n => n.FinishedDate != null).ThenBy(n => n.DateToDo != DueDate).ThenByDescending(n => n.DateToDo));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Opens the note dialog modally; only when it returns true is the new note inserted, the
        /// list reloaded and a success message shown, so cancelling changes nothing.
        /// </summary>
        public async void AddNewNotes()
        {
            try
            {
                AddNewNoteView addNewNoteView = new AddNewNoteView();
                AddNewNoteViewModel addNewNoteViewModel = new AddNewNoteViewModel(_endpointFactory);

                ViewModelBinder.Bind(addNewNoteViewModel, addNewNoteView, null);
                if (addNewNoteView.ShowDialog() == true)
                {
                    await _endpointFactory.NoteEndpoint.Insert(addNewNoteViewModel.Note);
                    await LoadNotes();
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.noteSavedSuccessfully, true, SELRELIA.CommonViews.Common.InfoType.Success);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The dialog view model is given the existing note; on confirmation whatever Note it then
        /// holds is sent to Update before the list is reloaded.
        /// </summary>
        public async void EditNotes(Note note)
        {
            try
            {
                AddNewNoteView addNewNoteView = new AddNewNoteView();
                AddNewNoteViewModel addNewNoteViewModel = new AddNewNoteViewModel(_endpointFactory, note);

                ViewModelBinder.Bind(addNewNoteViewModel, addNewNoteView, null);
                if (addNewNoteView.ShowDialog() == true)
                {
                    await _endpointFactory.NoteEndpoint.Update(addNewNoteViewModel.Note);
                    await LoadNotes();
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.noteUpdatedSuccessfully, true, SELRELIA.CommonViews.Common.InfoType.Success);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async void DeleteNotes(Note note)
        {
            try
            {
                // Nothing is selected, so there is nothing to delete.
                if (note == null)
                {
                    return;
                }

                // The note is deleted only if the user confirms.
                if (NotesHelper.NotesDeleteUserConfirmation())
                {
                    await _endpointFactory.NoteEndpoint.Delete(note);
                    await LoadNotes();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Rebuilds Notes from AllNotes for the state it is switching to, without a server call;
        /// the filters and ordering match LoadNotes.
        /// </summary>
        public async void ShowAll()
        {
            try
            {
                if (!IsAllShown)
                {
                    ButtonText = Resources.hideCompletedNotes;
                    // This applies the same DueDate bound and DateToDo ordering as LoadNotes.
                    Notes = new BindableCollection<Note>(AllNotes.Where(n => DueDate == null || n.DateToDo <= DueDate).OrderBy(n => n.FinishedDate != null).ThenBy(n => DueDate != null && n.DateToDo != DueDate).ThenByDescending(n => n.DateToDo));
                }
                else
                {
                    ButtonText = Resources.showCompletedNotes;
                    Notes = new BindableCollection<Note>(AllNotes.Where(n => n.FinishedDate == null && (DueDate == null || n.DateToDo <= DueDate)).OrderBy(n => n.FinishedDate != null).ThenBy(n => DueDate != null && n.DateToDo != DueDate).ThenByDescending(n => n.DateToDo));
                }

                // Flipped last, so the branch above reads the old state, and later LoadNotes calls
                // then keep the new view.
                IsAllShown = !IsAllShown;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The note is sent to Update as it stands; nothing here sets FinishedDate, so the caller's
        /// changes to the note are what get saved before the reload.
        /// </summary>
        public async void CompleteNote(Note note)
        {
            try
            {
                if (note == null)
                {
                    return;
                }

                await _endpointFactory.NoteEndpoint.Update(note);
                await LoadNotes();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Closes this screen; the returned task is discarded.
        /// </summary>
        public void Close(object sender, MouseEventArgs args)
        {
            _ = TryCloseAsync(false);
        }
    }
}
