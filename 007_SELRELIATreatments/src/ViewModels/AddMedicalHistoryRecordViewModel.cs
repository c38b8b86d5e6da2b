/*
 * Backs a screen for adding or editing one medical history entry: a rich text editor with a
 * formatting toolbar, a toolbox of clinic snippet buttons, and fields for date, category,
 * practitioner and tooth, saved to the clinic endpoint as RTF. The view hands in its RichTextBox
 * through LoadRichTextBox, and most editor handlers, SetEdit and SaveMedicalHistoryRecord read
 * that control, so it must be set first. The constructor starts the group, item and category loads
 * without awaiting them. SetEdit switches to edit mode and fills the form from an existing record.
 * SaveMedicalHistoryRecord and SetAddingNew switch back to add mode.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace SELRELIA.Treatments.ViewModels
{
    public class AddMedicalHistoryRecordViewModel : Screen
    {
        private EndpointFactory _endpointFactory;
        /// <summary>
        /// The editor control passed in by LoadRichTextBox; it stays null until then.
        /// </summary>
        private RichTextBox _richText;
        private bool _boldIsChecked;
        private bool _italicIsChecked;
        private bool _underlineIsChecked;
        private bool _alignLeftIsChecked;
        private bool _alignCenterIsChecked;
        private bool _alignRightIsChecked;
        private bool _strikeoutIsChecked;
        private string _selectedTooth;
        /// <summary>
        /// Image folder under the working directory at construction time, e.g. C:\App\Images, from
        /// which the constructor builds the toolbar icon paths.
        /// </summary>
        private string _source = Directory.GetCurrentDirectory() + "\\Images";
        private bool _IsCalendarOpen;
        private Calendar _CalendarDateOn;
        private SolidColorBrush _dateBorder;
        private bool _isBorderRed;
        /// <summary>
        /// Set by the TextChanged and KeyDown handlers whenever the editor content is touched.
        /// </summary>
        private bool dataChanged;
        private string _dateString = "";
        /// <summary>
        /// Default record date, from the constructor argument or today; ResetCalendar restores
        /// DateString to it.
        /// </summary>
        private DateTime selectedDateApp = DateTime.Today;
        private Visibility _isXvisible = Visibility.Collapsed;

        private Visibility _isEditing = Visibility.Collapsed;

        public string IdTreatment { get; set; }
        public string SelectedTooth {
            get { return _selectedTooth; }
            set {
                _selectedTooth = value;
                NotifyOfPropertyChange(() => SelectedTooth);
            }
        }
        public string Bold { get; set; }
        public string Italic { get; set; }
        public string Underline { get; set; }
        public string Strikeout { get; set; }
        public string Textcolor { get; set; }
        public string Backcolor { get; set; }
        public string Alignleft { get; set; }
        public string Aligncenter { get; set; }
        public string Alignright { get; set; }
        public string Bulletlist { get; set; }
        public string Numberslist { get; set; }
        public SolidColorBrush CurrentColor { get; set; }
        public BindableCollection<ClinicMHToolboxGroup> _mhGroups { get; set; }
        public BindableCollection<ClinicMHToolboxItem> _mhSubgroups { get; set; }
        public BindableCollection<ClinicMHToolboxItem> _currentMhSubgroups { get; set; }
        public Person Person { get; set; }
        public MedicalHistory SelectedMHRecord { get; set; }



        /// <summary>
        /// The date formatted here as dd.MM.yyyy becomes both the initial DateString and the value
        /// ResetCalendar returns to, so a caller passing 2024-03-05 gets "05.03.2024" in the date
        /// box.
        /// </summary>
        public AddMedicalHistoryRecordViewModel(EndpointFactory ef, DateTime? selectedDate = null)
        {
            this._endpointFactory = ef;
            this.Bold = _source + "\\Bold.png";
            this.Italic = _source + "\\Italic.png";
            this.Underline = _source + "\\Underline.png";
            this.Strikeout = _source + "\\Strikeout.png";
            this.Alignleft = _source + "\\Alignleft.png";
            this.Aligncenter = _source + "\\Aligncenter.png";
            this.Alignright = _source + "\\Alignright.png";
            this.Bulletlist = _source + "\\Bulletlist.png";
            this.Numberslist = _source + "\\Numberslist.png";
            this.Textcolor = _source + "\\Textcolor.png";
            this.Backcolor = _source + "\\Backcolor.png";
            CurrentColor = new SolidColorBrush(Colors.Black);

            // Both loads are started without awaiting; the constructor returns before their
            // results arrive, and MhGroups, MhSubGroups and MhCategories are filled when each
            // endpoint call completes.
            LoadMhGroups();
            LoadCategories();

            // Copies the shared active practitioner list at construction, so later changes to
            // SharedData.ActivePractitioners are not picked up by this screen.
            this.Practitioners = new BindableCollection<Employee>(SharedData.ActivePractitioners);

            this.selectedDateApp = selectedDate ?? DateTime.Today;
            DateString = selectedDateApp.ToString("dd.MM.yyyy");

            // #fc9ac7 is the color DateBorder treats as the non-error state; setting it here
            // leaves IsBorderRed false.
            DateBorder = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fc9ac7"));

            // Builds a blank "No Value" entry followed by 11–18, 21–28, 31–38 and 41–48, 33 items
            // in all, with each item's key and display text the same number.
            Numbers = new BindableCollection<NumberItem>();
            Numbers.Add(new NumberItem("", "No Value"));
            Numbers = new BindableCollection<NumberItem>(Numbers.Concat(
                Enumerable.Range(11, 8).Select(i => new NumberItem(i.ToString(), i.ToString())))
                .Concat(Enumerable.Range(21, 8).Select(i => new NumberItem(i.ToString(), i.ToString())))
                .Concat(Enumerable.Range(31, 8).Select(i => new NumberItem(i.ToString(), i.ToString())))
                .Concat(Enumerable.Range(41, 8).Select(i => new NumberItem(i.ToString(), i.ToString()))));
            // Starts empty rather than null, which lets SelectTeeth open its dialog straight away.
            SelectedTooth = string.Empty;
        }
        /// <summary>
        /// Picks the practitioner whose IdEmployee matches, or the first one when the id is null or
        /// empty; an id with no match yields null. The pick is also kept in _treatmentEmployee so
        /// SetAddingNew can restore it.
        /// </summary>
        public void TreatmentPractitionerChanged(string idEmployee)
        {
            if (!string.IsNullOrEmpty(idEmployee))
                this.SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == idEmployee).FirstOrDefault();
            else
                this.SelectedPractitioner = Practitioners.FirstOrDefault();

            _treatmentEmployee = SelectedPractitioner;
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
        /// IsBorderRed follows the brush: it is false only when the color equals #fc9ac7 and true
        /// for any other color, not only red.
        /// </summary>
        public SolidColorBrush DateBorder
        {
            get { return _dateBorder; }
            set
            {
                _dateBorder = value;
                if (value.Color == (Color)ColorConverter.ConvertFromString("#fc9ac7"))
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
        /// <summary>
        /// Colors the date border while the text is typed. Text of length 8 or 10 is parsed with
        /// DateTime.TryParse using the current culture and gets the default or red border. Length
        /// below 8 or exactly 9 gets red, and longer text or null leaves the border as it was.
        /// </summary>
        public string DateString
        {
            get { return _dateString; }
            set
            {
                _dateString = value;
                // The field is assigned before this check, so reading DateString below returns the
                // new value.
                if (!Microsoft.IdentityModel.Tokens.CollectionUtilities.IsNullOrEmpty(value) && (value.Length == 8 || value.Length == 10))
                {
                    if (DateTime.TryParse(DateString, out _))
                        DateBorder = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fc9ac7"));
                    else
                        DateBorder = new SolidColorBrush(Colors.Red);
                }
                else if (value != null)
                {
                    // Example: "5.3.24" (6 characters) turns red, "05.03.202" (9) turns red, and
                    // "05.03.2024" (10) is parsed.
                    if (value.Length < 8 || value.Length == 9)
                        DateBorder = new SolidColorBrush(Colors.Red);
                }

                NotifyOfPropertyChange(() => DateString);
            }
        }
        /// <summary>
        /// The Calendar control captured by CalendarLoaded; SelectedDatesChanged reads its
        /// SelectedDate.
        /// </summary>
        public Calendar CalendarDateOn
        {
            get { return _CalendarDateOn; }
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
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
        /// <summary>
        /// With no initializer this starts as Visibility.Visible, the enum's default, while
        /// IsEditing starts Collapsed, so the screen opens in add mode.
        /// </summary>
        private Visibility _isAdding;
        public Visibility IsAdding
        {
            get { return _isAdding; }
            set
            {
                _isAdding = value;
                NotifyOfPropertyChange(() => IsAdding);
            }
        }

        public Visibility IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                NotifyOfPropertyChange(() => IsEditing);
            }
        }

        public Visibility IsXvisible
        {
            get { return _isXvisible; }
            set
            {
                _isXvisible = value;
                NotifyOfPropertyChange(() => IsXvisible);
            }
        }

        #region Properties
        /// <summary>
        /// Entries for tooth number selection, built by the constructor.
        /// </summary>
        private BindableCollection<NumberItem> _numbers;
        public BindableCollection<NumberItem> Numbers
        {
            get { return _numbers; }
            set
            {
                _numbers = value;
                NotifyOfPropertyChange(() => Numbers);
            }
        }
        private NumberItem _selectedTootNo;
        public NumberItem SelectedTootNo
        {
            get { return _selectedTootNo; }
            set
            {
                _selectedTootNo = value;
                NotifyOfPropertyChange(() => SelectedTootNo);
            }
        }

        private ClinicMHCategory _selectedCategory;
        public ClinicMHCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                NotifyOfPropertyChange(() => SelectedCategory);
            }
        }
        private BindableCollection<ClinicMHCategory> _mhCategories;
        public BindableCollection<ClinicMHCategory> MhCategories
        {
            get { return _mhCategories; }
            set
            {
                _mhCategories = value;
                NotifyOfPropertyChange(() => MhCategories);
            }
        }
        private BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }
        private Employee _selectedPractitioner;
        public Employee SelectedPractitioner
        {
            get { return _selectedPractitioner; }
            set
            {
                _selectedPractitioner = value;
                NotifyOfPropertyChange(() => SelectedPractitioner);
            }
        }
        /// <summary>
        /// Raised with true by CloseMhToolbox so the hosting code can react to the toolbox being
        /// closed.
        /// </summary>
        public Action<bool> MhToolBoxClosed;
        private string _selectedFontType;
        private string _selectedFontHeight;
        private ObservableCollection<string> _fontHeights;
        private ObservableCollection<string> _fontList;
        /// <summary>
        /// The practitioner chosen for the treatment through TreatmentPractitionerChanged;
        /// SetAddingNew puts it back as the selected practitioner.
        /// </summary>
        private Employee _treatmentEmployee;

        public string SelectedFontType
        {
            get { return _selectedFontType; }
            set
            {
                _selectedFontType = value;
                NotifyOfPropertyChange(() => SelectedFontType);
            }
        }
        public string SelectedFontHeight
        {
            get { return _selectedFontHeight; }
            set
            {
                _selectedFontHeight = value;
                NotifyOfPropertyChange(() => SelectedFontHeight);
            }
        }
        public BindableCollection<ClinicMHToolboxGroup> MhGroups
        {
            get { return _mhGroups; }
            set
            {
                _mhGroups = value;
                NotifyOfPropertyChange(() => MhGroups);
            }
        }
        public BindableCollection<ClinicMHToolboxItem> MhSubGroups
        {
            get { return _mhSubgroups; }
            set
            {
                _mhSubgroups = value;
                NotifyOfPropertyChange(() => MhSubGroups);
            }
        }
        public BindableCollection<ClinicMHToolboxItem> CurrentMhSubgroups
        {
            get { return _currentMhSubgroups; }
            set
            {
                _currentMhSubgroups = value;
                NotifyOfPropertyChange(() => CurrentMhSubgroups);
            }
        }

        public ObservableCollection<string> FontList
        {
            get { return _fontList; }
            set
            {
                _fontList = value;
                NotifyOfPropertyChange(() => FontList);
            }
        }
        public ObservableCollection<string> FontHeights
        {
            get { return _fontHeights; }
            set
            {
                _fontHeights = value;
                NotifyOfPropertyChange(() => FontHeights);
            }
        }
        public bool BoldIsChecked
        {
            get { return _boldIsChecked; }
            set
            {
                _boldIsChecked = value;
                NotifyOfPropertyChange(() => BoldIsChecked);
            }
        }
        public bool ItalicIsChecked
        {
            get { return _italicIsChecked; }
            set
            {
                _italicIsChecked = value;
                NotifyOfPropertyChange(() => ItalicIsChecked);
            }
        }
        public bool UnderlineIsChecked
        {
            get { return _underlineIsChecked; }
            set
            {
                _underlineIsChecked = value;
                NotifyOfPropertyChange(() => UnderlineIsChecked);
            }
        }
        public bool AlignLeftIsChecked
        {
            get { return _alignLeftIsChecked; }
            set
            {
                _alignLeftIsChecked = value;
                NotifyOfPropertyChange(() => AlignLeftIsChecked);
            }
        }
        public bool AlignRightIsChecked
        {
            get { return _alignRightIsChecked; }
            set
            {
                _alignRightIsChecked = value;
                NotifyOfPropertyChange(() => AlignRightIsChecked);
            }
        }
        public bool AlignCenterIsChecked
        {
            get { return _alignCenterIsChecked; }
            set
            {
                _alignCenterIsChecked = value;
                NotifyOfPropertyChange(() => AlignCenterIsChecked);
            }
        }
        public bool StrikeoutIsChecked
        {
            get { return _strikeoutIsChecked; }
            set
            {
                _strikeoutIsChecked = value;
                NotifyOfPropertyChange(() => StrikeoutIsChecked);
            }
        }

        /// <summary>
        /// Set by LoadRichTextBox; the selection, key, color, snippet, save and edit methods all
        /// dereference it.
        /// </summary>
        public RichTextBox RichText
        {
            get { return _richText; }
            set
            {
                _richText = value;
                NotifyOfPropertyChange(() => RichText);
            }
        }
        #endregion

        public void Close()
        {
            TryCloseAsync();
        }
        /// <summary>
        /// Fixed list of sizes offered in the size dropdown; LoadRichTextBox matches the current
        /// selection size against these strings, so a size such as 10.5 finds no entry.
        /// </summary>
        public void LoadFontHeights()
        {
            FontHeights = new ObservableCollection<string>();
            FontHeights.Add("8");
            FontHeights.Add("9");
            FontHeights.Add("10");
            FontHeights.Add("11");
            FontHeights.Add("12");
            FontHeights.Add("14");
            FontHeights.Add("16");
            FontHeights.Add("18");
            FontHeights.Add("20");
            FontHeights.Add("22");
            FontHeights.Add("24");
            FontHeights.Add("26");
            FontHeights.Add("28");
            FontHeights.Add("36");
            FontHeights.Add("48");
            FontHeights.Add("72");
        }
        /// <summary>
        /// Fills the font dropdown with the name of each installed font family, as returned by
        /// ToString.
        /// </summary>
        public void LoadFontList()
        {
            FontList = new ObservableCollection<string>();
            foreach (var font in Fonts.SystemFontFamilies)
            {
                FontList.Add(font.ToString());
            }
        }
        /// <summary>
        /// Called by the view with its editor; it stores the control, gives it focus, fills both
        /// dropdowns and preselects the font and size of the current caret or selection. Errors are
        /// shown in the shared error view rather than rethrown.
        /// </summary>
        public void LoadRichTextBox(RichTextBox rtb)
        {
            try
            {
                RichText = rtb;
                RichText.Focus();
                RichText.CaretBrush = Brushes.Black;
                LoadFontHeights();
                LoadFontList();
                // A collapsed selection gives a range at the caret, whose formatting reflects the
                // text there.
                TextRange tr = new TextRange(RichText.Selection.Start, RichText.Selection.End);
                foreach (string fontF in FontList)
                {
                    // A mixed selection returns DependencyProperty.UnsetValue, whose text matches
                    // no font name, so nothing is preselected in that case.
                    if (fontF == tr.GetPropertyValue(FlowDocument.FontFamilyProperty).ToString())
                    {
                        SelectedFontType = fontF;
                    }
                }
                foreach (string fontH in FontHeights)
                {
                    if (fontH == tr.GetPropertyValue(FlowDocument.FontSizeProperty).ToString())
                    {
                        SelectedFontHeight = fontH;
                    }
                }
            }
            catch (Exception x)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(x);
            }
        }
        /// <summary>
        /// Syncs the toolbar toggle states and dropdowns to the formatting of the new selection.
        /// For a range with mixed formatting GetPropertyValue returns
        /// DependencyProperty.UnsetValue, so the related flag becomes false and the dropdowns keep
        /// their previous value.
        /// </summary>
        public void RichTextControl_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                TextRange tr = new TextRange(RichText.Selection.Start, RichText.Selection.End);
                // FontWeight and FontStyle are compared through their text form, e.g. "Bold" and
                // "Italic".
                if (tr.GetPropertyValue(FlowDocument.FontWeightProperty).ToString() == "Bold")
                {
                    BoldIsChecked = true;
                }
                else
                {
                    BoldIsChecked = false;
                }
                if (tr.GetPropertyValue(FlowDocument.FontStyleProperty).ToString() == "Italic")
                {
                    ItalicIsChecked = true;
                }
                else
                {
                    ItalicIsChecked = false;
                }
                // The comparison is by reference, so a flag is true only when the range reports
                // the shared TextDecorations collection itself; underline and strikeout are tested
                // separately against the same value.
                if (tr.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                {
                    UnderlineIsChecked = true;
                }
                else
                {
                    UnderlineIsChecked = false;
                }
                if (tr.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Strikethrough)
                {
                    StrikeoutIsChecked = true;
                }
                else
                {
                    StrikeoutIsChecked = false;
                }
                // The three alignment flags are only set to true in this method; none of them is
                // set back to false here.
                if (tr.GetPropertyValue(FlowDocument.TextAlignmentProperty).ToString() == "Left")
                {
                    AlignLeftIsChecked = true;
                }
                if (tr.GetPropertyValue(FlowDocument.TextAlignmentProperty).ToString() == "Center")
                {
                    AlignCenterIsChecked = true;
                }
                if (tr.GetPropertyValue(FlowDocument.TextAlignmentProperty).ToString() == "Right")
                {
                    AlignRightIsChecked = true;
                }
                // Only a single, uniform font family or size across the range is copied to the
                // dropdown.
                object fontFamily = tr.GetPropertyValue(FlowDocument.FontFamilyProperty);
                if (fontFamily != DependencyProperty.UnsetValue)
                    SelectedFontType = fontFamily.ToString();
                object fontSize = tr.GetPropertyValue(FlowDocument.FontSizeProperty);
                if (fontSize != DependencyProperty.UnsetValue)
                    SelectedFontHeight = fontSize.ToString();
            }
            catch (Exception x)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(x);
            }
        }// end Method
        /// <summary>
        /// Content edits mark the record as changed.
        /// </summary>
        public void RichTextControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            dataChanged = true;
        }
        /// <summary>
        /// Before each key is handled the dropdown font and size are applied to the selection, so
        /// typed text takes on the values currently shown in the dropdowns.
        /// </summary>
        public void RichTextControl_KeyDown(object sender, KeyEventArgs e)
        {
            dataChanged = true;
            TextRange tr = new TextRange(RichText.Selection.Start, RichText.Selection.End);
            tr.ApplyPropertyValue(FlowDocument.FontFamilyProperty, SelectedFontType);
            tr.ApplyPropertyValue(FlowDocument.FontSizeProperty, SelectedFontHeight);
        }
        public void RichTextControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.B)
            {
                if (BoldIsChecked == false)
                {
                    BoldIsChecked = true;
                }
                else BoldIsChecked = false;
            }
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.I)
            {
                if (ItalicIsChecked == false)
                {
                    ItalicIsChecked = true;
                }
                else ItalicIsChecked = false;
            }
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.U)
            {
                if (UnderlineIsChecked == false)
                {
                    UnderlineIsChecked = true;
                }
                else UnderlineIsChecked = false;
            }
        }
        /// <summary>
        /// Toggles strikethrough on the selection: applies it when absent, removes all decorations
        /// when the selection is exactly strikethrough.
        /// </summary>
        public void ToolStripButtonStrikeout_Click(object sender)
        {
            try
            {
                TextRange tr = new TextRange(RichText.Selection.Start, RichText.Selection.End);
                // For a selection that mixes decorations the value is
                // DependencyProperty.UnsetValue, the cast throws, and the catch shows the error
                // view instead of changing the text.
                TextDecorationCollection tDecorations = (TextDecorationCollection)RichText.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
                if (tDecorations == null || !tDecorations.Equals(TextDecorations.Strikethrough))
                    tDecorations = TextDecorations.Strikethrough;
                else
                    tDecorations = new TextDecorationCollection();
                // The whole decoration collection is replaced, so applying strikethrough drops any
                // underline on the range.
                tr.ApplyPropertyValue(Inline.TextDecorationsProperty, tDecorations);
            }
            catch (Exception x)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(x);
            }
        }
        /// <summary>
        /// Applies the chosen size to the selection when the dropdown closes and gives focus back
        /// to the editor; a null choice does nothing.
        /// </summary>
        public void Fontheight_DropDownClosed(object sender, EventArgs e)
        {
            if (SelectedFontHeight != null)
            {
                RichText.Selection.ApplyPropertyValue(Control.FontSizeProperty, SelectedFontHeight);
                RichText.Focus();
            }
        }
        /// <summary>
        /// Same as the size dropdown, for the font family, and also sets ForceCursor on the editor.
        /// </summary>
        public void Fonttype_DropDownClosed(object sender, EventArgs e)
        {
            if (SelectedFontType != null)
            {
                RichText.Selection.ApplyPropertyValue(Control.FontFamilyProperty, SelectedFontType);
                RichText.Focus();
                RichText.ForceCursor = true;
            }
        }
   
        /// <summary>
        /// Opens the color picker dialog and applies the picked color only when the dialog returns
        /// true. The color is also kept in CurrentColor, which SubgroupClicked uses for inserted
        /// snippets.
        /// </summary>
        public void ToolStripButtonTextcolor_Click()
        {
            try
            {
                HexColorPickerView hcpv = new HexColorPickerView();
                HexColorPickerViewModel hcpvm = new HexColorPickerViewModel();
                ViewModelBinder.Bind(hcpvm, hcpv, null);
                if (hcpv.ShowDialog() == true)
                {
                    CurrentColor = hcpvm.SelectedColor2;
                    TextRange trcolor = new TextRange(RichText.Selection.Start, RichText.Selection.End);
                    // With text selected the color is applied to it; with only a caret there is
                    // nothing to color, so an empty Run carrying the color is inserted instead.
                    if (trcolor.Start != trcolor.End)
                    {
                        trcolor.ApplyPropertyValue(FlowDocument.ForegroundProperty, hcpvm.SelectedColor2);
                    }
                    else
                    {
                        Run newRun = new Run(string.Empty, RichText.CaretPosition.GetInsertionPosition(LogicalDirection.Forward))
                        {
                            Foreground = hcpvm.SelectedColor2
                        };
                        // Moving the caret inside the new empty Run makes the next typed
                        // characters inherit its foreground.
                        RichText.CaretPosition = newRun.ContentEnd;
                        RichText.Focus();
                    }
                }
            }
            catch (Exception x)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(x);
            }
        }
        /// <summary>
        /// Applies the picked color as background to the current selection when the dialog returns
        /// true; unlike the text color button it has no catch block.
        /// </summary>
        public void ToolStripButtonBackcolor_Click()
        {
            HexColorPickerView hcpv = new HexColorPickerView();
            HexColorPickerViewModel hcpvm = new HexColorPickerViewModel();
            ViewModelBinder.Bind(hcpvm, hcpv, null);
            if (hcpv.ShowDialog() == true)
            {
                TextRange trcolor = new TextRange(RichText.Selection.Start, RichText.Selection.End);
                trcolor.ApplyPropertyValue(FlowDocument.BackgroundProperty, hcpvm.SelectedColor2);
            }
        }

        /// <summary>
        /// Expects the clicked button's DataContext to be a toolbox group and shows only the items
        /// whose group id matches it, copied into a new collection.
        /// </summary>
        public void ChangeMhGroup(Button source, RoutedEventArgs e)
        {
            ClinicMHToolboxGroup temp = source.DataContext as ClinicMHToolboxGroup;
            CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>(MhSubGroups.Where(msg => msg.IdClinicMHTooboxGroup == temp.IdClinicMHToolboxGroup));
        }
        /// <summary>
        /// Inserts the clicked item's button text at the caret as a new Run in CurrentColor, then
        /// moves the caret to its end so repeated clicks append in order: clicking "A" then "B"
        /// yields "AB".
        /// </summary>
        public void SubgroupClicked(Button source, RoutedEventArgs e)
        {
            Run newRun = new Run(source.Content.ToString(), RichText.CaretPosition.GetInsertionPosition(LogicalDirection.Forward))
            {
                Foreground = CurrentColor
            };
            RichText.CaretPosition = newRun.ContentEnd;
            RichText.Focus();
        }
        /// <summary>
        /// Loads the clinic's toolbox groups and then its items, one call after the other, and
        /// resets the visible items to empty until a group is chosen again.
        /// </summary>
        public async System.Threading.Tasks.Task LoadMhGroups()
        {
            MhGroups = new BindableCollection<ClinicMHToolboxGroup>(await this._endpointFactory.ClinicMHEndpoint.GetAllClinicMHToolboxGroupByIdClinic(SharedData.SelectedClinic.IdClinic));
            MhSubGroups = new BindableCollection<ClinicMHToolboxItem>(await this._endpointFactory.ClinicMHEndpoint.GetAllClinicMHToolboxItemByIdClinic(SharedData.SelectedClinic.IdClinic));
            CurrentMhSubgroups = new BindableCollection<ClinicMHToolboxItem>();
        }
        /// <summary>
        /// Saves the editor content with the form fields, inserting when no record is being edited
        /// and updating otherwise. On success it returns to add mode and clears the editor.
        /// Exceptions are shown in the error view and leave the editor content in place.
        /// </summary>
        public async System.Threading.Tasks.Task SaveMedicalHistoryRecord()
        {
            try
            {
                string richText = "";
                TextRange range;
                // The range spans the whole document, not just the selection.
                range = new TextRange(RichText.Document.ContentStart, RichText.Document.ContentEnd);
                using (var stream = new MemoryStream())
                {
                    range.Save(stream, DataFormats.Rtf);
                    // The RTF bytes are decoded as ASCII, and SetEdit encodes them back with
                    // ASCII, so both sides must keep the same encoding.
                    richText = Encoding.ASCII.GetString(stream.ToArray());
                }

                var mh = new MedicalHistory();
                mh.IdTreatment = IdTreatment;
                // The document is serialized before this check, but an invalid date returns with a
                // message and nothing sent or cleared. The check uses DateTime.TryParse, while the
                // stored value comes from DateManager.ParseDate.
                if (!DateTime.TryParse(DateString, out _))
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.pleaseEnterCorrectDate);
                    return;
                }
                // Category and practitioner ids become null when nothing is selected; Person must
                // already be set, as its IdPerson is read without a null check.
                mh.Date = SELRELIA.Library.Utils.DateManager.ParseDate(DateString).Value;
                mh.IdClinic = SharedData.SelectedClinic.IdClinic;
                mh.IdClinicMHCategory = SelectedCategory?.IdClinicMHCategory;
                mh.IdEmployee = SelectedPractitioner?.IdEmployee;
                mh.IdPerson = Person.IdPerson;
                mh.ToothNo = SelectedTooth;
                mh.Text = richText;
                // SelectedMHRecord set by SetEdit chooses update; null chooses insert.
                if (SelectedMHRecord == null)
                {
                    SharedData.treatmentChangedSelfSource = true;
                    // SharedData.treatmentChangedSelfSource is set before either endpoint call.
                    mh = await this._endpointFactory.ClinicMHEndpoint.InsertMedicalHistory(mh);
                    IsEditing = Visibility.Collapsed;
                    IsAdding = Visibility.Visible;
                }
                else
                {
                    SharedData.treatmentChangedSelfSource = true;
                    // The update reuses the edited record's id on a freshly built object, so
                    // fields not set above are not carried over from the old record.
                    mh.IdMedicalHistory = SelectedMHRecord.IdMedicalHistory;
                    mh = await this._endpointFactory.ClinicMHEndpoint.UpdateMedicalHistory(mh);
                    SelectedMHRecord = null;
                    IsEditing = Visibility.Collapsed;
                    IsAdding = Visibility.Visible;
                }
                // Reached only after the endpoint call returns without throwing.
                RichText.Document.Blocks.Clear();
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async System.Threading.Tasks.Task LoadCategories()
        {
            MhCategories = new BindableCollection<ClinicMHCategory>(await this._endpointFactory.ClinicMHEndpoint.GetAllClinicMHCategoryByIdClinic(SharedData.SelectedClinic.IdClinic));
            SelectedCategory = MhCategories.FirstOrDefault();
        }
        /// <summary>
        /// Switches to edit mode and fills the form from a clone of the given record, so edits made
        /// here do not touch the caller's object until saved. RichText must already be loaded, and
        /// MhCategories must be filled, or the lookups throw.
        /// </summary>
        public void SetEdit(MedicalHistory mh)
        {
            IsEditing = Visibility.Visible;
            IsAdding = Visibility.Collapsed;
            SelectedMHRecord = mh.Clone() as MedicalHistory;

            // A practitioner or category id not present in the loaded lists leaves that selection
            // null.
            this.SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == SelectedMHRecord.IdEmployee).FirstOrDefault();

            SelectedCategory = MhCategories.Where(m => m.IdClinicMHCategory == SelectedMHRecord.IdClinicMHCategory).FirstOrDefault();
            DateString = SelectedMHRecord.Date.ToString("dd.MM.yyyy");
            
            // DateString was just assigned a formatted date, so this picks the default border
            // color.
            DateBorder = DateString != null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fc9ac7"))
                                            : new SolidColorBrush(Colors.Red);

            // Text is expected to hold RTF in the ASCII form written by SaveMedicalHistoryRecord;
            // this method has no catch, so load errors reach the caller.
            byte[] rtfText = Encoding.ASCII.GetBytes(SelectedMHRecord.Text);
          
            // Existing blocks are cleared before the load, so the record's text replaces the
            // editor content instead of being added to it.
            RichText.Document.Blocks.Clear();
            using (MemoryStream stream = new MemoryStream(rtfText))
            {
                TextRange mhContents = new TextRange(RichText.Document.ContentStart, RichText.Document.ContentEnd);
                mhContents.Load(stream, DataFormats.Rtf);
            }
            if (SelectedMHRecord != null)
            {
                // Whitespace-only or empty tooth values become an empty string; others are
                // trimmed, e.g. " 21 " becomes "21".
                SelectedTooth = String.IsNullOrEmpty(SelectedMHRecord.ToothNo) || SelectedMHRecord.ToothNo.Trim() == "" ? string.Empty : SelectedMHRecord.ToothNo.Trim();
            }
        }
        public void SetXVisibility()
        {
            IsXvisible = Visibility.Visible;
        }
        /// <summary>
        /// Returns the form to add mode and raises MhToolBoxClosed with true; SelectedMHRecord is
        /// left as it is.
        /// </summary>
        public void CloseMhToolbox()
        {
            IsEditing = Visibility.Collapsed;
            IsAdding = Visibility.Visible;
            MhToolBoxClosed?.Invoke(true);
        }

        /// <summary>
        /// Resets the form for a new entry: leaves edit mode, empties the editor if one is
        /// attached, restores the default date, the treatment practitioner and the first category,
        /// and clears the tooth. MhCategories must already be loaded.
        /// </summary>
        public void SetAddingNew()
        {
            SelectedMHRecord = null;
            RichText?.Document.Blocks.Clear();
            IsEditing = Visibility.Collapsed;
            IsAdding = Visibility.Visible;
            ResetCalendar();
            SelectedPractitioner = _treatmentEmployee;
            SelectedCategory = MhCategories.FirstOrDefault();
            SelectedTooth = "";
        }
        /// <summary>
        /// Refreshes the shared toolbox groups and items, opens the toolbox table dialog, and
        /// reloads this screen's groups and items only when the dialog returns true.
        /// </summary>
        public async System.Threading.Tasks.Task OpenMedicalHistoryToolboxBaseTable()
        {
            try
            {
                await SharedData.LoadMhGroups(this._endpointFactory);
                await SharedData.LoadMhSubgroups(this._endpointFactory);
                MedicalHistoryToolboxBaseTableViewModel mhtbvm = new MedicalHistoryToolboxBaseTableViewModel(this._endpointFactory);
                MedicalHistoryToolboxBaseTableView mhtbv = new MedicalHistoryToolboxBaseTableView();
                ViewModelBinder.Bind(mhtbvm, mhtbv, null);
                if (mhtbv.ShowDialog() == true)
                {
                    await LoadMhGroups();
                }
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Opens the tooth picker seeded with the current selection; nothing happens when
        /// SelectedTooth is null.
        /// </summary>
        public void SelectTeeth(object source, EventArgs args)
        {
            if (SelectedTooth != null)
            {
                SelectTeethView stv = new SelectTeethView();
                SelectTeethViewModel stvm = new SelectTeethViewModel(_endpointFactory, SelectedTooth);
                ViewModelBinder.Bind(stvm, stv, null);

                stv.ShowDialog();
                // The result is read back whatever the dialog returned, so the value left in the
                // picker's SelectedTeeth replaces SelectedTooth even after a cancel.
                SelectedTooth = stvm.SelectedTeeth;
            }
        }
        /// <summary>
        /// Toggles the popup, so a second click closes it.
        /// </summary>
        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }
        /// <summary>
        /// Captures the Calendar control when it loads so SelectedDatesChanged can read its date.
        /// </summary>
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as Calendar;
        }
        /// <summary>
        /// Closes the popup and copies the picked date as dd.MM.yyyy into DateString, which
        /// recolors the border.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            // With no date selected DateString becomes null; the setter then leaves the border
            // color unchanged.
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// Puts the date back to the constructor's default and closes the popup.
        /// </summary>
        public void ResetCalendar()
        {
            DateString = selectedDateApp.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }
    }
}
