/*
 * Edits or creates one anamnese question of a clinic in a dialog, including its colour and its
 * place in the clinic's numbered list of questions. The constructor either reloads the given
 * question by id or sets up a blank one with an empty id and a white colour, then loads all
 * questions of the clinic to build the position choices. The colour is held as a '#'-prefixed hex
 * string for the colour picker and becomes an int only when Save runs. SaveAsync uses the empty id
 * to choose between insert and update, and renumbers the other questions so positions stay a
 * gap-free sequence, sending one update per moved question.
 */
using Caliburn.Micro;
using ColourManager;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.CommonViews.ViewModels {
    public class AddEditAnamneseQuestionViewModel : Screen
    {
        public EndpointFactory _endpointFactory;

        Clinic _clinic;

        bool _isColourPickerOpen;
        bool _staysCPOpen;
        string _colour;

        public Clinic Clinic
        {
            get => _clinic;
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        public bool IsColourPickerOpen
        {
            get => _isColourPickerOpen;
            set
            {
                _isColourPickerOpen = value;
                NotifyOfPropertyChange(() => IsColourPickerOpen);
            }
        }
        public bool StaysCPOpen
        {
            get => _staysCPOpen;
            set
            {
                _staysCPOpen = value;
                NotifyOfPropertyChange(() => StaysCPOpen);
            }
        }
        public string Colour
        {
            get => _colour;
            set
            {
                _colour = value;
                NotifyOfPropertyChange(() => Colour);
            }
        }


        BindableCollection<AnamneseQuestion> _AnamneseQuestions;
        public BindableCollection<AnamneseQuestion> AnamneseQuestions
        {
            get => _AnamneseQuestions;
            set
            {
                _AnamneseQuestions = value;
                NotifyOfPropertyChange(() => AnamneseQuestions);
            }
        }

        AnamneseQuestion _selectedAnamneseQuestion;
        public AnamneseQuestion SelectedAnamneseQuestion
        {
            get => _selectedAnamneseQuestion;
            set
            {
                _selectedAnamneseQuestion = value;
                NotifyOfPropertyChange(() => SelectedAnamneseQuestion);
            }
        }


        /// <summary>
        /// Choices offered to the view: every whole number from 1 to MaxPosition.
        /// </summary>
        BindableCollection<int> _Positions;
        public BindableCollection<int> Positions
        {
            get => _Positions;
            set
            {
                _Positions = value;
                NotifyOfPropertyChange(() => Positions);
            }
        }
        int _selectedPosition;
        public int SelectedPosition
        {
            get => _selectedPosition;
            set
            {
                _selectedPosition = value;
                NotifyOfPropertyChange(() => SelectedPosition);
            }
        }

        /// <summary>
        /// Highest Position among the clinic's questions, raised by one when a new question is
        /// added so it can go after the last one.
        /// </summary>
        int _maxPosition;
        public int MaxPosition
        {
            get => _maxPosition;
            set
            {
                _maxPosition = value;
                NotifyOfPropertyChange(() => MaxPosition);
            }
        }

        public AddEditAnamneseQuestionViewModel(EndpointFactory endpointFactory, Clinic clinic, AnamneseQuestion anamneseQuestion)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;

            // Neither branch is awaited before LoadItems starts, so the reload and the list load
            // run side by side.
            if (anamneseQuestion != null)
            {
                LoadAnamneseQuestion(anamneseQuestion);                
            }
            else
            {
                SelectedAnamneseQuestion = new AnamneseQuestion();
                // The empty id is the marker SaveAsync checks to choose insert over update.
                SelectedAnamneseQuestion.IdAnamneseQuestion = "";
                SelectedAnamneseQuestion.IdClinic = clinic.IdClinic;
                Colour = "#ffffff";
            }

            // Receives the original argument, not the reloaded copy, so in edit mode the
            // preselected position comes from the object passed in.
            LoadItems(_endpointFactory, anamneseQuestion);
            IsColourPickerOpen = false;
        }

        public async Task LoadAnamneseQuestion(AnamneseQuestion anamneseQuestion)
        {
            SelectedAnamneseQuestion = await _endpointFactory.AnamneseEndpoint.GetAnamneseQuestionById(anamneseQuestion.IdAnamneseQuestion);
            // The stored int colour is turned into hex text and prefixed with '#', the same form
            // Save strips and parses back.
            Colour = "#" + RGBManager.IntToHexString(Convert.ToInt32(SelectedAnamneseQuestion.Colour));
        }               

        public async Task LoadItems(EndpointFactory endpointFactory, AnamneseQuestion anamneseQuestion)
        {
            try
            {
                // A fresh collection on every load, so positions from an earlier load never pile
                // up.
                Positions = new BindableCollection<int>();

                List<AnamneseQuestion> anamneseQuestions = await endpointFactory.AnamneseEndpoint.GetAllByIdClinic(_clinic.IdClinic);
                AnamneseQuestions = new BindableCollection<AnamneseQuestion>(anamneseQuestions);

                // An empty list gives 0, so a first new question gets MaxPosition 1 and the only
                // choice 1. Example: positions 1, 2, 3 give 3; when adding this becomes 4, the
                // choices are 1 to 4, and 4 (the end) is preselected.
                MaxPosition = AnamneseQuestions.Count > 0 ? AnamneseQuestions.Max(x => x.Position) : 0;
                if (anamneseQuestion == null)
                {
                    MaxPosition += 1;
                }
                
                for (int i = 1; i < MaxPosition + 1; i++)
                {
                    Positions.Add(i);
                }
                
                if (anamneseQuestion == null)
                {
                    SelectedPosition = MaxPosition;
                }
                else
                {
                    // Editing keeps the question where it is unless the user picks another number.
                    SelectedPosition = anamneseQuestion.Position;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        public async Task Save(object src)
        {
            try
            {
                // Drops the leading '#' and reads the rest as hex, e.g. "#ff0000" becomes "ff0000"
                // and then 16711680.
                string c = Colour.Remove(0, 1);
                SelectedAnamneseQuestion.Colour = int.Parse(c, NumberStyles.HexNumber);
                Button btn = src as Button;
                // Disabling the clicked button stops a second click from saving twice while the
                // awaits are pending.
                btn.IsEnabled = false;
                await SaveAsync();
                TryCloseAsync(true);
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Error on saving Anamnese Question.");
            }
        }

        public async Task SaveAsync()
        {
            try
            {
                // New question: every existing question at or after the chosen position moves down
                // one before the insert. Example: positions 1, 2, 3 and a new question at 2 give
                // old 2 to 3, old 3 to 4, new one at 2.
                if (SelectedAnamneseQuestion.IdAnamneseQuestion == "")
                {                   
                    SelectedAnamneseQuestion.Position = SelectedPosition;
                    foreach (AnamneseQuestion anamneseQuestion in AnamneseQuestions)
                    {
                        if (anamneseQuestion.Position >= SelectedAnamneseQuestion.Position) 
                        {
                            anamneseQuestion.Position++;
                            await _endpointFactory.AnamneseEndpoint.UpdateAnamneseQuestion(anamneseQuestion);
                        }
                    }

                    await _endpointFactory.AnamneseEndpoint.InsertAnamneseQuestion(SelectedAnamneseQuestion);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.anamneseQuestionSavedSuccessfully, true, InfoType.Success);
                }
                else
                {                   

                    // Moving to a higher number: the questions between the old and new place move
                    // up one. Example: 2 to 4 turns 3 and 4 into 2 and 3; the strict > skips the
                    // question itself.
                    if (SelectedAnamneseQuestion.Position < SelectedPosition)
                    {
                        foreach (AnamneseQuestion anamneseQuestion in AnamneseQuestions)
                        {
                            if (anamneseQuestion.Position > SelectedAnamneseQuestion.Position && anamneseQuestion.Position <= SelectedPosition)
                            {
                                anamneseQuestion.Position--;
                                await _endpointFactory.AnamneseEndpoint.UpdateAnamneseQuestion(anamneseQuestion);
                            }
                        }
                    }
                    else if (SelectedAnamneseQuestion.Position > SelectedPosition)
                    {
                        // Moving to a lower number: the questions from the new place up to the old
                        // one move down one. Example: 4 to 2 turns 2 and 3 into 3 and 4.
                        foreach (AnamneseQuestion anamneseQuestion in AnamneseQuestions)
                        {
                            if (anamneseQuestion.Position < SelectedAnamneseQuestion.Position && anamneseQuestion.Position >= SelectedPosition)
                            {
                                anamneseQuestion.Position++;
                                await _endpointFactory.AnamneseEndpoint.UpdateAnamneseQuestion(anamneseQuestion);
                            }
                        }
                    }

                    // Assigned only after the loops, because they compare against the old position
                    // still held here.
                    SelectedAnamneseQuestion.Position = SelectedPosition;
                    await _endpointFactory.AnamneseEndpoint.UpdateAnamneseQuestion(SelectedAnamneseQuestion);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.anamneseQuestionUpdatedSuccessfully, true, InfoType.Success);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on saving Anamnese Question.");
            }
        }


        public async Task SelectedColourChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                // Picking a colour closes the picker popup.
                IsColourPickerOpen = false;
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }
        public void OpenColourPicker(object sender, MouseButtonEventArgs e)
        {
            IsColourPickerOpen = !IsColourPickerOpen;
        }
        /// <summary>
        /// StaysCPOpen only tracks whether the pointer is over the picker; nothing in this class
        /// reads it.
        /// </summary>
        public void MouseCPEnter(object sender, MouseEventArgs args)
        {
            StaysCPOpen = true;
        }
        public void MouseCPLeave(object sender, MouseEventArgs args)
        {
            StaysCPOpen = false;
        }
    }
}
