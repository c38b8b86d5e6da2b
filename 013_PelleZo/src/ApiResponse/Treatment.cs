/*
 * Carries a treatment with its patient, employee, status, tariff and pricing data, and its linked
 * invoices. StatusText and StatusColor read from Status for a normal treatment and from CEStatus
 * when IsCostEstimate is true. Setting Status or Invoices raises PropertyChanged, and setting
 * Status also announces StatusText so bound labels refresh. Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelleZo.ApiResponse
{
    public class Treatment : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the two properties whose setters raise change notifications.
        /// </summary>
        private List<Invoice> _invoices;
        private TreatmentStatus _status;

        public string IdTreatment { get; set; }
        public string IdClinic { get; set; }
        public string IdEmployee { get; set; }
        public string IdPerson { get; set; }
        public int? IdTreatmentStatus { get; set; }
        public int IdTariffMode { get; set; }
        public DateTime? CreationDate { get; set; }
        public decimal PointValue { get; set; }
        public decimal Discount { get; set; }
        public decimal Total { get; set; }
        public string Remarks { get; set; }
        public string TreatmentTitle { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public int? IdTariffType { get; set; }
        public byte[] RowVersion { get; set; }
        public string IdDocumentOld { get; set; }
        public int IdArticleCatalog { get; set; }

        public int? IdCostEstimateStatus { get; set; }
        public bool IsCostEstimate { get; set; } = false; //Nur, wie es auf DB abgespeichert wird

        public string StatusText
        {
            get
            {
                // Example: with IsCostEstimate false and Status.Name " Open ", the result is
                // "Open"; a null Status or a null Name gives an empty string.
                if (!IsCostEstimate)
                    return Status?.Name?.Trim() ?? string.Empty;
                else
                    return CEStatus?.Name?.Trim() ?? string.Empty;
            }
        }
        public int StatusColor
        {
            get
            {
                // When the chosen status object is missing, the colour falls back to 0.
                if (!IsCostEstimate)
                    return Status?.Colour ?? 0;
                else
                    return CEStatus?.Colour ?? 0;
            }
        }
        public Person Person { get; set; }
        public TreatmentStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
                // StatusText depends on Status, so it is announced as well. StatusColor is not
                // announced, and setting CEStatus or IsCostEstimate raises nothing.
                OnPropertyChanged(nameof(StatusText));
            }
        }
        public CostEstimateStatus CEStatus { get; set; }
        public List<Invoice> Invoices
        {
            get => _invoices;
            set
            {
                _invoices = value;
                OnPropertyChanged(nameof(Invoices));
            }
        }
        /// <summary>
        /// Shallow copy: Person, Status, CEStatus, the Invoices list, RowVersion and the
        /// PropertyChanged subscribers are all shared with the original.
        /// </summary>
        public Treatment Clone()
        {
            return (Treatment)this.MemberwiseClone();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when the argument is omitted; the
        /// setters here pass the name explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
