/*
 * Groups document categories in CategoryList under one top-level entry, and notifies a bound view
 * when IsSelected or IsExpanded changes. Its id, owner, name and order are plain properties.
 */
using System.Collections.Generic;
using System.ComponentModel;


namespace PelleZo.ApiResponse
{
    public class DocumentMainCategory : INotifyPropertyChanged
    {
        public int IdDocumentMainCategory { get; set; }
        public int IdDataOwner { get; set; }
        public string Name { get; set; }
        public int OrderNo { get; set; }
        /// <summary>
        /// A plain List, so adding or removing categories raises no change event, and assigning a
        /// new list does not notify either.
        /// </summary>
        public List<DocumentCategory> CategoryList { get; set; }


        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigning the current value raises nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private bool _isExpanded;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }


        // Create the OnPropertyChanged method to raise the event  
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
