/// <summary>
/// Groups the integer-backed enumerations used across the service; model classes store several of
/// them as plain int properties, for example Invoice.IdInvoiceStatus holds a cast InvoiceStatuses
/// value, while PaymentInstruction keeps PaymentCase and InvoiceStatuses as typed members.
/// </summary>
public static class Enums
{
    /// <summary>
    /// Values are explicit and not contiguous (3, 7, 15 and 17 are skipped), so casting an int
    /// outside the list yields an unnamed value rather than an error.
    /// </summary>
    public enum AccountCode
    {
        CASH1 = 1,
        CASH2 = 2,
        CARD = 4,
        BANK1 = 5,
        BANK2 = 6,
        FACTORING = 8,
        PATIENT = 9,
        PATIENT_ADVANCE_payment = 10,
        REMINDER = 11,
        PP_Interst = 12,
        LOSS_Difference = 13,
        TREATMENT_Dentist = 14,
        TREATMENT_Laboratory = 16,
        TREATMENT_Artikel = 18
    }
    public enum ArticleCatalogs
    {
        DENTOTAR = 1,
        DENTTarif = 2,
        MEDTarif = 3,
        DHTarif = 4,
        LaborTarif = 5,
        Artikel = 6
    }
    public enum ArticleSource
    {
        OFFICIAL = 1,
        CUSTOM = 2
    }
    public enum BookingCase
    {
        TREATMENT = 1,
        Payment = 2,
        REMINDER = 3,
        ADVANCE = 4,
        BACKADVANCE = 5,
        PPINTEREST = 6,
        LOSS = 7
    }
    public enum CostEstimateStatuses
    {
        Open = 1,
        Sent = 2,
        Accepted = 3,
        Connected = 4,
        Closed = 5,
        Rejected = 6
    }
    public enum DocumentCategory
    {
        PatientProfile = 1,
        PatientMedical = 2,
        PatientInvoiceXML = 3,
        PatientInvoicePDF = 4,
        PatientReminder = 5,
        PatientRates = 6,
        PatientInsurance = 7,
        PatientSocialDepartment = 8,
        PatientLaboratory = 9,
        PatientAnamnesis = 10,

        ClinicLogo = 11,
        ClinicDeliveryInvoices = 12,
        ClinicContracts = 13,
        ClinicReports = 14,
        ClinicEquipment = 16,
        ClinicMaintainance = 17,

        PractitionerProfile = 18,

        PatientDiverse = 19,
        CostEstimates = 20
    }
    public enum DocumentType
    {
        PatientImage = 1,
        PatientThumbnails = 2,
        InvoicePDF = 3,
        InvoiceXML = 4,
        ClinicUpload = 5,
        PatientUpload = 6,
        InvoiceReminder = 7,
        InvoiceRates = 8,
        MedicalImages = 9,
        ClinicImages = 10,
        PractitionerImages = 11,
        PractitionerUpload = 12,
        Diverse = 13,
        CostEstimates = 14,
        MedicalImagesThumbnails = 15
    }
    public enum EmployeeFunction
    {
        Dentist = 1,
        Assistent = 2,
        DH = 3,
        PA = 4,
        DA = 5,
        Staff = 6
    }
    /// <summary>
    /// Starts at 0 with no explicit values; ToString yields the lowercase member name, such as jpg.
    /// </summary>
    public enum ImageExtension
    {
        jpg,
        jpeg,
        png,
        gif,
        bmp,
        tiff,
        webp,
        svg
    }
    /// <summary>
    /// Only Printed is explicit; Email, AgencyExport and Medidata follow as 2, 3 and 4.
    /// </summary>
    public enum InvoiceDeliveryTypes
    {
        Printed = 1,
        Email,
        AgencyExport,
        Medidata
    }
    /// <summary>
    /// PaymentInstructionManager builders set Paid or PartlyPaid, and
    /// InvoiceBookingDetails.ResetTotalBalanceTo0 writes Paid as an int.
    /// </summary>
    public enum InvoiceStatuses
    {
        ReadyToPrint = 1,
        Printed = 2,
        Paid = 3,
        PartlyPaid = 4,
        Waiting = 5,
        InWork = 6
    }
    /// <summary>
    /// No explicit values, so EN is 0, DE 1, FR 2 and IT 3.
    /// </summary>
    public enum LangIndex
    {
        EN,
        DE,
        FR,
        IT
    }

    /// <summary>
    /// Explicit values restart the count: Individual 1, AppointmentReminder 2, then Reminder 4, so
    /// 3 is unused and AppointmentConfirmation is 5, RecallZAZ 6, and so on up to FileTransfer 18.
    /// </summary>
    public enum MessageCategory
    {
        Individual = 1,
        AppointmentReminder,
        Reminder = 4,
        AppointmentConfirmation,
        RecallZAZ,
        RecallDH,
        RecallSchool,
        AOSecurityCode,
        AOReservation,
        AOConfirmation,
        AORejection,
        General,
        Invoice,
        CE,
        Installment,
        InternalMessage,
        FileTransfer,
    }

    public enum MessageTypes
    {
        Sms = 1,
        Email = 2,
        Letter = 3,
        Info = 4
    }
    /// <summary>
    /// No explicit values, so CASE1_PartlyPaid is 0 and is also the value of
    /// PaymentInstruction.Case before a builder sets it.
    /// </summary>
    public enum PaymentCase
    {
        CASE1_PartlyPaid,
        CASE2_PaidWithLoss,
        CASE3_PaidExactlyRemain,
        CASE4_PaidPartOfReminderFee,
        CASE5_PaidExactlyReminderFee,
        CASE6_PaidPartOfPPFee,
        CASE7_PaidAllCosts,
        CASE8_PaidOverTotalCosts,
        CASE9_PaidInAdvance
    }

    public enum PriceType
    {
        Points = 1,
        Price = 2
    }
    /// <summary>
    /// Low is 1, Medium 2, High 3.
    /// </summary>
    public enum Priority
    {
        Low = 1,
        Medium,
        High
    }

    public enum RecipientType
    {
        Person = 1,
        Guarantor = 2,
        Insurance = 3
    }

    public enum TarifMode
    {
        BuyingPrice = 5,
        SellingPrice = 6
    }

    public enum TarifType
    {
        PraxisTariff = 1,
        SocialTariff = 2
    }
    public enum TreatmentStatuses
    {
        Open = 1,
        Closed = 2
    }
}
