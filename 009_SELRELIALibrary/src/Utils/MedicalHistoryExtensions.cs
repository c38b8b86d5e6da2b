/*
 * Prepares medical history records for display. It sorts them newest first and sets each record's
 * Behandler to the initials of the matching employee in SharedData.AllEmployees. Only the first
 * record of each calendar day shows its date. For the "AD" category, the text is wrapped in an RTF
 * document, and ConvertToRtfUnicode escapes that text first.
 */
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SELRELIA.Library.Utils
{
    public static class MedicalHistoryExtensions
    {
        public static List<MedicalHistory> FillDateString(this List<MedicalHistory> items)
        {
            // A null or empty list is handed back as is.
            if (items == null || items.Count == 0)
                return items;

            // Newest first; a record without MHCategory sorts as a null short name.
            items = items.OrderByDescending(x => x.Date)
                        .ThenByDescending(x => x.MHCategory?.ShortName)
                        .ToList();

            // Sorting by full Date keeps records of the same calendar day next to each other. With
            // two records on one day and one on the day before, the first and third get a date and
            // the second gets an empty string.
            DateTime? lastDate = null;
            foreach (var item in items)
            {
                // Behandler becomes null when no employee has a matching IdEmployee.
                item.Behandler = SharedData.AllEmployees.Where(p => p.IdEmployee == item.IdEmployee)?.FirstOrDefault()?.Initials;
                if (lastDate == null || item.Date.Date != lastDate.Value.Date)
                {
                    // ToShortDateString uses the current culture's short date pattern.
                    item.DateString = item.Date.ToShortDateString();
                    lastDate = item.Date.Date;
                }
                else
                {
                    item.DateString = string.Empty;
                }

                // "AD" text is rewritten into RTF here once; the screens call this again on the
                // same items, and text that is RTF already stays as it is.
                if (item.MHCategory?.ShortName == "AD" && item.Text?.StartsWith(@"{\rtf") != true)
                {
                    // The escaped text sits inside a fixed header that declares the fonts and
                    // colours; the closing group ends the paragraph.
                    string rtf = @"{\rtf1\ansi\ansicpg1252\uc1\htmautsp\deff2{\fonttbl{\f0\fcharset0 Times New Roman;}{\f2\fcharset0 Segoe UI;}}" +
                    @"{\colortbl\red0\green0\blue0;\red255\green255\blue255;}" +
                    @"\loch\hich\dbch\pard\plain\ltrpar\itap0{\lang1033\fs18\f2\cf0 \cf0\ql{\f2 {\lang6170\ltrch " + ConvertToRtfUnicode(item.Text) + 
                    @"}\li0\ri0\sa0\sb0\fi0\ql\par}";
                    item.Text = rtf;
                }
            }

            return items;
        }

        private static string ConvertToRtfUnicode(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            var sb = new StringBuilder();

            foreach (char c in input)
            {
                if (c > 127)
                {
                    // Unicode-Escape für nicht-ASCII-Zeichen, gefolgt von einem '?' als Platzhalter
                    sb.Append($"\\u{(int)c}?");
                }
                else if (c == '\\' || c == '{' || c == '}')
                {
                    // RTF-Steuerzeichen maskieren
                    sb.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    // A newline becomes an RTF line break, and carriage returns are dropped, so
                    // "a\r\nb" becomes "a\line b".
                    sb.Append("\\line ");
                }
                else if (c != '\r')
                {
                    // ASCII-Zeichen direkt ausgeben
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
