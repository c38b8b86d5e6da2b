/*
 * Lets the user choose a date and then print or preview a report fetched from
 * DocumentEndpoint.GetOpenInvoiceJournal for the selected clinic. PrintOIJ() and PreivewOIJ() show
 * a short toast and then call PrintOIJ(bool). That overload writes the returned bytes to the
 * report folder and either opens the file with its associated program or sends it to the printer.
 * IsTextAllowed filters any date that is typed in.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using Screen = Caliburn.Micro.Screen;

namespace SELRELIA.CommonViews.ViewModels;

public class InvoiceJournalViewModel : Screen
{
    public EndpointFactory _endpointFactory;
    
    private DateTime? _date;


    public DateTime? Date
    {
        get => _date;
        set
        {
            _date = value;
            NotifyOfPropertyChange(() => Date);
        }
    }

    public InvoiceJournalViewModel(EndpointFactory endpointFactory)
    {
        // Defaults to the current date and time, which becomes DateTo unless the user changes it.
        Date = DateTime.Now;
        _endpointFactory = endpointFactory;
    }

    private static bool IsTextAllowed(string text)
    {
        // Matches any run of characters other than digits, dot and slash, so "12.05/" passes and
        // "12-05" is rejected because of the dash.
        var regex = new Regex("[^.0-9/]+"); //regex that matches disallowed text
        return !regex.IsMatch(text);
    }

    public void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Setting Handled drops the typed characters before they reach the date picker.
        e.Handled = !IsTextAllowed(e.Text);
    }

    public void Close()
    {
        TryCloseAsync(false);
    }


    public async void PrintOIJ()
    {
        // ShowShortInfoMessage blocks in ShowDialog until its timer closes the toast after about a
        // second, so the report request starts only after that.
        ShowShortInfoMessage("Printing report", true, InfoType.Success);
        // Not awaited, so this method returns once PrintOIJ(bool) reaches its first await;
        // PrintOIJ(bool) handles its own errors.
        PrintOIJ(false);
    }

    public async void PreivewOIJ()
    {
        ShowShortInfoMessage("Generating report", true, InfoType.Success);
        PrintOIJ(true);
    }

    public async void PrintOIJ(bool showPreview)
    {
        try
        {
            var request = new DocumentRequest();
            if (Date.HasValue)
            {
                request.DateTo = Date.Value;
            }
            else
            {
                request.DateTo = DateTime.Now;
            }

            // SharedData.SelectedClinic must be set; a null value throws here, and the catch below
            // reports it.
            request.IdClinic = SharedData.SelectedClinic.IdClinic;
            var (content, fileName) = await _endpointFactory.DocumentEndpoint.GetOpenInvoiceJournal(request);
            // GetFileName drops any directory part of the returned name, so the file is written
            // into the report folder; an empty name, "." or ".." is replaced by OIJ_ followed by
            // the local time as yyyyMMdd_HHmmss.
            fileName = Path.GetFileName(fileName);
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
            {
                fileName = $"OIJ_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
            }

            var reportRoute = ClientSettingsManager.ReturnReportRoute();
            var filePath = Path.Combine(reportRoute, fileName);

            // Overwrites any existing file with the same name.
            await File.WriteAllBytesAsync(filePath, content);

            if (showPreview)
            {
                // UseShellExecute opens the file with the program registered for its type instead
                // of starting it as a process.
                Process.Start(new ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true 
                });
            }
            else
            {
                // When no printer settings are stored, a default UserPrinterSettings is used
                // instead.
                var printerSettings = ClientSettingsManager.ClientSettings.PrinterSettings ?? new UserPrinterSettings();
                PrintFileManager.PrintSimpleDocument(filePath, printerSettings);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.reportPrinted, true, InfoType.Success);
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ErrorHandling(ex, "Error printing report");
        }
    }

    public static void ShowShortInfoMessage(string message, bool closeAutomatically, InfoType infoType)
    {
        var infoViewModel = new ShortInfoViewModel(message, closeAutomatically, infoType);
        var infoView = new Views.ShortInfoView();

        ViewModelBinder.Bind(infoViewModel, infoView, null);

        if (closeAutomatically)
        {
            // The timer stops itself on its first tick and closes the window, one second after
            // ShowDialog starts.
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                infoView.Close();
            };
            timer.Start();
        }

        infoView.ShowDialog();
    }
}
