/*
 * Lets the user pick one phone number from a list and reports the outcome through a callback
 * instead of a dialog result. The callback receives the selected number from SelectButtonClick, or
 * null from Close. The _callbackInvoked flag keeps a Close that follows a selection from sending
 * null afterwards. Grid height and scrollbar are fixed once from the starting count, and Countries
 * is filled from SharedData.Countries when the view model is created.
 */
using Caliburn.Micro;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    public class PhoneNumberViewModel : Screen
    {
        private readonly Action<PhoneNumber> _onCloseCallback;
        private BindableCollection<Country> _countries = new BindableCollection<Country>(SharedData.Countries);
        private double _dataGridHeight;
        private bool _callbackInvoked = false;
        private ScrollBarVisibility _verticalScrollBarVisibility;
        public double DataGridHeight
        {
            get { return _dataGridHeight; }
            set
            {
                _dataGridHeight = value;
                NotifyOfPropertyChange(() => DataGridHeight);
            }
        }
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return _verticalScrollBarVisibility; }
            set
            {
                _verticalScrollBarVisibility = value;
                NotifyOfPropertyChange(() => VerticalScrollBarVisibility);
            }
        }

        public BindableCollection<Country> Countries
        {
            get { return _countries; }
            set { _countries = value; NotifyOfPropertyChange(() => Countries); }
        }

        private PhoneNumber _selectedPhoneNumber;

        public PhoneNumber SelectedPhoneNumber
        {
            get { return _selectedPhoneNumber; }
            set { _selectedPhoneNumber = value; NotifyOfPropertyChange(() => SelectedPhoneNumber); }
        }

        private BindableCollection<PhoneNumber> _phoneEntries = new BindableCollection<PhoneNumber>();
        public BindableCollection<PhoneNumber> PhoneEntries
        {
            get { return _phoneEntries; }
            set
            {
                _phoneEntries = value;
                NotifyOfPropertyChange(() => PhoneEntries);
            }
        }


        public PhoneNumberViewModel(List<PhoneNumber> phones, Action<PhoneNumber> onCloseCallback)
        {
            PhoneEntries = new BindableCollection<PhoneNumber>(phones);
            // Up to three rows show without scrolling. For example, 5 numbers give 3 × 37.5 =
            // 112.5 with the scrollbar on, 2 give 75 with it off, and an empty list gives 0.
            VerticalScrollBarVisibility = PhoneEntries.Count > 3 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Disabled;
            DataGridHeight = Math.Min(PhoneEntries.Count, 3) * 37.5;
            _onCloseCallback = onCloseCallback;
        }

        public void SelectButtonClick()
        {
            _callbackInvoked = true;
            // SelectedPhoneNumber is null when no row is selected, so the callback can receive
            // null from here too.
            _onCloseCallback?.Invoke(SelectedPhoneNumber);
        }

        public void Close()
        {
            // Runs at most once: after a selection or an earlier Close, the callback is not called
            // again.
            if (_callbackInvoked)
                return;

            _callbackInvoked = true;
            _onCloseCallback?.Invoke(null);
        }

    }
}
