/*
 * Builds a weekly appointment plan for practitioners' contracts at a clinic and hands it to
 * PrintHelper to print or preview. LoadData fetches the clinic's active contracts. Print and
 * PrintPreview set the shared print flag, then walk either every contract or the single chosen
 * one. For each contract, GetAppointments loads that week's appointments into the shared
 * Appointments list, and PrintPreviewForContract lays them out as text, a table or both, depending
 * on the two check boxes. Because the flag, the request and the list are fields, contracts are
 * processed one after another, each awaited before the next.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

namespace SELRELIA.CommonViews.ViewModels
{
    public class PrintWeeklyPlanViewModel : Screen
    {
        private bool _isAllPractChecked = true;
        private bool _isSinglePractChecked;
        private bool _isTextChecked;
        private bool _isGraphicChecked = true;
        private Employee_Clinic _selectedPractitioner;
        private Clinic _selectedClinic;
        private DateTime _selectedDateFrom;
        public BindableCollection<Employee> Practitioners { get; set; }
        public BindableCollection<Employee_Clinic> Contracts { get; private set; }
        public BindableCollection<Employee> AllPractitioners { get; set; }
        public BindableCollection<Clinic> Clinics { get; set; }
        public List<Appointment> Appointments { get; set; }
        private EndpointFactory _endpointFactory;
        AppointmentsRequest appRequest;
        /// <summary>
        /// Read by PrintPreviewForContract, where true prints and false previews; only Print and
        /// PrintPreview set it.
        /// </summary>
        private bool print = false;
        public PrintWeeklyPlanViewModel(EndpointFactory endpointFactory, BindableCollection<Employee> practitioners)
        {
            _endpointFactory = endpointFactory;
            AllPractitioners = practitioners;
            this.SelectedDateFrom = DateTime.Now;
            Clinics = new BindableCollection<Clinic>(SharedData.UserClinics);
            Practitioners = new BindableCollection<Employee>();
            // Starts on the clinic selected app-wide, or null if the user's clinic list does not
            // contain it.
            this.SelectedClinic = Clinics.Where(c => c.IdClinic == SharedData.SelectedClinic.IdClinic).FirstOrDefault();
            // LoadData is started without being awaited, so Contracts and Contract are filled only
            // once its request returns.
            LoadData(SharedData.SelectedClinic.IdClinic);
        }

        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set { _selectedClinic = value; NotifyOfPropertyChange(() => SelectedClinic); }
        }

        public Employee_Clinic Contract
        {
            get { return _selectedPractitioner; }
            set { _selectedPractitioner = value; NotifyOfPropertyChange(() => Contract); }
        }

        public DateTime SelectedDateFrom
        {
            get { return _selectedDateFrom; }
            set { _selectedDateFrom = value; NotifyOfPropertyChange(() => SelectedDateFrom); }
        }

        public bool IsAllPractChecked
        {
            get { return _isAllPractChecked; }
            set
            {
                _isAllPractChecked = value;
                NotifyOfPropertyChange(() => IsAllPractChecked);
            }
        }

        public bool IsSinglePractChecked
        {
            get { return _isSinglePractChecked; }
            set
            {
                _isSinglePractChecked = value;
                NotifyOfPropertyChange(() => IsSinglePractChecked);
            }
        }

        public bool IsTextChecked
        {
            get { return _isTextChecked; }
            set
            {
                _isTextChecked = value;
                NotifyOfPropertyChange(() => IsTextChecked);
            }
        }

        public bool IsGraphicChecked
        {
            get { return _isGraphicChecked; }
            set
            {
                _isGraphicChecked = value;
                NotifyOfPropertyChange(() => IsGraphicChecked);
            }
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        public async Task Print()
        {
            print = true;
            await PrintPreviewReport();
        }

        public async Task PrintPreview()
        {
            print = false;
            await PrintPreviewReport();
        }
       
        public async Task PrintPreviewReport()
        {
            if (this.IsAllPractChecked == true)
            {
                // Each contract gets its own document and its own print or preview call.
                foreach (var contract in Contracts)
                {
                    await PrintPreviewForContract(contract);
                }
            }
            else
            {
                await PrintPreviewForContract(this.Contract);
            }
        }

        /// <summary>
        /// The contract's week, headed by the practitioner, the clinic and the week: as text, day by
        /// day, and as a graphic, a table with a column per weekday; printed or previewed.
        /// </summary>
        public async Task PrintPreviewForContract(Employee_Clinic contract)
        {
            await GetAppointments(contract);
            // Each day from Monday to Sunday of the week holding SelectedDateFrom is laid out. The
            // title gives the name, the clinic name (empty if the clinic is not in Clinics) and
            // the two dates in short date format.
            Week week = DateManager.GetWeek(SelectedDateFrom);
            string title = $"{contract.PractitionerName}, {Clinics.FirstOrDefault(c => c.IdClinic == contract.IdClinic)?.Name}, {week.Monday:d} - {week.Sunday:d}";
            var document = new FlowDocument(new Paragraph(new Run(title)) { FontWeight = FontWeights.Bold });
            var headerRow = new TableRow();
            var dayRow = new TableRow();
            var table = new Table { RowGroups = { new TableRowGroup { Rows = { headerRow, dayRow } } } };
            for (DateTime day = week.Monday.Date; day <= week.Sunday.Date; day = day.AddDays(1))
            {
                // The query is lazy, so each enumeration builds new Paragraph objects and the text
                // section and the table cell each get their own. WPF needs this because a block
                // can belong to only one parent. An entry reads like "08:00-08:30 First Last,
                // Type".
                var lines = Appointments.Where(a => a.TimeFrom.Date == day).OrderBy(a => a.TimeFrom)
                    .Select(a => new Paragraph(new Run($"{a.TimeFrom:HH:mm}-{a.TimeTo:HH:mm} {a.Person?.FirstName} {a.Person?.LastName}, {a.ClinicAppointmentType?.Name}")));
                if (IsTextChecked)
                {
                    document.Blocks.Add(new Paragraph(new Run(day.ToLongDateString())) { FontWeight = FontWeights.Bold });
                    document.Blocks.AddRange(lines);
                }
                if (IsGraphicChecked)
                {
                    // One column, one header cell and one day cell per day keep the two rows
                    // aligned, giving seven columns for a full week.
                    table.Columns.Add(new TableColumn());
                    headerRow.Cells.Add(new TableCell(new Paragraph(new Run($"{day:ddd d.M.}"))) { FontWeight = FontWeights.Bold });
                    var cell = new TableCell();
                    cell.Blocks.AddRange(lines);
                    dayRow.Cells.Add(cell);
                }
            }
            // With neither option checked, the document holds only the title.
            if (IsGraphicChecked)
                document.Blocks.Add(table);
            PrintHelper.PrintOrPreview(document, title, print);
        }

        public async Task GetAppointments(Employee_Clinic p)
        {
            // Overwrites the previous request and, below, the shared Appointments list, which
            // PrintPreviewForContract reads right after this call.
            appRequest = new AppointmentsRequest();
            Week week = DateManager.GetWeek(SelectedDateFrom);
            appRequest.IdEmployee = p.IdEmployee;
            appRequest.IdClinic = p.IdClinic;
            appRequest.From = week.Monday.Date;
            appRequest.To = week.Sunday.Date;
           Appointments = await _endpointFactory.AppointmentEndpoint.GetAll(appRequest);
        }

        public async Task LoadData(string idClinic)
        {
            var contracts = await _endpointFactory.PractitionerClinicEndpoint.GetForClinicNested(idClinic);
            // Inactive contracts are dropped. The Contracts setter is private and raises no
            // notification, so the change is raised by hand.
            this.Contracts = new BindableCollection<Employee_Clinic>(contracts.ToList().Where(a => a.IsActive));
            NotifyOfPropertyChange(() => Contracts);
            // Null when the clinic has no active contracts.
            this.Contract = this.Contracts.FirstOrDefault();
        }

        public async Task ClinicChanged()
        {
            // Reloads contracts for the newly chosen clinic and resets Contract to that clinic's
            // first active one.
            await LoadData(SelectedClinic.IdClinic);
        }
    }
}
