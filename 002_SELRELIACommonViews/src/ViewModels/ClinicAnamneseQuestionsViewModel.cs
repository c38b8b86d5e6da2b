/*
 * Lists a clinic's anamnese questions in a grid, sorted by position, and lets the user add, edit
 * or delete them through a modal dialog. LoadDataAsync fetches the clinic's full list and replaces
 * the bound collection; every successful add, edit or delete calls it again. Double-clicking a row
 * selects that question and opens the edit dialog. Deleting checks with the server and asks the
 * user before removing the selected question. IsDarkMode is true while a dialog or a delete runs
 * and is reset in a finally block.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Resources = SELRELIA.Translations.Resources;

namespace SELRELIA.CommonViews.ViewModels
{
    public class ClinicAnamneseQuestionsViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;
        private bool _isDarkMode;
        private BindableCollection<AnamneseQuestion> _clinicAnamneseQuestions;
        private AnamneseQuestion _selecteClinicAnamneseQuestion;

        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        public bool IsDarkMode
        {
            get
            {
                return _isDarkMode;
            }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public BindableCollection<AnamneseQuestion> ClinicAnamneseQuestions
        {
            get
            {
                return _clinicAnamneseQuestions;
            }
            set
            {
                _clinicAnamneseQuestions = value;
                NotifyOfPropertyChange(() => ClinicAnamneseQuestions);
            }
        }

        public AnamneseQuestion SelectedClinicAnamneseQuestion
        {
            get
            {
                return _selecteClinicAnamneseQuestion;
            }
            set
            {
                _selecteClinicAnamneseQuestion = value;
                NotifyOfPropertyChange(() => SelectedClinicAnamneseQuestion);
            }
        }

        public ClinicAnamneseQuestionsViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;
            // This call is not awaited. The grid stays empty until it completes, and any exception
            // stays in the returned task, which the constructor discards.
            LoadDataAsync();
        }

        public async Task LoadDataAsync()
        {
            // No try/catch here, so failures reach the caller; for example, after an add dialog,
            // AddAnamneseQuestion's catch shows them.
            List<AnamneseQuestion> anamneseQuestions = await _endpointFactory.AnamneseEndpoint.GetAllByIdClinic(_clinic.IdClinic);
            // Sorted by Position ascending, so positions 3, 1, 2 are shown as 1, 2, 3; OrderBy is
            // stable, so equal positions keep the server's order.
            ClinicAnamneseQuestions = new BindableCollection<AnamneseQuestion>(anamneseQuestions.OrderBy(aq => aq.Position));
        }

        public void Close() => TryCloseAsync(false);

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Clicks that do not resolve to a DataGridRow are ignored.
            var row = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (row != null)
            {
                var anamneseQuestion = row.DataContext as AnamneseQuestion;
                if (anamneseQuestion != null)
                {
                    // Must be set first, because EditAnamneseQuestion reads
                    // SelectedClinicAnamneseQuestion.
                    SelectedClinicAnamneseQuestion = anamneseQuestion;
                    await EditAnamneseQuestion();
                }
            }
        }

        public async Task AddAnamneseQuestion()
        {
            IsDarkMode = true;
            try
            {
                AddEditAnamneseQuestionView v = new AddEditAnamneseQuestionView();
                // Passing null tells the dialog view model that there is no existing question.
                AddEditAnamneseQuestionViewModel vm = new AddEditAnamneseQuestionViewModel(_endpointFactory, _clinic, null);
                ViewModelBinder.Bind(vm, v, null);

                // Reloads only when the dialog result is true; cancelling leaves the grid
                // unchanged.
                if (v.ShowDialog().Value)
                {
                    await LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task EditAnamneseQuestion()
        {
            IsDarkMode = true;
            // There is no catch here, so exceptions go to the caller after finally has reset
            // IsDarkMode.
            try
            {
                AddEditAnamneseQuestionView v = new AddEditAnamneseQuestionView();
                // The selected question goes straight to the dialog, with no separate load call
                // before binding.
                AddEditAnamneseQuestionViewModel vm = new AddEditAnamneseQuestionViewModel(_endpointFactory, _clinic, SelectedClinicAnamneseQuestion);
                ViewModelBinder.Bind(vm, v, null);

                if (v.ShowDialog().Value)
                {
                    await LoadDataAsync();
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }


        public async Task DeleteAnamneseQuestion()
        {
            try
            {
                IsDarkMode = true;
                // The server check runs first; when it refuses, the user is told so and the
                // confirmation step is skipped.
                if (await CheckIfAQCanBeDeleted() == false)
                {
                    BaseTableEntryDeleteHelper.InformUserAQDeletingNotPossible();
                    return;
                }
                if (BaseTableEntryDeleteHelper.AnameseQuestionDeletionUserConfirmation() == false)
                {
                    return;
                }
                // Delete first, then reload, so the removed question no longer appears.
                await DeleteRecord();
                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                // Any failure, including a null selection, is shown to the user and also passed to
                // the error handler.
                DisplayInfoHelper.ShowInfoMessage(Resources.caqDelete, ex.Message);
                ExceptionHelper.ErrorHandling(ex, Resources.caqDelete);
            }
            finally
            {
                IsDarkMode = false;
            }
        }


        public async Task<bool> CheckIfAQCanBeDeleted()
        {
            // Reads the selection directly; with nothing selected this throws, and
            // DeleteAnamneseQuestion's catch handles it.
            return await _endpointFactory.AnamneseEndpoint.CanDeleteAnamneseQuestion(SelectedClinicAnamneseQuestion.IdAnamneseQuestion);
        }

        public async Task DeleteRecord()
        {
            await _endpointFactory.AnamneseEndpoint.DeleteAnamneseQuestion(SelectedClinicAnamneseQuestion);
        }

    }
}
