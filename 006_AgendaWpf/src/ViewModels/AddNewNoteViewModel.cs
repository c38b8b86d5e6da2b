/*
 * Backs a Caliburn.Micro dialog that creates a clinic note or edits an existing one. Each
 * constructor sets Mode to ADD or EDIT, seeds the Note and the date texts, then starts LoadData
 * without awaiting it. LoadData fills the practitioner, priority and note-type lists and picks
 * selections from the Note; in EDIT mode it then resolves the linked person, treatment and
 * practitioner. The due and completed dates are edited as dd.MM.yyyy text whose setters parse the
 * text and colour a border, and the calendar popups write back into that same text. Save copies
 * every selection into Note and closes with true, while Close closes with false.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using PelleZo.ApiResponse;
using static Enums;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AgendaWpf.ViewModels;

public class AddNewNoteViewModel : Screen
{
    /// <summary>
    /// Used for every server call and handed on to the child treatment and person pickers.
    /// </summary>
    private readonly EndpointFactory _endpointFactory;
    private Note _note;
    private BindableCollection<Treatment> _treatments;
    private BindableCollection<ClinicNoteType> _noteTypes;
    private ClinicNoteType _selectedNoteTypes;
    private BindableCollection<PriorityItem> _priorities;
    private PriorityItem _selectedPriority;
    /// <summary>
    /// Written directly by the DateString setter, so a typed date updates it without raising
    /// SelectedDate.
    /// </summary>
    private DateTime _selectedDate;
    private string _dateString;
    private bool _isBorderRed;
    private SolidColorBrush _dateBorder;
    private Calendar _CalendarDateOn;
    private bool _isCalendarOpen;
    private bool _staysOpen;
    private string _remark;
    private Person _selectedPerson;
    private Treatment _selectedTreatment;
    private BindableCollection<Employee> _practitioners;
    private Employee _selectedPractitioner;
    private Employee _selectedPractitionerOwner;
    private DateTime? _selectedCompletedDate;
    private string _completedDateString;
    private bool _isCompletedBorderRed;
    private SolidColorBrush _completedDateBorder;
    private Calendar _CalendarCompletedDateOn;
    private bool _isCalendarCompletedOpen;
    private bool _staysCompletedOpen;
    private string _entryDate;
    private bool _isDueDateChecked;
    private bool _isCompletedDateChecked;
    private bool _isPersonExpanded;
    private string _mode;
    public Note Note
    {
        get => _note;
        set
        {
            _note = value;
            NotifyOfPropertyChange(() => Note);
        }
    }
    public BindableCollection<Treatment> Treatments
    {
        get => _treatments;
        set
        {
            _treatments = value;
            NotifyOfPropertyChange(() => Treatments);
        }
    }

    public BindableCollection<ClinicNoteType> NoteTypes
    {
        get => _noteTypes;
        set
        {
            _noteTypes = value;
            NotifyOfPropertyChange(() => NoteTypes);
        }
    }

    public ClinicNoteType SelectedNoteTypes
    {
        get => _selectedNoteTypes;
        set
        {
            _selectedNoteTypes = value;
            NotifyOfPropertyChange(() => SelectedNoteTypes);
        }
    }

    public BindableCollection<PriorityItem> Priorities
    {
        get => _priorities;
        set
        {
            _priorities = value;
            NotifyOfPropertyChange(() => Priorities);
        }
    }
    public PriorityItem SelectedPriority
    {
        get => _selectedPriority;
        set
        {
            _selectedPriority = value;
            NotifyOfPropertyChange(() => SelectedPriority);
        }
    }

    /// <summary>
    /// Also raises DateString, but does not rewrite _dateString, so the visible text keeps its old
    /// value.
    /// </summary>
    public DateTime SelectedDate
    {
        get => _selectedDate;
        set
        {
            _selectedDate = value;
            NotifyOfPropertyChange(() => SelectedDate);
            NotifyOfPropertyChange(() => DateString);
        }
    }
    public string DateString
    {
        get => _dateString;
        set
        {
            _dateString = value;

            // Only texts of length 8 or 10 are parsed, such as "1.2.2024" or "01.02.2024". A
            // failed TryParse still stores DateTime.MinValue. Empty text falls into the second
            // branch (length 0) and turns the border red. Null and texts longer than 10 leave the
            // border as it was.
            if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
            {
                DateTime result;
                // TryParse uses the current culture. Its success alone picks LightBlue, and any
                // failure picks Red.
                DateBorder = DateTime.TryParse(DateString, out result) ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                _selectedDate = result;

            }
            else if (value != null && (value.Length < 8 || value.Length == 9))
            {
                DateBorder = new SolidColorBrush(Colors.Red);
            }

            NotifyOfPropertyChange(() => DateString);
        }
    }

    public bool IsBorderRed
    {
        get => _isBorderRed;
        set
        {
            _isBorderRed = value;
            NotifyOfPropertyChange(() => IsBorderRed);
        }
    }

    public SolidColorBrush DateBorder
    {
        get => _dateBorder;
        set
        {
            _dateBorder = value;
            // IsBorderRed is derived from the colour: LightBlue means valid, and every other
            // colour counts as red.
            if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
            {
                IsBorderRed = false;
            }
            else
            {
                IsBorderRed = true;
            }

            NotifyOfPropertyChange(() => DateBorder);
            NotifyOfPropertyChange(() => IsBorderRed);
        }
    }

    public Calendar CalendarDateOn
    {
        get => _CalendarDateOn;
        set
        {
            _CalendarDateOn = value;
            NotifyOfPropertyChange(() => CalendarDateOn);
        }
    }

    public bool IsCalendarOpen
    {
        get => _isCalendarOpen;
        set
        {
            _isCalendarOpen = value;
            NotifyOfPropertyChange(() => IsCalendarOpen);
        }
    }

    public bool StaysOpen
    {
        get => _staysOpen;
        set
        {
            _staysOpen = value;
            NotifyOfPropertyChange(() => StaysOpen);
        }
    }

    public string Remark
    {
        get => _remark;
        set
        {
            _remark = value;
            NotifyOfPropertyChange(() => Remark);
        }
    }

    public Person SelectedPerson
    {
        get => _selectedPerson;
        set
        {
            _selectedPerson = value;
            NotifyOfPropertyChange(() => SelectedPerson);
        }
    }
    public Treatment SelectedTreatment
    {
        get => _selectedTreatment;
        set
        {
            _selectedTreatment = value;
            NotifyOfPropertyChange(() => SelectedTreatment);
        }
    }

    public BindableCollection<Employee> Practitioners
    {
        get => _practitioners;
        set
        {
            _practitioners = value;
            NotifyOfPropertyChange(() => Practitioners);
        }
    }
    public Employee SelectedPractitioner
    {
        get => _selectedPractitioner;
        set
        {
            _selectedPractitioner = value;
            NotifyOfPropertyChange(() => SelectedPractitioner);
        }
    }
    public Employee SelectedPractitionerOwner
    {
        get => _selectedPractitionerOwner;
        set
        {
            _selectedPractitionerOwner = value;
            NotifyOfPropertyChange(() => SelectedPractitionerOwner);
        }
    }

    public DateTime? SelectedCompletedDate
    {
        get => _selectedCompletedDate;
        set
        {
            _selectedCompletedDate = value;
            NotifyOfPropertyChange(() => SelectedCompletedDate);
            NotifyOfPropertyChange(() => CompletedDateString);
        }
    }
    public string CompletedDateString
    {
        get => _completedDateString;
        set
        {
            _completedDateString = value;

            // Unlike the due date, null or empty text is valid here. It gives a LightBlue border
            // and clears the completed date to null. Lengths 8 and 10 are parsed as for the due
            // date, other short lengths go red, and longer ones leave the border unchanged.
            if (value.IsNullOrEmpty() || (value.Length == 8 || value.Length == 10))
            {
                if (!value.IsNullOrEmpty())
                {
                    DateTime result;
                    CompletedDateBorder = DateTime.TryParse(CompletedDateString, out result) ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                    // A failed parse stores DateTime.MinValue rather than null.
                    _selectedCompletedDate = result;
                }
                else
                {
                    CompletedDateBorder = new SolidColorBrush(Colors.LightBlue);
                    _selectedCompletedDate = null;
                }


            }
            else if (value != null && (value.Length < 8 || value.Length == 9))
            {
                CompletedDateBorder = new SolidColorBrush(Colors.Red);
            }

            NotifyOfPropertyChange(() => CompletedDateString);
        }
    }
    public bool IsCompletedBorderRed
    {
        get => _isCompletedBorderRed;
        set
        {
            _isCompletedBorderRed = value;
            NotifyOfPropertyChange(() => IsCompletedBorderRed);
        }
    }

    public SolidColorBrush CompletedDateBorder
    {
        get => _completedDateBorder;
        set
        {
            _completedDateBorder = value;
            if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
            {
                IsCompletedBorderRed = false;
            }
            else
            {
                IsCompletedBorderRed = true;
            }

            NotifyOfPropertyChange(() => CompletedDateBorder);
            NotifyOfPropertyChange(() => IsCompletedBorderRed);
        }
    }
    public Calendar CalendarCompletedDateOn
    {
        get => _CalendarCompletedDateOn;
        set
        {
            _CalendarCompletedDateOn = value;
            NotifyOfPropertyChange(() => CalendarCompletedDateOn);
        }
    }
    public bool IsCalendarCompletedOpen
    {
        get => _isCalendarCompletedOpen;
        set
        {
            _isCalendarCompletedOpen = value;
            NotifyOfPropertyChange(() => IsCalendarCompletedOpen);
        }
    }

    public bool StaysCompletedOpen
    {
        get => _staysCompletedOpen;
        set
        {
            _staysCompletedOpen = value;
            NotifyOfPropertyChange(() => StaysCompletedOpen);
        }
    }

    public string EntryDate
    {
        get => _entryDate;
        set
        {
            _entryDate = value;
            NotifyOfPropertyChange(() => EntryDate);
        }
    }
    /// <summary>
    /// Checking fills in today's date. Unchecking writes "", which the DateString setter marks with
    /// a red border.
    /// </summary>
    public bool IsDueDateChecked
    {
        get => _isDueDateChecked;
        set
        {
            _isDueDateChecked = value;
            if (value)
            {
                DateString = DateTime.Today.ToString("dd.MM.yyyy");
            }
            else
            {
                DateString = "";
            }
            NotifyOfPropertyChange(() => IsDueDateChecked);
            NotifyOfPropertyChange(() => DateString);
        }
    }
    /// <summary>
    /// Unchecking writes "", which clears SelectedCompletedDate and leaves the border LightBlue.
    /// </summary>
    public bool IsCompletedDateChecked
    {
        get => _isCompletedDateChecked;
        set
        {
            _isCompletedDateChecked = value;
            if (value)
            {
                CompletedDateString = DateTime.Today.ToString("dd.MM.yyyy");
            }
            else
            {
                CompletedDateString = "";
            }
            NotifyOfPropertyChange(() => IsCompletedDateChecked);
            NotifyOfPropertyChange(() => CompletedDateString);
        }
    }
    public bool IsPersonExpanded
    {
        get => _isPersonExpanded;
        set
        {
            _isPersonExpanded = value;
            NotifyOfPropertyChange(() => IsPersonExpanded);
        }
    }

    /// <summary>
    /// Holds "ADD" or "EDIT". LoadData compares it with "EDIT" to decide whether linked records are
    /// fetched.
    /// </summary>
    public string Mode
    {
        get => _mode;
        set
        {
            _mode = value;
            NotifyOfPropertyChange(() => Mode);
        }
    }


    /// <summary>
    /// Add mode: a fresh Note is dated today. Setting IsDueDateChecked already sets DateString and
    /// its border. The completed border must be set here because CompletedDateString is never
    /// assigned in this path. LoadData runs on after the constructor returns and reports its own
    /// errors.
    /// </summary>
    public AddNewNoteViewModel(EndpointFactory endpointFactory)
    {
        try
        {
            _endpointFactory = endpointFactory;
            Mode = "ADD";
            Note = new Note();
            Note.EntryDate = DateTime.Today.Date;
            EntryDate = DateTime.Today.ToString("dd.MM.yyyy");

            IsDueDateChecked = true;
            DateBorder = new SolidColorBrush(Colors.LightBlue);
            CompletedDateBorder = new SolidColorBrush(Colors.LightBlue);
            LoadData();
        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }

    /// <summary>
    /// Edit mode: the given Note object is kept, not copied, so Save changes the caller's instance.
    /// A null DateToDo or FinishedDate yields null text.
    /// </summary>
    public AddNewNoteViewModel(EndpointFactory endpointFactory, Note note)
    {
        try
        {
            _endpointFactory = endpointFactory;
            Mode = "EDIT";
            Note = note;
            DateString = Note.DateToDo?.ToString("dd.MM.yyyy");
            CompletedDateString = Note.FinishedDate?.ToString("dd.MM.yyyy");
            if (!CompletedDateString.IsNullOrEmpty())
            {
                // The backing field is set instead of the property because the
                // IsCompletedDateChecked setter would overwrite the loaded date with today.
                _isCompletedDateChecked = true;
            }
            Remark = Note.Text;

            EntryDate = Note.EntryDate.ToString("dd.MM.yyyy");


            LoadData();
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
            // Practitioners load first because both the owner lookup below and LoadRelatestoData
            // search this list.
            List<Employee> practitioners = await _endpointFactory.PractitionerEndpoint.GetActivePractitionersOnlyForClinic(SharedData.SelectedClinic.IdClinic);
            Practitioners = new BindableCollection<Employee>(practitioners.OrderBy(p => p.ShortName));

            // One PriorityItem per Priority enum member, with Id set to its integer value and Name
            // set to its member name.
            Priorities = new BindableCollection<PriorityItem>(Enum.GetValues(typeof(Priority))
                .Cast<Priority>()
                .Select(p => new PriorityItem() { Id = (int)p, Name = p.ToString() }).ToList());

            List<ClinicNoteType> noteTypes = await _endpointFactory.ClinicNoteTypeEndpoint.GetAllByIdClinic(SharedData.SelectedClinic.IdClinic);
            NoteTypes = new BindableCollection<ClinicNoteType>(noteTypes);
            // An IdPriority of 0 means unset, so the item with Id 2 is preselected.
            if (Note.IdPriority == 0)
            {
                SelectedPriority = Priorities.FirstOrDefault(p => p.Id == 2);
            }
            else
            {
                SelectedPriority = Priorities.FirstOrDefault(p => p.Id == Note.IdPriority);
            }
            if (Note.IdClinicNoteType == 0)
            {
                // Indexing throws on an empty note-type list. The catch below then shows the error
                // view and skips the remaining selections.
                SelectedNoteTypes = NoteTypes[0];
            }
            else
            {
                SelectedNoteTypes = NoteTypes.FirstOrDefault(p => p.IdClinicNoteType == Note.IdClinicNoteType);
            }

            if (!Note.UserInitials.IsNullOrEmpty())
            {
                // The owner is matched by initials, because the Note stores UserInitials rather
                // than an employee id.
                SelectedPractitionerOwner = Practitioners.FirstOrDefault(p => p.Initials == Note.UserInitials);
            }
            if (Mode.Equals("EDIT"))
            {
                await LoadRelatestoData();
            }

        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }
    /// <summary>
    /// Resolves ids stored on an existing Note into objects for display. It relies on Practitioners
    /// having been loaded by LoadData.
    /// </summary>
    public async Task LoadRelatestoData()
    {
        try
        {

            if (!Note.IdPerson.IsNullOrEmpty())
            {
                SelectedPerson = await _endpointFactory.PersonEndpoint.GetPersonById(Note.IdPerson);
                // A treatment is looked up only when a person is linked.
                if (!Note.IdTreatment.IsNullOrEmpty())
                {
                    SelectedTreatment = await _endpointFactory.TreatmentEndpoint.GetTreatmentById(Note.IdTreatment);
                    // Treatments that are not cost estimates get their status from
                    // SharedData.TreatmentStatuses by id. Cost estimates get a null status.
                    SelectedTreatment.Status = !SelectedTreatment.IsCostEstimate ? SharedData.TreatmentStatuses
                        .Where(s => s.IdTreatmentStatus == SelectedTreatment.IdTreatmentStatus).FirstOrDefault() : null;
                }
            }
            if (!Note.IdEmployee.IsNullOrEmpty())
            {
                SelectedPractitioner = Practitioners.FirstOrDefault(p => p.IdEmployee == Note.IdEmployee);
            }

        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }


    public void TogglePerson()
    {
        IsPersonExpanded = !IsPersonExpanded;
    }


    /// <summary>
    /// Keeps the Calendar that raised Loaded so that SelectedDatesChanged can read its selection. A
    /// sender that is not a Calendar leaves null.
    /// </summary>
    public void CalendarLoaded(object sender, EventArgs args)
    {
        CalendarDateOn = sender as Calendar;
    }
    public async void SelectedDatesChanged()
    {
        IsCalendarOpen = false;
        // If nothing is selected, this writes null text, which the DateString setter neither
        // parses nor recolours.
        DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
    }
    public void ResetCalendar()
    {
        DateString = DateTime.Today.ToString("dd.MM.yyyy");
        IsCalendarOpen = false;
    }
    public void OpenCalendar()
    {
        IsCalendarOpen = !IsCalendarOpen;
    }

    public void OpenCalendarCompleted()
    {
        IsCalendarCompletedOpen = !IsCalendarCompletedOpen;
    }

    public void CalendarCompletedLoaded(object sender, EventArgs args)
    {
        CalendarCompletedDateOn = sender as Calendar;
    }
    public async void SelectedCompletedDatesChanged()
    {
        IsCalendarCompletedOpen = false;
        // A null selection clears the completed date and makes the border LightBlue.
        CompletedDateString = CalendarCompletedDateOn.SelectedDate?.ToString("dd.MM.yyyy");
    }
    public void ResetCalendarCompleted()
    {
        CompletedDateString = DateTime.Today.ToString("dd.MM.yyyy");
        IsCalendarCompletedOpen = false;
    }


    public async Task SelectPerson(object sender, EventArgs args)
    {
        try
        {
            // A null result means the picker was left without a choice, so person and treatment
            // stay unchanged.
            Person person = PersonViewHelper.SelectPerson(_endpointFactory, 50, 130);
            if (person != null)
            {
                SelectedPerson = person;
                // A new person drops the treatment, which belonged to the previous person.
                if (SelectedTreatment != null)
                {
                    SelectedTreatment = null;
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }

    /// <summary>
    /// Requires SelectedPerson. Without one, the null access is caught and shown through the error
    /// view.
    /// </summary>
    public async Task SelectTreatment(object sender, EventArgs args)
    {
        try
        {
            List<Treatment> treatments = await _endpointFactory.TreatmentEndpoint.GetAllByPerson(SelectedPerson.IdPerson);
            Treatments = new BindableCollection<Treatment>(treatments.OrderBy(p => p.TreatmentTitle));
            // No treatments shows a short info message instead of opening the picker.
            if (Treatments != null && Treatments.Count == 0)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.noTreatmentForSelectedPerson);
            }
            else if (Treatments != null && Treatments.Count > 0)
            {
                SelectTreatmentViewModel selectTreatmentViewModel = new SelectTreatmentViewModel(_endpointFactory, Treatments);
                SelectTreatmentView view = new SelectTreatmentView();
                ViewModelBinder.Bind(selectTreatmentViewModel, view, null);
                view.WindowStartupLocation = WindowStartupLocation.Manual;
                view.Left = 50;
                view.Top = 130;

                // Only a true dialog result adopts the chosen treatment, so cancelling keeps the
                // previous one.
                if (view.ShowDialog() == true)
                {
                    SelectedTreatment = selectTreatmentViewModel.SelectedTreatment;
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }


    public async Task DeletePerson(object sender, EventArgs args)
    {
        try
        {
            // The treatment is cleared together with the person, since it only makes sense for
            // that person.
            SelectedPerson = null;
            SelectedTreatment = null;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }

    public async Task DeleteTreatment(object sender, EventArgs args)
    {
        try
        {
            SelectedTreatment = null;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }

    public async Task DeletePractitioner(object sender, EventArgs args)
    {
        try
        {
            SelectedPractitioner = null;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }


    /// <summary>
    /// Writes the form back into Note only here, so closing without saving leaves an edited Note
    /// untouched. A null priority or note type throws, and the error view is shown with the dialog
    /// still open. Missing links are stored as "" rather than null, and both dates are re-parsed
    /// from their text instead of taken from the selected-date fields.
    /// </summary>
    public async Task Save(object sender, EventArgs args)
    {
        try
        {
            Note.IdPriority = SelectedPriority.Id;
            Note.IdClinic = SharedData.SelectedClinic.IdClinic;
            Note.DateToDo = DateManager.ParseDate(DateString);
            Note.IdClinicNoteType = SelectedNoteTypes.IdClinicNoteType;
            Note.Text = Remark;
            Note.IdPerson = SelectedPerson != null ? SelectedPerson.IdPerson : "";
            Note.IdTreatment = SelectedTreatment != null ? SelectedTreatment.IdTreatment : "";
            Note.Treatment = SelectedTreatment != null ? SelectedTreatment : null;
            Note.IdEmployee = SelectedPractitioner != null ? SelectedPractitioner.IdEmployee: "";
            Note.UserInitials = SelectedPractitionerOwner != null ? SelectedPractitionerOwner.Initials : "";
            Note.FinishedDate = DateManager.ParseDate(CompletedDateString);
            // The true result tells the opener that Note holds the data to persist.
            TryCloseAsync(true);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ShowErrorView(ex);
        }
    }
    /// <summary>
    /// Closes with a false result and changes nothing on Note.
    /// </summary>
    public void Close(object sender, System.Windows.Input.MouseEventArgs args)
    {
        TryCloseAsync(false);
    }
}
