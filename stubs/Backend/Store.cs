// Stand-in for the lab's server: the data it holds in memory, seeded from data.json beside it, and
// what it keeps while running (OTPs, orders, requests, devices).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    public class Store
    {
        /// <summary>
        /// The app's Relations enum, by value: FamilyRelation is the index, RelationDescription the name.
        /// </summary>
        public static readonly string[] Relations = { "Self", "Spouse", "Child", "Parent", "GrandParent", "Sibling", "Friend", "Relative", "Neighbour", "Colleague", "Others" };

        public List<Category> Categories { get; set; }
        public List<LabTest> Tests { get; set; }
        public List<JsonObject> Labs { get; set; }
        public List<PromoImage> Promos { get; set; }
        public List<Place> Places { get; set; }
        public List<Patient> Patients { get; set; }
        public List<Case> Cases { get; set; }
        public List<JsonObject> HealthTracks { get; set; }
        public List<Card> BlueCards { get; set; }
        public List<SavedAddress> Addresses { get; set; }
        public List<Rider> Riders { get; set; }
        public List<AppRelease> Apps { get; set; }
        public SlotPlan Slots { get; set; }

        public Dictionary<string, int> Otps { get; } = new Dictionary<string, int>();
        /// <summary>
        /// Every SMS or call the server "sent", in order, as written to the console.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();
        public List<Order> Orders { get; } = new List<Order>();
        public Dictionary<string, DeviceArgument> Devices { get; } = new Dictionary<string, DeviceArgument>();
        public List<JsonObject> MergeRequests { get; } = new List<JsonObject>();
        public List<JsonObject> ServiceRequests { get; } = new List<JsonObject>();
        public List<JsonObject> TestRequests { get; } = new List<JsonObject>();
        public List<JsonObject> TravelRequests { get; } = new List<JsonObject>();

        public static Store Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            return JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
        }

        public List<Patient> Family(string mobile)
        {
            return Patients.Where(p => !string.IsNullOrEmpty(mobile) && p.Mobile == mobile).ToList();
        }

        public Patient FindPatient(long id)
        {
            return Patients.FirstOrDefault(p => p.ID == id);
        }

        public LabTest FindTest(string code)
        {
            return Tests.FirstOrDefault(t => t.Code == code);
        }

        /// <summary>
        /// Issues a fresh OTP for the mobile, never the one it replaces (the old one stops
        /// counting), and "sends" it.
        /// </summary>
        public int IssueOtp(string mobile, string channel)
        {
            int otp;
            do
            {
                otp = Random.Shared.Next(1000, 10000);
            }
            while (Otps.TryGetValue(mobile, out int old) && old == otp);
            Otps[mobile] = otp;
            string message = $"{channel} to {mobile}: your i-Patients OTP is {otp}";
            Messages.Add(message);
            Console.WriteLine(message);
            return otp;
        }

        /// <summary>
        /// A patient in the app's PatientInfo shape, with the derived fields computed.
        /// </summary>
        public object Info(Patient p)
        {
            var cases = Cases.Where(c => c.PatientID == p.ID).ToList();
            int relation = int.TryParse(p.FamilyRelation, out int r) && r >= 0 && r < Relations.Length ? r : -1;
            return new
            {
                p.ID,
                p.FirstName,
                p.LastName,
                FullName = $"{p.FirstName} {p.LastName}",
                p.FHName,
                p.Sex,
                p.DateOfBirth,
                p.BloodGroup,
                p.MaritalStatus,
                p.MaritalStatusDescription,
                Phone = p.Mobile,
                p.Mobile,
                p.Email,
                AgeSex = $"{Age(p.DateOfBirth, DateTime.Today)}Y/{(p.Sex == 1 ? "M" : p.Sex == 2 ? "F" : "U")}",
                p.Location,
                UserID = p.Mobile,
                p.PatientNumber,
                p.FamilyID,
                p.FamilyRelation,
                RelationDescription = relation < 0 ? null : Relations[relation],
                LatestCaseDate = cases.Count == 0 ? DateTime.MinValue : cases.Max(c => c.RegistrationDate),
                CaseCount = cases.Count,
                IsToMergePatients = MergePartners(p.ID)
            };
        }

        /// <summary>
        /// The other patients of the merge requests that take this one in (as the record kept or
        /// as one merged into it): not empty while a merge of the patient is in process.
        /// </summary>
        public List<long> MergePartners(long id)
        {
            var partners = new List<long>();
            foreach (var m in MergeRequests)
            {
                var ids = $"{m["PatientId"]},{m["ToMerged"]}".Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(s => long.TryParse(s, out long x) ? x : 0).ToList();
                if (ids.Contains(id))
                {
                    partners.AddRange(ids.Where(x => x != id));
                }
            }
            return partners;
        }

        public static int Age(DateTime birth, DateTime on)
        {
            int age = on.Year - birth.Year;
            return birth.Date > on.AddYears(-age) ? age - 1 : age;
        }

        /// <summary>
        /// A test in the app's Test shape: categories and included tests expanded to look-ups.
        /// </summary>
        public object TestInfo(LabTest t)
        {
            var included = (t.IncludedTests ?? new List<string>()).Select(FindTest).Where(i => i != null).ToList();
            return new
            {
                t.ID,
                t.Code,
                t.Name,
                t.Description,
                Categories = (t.Categories ?? new List<int>()).Select(id => Categories.FirstOrDefault(c => c.ID == id)).Where(c => c != null).ToList(),
                Type = included.Count > 0 ? 2 : 0,
                t.Synonyms,
                TypeTranslation = included.Count > 0 ? "Profile" : "Single Test",
                t.Rate,
                t.Specimen,
                t.ReportDays,
                t.Gender,
                GenderTranslation = t.Gender == 1 ? "Male" : t.Gender == 2 ? "Female" : "Both",
                IncludedTests = included.Select(i => new Category(i.ID, i.Code, i.Name, i.Description)).ToList(),
                HasChilds = included.Count > 0,
                Count = included.Count,
                t.IsFasting
            };
        }

        /// <summary>
        /// The home-sampling slots open on a date: none before today, only later ones today.
        /// </summary>
        public List<(int Id, TimeSpan Time)> SlotsOn(DateTime date)
        {
            var slots = new List<(int, TimeSpan)>();
            var now = DateTime.Now;
            if (date.Date < now.Date)
            {
                return slots;
            }
            var first = TimeSpan.Parse(Slots.First, CultureInfo.InvariantCulture);
            var last = TimeSpan.Parse(Slots.Last, CultureInfo.InvariantCulture);
            int id = 1;
            for (var time = first; time <= last; time = time.Add(TimeSpan.FromMinutes(Slots.Minutes)), id++)
            {
                if (date.Date > now.Date || time > now.TimeOfDay)
                {
                    slots.Add((id, time));
                }
            }
            return slots;
        }

        public static double Distance(double lat1, double lng1, double lat2, double lng2)
        {
            double rad = Math.PI / 180;
            double a = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2)
                + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lng2 - lng1) * rad / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }

    public record Category(int ID, string Code, string Name, string Description);

    public record LabTest(int ID, string Code, string Name, string Description, string Synonyms, decimal Rate, bool IsFasting,
        string Specimen, string ReportDays, int Gender, List<int> Categories, List<string> IncludedTests);

    public record PromoImage(string FileName);

    public record Place(string Id, string Name, string Address, double Latitude, double Longitude);

    public class Patient
    {
        public long ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FHName { get; set; }
        public byte Sex { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string BloodGroup { get; set; }
        public byte MaritalStatus { get; set; }
        public string MaritalStatusDescription { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Location { get; set; }
        public string PatientNumber { get; set; }
        public long? FamilyID { get; set; }
        public string FamilyRelation { get; set; }
    }

    public record Case(long ID, long PatientID, string CaseNumber, DateTime RegistrationDate, decimal Dues, List<CaseTest> Tests);

    public record CaseTest(string Code, string Status);

    public record Card(string Mobile, string CardNumber, string CardHolder, DateTime ExpiryDate, decimal TotalPoints, decimal RedeemPoints);

    public record SavedAddress(int Id, string Mobile, string Address, double Latitude, double Longitude);

    public record Rider(int Id, string FirstName, string LastName, string Phone);

    public record AppRelease(string Os, string Version, string Build, string DownloadUrl, bool RequiredToUpdate);

    public record SlotPlan(string First, string Last, int Minutes);

    public class Order
    {
        public int Id { get; set; }
        public string Uuid { get; set; }
        public string Number { get; set; }
        public string State { get; set; }
        public DateTime Pickup { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Patient Patient { get; set; }
        public SavedAddress Address { get; set; }
        public List<int> TestCodes { get; set; }
        public decimal Value { get; set; }
        public string AttachmentName { get; set; }
        public Rider Rider { get; set; }
    }
}
