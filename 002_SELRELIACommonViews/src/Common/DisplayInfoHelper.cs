/*
 * Shows informational dialogs that block the caller until they close, and can close themselves
 * through a DispatcherTimer. Each method binds a new view model to a new view with Caliburn.Micro.
 * The timer is started before ShowDialog, so its Tick fires inside the dialog's message loop and
 * closes the window. The two-argument overload always closes after one second. The four-argument
 * one closes after three seconds when asked to, and the short variant after one second by default.
 */
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using System;
using System.Windows.Threading;

namespace SELRELIA.CommonViews.Common;

public static class DisplayInfoHelper
{
    public static void ShowInfoMessage(string title, string message)
    {
        InfoViewModel infoViewModel = new(title, message);
        var infoView = new InfoView();
        Caliburn.Micro.ViewModelBinder.Bind(infoViewModel, infoView, null);

        DispatcherTimer timer = new()
        {
            Interval = TimeSpan.FromSeconds(1)
        };

        // The Tick handler runs on the UI thread's dispatcher, so closing the window from it is
        // allowed. Stopping the timer first keeps the handler from firing again.
        timer.Tick += (sender, args) =>
        {
            timer.Stop();
            infoView.Close();
        };

        timer.Start();

        infoView.ShowDialog();
    }

    public static void ShowInfoMessage(string title, string message, bool closeAutomatically, InfoType infoType)
    {
        InfoViewModel infoViewModel = new(title, message, closeAutomatically, infoType);
        var infoView = new InfoView();
        Caliburn.Micro.ViewModelBinder.Bind(infoViewModel, infoView, null);

        if (closeAutomatically)
        {
            DispatcherTimer timer = new()
            {
                Interval = TimeSpan.FromSeconds(3)
            };

            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                infoView.Close();
            };

            timer.Start();
        }

        infoView.ShowDialog();
    }

    /// <summary>
    /// Unless the caller overrides the defaults, the short message is of type Info and closes
    /// itself after one second.
    /// </summary>
    public static void ShowShortInfoMessage(string message, bool closeAutomatically = true, InfoType infoType = InfoType.Info)
    {
        ShortInfoViewModel infoViewModel = new(message, closeAutomatically, infoType);
        var infoView = new ShortInfoView();
        Caliburn.Micro.ViewModelBinder.Bind(infoViewModel, infoView, null);

        if (closeAutomatically)
        {
            DispatcherTimer timer = new()
            {
                Interval = TimeSpan.FromSeconds(1)
            };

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
