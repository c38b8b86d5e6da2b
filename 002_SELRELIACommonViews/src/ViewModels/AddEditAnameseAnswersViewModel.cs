/*
 * Edits one person's anamnese answers as a yes/no form. Loading fetches the selected clinic's
 * questions, sorted by Position, and the person's stored answers. Each question is then paired
 * with its stored answer or a new unsaved one, giving one AnamneseFormItem per question. IsValid
 * is recomputed after load from whether every answer has a YesNo value. Save inserts answers
 * without an id and updates the rest, closing with a true result when all of them succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using PelleZo.ApiResponse;

using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Classes;
using Microsoft.IdentityModel.Tokens;
using System.Windows.Automation;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Pairs one question with the answer shown for it; that answer may not exist on the server
    /// yet.
    /// </summary>
    public class AnamneseFormItem
    {
        public AnamneseQuestion AnamneseQuestion { get; set; }
        public AnamneseAnswer AnamneseAnswer { get; set; }
    }
    public class AddEditAnameseAnswersViewModel : Screen
    {
        private List<AnamneseQuestion> _AnamneseQuestions;
        public List<AnamneseQuestion> AnamneseQuestions
        {
            get { return _AnamneseQuestions; }
            set
            {
                _AnamneseQuestions = value;
                NotifyOfPropertyChange(() => AnamneseQuestions);
            }
        }

        private BindableCollection<AnamneseFormItem> _AnamneseFormItems = new BindableCollection<AnamneseFormItem>();
        public BindableCollection<AnamneseFormItem> AnamneseFormItems
        {
            get { return _AnamneseFormItems; }
            set
            {
                _AnamneseFormItems = value;
                NotifyOfPropertyChange(() => AnamneseFormItems);
            }
        }

        private BindableCollection<AnamneseAnswer> _AnamneseAnswers;
        public BindableCollection<AnamneseAnswer> AnamneseAnswers
        {
            get { return _AnamneseAnswers; }
            set
            {
                _AnamneseAnswers = value;
                NotifyOfPropertyChange(() => AnamneseAnswers);
            }
        }

        private DateTime? _modificationDate;
        public DateTime? ModificationDate
        {
            get { return _modificationDate; }
            set
            {
                _modificationDate = value;
                NotifyOfPropertyChange(() => ModificationDate);
            }
        }

        public Person Person { get; }

        private bool _isValid;
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                NotifyOfPropertyChange(() => IsValid);
            }
        }

        /// <summary>
        /// Starts true and is set to false once Save begins; nothing here sets it back, even when
        /// saving fails.
        /// </summary>
        private bool _isNotSaveClicked = true;
        public bool IsNotSaveClicked
        {
            get { return _isNotSaveClicked; }
            set
            {
                _isNotSaveClicked = value;
                NotifyOfPropertyChange(() => IsNotSaveClicked);
            }
        }

        public AddEditAnameseAnswersViewModel(Person person)
        {
            Person = person;
            // LoadItems is started but not awaited, so the constructor returns before the data
            // arrives. The properties raise change notifications when they are filled, and
            // LoadItems reports its own load errors.
            LoadItems();
        }

        public async Task LoadItems()
        {
            try
            {
                var anamneseQuestions = await SharedData.EndpointFactory.AnamneseEndpoint.GetAllByIdClinic(SharedData.SelectedClinic.IdClinic);
                AnamneseQuestions = anamneseQuestions.OrderBy(a => a.Position).ToList();

                var anamneseAnswers = await SharedData.EndpointFactory.AnamneseEndpoint.GetAllByIdPerson(Person.IdPerson);
                AnamneseAnswers = new BindableCollection<AnamneseAnswer>(anamneseAnswers);

                // Latest modification among the person's stored answers, shown as the form's last
                // change.
                ModificationDate = AnamneseAnswers.Max(a => a.ModificationDate);

                // Example: questions at positions 3, 1 and 2 appear as 1, 2, 3. A question with no
                // stored answer gets a default with YesNo false, dated today and with no id, which
                // Save later treats as new. Select is lazy and runs when the collection below is
                // built.
                var items = AnamneseQuestions.Select(q =>
                {
                    var item = new AnamneseFormItem
                    {
                        AnamneseQuestion = q
                    };

                    // SingleOrDefault throws when two stored answers point to the same question,
                    // and the catch below reports it.
                    var answer = AnamneseAnswers.SingleOrDefault(a => a.IdAnamneseQuestion == q.IdAnamneseQuestion);
                    if (answer == null)
                    {
                        answer = new AnamneseAnswer
                        {
                            IdPerson = Person.IdPerson,
                            IdAnamneseQuestion = q.IdAnamneseQuestion,
                            YesNo = false,
                            ModificationDate = DateTime.Today
                        };
                    }
                    item.AnamneseAnswer = answer;

                    return item;
                });
                AnamneseFormItems = new BindableCollection<AnamneseFormItem>(items);

                this.ChackIfFilled();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
                return;
            }
        }

        public async Task Save()
        {
            try
            {
                IsNotSaveClicked = false;

                // Answers are sent one at a time; if one fails, the ones before it stay saved and
                // the dialog stays open.
                foreach (var item in AnamneseFormItems)
                {
                    // An answer with a null or empty id was created during load and has never been
                    // stored.
                    if (item.AnamneseAnswer.IdAnamneseAnswer.IsNullOrEmpty())
                    {
                        await SharedData.EndpointFactory.AnamneseEndpoint.InsertAnamneseAnswer(item.AnamneseAnswer);
                    }
                    else
                    {
                        // Only updated answers get today's date here; new ones keep the date given
                        // when they were created at load.
                        item.AnamneseAnswer.ModificationDate = DateTime.Today;
                        await SharedData.EndpointFactory.AnamneseEndpoint.UpdateAnamneseAnswer(item.AnamneseAnswer);
                    }
                }

                this.TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "SaveQuestions");
                return;
            }
        }

        public void ChackIfFilled()
        {
            // An empty form counts as valid, since All returns true for no items; defaults of
            // false also count as filled.
            this.IsValid = AnamneseFormItems.All(x => x.AnamneseAnswer.YesNo != null);
        }

        public void Close()
        {
            this.TryCloseAsync(false);
        }
    }
}
