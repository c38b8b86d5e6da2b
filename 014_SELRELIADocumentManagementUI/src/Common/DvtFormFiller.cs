/*
 * Gives typed access to the fields of one fillable PDF form that collects patient details,
 * requested radiograph views, report and CD options, billing choices and appointment data.
 * LoadFields looks up each field in a loaded form by its exact name and stores it in a public
 * member of the matching Syncfusion type, so callers can read or set values through those members.
 * FieldNames repeats the same names as string constants, for code that addresses fields by name,
 * such as PdfFormFiller's setters, without binding them here. Every member stays null until
 * LoadFields has run.
 */
namespace SELRELIA.DocumentManagementUI.Common;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;

public class DvtFormFiller
{
    // Fields
    public PdfLoadedTextBoxField Nachname;
    public PdfLoadedTextBoxField Vorname;
    /// <summary>
    /// The birth date is split over three text boxes for day, month and year, so a caller must
    /// write each part separately.
    /// </summary>
    public PdfLoadedTextBoxField TagGeburtsdatum;
    public PdfLoadedTextBoxField MonatGeburtsdatum;
    public PdfLoadedTextBoxField JahrGeburtsdatum;
    public PdfLoadedTextBoxField Strasse;
    public PdfLoadedTextBoxField PLZ;
    public PdfLoadedTextBoxField Ort;
    public PdfLoadedTextBoxField TelefonGeschaeft;
    public PdfLoadedTextBoxField TelefonPrivat;
    public PdfLoadedTextBoxField Mobiltelefon;
    public PdfLoadedTextBoxField Patientennr;
    public PdfLoadedTextBoxField Fragestellung;
    public PdfLoadedTextBoxField DatumAufgebot;
    public PdfLoadedTextBoxField DatumPatiententermin;
    public PdfLoadedTextBoxField UhrzeitPatiententermin;

    /// <summary>
    /// Frau and Herr are two independent checkboxes, not a radio group, so nothing in this class
    /// keeps them exclusive; PdfFormFiller.SelectOnlyOneInGroup called with both names does.
    /// </summary>
    public PdfLoadedCheckBoxField Frau;
    public PdfLoadedCheckBoxField Herr;
    /// <summary>
    /// Checkboxes for the requested radiograph views, all read from names in the form's 04 section.
    /// </summary>
    public PdfLoadedCheckBoxField OPT;
    public PdfLoadedCheckBoxField WeitereSchaedelaufnahmen;
    public PdfLoadedCheckBoxField FernroentgenSeitlich;
    public PdfLoadedCheckBoxField FernroentgenPA;
    public PdfLoadedCheckBoxField UKPA;
    public PdfLoadedCheckBoxField OKHalbaxial;
    public PdfLoadedCheckBoxField SchaedelAP;
    public PdfLoadedCheckBoxField SchaedelLat;
    public PdfLoadedCheckBoxField OberkieferFront;
    public PdfLoadedCheckBoxField UnterkieferFront;
    public PdfLoadedCheckBoxField Nasenbein;
    public PdfLoadedCheckBoxField IntraoralesRoentgen;
    public PdfLoadedCheckBoxField Bissfluegel;
    public PdfLoadedCheckBoxField AufbissOK;
    public PdfLoadedCheckBoxField AufbissUK;
    public PdfLoadedCheckBoxField DVT;

    /// <summary>
    /// Same pairing as Frau and Herr: with and without report are separate checkboxes, so both can
    /// be checked at once unless the caller prevents it.
    /// </summary>
    public PdfLoadedCheckBoxField MitBefund;
    public PdfLoadedCheckBoxField OhneBefund;

    public PdfLoadedCheckBoxField PatientBitteAufbieten;
    public PdfLoadedCheckBoxField PatientHatTermin;

    /// <summary>
    /// CD recipient options; this class allows both to be checked together.
    /// </summary>
    public PdfLoadedCheckBoxField CDAnZuweiser;
    public PdfLoadedCheckBoxField CDAnPatienten;

    /// <summary>
    /// Billing checkboxes from section 03, plus the two Laufweg boxes, whose names carry no section
    /// prefix.
    /// </summary>
    public PdfLoadedCheckBoxField UVGKVGIV;
    public PdfLoadedCheckBoxField AHVIV;
    public PdfLoadedCheckBoxField Sozialamt;
    public PdfLoadedCheckBoxField Asylbewerber;
    public PdfLoadedCheckBoxField RechnungKlinik;
    public PdfLoadedCheckBoxField RechnungPatient;
    public PdfLoadedCheckBoxField LaufwegRechnung;
    public PdfLoadedCheckBoxField LaufwegVorauszahlung;

    /// <summary>
    /// Button fields from section 07 and the two form-level buttons; only references are stored,
    /// and this class triggers none of their actions.
    /// </summary>
    public PdfLoadedButtonField BereichLoeschen;
    public PdfLoadedButtonField BereichSchaedel;
    public PdfLoadedButtonField BereichOK;
    public PdfLoadedButtonField BereichKiefer;
    public PdfLoadedButtonField BereichUK;
    public PdfLoadedButtonField FormularDrucken;
    public PdfLoadedButtonField FormulardatenLoeschen;
    /// <summary>
    /// Binds every public field member to the form's field of the given name. Each lookup uses an
    /// as-cast, so a field found with another type leaves its member null instead of throwing, and
    /// callers should check members before use. Calling it again with another form replaces all
    /// references.
    /// </summary>
    public void LoadFields(PdfLoadedForm form)
    {
        // Held in a local so each lookup below indexes the same collection by name.
        var f = form.Fields;

        Nachname = f["01_Nachname"] as PdfLoadedTextBoxField;
        Vorname = f["01_Vorname"] as PdfLoadedTextBoxField;
        TagGeburtsdatum = f["01_Tag_Geburtsdatum"] as PdfLoadedTextBoxField;
        MonatGeburtsdatum = f["01_Monat_Geburtsdatum"] as PdfLoadedTextBoxField;
        JahrGeburtsdatum = f["01_Jahr_Geburtsdatum"] as PdfLoadedTextBoxField;

        Strasse = f["02_Strasse"] as PdfLoadedTextBoxField;
        PLZ = f["02_PLZ"] as PdfLoadedTextBoxField;
        Ort = f["02_Ort"] as PdfLoadedTextBoxField;
        // Names must be written exactly as the PDF stores them, with spaces and umlauts, e.g.
        // "02_Telefon Geschäft" rather than the member's spelling.
        TelefonGeschaeft = f["02_Telefon Geschäft"] as PdfLoadedTextBoxField;
        TelefonPrivat = f["02_Telefon Privat"] as PdfLoadedTextBoxField;
        Mobiltelefon = f["02_Mobiltelefon"] as PdfLoadedTextBoxField;
        // Unlike most fields, this name has no section number prefix.
        Patientennr = f["Patienten-Nr"] as PdfLoadedTextBoxField;

        // The name contains a slash followed by a space; it is kept verbatim here and in
        // FieldNames.Fragestellung.
        Fragestellung = f["09_Fragestellung/ Klinische Angaben"] as PdfLoadedTextBoxField;

        // The request date (section 10) and the appointment date and time (section 11) are plain
        // text boxes, so their format is whatever the caller writes.
        DatumAufgebot = f["10_Datum_Aufgebot"] as PdfLoadedTextBoxField;
        DatumPatiententermin = f["11_Datum_Patiententermin"] as PdfLoadedTextBoxField;
        UhrzeitPatiententermin = f["11_Uhrzeit_Patiententermin"] as PdfLoadedTextBoxField;

        // Checkboxes
        Frau = f["01_Frau"] as PdfLoadedCheckBoxField;
        Herr = f["01_Herr"] as PdfLoadedCheckBoxField;

        OPT = f["04_OPT"] as PdfLoadedCheckBoxField;
        WeitereSchaedelaufnahmen = f["04_weitere Schädelaufnahmen"] as PdfLoadedCheckBoxField;
        FernroentgenSeitlich = f["04_Fernröntgen seitlich"] as PdfLoadedCheckBoxField;
        FernroentgenPA = f["04_Fernröntgen pa"] as PdfLoadedCheckBoxField;
        UKPA = f["04_UK p.a"] as PdfLoadedCheckBoxField;
        OKHalbaxial = f["04_OK halbaxial"] as PdfLoadedCheckBoxField;
        SchaedelAP = f["04_Schädel ap"] as PdfLoadedCheckBoxField;
        SchaedelLat = f["04_Schädel lat"] as PdfLoadedCheckBoxField;
        OberkieferFront = f["04_Oberkiefer Front"] as PdfLoadedCheckBoxField;
        UnterkieferFront = f["04_Unterkiefer Front"] as PdfLoadedCheckBoxField;
        Nasenbein = f["04_Nasenbein"] as PdfLoadedCheckBoxField;
        IntraoralesRoentgen = f["04_intraorales Röntgen"] as PdfLoadedCheckBoxField;
        Bissfluegel = f["04_Bissflügel"] as PdfLoadedCheckBoxField;
        AufbissOK = f["04_Aufbiss Oberkiefer"] as PdfLoadedCheckBoxField;
        AufbissUK = f["04_Aufbiss Unterkiefer"] as PdfLoadedCheckBoxField;

        // DVT is the only member read from section 06.
        DVT = f["06_DVT"] as PdfLoadedCheckBoxField;

        MitBefund = f["08_mit Befund"] as PdfLoadedCheckBoxField;
        OhneBefund = f["08_ohne Befund"] as PdfLoadedCheckBoxField;

        // Sections 10 and 11 each pair one checkbox with the date fields above; this method does
        // not link the checkbox to its dates.
        PatientBitteAufbieten = f["10_Patient bitte aufbieten"] as PdfLoadedCheckBoxField;
        PatientHatTermin = f["11_Patient hat einen Termin"] as PdfLoadedCheckBoxField;

        CDAnZuweiser = f["05_CD an Zuweiser"] as PdfLoadedCheckBoxField;
        CDAnPatienten = f["05_CD an Patienten"] as PdfLoadedCheckBoxField;

        UVGKVGIV = f["03_UVG/KVG/IV"] as PdfLoadedCheckBoxField;
        AHVIV = f["03_AHV/IV Zusatzleistungen"] as PdfLoadedCheckBoxField;
        Sozialamt = f["03_Sozialamt"] as PdfLoadedCheckBoxField;
        Asylbewerber = f["03_Asylbewerber"] as PdfLoadedCheckBoxField;
        RechnungKlinik = f["03_Rechnung an Klinik"] as PdfLoadedCheckBoxField;
        RechnungPatient = f["03_Patient/Patientin"] as PdfLoadedCheckBoxField;
        // Read without a prefix, matching FieldNames.LaufwegRechnung and
        // FieldNames.LaufwegVorauszahlung.
        LaufwegRechnung = f["Laufweg_Rechnung"] as PdfLoadedCheckBoxField;
        LaufwegVorauszahlung = f["Laufweg_Vorauszahlung"] as PdfLoadedCheckBoxField;

        // Buttons
        BereichLoeschen = f["07_Bereich löschen"] as PdfLoadedButtonField;
        // Area selection buttons from section 07; their names match the constants under the Field
        // selection group in FieldNames.
        BereichSchaedel = f["07_Schädel"] as PdfLoadedButtonField;
        BereichOK = f["07_Oberkiefer"] as PdfLoadedButtonField;
        BereichKiefer = f["07_Kiefer"] as PdfLoadedButtonField;
        BereichUK = f["07_Unterkiefer"] as PdfLoadedButtonField;

        // Print and clear-data buttons of the form itself, also without a section prefix.
        FormularDrucken = f["Formular drucken"] as PdfLoadedButtonField;
        FormulardatenLoeschen = f["Formulardaten löschen"] as PdfLoadedButtonField;
    }

    // ------------------------------------------------------------
    // FIELD NAME CONSTANTS
    // ------------------------------------------------------------

    public static class FieldNames
    {
        // Personal
        public const string Frau = "01_Frau";
        /// <summary>
        /// These constants hold the same strings as the lookups in LoadFields, grouped by number
        /// prefix; nothing ties the two lists together, so a name changed in one place must be
        /// changed in the other.
        /// </summary>
        public const string Herr = "01_Herr";
        public const string Nachname = "01_Nachname";
        public const string Vorname = "01_Vorname";
        public const string TagGeburtsdatum = "01_Tag_Geburtsdatum";
        public const string MonatGeburtsdatum = "01_Monat_Geburtsdatum";
        public const string JahrGeburtsdatum = "01_Jahr_Geburtsdatum";

        // Contact
        public const string Strasse = "02_Strasse";
        public const string PLZ = "02_PLZ";
        public const string Ort = "02_Ort";
        /// <summary>
        /// The value keeps the umlaut; only the C# identifier spells it as "ae".
        /// </summary>
        public const string TelefonGeschaeft = "02_Telefon Geschäft";
        public const string TelefonPrivat = "02_Telefon Privat";
        public const string Mobiltelefon = "02_Mobiltelefon";
        /// <summary>
        /// Same unprefixed name as the one LoadFields reads.
        /// </summary>
        public const string Patientennr = "Patienten-Nr";

        /// <summary>
        /// Section 04: names of the radiograph view checkboxes.
        /// </summary>
        public const string OPT = "04_OPT";
        public const string WeitereSchaedelaufnahmen = "04_weitere Schädelaufnahmen";
        public const string FernroentgenSeitlich = "04_Fernröntgen seitlich";
        public const string FernroentgenPA = "04_Fernröntgen pa";
        /// <summary>
        /// Written "p.a" with a single dot; this exact string is what LoadFields looks up for UKPA.
        /// </summary>
        public const string UKPA = "04_UK p.a";
        public const string OKHalbaxial = "04_OK halbaxial";
        public const string SchaedelAP = "04_Schädel ap";
        public const string SchaedelLat = "04_Schädel lat";
        public const string OberkieferFront = "04_Oberkiefer Front";
        public const string UnterkieferFront = "04_Unterkiefer Front";
        public const string Nasenbein = "04_Nasenbein";
        public const string IntraoralesRoentgen = "04_intraorales Röntgen";
        public const string Bissfluegel = "04_Bissflügel";
        public const string AufbissOK = "04_Aufbiss Oberkiefer";
        public const string AufbissUK = "04_Aufbiss Unterkiefer";

        // DVT
        public const string DVT = "06_DVT";

        // Field selection
        public const string BereichLoeschen = "07_Bereich löschen";
        public const string BereichSchaedel = "07_Schädel";
        public const string BereichOK = "07_Oberkiefer";
        public const string BereichKiefer = "07_Kiefer";
        public const string BereichUK = "07_Unterkiefer";

        // Befund
        public const string MitBefund = "08_mit Befund";
        public const string OhneBefund = "08_ohne Befund";

        // Fragestellung
        public const string Fragestellung = "09_Fragestellung/ Klinische Angaben";

        // Aufgebot section
        public const string PatientBitteAufbieten = "10_Patient bitte aufbieten";
        public const string DatumAufgebot = "10_Datum_Aufgebot";

        // Termin section
        public const string PatientHatTermin = "11_Patient hat einen Termin";
        public const string DatumPatiententermin = "11_Datum_Patiententermin";
        public const string UhrzeitPatiententermin = "11_Uhrzeit_Patiententermin";

        // CD options
        public const string CDAnZuweiser = "05_CD an Zuweiser";
        public const string CDAnPatienten = "05_CD an Patienten";

        // Payment
        public const string UVGKVGIV = "03_UVG/KVG/IV";
        public const string AHVIV = "03_AHV/IV Zusatzleistungen";
        public const string Sozialamt = "03_Sozialamt";
        public const string Asylbewerber = "03_Asylbewerber";
        public const string RechnungKlinik = "03_Rechnung an Klinik";
        /// <summary>
        /// This name belongs to the RechnungPatient checkbox, so the constant and its value read
        /// differently; look it up by constant rather than by guessing from the member name.
        /// </summary>
        public const string RechnungPatient = "03_Patient/Patientin";
        public const string LaufwegRechnung = "Laufweg_Rechnung";
        public const string LaufwegVorauszahlung = "Laufweg_Vorauszahlung";

        // Buttons
        public const string FormularDrucken = "Formular drucken";
        public const string FormulardatenLoeschen = "Formulardaten löschen";
    }
}
