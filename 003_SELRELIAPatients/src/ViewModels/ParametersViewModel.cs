/*
 * Backs a patient-parameters dialog: the constructor copies tariff, credit, practitioner, billing
 * and referral fields from the given Person into bindable properties and resolves stored ids
 * against shared lookup lists, leaving a property null or empty when no entry matches. The view
 * edits these properties, and the picker handlers replace the invoice person, invoice company or
 * legal representative. Save writes the values back onto the same Person instance and closes with
 * true, while Close closes with false and leaves Person as it was. Each setter raises change
 * notification so bound controls refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo.ApiResponse;

namespace SELRELIA.Patients.ViewModels;

public class ParametersViewModel : Screen
{
    /// <summary>
    /// Used only to open the person picker in SelectPerson and SelectLegalRepresantiv.
    /// </summary>
    private readonly EndpointFactory _endpointFactory;
    private BindableCollection<TariffMode> _tariffModes;
    private TariffMode _selectedTarifMode;
    private Person _person;
    private Employee _selectedDentist;
    private Employee _selectedDH;
    private string _invoiceTo;
    private string _invoiceToCompany;
    private Person _personInvoiceTo;
    private string _personRecallTo;
    private CreditCheckStatus _selectedCredit;
    private string _creditTypeColour;
    private string _legalRepresantiv;
    private Person _personLegalRepresantiv;
    private int? _tariffType;
    private decimal? _discount;
    private bool _factoring;
    private DateTime? _lastCreditCheckDate;
    private bool _isCompany;
    private ClinicAcceptorCompany _company;
    private string _houseDoctor;
    private string _transferFrom;
    private string _recommendedFrom;
    private string _friends;

    /// <summary>
    /// selectedPerson must not be null, because its fields are read throughout; credit may be null,
    /// which leaves SelectedCredit null so Save keeps the stored credit status id.
    /// </summary>
    public ParametersViewModel(EndpointFactory endpointFactory, Person selectedPerson, Clinic clinic, List<CreditCheckStatus> credit)
    {
        _endpointFactory = endpointFactory;
        Person = selectedPerson;
        Clinic = clinic;
        CreditCheckStatuses = credit;
        // Only points-priced tariff modes are offered, so a person whose IdTariffMode belongs to
        // another price type gets a null SelectedTarifMode, and Save then keeps the stored id.
        TariffModes = new BindableCollection<TariffMode>(SharedData.TariffModes.Where(tm => tm.IdPriceType == (int)Enums.PriceType.Points));
        if (TariffModes != null)
        {
            SelectedTarifMode = TariffModes.FirstOrDefault(tm => tm.IdTariffMode == selectedPerson.IdTariffMode);
        }

        SelectedCredit = CreditCheckStatuses?.Where(ccs => ccs.IdCreditCheckStatus == Person.IdCreditCheckStatus).FirstOrDefault();

        // Practitioners are split by function, and the stored dentist and DH ids are looked up
        // only in their own list; an id naming an employee of another function, or one missing
        // from the active list, gives null, and Save keeps the stored id.
        Practitioners = new List<Employee>(SharedData.ActivePractitioners);
        if (Practitioners != null)
        {
            PractitionersDentist = Practitioners.Where(p => p.IdEmployeeFunction == (int)Enums.EmployeeFunction.Dentist).ToList();
            PractitionersDH = Practitioners.Where(p => p.IdEmployeeFunction == (int)Enums.EmployeeFunction.DH).ToList();
            SelectedDentist = PractitionersDentist.Where(p => p.IdEmployee == Person.IdEmployeeDentist).FirstOrDefault();
            SelectedDH = PractitionersDH.Where(p => p.IdEmployee == Person.IdEmployeeDH).FirstOrDefault();
        }

        People = new BindableCollection<Person>(SharedData.People);
        Companies = new BindableCollection<ClinicAcceptorCompany>(SharedData.ClinicAcceptorCompanies);

        // Recall-to uses the same guarantor id as the invoice person; the names are joined with no
        // separator, so "Ann" and "Lee" give "AnnLee".
        var recallPerson = People?.FirstOrDefault(p => p.IdPerson == Person.IdPersonGuarantor);
        PersonRecallTo = recallPerson != null ? recallPerson.FirstName + recallPerson.LastName : "";

        // A stored company id puts the dialog in company mode and fills only InvoiceToCompany;
        // otherwise only InvoiceTo is filled, and the unused one stays null.
        if (Person.IdClinicAcceptorCompany != null)
        {
            IsCompany = true;
            Company = Companies?.FirstOrDefault(p => p.IdClinicAcceptorCompany == Person.IdClinicAcceptorCompany);
            InvoiceToCompany = Company != null ? Company.Name : "";
        }
        else
        {
            IsCompany = false;
            PersonInvoiceTo = People?.FirstOrDefault(p => p.IdPerson == Person.IdPersonGuarantor);
            InvoiceTo = PersonInvoiceTo != null ? PersonInvoiceTo.FirstName + " " + PersonInvoiceTo.LastName : "";
        }

        // An unmatched representative id leaves PersonLegalRepresantiv null, which makes Save keep
        // the stored id.
        PersonLegalRepresantiv = People?.FirstOrDefault(p => p.IdPerson == Person.IdPersonLegalRepresentative);
        LegalRepresantiv = PersonLegalRepresantiv != null ? PersonLegalRepresantiv.FirstName + " " + PersonLegalRepresantiv.LastName : "";

        TariffType = Person.IdTariffType;
        Discount = Person.Discount;
        Factoring = Person.IsFactoring;
        LastCreditCheckDate = Person.LastCreditCheckDate;
        // Null texts become empty strings so the null checks in Save pass; a stored null is
        // therefore written back as an empty string.
        HouseDoctor = Person.HouseDoctor ?? "";
        TransferFrom = Person.TransferFrom ?? "";
        RecommendedFrom = Person.RecommendedFrom ?? "";
        Friends = Person.Friends ?? "";
    }

    public string Friends
    {
        get { return _friends; }
        set
        {
            _friends = value;
            NotifyOfPropertyChange(() => Friends);
        }
    }

    public string RecommendedFrom
    {
        get { return _recommendedFrom; }
        set
        {
            _recommendedFrom = value;
            NotifyOfPropertyChange(() => RecommendedFrom);
        }
    }

    public string TransferFrom
    {
        get { return _transferFrom; }
        set
        {
            _transferFrom = value;
            NotifyOfPropertyChange(() => TransferFrom);
        }
    }

    /// <summary>
    /// Set by the constructor lookup or by SelectLegalRepresantiv; Save writes its id only when it
    /// is non-null, so it can be replaced here but never cleared.
    /// </summary>
    public Person PersonLegalRepresantiv
    {
        get { return _personLegalRepresantiv; }
        set
        {
            _personLegalRepresantiv = value;
            NotifyOfPropertyChange(() => PersonLegalRepresantiv);
        }
    }

    public string HouseDoctor
    {
        get { return _houseDoctor; }
        set
        {
            _houseDoctor = value;
            NotifyOfPropertyChange(() => HouseDoctor);
        }
    }

    public string InvoiceToCompany
    {
        get { return _invoiceToCompany; }
        set
        {
            _invoiceToCompany = value;
            NotifyOfPropertyChange(() => InvoiceToCompany);
        }
    }

    public ClinicAcceptorCompany Company
    {
        get { return _company; }
        set
        {
            _company = value;
            NotifyOfPropertyChange(() => Company);
        }
    }

    /// <summary>
    /// Chooses the branch Save takes: true links the patient to Company, false links them to
    /// PersonInvoiceTo, and either way the other link is cleared.
    /// </summary>
    public bool IsCompany
    {
        get
        {
            return _isCompany;
        }

        set
        {
            _isCompany = value;
            NotifyOfPropertyChange(() => IsCompany);
        }
    }


    public DateTime? LastCreditCheckDate
    {
        get
        {
            return _lastCreditCheckDate;
        }

        set
        {
            _lastCreditCheckDate = value;
            NotifyOfPropertyChange(() => LastCreditCheckDate);
        }
    }

    public bool Factoring
    {
        get { return _factoring; }
        set
        {
            _factoring = value;
            NotifyOfPropertyChange(() => Factoring);
        }
    }

    public decimal? Discount
    {
        get { return _discount; }
        set
        {
            _discount = value;
            NotifyOfPropertyChange(() => Discount);
        }
    }

    public int? TariffType
    {
        get { return _tariffType; }
        set
        {
            _tariffType = value;
            NotifyOfPropertyChange(() => TariffType);
        }
    }


    public List<Employee> Practitioners { get; set; }
    public List<Employee> PractitionersDentist { get; set; }
    public List<Employee> PractitionersDH { get; set; }
    public Clinic Clinic { get; set; }
    public BindableCollection<TariffMode> TariffModes
    {
        get { return _tariffModes; }
        set
        {
            _tariffModes = value;
            NotifyOfPropertyChange(() => TariffModes);
        }
    }

    public TariffMode SelectedTarifMode
    {
        get { return _selectedTarifMode; }
        set
        {
            _selectedTarifMode = value;
            NotifyOfPropertyChange(() => SelectedTarifMode);
        }
    }

    public Person Person
    {
        get { return _person; }
        set
        {
            _person = value;
            NotifyOfPropertyChange(() => Person);
        }
    }

    public Employee SelectedDentist
    {
        get { return _selectedDentist; }
        set
        {
            _selectedDentist = value;
            NotifyOfPropertyChange(() => SelectedDentist);
        }
    }

    public Employee SelectedDH
    {
        get { return _selectedDH; }
        set
        {
            _selectedDH = value;
            NotifyOfPropertyChange(() => SelectedDH);
        }
    }


    public string InvoiceTo
    {
        get { return _invoiceTo; }
        set
        {
            _invoiceTo = value;
            NotifyOfPropertyChange(() => InvoiceTo);
        }
    }

    public Person PersonInvoiceTo
    {
        get { return _personInvoiceTo; }
        set
        {
            _personInvoiceTo = value;
            NotifyOfPropertyChange(() => PersonInvoiceTo);
        }
    }

    public string PersonRecallTo
    {
        get { return _personRecallTo; }
        set
        {
            _personRecallTo = value;
            NotifyOfPropertyChange(() => PersonRecallTo);
        }
    }

    public CreditCheckStatus SelectedCredit
    {
        get { return _selectedCredit; }
        set
        {
            _selectedCredit = value;
            NotifyOfPropertyChange(() => SelectedCredit);
        }
    }

    public string CreditTypeColour
    {
        get { return _creditTypeColour; }
        set
        {
            _creditTypeColour = value;
            NotifyOfPropertyChange(() => CreditTypeColour);
        }
    }

    public string LegalRepresantiv
    {
        get { return _legalRepresantiv; }
        set
        {
            _legalRepresantiv = value;
            NotifyOfPropertyChange(() => LegalRepresantiv);
        }
    }

    public BindableCollection<Person> People { get; set; }
    public BindableCollection<ClinicAcceptorCompany> Companies { get; set; }
    public List<CreditCheckStatus> CreditCheckStatuses { get; set; }

    /// <summary>
    /// Builds the text as it would read after the keystroke, by inserting the typed text at the
    /// caret, and passes it to the helper; for "12.5" with the caret at 2 and "3" typed, the helper
    /// gets "123.5". A true result sets Handled, which stops WPF from inserting the text.
    /// </summary>
    public void PreviewTextInputDecimal(object sender, TextCompositionEventArgs e)
    {
        e.Handled = TextBoxFormatting.IsTextAllowedDecimal((sender as System.Windows.Controls.TextBox)!.Text.Insert((sender as System.Windows.Controls.TextBox)!.SelectionStart, e.Text));
    }

    /// <summary>
    /// A null result from the picker leaves the current invoice person unchanged. IsCompany is not
    /// touched, so the chosen person is written to the guarantor only if the dialog is in person
    /// mode when saving.
    /// </summary>
    public async Task SelectPerson(object sender, EventArgs args)
    {
        try
        {
            Person person = PersonViewHelper.SelectPerson(_endpointFactory, 20, 130);
            if (person != null)
            {
                PersonInvoiceTo = person;
                InvoiceTo = PersonInvoiceTo.FirstName + " " + PersonInvoiceTo.LastName;
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Error on select Person.");
        }
    }



    /// <summary>
    /// ShowDialog returns a nullable bool, and only an explicit true takes the picked company;
    /// false or null leaves the current one. Any exception, including one from reading the picked
    /// company's name, is passed to the error handler instead of leaving the dialog.
    /// </summary>
    public void SelectCompany(object sender, EventArgs args)
    {
        try
        {
            var view = new SelectCompanyView();
            var viewModel = new SelectCompanyViewModel();
            ViewModelBinder.Bind(viewModel, view, null);
            view.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            view.Left = 20;
            view.Top = 130;
            if (view.ShowDialog() == true)
            {
                Company = viewModel.Company;
                InvoiceToCompany = Company.Name;
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Error on select Company.");
        }
    }

    /// <summary>
    /// Uses the same picker and window position as SelectPerson, but stores the result as the legal
    /// representative.
    /// </summary>
    public void SelectLegalRepresantiv(object sender, EventArgs args)
    {
        try
        {
            Person person = PersonViewHelper.SelectPerson(_endpointFactory, 20, 130);
            if (person != null)
            {
                PersonLegalRepresantiv = person;
                LegalRepresantiv = PersonLegalRepresantiv.FirstName + " " + PersonLegalRepresantiv.LastName;
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Error on select Person.");
        }
    }


    /// <summary>
    /// Closing with false tells the caller nothing was saved; no field of Person is changed on this
    /// path.
    /// </summary>
    public void Close(object sender, MouseEventArgs args)
    {
        _ = TryCloseAsync(false);
    }

    /// <summary>
    /// Copies the edited values onto the Person passed in, changing that instance in place; no
    /// validation is done beyond the null checks below.
    /// </summary>
    public void Save(object src)
    {
        try
        {
            // A null selection, meaning no points tariff matched or none was picked, keeps the
            // stored tariff mode id.
            if (SelectedTarifMode != null)
            {
                Person.IdTariffMode = SelectedTarifMode.IdTariffMode;
            }

            // Tariff type, discount and credit check date are written unconditionally, so a null
            // in the dialog clears the stored value.
            Person.IdTariffType = TariffType;
            Person.Discount = Discount;
            if (Factoring)
            {
                Person.IsFactoring = true;
            }
            else
            {
                Person.IsFactoring = false;
            }

            // SelectedCredit is null when the patient's status id matched no entry in the list
            // passed in, or that list was null; the stored status id is then kept.
            if (SelectedCredit != null)
            {
                Person.IdCreditCheckStatus = SelectedCredit.IdCreditCheckStatus;
            }

            Person.LastCreditCheckDate = LastCreditCheckDate;
            // A null dentist or DH selection keeps the stored employee id rather than clearing it.
            if (SelectedDentist != null)
            {
                Person.IdEmployeeDentist = SelectedDentist.IdEmployee;
            }

            if (SelectedDH != null)
            {
                Person.IdEmployeeDH = SelectedDH.IdEmployee;
            }

            // Afterwards at most one of guarantor and company is set. For example, person mode
            // with PersonInvoiceTo id 42 stores guarantor 42 and no company, while company mode
            // with no Company picked clears both.
            if (IsCompany == false)
            {
                if (PersonInvoiceTo != null)
                {
                    Person.IdPersonGuarantor = PersonInvoiceTo.IdPerson;
                    Person.IdClinicAcceptorCompany = null;
                }
                else
                {
                    Person.IdPersonGuarantor = null;
                    Person.IdClinicAcceptorCompany = null;
                }
            }
            else if (Company != null)
            {
                Person.IdPersonGuarantor = null;
                Person.IdClinicAcceptorCompany = Company.IdClinicAcceptorCompany;
            }
            else
            {
                Person.IdPersonGuarantor = null;
                Person.IdClinicAcceptorCompany = null;
            }

            // These texts are non-null after the constructor's defaults unless a binding later
            // assigns null, in which case the stored value is kept.
            if (HouseDoctor != null)
            {
                            Person.HouseDoctor = HouseDoctor;
            }

            // Only a non-null representative is written, so a stored representative id is never
            // removed here.
            if (PersonLegalRepresantiv != null)
            {
                Person.IdPersonLegalRepresentative = PersonLegalRepresantiv.IdPerson;
            }

            if (TransferFrom != null)
            {
                Person.TransferFrom = TransferFrom;
            }

            if (RecommendedFrom != null)
            {
                Person.RecommendedFrom = RecommendedFrom;
            }


            if (Friends != null)
            {
                Person.Friends = Friends;
            }
        }
        catch (Exception ex)
        {
            // The early return keeps the dialog open after a failure, and any fields already
            // copied onto Person stay changed.
            ExceptionHelper.ErrorHandling(ex, "Error on saving Patient.");
            return;
        }
        // Reached only when copying onto Person completed, so the dialog closes with result true
        // only after a full save.
        _ = TryCloseAsync(true);
    }
}
