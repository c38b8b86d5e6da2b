/*
 * Carries a recall entry for a person: its type, period, code, start date, last and next recall
 * dates, and the date of each email, phone, letter and SMS contact. It also carries copied person
 * data for display, such as names, phones, email and address. The invalid-email, phone and address
 * flags start false, and PhoneValid is the phone flag inverted. Clone returns a shallow copy typed
 * as object, as ICloneable requires.
 */
using System;

namespace PelleZo.ApiResponse
{
    public class Recall : ICloneable
    {
        public string IdRecall { get; set; }
        public string IdPerson { get; set; }
        public string IdClinicRecallType { get; set; }
        public string IdClinic { get; set; }
        public int IdRecallPeriod { get; set; }
        public int IdRecallCode { get; set; }
        public DateTime? LastRecallDate { get; set; }
        public int NoAppRecallNo { get; set; }
        public DateTime? EmailDate { get; set; }
        public DateTime? PhoneDate { get; set; }
        public DateTime? LetterDate { get; set; }
        public DateTime? SMSDate { get; set; }
        public bool IsStopped { get; set; }
        public string Remark { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? NextRecallDate { get; set; }
        public bool IsDentist { get; set; }
        public string RecallPeriodName { get; set; }
        public string RecallCodeName { get; set; }
        public string AppTypeName { get; set; }
        public string PersonFirstName { get; set; }
        public string PersonLastName { get; set; }
        public string PersonPrefixPhone1 { get; set; }
        public string PersonPhone1 { get; set; }
        public string PersonPrefixPhone2 { get; set; }
        public string PersonPhone2 { get; set; }
        public string PersonPrefixPhone3 { get; set; }
        public string PersonPhone3 { get; set; }
        public string PersonEmail { get; set; }
        public bool IsSMSAllowedRecall { get; set; }
        public DateTime? LastTermin { get; set; }
        public DateTime? Birthday { get; set; }
        public string StartDateAsString { get; set; }
        public string NextRecallDateAsString { get; set; }
        public string PersonAddress { get; set; }
        public string PersonCity { get; set; }
        public int PersonNo { get; set; }
        public bool EmailNotValid { get; set; }
        public bool PhoneNotValid { get; set; }
        /// <summary>
        /// Computed on each read and never stored: PhoneNotValid false gives true, and
        /// PhoneNotValid true gives false.
        /// </summary>
        public bool PhoneValid => !PhoneNotValid;
        public bool AddressNotValid { get; set; }
        public bool IsSelected { get; set; }
        public string FormatedPhone { get; set; }


        /// <summary>
        /// Sets all three validity flags to false, which bool properties already default to, so a
        /// new recall counts as valid on email, phone and address.
        /// </summary>
        public Recall()
        {
            this.EmailNotValid = false;
            this.PhoneNotValid = false;
            this.AddressNotValid = false;
        }
        /// <summary>
        /// Every member is a string or a value type, so changing a property on the copy leaves the
        /// original unchanged.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
