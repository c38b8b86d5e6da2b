/*
 * Backs a Caliburn.Micro dialog that edits one invoice or cost estimate: its treatment lines,
 * recipient, practitioner, point value and insurance data. It also moves the document between
 * statuses. The constructor starts LoadData, which fetches the invoice, its texts and its person
 * through the endpoints and fills the bound properties, then sets isWindowLoaded so that later
 * practitioner changes write back. Point value, tariff, discount and line edits flow through
 * SetNewPointValue and CalculateInvoiceTotal, which recompute line totals and invoice amounts with
 * SharedData.CalculationsManager. Every call to SaveInvoiceData comes after SetInvoiceTextData and
 * sends the remaining and deleted lines in one update; the print, email, pay and status actions
 * build on it and mostly end with TryCloseAsync(true).
 */
using Caliburn.Micro;
using TreatmentTotals = CalculationsService.CalcModel.TreatmentTotals;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;
using SELRELIA.Treatments.Views;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using PelleZo.Mapper;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using	System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static SELRELIA.CommonViews.Common.ExceptionHelper;


namespace SELRELIA.Treatments.ViewModels
{
    /// <summary>
    /// As a Caliburn.Micro Screen, the dialog ends with TryCloseAsync(true) or (false), and the
    /// opener can read StatusHasChanged afterwards to learn whether InWorkClicked or WaitingClicked
    /// moved the invoice.
    /// </summary>
    public class InvoiceViewModel : Screen
    {
        private EndpointFactory _endpointFactory;
        private Clinic _selectedClinic;
        private Treatment _Treatment;
        private BindableCollection<TreatmentLine> _treatmentLines;
        private ClinicAcceptorCompany _аcceptorCompany;
        private AcceptorCompanyType _acceptorCompanyType;
        private Person _personGuarantor;
        /// <summary>
        /// Starts empty and collects the lines removed by DeleteTreatmentLine; SaveInvoiceData
        /// sends them as treatmentLinesToDelete alongside the remaining lines.
        /// </summary>
        private List<TreatmentLine> _listToDelete = new List<TreatmentLine>();
        private List<Employee_Clinic> _Employee_Clinic;
        private decimal _pointValue;
        private List<Clinic_ArticleCatalog> _clinic_ArticleCatalog;

        private Invoice _invoice;
        private Employee _selectedPractitioner;
        private BindableCollection<Employee> _practitioners;
        private int _selectedTabIndex;
        private InvoiceTexts _invoiceText;
        private TreatmentTotals _invoiceTotals;
        private string _extraName;
        private decimal _maxToTakeAmount;
        private Visibility _isPersonTabActive;
        private Visibility _isCompanyTabActive;

        private bool _isInvoicePrinted = false;

        private BindableCollection<ClinicTreatmentTitle> _treatmentTitles;
        private bool _IsCalendarOpen;
        private Calendar _CalendarDateOn;

        private Visibility _costEstimateVisibility;
        /// <summary>
        /// Contract point values of the selected practitioner, filled by LoadPractPointValues;
        /// GetPointValue reads them when the invoice uses the PraxisTariff tariff type.
        /// </summary>
        private List<PractitionerPointValue> practitionerPointValues;
        /// <summary>
        /// Active article catalogs of the selected clinic, filled by LoadClinicArticleCatalogs;
        /// GetPointValue reads them for every other tariff type.
        /// </summary>
        private List<Clinic_ArticleCatalog> clinic_ArticleCatalogs;
        /// <summary>
        /// Stays false until LoadData has run through, so SelectedPractitionerChanged ignores
        /// selections made while the dialog is still filling itself.
        /// </summary>
        private bool isWindowLoaded;
        private string _title;


        /// <summary>
        /// Mirrors DateBorder: true whenever the border colour is anything other than LightBlue.
        /// </summary>
        private bool _isBorderRed = false;
        public bool IsBorderRed
        {
            get => _isBorderRed;
            set
            {
                _isBorderRed = value;
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }
        /// <summary>
        /// Insurance date as text, in the dd.MM.yyyy form that LoadInvoiceText,
        /// SelectedDatesChanged and ResetCalendar produce; SetInvoiceTextData parses it with
        /// DateManager.ParseDate when saving for a company.
        /// </summary>
        private string _dateString = "";
        private SolidColorBrush _dateBorder = new SolidColorBrush(Colors.LightBlue);

        public SolidColorBrush DateBorder
        {
            get => _dateBorder;
            set
            {
                _dateBorder = value;
                // Compares colours, not brush instances, so any LightBlue brush counts as a valid
                // date and every other colour turns IsBorderRed on.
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
        public string DateString
        {
            get { return _dateString; }
            set
            {
                _dateString = value;
                // Only texts of 8 or 10 characters are tried as dates, such as "01.02.24" or
                // "01.02.2024"; a successful parse gives the LightBlue border and a failed one the
                // red border.
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    if (DateTime.TryParse(DateString, out var input))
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
                else if (value == null || value.Trim() == "")
                {
                    DateBorder = new SolidColorBrush(Colors.LightBlue);
                }
                NotifyOfPropertyChange(() => DateString);
            }
        }

        public Calendar CalendarDateOn
        {
            get => _CalendarDateOn; set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }

        public bool IsCalendarOpen
        {
            get => _IsCalendarOpen; set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        /// <summary>
        /// True only while the invoice status is InWork, as SetInvoiceAccessability decides after
        /// loading and after each status change.
        /// </summary>
        public bool IsInvoiceEditingEnabled
        {
            get => _isInvoicePrinted;
            set
            {
                _isInvoicePrinted = value;
                NotifyOfPropertyChange(() => IsInvoiceEditingEnabled);
            }
        }

        public BindableCollection<ClinicTreatmentTitle> TreatmentTitles
        {
            get => _treatmentTitles;
            set
            {
                _treatmentTitles = value;
                NotifyOfPropertyChange(() => TreatmentTitles);
            }
        }

        /// <summary>
        /// Open amount minus reserved amount of the invoice's person, set in LoadData;
        /// PreviewTextInputDecimalInRange caps input at the smaller of this and
        /// InvoiceTotals.Difference.
        /// </summary>
        public decimal MaxToTakeAmount
        {
            get => _maxToTakeAmount;
            set
            {
                _maxToTakeAmount = value;
                NotifyOfPropertyChange(() => MaxToTakeAmount);
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }
        public string ExtraName
        {
            get => _extraName;
            set
            {
                _extraName = value;
                NotifyOfPropertyChange(() => ExtraName);
            }
        }
        public List<TreatmentLine> ListToDelete
        {
            get => _listToDelete;
            set
            {
                _listToDelete = value;
                NotifyOfPropertyChange(() => ListToDelete);
            }
        }

        /// <summary>
        /// On-screen totals from CalculateInvoiceTotal, computed with the invoice discount and
        /// prepayment.
        /// </summary>
        public TreatmentTotals InvoiceTotals
        {
            get
            {
                return _invoiceTotals;
            }
            set
            {
                _invoiceTotals = value;
                NotifyOfPropertyChange(() => InvoiceTotals);
            }
        }

        /// <summary>
        /// ShowPerson and ShowCompany always set this and IsCompanyTabActive together.
        /// SaveInvoiceData and SetInvoiceTextData test this one alone to decide which recipient
        /// data to keep.
        /// </summary>
        public Visibility IsPersonTabActive
        {
            get => _isPersonTabActive;
            set
            {
                _isPersonTabActive = value;
                NotifyOfPropertyChange(() => IsPersonTabActive);
            }
        }
        public Visibility IsCompanyTabActive
        {
            get => _isCompanyTabActive;
            set
            {
                _isCompanyTabActive = value;
                NotifyOfPropertyChange(() => IsCompanyTabActive);
            }
        }

        public InvoiceTexts InvoiceText
        {
            get => _invoiceText;
            set
            {
                _invoiceText = value;
                NotifyOfPropertyChange(() => InvoiceText);
            }
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                _selectedTabIndex = value;
                NotifyOfPropertyChange(() => SelectedTabIndex);
            }
        }

        public AcceptorCompanyType AcceptorCompanyType
        {
            get => _acceptorCompanyType;
            set
            {
                _acceptorCompanyType = value;
                NotifyOfPropertyChange(() => AcceptorCompanyType);
            }
        }

        public ClinicAcceptorCompany ClinicAcceptorCompany
        {
            get => _аcceptorCompany;
            set
            {
                _аcceptorCompany = value;
                NotifyOfPropertyChange(() => ClinicAcceptorCompany);
            }
        }

        public Person PersonGuarantor
        {
            get => _personGuarantor;
            set
            {
                _personGuarantor = value;
                NotifyOfPropertyChange(() => PersonGuarantor);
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

        public Invoice Invoice
        {
            get => _invoice;
            set
            {
                _invoice = value;
                NotifyOfPropertyChange(() => Invoice);
            }
        }

        public BindableCollection<TreatmentLine> TreatmentLines
        {
            get => _treatmentLines;
            set
            {
                _treatmentLines = value;
                NotifyOfPropertyChange(() => TreatmentLines);
            }
        }

        public Treatment Treatment
        {
            get => _Treatment;
            set
            {
                _Treatment = value;
                NotifyOfPropertyChange(() => Treatment);
            }
        }

        private int _invoiceTextBoxHeight = 80;
        public int InvoiceTextBoxHeight
        {
            get { return _invoiceTextBoxHeight; }
            set 
            {
                _invoiceTextBoxHeight = value;
                NotifyOfPropertyChange(() => InvoiceTextBoxHeight);
            }
        }


        /// <summary>
        /// Catalog handed in by the opener; GetPointValue looks up the point value stored for its
        /// IdArticleCatalog.
        /// </summary>
        private ArticleCatalog SelectedArticleCatalog { get; set; }
		/// <summary>
		/// Set to true only by InWorkClicked and WaitingClicked, after the server has returned the
		/// invoice in its new status.
		/// </summary>
		public bool StatusHasChanged { get; internal set; }
        /// <summary>
        /// Person of the invoice, loaded with amounts that leave out this invoice; it is set again
        /// on each invoice object the server returns.
        /// </summary>
        public Person Person { get; set; }
		/// <summary>
		/// Assigns the fields and starts LoadData without awaiting it, so the dialog can open
		/// before the data arrives. A null invoice throws on the Title line and is reported through
		/// ErrorHandling before anything loads.
		/// </summary>
		public InvoiceViewModel(EndpointFactory endpointFactory, Invoice invoice, BindableCollection<TreatmentLine> treatmentLines, ArticleCatalog catalog)
        {
            try
            {
                _endpointFactory = endpointFactory;
                SelectedArticleCatalog = catalog;
                TreatmentLines = treatmentLines;
                // Title and text box height follow the document type: cost estimates get the
                // estimate title and a box 180 high, invoices the invoice title and 80.
                Title = invoice.IsCostEstimate ? Translations.Resources.costEstimate : Translations.Resources.invoice;
                InvoiceTextBoxHeight = invoice.IsCostEstimate ? 180 : 80;
                LoadData(invoice);

                // Subscribed while LoadData may still be running, which is why the handler checks
                // Invoice for null first.
                SharedData.ReloadPerson += SharedData_ReloadPerson;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Loading error");
            }
        }


        /// <summary>
        /// Replaces PersonGuarantor only when the reloaded person carries the invoice's guarantor
        /// id; a null invoice or a missing guarantor id leaves the guarantor as it is.
        /// </summary>
        private void SharedData_ReloadPerson(List<Person> people, Person person)
        {
            if (Invoice != null)
            {
                if(Invoice.IdPersonGuarantor != null)
                {
                    if(Invoice.IdPersonGuarantor == person.IdPerson)
                    {
                        PersonGuarantor = person;
                    }
                }
            }
        }


        /// <summary>
        /// Replaces Invoice with the server copy fetched by id, so unsaved edits on the local
        /// object are dropped. CEStatus is looked up in SharedData.CostEstimateStatuses and stays
        /// null when no status matches. The four estimate button visibilities are computed from
        /// Invoice and have no setters, so NotifyButtonsStatus announces them.
        /// </summary>
        public async Task LoadInvoice(Invoice invoice)
        {
            Invoice = await _endpointFactory.InvoiceEndpoint.GetInvoiceById(invoice.IdInvoice);
            Invoice.CEStatus =  SharedData.CostEstimateStatuses.FirstOrDefault(c => c.IdCostEstimateStatus == Invoice.IdCostEstimateStatus);
            NotifyButtonsStatus();
        }

        /// <summary>
        /// The selected practitioner is matched by IdEmployee. If none matches,
        /// SelectedPractitioner is null and no practitioner point values are loaded.
        /// </summary>
        public async void LoadPractitioners()
        {
            Practitioners = new BindableCollection<Employee>(SharedData.AllEmployees);
            SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == Invoice.IdEmployee).FirstOrDefault();
            if (SelectedPractitioner != null)
                await LoadPractPointValues();
		}

        /// <summary>
        /// Re-run after loading and after each status change, since only an InWork invoice may be
        /// edited in the dialog.
        /// </summary>
        public void SetInvoiceAccessability()
        {
            IsInvoiceEditingEnabled = Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork ? true : false;
        }

        

        /// <summary>
        /// Writes the new practitioner into the invoice, then reloads the contract point values
        /// before UpdatePointValue, because GetPointValue reads practitionerPointValues and would
        /// otherwise use the previous practitioner's values.
        /// </summary>
        public async Task SelectedPractitionerChanged(object source, EventArgs args)
        {
            // Selections made before LoadData has finished are ignored, so the stored employee and
            // point value are not rewritten during loading.
            if (!isWindowLoaded)
            {
                return;
            }
			Invoice.IdEmployee = SelectedPractitioner.IdEmployee;
			await LoadPractPointValues();
			await UpdatePointValue();
		}

        /// <summary>
        /// Needs a non-null SelectedPractitioner and SharedData.SelectedClinic; GetPointValue later
        /// filters the result by article catalog id.
        /// </summary>
        public async Task LoadPractPointValues()
        {
			practitionerPointValues = await _endpointFactory.PractitionerPointValueEndpoint.ByContract(SharedData.SelectedClinic.IdClinic, SelectedPractitioner.IdEmployee);
        }

        public async Task LoadClinicArticleCatalogs()
        {
            clinic_ArticleCatalogs = await _endpointFactory.ClinicEndpoint.GetActiveClinicArticleCatalogByClinicId(SharedData.SelectedClinic.IdClinic);
        }

        /// <summary>
        /// Tab index 1 is the company recipient and 0 the person recipient; other indexes do
        /// nothing. With no recipient chosen yet the picker opens at once; otherwise the stored
        /// recipient's address is copied back into InvoiceText, because both tabs write the same
        /// recipient fields.
        /// </summary>
        public void TabChanged(object sender, EventArgs args)
        {
            switch ((sender as TabControl).SelectedIndex)
            {
                case 1:
                    ShowCompany();
                    if (ClinicAcceptorCompany == null)
                    {
                        SelectCompany();
                    }
                    else
                    {
                        SetCompanyInvoiceText();
                    }
                    break;
                case 0:
                    ShowPerson();
                    if (PersonGuarantor == null)
                    {
                        SelectPerson();
                    }
                    else
                    {
                        SetPersonInvoiceText();
                    }
                    break;
            }
        }

        public async Task LoadData(Invoice invoice)
        {
            try 
	        {
                // This is not awaited. clinic_ArticleCatalogs may still be null when a point value
                // is first requested, and GetPointValue then keeps the invoice's point value.
                LoadClinicArticleCatalogs();
                // Awaited first, because every later step reads Invoice.
                await LoadInvoice(invoice);

                // Not awaited, but it sets SelectedPractitioner before its first await, so the
                // selection is in place before isWindowLoaded becomes true.
                LoadPractitioners();

                SetInvoiceAccessability(); 

                // InvoiceText has to be loaded before SetPersonInvoiceText or
                // SetCompanyInvoiceText below, which write into it.
                await LoadInvoiceText();
                // The person is fetched with amounts that leave out this invoice and is kept in
                // Person so it can be set again after each save.
                Invoice.Person = Person = await _endpointFactory.PersonEndpoint.GetByWithAmountsWithoutCurrentInvoice(Invoice.IdPerson, Invoice.IdInvoice);

                CalculateInvoiceTotal();

                // An open amount of 500 and a reserved amount of 120 give 380. A null Person makes
                // the decimal cast throw; the catch below reports it and isWindowLoaded stays
                // false.
                MaxToTakeAmount = (decimal)Invoice.Person?.OpenAmount - (decimal)Invoice.Person?.ReservedAmount;


                // When both a guarantor id and a company id are stored, both blocks run and the
                // company block, coming last, decides the tab. A guarantor id not found in
                // SharedData.People leaves PersonGuarantor null and the recipient fields empty.
                if (Invoice.IdPersonGuarantor != null)
                {
                    PersonGuarantor = SharedData.People.Where(p => p.IdPerson == Invoice.IdPersonGuarantor).FirstOrDefault();
                    SetPersonInvoiceText();
                    SelectedTabIndex = 0;
                    ShowPerson();
                }
                if (Invoice.IdClinicAcceptorCompany != null)
                {
                    ClinicAcceptorCompany = SharedData.ClinicAcceptorCompanies.Where(cac => cac.IdClinicAcceptorCompany == Invoice.IdClinicAcceptorCompany).FirstOrDefault();
                    SetCompanyInvoiceText();
                    SelectedTabIndex = 1;
                    ShowCompany();
                }
                // With no recipient stored, the person tab is shown and SetPersonInvoiceText
                // clears the recipient fields, since PersonGuarantor is still null here.
                if (Invoice.IdPersonGuarantor == null && Invoice.IdClinicAcceptorCompany == null)
                {
                    SetPersonInvoiceText();
                    SelectedTabIndex = 0;
                    ShowPerson();
                }
                TreatmentTitles = new BindableCollection<ClinicTreatmentTitle>(SharedData.ClinicTreatmentTitles);
                // Reached only when every step above succeeded; an exception leaves it false, and
                // SelectedPractitionerChanged keeps ignoring selections.
                isWindowLoaded = true;
            }
	        catch (Exception x)
	        {
                ErrorHandling(x, "Error in LoadData method!");
	        }

        }

        /// <summary>
        /// Copies the guarantor's address and person number into the shared recipient fields, or
        /// clears them when there is no guarantor. InvoiceText is changed in place, so its setter
        /// never runs and the change notice is raised by hand.
        /// </summary>
        public void SetPersonInvoiceText()
        {
            if (PersonGuarantor != null)
            {
                InvoiceText.RecAddress = PersonGuarantor.Address;
                InvoiceText.RecCity = PersonGuarantor.City;
                InvoiceText.RecPLC = PersonGuarantor.PLC;
                InvoiceText.RecPersonNo = PersonGuarantor.PersonNo;
            }
            else
            {
                InvoiceText.RecAddress = "";
                InvoiceText.RecCity = "";
                InvoiceText.RecPLC = "";
                InvoiceText.RecPersonNo = null;
            }
            NotifyOfPropertyChange(() => InvoiceText);
        }

        /// <summary>
        /// Fills the same recipient fields from the company but leaves RecPersonNo untouched, so a
        /// number set on the person tab stays in InvoiceText.
        /// </summary>
        public void SetCompanyInvoiceText()
        {
            if (ClinicAcceptorCompany != null)
            {
                InvoiceText.RecAddress = ClinicAcceptorCompany.Address;
                InvoiceText.RecCity = ClinicAcceptorCompany.City;
                InvoiceText.RecPLC = ClinicAcceptorCompany.PLC;
            }
            else
            {
                InvoiceText.RecAddress = "";
                InvoiceText.RecCity = "";
                InvoiceText.RecPLC = "";
            }
            NotifyOfPropertyChange(() => InvoiceText);
        }

        /// <summary>
        /// The insurance date is shown as dd.MM.yyyy, ten characters, which the DateString setter
        /// parses; a missing date gives an empty string and the LightBlue border.
        /// </summary>
        public async Task LoadInvoiceText()
        {
            InvoiceText = await _endpointFactory.InvoiceEndpoint.GetInvoiceTextsById(Invoice.IdInvoice);
            DateString = InvoiceText.InsuranceDate == null ? "" : ((DateTime)InvoiceText.InsuranceDate).ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// These visibilities, not SelectedTabIndex, decide which recipient SaveInvoiceData and
        /// SetInvoiceTextData keep.
        /// </summary>
        public void ShowPerson()
        {
            IsPersonTabActive = Visibility.Visible;
            IsCompanyTabActive = Visibility.Collapsed;
        }

        public void ShowCompany()
        {
            IsPersonTabActive = Visibility.Collapsed;
            IsCompanyTabActive = Visibility.Visible;
        }

        /// <summary>
        /// Opens the company picker modally. On confirmation the company, its type, its id, its
        /// extra name and the bill-at name (empty when the company has no name) go onto the
        /// invoice; on cancel the previous company stays. The recipient text is refreshed in both
        /// cases.
        /// </summary>
        public void SelectCompany()
        {
            SelectCompanyView view = new SelectCompanyView();
            SelectCompanyViewModel vm = new SelectCompanyViewModel();
            ViewModelBinder.Bind(vm, view, null);

            if (view.ShowDialog() == true)
            {
                ClinicAcceptorCompany = vm.Company;
                AcceptorCompanyType = SharedData.AcceptorCompanyTypes.Where(c => c.IdAcceptorCompanyType == ClinicAcceptorCompany.IdAcceptorCompanyType).FirstOrDefault();
                Invoice.IdClinicAcceptorCompany = ClinicAcceptorCompany.IdClinicAcceptorCompany;
                InvoiceText.InsuranceExtraName = ClinicAcceptorCompany.ExtraName;
                Invoice.BillAtText = ClinicAcceptorCompany.Name ?? "";
            }
            SetCompanyInvoiceText();
        }

        public void SelectPerson()
        {
            Person person;
            // A null result keeps the previous guarantor; the recipient text below is refreshed
            // either way.
            person = SELRELIA.CommonViews.Common.PersonViewHelper.SelectPerson(_endpointFactory, 450, 80);
            if (person != null)
            {
                PersonGuarantor = person;
                Invoice.IdPersonGuarantor = PersonGuarantor.IdPerson;
                // The bill-at text names the guarantor only when it is someone other than the
                // invoice's own person; an invoice whose own person is the guarantor gets an empty
                // bill-at text.
                if(Invoice.IdPersonGuarantor != Invoice.IdPerson)
                {
                    Invoice.BillAtText = PersonGuarantor.FirstName + " " + PersonGuarantor.LastName;
                }
                else
                {
                    Invoice.BillAtText = "";
                }
            }
            SetPersonInvoiceText();
        }



        /// <summary>
        /// Text cleanup runs first so the update carries it. On success the dialog closes with
        /// true; on failure the error is shown, IsConcurrencyException examines it, and the dialog
        /// still closes, with false.
        /// </summary>
        public async Task SaveInvoice()
        {

            try
            {
                SetInvoiceTextData();

                await SaveInvoiceData();
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Invoice saving");
                IsConcurrencyException(ex);
                TryCloseAsync(false);
            }
        }




        public async Task SaveInvoiceData()
        {
            // Keeps only the recipient of the visible tab: the person tab drops the company id and
            // the company tab drops the guarantor id, so at most one of them is sent.
            if (IsPersonTabActive == Visibility.Visible)
            {
                Invoice.IdClinicAcceptorCompany = null;
            }
            else
            {
                Invoice.IdPersonGuarantor = null;
            }

            SharedData.treatmentChangedSelfSource = true;

            // Cost estimates keep their stored date range; invoices have it recomputed from the
            // lines.
            if (!Invoice.IsCostEstimate)
            {
				UpdateTreatmentDateFromAndTo();
            }

			// The remaining lines and the lines removed with DeleteTreatmentLine travel in one
			// request, each as a new list taken at this moment.
			UpdateInvoiceRequest request = new UpdateInvoiceRequest()
            {
                invoice = Invoice,
                invText = InvoiceText,
                treatmentLines = TreatmentLines.ToList(),
                treatmentLinesToDelete = ListToDelete.ToList()
            };
            // The server's copy replaces Invoice, and Person from LoadData is set on it so later
            // steps such as SendEmail can read Invoice.Person.
            Invoice = await _endpointFactory.InvoiceEndpoint.UpdateInvoiceOnEdit(request);
            Invoice.Person = Person;
        } 

        /// <summary>
        /// On the person tab the insurance name, number and date are blanked; on the company tab
        /// the recipient extra name is blanked and DateString is parsed into InsuranceDate. It has
        /// to run before SaveInvoiceData for the cleaned text to be saved.
        /// </summary>
        public void SetInvoiceTextData()
        {
            if (IsPersonTabActive == Visibility.Visible)
            {
                InvoiceText.InsuranceExtraName = "";
                InvoiceText.InsuranceNo = "";
                InvoiceText.InsuranceDate = null;
            }
            else
            {
                InvoiceText.RecExtraName = "";
                InvoiceText.InsuranceDate = DateManager.ParseDate(DateString);
            }
        }

        public void PreviewTextInputDecimalInRange(object sender, TextCompositionEventArgs e)
        {
            // The limit is the smaller of MaxToTakeAmount and the open difference; 380 available
            // against a difference of 250 gives 250.
            decimal maxAmount = MaxToTakeAmount <= InvoiceTotals.Difference ? MaxToTakeAmount : InvoiceTotals.Difference;
            // The text the box would hold is built by inserting the typed characters at the caret:
            // text "12", caret at 1 and input "5" give "152". The helper's result becomes
            // e.Handled, and true there stops the input from reaching the box.
            e.Handled = TextBoxFormatting.IsTextAllowedDecimalAndInRange((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text), maxAmount);
        }
        public void PreviewTextInputDecimal(object sender, TextCompositionEventArgs e)
        {
            e.Handled = TextBoxFormatting.IsTextAllowedDecimal((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }

        /// <summary>
        /// Pushes the point value now on the invoice onto the lines and recalculates; errors are
        /// shown in the error view instead of thrown.
        /// </summary>
        public void PointValueChanged(object source, EventArgs args)
        {
            try
            {
                if (Invoice != null)
                {
                    SetNewPointValue(Invoice.PointValue);
                    CalculateInvoiceTotal();
                }
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

        /// <summary>
        /// Only lines priced in points take the new value; their Total is recomputed through
        /// LineMapper and the calculations manager and rounded to two decimals. Lines with other
        /// price types keep their totals.
        /// </summary>
        public void SetNewPointValue(decimal pointValue)
        {
            foreach (TreatmentLine item in TreatmentLines)
            {
                if (item.IdPriceType == (int)Enums.PriceType.Points)
                {
                    item.PointValue = pointValue;
                    item.Total = SharedData.CalculationsManager.GetLineTotalRounded2Dec(LineMapper.MapToCalcModel(item));
                }
            }
            // Replacing the collection with a new one that holds the same lines raises a change
            // notice for TreatmentLines, so the bound list is rebuilt with the new totals.
            TreatmentLines = new BindableCollection<TreatmentLine>(_treatmentLines);
        }

        public void DiscountChanged(object source, EventArgs args)
        {
            try
            {
                CalculateInvoiceTotal();
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

        /// <summary>
        /// Two calculations run on the mapped lines: CalculateTreatmentTotals with the discount and
        /// prepayment feeds the on-screen InvoiceTotals, and CalculateInvoiceTotals on the mapped
        /// invoice feeds the amounts stored on the invoice. InvoiceAmount and Remain both take the
        /// difference.
        /// </summary>
        public void CalculateInvoiceTotal()
        {
            InvoiceTotals = SharedData.CalculationsManager.CalculateTreatmentTotals(TreatmentLines.Select(item => LineMapper.MapToCalcModel(item)).ToList(),
                Invoice.Discount, (decimal)Invoice.PrepaymentAmount);

            var totals = SharedData.CalculationsManager.CalculateInvoiceTotals(TreatmentLines.Select(item => LineMapper.MapToCalcModel(item)).ToList(), InvoiceMapper.MapToCalcModel(Invoice));

            Invoice.TotalAmount = totals.Total;
            Invoice.InvoiceAmount = totals.Difference;
			Invoice.Remain = totals.Difference;
			NotifyOfPropertyChange(() => Invoice);
            NotifyOfPropertyChange(() => InvoiceTotals);
        }

        public void Close() 
        {
            TryCloseAsync(false); 
        }

        /// <summary>
        /// The source is the line's StackPanel, whose DataContext is the TreatmentLine. The line
        /// leaves the visible list, is remembered for deletion on the next save and the totals are
        /// recalculated; closing without a save deletes nothing on the server.
        /// </summary>
        public void DeleteTreatmentLine(object source)
        {
            try
            {
                var lineItem = (source as StackPanel).DataContext as TreatmentLine;
                TreatmentLines.Remove(lineItem);
                ListToDelete.Add(lineItem);
                CalculateInvoiceTotal();
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Delete treatment line");
            }
        }

        /// <summary>
        /// Returns false only when the QR account check fails or an error occurs; the callers close
        /// the dialog and open the PDF only on true.
        /// </summary>
        public async Task<bool> PrintInvoice(bool isEmail)
        {
            try
            {
                // A payment slip needs at least one clinic bank account with a QR IBAN; without
                // one the user is told and nothing is saved or printed.
                if (Invoice.WithPaymentFormular)
                {
                    var accounts = await _endpointFactory.ClinicBookingAccountEndpoint.GetBankAccountsByIdClinic(Invoice.IdClinic);
                    if (accounts.FirstOrDefault(b => !string.IsNullOrEmpty(b.QRIban)) == null)
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.bankAccountForQRPayment, false, InfoType.Info);
                        return false;
                    }
                }
                // Only InWork and ReadyToPrint invoices are saved and printed; any other status
                // returns true without calling the server, so the caller still closes and opens
                // the existing document.
                if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint)
                {
                    SetInvoiceTextData();
                    await SaveInvoiceData();

                    // The invoice has already been saved; it is now stamped with today's date and
                    // the delivery type and sent to PrintInvoice, whose result replaces Invoice.
                    Invoice.InvoiceDate = DateTime.Today;
                    Invoice.IdInvoiceDeliveryType = isEmail ? 2 : 1;// 1-paper, 2-mail
                    SharedData.treatmentChangedSelfSource = true;

                    UpdateTreatmentDateFromAndTo();

                    var editedInvoice = await _endpointFactory.InvoiceEndpoint.PrintInvoice(Invoice);
                    this.Invoice = editedInvoice;
                    Invoice.Person = Person;

                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print invoice");
                return false;
            }
        }
        /// <summary>
        /// Works like PrintInvoice but for cost estimates. Only an Open estimate changes: its print
        /// date, Printed status, Sent estimate status and delivery type are set before
        /// SaveInvoiceData, so one update carries them all, with no separate print call. Other
        /// estimate statuses return true unchanged.
        /// </summary>
        public async Task<bool> PrintCE(bool isEmail)
        {
            try
            {
                if (Invoice.WithPaymentFormular)
                {
                    var accounts = await _endpointFactory.ClinicBookingAccountEndpoint.GetBankAccountsByIdClinic(Invoice.IdClinic);
                    if (accounts.FirstOrDefault(b => !string.IsNullOrEmpty(b.QRIban)) == null)
                    {
                        DisplayInfoHelper.ShowShortInfoMessage("Bank account for QR payment is not set up!", false, InfoType.Info);
                        return false;
                    }
                }
                if (Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Open)
                {
                    SetInvoiceTextData();

                    Invoice.InvoiceDate = DateTime.Today;
                    Invoice.IdInvoiceStatus = (int)Enums.InvoiceStatuses.Printed;
                    Invoice.IdCostEstimateStatus = (int)Enums.CostEstimateStatuses.Sent;
                    Invoice.IdInvoiceDeliveryType = isEmail ? 2 : 1;// 1-paper, 2-mail

                    await SaveInvoiceData();
                    Invoice.Person = Person;
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print CE");
                return false;
            }
        }


        /// <summary>
        /// After a successful print the dialog closes, the PDF is created and opened, and the
        /// invoice is reloaded by id so the button states follow the new status.
        /// </summary>
        public async Task PrintInvoice_ButtonClicked()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }

                if (await PrintInvoice(false))
                {
                    TryCloseAsync(true);
                    await PreviewInvoice();

                    await LoadInvoice(_invoice);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print invoice");
            }
        }
        /// <summary>
        /// The Accepted, Sent, Rejected and Connected buttons all go through ChangeCEStatus and
        /// then close the dialog with true.
        /// </summary>
        public async Task AcceptedCE_ButtonClicked()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }
                await ChangeCEStatus(Enums.CostEstimateStatuses.Accepted);
				TryCloseAsync(true);
			}
			catch (Exception ex)
            {
                ErrorHandling(ex, "Print CE");
            }
        }
        public async Task SentCE_ButtonClicked()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }
                await ChangeCEStatus(Enums.CostEstimateStatuses.Sent);
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print CE");
            }
        }

        /// <summary>
        /// Cleans the texts, sets the new estimate status, saves everything in one update and
        /// reloads the invoice, which refreshes the estimate button visibilities.
        /// </summary>
        private async Task ChangeCEStatus(Enums.CostEstimateStatuses status)
        {
            SetInvoiceTextData();
            Invoice.IdCostEstimateStatus = (int)status;
            await SaveInvoiceData();
            await LoadInvoice(_invoice);
        }

        /// <summary>
        /// The four visibility properties are computed from Invoice and have no backing fields, so
        /// they have to be announced whenever the estimate status may have changed.
        /// </summary>
        private void NotifyButtonsStatus()
        {
            NotifyOfPropertyChange(() => AcceptedButtonVisibility);
			NotifyOfPropertyChange(() => SentButtonVisibility);
			NotifyOfPropertyChange(() => RejectedButtonVisibility);
			NotifyOfPropertyChange(() => ConnectedButtonVisibility);
        }

		public async Task RejectedCE_ButtonClicked()
        {
			try
            {
                if (Invoice == null)
                {
                    return;
                }

                await ChangeCEStatus(Enums.CostEstimateStatuses.Rejected);
				TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print CE");
            }
        }
        public async Task ConnectedCE_ButtonClicked()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }

                await ChangeCEStatus(Enums.CostEstimateStatuses.Connected);
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print CE");
            }
        }

        public async Task PrintCE_ButtonClicked()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }

                if (await PrintCE(false))
                {
                    TryCloseAsync(true);
                    await PreviewCE();
                }
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print CE");
            }
        }

        public async Task EmailInvoice_ButtonClicked()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }

                if (await PrintInvoice(true))
                {
                    TryCloseAsync(true);
                    await SendEmail();

                    await LoadInvoice(_invoice);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print invoice");
            }
        }
        public async Task EmailCE_ButtonClicked()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }

                if (await PrintCE(true))
                {
                    TryCloseAsync(true);
                    await SendEmail();

                    await LoadInvoice(_invoice);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Email CE");
            }
        }

        /// <summary>
        /// Writes the estimate PDF to the report folder and opens it with the program the shell
        /// associates with the file; errors pass to the caller.
        /// </summary>
        public async Task PreviewCE()
        {
			try
			{
				string output = await CreateAndDownloadCEPDF();
				ProcessStartInfo psi = new ProcessStartInfo(output)
				{
					UseShellExecute = true
				};
				Process.Start(psi);
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Same flow as PreviewCE, using the invoice PDF.
		/// </summary>
		public async Task PreviewInvoice()
		{
			try
			{
				string output = await CreateAndDownloadInvoicePDF();
				ProcessStartInfo psi = new ProcessStartInfo(output)
				{
					UseShellExecute = true
				};
				Process.Start(psi);
			}
			catch (Exception ex)
			{
				throw;
			}
		}


        /// <summary>
        /// The document service returns the PDF bytes and a suggested file name. Empty bytes show
        /// an info message and return an empty path. A missing name becomes Invoice_ plus the local
        /// time as yyyyMMdd_HHmmss and .pdf; the file goes into the client's report folder, and
        /// File.WriteAllBytesAsync replaces any file of that name.
        /// </summary>
        public async Task<string> CreateAndDownloadInvoicePDF()
        {
            try
            {
                DocumentRequest req = new DocumentRequest()
                {
                    IdClinic = this.Invoice.IdClinic,
                    IdInvoice = this.Invoice.IdInvoice,
                };
                var response = await _endpointFactory.DocumentEndpoint.CreateInvoicePDF(req);
                byte[] pdfByte = response.Item1;
                string fileName = response.Item2;
                if (pdfByte.Length == 0)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.errorCreatingReminderPDF, true, InfoType.Info);
                    return "";
                }
                else
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = $"Invoice_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                    }
                    string reportRoute = ClientSettingsManager.ReturnReportRoute();
                    string filePath = Path.Combine(reportRoute, fileName);

                    await File.WriteAllBytesAsync(filePath, pdfByte);
                    return filePath;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Creates the PDF for the document type and opens a modal message dialog for the invoice's
        /// person with that PDF as its only attachment. Errors are reported here and not passed on,
        /// so the calling buttons go on to reload the invoice.
        /// </summary>
        public async Task SendEmail()
        {
            string attachmentPath;
            try
            {
                if (Invoice.IsCostEstimate)
                {
                    attachmentPath = await CreateAndDownloadCEPDF();
                }
                else
                {
                    attachmentPath = await CreateAndDownloadInvoicePDF();
                }
                Attachment attachment = new Attachment() { Name = Path.GetFileName(attachmentPath), Path = attachmentPath };
                ClinicMessageStandardText SMTPStandardText = (await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(SharedData.SelectedClinic.IdClinic, (int)Enums.MessageTypes.Email, (int)Enums.MessageCategory.Invoice)).FirstOrDefault();

                // The message category follows the document type: CE for estimates, Invoice
                // otherwise.
                Enums.MessageCategory category = Invoice.IsCostEstimate ? Enums.MessageCategory.CE : Enums.MessageCategory.Invoice;

                SendMessageView view2 = new SendMessageView();
                SendMessageViewModel vm2 = new SendMessageViewModel(_endpointFactory, Invoice.Person, category, true, new List<Attachment>(1) { attachment }, false);
                ViewModelBinder.Bind(vm2, view2, null);
                view2.ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Error on send email - Invoice part.");
            }
        }

        /// <summary>
        /// Only InWork and ReadyToPrint invoices can be printed and paid. After the user confirms a
        /// payment method, the edits are saved, the invoice is marked Paid without a payment slip,
        /// and PrintInvoice is called with the method's account code; then the dialog closes and
        /// the PDF opens. Cancelling the method dialog changes nothing.
        /// </summary>
        public async Task PrintAndPay()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }
                
                if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint)
                {
                    SelectPaymentMethodView view = new SelectPaymentMethodView();
                    SelectPaymentMethodViewModel vm = new SelectPaymentMethodViewModel(_endpointFactory);
                    ViewModelBinder.Bind(vm, view, null);

                    if (view.ShowDialog() == true)
                    {
						SetInvoiceTextData();
						await SaveInvoiceData();

						SharedData.treatmentChangedSelfSource = true;

			            // Status and slip flag are set after SaveInvoiceData, so they reach the
			            // server only through the PrintInvoice call below.
			            Invoice.IdInvoiceStatus = (int)Enums.InvoiceStatuses.Paid;
			            Invoice.WithPaymentFormular = false;
						UpdateTreatmentDateFromAndTo();
						var editedInvoice = await _endpointFactory.InvoiceEndpoint.PrintInvoice(Invoice, vm.SelectedMethod.IdAccountCode);
                        this.Invoice = editedInvoice;

						TryCloseAsync(true);

						 await PreviewInvoice();

                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Print and pay");
            }
        }

        /// <summary>
        /// Moves an InWork invoice to ReadyToPrint: the edits are saved first, then UpdateInvoice
        /// changes the status and its result replaces Invoice before the dialog closes. Other
        /// statuses do nothing.
        /// </summary>
        public async Task SetToReadyToPrint()
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }

                if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork)
                {
                    SharedData.treatmentChangedSelfSource = true;

                    SetInvoiceTextData();
					await SaveInvoiceData();

					SharedData.treatmentChangedSelfSource = true;

                    UpdateTreatmentDateFromAndTo();

					Invoice = await _endpointFactory.InvoiceEndpoint.UpdateInvoice(Invoice, (int)Enums.InvoiceStatuses.ReadyToPrint);
					TryCloseAsync(true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Invoice update");
                
            }
        }

        /// <summary>
        /// ReadyToPrint and Waiting move to InWork through UpdateInvoice, while Printed needs
        /// PrintedStatusChange. Any other status is left as it is.
        /// </summary>
        public async Task InWorkClicked(object source, EventArgs args)
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }
                // The flag and date range change before the status check, so they are set even
                // when the current status allows no move.
                SharedData.treatmentChangedSelfSource = true;

                UpdateTreatmentDateFromAndTo();

                Invoice invoiceUpdated = null;
                if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Waiting)
                {
                    invoiceUpdated = await _endpointFactory.InvoiceEndpoint.UpdateInvoice(Invoice, (int)Enums.InvoiceStatuses.InWork);
                }
                else if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Printed)
                {
                    invoiceUpdated = await _endpointFactory.InvoiceEndpoint.PrintedStatusChange(Invoice, (int)Enums.InvoiceStatuses.InWork);
                   
                }
                else
                {
                    return;
                }
                // StatusHasChanged tells the opener that the status moved, and editing is
                // re-evaluated because only InWork may be edited. The dialog stays open.
                Invoice = invoiceUpdated;
                StatusHasChanged = true;
                SetInvoiceAccessability();
            }
            catch (Exception ex)
            {
                ErrorHandling(ex, "Error on changing status");
            }
        }

        

        /// <summary>
        /// Sets DateFrom and DateTo to the earliest and latest line dates; lines on days 3, 10 and
        /// 7 give 3 and 10. With no lines or no invoice the stored range stays. Every line needs a
        /// Date, since casting a null date throws.
        /// </summary>
        private void UpdateTreatmentDateFromAndTo()
        {
            if (Invoice != null)
            {
                if (TreatmentLines.Any())
                {
                    Invoice.DateFrom = TreatmentLines.Min(t => (DateTime)t.Date);
                    Invoice.DateTo = TreatmentLines.Max(t => (DateTime)t.Date);
                }
            }
        }

        /// <summary>
        /// This mirrors InWorkClicked. Printed goes through PrintedStatusChange, while ReadyToPrint
        /// and InWork use UpdateInvoice. Any other status is left as it is.
        /// </summary>
        public async Task WaitingClicked(object source, EventArgs args)
        {
            try
            {
                if (Invoice == null)
                {
                    return;
                }
                // As in InWorkClicked, the flag and date range change before the status is
                // checked.
                SharedData.treatmentChangedSelfSource = true;
                Invoice invoiceUpdated = null;
                UpdateTreatmentDateFromAndTo();

                if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Printed)
                {
                    invoiceUpdated = await _endpointFactory.InvoiceEndpoint.PrintedStatusChange(Invoice, (int)Enums.InvoiceStatuses.Waiting);
                }
                else if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork)
                {
                    invoiceUpdated = await _endpointFactory.InvoiceEndpoint.UpdateInvoice(Invoice, (int)Enums.InvoiceStatuses.Waiting);
                }
                else
                {
                    return;
                }
                // The server's invoice replaces the local one, and editing is re-evaluated, which
                // turns it off because only InWork allows it.
                Invoice = invoiceUpdated;
				StatusHasChanged = true;
				SetInvoiceAccessability();
			}
			catch (Exception ex)
            {
                ErrorHandling(ex, "Error on changing status");
            }
        }

        /// <summary>
        /// Runs after a tariff option is picked; UpdatePointValue reads Invoice.IdTariffType to
        /// choose where the point value comes from.
        /// </summary>
        public async Task TarifChanged(RadioButton sender, EventArgs args)
        {
            try
            {
                await UpdatePointValue();

            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

		/// <summary>
		/// The order matters: the point value is chosen first, then pushed onto the point-priced
		/// lines, then the totals are recomputed from the updated lines.
		/// </summary>
		public async Task UpdatePointValue()
		{
			Invoice.PointValue = GetPointValue();
			SetNewPointValue(Invoice.PointValue);
			CalculateInvoiceTotal();
		}

		/// <summary>
		/// Returns the point value for the selected article catalog. Tariff type 1 takes it from
		/// the practitioner's contract values, any other type from the clinic's active catalogs. If
		/// the list is not loaded yet or holds no entry for the catalog, the invoice keeps its own
		/// point value.
		/// </summary>
		public decimal GetPointValue()
        {
            decimal pointValue;
            try
            {
                // A null SelectedArticleCatalog also throws here and falls back to the invoice's
                // own point value, like a missing list or entry.
                pointValue = (Invoice.IdTariffType == (int)Enums.TarifType.PraxisTariff) 
                    ? practitionerPointValues.Where(cac => cac.IdArticleCatalog == SelectedArticleCatalog.IdArticleCatalog).FirstOrDefault().PointValue 
                    : clinic_ArticleCatalogs.Where(cac => cac.IdArticleCatalog == SelectedArticleCatalog.IdArticleCatalog).FirstOrDefault().PointValue;
            }
            catch
            {
                pointValue = Invoice.PointValue;
            }

            return pointValue;
        }




        /// <summary>
        /// Toggles the date picker popup, so the same button both opens and closes it.
        /// </summary>
        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }

        /// <summary>
        /// Keeps the calendar control so SelectedDatesChanged can read its selected date.
        /// </summary>
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as Calendar;
        }

        /// <summary>
        /// A cleared calendar selection yields a null DateString, which DateString's setter treats
        /// as empty.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            // The popup closes before the date text is written and validated.
            IsCalendarOpen = false;
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Writes today's date in the same ten-character form, which the DateString setter
        /// validates, and closes the popup.
        /// </summary>
        public void ResetCalendar()
        {
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }


        /// <summary>
        /// Same flow as CreateAndDownloadInvoicePDF, but through CreateCEPDF and with a CE_ prefix
        /// on the fallback name.
        /// </summary>
        public async Task<string> CreateAndDownloadCEPDF()
        {
            try
            {
                DocumentRequest req = new DocumentRequest()
                {
                    IdClinic = this.Invoice.IdClinic,
                    IdInvoice = this.Invoice.IdInvoice,
                };
                var response = await _endpointFactory.DocumentEndpoint.CreateCEPDF(req);
                byte[] pdfByte = response.Item1;
                string fileName = response.Item2;
                if (pdfByte.Length == 0)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.errorCreatingReminderPDF, true, InfoType.Info);
                    return "";
                }
                else
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = $"CE_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                    }
                    string reportRoute = ClientSettingsManager.ReturnReportRoute();
                    string filePath = Path.Combine(reportRoute, fileName);

                    await File.WriteAllBytesAsync(filePath, pdfByte);
                    return filePath;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepted is offered from Sent or Connected; a null invoice collapses every estimate
        /// button.
        /// </summary>
        public Visibility AcceptedButtonVisibility
        {
            get
            {
                if (Invoice == null)
                {
                    return Visibility.Collapsed;
                }
                if (Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Sent
                    || Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Connected)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Sent is offered again from Accepted or Rejected.
        /// </summary>
        public Visibility SentButtonVisibility
        {
            get
            {
                if (Invoice == null)
                {
                    return Visibility.Collapsed;
                }
                if (Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Accepted
                    || Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Rejected)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Offered from Accepted or Connected; otherwise Hidden, which keeps the button's space in
        /// the layout, unlike Collapsed.
        /// </summary>
        public Visibility RejectedButtonVisibility
        {
            get
            {
                if (Invoice == null)
                {
                    return Visibility.Collapsed;
                }
                if (Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Accepted
                    || Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Connected)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Offered only from Accepted; otherwise Hidden, as with Rejected.
        /// </summary>
        public Visibility ConnectedButtonVisibility
        {
            get
            {
                if (Invoice == null)
                {
                    return Visibility.Collapsed;
                }
                if (Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Accepted)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }
    }
}
