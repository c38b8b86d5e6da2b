/*
 * Lists standard message texts for one message type and lets the user add, modify and delete them.
 * The constructor copies SharedData.StandardMessages sorted by category name and offers every
 * message type except Letter. Selecting the first type then fills FilteredStandardMessages through
 * FilterStandardMessages. Changing SelectedMessageType shows the email subject only for Email and
 * refilters. The view hands over its DataGrid through DataGridLoaded for the select-all toggle.
 * Add and modify open a modal dialog and rebuild the list from SharedData when it returns true.
 * Delete acts only on Individual-category messages after confirmation and then asks SharedData to
 * reload.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using SELRELIA.Translations;

namespace SELRELIA.CommonViews.ViewModels
{
    public class StandardMessagesViewModel : Screen
    {
        private EndpointFactory _endpointFactory;
        private MessageType _selectedMessageType;
        public BindableCollection<MessageType> MessageTypes { get; set; }
        /// <summary>
        /// Holds the full list of standard messages. The view-facing subset lives in
        /// FilteredStandardMessages, and this list is replaced wholesale after an add or modify.
        /// </summary>
        public BindableCollection<ClinicMessageStandardText> StandardMessages = new BindableCollection<ClinicMessageStandardText>();
        /// <summary>
        /// The same instance is kept for the screen's lifetime. FilterStandardMessages clears and
        /// refills it in place rather than assigning a new collection.
        /// </summary>
        public BindableCollection<ClinicMessageStandardText> FilteredStandardMessages { get; set; } = new BindableCollection<ClinicMessageStandardText>();
        private List<ClinicMessageStandardText> _selectedStandardMessages = new List<ClinicMessageStandardText>();
        private DataGrid _dataGrid;
        /// <summary>
        /// Records only what SelectOrUnselect did last; it is not updated from the grid's own
        /// selection changes.
        /// </summary>
        private bool _allSelected;
        private Visibility _emailSubjectVisibility;
        public Visibility EmailSubjectVisibility
        {
            get { return _emailSubjectVisibility; }
            set
            {
                _emailSubjectVisibility = value;
                NotifyOfPropertyChange(() => EmailSubjectVisibility);
            }
        }

        public StandardMessagesViewModel(EndpointFactory endpointFactory)
        {
            _endpointFactory = endpointFactory;
            // StandardMessages must be assigned before SelectedMessageType, because that setter
            // filters this list.
            StandardMessages = new BindableCollection<ClinicMessageStandardText>(SharedData.StandardMessages.OrderBy(m => m.MessageCategoryName));
            MessageTypes = new BindableCollection<MessageType>(SharedData.MessageTypes.Where(t => t.IdMessageType != (int)Enums.MessageTypes.Letter));
            // Requires at least one non-Letter type in SharedData.MessageTypes; otherwise indexing
            // the empty collection throws.
            SelectedMessageType = MessageTypes[0];
        }

        /// <summary>
        /// Must run before SelectOrUnselect, which dereferences DataGrid.
        /// </summary>
        public void DataGridLoaded(DataGrid dg)
        {
            DataGrid = dg;
        }

        public void SelectOrUnselect()
        {
            if (!_allSelected)
            {
                DataGrid.SelectAll();
                _allSelected = true;
                return;
            }

            DataGrid.UnselectAll();
            _allSelected = false;
        }

        public MessageType SelectedMessageType
        {
            get { return _selectedMessageType; }
            set
            {
                _selectedMessageType = value;
                // The setter dereferences the new value, so assigning null would throw before any
                // notification is raised.
                EmailSubjectVisibility = _selectedMessageType.IdMessageType == (int)Enums.MessageTypes.Email ? Visibility.Visible : Visibility.Collapsed;
                FilterStandardMessages();
                NotifyOfPropertyChange(() => SelectedMessageType);
            }
        }

        public DataGrid DataGrid
        {
            get { return _dataGrid; }
            set
            {
                _dataGrid = value;
                NotifyOfPropertyChange(() => DataGrid);
            }
        }

        public List<ClinicMessageStandardText> SelectedStandardMessages
        {
            get { return _selectedStandardMessages; }
            set
            {
                _selectedStandardMessages = value;
                NotifyOfPropertyChange(() => SelectedStandardMessages);
            }
        }

        public void AddNewStandardMessage() => OpenAddNewStandardMessageView();

        public void ModifySelectedStandardMessage()
        {
            // With several rows selected, only the first one is opened for editing.
            if (SelectedStandardMessages.Count > 0)
                OpenAddNewStandardMessageView(SelectedStandardMessages.First());
        }

        public async Task DeleteStandardMessages()
        {
            // If the user selects three messages and only one is Individual, only that one is
            // deleted and the other two are kept without notice. If none qualify, a warning is
            // shown and no confirmation dialog opens.
            var standardMessages = SelectedStandardMessages.Where(m => m.IdMessageCategory == (int)Enums.MessageCategory.Individual).ToList();
            if (!standardMessages.Any())
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.individualMessages, false, InfoType.Warning);
                return;
            }

            var view = new ActionConfirmationView();
            var viewModel = new ActionConfirmationViewModel(Resources.deleteStandardMessage, Resources.deleteStandardMessageQuestion);
            ViewModelBinder.Bind(viewModel, view, null);
            // ShowDialog returns a nullable bool, and only true proceeds; false or null cancels
            // the delete.
            var result = view.ShowDialog();

            if (result == true)
            {
                foreach (var mess in standardMessages)
                {
                    // Deletions run one after another with no catch. If one throws, the loop
                    // stops, and the messages already handled stay deleted and removed from the
                    // local list.
                    await _endpointFactory.MessagesEndPoint.DeleteClinicMessageStandardText(mess);
                    // When no local item has the same id, FirstOrDefault yields null and nothing
                    // is removed.
                    StandardMessages.Remove(StandardMessages.Where(m => m.IdClinicMessageStandardText == mess.IdClinicMessageStandardText).FirstOrDefault());
                }
                FilterStandardMessages();
                SharedData.LoadStandardMessages(_endpointFactory);
            }
        }

        private void OpenAddNewStandardMessageView(ClinicMessageStandardText message = null)
        {
            var view = new AddNewStandardMessageView();
            // The new or edited message is tied to the currently selected message type.
            var viewModel = new AddNewStandardMessageViewModel(_endpointFactory, message, SelectedMessageType.IdMessageType, true, "");
            ViewModelBinder.Bind(viewModel, view, null);
            var res = view.ShowDialog();
            if (res == true)
            {
                // The rebuilt list takes SharedData.StandardMessages as it stands after the
                // dialog, without the category ordering applied in the constructor.
                StandardMessages = new BindableCollection<ClinicMessageStandardText>(SharedData.StandardMessages);
                FilterStandardMessages();
            }
        }

        private void FilterStandardMessages()
        {
            try
            {
                FilteredStandardMessages.Clear();
                FilteredStandardMessages.AddRange(GetFilteredMessages());
                // Refresh raises a reset notification so bound views redraw the refilled
                // collection.
                FilteredStandardMessages.Refresh();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The iterator is lazy, but AddRange enumerates it at once, so the filter runs against
        /// StandardMessages as it is at that moment.
        /// </summary>
        private IEnumerable<ClinicMessageStandardText> GetFilteredMessages()
        {
            foreach (var message in StandardMessages)
            {
                if (message.IdMessageType == SelectedMessageType.IdMessageType)
                    yield return message;
            }
        }

        public void Close()
        {
            TryCloseAsync();
        }
    }
}
