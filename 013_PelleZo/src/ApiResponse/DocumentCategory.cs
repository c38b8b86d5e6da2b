/*
 * Models a document category with change notification for a bound view. The id, name, selection
 * and expansion state, and the observable list of documents raise PropertyChanged when they
 * change. The type, order, upload and dashboard settings are plain properties. DocumentType and
 * DocumentTypeThumbnail hold full type objects next to their ids.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;


namespace PelleZo.ApiResponse
{
    public class DocumentCategory : INotifyPropertyChanged
    {
        private int _idDocumentCategory;
        public int IdDocumentCategory
        {
            get { return _idDocumentCategory; }
            set
            {
                // Each notifying setter compares before assigning, so setting the same value
                // raises no event.
                if (_idDocumentCategory != value)
                {
                    _idDocumentCategory = value;
                    OnPropertyChanged("IdDocumentCategory");
                }
            }
        }
        public int IdDocumentMainCategory { get; set; }

        public bool IsVisibleInPatientDashboard { get; set; }

        public int IdDocumentType { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public bool IsUploadAllowed { get; set; }
        public int OrderNo { get; set; }
        /// <summary>
        /// Not kept in step with IdDocumentType; each one is set on its own.
        /// </summary>
        public DocumentType DocumentType { get; set; }
        /// <summary>
        /// The thumbnail type is referenced by a string id, while IdDocumentType is an int.
        /// </summary>
        public string IdDocumentTypeThumbnail { get; set; }
        public DocumentType DocumentTypeThumbnail { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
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


        private ObservableCollection<Document> _documents;
        public ObservableCollection<Document> Documents
        {
            get { return _documents; }
            set
            {
                // Notifies only when a different collection instance is assigned. Adding or
                // removing documents raises the collection's own change events, not Documents.
                if (_documents != value)
                {
                    _documents = value;
                    OnPropertyChanged("Documents");
                }
            }
        }

        // Create the OnPropertyChanged method to raise the event  
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

    }
}
