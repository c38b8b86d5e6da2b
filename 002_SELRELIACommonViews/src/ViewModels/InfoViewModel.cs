/*
 * Holds the header, message, type and icon for an information dialog. The four-argument
 * constructor derives Icon from the InfoType through GetIcon. The two-argument constructor leaves
 * CloseAutomatically false, InfoType at its default value and Icon null. Close and Confirm end the
 * dialog with false and true.
 */
using System.Windows;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;

namespace SELRELIA.CommonViews.ViewModels;

public class InfoViewModel : Screen
{
    private string _header;


    private string _message;
    private bool _closeAutomatically;
    private InfoType _infoType;
    private string _icon;

    public string Header
    {
        get
        {
            return _header;
        }

        set
        {
            _header = value;
            NotifyOfPropertyChange(() => Header);
        }
    }



    public string Message
    {
        get
        {
            return _message;
        }

        set
        {
            _message = value;
            NotifyOfPropertyChange(() => Message);
        }
    }

    public bool CloseAutomatically
    {
        get
        {
            return _closeAutomatically;
        }

        set
        {
            _closeAutomatically = value;
            NotifyOfPropertyChange(() => CloseAutomatically);
        }
    }
    
    public InfoType InfoType
    {
        get
        {
            return _infoType;
        }

        set
        {
            _infoType = value;
            NotifyOfPropertyChange(() => InfoType);
        }
    }

    public string Icon
    {
        get
        {
            return _icon;
        }

        set
        {
            _icon = value;
            NotifyOfPropertyChange(() => Icon);
        }
    }


    public InfoViewModel(string header, string message)
    {
        // Fields are set directly here, so no change notification is raised during construction.
        _header = header;
        _message = message;
    }
    
    public InfoViewModel(string header, string message, bool closeAutomatically, InfoType infoType)
    {
        _header = header;
        _message = message;
        _closeAutomatically = closeAutomatically;
        _infoType = infoType;
        // Icon is computed once at construction; changing InfoType later does not update it.
        _icon = GetIcon(infoType);
    }

    /// <summary>
    /// Maps Success, Warning and Info to one symbol each; any other value, including an unnamed
    /// cast number, gives an empty string and so no icon.
    /// </summary>
    public string GetIcon(InfoType infoType)
    {
        switch (infoType)
        {
            case InfoType.Success:
                return "✓";
            case InfoType.Warning:
                return "⚠";
            case InfoType.Info:
                return "ⓘ";
            default:
                return string.Empty;
        }
    }
    
    public void Close()
    {
        TryCloseAsync(false);
    }


    public void Confirm()
    {
        TryCloseAsync(true);
    }
}
