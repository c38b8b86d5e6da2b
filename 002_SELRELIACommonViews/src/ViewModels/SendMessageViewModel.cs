/*
 * Drives a dialog for sending one SMS or email to a patient from clinic message templates, and
 * logs each successful send. Each of the three constructors starts the template fetch without
 * awaiting it, so the template list, its filtered view and the selected template can change after
 * construction. The active mode comes from IsEmail: it picks which templates appear, which address
 * field is validated, and whether SendMessage takes the SMS or the email path. Applying a template
 * rewrites SmsText, with placeholders filled from the patient and appointment, and records its
 * category for the message log. A send that succeeds writes a log entry and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using SELRELIA.Library.Api;
using System.ComponentModel;
using SELRELIA.CommonViews.Classes;
using System.Windows.Controls;
using SELRELIA.CommonViews.Views;
using System.Threading.Tasks;
using System.IO;
using SELRELIA.CommonViews.Common;
using PelleZo.ApiResponse;
using SELRELIA.Library.Utils;
using SELRELIA.CommonViews.Message;
using SELRELIA.Library.Classes;
using PelleZo.ApiRequest;
using Microsoft.IdentityModel.Tokens;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Validation reaches the view through IDataErrorInfo: bindings query the indexer by property
    /// name whenever that property raises a change notification.
    /// </summary>
    public class SendMessageViewModel : Screen, IDataErrorInfo
    {
        private Visibility _patientNotSelectedVisibility;
        private Person _selectedPatient;
        private string _phoneNum;
        private string _email;
        private ClinicMessageStandardText _selectedStandardMessage;
        private string _emailSubject;
        private EndpointFactory _endpointFactory;
        /// <summary>
        /// Category of the template applied last, or the one given to a constructor. It picks the
        /// default template after loading and is copied into the message log.
        /// </summary>
        private int idMessageCategory;
        private string _selectedFilePath;
        private string _selectedFileName;
        private Visibility _isEmailVisibility;
        private Visibility _isFileSelectedVisibility;
        private bool _isEmail;
        private bool _isSystemSMS;

        /// <summary>
        /// Null means there is never an object-level error; only the per-property indexer reports
        /// errors.
        /// </summary>
        public string Error => null;

        public bool IsSystemSMS
        {
            get => _isSystemSMS;
            set
            {
                _isSystemSMS = value;
                NotifyOfPropertyChange(() => IsSystemSMS);
            }
        }

        /// <summary>
        /// Holds file names and paths only; the files are read when the email is sent.
        /// </summary>
        public BindableCollection<Attachment> AttachmentList { get; set; }

        /// <summary>
        /// Starts Hidden. _patientNotSelectedVisibility is never initialised, so it keeps the enum
        /// default Visible until a patient is set.
        /// </summary>
        private Visibility _patientSelectedVisibility = Visibility.Hidden;
        private bool _allEnabled = true;
        /// <summary>
        /// Full template list with the "No template" entry first. The view binds to
        /// FilteredStandardMessages, which is the subset for the current mode.
        /// </summary>
        public BindableCollection<ClinicMessageStandardText> StandardMessages = new();
        public BindableCollection<ClinicMessageStandardText> FilteredStandardMessages { get; set; } = new BindableCollection<ClinicMessageStandardText>();
        private string _smsText = "";
        /// <summary>
        /// Raw text of the template applied last, with placeholders still in it. Choosing a person
        /// later fills it with that person's data.
        /// </summary>
        private string _defaultSmsText = "";
        /// <summary>
        /// Limit that CharsLeft counts down from; _charsLeft starts at the same value so an empty
        /// text shows the full limit.
        /// </summary>
        private int messageMaxLength = 255;
        private int _charsLeft = 255;

        /// <summary>
        /// Used when the caller has text ready. With no patient, only the template fetch and the
        /// attachment and visibility defaults are set, and the patient panels keep their initial
        /// visibility.
        /// </summary>
        public SendMessageViewModel(
            EndpointFactory endpointFactory,
            Person selectedPatient,
            string messageText,
            string idClinicMessageStandartText,
            string phoneNum)
        {
            _endpointFactory = endpointFactory;
            // Not awaited, so the constructor carries on once the fetch starts. Until the clinic's
            // templates arrive, StandardMessages holds only the "No template" entry, which is the
            // only entry the lookup below can find. When loading finishes, it sets
            // SelectedStandardMessage again from idMessageCategory and, unless messageText was
            // given, rewrites SmsText through StandardMessageChanged.
            LoadStandardMessages();
            AttachmentList = new BindableCollection<Attachment>();
            IsEmailVisibility = Visibility.Hidden;
            IsFileSelectedVisibility = Visibility.Hidden;

            if (selectedPatient != null)
            {
                SelectedPatient = selectedPatient;
                // Controls stay editable only when no text was passed in; Loaded sets AllEnabled
                // back to true once the view loads.
                AllEnabled = string.IsNullOrEmpty(messageText);
                PatientSelectedVisibility = Visibility.Visible;
                PatientNotSelectedVisibility = Visibility.Hidden;
                PhoneNum = Phone.JoinPhoneNumber(selectedPatient.PrefixPhone1, selectedPatient.Phone1);
                Email = SelectedPatient.Email;
                SmsText = messageText;
                // Matches by template id, not by category; a miss leaves SelectedStandardMessage
                // null.
                SelectedStandardMessage = StandardMessages
                    .Where(sm => sm.IdClinicMessageStandardText == idClinicMessageStandartText)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Appointment variant: the appointment is kept so StandardMessageChanged can fill
        /// appointment placeholders, and a null phone makes Loaded look the number up.
        /// </summary>
        public SendMessageViewModel(EndpointFactory endpointFactory, Person selectedPatient, Appointment appointment, PhoneNumber phone, bool isSystemSMS, Enums.MessageCategory messageCat, bool isEmail = false, List<Attachment> attachments = null)
        {
            _endpointFactory = endpointFactory;
            LoadStandardMessages();

            if (attachments == null)
                AttachmentList = new BindableCollection<Attachment>();
            else
                AttachmentList = new BindableCollection<Attachment>(attachments);

            IsEmail = isEmail;
            IsEmailVisibility = isEmail.ToVisibility();
            IsFileSelectedVisibility = Visibility.Hidden;
            // Written to the field, so no change notification is raised from the constructor.
            _isSystemSMS = isSystemSMS;
            idMessageCategory = (int)messageCat;
            SelectedPatient = selectedPatient;
            Appointment = appointment;
            SelectedPhone = phone;
            // Written to the field, so the view is not notified. This lookup runs before the fetch
            // completes, and LoadStandardMessages repeats it by category afterwards.
            _selectedStandardMessage = StandardMessages
                .Where(sm => sm.IdMessageCategory == idMessageCategory)
                .FirstOrDefault();
        }

        /// <summary>
        /// selectedPatient must not be null here, because its phone fields are read to build
        /// SelectedPhone.
        /// </summary>
        public SendMessageViewModel(EndpointFactory endpointFactory, Person selectedPatient, Enums.MessageCategory messageCat, bool isEmail = false, List<Attachment> attachments = null, bool isSystemSMS = true)
        {
            _endpointFactory = endpointFactory;
            LoadStandardMessages();

            if (attachments == null)
                AttachmentList = new BindableCollection<Attachment>();
            else
                AttachmentList = new BindableCollection<Attachment>(attachments);

            IsEmail = isEmail;
            IsEmailVisibility = isEmail.ToVisibility();
            IsFileSelectedVisibility = Visibility.Hidden;
            IsSystemSMS = isSystemSMS;
            idMessageCategory = (int)messageCat;
            SelectedPatient = selectedPatient;
            SelectedPhone = new PhoneNumber(selectedPatient.RemarksPhone1, selectedPatient.Phone1, selectedPatient.PrefixPhone1);
        }

        /// <summary>
        /// Repeats the patient setup once the view exists, because the phone lookup needs the view
        /// window and the Phone box position.
        /// </summary>
        public void Loaded()
        {
            if (SelectedPatient != null)
            {
                Email = SelectedPatient.Email;
                AllEnabled = true;
                PatientSelectedVisibility = Visibility.Visible;
                PatientNotSelectedVisibility = Visibility.Hidden;
                // Not awaited; PhoneNum is filled whenever the lookup finishes, and the returned
                // phone is discarded here.
                FindPhoneAsync(SelectedPatient, SelectedPhone);
            }
        }

        /// <summary>
        /// Finds the first open SendMessageView and its element named "Phone", maps the box's
        /// top-left corner to screen coordinates and returns a point just below it. Returns null
        /// when either is missing.
        /// </summary>
        private Point? GetTextBoxPosition()
        {
            var view = System.Windows.Application.Current.Windows.OfType<SendMessageView>().FirstOrDefault();
            var textBox = view?.FindName("Phone") as TextBox;
            if (textBox == null) return null;

            Point relativePosition = textBox.TransformToAncestor(view).Transform(new Point(0, 0));
            Point screenPosition = view.PointToScreen(relativePosition);

            // Example: a box whose corner maps to (300, 200) with height 24 gives (290, 226), 10
            // left of the box and 2 below its bottom edge.
            return new Point(screenPosition.X - 10, screenPosition.Y + textBox.ActualHeight + 2);
        }

        /// <summary>
        /// A phone passed in is used as is. A null phone is resolved through the helper, which gets
        /// the position under the Phone box and the view. PhoneNum is only changed when a number is
        /// found.
        /// </summary>
        private async Task<PhoneNumber> FindPhoneAsync(Person selectedPatient, PhoneNumber phone)
        {
            if (phone == null)
                phone = await SendAppointmentSMSHelper.GetPersonPhoneNumberAsync(selectedPatient, GetTextBoxPosition(), GetView() as SendMessageView);

            if (phone != null)
                PhoneNum = Phone.JoinPhoneNumber(phone.Prefix, phone.Phone);

            return phone;
        }

        /// <summary>
        /// Rebuilds the bound list in place rather than replacing the collection, so the view keeps
        /// its binding. Refresh forces the view to re-read it.
        /// </summary>
        private void FilterStandardMessages(int idMessageType)
        {
            try
            {
                FilteredStandardMessages.Clear();
                FilteredStandardMessages.AddRange(GetFilteredMessages(idMessageType));
                FilteredStandardMessages.Refresh();
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

        /// <summary>
        /// Lazy filter over StandardMessages, enumerated by AddRange in FilterStandardMessages.
        /// </summary>
        private IEnumerable<ClinicMessageStandardText> GetFilteredMessages(int idMessageType)
        {
            foreach (var sm in StandardMessages)
            {
                if (sm.IdMessageType == idMessageType)
                    yield return sm;
            }
        }

        /// <summary>
        /// Switching mode refilters templates (type 2 when true, 1 when false) and shows or hides
        /// the email fields.
        /// </summary>
        public bool IsEmail
        {
            get => _isEmail;
            set
            {
                _isEmail = value;
                if (value)
                {
                    IsEmailVisibility = Visibility.Visible;
                    FilterStandardMessages(2);
                }
                else
                {
                    IsEmailVisibility = Visibility.Hidden;
                    FilterStandardMessages(1);
                }
                NotifyOfPropertyChange(() => IsEmail);
                // Raising Email and PhoneNum makes the bindings query the indexer again, so the
                // field that just became relevant is validated and the other one's error clears.
                NotifyOfPropertyChange(() => Email);
                NotifyOfPropertyChange(() => PhoneNum);
            }
        }

        public string EmailSubject
        {
            get => _emailSubject;
            set
            {
                _emailSubject = value;
                NotifyOfPropertyChange(() => EmailSubject);
            }
        }

        public ClinicMessageStandardText SelectedStandardMessage
        {
            get => _selectedStandardMessage;
            set
            {
                _selectedStandardMessage = value;
                NotifyOfPropertyChange(() => SelectedStandardMessage);
            }
        }

        public string SelectedFilePath
        {
            get => _selectedFilePath;
            set
            {
                _selectedFilePath = value;
                NotifyOfPropertyChange(() => SelectedFilePath);
            }
        }

        public string SelectedFileName
        {
            get => _selectedFileName;
            set
            {
                _selectedFileName = value;
                NotifyOfPropertyChange(() => SelectedFileName);
            }
        }
        public Visibility IsEmailVisibility
        {
            get => _isEmailVisibility;
            set
            {
                _isEmailVisibility = value;
                NotifyOfPropertyChange(() => IsEmailVisibility);
            }
        }

        public Visibility IsFileSelectedVisibility
        {
            get => _isFileSelectedVisibility;
            set
            {
                _isFileSelectedVisibility = value;
                NotifyOfPropertyChange(() => IsFileSelectedVisibility);
            }
        }

        public bool AllEnabled
        {
            get => _allEnabled;
            set
            {
                _allEnabled = value;
                NotifyOfPropertyChange(() => AllEnabled);
            }
        }

        public string SmsText
        {
            get => _smsText;
            set
            {
                _smsText = value;
                NotifyOfPropertyChange(() => SmsText);

                // Example: a 100-character text leaves 155. Nothing clamps the value, so text over
                // 255 characters gives a negative count.
                CharsLeft = messageMaxLength - SmsText?.Length ?? 0;
            }
        }

        public string PhoneNum
        {
            get => _phoneNum;
            set
            {
                _phoneNum = value;
                NotifyOfPropertyChange(() => PhoneNum);
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                NotifyOfPropertyChange(() => Email);
            }
        }

        public int CharsLeft
        {
            get => _charsLeft;
            set
            {
                _charsLeft = value;
                NotifyOfPropertyChange(() => CharsLeft);
            }
        }

        public Visibility PatientSelectedVisibility
        {
            get => _patientSelectedVisibility;
            set
            {
                _patientSelectedVisibility = value;
                NotifyOfPropertyChange(() => PatientSelectedVisibility);
            }
        }

        public Visibility PatientNotSelectedVisibility
        {
            get => _patientNotSelectedVisibility;
            set
            {
                _patientNotSelectedVisibility = value;
                NotifyOfPropertyChange(() => PatientNotSelectedVisibility);
            }
        }

        public Person SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                _selectedPatient = value;
                NotifyOfPropertyChange(() => SelectedPatient);
            }
        }

        public Appointment Appointment { get; }

        public PhoneNumber SelectedPhone { get; }

        /// <summary>
        /// Only the address for the current mode is checked. A failing field returns the short key
        /// "Phone" or "Email", and every other property returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case "PhoneNum":
                        if (!IsEmail)
                        {
                            if (string.IsNullOrEmpty(PhoneNum) || !PhoneNumberUtils.CheckIfValidMobileNumber(PhoneNum))
                                return "Phone";
                        }
                        break;
                    case "Email":
                        if (IsEmail)
                        {
                            if (string.IsNullOrEmpty(Email) || !Email.IsValidEmailFormat())
                                return "Email";
                        }
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Runs from each constructor. If the fetch throws, the error is shown and the list holds
        /// only the "No template" entry.
        /// </summary>
        public async Task LoadStandardMessages()
        {
            try
            {
                StandardMessages.Clear();
                // Added before the fetch, so it stays the first entry and is there even when the
                // fetch fails.
                StandardMessages.Add(new ClinicMessageStandardText { Title = "No template", Text = "" });
                List<ClinicMessageStandardText> smList = await _endpointFactory.MessagesEndPoint.GetAllClinicMessageStandardTextsByIdClinic(
                    SharedData.SelectedClinic.IdClinic);
                StandardMessages.AddRange(smList);
                // Filtering again here brings the fetched templates into the view, because the
                // filter run from the IsEmail setter may have seen only the "No template" entry.
                FilterStandardMessages(IsEmail ? 2 : 1);

                SelectedStandardMessage = StandardMessages.Where(sm => sm.IdMessageCategory == idMessageCategory)
                    .FirstOrDefault();

                // If the lookup finds nothing, no template is chosen and the text stays as it is.
                // Text the caller passed in is kept.
                if (string.IsNullOrEmpty(SmsText) && SelectedStandardMessage != null)
                    StandardMessageChanged(SelectedStandardMessage);
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

        /// <summary>
        /// Event entry point that routes any failure from the person picker to the error view.
        /// </summary>
        public async Task SelectPerson(object sender, EventArgs args)
        {
            try
            {
                await StartSelectPersonView();
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

        /// <summary>
        /// Asks the helper for one of the patient's numbers, positioned under the Phone box. With
        /// no patient nothing happens, and a null result keeps the current number.
        /// </summary>
        public async Task SelectPhone(object sender, EventArgs args)
        {
            try
            {
                if (SelectedPatient != null)
                {
                    var phone = await SendAppointmentSMSHelper.GetPersonPhoneNumberAsync(SelectedPatient, GetTextBoxPosition(), GetView() as SendMessageView);
                    if (phone != null)
                        PhoneNum = Phone.CreateFullPhoneNumber(phone.Prefix, phone.Phone);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on selecting phone");
            }
        }

        /// <summary>
        /// The picker is called synchronously; a null result, such as a cancelled pick, changes
        /// nothing.
        /// </summary>
        private async Task StartSelectPersonView()
        {
            try
            {
                var person = PersonViewHelper.SelectPerson(_endpointFactory, 80, 140);
                if (person != null)
                {
                    SelectedPatient = person;
                    PatientSelectedVisibility = Visibility.Visible;
                    PatientNotSelectedVisibility = Visibility.Hidden;
                    // Takes the person's first available number, or clears PhoneNum when there is
                    // none.
                    var phone = SendAppointmentSMSHelper.GetPersonPhoneNumberFirstOrDefault(SelectedPatient);
                    PhoneNum = phone != null ? Phone.CreateFullPhoneNumber(phone.Prefix, phone.Phone) : string.Empty;
                    Email = SelectedPatient.Email;
                    var placeholderModels = new List<object> { SelectedPatient };
                    // Replaces any typed text with the last applied template, filled for the new
                    // person only, without appointment data. Before any template is applied, the
                    // text becomes empty.
                    SmsText = PlaceHolderHelper.ReplacePlaceHolders(_defaultSmsText, placeholderModels);
                }
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }
        /// <summary>
        /// Restores the selected template's raw text with placeholders unfilled, or empties the
        /// text when no template is selected.
        /// </summary>
        public void UnSelectPerson()
        {
            PatientSelectedVisibility = Visibility.Hidden;
            PatientNotSelectedVisibility = Visibility.Visible;
            SelectedPatient = null;
            if (this.SelectedStandardMessage != null)
            {
                SmsText = SelectedStandardMessage.Text;
            }
            else
            {
                SmsText = "";
            }
        }

        /// <summary>
        /// Opens the patient editor as a modal child of this view. Without a selected patient it
        /// does nothing.
        /// </summary>
        public async Task EditPatient()
        {
            if (SelectedPatient != null)
            {
                var personWithMaxPersonNo = SharedData.People.Aggregate((p1, p2) => p1.PersonNo > p2.PersonNo ? p1 : p2);

                AddNewPatientView addNewPatientView = new AddNewPatientView();
                addNewPatientView.Owner = GetView() as SendMessageView;
                AddNewPatientViewModel personView2VM = new AddNewPatientViewModel(_endpointFactory, SelectedPatient, "");
                ViewModelBinder.Bind(personView2VM, addNewPatientView, null);
                // Only a confirmed dialog copies the edited person back and refreshes phone and
                // email from it.
                if ((bool)addNewPatientView.ShowDialog())
                {
                    SelectedPatient = personView2VM.Person;
                    PhoneNum = Phone.CreateFullPhoneNumber(SelectedPatient.PrefixPhone1, SelectedPatient.Phone1);
                    Email = SelectedPatient.Email;
                }
            }
        }

        /// <summary>
        /// Combo-box handler. A cleared selection empties the subject and leaves the text as it is,
        /// while a template selection applies that template.
        /// </summary>
        public void MessageSelected(ComboBox cb, EventArgs args)
        {
            if (cb.SelectedItem != null)
            {
                if (cb.SelectedItem is ClinicMessageStandardText mst)
                {
                    StandardMessageChanged(mst);
                }
            }
            else
                EmailSubject = string.Empty;
        }

        /// <summary>
        /// Applying a template always overwrites SmsText, so typed text is lost. The subject
        /// changes only in email mode.
        /// </summary>
        private void StandardMessageChanged(ClinicMessageStandardText mst)
        {
            // Must stay ahead of the send, because InsertMessageLog copies this category into the
            // log entry.
            idMessageCategory = mst.IdMessageCategory;
            _defaultSmsText = mst.Text;

            // A template whose id equals "" skips placeholder filling and its text is copied
            // unchanged.
            if (mst.IdClinicMessageStandardText != "")
            {
                if (IsEmail)
                    EmailSubject = mst.Subject;

                var placeholderModels = new List<object>();
                if (SelectedPatient != null)
                    placeholderModels.Add(SelectedPatient);

                if (Appointment != null)
                    placeholderModels.Add(Appointment);

                // The patient and appointment that are present are passed to the placeholder
                // filler. With neither, the raw text is used.
                SmsText = !placeholderModels.IsNullOrEmpty() ?
                    PlaceHolderHelper.ReplacePlaceHolders(mst.Text, placeholderModels) :
                    mst.Text;
            }
            else
            {
                if (IsEmail)
                    EmailSubject = mst.Subject;

                SmsText = mst.Text;
            }
        }

        /// <summary>
        /// The mode decides the channel; validation errors from the indexer do not block this call.
        /// </summary>
        public async Task SendMessage()
        {
            if (!IsEmail)
            {
                await SendSmsMessage();
            }
            else
            {
                await SendEmailMessage();
            }
        }

        /// <summary>
        /// Sends the current text to PhoneNum for the selected clinic; on failure the dialog stays
        /// open with its content.
        /// </summary>
        public async Task SendSmsMessage()
        {
            var sms = new SmsMessage();
            sms.Text = SmsText;
            sms.To = PhoneNum;
            sms.IdClinic = SharedData.SelectedClinic.IdClinic;

            if (await MessageHelper.TrySendSms(_endpointFactory, SelectedPatient, sms))
            {
                // InsertMessageLog reports its own errors, and the screen is asked to close
                // without waiting for the log request.
                InsertMessageLog(sms.Text, sms.To, Enums.MessageTypes.Sms);
                this.TryCloseAsync();
            }
        }

        /// <summary>
        /// Logs a sent message for the selected patient and clinic. Any failure, including a null
        /// SelectedPatient, goes to the error handler instead of the caller.
        /// </summary>
        private async Task InsertMessageLog(string text, string to, Enums.MessageTypes type)
        {
            try
            {
                MessageLog messageLog = new MessageLog();
                messageLog.Contact = to;
                messageLog.IdClinic = SharedData.SelectedClinic.IdClinic;
                messageLog.IdPerson = SelectedPatient.IdPerson;
                messageLog.IdMessageType = (int)type;
                // The enum member name becomes the title, for example "Sms" or "Email".
                messageLog.Title = type.ToString();
                messageLog.Text = text;
                messageLog.Date = DateTime.Now;
                // Marked delivered because both send paths call this only after the send helper
                // reports success.
                messageLog.Delivered = true;
                messageLog.IdMessageCategory = idMessageCategory;
                messageLog.IdPractitoner = "";
                await _endpointFactory.MessagesEndPoint.InsertMessageLog(messageLog);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Failed to insert message log");
            }
        }

        /// <summary>
        /// The email body is the same SmsText the editor shows, sent as HTML, and the subject comes
        /// from the last template or the user.
        /// </summary>
        public async Task SendEmailMessage()
        {
            var email = new EmailMessage();
            email.Attachments = new List<EmailAttachment>();
            email.IdClinic = SharedData.SelectedClinic.IdClinic;
            email.HTMLBody = SmsText;
            email.To = Email;
            email.Subject = EmailSubject;

            foreach (var attachment in AttachmentList)
            {
                var emailAttachment = new EmailAttachment();
                // Each attachment is read fully into memory at send time. A file that cannot be
                // read throws from here, and nothing is sent.
                byte[] bytes = File.ReadAllBytes(attachment.Path);
                emailAttachment.FileName = attachment.Name;
                emailAttachment.Attachment = bytes;
                email.Attachments.Add(emailAttachment);
            }

            // On success the email body is logged, the screen is asked to close, and neither step
            // is awaited.
            if (await MessageHelper.TrySendEmail(_endpointFactory, SelectedPatient, email))
            {
                InsertMessageLog(email.HTMLBody, email.To, Enums.MessageTypes.Email);
                this.TryCloseAsync();
            }
        }

        /// <summary>
        /// Adds one file per confirmed dialog. The same file can be added more than once, and a
        /// cancelled dialog adds nothing.
        /// </summary>
        public void SelectAttachment()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Attachment attachment = new Attachment();
                    // SafeFileName is the bare name shown to the user, and FileName is the full
                    // path read at send time.
                    attachment.Name = openFileDialog.SafeFileName;
                    attachment.Path = openFileDialog.FileName;
                    AttachmentList.Add(attachment);
                }
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }

        }
        /// <summary>
        /// The button sits in the attachment item template, so its DataContext is the row's
        /// Attachment. A non-Attachment context becomes null and nothing is removed.
        /// </summary>
        public void RemoveAttachment(Button source, EventArgs args)
        {
            var attachment = source.DataContext as Attachment;
            AttachmentList.Remove(attachment);
        }

        /// <summary>
        /// Same close request the send paths make after a successful send.
        /// </summary>
        public void Close()
        {
            this.TryCloseAsync();
        }

        /// <summary>
        /// Runs a create, update and read cycle against the note endpoints of the selected clinic.
        /// Every exception, including the one First throws when the clinic has no note types, is
        /// caught and dropped.
        /// </summary>
        public async Task TestNotesAsync()
        {
            try
            {
                // The inserted note uses the first note type the clinic returns and fixed text,
                // priority and initials.
                var types = await SharedData.EndpointFactory.ClinicNoteTypeEndpoint.GetAllByIdClinic(SharedData.SelectedClinic.IdClinic);
                await SharedData.EndpointFactory.NoteEndpoint.Insert
                    (new Note
                    {
                        IdClinic = SharedData.SelectedClinic.IdClinic,
                        DateToDo = DateTime.Now,
                        EntryDate = DateTime.Now,
                        IdClinicNoteType = types.First().IdClinicNoteType,
                        IdPriority = (int)Enums.Priority.High,
                        Text = "Sample test",
                        UserInitials = "TU"
                    });

                // Takes whichever note GetAll returns first, which need not be the one just
                // inserted, and marks it finished.
                var note = (await SharedData.EndpointFactory.NoteEndpoint.GetAll(SharedData.SelectedClinic.IdClinic)).FirstOrDefault();
                if (note != null)
                {
                    note.FinishedDate = DateTime.Now;
                    await SharedData.EndpointFactory.NoteEndpoint.Update(note);

                    // Both reads are issued for their calls alone; their results are discarded.
                    await SharedData.EndpointFactory.NoteEndpoint.GetNew(SharedData.SelectedClinic.IdClinic);
                    await SharedData.EndpointFactory.NoteEndpoint.GetAll(SharedData.SelectedClinic.IdClinic);
                }
            }
            catch (Exception) { }
        }
    }
}
