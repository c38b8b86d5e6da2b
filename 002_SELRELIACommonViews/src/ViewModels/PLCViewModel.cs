/*
 * Backs a dialog for picking one postal code from a list; the chosen code is held in PLC. Grid
 * height and scrollbar are set once from the starting count. The two actions close the screen with
 * true for a selection or false for cancel, which the caller can read as the dialog result.
 */
using Caliburn.Micro;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    public class PLCViewModel : Screen
    {
        private PostalCode _plc;
        public PostalCode PLC
        {
            get { return _plc; }
            set { _plc = value; NotifyOfPropertyChange(() => PLC); }
        }

        private double _dataGridHeight;
        public double DataGridHeight
        {
            get { return _dataGridHeight; }
            set
            {
                _dataGridHeight = value;
                NotifyOfPropertyChange(() => DataGridHeight);
            }
        }
        private ScrollBarVisibility _verticalScrollBarVisibility;
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return _verticalScrollBarVisibility; }
            set
            {
                _verticalScrollBarVisibility = value;
                NotifyOfPropertyChange(() => VerticalScrollBarVisibility);
            }
        }
        public BindableCollection<PostalCode> PLCs { get; set; }
        public PLCViewModel(List<PostalCode> plcs)
        {
            PLCs = new BindableCollection<PostalCode>(plcs);
            // More than five entries turn the scrollbar on, and the height below shows at most
            // five rows. For example, 8 codes give 5 × 37.5 = 187.5 with scrolling, and 3 codes
            // give 112.5 without it.
            VerticalScrollBarVisibility = PLCs.Count > 5 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Disabled;
            DataGridHeight = Math.Min(PLCs.Count, 5) * 37.5;
        }
        public void SelectButtonClick()
        {
            TryCloseAsync(true);
        }
        public void Close()
        {
            TryCloseAsync(false);
        }

    }
}
