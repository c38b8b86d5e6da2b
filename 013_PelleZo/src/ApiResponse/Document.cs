/*
 * Models one stored document with change notification, so that a bound view updates when the
 * title, extension, name, category, employee or size changes. Title and Extension keep Name in
 * step as Title + "." + Extension. Every notifying setter does nothing when the value is
 * unchanged. Clone returns a shallow copy.
 */
using System;
using System.ComponentModel;

namespace PelleZo.ApiResponse
{
    public class Document : INotifyPropertyChanged
    {
        private string _idEmployee;
        public string IdDocument { get; set; }
        public string IdPerson { get; set; }
        public string IdEmployee
        {
            get { return _idEmployee; }
            set
            {
                if (_idEmployee != value)
                {
                    _idEmployee = value;
                    OnPropertyChanged("IdEmployee");
                }
            }
        }
        public string IdInvoice { get; set; }
        public string IdClinic { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime DocumentDate { get; set; }
        public string FileName { get; set; }
        public string Remark { get; set; }

        private string _title;
        public string Title { 
            get { 
                return _title; 
            } 
            set { 
                if (_title != value)
                {
                    _title = value;
                    // Without an extension, Name keeps its old value. With Title "scan" and
                    // Extension "pdf", Name becomes "scan.pdf". A null Title here yields ".pdf",
                    // because concatenation reads null as empty.
                    if (this.Extension != null)
                    {
                        this.Name = value + "." + this.Extension;
                    }
                    OnPropertyChanged("Title");
                    // Raised even when Name was not recomputed, and raised again after the Name
                    // setter's own notification.
                    OnPropertyChanged("Name");
                }
            }
        }

        private string _name;
        /// <summary>
        /// Setting Name directly does not update Title or Extension. The next change to either of
        /// them overwrites Name whenever the other part is non-null.
        /// </summary>
        public string Name { 
            get { 
                return _name; 
            } 
            set {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            } 
        }

        private string _extension;
        public string Extension { 
            get { 
                return _extension; 
            } 
            set { 
                if (_extension != value) 
                {
                    _extension = value;
                    // Mirrors the Title setter: set Title first and then Extension, and Name is
                    // built at this step. If Title is still null, Name is left as it was.
                    if (this.Title != null)
                    {
                        this.Name = this.Title + "." + value; ;
                    }
                    OnPropertyChanged("Extension");
                    OnPropertyChanged("Name");
                }
            } 
        }

        private int _idDocumentCategory;
        public int IdDocumentCategory { 
            get { 
                return _idDocumentCategory; 
            } 
            set { 
                if (_idDocumentCategory != value)
                {
                    _idDocumentCategory = value;
                    OnPropertyChanged("IdDocumentCategory");
                }
            } 
        }
        public byte[] FileBytes { get; set; }


        private DocumentCategory _documentCategory;
        public DocumentCategory DocumentCategory { 
            get { 
                return _documentCategory; 
            } 
            set { 
                // This is a reference comparison, since DocumentCategory defines no equality
                // operator, so a different instance with the same content still notifies.
                if (_documentCategory != value)
                {
                    _documentCategory = value;
                    OnPropertyChanged("DocumentCategory");
                }
            } 
        }
        public string RelativePath { get; set; }
        public string IdEmployeeUser { get; set; }

        private int _fileSizeKB;
        public int FileSizeKB
        {
            get { return _fileSizeKB; }
            set
            {
                if (_fileSizeKB != value)
                {
                    _fileSizeKB = value;
                    OnPropertyChanged("FileSizeKB");
                }
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. FileBytes, DocumentCategory and the
        /// PropertyChanged subscribers are shared with the original, so changes to the byte array
        /// or the category show in both.
        /// </summary>
        public Document Clone()
        {
            return (Document)MemberwiseClone();
        }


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
