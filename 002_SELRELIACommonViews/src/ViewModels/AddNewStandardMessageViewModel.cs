/*
 * Creates or edits a clinic standard message text for SMS, e-mail or letter. The constructor
 * copies the shared categories, placeholders and data owners, then either fills the fields from a
 * given text or picks the first category and owner for a new one. It then sets the channel flags
 * from the message type id, and their setters show or hide the title and subject fields.
 * Placeholders are filtered to the selected data owner, and a clicked placeholder is appended to
 * Text. SaveStandardMessage checks the title, inserts or updates, reloads SharedData's standard
 * messages and closes with true.
 */
namespace SELRELIA.CommonViews.ViewModels
{
    using Caliburn.Micro;
    using SELRELIA.CommonViews.Common;
    using SELRELIA.CommonViews.Views;
    using SELRELIA.Library.Api;
    using SELRELIA.Library.Classes;
    using SELRELIA.Translations;
    using PelleZo.ApiResponse;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public class AddNewStandardMessageViewModel : Screen
    {
        public MessageCategory _selectedMessageCategory;

        private DataOwner _selectedDataOwner;
        /// <summary>
        /// Limit used only to compute CharsLeft; Text is not cut, so 260 characters give CharsLeft
        /// -5.
        /// </summary>
        private int messageMaxLength = 255;
        private string _text = string.Empty;
        private string _title = string.Empty;
        private bool _isEmail = true;
        private Visibility _isSubjectVisibility = Visibility.Hidden;
        private string _emailSubject = string.Empty;
        private bool _IsTypeEnabled = true;

        private EndpointFactory _endpointFactory;

        public ClinicMessageStandardText ClinicMessageStandardText;

        /// <summary>
        /// A null mst means a new text; isTypeFixed becomes IsTypeEnabled only for new texts, and a
        /// non-empty source replaces the default header.
        /// </summary>
        public AddNewStandardMessageViewModel(EndpointFactory endpointFactory, ClinicMessageStandardText mst, int idMessageType, bool isTypeFixed = true, string source = "")
        {
            this.IsSubjectVisibility = Visibility.Hidden;
            this.IsTitleVisibility = Visibility.Visible;
            _endpointFactory = endpointFactory;

            this.LoadStaticData();
            // For an existing text this value is overwritten below by the category check.
            this.IsTypeEnabled = isTypeFixed;

            if (mst != null)
            {
                this.ClinicMessageStandardText = mst;
                this.CharsLeft = this.messageMaxLength - this.ClinicMessageStandardText.Text.Length;

                this.IsDefault = this.ClinicMessageStandardText.IsDefault;

                this.Title = this.ClinicMessageStandardText.Title;
                this.Text = this.ClinicMessageStandardText.Text;
                this.EmailSubject = this.ClinicMessageStandardText.Subject;

                // The text's category must exist in SharedData.MessageCategories; if none matches,
                // the value is null and the next line throws.
                this.SelectedMessageCategory = SharedData.MessageCategories!.Where(mc => mc.IdMessageCategory == this.ClinicMessageStandardText.IdMessageCategory).FirstOrDefault()!;
                // Example: a category with IdMessageCategory 1 enables the type choice, while any
                // other id disables it.
                this.IsTypeEnabled = this.SelectedMessageCategory.IdMessageCategory == 1;

                DataOwner? categoryOwner = null;
                if (this.SelectedMessageCategory.IdDataOwner.HasValue)
                {
                    // The category's owner is selected when it is in the list; otherwise the
                    // first loaded owner is used.
                    categoryOwner = this.GetPossibleDataOwner(this.SelectedMessageCategory.IdDataOwner.Value);
                }

                // GetPossibleDataOwner returns null when the owner is missing, so the fallback
                // applies; an empty owner list makes the index throw.
                this.SelectedDataOwner = categoryOwner ?? DataOwners[0];
            }
            else
            {
                this.CharsLeft = 255;
                // A new text needs at least one category and one data owner, otherwise the index
                // throws.
                this.SelectedMessageCategory = MessageCategories[0];
                this.SelectedDataOwner = DataOwners[0];
                // Must be set before the channel flags below, because their setters read it to
                // decide title visibility.
                _isNewMessage = true;
            }

            // Order matters: IsEmail false hides the subject, then IsSMS or IsLetter adjusts
            // further. New SMS shows only the title; a new letter keeps the title and hides the
            // subject; existing e-mail or letter shows only the subject; existing SMS hides both.
            this.IsEmail = idMessageType == 2;
            this.IsSMS = idMessageType == 1;
            this.IsLetter = idMessageType == 3;

            if (source != string.Empty)
            {
                this.Header = source;
            }
            else
            {
                this.Header = Resources.standardMessage;
            }
            // Needs SelectedDataOwner set above, since filtering compares each placeholder's
            // IdDataOwner to it.
            this.FilterPlaceholders();
        }

        public bool IsEmail
        {
            get
            {
                return _isEmail;
            }

            set
            {
                _isEmail = value;
                // A new e-mail shows both title and subject; an existing one hides the title so
                // only the subject is editable.
                if (value && _isNewMessage)
                {
                    this.IsTitleVisibility = Visibility.Visible;
                    this.IsSubjectVisibility = Visibility.Visible;
                }
                else if (value && !_isNewMessage)
                {
                    this.IsSubjectVisibility = Visibility.Visible;
                    this.IsTitleVisibility = Visibility.Hidden;
                }
                else
                {
                    this.IsSubjectVisibility = Visibility.Hidden;
                }

                NotifyOfPropertyChange(() => IsEmail);
            }
        }

        public bool IsSMS
        {
            get
            {
                return _isSMS;
            }

            set
            {
                _isSMS = value;
                // Setting false changes no visibility; only IsEmail's false branch hides the
                // subject.
                if (value && _isNewMessage)
                {
                    this.IsTitleVisibility = Visibility.Visible;
                    this.IsSubjectVisibility = Visibility.Hidden;
                }
                else if (value && !_isNewMessage)
                {
                    this.IsSubjectVisibility = Visibility.Hidden;
                    this.IsTitleVisibility = Visibility.Hidden;
                }

                NotifyOfPropertyChange(() => IsSMS);
            }
        }

        private bool _isSMS;
        private bool _isNewMessage;
        private Visibility _isTitleVisibility;

        public bool _isLetter { get; private set; }

        public bool IsLetter
        {
            get
            {
                return _isLetter;
            }

            set
            {
                _isLetter = value;
                // Only an existing letter changes visibility; a new letter keeps whatever the
                // other setters left.
                if (value && !_isNewMessage)
                {
                    this.IsSubjectVisibility = Visibility.Visible;
                    this.IsTitleVisibility = Visibility.Hidden;
                }

                NotifyOfPropertyChange(() => IsLetter);
            }
        }


        public Visibility IsSubjectVisibility
        {
            get
            {
                return this._isSubjectVisibility;
            }
            set
            {
                this._isSubjectVisibility = value;
                this.NotifyOfPropertyChange(() => this.IsSubjectVisibility);
            }
        }

        public Visibility IsTitleVisibility
        {
            get
            {
                return this._isTitleVisibility;
            }
            set
            {
                this._isTitleVisibility = value;
                this.NotifyOfPropertyChange(() => this.IsTitleVisibility);
            }
        }

        public bool IsTypeEnabled
        {
            get
            {
                return this._IsTypeEnabled;
            }
            set
            {
                this._IsTypeEnabled = value;
                this.NotifyOfPropertyChange(() => this.IsTypeEnabled);
            }
        }

        public string EmailSubject
        {
            get
            {
                return this._emailSubject;
            }
            set
            {
                this._emailSubject = value;
                this.NotifyOfPropertyChange(() => this.EmailSubject);
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                this.NotifyOfPropertyChange(() => this.Title);
            }
        }

        public DataOwner SelectedDataOwner
        {
            get
            {
                return this._selectedDataOwner;
            }
            set
            {
                this._selectedDataOwner = value;
                this.NotifyOfPropertyChange(() => this.SelectedDataOwner);
            }
        }

        public MessageCategory SelectedMessageCategory
        {
            get
            {
                return this._selectedMessageCategory;
            }
            set
            {
                this._selectedMessageCategory = value;
                this.NotifyOfPropertyChange(() => this.SelectedMessageCategory);
            }
        }

        public int CharsLeft
        {
            get
            {
                return this._charsLeft;
            }
            set
            {
                this._charsLeft = value;
                this.NotifyOfPropertyChange(() => this.CharsLeft);
            }
        }

        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
                this.NotifyOfPropertyChange(() => this.Text);
                // Example: 200 characters give CharsLeft 55; this is what keeps the counter
                // current as the user types or a placeholder is added.
                this.CharsLeft = this.messageMaxLength - this.Text.Length;
            }
        }

        public TextBox TextBox { get; set; }

        public BindableCollection<TextPlaceHolder> FilteredPlaceholders { get; set; } = [];

        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }

            set
            {
                _isDefault = value;

                NotifyOfPropertyChange(() => this.IsDefault);
            }
        }

        public string Header { get; }
        private int _charsLeft;
        private bool _isDefault;

        /// <summary>
        /// Despite the null-forgiving operator, FirstOrDefault returns null when no owner has that
        /// id; the constructor relies on that to fall back.
        /// </summary>
        DataOwner GetPossibleDataOwner(int idDataOwner)
        {
            return this.DataOwners.FirstOrDefault(d => d.IdDataOwner == idDataOwner)!;
        }

        public BindableCollection<MessageCategory> MessageCategories { get; set; }

        public BindableCollection<TextPlaceHolder> Placeholders { get; set; }

        public BindableCollection<DataOwner> DataOwners { get; set; }

        public BindableCollection<DataOwner> PossibleDataOwners { get; set; }

        /// <summary>
        /// Copies the shared lists so that later edits to these collections do not change
        /// SharedData.
        /// </summary>
        private void LoadStaticData()
        {
            this.MessageCategories = new BindableCollection<MessageCategory>(SharedData.MessageCategories!);
            this.Placeholders = new BindableCollection<TextPlaceHolder>(SharedData.TextPlaceHolders!);
            this.DataOwners = new BindableCollection<DataOwner>(SharedData.DataOwnerCollection!);
        }

        private void FilterPlaceholders()
        {
            // The collection is emptied and refilled in place, so the same instance stays bound to
            // the view.
            FilteredPlaceholders.Clear();

            foreach (var po in this.Placeholders)
            {
                if (po.IdDataOwner == this.SelectedDataOwner.IdDataOwner)
                {
                    this.FilteredPlaceholders.Add(po);
                }
            }
        }

        /// <summary>
        /// The SelectedDataOwner setter does not refilter; placeholders follow a new owner only
        /// when this action runs.
        /// </summary>
        public void SelectedDataOwnerChanged()
        {
            FilterPlaceholders();
        }

        public void AddPlaceholderToText(Button b, EventArgs args)
        {
            try
            {
                // The clicked button's DataContext is the placeholder; its token is appended at
                // the end of Text, not at the caret.
                TextPlaceHolder? tph = (b as FrameworkElement)!.DataContext as TextPlaceHolder;
                this.Text += tph!.PlaceHolder;

                // Puts the caret after the appended token; TextboxLoaded must have run first,
                // otherwise TextBox is null and the error view is shown.
                this.TextBox.CaretIndex = this.TextBox.Text.Length;
            }
            catch (Exception e)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(e);
            }
        }

        public void TextboxLoaded(TextBox tb, EventArgs args)
        {
            this.TextBox = tb;
        }

        public void Close()
        {
            TryCloseAsync();
        }

        public async Task SaveStandardMessage()
        {
            try
            {
                // Only the title is checked; an empty Text or subject is saved as is.
                if (string.IsNullOrEmpty(this.Title))
                {
                    InfoView infoView = new InfoView();

                    string message = Resources.messageError;
                    string detail = Resources.messageTitleMissing;

                    InfoViewModel viewModel = new InfoViewModel(message, detail);

                    ViewModelBinder.Bind(viewModel, infoView, null);

                    infoView.ShowDialog();

                    return;
                }

                ClinicMessageStandardText request = new ClinicMessageStandardText();
                // Sent as false whatever the IsDefault property shows.
                request.IsDefault = false;
                request.IdClinic = SharedData.SelectedClinic.IdClinic;
                request.IdMessageCategory = SelectedMessageCategory!.IdMessageCategory;
                request.Text = this.Text;
                request.Title = this.Title;

                // SMS is saved as type 1 and the subject is dropped; e-mail and letters keep the
                // subject.
                if (!IsEmail && !IsLetter)
                {
                    request.IdMessageType = 1; /*SMS*/
                    request.Subject = string.Empty;
                }
                else
                {
                    // When both IsEmail and IsLetter are true, e-mail wins and type 2 is sent.
                    request.IdMessageType = IsEmail ? 2 : 3; /*EMAIL or LETTER*/
                    request.Subject = this.EmailSubject;
                }

                // Insert or update depends only on whether the constructor received an existing
                // text, whose id is copied into the request.
                if (this.ClinicMessageStandardText == null)
                {
                    await this._endpointFactory.MessagesEndPoint.InsertClinicMessageStandardText(request);
                }
                else
                {
                    request.IdClinicMessageStandardText = this.ClinicMessageStandardText.IdClinicMessageStandardText;
                    await this._endpointFactory.MessagesEndPoint.UpdateClinicMessageStandardText(request);
                }

                // Reloads the shared standard messages after the write so they include the change.
                await SharedData.LoadStandardMessages(_endpointFactory);

                // Closing with true happens only after a successful save; on an exception the
                // window stays open with the error view.
                TryCloseAsync(true);
            }
            catch (Exception e)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(e);
            }
        }

        public void TogglePressed()
        {
            // Follows IsEmail alone, so a letter hides the subject here even though the IsLetter
            // setter can show it.
            if (!IsEmail)
            {
                this.IsSubjectVisibility = Visibility.Hidden;
            }
            else
            {
                this.IsSubjectVisibility = Visibility.Visible;
            }
        }
    }
}
