/*
 * Backs a dialog for one waiting-list entry, holding the clinic list, the chosen clinic and the
 * entry text for the view to bind to. Ok closes the screen with true and Close closes it with
 * false, so the caller can tell a confirmed edit from a cancelled one. The three-argument
 * constructor also fills Text from an existing entry.
 */
using Caliburn.Micro;
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System;
using System.Windows.Controls;

namespace AgendaWpf.ViewModels
{
    public class AddRecordWaitingListVIewModel: Screen
    {
        public List<Clinic> Clinics { get; set; }
        private Clinic _selectedClinic;
        private string _text = string.Empty;
        /// <summary>
        /// When selectedClinic is null the first clinic is chosen, so clinics must then contain at
        /// least one item.
        /// </summary>
        public AddRecordWaitingListVIewModel(List<Clinic> clinics, Clinic selectedClinic)
        {
            Clinics = clinics;
            if (selectedClinic != null)
            {
                SelectedClinic = selectedClinic;
            } else
            {
                SelectedClinic = Clinics[0];
            }
        }
        public AddRecordWaitingListVIewModel(List<Clinic> clinics, Clinic selectedClinic, WaitingList wl)
        {
            Clinics = clinics;
            if (selectedClinic != null)
            {
                SelectedClinic = selectedClinic;
            }
            else
            {
                SelectedClinic = Clinics[0];
            }

            // Only the text is taken from wl.
            Text = wl.Text;
        }
        public string Text 
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                NotifyOfPropertyChange(() => Text);
            }
        }
        public Clinic SelectedClinic 
        {
            get {
                return _selectedClinic;
            }
            set {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }
        public void Ok()
        {
            TryCloseAsync(true);
        }
        public void Close()
        {
            TryCloseAsync(false);
        }
        /// <summary>
        /// Focuses the sending TextBox when the view loads, so typing can start at once.
        /// </summary>
        public void Loaded(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }
    }
}
