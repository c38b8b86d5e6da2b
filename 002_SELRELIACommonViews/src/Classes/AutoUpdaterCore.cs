/*
 * Checks a remote XML feed for a newer application version and, when one is found, launches an
 * external updater with the download URL and then ends the process. Start stores the feed URL in a
 * static field that CheckForUpdate reads, so the field must be set before the check runs. The
 * feed's version is then compared with the entry assembly's version. Errors at any step are
 * written to the console rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using CultureResources = SELRELIA.Translations.Resources;

namespace SELRELIA.CommonViews.Classes {
    public static class AutoUpdaterCore {

        private static string _appCastURL;

        public static void Start(string appCastUrl)
        {
            _appCastURL = appCastUrl;

            try
            {
                // Both values come back null on any download or parse failure, and either one is
                // null when its node is missing; in all these cases the check ends quietly.
                var (updateVersion, downloadUrl) = CheckForUpdate();
                if (string.IsNullOrEmpty(updateVersion) || string.IsNullOrEmpty(downloadUrl))
                    return;

                var newVersion = new Version(updateVersion);
                var currentVersion = Assembly.GetEntryAssembly()?.GetName().Version;

                if (newVersion > currentVersion)
                {
                    StartUpdater(downloadUrl);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Update check failed: " + ex.Message);
            }
        }

        private static (string version, string url) CheckForUpdate()
        {
            try
            {
                using (var client = new WebClient())
                {
                    string xmlContent = client.DownloadString(_appCastURL);
                    XmlDocument xmlDoc = new XmlDocument();
                    // With a null resolver the parser does not fetch external DTDs or entities
                    // that the downloaded document refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlContent);

                    // Assuming your XML structure has <item> with <version> and <url> nodes
                    string latestVersion = xmlDoc.SelectSingleNode("//item/version")?.InnerText;
                    string installerUrl = xmlDoc.SelectSingleNode("//item/url")?.InnerText;

                    return (latestVersion, installerUrl);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching update XML: " + ex.Message);
                return (null, null);
            }
        }

        private static readonly string InstallPath = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string UpdaterExeName = "RalsaRixUpdater.exe";
        private static readonly string UpdaterExePath = Path.Combine(InstallPath, UpdaterExeName);

        private static void StartUpdater(string downloadUrl)
        {
            EnsureUpdaterExists();

            // Double quotes are turned into %22 so the URL stays inside the single quoted argument
            // below.
            var safeUrl = downloadUrl.Replace("\"", "%22");

            Process.Start(new ProcessStartInfo
            {
                FileName = UpdaterExePath,
                Arguments = $"\"{safeUrl}\" \"{InstallPath}\"",
                UseShellExecute = true
            });

            // The process ends right after the updater is launched. If the updater file is
            // missing, the exception from EnsureUpdaterExists reaches the catch in Start instead,
            // and the application keeps running.
            Environment.Exit(0);
        }

        private static void EnsureUpdaterExists()
        {
            if (!File.Exists(UpdaterExePath))
                throw new FileNotFoundException("Updater.exe not found in installation directory.");
        }

        public static Version GetEntryAssemblyVersion()
        {
                        return Assembly.GetEntryAssembly()?.GetName().Version;
        }
    }
}
