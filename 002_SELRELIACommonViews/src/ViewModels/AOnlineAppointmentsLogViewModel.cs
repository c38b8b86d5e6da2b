/*
 * Shows the online appointments of the selected clinic in a closable window. The constructor
 * builds a request spanning one month before today to two months after it, copies the shared
 * employee list into Practitioners, and starts a first load. LoadAppointments sends whatever the
 * current AppointmentsRequest holds to the appointment endpoint and puts the result into the bound
 * Appointments collection. Any error goes to the shared error handler instead of propagating.
 */
namespace SELRELIA.CommonViews.ViewModels
{
    using Caliburn.Micro;
    using SELRELIA.CommonViews.Common;
    using SELRELIA.Library.Classes;
    using PelleZo.ApiRequest;
    using PelleZo.ApiResponse;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class AOnlineAppointmentsLogViewModel : Screen
    {
        private AppointmentsRequest _appointmentsRequest;
        private BindableCollection<Employee> _practitioners;

        public BindableCollection<Appointment> Appointments { get; set; } = new BindableCollection<Appointment>();

        public BindableCollection<Employee> Practitioners
        {
            get
            {
                return this._practitioners;
            }

            set
            {
                this._practitioners = value;

                NotifyOfPropertyChange(() => this.Practitioners);
            }
        }

        public AppointmentsRequest AppointmentsRequest
        {
            get
            {
                return _appointmentsRequest;
            }

            set
            {
                _appointmentsRequest = value;

                NotifyOfPropertyChange(() => this.AppointmentsRequest);
            }
        }

        public AOnlineAppointmentsLogViewModel()
        {
            // If today is the 15th, From is the 15th of the previous month and To is the 15th two
            // months ahead; the clinic id is read once, here.
            this.AppointmentsRequest = new AppointmentsRequest
            {
                IdClinic = SharedData.SelectedClinic.IdClinic,
                From = DateTime.Today.AddMonths(-1),
                To = DateTime.Today.AddMonths(2),
            };

            this.Practitioners = new BindableCollection<Employee>(SharedData.AllEmployees!);

            // The task is not awaited, so the constructor returns before appointments arrive; load
            // errors are handled inside LoadAppointments.
            this.LoadAppointments();
        }

        public async Task LoadAppointments()
        {
            try
            {
                // Clearing happens before the call, so if the request throws the list is left
                // empty rather than showing stale rows.
                this.Appointments.Clear();
                this.Appointments.AddRange(await SharedData.EndpointFactory.AppointmentEndpoint.GetOnline(this._appointmentsRequest));
                this.Appointments.Refresh();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load messages");
            }
        }

        public void Close()
        {
            TryCloseAsync(false);
        }
    }
}
