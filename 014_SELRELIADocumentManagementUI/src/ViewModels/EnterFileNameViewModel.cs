/*
 * Dialog screen that collects a title and a document date for a file, prefilled either from an
 * existing Document or from a new file's name, size and employee details. The date lives as text
 * in DateString, and each change to it recolors DateBorder, which in turn sets IsBorderRed for the
 * view. A popup calendar is toggled by OpenCalendar, captured by CalendarLoaded and writes its
 * pick back into DateString. Save turns that text into DocumentDate through DateManager.ParseDate
 * and closes with true only when a date results, while Close closes with false.
 */
using Caliburn.Micro;
using SELRELIA.Library.Utils;
using PelleZo.ApiResponse;
using Microsoft.IdentityModel.Tokens;
using Syncfusion.Pdf;
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELRELIA.DocumentManagementUI.ViewModels
{
    public class EnterFileNameViewModel : Screen
    {
        /// <summary>
        /// Starts empty rather than null so DateString returns a string even before a constructor
        /// assigns it.
        /// </summary>
        string _dateString = "";
        private string _fileName;
        private string _fileSize;
        private string _title;
        private DateTime _documentDate;
        private DateTime _entryDate;
        private string _idEmployeeUser;
        private string _initials;
        private bool _IsCalendarOpen;
        private Calendar? _CalendarDateOn;
        private bool _isBorderRed;
        private string _categoryName;
        /// <summary>
        /// LightBlue is the "valid" color; the DateBorder setter compares against it to decide
        /// IsBorderRed.
        /// </summary>
        private SolidColorBrush _dateBorder = new SolidColorBrush(Colors.LightBlue);

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                NotifyOfPropertyChange(() => FileName);
            }
        }
        public string FileSize
        {
            get { return _fileSize; }
            set
            {
                _fileSize = value;
                NotifyOfPropertyChange(() => FileSize);
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }
        public DateTime DocumentDate
        {
            get { return _documentDate; }
            set
            {
                _documentDate = value;
                NotifyOfPropertyChange(() => DocumentDate);
            }
        }
        public DateTime EntryDate
        {
            get { return _entryDate; }
            set
            {
                _entryDate = value;
                NotifyOfPropertyChange(() => EntryDate);
            }
        }
        public string Initials
        {
            get { return _initials; }
            set
            {
                _initials = value;
                NotifyOfPropertyChange(() => Initials);
            }
        }
        public string IdEmployeeUser
        {
            get { return _idEmployeeUser; }
            set
            {
                _idEmployeeUser = value;
                NotifyOfPropertyChange(() => IdEmployeeUser);
            }
        }
        public bool IsCalendarOpen
        {
            get { return _IsCalendarOpen; }
            set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        public Calendar? CalendarDateOn
        {
            get { return _CalendarDateOn; }
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }
        public bool IsBorderRed
        {
            get { return _isBorderRed; }
            set
            {
                _isBorderRed = value;
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }
        /// <summary>
        /// IsBorderRed is derived here and is true for any color other than LightBlue, not just
        /// red; setting Colors.Red gives true, Colors.LightBlue gives false.
        /// </summary>
        public SolidColorBrush DateBorder
        {
            get { return _dateBorder; }
            set
            {
                _dateBorder = value;
                var bgBrush = new SolidColorBrush(Colors.LightBlue);
                if (value.Color == bgBrush.Color)
                {
                    IsBorderRed = false;
                }
                else { IsBorderRed = true; }
                NotifyOfPropertyChange(() => DateBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        public string DateString
        {
            get { return _dateString; }
            set
            {
                _dateString = value;

                // Only texts of length 8 or 10, such as "31.12.24" or "31.12.2024", are actually
                // parsed, using the current culture; the property already holds the new value, so
                // parsing DateString parses value.
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    if (DateTime.TryParse(DateString, out var parsedDate))
                    {
                        DateBorder = new SolidColorBrush(Colors.LightBlue);
                    }
                    else
                    {
                        DateBorder = new SolidColorBrush(Colors.Red);
                    }
                }
                else if (!value.IsNullOrEmpty() && (value.Length < 8 || value.Length == 9))
                {
                    DateBorder = new SolidColorBrush(Colors.Red);
                }
                else if (value.Trim() == "")
                {
                    DateBorder = new SolidColorBrush(Colors.LightBlue);
                }
                NotifyOfPropertyChange(() => DateString);
            }
        }

        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                _categoryName = value;
                NotifyOfPropertyChange(() => CategoryName);
            }
        }

        /// <summary>
        /// The document's date is formatted as dd.MM.yyyy, ten characters, so the DateString setter
        /// parses and colors it at once; a null employee or null employee fields become empty
        /// strings.
        /// </summary>
        public EnterFileNameViewModel(Document SelectedDocument, Employee employee, string categoryName)
        {
            Title = SelectedDocument.Title;
            DateString = (SelectedDocument.DocumentDate).ToString("dd.MM.yyyy");
            EntryDate = SelectedDocument.EntryDate;
            FileName = SelectedDocument.FileName;
            FileSize = SelectedDocument.FileSizeKB.ToString() + " KB";
            IdEmployeeUser = employee == null || employee.IdEmployee == null ? "" : employee.IdEmployee;
            Initials = employee == null || employee.Initials == null ? "" : employee.Initials;
            CategoryName = categoryName;
        }
        /// <summary>
        /// New-file variant: the title starts blank, the date defaults to today, the entry date is
        /// the current time, and the integer size is shown with a " KB" suffix.
        /// </summary>
        public EnterFileNameViewModel(string fileName, string idEmployee, string initials, int fileSize, string categoryName)
        {
            Title = "";
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            EntryDate = DateTime.Now;
            FileName = fileName;
            FileSize = fileSize.ToString() + " KB";
            IdEmployeeUser = idEmployee;
            Initials = initials;
            CategoryName = categoryName;
        }

        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }

        public void CalendarLoaded(object sender, EventArgs args)
        {
            // Called from the calendar's Loaded event to keep a reference for
            // SelectedDatesChanged; a sender that is not a Calendar leaves null.
            CalendarDateOn = sender as Calendar;
        }

        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            // The popup is closed before the date is written; no selection yields "", which the
            // setter treats as blank and colors blue.
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy") ?? "";
        }

        public void ResetCalendar()
        {
            // Restores today's date in the same dd.MM.yyyy form the constructors use and hides the
            // popup.
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }

        /// <summary>
        /// When ParseDate returns no date or rejects the text, Save marks the border red and keeps the
        /// dialog open.
        /// </summary>
        public void Save()
        {
            DateTime? parsedDate;
            // A FormatException is handled like a null result; any other exception from ParseDate
            // propagates.
            try
            {
                parsedDate = DateManager.ParseDate(DateString);
            }
            catch (FormatException)
            {
                parsedDate = null;
            }
            if (parsedDate == null)
            {
                DateBorder = new SolidColorBrush(Colors.Red);
                return;
            }
            // DocumentDate is assigned only here, so a caller should read it only after the dialog
            // closes with true.
            DocumentDate = parsedDate.Value;
            // The close call is not awaited; true signals an accepted date to whoever shows the
            // dialog.
            TryCloseAsync(true);
        }
        public void Close()
        {
            // Closes with false and leaves DocumentDate unchanged.
            TryCloseAsync(false);
        }
    }
}
