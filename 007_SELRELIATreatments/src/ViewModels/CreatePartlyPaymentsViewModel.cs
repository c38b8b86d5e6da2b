/*
 * Drives a dialog that builds or edits an installment plan for an invoice's remaining amount,
 * adding interest on top and splitting the total into dated rates. The constructor either fetches
 * an existing contract's rates through the payment endpoint or seeds a new contract. SetValues
 * then pushes the date, count, interest and rate amount into bound properties. The view's change
 * handlers rebuild the rate list through CalculateRates. One-shot flags skip the first
 * notification after a programmatic load, and a pair of flags stops a count edit and an amount
 * edit from undoing each other. Save, Print and Storno copy the figures into the contract, call
 * the endpoint and close the screen.
 */
using SELRELIA.Library.Api;
using Caliburn.Micro;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using PelleZo.ApiRequest;
using SELRELIA.Library.Services;
using SELRELIA.CommonViews.Common;
using SELRELIA.Translations;
using SELRELIA.Library.Classes;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SELRELIA.Library.Utils;
using System.Text.RegularExpressions;
using Microsoft.IdentityModel.Tokens;

namespace SELRELIA.Treatments.ViewModels
{
    public class CreatePartlyPaymentsViewModel : Screen
    {
        private EndpointFactory _endpointFactory;
        private bool _isNew;
        private BindableCollection<PartlyPaymentRate> _partlyPaymentRates;
        private PartlyPaymentRate _selectedPartlyPaymentRate;
        private PartlyPayment _partlyPaymentContract;
        private BindableCollection<Invoice> _invoices;
        private Invoice _invoice;
        /// <summary>
        /// Starts at 5, but both load paths overwrite it through SetValues before any rates are
        /// built.
        /// </summary>
        private int _numberOfRates = 5;
        private DateTime _firstRateDate;
        private decimal _totalInterest;
        private decimal _rateAmount;
        private decimal _totalContractAmount;
        private bool _rateAmountFlag;
        private bool _numberOfRatesFlag;
        /// <summary>
        /// Set by EditPartlyPayment so that FirstRateDateChanged skips a rebuild. The FirstRateDate
        /// setter clears it on the next assignment, so it only suppresses until the date is set
        /// again.
        /// </summary>
        private bool _firstDateSetOnEdit;
        private bool _isSettingSelectedDate;
        private bool _isSettingRateAmount;
        private bool _isSettingInterest;
        /// <summary>
        /// These one-shot flags are set together by ChangeEditingStatus during an edit load. Each
        /// matching Changed handler clears its own flag on its next call and returns without
        /// recalculating.
        /// </summary>
        private bool _isSettingNumberOfRates;
        /// <summary>
        /// Save and Print enforce this as the minimum rate count, and a new contract starts with
        /// this many rates.
        /// </summary>
        const int _minNumOfRates = 2;
        private bool _IsCalendarOpen;
        public bool IsCalendarOpen
        {
            get
            {
                return _IsCalendarOpen;
            }
            set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }
        private System.Windows.Controls.Calendar _CalendarDateOn;
        public System.Windows.Controls.Calendar CalendarDateOn
        {
            get
            {
                return _CalendarDateOn;
            }
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }
        private bool _isBorderRed;
        public bool IsBorderRed
        {
            get
            {
                return _isBorderRed;
            }
            set
            {
                _isBorderRed = value;

                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }
        /// <summary>
        /// Percent of Invoice.Remain added as interest: 10 means 10 percent, because
        /// RecalculateTotalAmount divides by 100.
        /// </summary>
        private decimal _interestPerc = 10;
        private SolidColorBrush _dateBorder = new SolidColorBrush(Colors.LightBlue);

        public SolidColorBrush DateBorder
        {
            get { return _dateBorder; }
            set
            {
                _dateBorder = value;
                // IsBorderRed depends only on whether the brush color equals LightBlue, so any
                // other color counts as an invalid date and blocks CalculateRates.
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
        private string _dateString = DateTime.Now.ToString("dd.MM.yyyy");
        public string DateString
        {
            get { return _dateString; }
            set
            {
                _dateString = value;

                // Only lengths 8 and 10 reach parsing. The border reflects DateTime.TryParse,
                // while FirstRateDate takes the value DateManager.ParseDate returns.
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    var resultDateType = DateTime.TryParse(DateString, out var resultDate);
                    DateBorder = resultDateType ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                    FirstRateDate = DateManager.ParseDate(value).Value;
                }
                else
                if (!value.IsNullOrEmpty() && (value.Length < 8 || value.Length == 9))
                {
                    DateBorder = new SolidColorBrush(Colors.Red);
                }
                else
                if(value == null || value.Trim() == "")
                {
                    DateBorder = new SolidColorBrush(Colors.LightBlue);
                }
                NotifyOfPropertyChange(() => DateString);
            }
        }


        public CreatePartlyPaymentsViewModel(EndpointFactory ef, PartlyPayment pp, Invoice invoice)
        {
            try
            {
                _endpointFactory = ef;
                Invoice = invoice;
                PartlyPaymentContract = pp;
                // When the PrintEZDate check below runs, PartlyPaymentContract is non-null: an
                // edit keeps the passed contract, and the new path assigns a fresh one before
                // reaching any await.
                LoadPartlyPaymentRates();
                // A set print date only triggers an informational message here; the form still
                // loads.
                if(PartlyPaymentContract.PrintEZDate != null)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.printedContractCantBeModified);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
                NotifyOfPropertyChange(() => IsNew);
            }
        }

        public decimal TotalContractAmount
        {
            get { return _totalContractAmount; }
            set
            {
                // Each amount setter rounds to the nearest 0.05, so the bound total, interest and
                // rate amount hold multiples of 0.05.
                _totalContractAmount = Round2DecTo5(value);
                NotifyOfPropertyChange(() => TotalContractAmount);
            }
        }

        public decimal InterestPerc
        {
            get { return _interestPerc; }
            set
            {
                _interestPerc = value;
                NotifyOfPropertyChange(() => InterestPerc);
            }
        }

        public decimal TotalInterest
        {
            get { return _totalInterest; }
            set
            {
                _totalInterest = Round2DecTo5(value);
                NotifyOfPropertyChange(() => TotalInterest);
            }
        }

        public decimal RateAmount
        {
            get { return _rateAmount; }
            set
            {
                _rateAmount = Round2DecTo5(value);
                NotifyOfPropertyChange(() => RateAmount);
            }
        }

        public DateTime FirstRateDate
        {
            get { return _firstRateDate; }
            set
            {
                _firstRateDate = value;
                NotifyOfPropertyChange(() => FirstRateDate);
                if (_firstDateSetOnEdit)
                {
                    _firstDateSetOnEdit = false;
                }
            }
        }

        public int NumberOfRates
        {
            get { return _numberOfRates; }
            set
            {
                _numberOfRates = value;
                NotifyOfPropertyChange(() => NumberOfRates);
            }
        }
        public Invoice Invoice
        {
            get
            {
                return _invoice;
            }
            set
            {
                _invoice = value;
                NotifyOfPropertyChange(() => Invoice);
            }
        }

        public BindableCollection<Invoice> Invoices
        {
            get { return _invoices; }
            set
            {
                _invoices = value;
                NotifyOfPropertyChange(() => Invoices);
            }
        }
        public PartlyPaymentRate SelectedPartlyPaymentRate
        {
            get
            {
                return _selectedPartlyPaymentRate;
            }
            set
            {
                _selectedPartlyPaymentRate = value;
                NotifyOfPropertyChange(() => SelectedPartlyPaymentRate);
            }
        }

        public BindableCollection<PartlyPaymentRate> PartlyPaymentRates
        {
            get
            {
                return _partlyPaymentRates;
            }
            set
            {
                _partlyPaymentRates = value;
                NotifyOfPropertyChange(() => PartlyPaymentRates);
            }
        }

        public PartlyPayment PartlyPaymentContract
        {
            get
            {
                return _partlyPaymentContract;
            }
            set
            {
                _partlyPaymentContract = value;
                NotifyOfPropertyChange(() => PartlyPaymentContract);
            }
        }

        private async Task LoadPartlyPaymentRates()
        {
            if (PartlyPaymentContract != null)
            {
                await EditPartlyPaymentAsyncLoad();
            }
            else
            {
                NewPartlyPayment();
            }
        }

        /// <summary>
        /// When treatmentChangedSelfSource is set, as Save and Print do before writing, this call
        /// only resets the flag, so the screen does not reload its own change. Otherwise it
        /// rebuilds from the passed contract's rates.
        /// </summary>
        public async Task PartlyPaymentModified(PartlyPayment pp)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                EditPartlyPayment(pp, pp.PartlyPaymentRates);
            }
            else
            {
                SharedData.treatmentChangedSelfSource = false;
            }
        }

        private void ChangeEditingStatus(bool flag)
        {
            _isSettingNumberOfRates = flag;
            _isSettingRateAmount = flag;
            _isSettingInterest = flag;
        }

        /// <summary>
        /// Marks the screen as editing and arms the one-shot flags before the fetched rates are
        /// pushed into bound properties. The handlers that fire for those updates therefore leave
        /// the stored rates untouched.
        /// </summary>
        private async Task EditPartlyPaymentAsyncLoad()
        {
            IsNew = false;
            ChangeEditingStatus(true);
            List<PartlyPaymentRate> rates = await _endpointFactory.PaymentEndpoint.GetPartlyPaymentRateByIdPartlyPayment(PartlyPaymentContract.IdPartlyPayment);
            EditPartlyPayment(PartlyPaymentContract, rates);
        }

        /// <summary>
        /// Takes the first rate's date and amount, the rate count, and the interest of the current
        /// PartlyPaymentContract. A rate list with no entries throws at index 0.
        /// </summary>
        private void EditPartlyPayment(PartlyPayment pp, List<PartlyPaymentRate> rates)
        {
            PartlyPaymentRates = new BindableCollection<PartlyPaymentRate>(rates);
            SelectedPartlyPaymentRate = PartlyPaymentRates[0];
            _firstDateSetOnEdit = true;
            SetValues(SelectedPartlyPaymentRate.Date, PartlyPaymentRates.Count, PartlyPaymentContract.Interes, SelectedPartlyPaymentRate.Amount);
        }

        /// <summary>
        /// Seeds a new contract with a remark built from the invoice number and title, a first rate
        /// today, the minimum two rates at 10 percent, and then builds the rates. Example: Remain
        /// 1000 gives a total of 1100.00 and two rates of 550.00.
        /// </summary>
        private void NewPartlyPayment()
        {
            IsNew = true;
            PartlyPaymentContract = new PartlyPayment();

            PartlyPaymentContract.Remark = Invoice.InvoiceNumber + " " + Invoice.InvoiceTitle;

            PartlyPaymentRates = new BindableCollection<PartlyPaymentRate>();
            SetValues(DateTime.Now, _minNumOfRates, 10);
            CalculateRates();
        }

        /// <summary>
        /// DateString goes first so the date and border are set. InterestPerc must precede
        /// RecalculateTotalAmount, and the total must exist before the default rate amount is
        /// derived from it. A nonzero rateAmount is taken after rounding, while zero means total
        /// divided by count. A count of zero leaves RateAmount unchanged.
        /// </summary>
        private void SetValues(DateTime firstRate, int numberOfRates, decimal interestPerc, decimal rateAmount = 0)
        {
            DateString = firstRate.ToString("dd.MM.yyyy");
            NumberOfRates = numberOfRates;
            InterestPerc = interestPerc;
            RecalculateTotalAmount();
            if (rateAmount != 0)
            {
                RateAmount = rateAmount;
            }
            else
            {
                if (NumberOfRates == 0)
                {
                    return;
                }
                RateAmount = TotalContractAmount / NumberOfRates;
            }
        }

        /// <summary>
        /// After a count edit, splits the total evenly and rebuilds, unless an amount edit came
        /// first and no rebuild has consumed it yet. Example: total 1100.00 over 3 rates gives
        /// 366.65 each, and the last rate takes the remainder, 366.70.
        /// </summary>
        public void NumberOfRatesChanged()
        {
            try
            {
                if (_isSettingNumberOfRates)
                {
                    _isSettingNumberOfRates = false;
                    return;
                }
                // Marking the count as user-edited makes a following RateAmountChanged return
                // early until CalculateRates clears both flags.
                _numberOfRatesFlag = true;
                if (_rateAmountFlag)
                {
                    return;
                }
                // A zero count would divide by zero, so nothing is recalculated.
                if (NumberOfRates == 0)
                {
                    return;
                }
                RateAmount = TotalContractAmount / NumberOfRates;
                CalculateRates();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// After an amount edit, derives the count by truncating the total divided by the amount,
        /// then rebuilds. Example: total 1100.00 at 300.00 per rate gives 3 rates, the last being
        /// 1100 - 2*300 = 500.00. A zero amount raises DivideByZeroException, which the catch
        /// shows.
        /// </summary>
        public void RateAmountChanged()
        {
            try
            {
                if (_isSettingRateAmount)
                {
                    _isSettingRateAmount = false;
                    return;
                }
                _rateAmountFlag = true;
                if (_numberOfRatesFlag)
                {
                    return;
                }
                NumberOfRates = (int)(TotalContractAmount / RateAmount);
                CalculateRates();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Only triggers a rebuild: CalculateRates reads the new date from DateString itself.
        /// </summary>
        public void FirstRateDateChanged()
        {
            try
            {
                if (_firstDateSetOnEdit)
                {
                    return;
                }
                CalculateRates();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// A new interest changes the total, so the total is recomputed before the rates.
        /// RateAmount is not rederived, so the last rate absorbs the difference. Example: total
        /// moving from 1100 to 1200 with two rates of 550 makes the last rate 650.
        /// </summary>
        public void InterestPercChanged()
        {
            try
            {
                if (_isSettingInterest)
                {
                    _isSettingInterest = false;
                    return;
                }
                RecalculateTotalAmount();
                CalculateRates();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Example: Remain 1000 at 10 percent gives TotalInterest 100.00 and TotalContractAmount
        /// 1100.00.
        /// </summary>
        private void RecalculateTotalAmount()
        {
            TotalInterest = InterestPerc * Invoice.Remain / 100;
            TotalContractAmount = Invoice.Remain + TotalInterest;
        }

        private void ClearFlags()
        {
            _rateAmountFlag = false;
            _numberOfRatesFlag = false;
        }

        /// <summary>
        /// Does nothing while the date is marked invalid, which also leaves the edit flags set.
        /// Otherwise it replaces the list: each rate gets RateAmount except the last, which gets
        /// the total minus all earlier rates, so the list sums exactly to TotalContractAmount.
        /// </summary>
        private void CalculateRates()
        {
            if (!IsBorderRed)
            {
                PartlyPaymentRates.Clear();
                // Parsed from the text rather than taken from FirstRateDate, so the list follows
                // what the field shows.
                DateTime? rateDate = DateManager.ParseDate(DateString);

                for (int i = 0; i < NumberOfRates; i++)
                {
                    decimal rateAmount = 0;
                    rateAmount = RateAmount;
                    if (i == NumberOfRates - 1)
                    {
                        rateAmount = TotalContractAmount - (i * RateAmount);
                    }

                    var rate = CreateRate(rateDate.Value, i + 1, rateAmount);
                    // Each later date is whatever DateManager.GetEndDateOfMonth returns for one
                    // month after the previous rate's date, so only the first rate is sure to keep
                    // the entered day.
                    rateDate = DateManager.GetEndDateOfMonth(rateDate.Value.AddMonths(1));
                    PartlyPaymentRates.Add(rate);
                }
                // Clearing both flags here re-enables whichever Changed handler was blocked.
                ClearFlags();
            }
        }
        private PartlyPaymentRate CreateRate(DateTime date, int rateNo, decimal rateAmount)
        {
            return new PartlyPaymentRate
            {
                Date = date,
                RateNo = rateNo,
                Amount = rateAmount
            };
        }

        /// <summary>
        /// Requires at least the minimum number of rates. The shared flag is set before writing so
        /// PartlyPaymentModified ignores the resulting notification. It is reset on failure so the
        /// next notification is not swallowed.
        /// </summary>
        public async Task Save()
        {
            try
            {
                if (PartlyPaymentRates.Count >= _minNumOfRates)
                {
                    FillContractClauses();
                    SharedData.treatmentChangedSelfSource = true;
                    if (IsNew)
                    {
                        // New contracts are inserted with false as the second argument, whereas
                        // the Print path passes true.
                        await SaveNewContract();
                    }
                    else
                    {
                        await UpdateExistingContract();
                    }
                    TryCloseAsync(true);
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage($"{Resources.minimumNumberOfRatesIs} {_minNumOfRates}");
                }
            }
            catch (Exception ex)
            {
                SharedData.treatmentChangedSelfSource = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Requests the contract's PDF from the document endpoint, writes it into the report folder
        /// and returns the path. An empty result shows a message and returns an empty string.
        /// Exceptions reach the caller unchanged.
        /// </summary>
        public async Task<string> CreateAndDownloadPPPDF()
        {
            try
            {
                DocumentRequest inpParameters = new DocumentRequest()
                {
                    IdClinic = Invoice.IdClinic,
                    IdInvoice = Invoice.IdInvoice,
                    IdPartlyPayment= PartlyPaymentContract.IdPartlyPayment
                };

                (byte[], string) tupleResult = await _endpointFactory.DocumentEndpoint.CreatePP(inpParameters);
                byte[] pdfBytes = tupleResult.Item1;
                string fileName = tupleResult.Item2;

                if (pdfBytes.Length == 0)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.errorCreatingReminderPDF);
                    return "";
                }

                if(string.IsNullOrEmpty(fileName)) 
                {
                    // The fallback name is built from the current local date and time, down to the
                    // second.
                    fileName = $"PP_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                }

                string folderPath = ClientSettingsManager.ReturnReportRoute();
                string filePath = Path.Combine(folderPath, fileName);
                await File.WriteAllBytesAsync(filePath, pdfBytes);
                return filePath;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task PreviewPP()
        {
            try
            {
                string filePath = await CreateAndDownloadPPPDF();
                // UseShellExecute lets the shell open the file with its associated application.
                Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A new contract is inserted as booked only after confirmation. An existing contract
        /// without a print date is booked only if the user confirms, and one already printed goes
        /// straight to the preview. Apart from a declined new contract, every path previews and
        /// closes.
        /// </summary>
        public async Task Print()
        {
            try
            {
                if (PartlyPaymentRates.Count >= _minNumOfRates)
                {
                    FillContractClauses();
                    SharedData.treatmentChangedSelfSource = true;
                    if (IsNew)
                    {
                        if (PaymentsHelper.PaymentsPrintConfirmation())
                        {
                            await BookNewContract();
                        }
                        else
                        {
                            // Nothing was inserted, so there is no contract to print.
                            SharedData.treatmentChangedSelfSource = false;
                            return;
                        }
                    }
                    else  
                    {
                        if(PartlyPaymentContract.PrintEZDate == null && PaymentsHelper.PaymentsPrintOldConfirmation())
                        {
                            await BookContract();
                        }
                    }
                    await PreviewPP();
                    TryCloseAsync(true);
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage($"{Resources.minimumNumberOfRatesIs} {_minNumOfRates}");
                }
            }
            catch (Exception ex)
            {
                SharedData.treatmentChangedSelfSource = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void Close()
        {
            TryCloseAsync(true);
        }

        /// <summary>
        /// Bookings are cancelled through the endpoint only for a contract with a print date; the
        /// dialog closes either way.
        /// </summary>
        public async Task Storno()
        {
            try
            {
                if (PartlyPaymentContract.PrintEZDate != null)
                {
                    await StornoBookings();
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.costBookingsAreDeleted, true, InfoType.Success);
                }
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                SharedData.treatmentChangedSelfSource = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        private async Task SaveNewContract()
        {
            FillContractInitialData();
            // The contract returned by the endpoint replaces the local one, so later calls use the
            // stored state.
            PartlyPaymentContract = await _endpointFactory.PaymentEndpoint.InsertPartlyPayment(PartlyPaymentContract, false);
        }
        private async Task BookNewContract()
        {
            FillContractInitialData();
            PartlyPaymentContract = await _endpointFactory.PaymentEndpoint.InsertPartlyPayment(PartlyPaymentContract, true);
        }
        private async Task BookContract()
        {
            FillContractInitialData();
            PartlyPaymentContract = await _endpointFactory.PaymentEndpoint.BookPartlyPayment(PartlyPaymentContract);
        }
        private async Task UpdateExistingContract()
        {
            // Saving leaves PrintEZDate as it is: only a booked contract has it set, which enables
            // Storno and shows the "can't be modified" message when the dialog opens.
            PartlyPaymentContract = await _endpointFactory.PaymentEndpoint.UpdatePartlyPayment(PartlyPaymentContract);
        }
        private async Task StornoBookings()
        {
            await _endpointFactory.PaymentEndpoint.StornoPartlyPayment(PartlyPaymentContract);
        }

        /// <summary>
        /// Copies the edited figures, plus a snapshot of the bound rate list, into the contract
        /// before any endpoint call.
        /// </summary>
        private void FillContractClauses()
        {
            PartlyPaymentContract.Interes = InterestPerc;
            PartlyPaymentContract.InvoiceAmount = Invoice.InvoiceAmount;
            PartlyPaymentContract.NumberOfRates = PartlyPaymentRates.Count;
            PartlyPaymentContract.TotalAmount = TotalContractAmount;
            PartlyPaymentContract.PartlyPaymentRates = new List<PartlyPaymentRate>(PartlyPaymentRates);
        }
        /// <summary>
        /// Only the insert and book paths stamp these ids and the entry date from the invoice; the
        /// update path leaves them as loaded.
        /// </summary>
        private void FillContractInitialData()
        {
            PartlyPaymentContract.IdClinic = Invoice.IdClinic;
            PartlyPaymentContract.EntryDate = DateTime.Now;
            PartlyPaymentContract.IdInvoice = Invoice.IdInvoice;
            PartlyPaymentContract.IdPerson = Invoice.Person.IdPerson;
            PartlyPaymentContract.IdTreatment = Invoice.IdTreatment;
        }
        /// <summary>
        /// Multiplying by 20, rounding with midpoints away from zero, and dividing by 20 snaps to
        /// the nearest 0.05: 12.37 becomes 12.35 and 12.375 becomes 12.40. Adding 0.00m raises the
        /// decimal's scale to at least two places, so 12.4 displays as 12.40.
        /// </summary>
        public decimal Round2DecTo5(decimal total) => Math.Round(Math.Round(total * 20, MidpointRounding.AwayFromZero) / 20, 2) + 0.00m;
        public decimal Round2Dec(decimal total) => Math.Round(total, 2);
        /// <summary>
        /// Rejects typed text containing any character other than digits, a dot or a slash. Setting
        /// Handled keeps that input out of the box.
        /// </summary>
        public void Decimal_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text, "[^.0-9/]+");
        }
        /// <summary>
        /// Same check as the decimal handler, without the dot, so no decimal point can be typed.
        /// </summary>
        public void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text, "[^0-9/]+");
        }
        /// <summary>
        /// The pattern matches disallowed characters, so the text is allowed only when there is no
        /// match.
        /// </summary>
        private bool IsTextAllowed(string text, string regexStr)
        {
            Regex regex = new Regex(regexStr);
            return !regex.IsMatch(text);
        }

        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }

        /// <summary>
        /// Stores the calendar control so SelectedDatesChanged can read its selection; that handler
        /// depends on this having run.
        /// </summary>
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as System.Windows.Controls.Calendar;
        }

        /// <summary>
        /// Closes the popup and writes the chosen date into DateString, whose setter validates it
        /// and updates FirstRateDate. The rates are not rebuilt here.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;

            // Clearing the calendar selection sets DateString to null, which the setter treats as
            // empty.
            DateString = CalendarDateOn.SelectedDate.HasValue ? CalendarDateOn.SelectedDate.GetValueOrDefault().ToString("dd.MM.yyyy") : null;


        }

        /// <summary>
        /// Sets the text to today and closes the popup; like a typed date, this does not rebuild
        /// the rates by itself.
        /// </summary>
        public void ResetCalendar()
        {
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }
    }
}
