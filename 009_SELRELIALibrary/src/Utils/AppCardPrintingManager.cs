/*
 * Fetches an appointment card PDF for the appointment's person and clinic and writes it to the
 * temp folder. It then either opens the file with the shell's default viewer or sends it to
 * PrintFileManager with the shared client printer settings.
 */
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace SELRELIA.Library.Utils
{
    public static class AppCardPrintingManager
    {
        public static async Task PrintAppointmentCard(Appointment appointment, EndpointFactory endpointFactory, bool showPreview = false)
        {
            var request = new DocumentRequest
            {
                IdPerson = appointment.IdPerson,
                IdClinic = appointment.IdClinic
            };

            var (pdfData, filename) = await endpointFactory.DocumentEndpoint.GetAppointmentCard(request);

            // The fallback name carries a timestamp down to the second, and WriteAllBytesAsync
            // overwrites any existing file with the same name.
            if (string.IsNullOrEmpty(filename))
            {
                filename = $"AppointmentCard_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
            }

            string filePath = Path.Combine(Path.GetTempPath(), filename);
            await File.WriteAllBytesAsync(filePath, pdfData);

            if (showPreview)
            {
                var processInfo = new ProcessStartInfo(filePath)
                {
                    UseShellExecute = true
                };

                // UseShellExecute lets the operating system open the PDF with its associated
                // application instead of trying to run the file.
                Process.Start(processInfo);
            }
            else
            {
                // The settings are created here when missing, so PrintAppCard never gets null. The
                // new object is stored back on the shared settings, and PrintAppCard uses a 230 by
                // 400 fallback size when its stored sizes are not positive.
                if(ClientSettingsManager.ClientSettings.PrinterSettings == null)
                {
                    ClientSettingsManager.ClientSettings.PrinterSettings = new UserPrinterSettings();
                }

                PrintFileManager.PrintAppCard(filePath, ClientSettingsManager.ClientSettings.PrinterSettings);
            }
        }
    }
}
