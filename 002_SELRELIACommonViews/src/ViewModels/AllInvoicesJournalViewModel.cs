/*
 * Produces the invoice journal report for the selected clinic over a date range that starts as the
 * last month up to now. PrintIJ() and PreivewIJ() first show a short message that closes itself,
 * then call PrintIJ(bool). That overload requests the document, writes the returned bytes to the
 * report folder, and either opens the file through the shell or sends it to the printer. Date
 * picker typing is filtered to digits, dots and slashes.
 */
namespace SELRELIA.CommonViews.ViewModels
{
    using Caliburn.Micro;
    using SELRELIA.CommonViews.Common;
    using SELRELIA.CommonViews.Views;
    using SELRELIA.Library.Api;
    using SELRELIA.Library.Classes;
    using SELRELIA.Library.Services;
    using SELRELIA.Library.Utils;
    using SELRELIA.Translations;
    using PelleZo.ApiRequest;
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class AllInvoicesJournalViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        private DateTime? _dateFromIJ;
        private DateTime? _dateToIJ;
        public DateTime? DateFromIJ
        {
            get
            {
                return _dateFromIJ;
            }

            set
            {
                _dateFromIJ = value;

                NotifyOfPropertyChange(() => this.DateFromIJ);
            }
        }

        public DateTime? DateToIJ
        {
            get
            {
                return _dateToIJ;
            }

            set
            {
                _dateToIJ = value;

                NotifyOfPropertyChange(() => this.DateToIJ);
            }
        }

        public AllInvoicesJournalViewModel(EndpointFactory endpointFactory)
        {
            this.DateToIJ = DateTime.Now;
            this.DateFromIJ = DateTime.Now.AddMonths(-1);

            _endpointFactory = endpointFactory;
        }

        private bool IsTextAllowed(string text)
        {
            // The pattern matches any run of characters other than a dot, digit or slash, so
            // "1.2/3" passes while a letter or '-' is rejected.
            Regex regex = new Regex("[^.0-9/]+");
            return !regex.IsMatch(text);
        }

        public void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the typed text before it reaches the date picker.
            e.Handled = !this.IsTextAllowed(e.Text);
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        public async void PrintIJ()
        {
            // ShowShortInfoMessage shows a modal dialog, so printing starts only after the message
            // closes about a second later.
            ShowShortInfoMessage("Printing report", true, InfoType.Success);
            this.PrintIJ(false);
        }

        public async void PreivewIJ()
        {
            ShowShortInfoMessage("Generating report", true, InfoType.Success);
            this.PrintIJ(true);
        }

        public async void PrintIJ(bool showPreview)
        {
            try
            {
                DocumentRequest requestRequest = new DocumentRequest();

                // A null date leaves that request field at its default value.
                if (this.DateToIJ.HasValue)
                {
                    requestRequest.DateTo = this.DateToIJ.Value;
                }

                if (this.DateFromIJ.HasValue)
                {
                    requestRequest.DateFrom = this.DateFromIJ.Value;
                }

                requestRequest.IdClinic = SharedData.SelectedClinic.IdClinic;

                var result = await _endpointFactory.DocumentEndpoint.GetInvoiceJournal(requestRequest);
                byte[] documentBytes = result.Item1;
                string fileName = result.Item2;

                // Without a server file name, a time-stamped name of the form
                // IJ_yyyyMMdd_HHmmss.pdf is used.
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = $"IJ_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                }

                string recallsDocumentsFolder = ClientSettingsManager.ReturnReportRoute();
                var filePath = Path.Combine(recallsDocumentsFolder, fileName);
                // An existing file with the same name in the report folder is overwritten.
                await File.WriteAllBytesAsync(filePath, documentBytes);

                if (showPreview)
                {
                    // UseShellExecute lets the system open the file with its associated viewer.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
                }
                else
                {
                    // Default printer settings are used when the client has none stored.
                    UserPrinterSettings pSettings = ClientSettingsManager.ClientSettings.PrinterSettings ?? new UserPrinterSettings();
                    PrintFileManager.PrintSimpleDocument(filePath, pSettings);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.reportPrinted, true, InfoType.Success);
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the request, the file write, the viewer launch and
                // printing alike.
                ExceptionHelper.ErrorHandling(ex, "Error printing report");
            }
        }

        public static void ShowShortInfoMessage(string message, bool closeAutomatically, InfoType infoType)
        {
            ShortInfoViewModel viewModel = new ShortInfoViewModel(message, closeAutomatically, infoType);
            var infoView = new ShortInfoView();

            ViewModelBinder.Bind(viewModel, infoView, null);

            if (closeAutomatically)
            {
                // The timer stops on its first tick, so it fires once and closes the dialog after
                // one second.
                var timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += (sender, args) =>
                {
                    timer.Stop();
                    infoView.Close();
                };
                timer.Start();
            }

            // Started after the timer because ShowDialog blocks; the tick runs on the dispatcher
            // while the modal dialog is open.
            infoView.ShowDialog();
        }
    }
}
