/*
 * Flattens an API invoice and its attached person into an InvoiceCTE row of display values. Dates
 * become dd.MM.yyyy strings, costs become strings, and the person's contact fields are lifted onto
 * the row. A missing Status or Person leaves the matching text fields null (the phone fields
 * become empty strings) instead of throwing.
 */
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;

namespace PelleZo.Mapper
{
    public static class MapperInvoiceToInvoiceCTE
    {
        public static IEnumerable<InvoiceCTE> Map(object source)
        {
            throw new InvalidOperationException("Unsupported type");
        }

       
        /// <summary>
        /// The dots in dd.MM.yyyy are literal characters, so dates come out dot-separated under any
        /// culture. ReminderNo is raised by one, so 0 on the invoice becomes 1 here. Each phone
        /// joins its prefix with the number after leading zeros are trimmed: prefix 49 and number
        /// 00123 give 49123. A null operand counts as empty in that concatenation. LastRate takes
        /// the raw LastPaymentDate, while LastPayment gets the same value formatted.
        /// </summary>
        public static InvoiceCTE MapInvoiceToInvoiceCTE(this PelleZo.ApiResponse.Invoice source)
        {
            return new InvoiceCTE
            {
                IdInvoice = source.IdInvoice,
                InvoiceDate = source.InvoiceDate.ToString("dd.MM.yyyy"),
                Number = source.InvoiceNumber,
                Amount = source.InvoiceAmount,
                Remain = source.Remain,
                Paid = source.PaidAmount,
                LastPayment = source.LastPaymentDate?.ToString("dd.MM.yyyy"),
                Title = source.InvoiceTitle,
                IsSelected = source.IsSelected,
                Status = source.Status?.Name,
                PPCost = source.PPCost.ToString(),
                PPContractDate = source.PPContractDate?.ToString("dd.MM.yyyy"),
                ReminderNo = source.ReminderNo + 1,
                ReminderCost = source.ReminderCost.ToString(),
                LastName = source.Person?.LastName,
                FirstName = source.Person?.FirstName,
                City = source.Person?.City,
                Phone1 = source.Person?.PrefixPhone1 + (source.Person?.Phone1?.TrimStart('0')),
                Phone2 = source.Person?.PrefixPhone2 + (source.Person?.Phone2?.TrimStart('0')),
                Phone3 = source.Person?.PrefixPhone3 + (source.Person?.Phone3?.TrimStart('0')),
                Email = source.Person?.Email,
                StopReminderUntil = source.Person?.StopReminderUntil?.ToString("dd.MM.yyyy"),
                PersonNo = source.Person?.PersonNo,
                IdPerson = source.Person?.IdPerson,
                LastRate = source.LastPaymentDate,
                RateAmount = source.RateAmount,
                BillAtText = source.BillAtText
            };
        }



    }
}
