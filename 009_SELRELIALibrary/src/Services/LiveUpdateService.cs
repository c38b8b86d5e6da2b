/*
 * Bridges a SignalR hub connection to .NET events. Each server message name is bound to a handler
 * that raises the matching event with a sender key and the received object. Connect starts the
 * connection and registers every handler. JoinGroup and LeaveGroup start the connection if needed
 * and then call hub methods. Connect must come before those two: if they start the connection
 * first, Connect later finds it connected and registers no handlers. AppointmentChanged,
 * AgendaRemarkChanged, the three partly-payment events and SystemChanged are invoked without a
 * null check, so they need a subscriber before their messages arrive.
 */
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using Microsoft.AspNetCore.SignalR.Client;

namespace SELRELIA.Library.Services
{
    public class LiveUpdateService
    {
        private readonly HubConnection _connection;
        private string _group;
        private EndpointFactory _endpointFactory;


        /// <summary>
        /// Each string argument is this client's connection id, "//", then the id the server sent.
        /// </summary>
        public event Action<string, Appointment> AppointmentChanged;
        public event Action<string, AgendaRemark> AgendaRemarkChanged;
        public event Action<string, WaitingList> WaitingListChanged;
        public event Action SystemChanged;
        public event Action<string, EndpointFactory, Person> PersonChanged;
        public event Action<string, Treatment> TreatmentModified;
        public event Action<string, Treatment> TreatmentInserted;
        public event Action<string, Treatment> TreatmentDeleted;
        public event Action<string, Treatment, Invoice> TreatmentAndInvoiceModified;
        public event Action<string, MedicalHistory> MedicalHistoryModified;
        public event Action<string, MedicalHistory> MedicalHistoryInserted;
        public event Action<string, MedicalHistory> MedicalHistoryDeleted;
        public event Action<string, PartlyPayment> PartlyPaymentInserted;
        public event Action<string, PartlyPayment> PartlyPaymentModified;
        public event Action<string, PartlyPayment> PartlyPaymentDeleted;
        public event Action<string, Payment> PrePaymentInserted;

        public LiveUpdateService(HubConnection connection, string Group, EndpointFactory endpointFactory)
        {
            _connection = connection;
            _group = Group;
            _endpointFactory = endpointFactory;
        }

        public async Task Connect()
        {
            // Handlers are registered only on this path, after StartAsync succeeds; if StartAsync
            // throws, none are bound.
            if (_connection.State != HubConnectionState.Connected)
            {
                await _connection.StartAsync();

                ConnectForAppointments();
                ConnectForTreatments();
                ConnectForMedicalHistory();
                ConnectForPartlyPayment();
                ConnectForPayment();

                _connection.On("UpdateSystemUpdate", () =>
                {
                    // Invoked directly, so a "UpdateSystemUpdate" message with no subscriber
                    // throws inside the handler.
                    SystemChanged();
                });
            }
        }

        private void ConnectForAppointments()
        {
            try
            {
                _connection.On("UpdateAppointment", (string ConnID, Appointment? appoinment) =>
                {
                    // The ! only silences nullability warnings; a null payload from the server is
                    // passed on to subscribers as null.
                    Appointment parameter = appoinment!;
                    // For example, with local connection id "abc" and server-sent "xyz",
                    // subscribers receive "abc//xyz".
                    AppointmentChanged(_connection.ConnectionId + "//" + ConnID, parameter);
                });

                _connection.On("UpdateAgendaRemark", (string ConnID, AgendaRemark? remark) =>
                {
                    AgendaRemarkChanged(_connection.ConnectionId + "//" + ConnID, remark!);
                });

                _connection.On("UpdateWaitingList", (string ConnID, WaitingList? wl) =>
                {
                    // Unlike the two handlers above, this one uses ?.Invoke, so the message is
                    // dropped quietly when nobody subscribes.
                    WaitingListChanged?.Invoke(_connection.ConnectionId + "//" + ConnID, wl!);
                });

                _connection.On("UpdatePerson", (string ConnID, Person? person) =>
                {
                    // Also hands subscribers the EndpointFactory supplied at construction, so they
                    // can make their own API calls.
                    PersonChanged?.Invoke(_connection.ConnectionId + "//" + ConnID, _endpointFactory, person!);
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ConnectForTreatments()
        {
            _connection.On("TreatmentModified", (string ConnID, Treatment? treatment) =>
            {
                TreatmentModified?.Invoke(_connection.ConnectionId + "//" + ConnID, treatment!);
            });

            _connection.On("TreatmentInserted", (string ConnID, Treatment? treatment) =>
            {
                TreatmentInserted?.Invoke(_connection.ConnectionId + "//" + ConnID, treatment!);
            });

            _connection.On("TreatmentDeleted", (string ConnID, Treatment? treatment) =>
            {
                TreatmentDeleted?.Invoke(_connection.ConnectionId + "//" + ConnID, treatment!);
            });

            // The only message carrying two payloads; the treatment and invoice are forwarded
            // together in one event.
            _connection.On("TreatmentAndInvoiceModified", (string ConnID, Treatment? treatment, Invoice? invoice) =>
            {
                TreatmentAndInvoiceModified?.Invoke(_connection.ConnectionId + "//" + ConnID, treatment!, invoice!);
            });
        }

        private void ConnectForMedicalHistory()
        {
            _connection.On("MedicalHistoryModified", (string ConnID, MedicalHistory? mh) =>
            {
                MedicalHistoryModified?.Invoke(_connection.ConnectionId + "//" + ConnID, mh!);
            });

            _connection.On("MedicalHistoryInserted", (string ConnID, MedicalHistory? mh) =>
            {
                MedicalHistoryInserted?.Invoke(_connection.ConnectionId + "//" + ConnID, mh!);
            });

            _connection.On("MedicalHistoryDeleted", (string ConnID, MedicalHistory? mh) =>
            {
                MedicalHistoryDeleted?.Invoke(_connection.ConnectionId + "//" + ConnID, mh!);
            });
        }

        private void ConnectForPartlyPayment()
        {
            _connection.On("PartlyPaymentInserted", (string ConnID, PartlyPayment? partlyPayment) =>
            {
                // Invoked directly, so each partly-payment message needs a subscriber to the
                // matching event.
                PartlyPaymentInserted(_connection.ConnectionId + "//" + ConnID, partlyPayment!);
            });

            _connection.On("PartlyPaymentModified", (string ConnID, PartlyPayment? partlyPayment) =>
            {
                PartlyPaymentModified(_connection.ConnectionId + "//" + ConnID, partlyPayment!);
            });

            _connection.On("PartlyPaymentDeleted", (string ConnID, PartlyPayment? partlyPayment) =>
            {
                PartlyPaymentDeleted(_connection.ConnectionId + "//" + ConnID, partlyPayment!);
            });
        }

        private void ConnectForPayment()
        {
            // The server message name "PaymentInserted" raises the PrePaymentInserted event.
            _connection.On("PaymentInserted", (string ConnID, Payment? prepayment) =>
            {
                PrePaymentInserted?.Invoke(_connection.ConnectionId + "//" + ConnID, prepayment!);
            });
        }

        public async Task JoinGroup(string group)
        {
            try
            {
                if (_connection.State != HubConnectionState.Connected)
                {
                    await _connection.StartAsync();
                }
                // Waits for the hub method to finish; a failure reported by the server surfaces
                // here as an exception.
                await _connection.InvokeAsync("JoinGroup", group);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task LeaveGroup(string group)
        {
            if (_connection.State != HubConnectionState.Connected)
            {
                await _connection.StartAsync();
            }
            // Starts the connection if needed, like JoinGroup, so the same ordering rule with
            // Connect applies.
            await _connection.InvokeAsync("LeaveGroup", group);
        }
    }
}
