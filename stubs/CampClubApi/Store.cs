// Stand-in for the club's mobile API server (not the real service): the club's data, kept in memory from seed.json.
using DirectionsApi;
using MelbeNor.Helpers;
using MelbeNor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CampClubApi
{
    class SeedCampground : Campground
    {
        public string Street1 { get; set; }
        public string Zipcode { get; set; }
        public string AmenityIds { get; set; }
        public int JoinedDaysAgo { get; set; }
    }

    class SeedMember : Member
    {
        public int IdNumber { get; set; }
        public string MagstripId { get; set; }
    }

    class AccountUpdate : MemberAccountUpdate
    {
        public int IdNumber { get; set; }
    }

    class Login
    {
        public int LoginId, IdNumber, Failed;
        public string Email, GUID, Salt, Hash;
    }

    class UserItem
    {
        public int Id, LoginId, IdNumber;
        public DateTime Date;
        public string Text;
    }

    class Store
    {
        public List<Country> Countries;
        public List<State> States;
        public List<Amenity> Amenities;
        public List<string> MembershipTypes;
        public List<SeedCampground> Campgrounds;
        public List<SeedMember> Members;
        public List<Login> Logins;
        public Dictionary<int, List<MemberOrder>> Orders;
        public Dictionary<int, List<Commission>> Commissions;
        public List<AccountUpdate> AccountUpdates;
        public List<UserItem> Favorites, Visited, Notes;
        public List<Testimonial> Testimonials;
        public Dictionary<int, List<DirectoryUpdate>> Updates;
        public List<BannerAd> BannerAds;
        public List<TripRoute> TripRoutes;

        const int MaxAttempts = 5;
        const string PasswordRule = @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[$!%*?&@]).{8,}$";
        static readonly Crypto crypto = new Crypto(1, 2, 4096, 32);
        int lastId = 1000;

        public static Store Load(string path)
        {
            var s = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
            foreach (var state in s.States)
            {
                state.Country = s.Countries.First(x => x.Id == state.CountryId).Name;
            }
            foreach (var c in s.Campgrounds)
            {
                foreach (var p in c.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(c) == null))
                {
                    p.SetValue(c, "");
                }
                var state = s.FindState(c.StateId);
                var country = s.Countries.First(x => x.Id == state.CountryId);
                c.Account = c.IdNumber.ToString();
                c.Status = "Active";
                (c.State, c.Abrv, c.CountryId, c.Country) = (state.Name, state.Abrv, country.Id, country.Name);
                c.Coordinates = c.Latitude + "," + c.Longitude;
                c.JoinDate = DateTime.Today.AddDays(-c.JoinedDaysAgo);
                c.URL = "https://www.campclub.example/campgrounds/" + c.IdNumber;
                (c.EmailVisible, c.WebsiteVisible, c.FacebookVisible) = (c.Email != "", c.Website != "", c.Facebook != "");
                (c.RentalsVisible, c.TentsVisible, c.DescriptionVisible) = (c.Rentals != "", c.Tents != "", c.Description != "");
                (c.AreaAttractionsVisible, c.ParkEventsVisible) = (c.AreaAttractions != "", c.ParkEvents != "");
                foreach (var phone in new[] { c.Local1 ??= new PhoneNumber(), c.Local2 ??= new PhoneNumber(), c.TollFree ??= new PhoneNumber() })
                {
                    (phone.IdNumber, phone.PhoneType, phone.Number) = (c.IdNumber, phone.PhoneType ?? "", phone.Number ?? "");
                }
                c.Amenities = c.AmenityIds.Split(',').Select(id => s.Amenities.First(a => a.AmenityId == int.Parse(id))).ToList();
                c.Addresses = new List<Address> { new Address { AddressId = c.IdNumber, IdNumber = c.IdNumber, AddressType = "Physical", Status = "Active",
                    Street1 = c.Street1, Street2 = "", City = c.City, State = state, Abrv = state.Abrv, Country = country, Zipcode = c.Zipcode, StartDate = c.JoinDate } };
                c.BuildDisplayAddress();
            }
            foreach (var m in s.Members)
            {
                var a = m.Address;
                a.State = s.FindState(a.State.Id);
                (a.IdNumber, a.AddressType, a.Status, a.Abrv, a.ShipTo, a.Mailings) = (m.IdNumber, "Mailing", "Active", a.State.Abrv, true, true);
                a.Country = s.Countries.First(x => x.Id == a.State.CountryId);
            }
            return s;
        }

        #region Lookups

        int NextId() => ++lastId;

        State FindState(int id) => States.First(x => x.Id == id);

        SeedCampground FindCampground(int id) => Campgrounds.FirstOrDefault(x => x.IdNumber == id);

        static UserItem Find(List<UserItem> items, int loginId, int idNumber) => items.FirstOrDefault(x => loginId != 0 && x.LoginId == loginId && x.IdNumber == idNumber);

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static string Date(DateTime date) => date.ToString("M/d/yyyy", CultureInfo.InvariantCulture);

        static string Miles(double miles) => miles.ToString("0.0", CultureInfo.InvariantCulture) + " mi";

        static string Photo(Campground c) => c.Photos.Count > 0 ? c.Photos[0] : "circle_logo.png";

        static bool Recent(Campground c) => c.JoinDate >= DateTime.Today.AddMonths(-6);

        static (double Lat, double Lng) Position(Campground c) => (double.Parse(c.Latitude, CultureInfo.InvariantCulture), double.Parse(c.Longitude, CultureInfo.InvariantCulture));

        static double Haversine((double Lat, double Lng) a, (double Lat, double Lng) b)
        {
            double r = Math.PI / 180, dLat = (b.Lat - a.Lat) * r, dLng = (b.Lng - a.Lng) * r;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Lat * r) * Math.Cos(b.Lat * r) * Math.Pow(Math.Sin(dLng / 2), 2);
            return 2 * 3958.8 * Math.Asin(Math.Sqrt(h));
        }

        #endregion

        #region Lists

        StateCampground Row(SeedCampground c, int loginId, string badge) => new StateCampground
        {
            IdNumber = c.IdNumber, Campground = c.Name, Location = c.City + ", " + c.Abrv, RegRates = c.RegRates, PARates = c.PARates, Photo = Photo(c),
            Latitude = c.Latitude, Longitude = c.Longitude, ListBadgeText = badge, City = c.City, State = c.State, Zipcode = c.Zipcode,
            StateId = c.StateId, CountryId = c.CountryId, AmenityIds = c.AmenityIds.Split(',').ToList(),
            IsFavorite = Find(Favorites, loginId, c.IdNumber) != null, IsVisited = Find(Visited, loginId, c.IdNumber) != null, HasNotes = Find(Notes, loginId, c.IdNumber) != null
        };

        IEnumerable<StateCampground> Rows(Func<SeedCampground, bool> filter, int loginId) =>
            Campgrounds.Where(filter).OrderBy(c => c.Name).Select(c => Row(c, loginId, Recent(c) ? "NEW" : ""));

        public IEnumerable<Country> CountriesWithCampgrounds() => Countries.Where(x => Campgrounds.Any(c => c.CountryId == x.Id));

        public IEnumerable<State> StatesWithCampgrounds(int countryId) =>
            States.Where(x => (countryId == 0 || x.CountryId == countryId) && Campgrounds.Any(c => c.StateId == x.Id));

        public IEnumerable<StateCampground> InState(int stateId, int loginId) => Rows(c => c.StateId == stateId, loginId);

        public IEnumerable<StateCampground> Search(string text, int loginId) =>
            Rows(c => new[] { c.Name, c.City, c.State, c.Zipcode }.Any(x => x.Contains((text ?? "").Trim(), StringComparison.OrdinalIgnoreCase)), loginId);

        public IEnumerable<StateCampground> AmenitySearch(int countryId, int stateId, string amenityIds, bool exactMatch, int loginId)
        {
            var wanted = (amenityIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return Rows(c => c.CountryId == countryId && (stateId == 0 || c.StateId == stateId)
                && (exactMatch ? wanted.All(c.AmenityIds.Split(',').Contains) : wanted.Any(c.AmenityIds.Split(',').Contains)), loginId);
        }

        public IEnumerable<StateCampground> Nearby(double latitude, double longitude, int loginId) =>
            Campgrounds.Select(c => (c, miles: Haversine((latitude, longitude), Position(c)))).Where(x => x.miles <= 150)
                .OrderBy(x => x.miles).Select(x => Row(x.c, loginId, Miles(x.miles)));

        public IEnumerable<StateCampground> NewCampgrounds(int loginId) =>
            Campgrounds.Where(Recent).OrderByDescending(c => c.JoinDate).Select(c => Row(c, loginId, "Joined on " + Date(c.JoinDate)));

        public IEnumerable<JObject> Listings(string kind, int loginId) =>
            Campgrounds.Where(c => (kind == "Tents" ? c.Tents : c.Rentals) != "").OrderBy(c => c.Name).Select(c =>
            {
                var o = JObject.FromObject(Row(c, loginId, ""));
                (o["Country"], o["Abrv"], o[kind]) = (c.Country, c.Abrv, kind == "Tents" ? c.Tents : c.Rentals);
                return o;
            });

        public IEnumerable<StateCampground> AlongRoute(string overviewPolyline, int distanceRadius, int loginId)
        {
            var path = Polyline.Decode(overviewPolyline ?? "");
            if (path.Count == 1)
            {
                path.Add(path[0]);
            }
            var found = new List<(SeedCampground c, double miles, double along)>();
            foreach (var c in Campgrounds)
            {
                var (lat, lng) = Position(c);
                double k = Math.Cos(lat * Math.PI / 180) * 69.09, best = double.MaxValue, along = 0, run = 0;
                for (int i = 0; i + 1 < path.Count; i++)
                {
                    double ax = (path[i].Lng - lng) * k, ay = (path[i].Lat - lat) * 69.09;
                    double dx = (path[i + 1].Lng - lng) * k - ax, dy = (path[i + 1].Lat - lat) * 69.09 - ay, length = Math.Sqrt(dx * dx + dy * dy);
                    double t = length == 0 ? 0 : Math.Clamp(-(ax * dx + ay * dy) / (length * length), 0, 1);
                    double miles = Math.Sqrt(Math.Pow(ax + t * dx, 2) + Math.Pow(ay + t * dy, 2));
                    if (miles < best)
                    {
                        (best, along) = (miles, run + t * length);
                    }
                    run += length;
                }
                if (best <= distanceRadius)
                {
                    found.Add((c, best, along));
                }
            }
            return found.OrderBy(x => x.along).Select(x => Row(x.c, loginId, Miles(x.miles)));
        }

        #endregion

        #region Campground

        public Campground Details(int idNumber, int loginId)
        {
            var c = FindCampground(idNumber);
            if (c == null)
            {
                return new Campground();
            }
            var favorite = Find(Favorites, loginId, idNumber);
            (c.IsFavorited, c.FavoriteId) = (favorite != null, favorite?.Id ?? 0);
            c.TestimonialCount = Testimonials.Count(t => t.IdNumber == idNumber);
            c.UpdatesCount = Updates.TryGetValue(idNumber, out var updates) ? updates.Count : 0;
            return c;
        }

        public IEnumerable<Testimonial> TestimonialsFor(int idNumber) => Testimonials.Where(t => t.IdNumber == idNumber).Reverse();

        public bool SaveTestimonial(int idNumber, string firstName, string lastName, string comment)
        {
            if (FindCampground(idNumber) == null || new[] { firstName, lastName, comment }.Any(string.IsNullOrWhiteSpace))
            {
                return false;
            }
            Testimonials.Add(new Testimonial { IdNumber = idNumber, Name = firstName.Trim() + " " + lastName.Trim(), Comment = comment.Trim(), EntryDate = Date(DateTime.Today) });
            return true;
        }

        public BannerAd RandomBannerAd() => BannerAds[Random.Shared.Next(BannerAds.Count)];

        public object OfflineData() => new
        {
            Countries = CountriesWithCampgrounds(),
            States = StatesWithCampgrounds(0),
            Amenities,
            Addresses = Campgrounds.SelectMany(c => c.Addresses).Select(a => new DBAddress
            {
                AddressId = a.AddressId, IdNumber = a.IdNumber, AddressType = a.AddressType, Status = a.Status, Street1 = a.Street1, Street2 = a.Street2,
                City = a.City, StateId = a.State.Id, State = a.State.Name, Abrv = a.Abrv, CountryId = a.Country.Id, Country = a.Country.Name,
                Zipcode = a.Zipcode, PostalZone = "", StartDate = a.StartDate
            }),
            Campgrounds = Campgrounds.Select(c =>
            {
                var o = JObject.FromObject(Details(c.IdNumber, 0));
                (o["ContactEmail"], o["Location"], o["IsNew"], o["StrAmenities"]) = (c.Email, c.City + ", " + c.Abrv, Recent(c), c.AmenityIds);
                foreach (var (name, phone) in new[] { ("Local1", c.Local1), ("Local2", c.Local2), ("TollFree", c.TollFree) })
                {
                    (o[name + "Number"], o[name + "Viewable"], o[name + "PhoneType"]) = (phone.Number, phone.Viewable, phone.PhoneType);
                }
                return o;
            })
        };

        #endregion

        #region Favorites, Visited and Notes

        public object Check(List<UserItem> items, int loginId, int idNumber, string idName, string flagName)
        {
            var item = Find(items, loginId, idNumber);
            return new JObject { [idName] = item?.Id ?? 0, [flagName] = item != null };
        }

        public int Save(List<UserItem> items, int loginId, int idNumber)
        {
            if (!Logins.Any(l => l.LoginId == loginId) || FindCampground(idNumber) == null)
            {
                return 0;
            }
            var item = Find(items, loginId, idNumber);
            if (item == null)
            {
                items.Add(item = new UserItem { Id = NextId(), LoginId = loginId, IdNumber = idNumber, Date = DateTime.Now });
            }
            return item.Id;
        }

        public static bool Remove(List<UserItem> items, int id) => items.RemoveAll(x => x.Id == id) > 0;

        JObject Item(UserItem item, string idName)
        {
            var c = FindCampground(item.IdNumber);
            var o = JObject.FromObject(new { item.LoginId, item.IdNumber, Campground = c.Name, Location = c.City + ", " + c.Abrv, c.RegRates, c.PARates, Photo = Photo(c), c.Country, c.State, c.City });
            o[idName] = item.Id;
            return o;
        }

        public IEnumerable<JObject> FavoritesOf(int loginId) => ItemsOf(Favorites, loginId, "FavoriteId", "DateFavorited");

        public IEnumerable<JObject> VisitedOf(int loginId) => ItemsOf(Visited, loginId, "RecentlyVisitedId", "DateVisited");

        IEnumerable<JObject> ItemsOf(List<UserItem> items, int loginId, string idName, string dateName) =>
            items.Where(f => f.LoginId == loginId).OrderByDescending(f => f.Date).Select(f =>
            {
                var o = Item(f, idName);
                o[dateName] = f.Date;
                return o;
            });

        JObject NoteJson(UserItem n)
        {
            var o = Item(n, "NoteId");
            (o["NoteText"], o["DateSaved"], o["StrDateSaved"]) = (n.Text, n.Date, Date(n.Date));
            return o;
        }

        public IEnumerable<JObject> NotesOf(int loginId, int idNumber) =>
            Notes.Where(n => n.LoginId == loginId && (idNumber == 0 || n.IdNumber == idNumber)).OrderByDescending(n => n.Date).Select(NoteJson);

        public JObject FindNote(int noteId) => Notes.Where(n => n.Id == noteId).Select(NoteJson).FirstOrDefault();

        public bool SaveNote(UserCampgroundNotePayload p)
        {
            var note = Notes.FirstOrDefault(n => n.Id == p.NoteId);
            if (p.NoteId == 0 && Logins.Any(l => l.LoginId == p.LoginId) && FindCampground(p.IdNumber) != null)
            {
                Notes.Add(note = new UserItem { Id = NextId(), LoginId = p.LoginId, IdNumber = p.IdNumber });
            }
            if (note == null)
            {
                return false;
            }
            (note.Text, note.Date) = (p.NoteText ?? "", DateTime.Now);
            return true;
        }

        #endregion

        #region Logins and Members

        public object AttemptLogin(string email, string password, int attempts)
        {
            var login = Logins.FirstOrDefault(l => Same(l.Email, email));
            if (login == null)
            {
                return new { Success = false, LockedOut = false, Attempts = attempts + 1 };
            }
            if (login.Failed < MaxAttempts && crypto.VerifyHash(password ?? "", Convert.FromBase64String(login.Salt), Convert.FromBase64String(login.Hash)))
            {
                login.Failed = 0;
                return new { Success = true, LockedOut = false, Attempts = 0, UserAccount = new { login.LoginId, login.IdNumber, login.Email, login.GUID } };
            }
            login.Failed = Math.Min(login.Failed + 1, MaxAttempts);
            return new { Success = false, LockedOut = login.Failed >= MaxAttempts, Attempts = login.Failed };
        }

        public bool HasLoginEmail(string email) => Logins.Any(l => Same(l.Email, email));

        public Member GetMember(int idNumber)
        {
            var m = Members.FirstOrDefault(x => x.IdNumber == idNumber);
            if (m == null)
            {
                return new Member();
            }
            m.LoginEmail = Logins.FirstOrDefault(l => l.IdNumber == idNumber)?.Email ?? "";
            m.PendingContactUpdate = AccountUpdates.Any(u => u.IdNumber == idNumber && !u.Processed && u.UpdateType == "Contact");
            m.PendingAddressUpdate = AccountUpdates.Any(u => u.IdNumber == idNumber && !u.Processed && u.UpdateType == "Address");
            (m.Countries, m.States) = (new ObservableCollection<Country>(Countries), new ObservableCollection<State>(States));
            return m;
        }

        public LocateAccountComboData ComboData() => new LocateAccountComboData
        {
            MembershipTypes = new ObservableCollection<MembershipType>(MembershipTypes.Select(x => new MembershipType { Name = x })),
            Countries = new ObservableCollection<Country>(Countries)
        };

        public LocateMemberResponse Locate(Func<SeedMember, bool> match)
        {
            var m = Members.FirstOrDefault(match);
            return m == null ? new LocateMemberResponse() : new LocateMemberResponse
            {
                Success = true, HasLogin = Logins.Any(l => l.IdNumber == m.IdNumber), IdNumber = m.IdNumber,
                LocatedAccount = m.MemberType + "-" + m.Account + " " + m.FirstName + " " + m.LastName
            };
        }

        public LocateMemberResponse LocateMember(string memberType, string idNumber, string firstName, string lastName, int stateId) =>
            Locate(m => Same(m.MemberType, memberType) && Same(m.Account, idNumber) && Same(m.FirstName, firstName) && Same(m.LastName, lastName) && m.Address.State.Id == stateId);

        public RegisterResponse Register(RegisterAccountPayload p)
        {
            var m = Members.FirstOrDefault(x => x.IdNumber == p.IdNumber);
            if (m == null || Logins.Any(l => l.IdNumber == m.IdNumber))
            {
                return new RegisterResponse { HasLogin = m != null };
            }
            if (string.IsNullOrWhiteSpace(p.Email) || HasLoginEmail(p.Email) || !Regex.IsMatch(p.Password ?? "", PasswordRule))
            {
                return new RegisterResponse();
            }
            var salt = crypto.CreateSalt();
            Logins.Add(new Login { LoginId = Logins.Max(l => l.LoginId) + 1, IdNumber = m.IdNumber, Email = p.Email.Trim(), GUID = Guid.NewGuid().ToString(),
                Salt = Convert.ToBase64String(salt), Hash = Convert.ToBase64String(crypto.HashPassword(p.Password, salt)) });
            return new RegisterResponse { Success = true };
        }

        public bool SaveAccountUpdate(MemberAccountUpdatePayload p)
        {
            if (!Members.Any(m => m.IdNumber == p.IdNumber))
            {
                return false;
            }
            AccountUpdates.Add(new AccountUpdate { AccountUpdateId = NextId(), IdNumber = p.IdNumber, UpdateType = p.UpdateType, Status = "Pending",
                DateSubmitted = DateTime.Now, StrDateSubmitted = Date(DateTime.Now), StrDateCompleted = "" });
            return true;
        }

        public IEnumerable<MemberAccountUpdate> AccountUpdatesOf(int idNumber) => AccountUpdates.Where(u => u.IdNumber == idNumber).OrderByDescending(u => u.DateSubmitted);

        public bool DeleteAccountUpdate(int id) => AccountUpdates.RemoveAll(u => u.AccountUpdateId == id && !u.Processed) > 0;

        public static IEnumerable<T> Of<T>(Dictionary<int, List<T>> lists, int idNumber) => lists.TryGetValue(idNumber, out var list) ? list : new List<T>();

        #endregion

        #region Trip Routes

        public string SaveTripRoute(TripRoute trip)
        {
            (trip.TripId, trip.DateSaved) = (Guid.NewGuid().ToString("N"), DateTime.Now);
            TripRoutes.Add(trip);
            return trip.TripId;
        }

        public IEnumerable<TripRoute> TripRoutesOf(int loginId) => TripRoutes.Where(t => t.LoginId == loginId).OrderByDescending(t => t.DateSaved);

        public TripRoute FindTripRoute(string tripId) => TripRoutes.FirstOrDefault(t => t.TripId == tripId);

        #endregion
    }
}
