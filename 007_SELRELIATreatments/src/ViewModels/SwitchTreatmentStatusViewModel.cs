/*
 * Offers only the opposite of the treatment's current status as an action and stores the chosen
 * status in TreatmentStatus before closing with a true result; Close returns false and leaves the
 * status as it was passed in.
 */
using Caliburn.Micro;
using System.Windows;


namespace SELRELIA.Treatments.ViewModels
{
    public class SwitchTreatmentStatusViewModel : Screen
    {
        /// <summary>
        /// Both start collapsed until the constructor makes one of them visible.
        /// </summary>
        private Visibility closeTreatmentV = Visibility.Collapsed;
        private Visibility opentTreatmentV = Visibility.Collapsed;


        public SwitchTreatmentStatusViewModel(Enums.TreatmentStatuses treatmentStatus)
        {
            TreatmentStatus = treatmentStatus;

            // An open treatment shows only the close action; any other status, closed included,
            // shows only the open action.
            if(TreatmentStatus == Enums.TreatmentStatuses.Open)
            {
                OpenTreatmentVisability = Visibility.Collapsed;
                CloseTreatmentVisability = Visibility.Visible;
            }
            else
            {
                CloseTreatmentVisability = Visibility.Collapsed;
                OpenTreatmentVisability = Visibility.Visible;
            }
        }

        /// <summary>
        /// Written by the open and close actions, so after a true close it holds the requested
        /// status.
        /// </summary>
        public Enums.TreatmentStatuses TreatmentStatus { get; set; }

        public Visibility CloseTreatmentVisability
        {
            get
            {
                return closeTreatmentV;
            }
            set
            {
                closeTreatmentV = value;
                NotifyOfPropertyChange(() => CloseTreatmentVisability);
            }
        }

        public Visibility OpenTreatmentVisability
        {
            get
            {
                return opentTreatmentV;
            }
            set
            {
                opentTreatmentV = value;
                NotifyOfPropertyChange(() => OpenTreatmentVisability);
            }
        }
        public void OpenTretment()
        {
            TreatmentStatus = Enums.TreatmentStatuses.Open;
            TryCloseAsync(true);
        }

        public void CloseTreatment()
        {
            TreatmentStatus = Enums.TreatmentStatuses.Closed;
            TryCloseAsync(true);
        }
        public void Close()
        {
            TryCloseAsync(false);
        }
    }
}
