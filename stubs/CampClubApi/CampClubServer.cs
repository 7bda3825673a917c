// Stand-in for the club's mobile API server (not the real service): the requests of MelbeNor.Helpers.DataAccess
// under /api/mobile/, answered from an in-memory store loaded from seed.json on each start.
using MelbeNor.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading.Tasks;

namespace CampClubApi
{
    public static class CampClubServer
    {
        public static void Main(string[] args)
        {
            string url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "http://127.0.0.1:5080";
            Console.WriteLine("CampClubApi listening on " + url + " (base address " + url.TrimEnd('/') + "/api/mobile/)");
            Create(url).Run();
        }

        public static WebApplication Create(string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var s = Store.Load(Path.Combine(Path.GetDirectoryName(typeof(CampClubServer).Assembly.Location), "seed.json"));
            var api = app.MapGroup("/api/mobile");

            IResult Do(Func<object> answer)
            {
                lock (s)
                {
                    object result = answer();
                    return result == null ? Results.NotFound() : Results.Content(JsonConvert.SerializeObject(result), "application/json");
                }
            }

            async Task<T> Body<T>(HttpRequest request)
            {
                using var reader = new StreamReader(request.Body);
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }

            api.MapPost("login", async (HttpRequest r) =>
            {
                var b = await Body<JObject>(r);
                return Do(() => s.AttemptLogin((string)b["Email"], (string)b["Password"], (int?)b["Attempts"] ?? 0));
            });
            api.MapPost("passwordtoken", async (HttpRequest r) =>
            {
                var b = await Body<JObject>(r);
                return Do(() => s.HasLoginEmail((string)b["Email"]));
            });
            api.MapPost("register", async (HttpRequest r) =>
            {
                var b = await Body<RegisterAccountPayload>(r);
                return Do(() => s.Register(b));
            });
            api.MapGet("locateaccount/combodata", () => Do(s.ComboData));
            api.MapPost("members/locate", async (HttpRequest r) =>
            {
                var b = await Body<JObject>(r);
                return Do(() => s.LocateMember((string)b["MemberType"], (string)b["IdNumber"], (string)b["FirstName"], (string)b["LastName"], (int?)b["StateId"] ?? 0));
            });
            api.MapGet("members/magstrip/{magstripId}", (string magstripId) => Do(() => s.Locate(m => m.MagstripId == magstripId)));
            api.MapGet("members/{id:int}", (int id) => Do(() => s.GetMember(id)));
            api.MapGet("members/{id:int}/orders", (int id) => Do(() => Store.Of(s.Orders, id)));
            api.MapGet("members/{id:int}/commissions", (int id) => Do(() => Store.Of(s.Commissions, id)));
            // The member card image: the stand-in draws no card, a member's card is a blank 1×1 placeholder PNG.
            api.MapGet("idcard/{idNumber:int}", (int idNumber) => s.Members.Exists(m => m.IdNumber == idNumber)
                ? Results.Bytes(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="), "image/png")
                : Results.NotFound());
            api.MapGet("members/{id:int}/accountupdates", (int id) => Do(() => s.AccountUpdatesOf(id)));
            api.MapPost("accountupdates", async (HttpRequest r) =>
            {
                var b = await Body<MemberAccountUpdatePayload>(r);
                return Do(() => s.SaveAccountUpdate(b));
            });
            api.MapDelete("accountupdates/{id:int}", (int id) => Do(() => s.DeleteAccountUpdate(id)));

            api.MapGet("favorites", (int loginId) => Do(() => s.FavoritesOf(loginId)));
            api.MapGet("favorites/check", (int loginId, int idNumber) => Do(() => s.Check(s.Favorites, loginId, idNumber, "FavoriteId", "IsFavorite")));
            api.MapPost("favorites", async (HttpRequest r) =>
            {
                var b = await Body<SaveUserFavoritePayload>(r);
                return Do(() => s.Save(s.Favorites, b.LoginId, b.IdNumber));
            });
            api.MapDelete("favorites/{id:int}", (int id) => Do(() => Store.Remove(s.Favorites, id)));
            api.MapGet("visited", (int loginId) => Do(() => s.VisitedOf(loginId)));
            api.MapGet("visited/check", (int loginId, int idNumber) => Do(() => s.Check(s.Visited, loginId, idNumber, "RecentlyVisitedId", "IsVisited")));
            api.MapPost("visited", async (HttpRequest r) =>
            {
                var b = await Body<SaveUserFavoritePayload>(r);
                return Do(() => s.Save(s.Visited, b.LoginId, b.IdNumber));
            });
            api.MapDelete("visited/{id:int}", (int id) => Do(() => Store.Remove(s.Visited, id)));
            api.MapGet("notes", (int loginId, int? idNumber) => Do(() => s.NotesOf(loginId, idNumber ?? 0)));
            api.MapGet("notes/{id:int}", (int id) => Do(() => s.FindNote(id)));
            api.MapPost("notes", async (HttpRequest r) =>
            {
                var b = await Body<UserCampgroundNotePayload>(r);
                return Do(() => s.SaveNote(b));
            });
            api.MapDelete("notes/{id:int}", (int id) => Do(() => Store.Remove(s.Notes, id)));

            api.MapGet("countries", () => Do(s.CountriesWithCampgrounds));
            api.MapGet("countries/{id:int}/states", (int id) => Do(() => s.States.FindAll(x => x.CountryId == id)));
            api.MapGet("countries/{id:int}/campgroundstates", (int id) => Do(() => s.StatesWithCampgrounds(id)));
            api.MapGet("states/{id:int}/campgrounds", (int id, int loginId) => Do(() => s.InState(id, loginId)));
            api.MapGet("amenities", () => Do(() => s.Amenities));
            api.MapGet("campgrounds/{id:int}", (int id, int loginId) => Do(() => s.Details(id, loginId)));
            api.MapGet("campgrounds/search", (string text, int loginId) => Do(() => s.Search(text, loginId)));
            api.MapGet("campgrounds/amenitysearch", (int countryId, int stateId, string amenityIds, bool exactMatch, int loginId) =>
                Do(() => s.AmenitySearch(countryId, stateId, amenityIds, exactMatch, loginId)));
            api.MapGet("campgrounds/nearby", (double latitude, double longitude, int loginId) => Do(() => s.Nearby(latitude, longitude, loginId)));
            api.MapGet("campgrounds/new", (int loginId) => Do(() => s.NewCampgrounds(loginId)));
            api.MapGet("campgrounds/tents", (int loginId) => Do(() => s.Listings("Tents", loginId)));
            api.MapGet("campgrounds/rentals", (int loginId) => Do(() => s.Listings("Rentals", loginId)));
            api.MapPost("campgrounds/alongroute", async (HttpRequest r) =>
            {
                var b = await Body<JObject>(r);
                return Do(() => s.AlongRoute((string)b["OverviewPolyline"], (int?)b["DistanceRadius"] ?? 0, (int?)b["LoginId"] ?? 0));
            });
            api.MapGet("campgrounds/{id:int}/testimonials", (int id) => Do(() => s.TestimonialsFor(id)));
            api.MapPost("campgrounds/{id:int}/testimonials", async (int id, HttpRequest r) =>
            {
                var b = await Body<JObject>(r);
                return Do(() => s.SaveTestimonial(id, (string)b["FirstName"], (string)b["LastName"], (string)b["Comment"]));
            });
            api.MapGet("campgrounds/{id:int}/updates", (int id) => Do(() => Store.Of(s.Updates, id)));
            api.MapGet("bannerads/random", () => Do(s.RandomBannerAd));
            api.MapGet("offlinedata", () => Do(s.OfflineData));

            api.MapGet("triproutes", (int loginId) => Do(() => s.TripRoutesOf(loginId)));
            api.MapGet("triproutes/{tripId}", (string tripId) => Do(() => s.FindTripRoute(tripId)));
            api.MapPost("triproutes", async (HttpRequest r) =>
            {
                var b = await Body<TripRoute>(r);
                return Do(() => s.SaveTripRoute(b));
            });
            return app;
        }
    }
}
