/*
 * Backs a tool box that lists a treatment's invoices and cost estimates, keeps one selected
 * invoice and loads its treatment lines from the treatment endpoint. Callers fill it through
 * SetInvoices or SetSelected, which pick an invoice and then call LoadLines. Status buttons call
 * the invoice endpoint and put the returned invoice back into Invoices through
 * ReplaceInvoiceInCollection. Delete, create and hide actions do no work here; they only raise the
 * public event handlers for a host to handle. EditInvoiceButtonClick opens a modal InvoiceView,
 * and IsOpenedInvoiceView and InvoiceVM let outside code ask for or close that open dialog.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Treatments.Views;
using PelleZo.ApiResponse;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Media;
using static SELRELIA.Library.Classes.SharedData;

namespace SELRELIA.Treatments.ViewModels
{

	public class InvoiceToolBoxViewModel : Conductor<IScreen>.Collection.OneActive
	{
		private EndpointFactory _endpointFactory;
		private BindableCollection<PelleZo.ApiResponse.Invoice> _invoices;
		private BindableCollection<TreatmentLine> _lines;
		/// <summary>
		/// Starts as an empty list, so DeleteLineButtonClick passes a non-null list until the view
		/// binds a selection.
		/// </summary>
		private List<TreatmentLine> _selectedLines = new List<TreatmentLine>();
		private PelleZo.ApiResponse.Invoice _invoice;
		private PelleZo.ApiResponse.Treatment _treatment;
		private BindableCollection<PelleZo.ApiResponse.Employee> _practitioners;
		private PelleZo.ApiResponse.Employee _selectedPractitioner;
		public InvoiceViewModel InvoiceVM { get; set; }
		private PelleZo.ApiResponse.ArticleCatalog _catalog;
		public EventHandler<List<TreatmentLine>> RemoveTreatmentLineCliked; 
		public EventHandler HideInvoiceToolBoxClicked;
		public CreateInvoiceDelegate CreateNewInvoiceClicked;
		public EventHandler<PelleZo.ApiResponse.Invoice> DeleteInvoiceClicked;
		/// <summary>
		/// True only while the dialog from EditInvoiceButtonClick is showing; GetOpenedInvoiceId
		/// checks it before reading InvoiceVM.
		/// </summary>
		public bool IsOpenedInvoiceView { get; set; }
		public delegate void CreateInvoiceDelegate();
		private SolidColorBrush _backgroundBrush;
		public PelleZo.ApiResponse.Invoice Invoice
		{
			get
			{
				return _invoice;
			}
			set
			{
				_invoice = value;
				NotifyOfPropertyChange(() => Invoice);
			}
		}

		public List<TreatmentLine> SelectedLines
		{
			get => _selectedLines;
			set
			{
				_selectedLines = value;
				NotifyOfPropertyChange(() => SelectedLines);
			}
		}

		public BindableCollection<PelleZo.ApiResponse.Invoice> Invoices
		{
			get { return _invoices; }
			set
			{
				_invoices = value;
				NotifyOfPropertyChange(() => Invoices);
			}
		}

		public BindableCollection<TreatmentLine> Lines
		{
			get { return _lines; }
			set
			{
				_lines = value;
				NotifyOfPropertyChange(() => Lines);
				// Copies the new lines onto the selected invoice as a separate list. Only
				// assigning Lines does this; Clear or Add on the collection does not reach
				// Invoice.Lines.
				if(Invoice != null)
				    Invoice.Lines = _lines.ToList();
			}

		}
		public SolidColorBrush BackgroundBrush
		{
			get { return _backgroundBrush; }
			set
			{
				_backgroundBrush = value;
				NotifyOfPropertyChange(() => BackgroundBrush);
			}
		}

		public InvoiceToolBoxViewModel(EndpointFactory endpointFactory, PelleZo.ApiResponse.ArticleCatalog catalog, SolidColorBrush backgroundBrush) 
		{
			_endpointFactory = endpointFactory;
			_catalog = catalog;
			BackgroundBrush = backgroundBrush;
			IsOpenedInvoiceView = false;
			// Invoice is still null here, so the Lines setter skips copying onto it.
			Lines = new BindableCollection<TreatmentLine>();
			Invoices = new BindableCollection<PelleZo.ApiResponse.Invoice>();
		}

		public async Task SetInvoices(List<PelleZo.ApiResponse.Invoice> invoices, string idInvoiceSelected)
		{
			// Clears first, so a null or empty list leaves the tool box with no invoice and no
			// lines.
			ClearInvoices();
			if (invoices != null && invoices.Any())
			{
				// Orders by InvoiceDate with the newest first, so with no id given the newest
				// invoice becomes the selection.
				Invoices = new BindableCollection<PelleZo.ApiResponse.Invoice>(invoices.OrderByDescending(i => i.InvoiceDate));
				if (string.IsNullOrEmpty(idInvoiceSelected))
				{
					Invoice = Invoices.First();
				}
                else
				{
					// An id not in the list gives a null Invoice; LoadLines then does nothing and
					// Lines stays empty from the clear.
					Invoice = Invoices.Where(i => i.IdInvoice == idInvoiceSelected).FirstOrDefault();
				}
				await LoadLines();
                
			}

		}

		/// <summary>
		/// Unlike SetInvoices, this does not clear Lines before loading, so an unknown id sets
		/// Invoice to null and the previous lines stay shown.
		/// </summary>
		public async void SetSelected(string idInvoice)
		{
			if(Invoices  != null && Invoices.Any())
            {
				Invoice = Invoices.Where(i=>i.IdInvoice == idInvoice).FirstOrDefault();
				await LoadLines();
			}
			else
			{
				ClearInvoices();
            }

		}

		public void UpdateCatalog(ArticleCatalog catalog)
        {
			_catalog = catalog;
        }

		public bool AnyInvoice()
        {
			return Invoices != null && Invoices.Any();
        }

		public async Task SelectedInvoiceChanged()
		{
			await LoadLines();

			
		}

		public async Task LoadLines()
		{
			try
			{
				if (Invoice != null)
				{
					var lines = await _endpointFactory.TreatmentEndpoint.GetInvoiceTreatmentLinesExtended(Invoice);
					// Orders lines by OrderNo, so 3, 1, 2 become 1, 2, 3. Assigning through Lines
					// also copies them onto Invoice.Lines.
					Lines = new BindableCollection<TreatmentLine>(lines.OrderBy(l=>l.OrderNo));
				}
			}
			catch (Exception e)
			{
				// On an endpoint error the error view is shown and Lines keeps its previous
				// contents.
				ExceptionHelper.ShowErrorView(e);
			}
		}

		public void ClearInvoices()
		{
			// Empties the collections in place, so the Lines setter does not run; Invoice is set
			// to null last.
			Lines?.Clear();
			Invoices?.Clear();
			Invoice = null;
		}

		public bool IsThereAnyInvoiceInWork()
		{
			if (Invoices != null)
			{
				// Counts only real invoices, not cost estimates; IsThereAnyOpenCE is the
				// cost-estimate counterpart and checks IdCostEstimateStatus instead.
				return Invoices.Where(i => i.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork && i.IsCostEstimate == false).Any();
			}

			return false;
		}

		public bool IsThereAnyOpenCE()
		{
			if (Invoices != null)
			{
				return Invoices.Where(i => i.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Open && i.IsCostEstimate == true).Any();
			}

			return false;
		}
		
		public bool IsInvoiceInWork()
		{
			return Invoice != null && Invoice.IsCostEstimate == false && Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork;
		}

		public bool IsSelectedCEOpen()
		{
			if (Invoice != null && Invoice.IsCostEstimate)
			{
				return Invoice.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Open;
			}

			return false;
		}

		public bool IsThereAnyInvoice()
		{ 
			return Invoices != null && Invoices.Any();
		}

		public async Task DeleteInvoiceButtonClick()
		{
			DeleteInvoiceClicked?.Invoke(this, Invoice);
		}

		public async Task DeleteLineButtonClick()
		{
			// Lines are removed only from an invoice in work; otherwise the click is ignored. The
			// host receives the current SelectedLines list.
			if (IsInvoiceInWork())
			{
				RemoveTreatmentLineCliked?.Invoke(this, SelectedLines);
			}
			
		}

		public void CreateInvoiceButtonClick()
		{
			CreateNewInvoiceClicked?.Invoke();
		}

		public void HideInvoiceTBButtonClicked()
        {
			HideInvoiceToolBoxClicked?.Invoke(this,new EventArgs());
        }

		public async Task EditInvoiceButtonClick()
		{
			var iView = new InvoiceView();
			iView.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);
			// The dialog gets a new collection built from the current lines, so adding or removing
			// lines in it does not change this tool box's Lines.
			InvoiceVM = new InvoiceViewModel(_endpointFactory, Invoice, new BindableCollection<TreatmentLine>(_lines), _catalog);

			IsOpenedInvoiceView = true;

			ViewModelBinder.Bind(InvoiceVM, iView, null);
			// The invoice is put back when the dialog returns true, or when it was cancelled after
			// a status change made inside it.
			if(iView.ShowDialog() == true || InvoiceVM.StatusHasChanged == true)
			{
				ReplaceInvoiceInCollection(InvoiceVM.Invoice);
			}

			// Reset only after the modal dialog has closed.
			IsOpenedInvoiceView = false;
		}

		public string GetOpenedInvoiceId()
        {
			if (IsOpenedInvoiceView)
				return InvoiceVM.Invoice.IdInvoice;
			// Returns an empty string when no invoice dialog is open.
			return "";
        }
		public void CloseInvoiceView()
        {
			// Closing with false gives the dialog a false result, so EditInvoiceButtonClick
			// replaces the invoice only if StatusHasChanged is set.
			InvoiceVM.TryCloseAsync(false);
        }

		public async Task OpenSelectedInvoice(string idInvoice)
        {
			// Selects by id before opening the editor; an unknown id leaves Invoice null when the
			// dialog is built.
			Invoice = Invoices.Where(i => i.IdInvoice == idInvoice).FirstOrDefault();
			await EditInvoiceButtonClick();
        }
			

		public async Task InWorkClicked(object source, EventArgs args)
		{
			try
			{
				// Sets the shared flag from SharedData before any endpoint call, even on paths
				// that then return without a change.
				treatmentChangedSelfSource = true;

				PelleZo.ApiResponse.Invoice? invoice = null;
				// ReadyToPrint and Waiting go through UpdateInvoice, and Printed goes through
				// PrintedStatusChange. Any other status, InWork included, returns with no call.
				if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Waiting)
				{
					invoice = await _endpointFactory.InvoiceEndpoint.UpdateInvoice(Invoice,   (int)Enums.InvoiceStatuses.InWork);

				}
				else if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Printed)
				{
					invoice = await _endpointFactory.InvoiceEndpoint.PrintedStatusChange(Invoice, (int)Enums.InvoiceStatuses.InWork);
				}
                else
                {
					return;
                }
				ReplaceInvoiceInCollection(invoice);
			}

			catch (Exception e)
			{
				ExceptionHelper.ErrorHandling(e, "Error on changing status");
			}
		}



		public async Task ReadyToPrintClicked(object source, EventArgs args)
        {
			try
			{
				treatmentChangedSelfSource = true;

				PelleZo.ApiResponse.Invoice? invoice = null;
				// From InWork the status is not changed here; the edit dialog opens instead. Only
				// Waiting moves to ReadyToPrint, and other statuses do nothing.
				if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork)
				{
					await EditInvoiceButtonClick();
					return;

				}
				else if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Waiting)
				{
					invoice = await _endpointFactory.InvoiceEndpoint.UpdateInvoice(Invoice, (int)Enums.InvoiceStatuses.ReadyToPrint);
					ReplaceInvoiceInCollection(invoice);
				}
			}
            catch(Exception e)
            {
				ExceptionHelper.ErrorHandling(e, "Error on changing status");
            }
		}

		public async Task WaitingClicked(object source, EventArgs args)
		{
			try
			{
				treatmentChangedSelfSource = true;

				PelleZo.ApiResponse.Invoice? invoice = null;
				if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Printed)
				{
					invoice = await _endpointFactory.InvoiceEndpoint.PrintedStatusChange(Invoice, (int)Enums.InvoiceStatuses.Waiting);

				}
				else if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork)
				{
					invoice = await _endpointFactory.InvoiceEndpoint.UpdateInvoice(Invoice, (int)Enums.InvoiceStatuses.Waiting);
                }
				// invoice stays null when the status is already Waiting or is any status not
				// handled above, and then nothing is replaced.
				if (invoice == null)
					return;
				ReplaceInvoiceInCollection(invoice);

			}
			catch (Exception e)
			{
				ExceptionHelper.ErrorHandling(e, "Error on changing status");
			}

		}

		public void ReplaceInvoiceInCollection(Invoice inv)
        {
			for (int i = 0; i < Invoices.Count; i++)
			{
				if (Invoices[i].IdInvoice == inv.IdInvoice)
				{
					// The matching entry is always replaced. Invoice is also reassigned when it
					// has the same id, so the selection points at the new object. The loop stops
					// at the first match, and no match changes nothing.
					if (Invoice?.IdInvoice == inv.IdInvoice)
                    {
						Invoices[i] = inv;
						Invoice = inv;
                    }
                    else
					    Invoices[i] = inv;

					break;
				}

			}
		}
    }
}
