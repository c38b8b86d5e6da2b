/*
 * Lets the user pick a date range, then fetches the payment journal for the selected clinic as a
 * file and either opens it with the shell's default program or sends it to the configured printer.
 * PrintPJ and PreivewPJ first show a short message dialog that closes itself after a second. They
 * then call PrintPJ(bool), which builds the request, writes the returned bytes into the report
 * directory and reports any failure through ExceptionHelper. The range starts as the last month up
 * to now.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SELRELIA.CommonViews.ViewModels
{
    public class PaymentJournalViewModel : Screen
    {
        public EndpointFactory _endpointFactory;

        private DateTime? _dateFromIJ;
        public DateTime? DateFromIJ
        {
            get { return _dateFromIJ; }
            set { _dateFromIJ = value; NotifyOfPropertyChange(() => DateFromIJ); }
        }

        private DateTime? _dateToIJ;
        public DateTime? DateToIJ
        {
            get { return _dateToIJ; }
            set { _dateToIJ = value; NotifyOfPropertyChange(() => DateToIJ); }
        }

        public PaymentJournalViewModel(EndpointFactory endpointFactory)
        {
            DateToIJ = DateTime.Now;
            DateFromIJ = DateTime.Now.AddMonths(-1);
            _endpointFactory = endpointFactory;
        }
        private bool IsTextAllowed(string text)
        {
            // The pattern matches any run of characters other than a dot, a digit or a slash, so
            // "12.05/" is allowed and "1a" is not; an empty string also passes.
            Regex regex = new Regex("[^.0-9/]+");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// TextBox allows only digits, dots and slashes to be entered
        /// </summary>
        public void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled stops the typed text from reaching the control, so a rejected
            // keystroke never appears.
            e.Handled = !IsTextAllowed(e.Text);
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        public async void PrintPJ()
        {
            ShowShortInfoMessage("Printing report", true, InfoType.Success);
            // ShowShortInfoMessage shows a modal window and returns only once its one-second timer
            // has closed it, so the report work starts after the message is gone.
            PrintPJ(false);
        }
        public async void PreivewPJ()
        {
            ShowShortInfoMessage("Generating report", true, InfoType.Success);
            PrintPJ(true);
        }
        public async void PrintPJ(bool showPreview)
        {
            try
            {
                var request = new DocumentRequest();

                // A cleared date leaves the matching request field at its default value.
                if (DateToIJ.HasValue)
                {
                    request.DateTo = DateToIJ.Value;
                }

                if (DateFromIJ.HasValue)
                {
                    request.DateFrom = DateFromIJ.Value;
                }

                request.IdClinic = SharedData.SelectedClinic.IdClinic;

                var (fileData, contentDisposition) = await _endpointFactory.DocumentEndpoint.GetPaymentJournal(request);
                // Only the last path segment of the returned name is kept. A null name becomes
                // empty and falls back to a timestamped name of the form PJ_yyyyMMdd_HHmmss.pdf.
                var fileName = Path.GetFileName(contentDisposition ?? string.Empty);
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = $"PJ_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                }

                var directory = ClientSettingsManager.ReturnReportRoute();
                var filePath = Path.Combine(directory, fileName);

                // An empty report route stands for the current working directory, which is also
                // how Path.Combine treats an empty directory.
                var fullDirectory = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
                var fullFilePath = Path.GetFullPath(filePath);
                // The resolved file must sit directly in the report directory, compared
                // case-insensitively and without trailing separators. A name such as ".." resolves
                // to the parent directory and is rejected, and the exception goes to the catch
                // below.
                if (!string.Equals(Path.GetDirectoryName(fullFilePath)?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                        fullDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                        StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("Invalid report file name");
                }

                await File.WriteAllBytesAsync(filePath, fileData);

                if (showPreview)
                {
                    // UseShellExecute lets the operating system open the file with the program
                    // registered for its extension, for example a PDF viewer.
                    var startInfo = new ProcessStartInfo(filePath) { UseShellExecute = true };
                    Process.Start(startInfo);
                }
                else
                {
                    var printerSettings = ClientSettingsManager.ClientSettings.PrinterSettings ?? new UserPrinterSettings();
                    PrintFileManager.PrintSimpleDocument(filePath, printerSettings);
                    DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.reportPrinted, true, InfoType.Success);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error printing report");
            }
        }


        public static void ShowShortInfoMessage(string message, bool closeAutomatically, InfoType infoType)
        {
            // Create a new ShortInfoViewModel with the specified message and options
            var infoViewModel = new ShortInfoViewModel(message, closeAutomatically, infoType);

            // Create a new ShortInfoView window and bind it to the view model
            var infoView = new ShortInfoView();
            ViewModelBinder.Bind(infoViewModel, infoView, null);

            // If closeAutomatically is true, set up a timer to close the window automatically after the specified interval.
            if (closeAutomatically)
            {
                // DispatcherTimer ticks on the UI thread, so it can close the window while
                // ShowDialog below runs its modal loop; stopping it first keeps it from firing
                // again.
                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };

                // Close the window when the timer ticks.
                timer.Tick += (sender, args) =>
                {
                    timer.Stop();
                    infoView.Close();
                };

                timer.Start();
            }

            // Show the window as a dialog
            infoView.ShowDialog();
        }
    }
}
