/*
 * Backs a dialog for adding or editing one custom article group. The caller supplies both the
 * group and the list of main groups, so this class fetches nothing. The constructor only picks the
 * header text, based on whether the group's id is empty. Save disables its button and calls
 * SaveAsync, which inserts or updates the group through the article group endpoint and sets
 * _saveFailed when that call throws. Save then either closes with a true result or re-enables the
 * button.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditGroupViewModel : Screen
    {
        public EndpointFactory _endpointFactory;

        private Clinic _clinic;
        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        private string _header;
        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }

        /// <summary>
        /// Holds the reference the caller passed in, and SaveAsync sends this same reference to the
        /// endpoint.
        /// </summary>
        private CustomArticleGroup _customArticleGroup;
        public CustomArticleGroup CustomArticleGroup
        {
            get { return _customArticleGroup; }
            set
            {
                _customArticleGroup = value;
                NotifyOfPropertyChange(() => CustomArticleGroup);
            }
        }

        /// <summary>
        /// Only written through its setter; nothing in this class reads it or copies it onto the
        /// group.
        /// </summary>
        private CustomArticleMainGroup _selectedCustomArticleMainGroup;
        public CustomArticleMainGroup SelectedCustomArticleMainGroup
        {
            get { return _selectedCustomArticleMainGroup; }
            set
            {
                _selectedCustomArticleMainGroup = value;
                NotifyOfPropertyChange(() => SelectedCustomArticleMainGroup);
            }
        }

        /// <summary>
        /// Supplied by the caller in the constructor and never reloaded here.
        /// </summary>
        private BindableCollection<CustomArticleMainGroup> _CustomArticleMainGroups;
        public BindableCollection<CustomArticleMainGroup> CustomArticleMainGroups
        {
            get { return _CustomArticleMainGroups; }
            set
            {
                _CustomArticleMainGroups = value;
                NotifyOfPropertyChange(() => CustomArticleMainGroups);
            }
        }

        public AddEditGroupViewModel(EndpointFactory endpointFactory, Clinic clinic, CustomArticleGroup customArticleGroup, BindableCollection<CustomArticleMainGroup> customArticleMainGroups)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            CustomArticleMainGroups = customArticleMainGroups;
            _customArticleGroup = customArticleGroup;

            // customArticleGroup must not be null, since its id is read here; an empty id means a
            // new group.
            if (customArticleGroup.IdCustomArticleGroup == "")
            {
                // Assigned to the backing field directly, so no property-change notification is
                // raised for it.
                _header = "Add New Group";
            }
            else
            {
                _header = "Edit Group";
            }

        }    

        public void Close()
        {
            // A false dialog result marks a cancel; Save closes with true after a successful save.
            TryCloseAsync(false);
        }

        public async Task Save(object src)
        {
            try
            {
                (src as Button).IsEnabled = false;

                // Awaited before the flag is read, because _saveFailed is only final once the
                // endpoint call has finished.
                await SaveAsync();
                // Closes with true only after a successful save, since SaveAsync does not rethrow.
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as Button).IsEnabled = true;
            }
            catch (Exception e)
            {
                string message = "Error on saving Group";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }

        /// <summary>
        /// Reset at the start of every SaveAsync and set only in its catch, so it reflects the
        /// latest attempt.
        /// </summary>
        private bool _saveFailed;

        public async Task SaveAsync()
        {
            _saveFailed = false;
            try
            {

                // Uses the same empty-id test as the constructor, so the header and the chosen
                // branch agree unless the id changes in between.
                if (_customArticleGroup.IdCustomArticleGroup == "")
                {
                    await _endpointFactory.ArticleGroupEndPoint.InsertCustomArticleGroup(_customArticleGroup);

                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.groupSaved, true);
                }
                else
                {
                    await _endpointFactory.ArticleGroupEndPoint.UpdateCustomArticleGroup(_customArticleGroup);

                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.groupUpdated, true);
                }

            }
            catch (Exception e)
            {
                _saveFailed = true;
                string message = "Error on saving Group";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }


    }
}
