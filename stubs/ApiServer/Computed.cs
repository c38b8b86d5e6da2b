// Stand-in for SELRELIA's REST backend: the answers it computes from what is stored, where the
// general rules of Backend.cs would only store or list.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CalculationsService;
using CalculationsService.CalcModel;
using PelleZo.Mapper;
using Api = PelleZo.ApiResponse;
using DeleteOption = PelleZo.ApiRequest.Delete;

namespace ApiServer
{
    /// <summary>
    /// The computed answers, by the name of the Library method a request comes from. Invoices,
    /// payment instructions and booking details are worked out with the program's own
    /// calculations (CalculationsService) on the stored invoice, treatment, lines and bookings.
    /// </summary>
    public static class Computed
    {
        private static readonly (Regex Name, Func<Call, IResult> Answer)[] Answers =
        {
            (new("CanDelete|CouldBeDeleted"), CanDelete),
            (new("^Check"), Check),
            (new("^GetNext.*No$"), NextNumber),
            (new("^GetAllByYearForClinicHoliday$"), HolidayDates),
            (new("^(Copy|AddAllActive)"), Copy),
            (new("^ApplyWeekToPeriod$"), WeekToPeriod),
            (new("^(Repeat|EditRepeatingWorkingTime)$"), Repeat),
            (new("^DeleteRepeatingWorkingTime$"), DeleteRepeating),
            (new("^(GetRoles|GetRolesForUser|InsertUserRole|DeleteUserRole)$"), Roles),
            (new("^GetByClinic(AndPractitioner)?$"), Privileges),
            (new("^InsertUser$"), Register),
            (new("^TestConnectionToService$"), _ => Backend.Json("The backend stand-in answers")),
            (new("^CreateXml$"), Xml),
            (new("^InsertInvoice(FromTreatmentLines|FromTreatmentUnlockedLines|AndInvoiceTexts)$"), InvoiceFromLines),
            (new("^(AddTreatmentLinesToInvoice|AddUnlockedToInvoice|RemoveTreatmentLinesFromInvoice)$"), LinesOfInvoice),
            (new("^GetBookingDetails$"), call => Backend.Json(Serialize(BookingDetails(call.Store, call.Value("idInvoice"))))),
            (new("^(GetPaymentInstruction|PayInvoice|PayInvoiceFromInstruction)$"), Pay),
        };

        /// <summary>The computed answer of the call's method; null where the general rules answer.</summary>
        public static IResult Answer(Call call)
        {
            try
            {
                return Answers.Where(answer => answer.Name.IsMatch(call.Route.Name)).Select(answer => answer.Answer(call)).FirstOrDefault(result => result != null);
            }
            catch (KeyNotFoundException missing)
            {
                return Results.Text(missing.Message, statusCode: 404);
            }
        }

        /// <summary>
        /// True when no stored object refers to the ids under their names, but the objects they are
        /// the key of (a note type to its id, a contract to its employee and clinic).
        /// </summary>
        private static IResult CanDelete(Call call)
        {
            var ids = Given(call);
            var referred = call.Store.ModelNames().Select(Model.Of)
                .Where(model => !model.Key.All(ids.ContainsKey))
                .Any(model => call.Store.Find(model.Name, item => ids.All(id => item.ContainsKey(id.Key) && Model.Equal(item[id.Key], id.Value))).Count > 0);
            return Backend.Json(!referred);
        }

        /// <summary>Whether a stored object of the model has the values given (the code: SecurityCode).</summary>
        private static IResult Check(Call call)
        {
            var tests = Given(call).Select(given => (Property: call.Model.Properties.FirstOrDefault(p => p.Name.EndsWith(given.Key, StringComparison.OrdinalIgnoreCase))?.Name, given.Value))
                .Where(test => test.Property != null)
                .ToList();
            return Backend.Json(tests.Count > 0 && call.Store.Find(call.Model.Name, item => tests.All(test => Model.Equal(item[test.Property], test.Value))).Count > 0);
        }

        /// <summary>The highest number (PersonNo, an article's No) among the objects the parameters name, plus one.</summary>
        private static IResult NextNumber(Call call)
        {
            var property = call.Model.Properties.First(p => p.Name.EndsWith("No")).Name;
            var numbers = call.Store.Find(call.Model.Name, Backend.Matching(call, list: true)).Select(item => long.TryParse(Model.Text(item[property]), out var n) ? n : 0);
            return Backend.Json(numbers.DefaultIfEmpty(0).Max() + 1);
        }

        /// <summary>The dates in the year of the holidays the clinic keeps.</summary>
        private static IResult HolidayDates(Call call)
        {
            var dates = call.Store.Find(call.Model.Name, Backend.Matching(call, list: true))
                .Where(holiday => Model.Equal(holiday["IsCelebrated"], "true"))
                .SelectMany(holiday => holiday["Dates"] as JsonArray ?? new JsonArray())
                .Select(Model.Date)
                .Where(date => date?.Year.ToString() == call.Value("year"))
                .Distinct()
                .Order();
            return Backend.Json(new JsonArray(dates.Select(date => (JsonNode)date.Value).ToArray()));
        }

        /// <summary>
        /// What each copy takes: the defaults (or the source's objects), the model they become, and
        /// which of them, beside those whose properties the parameters name (the clinic's
        /// appointment types by idClinic).
        /// </summary>
        private static readonly (string Method, string From, string To, Func<Call, JsonObject, bool> Which)[] Copies =
        {
            ("ClinicHolidayEndpoint.CopyFromDefault", "Holiday", "Clinic_Holiday",
                (call, holiday) => Model.IsEmpty(holiday["IdRegion"]) || Model.Equal(holiday["IdRegion"], call.Value("idRegion"))),
            ("MessagesEndPoint.CopyFromStandardToClinicMessageStandardText", "MessageStandardText", "ClinicMessageStandardText", null),
            ("ClinicNoteTypeEndpoint.CopyDefault", "NoteType", "ClinicNoteType", null),
            ("ClinicTreatmentTitleEndpoint.CopyDefault", "TreatmentTitle", "ClinicTreatmentTitle", null),
            ("ClinicInactivStatusEndpoint.CopyDefault", "InactivStatus", "ClinicInactivStatus", null),
            ("ClinicMHEndpoint.CopyDefaultMHCategory", "MHCategory", "ClinicMHCategory", null),
            ("ClinicMHEndpoint.CopyDefaultMHToolboxGroup", "MHToolboxGroup", "ClinicMHToolboxGroup", null),
            // An item goes into the clinic's copy of its group; one whose group the clinic has not copied stays out.
            ("ClinicMHEndpoint.CopyDefaultMHToolboxItem", "MHToolboxItem", "ClinicMHToolboxItem",
                (call, item) => (item["IdClinicMHTooboxGroup"] = call.Store.Find("ClinicMHToolboxGroup", group => Model.Equal(group["IdClinic"], call.Value("idClinic"))
                    && Model.Equal(group["IdMHToolboxGroup"], Model.Text(item["IdMHToolboxGroup"]))).LastOrDefault()?["IdClinicMHToolboxGroup"]?.DeepClone()) != null),
            ("CompanyCancelingReasonEndpoint.CopyFromDefaultToCCReason", "CancelingReason", "CompanyCancelingReason", null),
            ("ClinicAcceptorCompanyEndpoint.CopyDefault", "DefaultAcceptorCompany", "ClinicAcceptorCompany", null),
            // The privileges of the employee's function.
            ("EmployeePrivilegeEndpoint.CopyFromDefault", "DefaultPrivilege", "EmployeePrivilege", (call, privilege) => Model.Equal(privilege["IdEmployeeFunction"],
                Model.Text(call.Store.Find("Employee", employee => Model.Equal(employee["IdEmployee"], call.Value("IdEmployee"))).LastOrDefault()?["IdEmployeeFunction"]))),
            ("PractitionerClinicAppTypeEndPoint.CopyAllFromClinic", "ClinicAppointmentType", "Practitioner_ClinicAppointmentType", null),
            ("PractitionerClinicAppTypeEndPoint.CopyGroupFromClinic", "ClinicAppointmentType", "Practitioner_ClinicAppointmentType",
                (call, type) => Model.Equal(type["IdAppointmentTypeGroup"], call.Value("idAppTypeGroup"))),
            ("ClinicEndpoint.AddAllActiveArticleCatalogsToClinic", "ArticleCatalog", "Clinic_ArticleCatalog", (_, catalog) => Model.Equal(catalog["Active"], "true")),
        };

        /// <summary>
        /// The defaults become the clinic's (the company's, the employee's), as the Copies table
        /// says: a copy has the values of the default that its model has, in the language given
        /// (idLanguage) where the default has a translation, the default's key, and the ids that
        /// the parameters give (idClinic: IdClinic); the source object itself where its model holds
        /// one (a practitioner's appointment type its ClinicAppointmentType); Active, IsActive or
        /// IsCelebrated where the default does not say. A default already copied there (the same
        /// ids) is left as it is. Answers whether there were any.
        /// </summary>
        private static IResult Copy(Call call)
        {
            var (_, fromName, toName, which) = Copies.FirstOrDefault(copy => copy.Method == call.Route.Method);
            if (fromName == null)
            {
                return null;
            }
            var (from, to) = (Model.Of(fromName), Model.Of(toName));
            var named = call.Values.Where(pair => from.Property(pair.Key) != null).ToList();
            var defaults = call.Store.Find(from.Name, item => named.All(pair => Model.Equal(item[from.Property(pair.Key)], pair.Value)) && (which == null || which(call, item)));
            foreach (var item in defaults)
            {
                Translate(call, from, item);
                var copy = new JsonObject(item.Where(pair => to.Property(pair.Key) != null || from.Key.Contains(pair.Key)).Select(pair => KeyValuePair.Create(pair.Key, pair.Value?.DeepClone())));
                foreach (var (name, value) in call.Values.Where(pair => to.Property(pair.Key) != null && !string.IsNullOrEmpty(pair.Value)))
                {
                    copy[to.Property(name)] = value;
                }
                foreach (var property in to.Properties.Where(p => from.Type != typeof(object) && p.PropertyType == from.Type))
                {
                    copy[property.Name] = item.DeepClone();
                }
                foreach (var flag in to.Properties.Where(p => p.PropertyType == typeof(bool) && (p.Name is "Active" or "IsActive" or "IsCelebrated") && !copy.ContainsKey(p.Name)))
                {
                    copy[flag.Name] = true;
                }
                var ids = copy.Where(pair => pair.Key.StartsWith("Id")).Select(pair => (pair.Key, Text: Model.Text(pair.Value))).ToList();
                if (call.Store.Find(to.Name, stored => ids.All(id => Model.Equal(stored[id.Key], id.Text))).Count == 0)
                {
                    call.Store.Save(to.Name, copy);
                }
            }
            return call.Route.Reads == "-" ? Results.Ok() : Backend.Json(defaults.Count > 0);
        }

        /// <summary>
        /// The default's texts in the language given (idLanguage), where a translation of it is
        /// stored (NoteTypeTranslation by IdNoteType) or held in it (MHToolboxGroup.Translations).
        /// </summary>
        private static void Translate(Call call, Model from, JsonObject item)
        {
            var key = from.Key.FirstOrDefault();
            var language = call.Value("idLanguage");
            var translation = language == null || key == null ? null
                : call.Store.Find(from.Name + "Translation", stored => Model.Equal(stored[key], Model.Text(item[key])))
                    .Concat(item.Select(pair => pair.Value).OfType<JsonArray>().SelectMany(Backend.Objects))
                    .LastOrDefault(translated => Model.Equal(translated["IdLanguage"], language));
            foreach (var (name, value) in translation?.Where(pair => !pair.Key.StartsWith("Id")).ToList() ?? new())
            {
                item[name] = value?.DeepClone();
            }
        }

        /// <summary>
        /// The roles (Role) and who holds them (UserRole: a role name and the account's user name);
        /// an account is named by its id (AspNetUsers.Id).
        /// </summary>
        private static IResult Roles(Call call)
        {
            var store = call.Store;
            if (call.Route.Name == "GetRoles")
            {
                return Backend.Json(new JsonArray(store.Find("Role", _ => true).Select(role => role["RoleName"]?.DeepClone()).ToArray()));
            }
            var account = store.Find("AspNetUsers", user => Model.Equal(user["Id"], call.Value("idUser") ?? call.Value("idAspNetUser"))).LastOrDefault()
                ?? throw new KeyNotFoundException($"The stand-in holds no account for {call.Request.Path}");
            var userName = Model.Text(account["UserName"]);
            Func<JsonObject, bool> held = role => Model.Equal(role["Username"], userName) && (call.Value("RoleName") == null || Model.Equal(role["RoleName"], call.Value("RoleName")));
            if (call.Route.Name == "GetRolesForUser")
            {
                return Backend.Json(new JsonArray(store.Find("UserRole", held).Select(role => role["RoleName"]?.DeepClone()).ToArray()));
            }
            store.Remove("UserRole", held);
            if (call.Route.Name == "InsertUserRole")
            {
                store.Save("UserRole", new JsonObject { ["RoleName"] = call.Value("RoleName"), ["Username"] = userName });
            }
            return Results.Ok();
        }

        /// <summary>A registration makes the company's new login account (AspNetUsers); its password is not kept.</summary>
        private static IResult Register(Call call)
        {
            var registration = call.Body as JsonObject ?? new JsonObject();
            var account = new JsonObject { ["UserName"] = registration["Username"]?.DeepClone(), ["PhoneNumber"] = registration["Phone"]?.DeepClone() };
            foreach (var name in new[] { "IdCompany", "Email", "LockoutEnabled", "LockoutEnd", "TwoFactorEnabled" })
            {
                account[name] = registration[name]?.DeepClone();
            }
            call.Store.Save("AspNetUsers", account);
            return Results.Ok();
        }

        /// <summary>The collection agency's export of an invoice: the agency, the invoice and its person as XML.</summary>
        private static IResult Xml(Call call)
        {
            var invoice = Stored(call.Store, "Invoice", call.Value("IdInvoice"));
            var export = new XElement("CollectionAgencyExport", new XAttribute("Test", call.Value("Test") ?? "false"),
                Element("CollectionAgency", call.Store.Find("CollectionAgency", agency => Model.Equal(agency["IdCollectionAgency"], call.Value("IdCollectionAgency"))).LastOrDefault()),
                Element("Invoice", invoice),
                Element("Person", call.Store.Find("Person", person => Model.Equal(person["IdPerson"], Model.Text(invoice["IdPerson"]))).LastOrDefault()));
            return Backend.Json(export.ToString());
        }

        private static XElement Element(string name, JsonObject item)
        {
            return item == null ? null : new XElement(name, item.Where(pair => pair.Value is JsonValue).Select(pair => new XElement(pair.Key, Model.Text(pair.Value))));
        }

        /// <summary>
        /// A new invoice of a treatment's lines: the stored lines that are neither locked nor
        /// invoiced, the lines sent, or the selected ones (all with IsAll); totals, discount and
        /// dates as CalculationsManager.CreateInvoiceFromTreatment works them out, the next
        /// invoice number. The lines are stored with the invoice's id, and the invoice texts sent.
        /// </summary>
        private static IResult InvoiceFromLines(Call call)
        {
            var store = call.Store;
            var model = call.Body as JsonObject;
            var treatment = model?["Treatment"] as JsonObject ?? Stored(store, "Treatment", call.Value("idTreatment"));
            var lines = call.Route.Name switch
            {
                "InsertInvoiceFromTreatmentLines" => Backend.Objects(call.Body).ToList(),
                "InsertInvoiceFromTreatmentUnlockedLines" => Unlocked(store, call.Value("idTreatment")),
                _ => Backend.Objects(model?[Model.Equal(model?["IsAll"], "true") ? "Lines" : "SelectedLines"]).ToList(),
            };
            var person = store.Find("Person", person => Model.Equal(person["IdPerson"], Model.Text(treatment["IdPerson"]))).LastOrDefault() ?? new JsonObject();
            var calculated = new CalculationsManager().CreateInvoiceFromTreatment(
                As<Api.Treatment>(treatment).MapToDataModel(),
                As<Api.Person>(person).MapToDataModel(),
                lines.Select(line => As<Api.TreatmentLine>(line).MapToCalcModel()).Select(line => { line.Date ??= DateTime.Today; return line; }).ToList());
            calculated.InvoiceNumber = (int)store.Find("Invoice", _ => true).Select(invoice => long.TryParse(Model.Text(invoice["InvoiceNumber"]), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            var invoice = store.Save("Invoice", Serialize(calculated.MapToApiResponse()));
            foreach (var line in lines)
            {
                line["IdInvoice"] = invoice["IdInvoice"]?.DeepClone();
                store.Save("TreatmentLine", line);
            }
            if (model?["InvoiceTexts"] is JsonObject texts)
            {
                texts["IdInvoice"] = invoice["IdInvoice"]?.DeepClone();
                store.Save("InvoiceTexts", texts);
            }
            return Backend.Json(invoice);
        }

        /// <summary>Lines go onto the invoice (the lines sent, or the treatment's unlocked lines) or come off it.</summary>
        private static IResult LinesOfInvoice(Call call)
        {
            var lines = call.Body is JsonObject model ? Backend.Objects(model["TreatmentLines"]).ToList() : Unlocked(call.Store, call.Value("idTreatment"));
            foreach (var line in lines)
            {
                line["IdInvoice"] = call.Route.Name.StartsWith("Remove") ? null : call.Value("idInvoice");
                call.Store.Save("TreatmentLine", line);
            }
            return Results.Ok();
        }

        private static List<JsonObject> Unlocked(JsonStore store, string idTreatment)
        {
            return store.Find("TreatmentLine", line => Model.Equal(line["IdTreatment"], idTreatment) && Model.IsEmpty(line["IdInvoice"]) && !Model.Equal(line["IsLocked"], "true"));
        }

        /// <summary>
        /// A payment on an invoice: the instruction PaymentInstructionManager works out for the
        /// amount and difference limit on the invoice's booking details; paying stores the
        /// payment and the invoice's remain, paid amount and status from the instruction.
        /// </summary>
        private static IResult Pay(Call call)
        {
            var request = call.Body as JsonObject ?? new JsonObject();
            PaymentInstruction instruction;
            if (call.Route.Name == "PayInvoiceFromInstruction")
            {
                // Only its invoice and amounts are used; the booking details it carries have no
                // constructor to read them back with.
                request.Remove("IBDAfterPayment");
                instruction = request.Deserialize<PaymentInstruction>(JsonStore.Json);
            }
            else
            {
                var details = BookingDetails(call.Store, Model.Text(request["IdInvoice"]));
                instruction = new PaymentInstructionManager(Number(request["PaymentAmount"]), Number(request["DifferenceLimit"]), details.Invoice, details).GetPaymentInstruction();
                if (call.Route.Name == "GetPaymentInstruction")
                {
                    return Backend.Json(Serialize(instruction));
                }
            }
            var paid = instruction.InvoiceUpdatedByPayment ?? throw new KeyNotFoundException("The stand-in takes a payment instruction with its invoice");
            var invoice = Stored(call.Store, "Invoice", paid.IdInvoice);
            invoice["Remain"] = paid.Remain;
            invoice["PaidAmount"] = paid.PaidAmount;
            invoice["IdInvoiceStatus"] = paid.IdInvoiceStatus;
            call.Store.Save("Invoice", invoice);
            call.Store.Save("Payment", new JsonObject
            {
                ["IdInvoice"] = paid.IdInvoice,
                ["IdPerson"] = invoice["IdPerson"]?.DeepClone(),
                ["IdClinic"] = invoice["IdClinic"]?.DeepClone(),
                ["PaymentAmount"] = instruction.PaymentAmount,
                ["PaymentDate"] = DateTime.Today,
                ["EntryDate"] = DateTime.Now,
                ["IdAccountCode"] = request["IdAccountCode"]?.DeepClone(),
                ["Text"] = request["Remark"]?.DeepClone(),
            });
            return Backend.Json(invoice);
        }

        /// <summary>The invoice with the balances of its bookings on the reminder and payment-plan accounts and on the patient's.</summary>
        private static InvoiceBookingDetails BookingDetails(JsonStore store, string idInvoice)
        {
            var invoice = As<Api.Invoice>(Stored(store, "Invoice", idInvoice)).MapToCalcModel();
            var bookings = store.Find("Booking", booking => Model.Equal(booking["IdInvoice"], idInvoice)).Select(booking => As<Api.Booking>(booking).MapToCalcModel()).ToList();
            var calculations = new CalculationsManager();
            return new InvoiceBookingDetails(invoice,
                calculations.CalculateBalanceOnPassiveAccount(bookings, Enums.AccountCode.REMINDER),
                calculations.CalculateBalanceOnPassiveAccount(bookings, Enums.AccountCode.PP_Interst),
                calculations.CalculateInvoiceBalance(bookings));
        }

        /// <summary>
        /// The employee's working times of the week from FirstDayOfWeek go to the same weekday of
        /// each following week up to ApplyToPeriodTo (from ApplyToPeriodFrom on), in place of the
        /// employee's working times of those days; the copies belong to no repeat.
        /// </summary>
        private static IResult WeekToPeriod(Call call)
        {
            var request = call.Body as JsonObject ?? new JsonObject();
            var employee = Model.Text(request["IdEmployee"]);
            if (employee == null || Model.Date(request["FirstDayOfWeek"]) is not DateTime first || Model.Date(request["ApplyToPeriodTo"]) is not DateTime last)
            {
                return Results.Ok();
            }
            Func<JsonObject, DateTime, int, bool> within = (time, day, days) => Model.Equal(time["IdEmployee"], employee)
                && Model.Date(time["Date"]) is DateTime date && date.Date >= day && date.Date < day.AddDays(days);
            var week = call.Store.Find("PractitionerWorkingTime", time => within(time, first.Date, 7));
            var start = new[] { first.Date.AddDays(7), Model.Date(request["ApplyToPeriodFrom"])?.Date ?? first.Date }.Max();
            for (var day = start; day <= last.Date; day = day.AddDays(1))
            {
                call.Store.Remove("PractitionerWorkingTime", time => within(time, day, 1));
                foreach (var time in week.Where(time => (day - Model.Date(time["Date"]).Value.Date).Days % 7 == 0))
                {
                    call.Store.Save("PractitionerWorkingTime", OnDay(time, day, null));
                }
            }
            return Results.Ok();
        }

        /// <summary>The intervals of a repeat (RepeatingTime 1, 2, 3: days, weeks, months), n of them after a day.</summary>
        private static readonly Func<DateTime, int, DateTime>[] Repeats = { (day, n) => day.AddDays(n), (day, n) => day.AddDays(7 * n), (day, n) => day.AddMonths(n) };

        /// <summary>
        /// A repeating working time: its header is stored, and the header's working times are made
        /// (an edit: anew) from the one sent, on DateFrom and every Step intervals of its
        /// IdRepeatingTime up to DateTo; on DateFrom alone where it names no repeat.
        /// </summary>
        private static IResult Repeat(Call call)
        {
            var request = call.Body as JsonObject ?? new JsonObject();
            if (request["Header"] is not JsonObject header || request["WorkingTime"] is not JsonObject time || Model.Date(header["DateFrom"]) is not DateTime from)
            {
                return Results.Ok();
            }
            var id = call.Store.Save("WorkingTimeHeader", header)["IdWorkingTimeHeader"];
            call.Store.Remove("PractitionerWorkingTime", stored => Model.Equal(stored["IdWorkingTimeHeader"], Model.Text(id)));
            var repeat = int.TryParse(Model.Text(header["IdRepeatingTime"]), out var r) && r >= 1 && r <= Repeats.Length ? Repeats[r - 1] : null;
            var step = int.TryParse(Model.Text(header["Step"]), out var s) && s > 1 ? s : 1;
            var to = Model.Date(header["DateTo"]) ?? from;
            var days = new List<DateTime> { from.Date };
            while (repeat != null && repeat(from.Date, days.Count * step) <= to.Date)
            {
                days.Add(repeat(from.Date, days.Count * step));
            }
            foreach (var day in days)
            {
                call.Store.Save("PractitionerWorkingTime", OnDay(time, day, id));
            }
            return Results.Ok();
        }

        /// <summary>
        /// Deletes the working times of the header's series (DeleteOption RepeatingWorkingTime…) or
        /// of the contract's employee at its clinic (…ForContract…), those from From to To for the
        /// options of a period; the header goes when none of its working times is left.
        /// </summary>
        private static IResult DeleteRepeating(Call call)
        {
            var request = call.Body as JsonObject ?? new JsonObject();
            var option = Enum.TryParse<DeleteOption>(Model.Text(request["DeleteOption"]), out var o) ? o : DeleteOption.RepeatingWorkingTime;
            var series = option is DeleteOption.RepeatingWorkingTime or DeleteOption.RepeatingWorkingTimeForPeriod;
            var period = option is DeleteOption.RepeatingWorkingTimeForPeriod or DeleteOption.ForContractForPeriod;
            var header = Model.Text(request["Header"]?["IdWorkingTimeHeader"]);
            var contract = request["Contract"] as JsonObject ?? new JsonObject();
            var (employee, clinic) = (Model.Text(contract["IdEmployee"]), Model.Text(contract["IdClinic"]));
            var (from, to) = (Model.Date(request["From"])?.Date, Model.Date(request["To"])?.Date);
            call.Store.Remove("PractitionerWorkingTime", time => (series ? header != null && Model.Equal(time["IdWorkingTimeHeader"], header)
                    : employee != null && clinic != null && Model.Equal(time["IdEmployee"], employee) && Model.Equal(time["IdClinic"], clinic))
                && (!period || (Model.Date(time["Date"])?.Date is DateTime date && date >= from && date <= to)));
            if (header != null && call.Store.Find("PractitionerWorkingTime", time => Model.Equal(time["IdWorkingTimeHeader"], header)).Count == 0)
            {
                call.Store.Remove("WorkingTimeHeader", stored => Model.Equal(stored["IdWorkingTimeHeader"], header));
            }
            return Results.Ok();
        }

        /// <summary>
        /// A new working time like the one given on another day, from its time of day for as long,
        /// under the repeat header given (or none).
        /// </summary>
        private static JsonObject OnDay(JsonObject time, DateTime day, JsonNode header)
        {
            var copy = time.DeepClone().AsObject();
            var timeFrom = Model.Date(time["TimeFrom"]) ?? day;
            copy["IdPractitionerWorkingTime"] = null;
            copy["IdWorkingTimeHeader"] = header?.DeepClone();
            copy["Date"] = day;
            copy["TimeFrom"] = day + timeFrom.TimeOfDay;
            copy["TimeTo"] = day + timeFrom.TimeOfDay + ((Model.Date(time["TimeTo"]) ?? timeFrom) - timeFrom);
            copy["EntryDate"] = DateTime.Now;
            copy["ModificationDate"] = DateTime.Now;
            return copy;
        }

        /// <summary>
        /// An employee's privileges at a clinic with their names attached: the privilege's (which
        /// the advanced mode matches), the practitioner's and the clinic's.
        /// </summary>
        private static IResult Privileges(Call call)
        {
            if (call.Model.Name != nameof(Api.EmployeePrivilege))
            {
                return null;
            }
            var held = call.Store.Find(call.Model.Name, Backend.Matching(call, list: true));
            foreach (var item in held)
            {
                var idClinic = Model.Text(item["IdClinic"]);
                item["PrivilegeName"] = call.Store.Find(nameof(Api.Privilege), privilege => Model.Equal(privilege["IdPrivilege"], Model.Text(item["IdPrivilege"]))).FirstOrDefault()?["Name"]?.DeepClone();
                item["PractitionerName"] = call.Store.Find(nameof(Api.Employee_Clinic), contract => Model.Equal(contract["IdEmployee"], Model.Text(item["IdEmployee"])) && Model.Equal(contract["IdClinic"], idClinic)).FirstOrDefault()?["PractitionerName"]?.DeepClone();
                item["ClinicName"] = call.Store.Find(nameof(Api.Clinic), clinic => Model.Equal(clinic["IdClinic"], idClinic)).FirstOrDefault()?["Name"]?.DeepClone();
            }
            return Backend.Json(new JsonArray(held.ToArray()));
        }

        /// <summary>The ids the parameters give, under their names.</summary>
        private static Dictionary<string, string> Given(Call call)
        {
            return call.Values.Where(pair => !string.IsNullOrEmpty(pair.Value)).ToDictionary(pair => char.ToUpper(pair.Key[0]) + pair.Key[1..], pair => pair.Value, StringComparer.OrdinalIgnoreCase);
        }

        private static JsonObject Stored(JsonStore store, string modelName, string key)
        {
            var model = Model.Of(modelName);
            return store.Find(modelName, item => Model.Equal(item[model.Key[0]], key)).LastOrDefault()
                ?? throw new KeyNotFoundException($"The stand-in holds no {modelName} {key}");
        }

        private static T As<T>(JsonObject item) => item.Deserialize<T>(JsonStore.Json);

        private static JsonObject Serialize(object value) => JsonSerializer.SerializeToNode(value, JsonStore.Json).AsObject();

        private static decimal Number(JsonNode value) => decimal.TryParse(Model.Text(value), System.Globalization.CultureInfo.InvariantCulture, out var number) ? number : 0;
    }
}
