// Stand-in for the lab's server: the minimal API that answers the app's web calls
// (src/Services/Web/WebServices.cs). Every reply is computed from the request and the Store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class BackendApp
    {
        /// <summary>
        /// Builds the server. Without --urls it listens on http://127.0.0.1:5080; --urls
        /// http://127.0.0.1:0 picks a free port (read it from app.Urls after StartAsync).
        /// --data PATH seeds from another file than data.json beside the assembly.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(BackendApp).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            string dataFile = builder.Configuration["data"]
                ?? Path.Combine(Path.GetDirectoryName(typeof(BackendApp).Assembly.Location), "data.json");
            var store = Store.Load(dataFile);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            MapPatients(app, store);
            MapCatalogue(app, store);
            MapOrders(app, store);
            MapPlaces(app, store);
            return app;
        }

        private static void MapPatients(WebApplication app, Store store)
        {
            app.MapGet("/api/app/info", (string os) =>
            {
                var a = store.Apps.FirstOrDefault(x => string.Equals(x.Os, os, StringComparison.OrdinalIgnoreCase));
                return a == null ? Results.NotFound() : Results.Ok(new { os = a.Os, version = a.Version, build = a.Build, downloadUrl = a.DownloadUrl, isRequiredToUpdate = a.RequiredToUpdate });
            });
            app.MapPost("/api/device/register", (DeviceArgument a) =>
            {
                lock (store)
                {
                    if (Blank(a.TokenNumber) || store.Family(a.MobileNo).Count == 0)
                    {
                        return false;
                    }
                    store.Devices[a.TokenNumber] = a;
                    return true;
                }
            });
            app.MapPost("/api/device/remove", (DeviceArgument a) =>
            {
                lock (store)
                {
                    return !Blank(a.TokenNumber) && store.Devices.Remove(a.TokenNumber);
                }
            });
            app.MapPost("/api/patient/login", (DeviceArgument a) =>
            {
                lock (store)
                {
                    var family = store.Family(a.MobileNo);
                    int code = family.Count > 0 && !a.IsLogin ? store.IssueOtp(a.MobileNo, "SMS") + 9999 : 0;
                    return new
                    {
                        AuthenticationCode = code,
                        AuthenticationError = family.Count == 0 ? "Mobile number is not registered." : null,
                        RequiredSignUp = family.Count == 0,
                        RequiredSelf = family.Count > 0 && family.All(p => p.FamilyRelation != "0"),
                        IsSelfAvailble = family.Any(p => p.FamilyID == 0),
                        Patients = family.Select(store.Info).ToList()
                    };
                }
            });
            app.MapPost("/api/patient/otp", (DeviceArgument a, bool? call) =>
            {
                lock (store)
                {
                    if (store.Family(a.MobileNo).Count == 0)
                    {
                        return Results.NotFound();
                    }
                    return Results.Ok(new { Code = store.IssueOtp(a.MobileNo, call == true ? "Call" : "SMS") + 9999 });
                }
            });
            app.MapPost("/api/patient/signup", (Patient p) =>
            {
                lock (store)
                {
                    if (Blank(p.FirstName) || Blank(p.LastName) || Blank(p.Mobile))
                    {
                        return Results.BadRequest("First name, last name and mobile are required.");
                    }
                    var family = store.Family(p.Mobile);
                    p.ID = store.Patients.Max(x => x.ID) + 1;
                    p.PatientNumber = $"PN-{p.ID}";
                    p.FamilyRelation = family.Count == 0 ? "0" : "10";
                    p.FamilyID = family.Count == 0 ? p.ID : family.FirstOrDefault(f => f.FamilyRelation == "0")?.ID ?? family[0].FamilyID;
                    p.Sex = p.Sex >= 1 && p.Sex <= 3 ? p.Sex : (byte)3;
                    if (p.MaritalStatus == 0)
                    {
                        p.MaritalStatus = 1;
                        p.MaritalStatusDescription = "Not Specified";
                    }
                    store.Patients.Add(p);
                    return Results.Ok(store.Info(p));
                }
            });
            app.MapPost("/api/patient/relation", (PatientArgument a) =>
            {
                lock (store)
                {
                    var p = store.FindPatient(a.ID);
                    if (p == null || !int.TryParse(a.FamilyRelation, out int relation) || relation < 0 || relation >= Store.Relations.Length)
                    {
                        return false;
                    }
                    var others = store.Family(p.Mobile).Where(f => f.ID != p.ID).ToList();
                    if (relation == 0)
                    {
                        // One Self per family; the family then hangs on it.
                        if (others.Any(f => f.FamilyRelation == "0"))
                        {
                            return false;
                        }
                        p.FamilyID = a.FamilyID ?? p.ID;
                        others.ForEach(f => f.FamilyID = p.FamilyID);
                    }
                    p.FamilyRelation = relation.ToString(CultureInfo.InvariantCulture);
                    return true;
                }
            });
            app.MapPost("/api/patient/merge", (JsonObject m) =>
            {
                lock (store)
                {
                    var target = store.FindPatient(Long(m["PatientId"]));
                    var ids = (Text(m["ToMerged"]) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                        .Select(s => long.TryParse(s, out long id) ? id : 0).ToList();
                    if (target == null || ids.Count == 0 || ids.Any(id => id == target.ID || store.FindPatient(id)?.Mobile != target.Mobile))
                    {
                        return Results.BadRequest("Patients to merge must be other patients of the same mobile.");
                    }
                    m["RequestId"] = store.MergeRequests.Count + 1;
                    m["PatientName"] = $"{target.FirstName} {target.LastName}";
                    store.MergeRequests.Add(m);
                    return Results.Ok(m);
                }
            });
            app.MapPost("/api/patient/reports", (PatientArgument a, HttpRequest request) =>
            {
                lock (store)
                {
                    var p = store.FindPatient(a.ID);
                    if (p == null)
                    {
                        return Results.NotFound();
                    }
                    string root = $"{request.Scheme}://{request.Host}/";
                    var cases = store.Cases.Where(c => c.PatientID == p.ID).OrderByDescending(c => c.RegistrationDate).Select(c => CaseInfo(store, c, root)).ToList();
                    return Results.Ok(new { p.FirstName, Cases = cases });
                }
            });
            app.MapGet("/api/reports/{id}", (long id, string test) =>
            {
                lock (store)
                {
                    var c = store.Cases.FirstOrDefault(x => x.ID == id);
                    if (c == null)
                    {
                        return Results.NotFound();
                    }
                    var p = store.FindPatient(c.PatientID);
                    var lines = new List<string>
                    {
                        $"Patient: {p.FirstName} {p.LastName} ({p.PatientNumber})",
                        $"Case: {c.CaseNumber}",
                        FormattableString.Invariant($"Registered: {c.RegistrationDate:dd MMM yyyy HH:mm}"),
                        ""
                    };
                    if (test == "invoice")
                    {
                        decimal total = c.Tests.Sum(t => store.FindTest(t.Code)?.Rate ?? 0);
                        lines.AddRange(c.Tests.Select(t => $"{store.FindTest(t.Code)?.Name ?? t.Code}: {store.FindTest(t.Code)?.Rate ?? 0:0} PKR"));
                        lines.AddRange(new[] { $"Total: {total:0} PKR", $"Paid: {total - c.Dues:0} PKR", $"Due: {c.Dues:0} PKR" });
                        return Results.File(Documents.Pdf("Invoice", lines), "application/pdf");
                    }
                    var tests = c.Tests.Where(t => test == null || t.Code == test).ToList();
                    if (tests.Count == 0)
                    {
                        return Results.NotFound();
                    }
                    if (test == null && CaseStatus(c) != null)
                    {
                        return Results.Conflict(CaseStatus(c));
                    }
                    lines.AddRange(tests.Select(t => $"{store.FindTest(t.Code)?.Name ?? t.Code}: {t.Status}"));
                    return Results.File(Documents.Pdf("Laboratory Report", lines), "application/pdf");
                }
            });
            app.MapGet("/api/patient/health", (string patient, string type) =>
            {
                lock (store)
                {
                    long id = 0;
                    if (!Blank(patient) && (!long.TryParse(patient, out id) || store.FindPatient(id) == null))
                    {
                        return Results.NotFound();
                    }
                    if (!Blank(type) && !new[] { "Sugar", "BP", "Weight", "Medicine" }.Contains(type))
                    {
                        return Results.BadRequest("Unknown health type.");
                    }
                    List<JsonObject> Track(string kind)
                    {
                        if (!Blank(type) && type != kind)
                        {
                            return null;
                        }
                        return store.HealthTracks.Where(h => Text(h["Type"]) == kind && id != 0 && Long(h["PatientID"]) == id).Select(h =>
                        {
                            var o = (JsonObject)h.DeepClone();
                            o.Remove("Type");
                            o["TrackID"] = store.HealthTracks.IndexOf(h) + 1;
                            return o;
                        }).ToList();
                    }
                    return Results.Ok(new { TrackSugar = Track("Sugar"), TrackBP = Track("BP"), TrackWeight = Track("Weight"), TrackMedicines = Track("Medicine") });
                }
            });
            app.MapPost("/api/card", (DeviceArgument a) =>
            {
                var c = store.BlueCards.FirstOrDefault(x => !Blank(a.MobileNo) && x.Mobile == a.MobileNo);
                return c == null ? Results.NotFound() : Results.Ok(new
                {
                    cardNumber = c.CardNumber,
                    cardHolder = c.CardHolder,
                    expiryDate = c.ExpiryDate,
                    totalPoints = c.TotalPoints,
                    redeemPoints = c.RedeemPoints,
                    pointsBalance = c.TotalPoints - c.RedeemPoints,
                    status = c.ExpiryDate >= DateTime.Today
                });
            });
        }

        private static void MapCatalogue(WebApplication app, Store store)
        {
            app.MapGet("/api/promos", (HttpRequest request) =>
                store.Promos.Select(p => new { p.FileName, Url = $"{request.Scheme}://{request.Host}/api/promos/{Uri.EscapeDataString(p.FileName)}" }).ToList());
            app.MapGet("/api/tests", () => store.Tests.Select(store.TestInfo).ToList());
            app.MapGet("/api/locations", () => store.Labs.Where(l => l["Status"]?.GetValue<bool>() != false).ToList());
        }

        private static void MapOrders(WebApplication app, Store store)
        {
            app.MapGet("/api/orders/timeslots", (string date) =>
            {
                if (!DateTime.TryParseExact(date, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                {
                    return Results.BadRequest("date must be MM-dd-yyyy.");
                }
                return Results.Ok(store.SlotsOn(day).Select(s => new { s.Id, Time = s.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) }).ToList());
            });
            app.MapGet("/api/orders/addresses", (string mobile) =>
            {
                lock (store)
                {
                    return store.Addresses.Where(a => !Blank(mobile) && a.Mobile == mobile)
                        .Select(a => new { id = a.Id, address = a.Address, latitude = a.Latitude, longitude = a.Longitude }).ToList();
                }
            });
            app.MapPost("/api/orders", (OrderArgument a) =>
            {
                lock (store)
                {
                    var o = a.Order;
                    var patient = o?.Patient == null ? null : store.FindPatient(o.Patient.NexusId);
                    if (patient == null)
                    {
                        return Results.BadRequest("Unknown patient.");
                    }
                    if (!DateTime.TryParseExact(o.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    {
                        return Results.BadRequest("date must be yyyy-MM-dd.");
                    }
                    var slot = store.SlotsOn(day).FirstOrDefault(s => s.Id == o.TimeSlot);
                    if (slot.Id == 0)
                    {
                        return Results.BadRequest("The time slot is not open on that date.");
                    }
                    var tests = (o.TestCodes ?? new List<int>()).Select(code => store.FindTest(code.ToString(CultureInfo.InvariantCulture))).ToList();
                    if (tests.Any(t => t == null))
                    {
                        return Results.BadRequest("Unknown test code.");
                    }
                    var mine = store.Addresses.Where(x => x.Mobile == patient.Mobile).ToList();
                    var address = o.CustomerAddressId != null
                        ? mine.FirstOrDefault(x => x.Id == o.CustomerAddressId)
                        : mine.FirstOrDefault(x => string.Equals(x.Address, o.NewAddress?.Address?.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (address == null && o.CustomerAddressId == null && !Blank(o.NewAddress?.Address))
                    {
                        address = new SavedAddress(store.Addresses.Select(x => x.Id).DefaultIfEmpty().Max() + 1, patient.Mobile,
                            o.NewAddress.Address.Trim(), o.NewAddress.Latitude, o.NewAddress.Longitude);
                        store.Addresses.Add(address);
                    }
                    if (address == null)
                    {
                        return Results.BadRequest("Unknown or missing address.");
                    }
                    var now = DateTime.Now;
                    var order = new Order
                    {
                        Id = store.Orders.Count + 1,
                        Uuid = Guid.NewGuid().ToString(),
                        State = "scheduled",
                        Pickup = day.Date + slot.Time,
                        Created = now,
                        Modified = now,
                        Patient = patient,
                        Address = address,
                        TestCodes = o.TestCodes ?? new List<int>(),
                        Value = tests.Sum(t => t.Rate),
                        AttachmentName = a.IsAttachemtAvailble ? a.AttachementName : null
                    };
                    order.Number = FormattableString.Invariant($"HS-{day:yyMMdd}-{order.Id:D4}");
                    store.Orders.Add(order);
                    Console.WriteLine(FormattableString.Invariant($"Order {order.Number} for {patient.FirstName} {patient.LastName}: pickup {order.Pickup:yyyy-MM-dd HH:mm} at {address.Address}"));
                    return Results.Ok(OrderInfo(order));
                }
            });
            app.MapGet("/api/orders/{uuid}", (string uuid) =>
            {
                lock (store)
                {
                    var o = store.Orders.FirstOrDefault(x => x.Uuid == uuid);
                    return o == null ? Results.NotFound() : Results.Ok(OrderInfo(o, true));
                }
            });
            app.MapPost("/api/requests/service", (JsonObject r) =>
            {
                lock (store)
                {
                    long template = Long(r["Template"]);
                    if (Blank(Text(r["MobileNo"])) || template < 2 || template > 7)
                    {
                        return false;
                    }
                    store.ServiceRequests.Add(r);
                    Console.WriteLine($"Service request (template {template}) from {Text(r["MobileNo"])} at {Text(r["Address"])}");
                    return true;
                }
            });
            app.MapPost("/api/requests/test", (JsonObject r) =>
            {
                lock (store)
                {
                    var tests = r["Tests"] as JsonArray;
                    if (Blank(Text(r["MobileNo"])) || tests == null || tests.Count == 0 || tests.Any(t => store.FindTest(Text(t?["Code"])) == null))
                    {
                        return false;
                    }
                    store.TestRequests.Add(r);
                    return true;
                }
            });
            app.MapPost("/api/requests/travel", (JsonObject r) =>
            {
                lock (store)
                {
                    if (store.FindPatient(Long(r["PatientId"])) == null || new[] { "PassportNumber", "FlightNumber", "CountryName" }.Any(k => Blank(Text(r[k]))))
                    {
                        return Results.BadRequest("Patient, passport, flight and country are required.");
                    }
                    r["Id"] = store.TravelRequests.Count + 1;
                    store.TravelRequests.Add(r);
                    return Results.Ok(r);
                }
            });
        }

        /// <summary>
        /// Google's Places Autocomplete, Place Details and reverse Geocoding shapes, over data.json's places.
        /// </summary>
        private static void MapPlaces(WebApplication app, Store store)
        {
            app.MapGet("/api/maps/autocomplete", (string input) =>
            {
                // Matches any place whose name or address contains the input, anywhere in the
                // text, and returns every match, while Google predicts over its own place data and
                // returns at most five predictions.
                var found = Blank(input) ? new List<object>() : store.Places
                    .Where(p => p.Name.Contains(input.Trim(), StringComparison.OrdinalIgnoreCase) || p.Address.Contains(input.Trim(), StringComparison.OrdinalIgnoreCase))
                    .Select(p => (object)new { description = $"{p.Name}, {p.Address}", place_id = p.Id, structured_formatting = new { main_text = p.Name, secondary_text = p.Address } })
                    .ToList();
                return new { status = Blank(input) ? "INVALID_REQUEST" : found.Count > 0 ? "OK" : "ZERO_RESULTS", predictions = found };
            });
            app.MapGet("/api/maps/details", (string place_id) =>
            {
                // Gives only place_id, name, formatted_address and geometry, while Google's Place
                // Details result carries many more fields.
                var p = store.Places.FirstOrDefault(x => x.Id == place_id);
                return p == null
                    ? Results.Ok(new { status = "NOT_FOUND" })
                    : Results.Ok(new { status = "OK", result = new { place_id = p.Id, name = p.Name, formatted_address = p.Address, geometry = Geometry(p) } });
            });
            app.MapGet("/api/maps/geocode", (string latlng) =>
            {
                var parts = (latlng ?? "").Split(',');
                if (parts.Length != 2
                    || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
                {
                    return new { status = "INVALID_REQUEST", results = new List<object>() };
                }
                // Returns the one nearest place from data.json however far away it is, while
                // Google's reverse geocoding returns the addresses found at the given point.
                var p = store.Places.OrderBy(x => Store.Distance(lat, lng, x.Latitude, x.Longitude)).First();
                return new { status = "OK", results = new List<object> { new { formatted_address = $"{p.Name}, {p.Address}", place_id = p.Id, geometry = Geometry(p) } } };
            });
        }

        private static object Geometry(Place p)
        {
            return new { location = new { lat = p.Latitude, lng = p.Longitude } };
        }

        /// <summary>
        /// Null when the case's full report can be had, else why not.
        /// </summary>
        private static string CaseStatus(Case c)
        {
            int pending = c.Tests.Count(t => t.Status != "Final");
            return c.Dues > 0 ? $"Dues of {c.Dues:0} PKR are not cleared."
                : pending > 0 ? $"Reports are not ready yet: {pending} test(s) in process." : null;
        }

        private static object CaseInfo(Store store, Case c, string root)
        {
            string report = $"{root}api/reports/{c.ID}";
            var details = c.Tests.Select(t => new
            {
                CaseID = c.ID,
                TestName = store.FindTest(t.Code)?.Name ?? t.Code,
                TestStatusDescription = t.Status,
                URL = $"{report}?test={t.Code}"
            }).ToList();
            details.Add(new { CaseID = c.ID, TestName = "Invoice", TestStatusDescription = c.Dues > 0 ? $"Due {c.Dues:0} PKR" : "Paid", URL = $"{report}?test=invoice" });
            return new { c.ID, c.CaseNumber, c.RegistrationDate, URL = CaseStatus(c) == null ? report : "", URLStatus = CaseStatus(c), CaseDetails = details };
        }

        /// <summary>
        /// An order in the fleet service's snake_case shape: OrderResponse in the app when placed
        /// (customer_address is the address id), TrackOrder when tracked (the address itself).
        /// </summary>
        private static object OrderInfo(Order o, bool tracked = false)
        {
            string lat = o.Address.Latitude.ToString(CultureInfo.InvariantCulture);
            string lng = o.Address.Longitude.ToString(CultureInfo.InvariantCulture);
            return new
            {
                id = o.Id,
                uuid = o.Uuid,
                number = o.Number,
                state = o.State,
                pickup = o.Pickup,
                created = o.Created,
                modified = o.Modified,
                address = o.Address.Address,
                latitude = lat,
                longitude = lng,
                value = o.Value.ToString("0", CultureInfo.InvariantCulture),
                customer_address = tracked
                    ? new { id = o.Address.Id, nexus_id = o.Patient.ID, address = o.Address.Address, latitude = lat, longitude = lng, created = o.Created, modified = o.Modified }
                    : (object)o.Address.Id,
                patient = new { id = o.Patient.ID, first_name = o.Patient.FirstName, last_name = o.Patient.LastName, phone = o.Patient.Mobile, gender = (int)o.Patient.Sex, is_active = true },
                assigned_rider = o.Rider == null ? null : new { id = o.Rider.Id, first_name = o.Rider.FirstName, last_name = o.Rider.LastName, phone = o.Rider.Phone }
            };
        }

        private static bool Blank(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        private static string Text(JsonNode node)
        {
            return node == null ? null : node.GetValueKind() == System.Text.Json.JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }

        private static long Long(JsonNode node)
        {
            return long.TryParse(Text(node), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : 0;
        }
    }

    public record DeviceArgument(string MobileNo, string DeviceID, string TokenNumber, long PatientID, bool IsLogin, string Platform);

    public record PatientArgument(long ID, long? FamilyID, string FamilyRelation);

    public record OrderArgument(OrderBody Order, bool IsAttachemtAvailble, byte[] Attachment, string AttachementName);

    public record OrderBody(
        [property: JsonPropertyName("date")] string Date,
        [property: JsonPropertyName("nexus_customer_address")] OrderAddress NewAddress,
        [property: JsonPropertyName("nexus_patient")] OrderPatient Patient,
        [property: JsonPropertyName("test_codes")] List<int> TestCodes,
        [property: JsonPropertyName("time_slot")] int TimeSlot,
        [property: JsonPropertyName("customer_address_id")] int? CustomerAddressId);

    public record OrderPatient([property: JsonPropertyName("nexus_id")] long NexusId);

    public record OrderAddress(
        [property: JsonPropertyName("address")] string Address,
        [property: JsonPropertyName("latitude")] double Latitude,
        [property: JsonPropertyName("longitude")] double Longitude);
}
