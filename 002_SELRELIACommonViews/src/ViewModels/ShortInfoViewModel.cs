/*
 * Holds the text, auto-close flag, category and glyph for a short pop-up message, and raises a
 * change notification from each setter so bound views update. The three-argument constructor
 * derives the glyph from the category through GetIcon. The one-argument constructor sets only the
 * message, so the icon stays null and the category keeps its default value. Close and Confirm end
 * the screen through TryCloseAsync, reporting false and true respectively.
 */
using System.Windows;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;

namespace SELRELIA.CommonViews.ViewModels
{
    class ShortInfoViewModel : Screen
    {
        #region Fields

        private string _message;
        private bool _closeAutomatically;
        private InfoType _infoType;
        private string _icon;

        #endregion

        #region Properites

        /// <summary>
        /// Text to display
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }
        public bool CloseAutomatically
        {
            get { return _closeAutomatically; }
            set
            {
                _closeAutomatically = value;
                NotifyOfPropertyChange(() => CloseAutomatically);
            }
        }
        public InfoType InfoType
        {
            get { return _infoType; }
            set
            {
                _infoType = value;
                NotifyOfPropertyChange(() => InfoType);
            }
        }
        public string Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                NotifyOfPropertyChange(() => Icon);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Only the message is set here, so Icon is null rather than the empty string GetIcon would
        /// give.
        /// </summary>
        public ShortInfoViewModel(string message)
        {
            _message = message;
        }

        public ShortInfoViewModel(string message, bool closeAutomatically, InfoType infoType)
        {
            _message = message;
            _closeAutomatically = closeAutomatically;
            _infoType = infoType;
            _icon = GetIcon(infoType);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any category other than Success, Warning or Info falls to the default branch and gets an
        /// empty string, so no glyph is shown.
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
        
        #endregion

        #region Actions

        /// <summary>
        /// Passes false as the dialog result, while Confirm passes true, so the caller can tell
        /// dismissal from confirmation.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }
        public void Confirm()
        {
            TryCloseAsync(true);
        }

        #endregion
    }
}
