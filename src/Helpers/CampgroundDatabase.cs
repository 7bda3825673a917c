/*
 * Keeps an on-device SQLite copy of campground reference data and turns its rows into the models
 * the app displays. UpdateOfflineData wipes and refills the five data tables, then writes a single
 * DBInfo row; HasOfflineData reports whether that row exists and GetLastUpdateDate reports its
 * date. Read methods query the one shared connection. For list views, each DBCampground is copied
 * into a list model and given favourite, visited and notes flags from three other databases.
 * GetCampgroundDetails builds a full Campground from one row, its address rows and the amenity
 * table.
 */
using MelbeNor.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public class CampgroundDatabase
    {
        /// <summary>
        /// The single async connection used by every method, opened on one file under the local
        /// application data folder.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public CampgroundDatabase()
        {
			var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

			// The file sits in the per-user local application data folder, so its contents persist
			// between app runs.
			var dbPath = Path.Combine(folderPath, "CampgroundDatabase.db3");
            
            database = new SQLiteAsyncConnection(dbPath);
			// Blocking on each CreateTableAsync means the constructor returns only after all six
			// tables exist, so any method called on a new instance can query them.
			database.CreateTableAsync<DBInfo>().Wait();
			database.CreateTableAsync<DBCampground>().Wait();
			database.CreateTableAsync<Country>().Wait();
			database.CreateTableAsync<State>().Wait();
			database.CreateTableAsync<DBAddress>().Wait();
			database.CreateTableAsync<Amenity>().Wait();		
        }

		/// <summary>
		/// Reads the five data tables one after another, without DBInfo, and wraps each list in an
		/// ObservableCollection; an empty table gives an empty collection, not null.
		/// </summary>
		public async Task<OfflineCampgroundData> GetAllOfflineData() 
		{
			OfflineCampgroundData offlineData = new OfflineCampgroundData();

			var countryList = await database.Table<Country>().ToListAsync();
			offlineData.Countries = new ObservableCollection<Country>(countryList);

			var stateList = await database.Table<State>().ToListAsync();
			offlineData.States = new ObservableCollection<State>(stateList);

			var campgroundsList = await database.Table<DBCampground>().ToListAsync();
			offlineData.Campgrounds = new ObservableCollection<DBCampground>(campgroundsList);

			var addressesList = await database.Table<DBAddress>().ToListAsync();
			offlineData.Addresses = new ObservableCollection<DBAddress>(addressesList);

			var amenitiesList = await database.Table<Amenity>().ToListAsync();
			offlineData.Amenities = new ObservableCollection<Amenity>(amenitiesList);

			return offlineData;
		}

		/// <summary>
		/// Takes a full snapshot: each collection passed in replaces everything stored for its
		/// table.
		/// </summary>
		public async Task UpdateOfflineData(ObservableCollection<DBCampground> campgrounds, 
											ObservableCollection<Country> countries,
											ObservableCollection<State> states,
											ObservableCollection<DBAddress> addresses,
											ObservableCollection<Amenity> amenities)
		{
			DBInfo info = new DBInfo();
			// The date is taken before any saving starts and holds only the day, with the time
			// part at midnight.
			info.LastUpdateDate = DateTime.Today;

			// Each save below deletes every row of its table and then inserts the new set, so
			// passing an empty collection leaves that table empty.
			await SaveAllCampgrounds(campgrounds);
			await SaveAllCountries(countries);
			await SaveAllStates(states);
			await SaveAllAddresses(addresses);
			await SaveAllAmenities(amenities);

			// The info row is replaced last, after the five tables, so its date belongs to a
			// refresh whose table saves all completed.
			await SaveInfoDatabase(info);
		}

		/// <summary>
		/// Returns true when a DBInfo row exists; only UpdateOfflineData writes that row, so this
		/// tells whether a refresh has finished at least once.
		/// </summary>
		public async Task<bool> HasOfflineData()
		{
			DBInfo info = await database.Table<DBInfo>().FirstOrDefaultAsync();
			if(info == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the stored day in the current culture's short date pattern, or a fixed message
		/// when no refresh has been saved yet.
		/// </summary>
		public async Task<string> GetLastUpdateDate()
		{
			DBInfo info = await database.Table<DBInfo>().FirstOrDefaultAsync();
			if(info == null)
			{
				return "Database not yet updated.";
			}
			return info.LastUpdateDate.ToShortDateString();
		}

		public async Task<ObservableCollection<Country>> GetCountriesWithCampgrounds()
		{
			// Returns every stored country; no campground filter is applied here.
			return new ObservableCollection<Country>(await database.Table<Country>().ToListAsync());
		}

		public async Task<ObservableCollection<State>> GetStatesWithCampgrounds(int countryId)
		{
			// The Where is translated to a SQL WHERE on CountryId, so only states of that country
			// are read from the file.
			return new ObservableCollection<State>(await database.Table<State>().Where(x => x.CountryId == countryId).ToListAsync());
		}

		public async Task<ObservableCollection<State>> GetAllStates()
		{
			return new ObservableCollection<State>(await database.Table<State>().ToListAsync());
		}

        /// <summary>
        /// Builds list items for every campground. Unlike the per-state and new lists, it also
        /// copies State, Zipcode, StateId, CountryId and the amenity ids, and it leaves the badge
        /// empty.
        /// </summary>
        public async Task<ObservableCollection<StateCampground>> GetAllCampgrounds()
		{
			List<DBCampground> campgrounds = new List<DBCampground>();
			campgrounds = await database.Table<DBCampground>().ToListAsync();

			ObservableCollection<StateCampground> stateCampgrounds = new ObservableCollection<StateCampground>();

			// The three per-user databases are created once and reused for every item, but each
			// campground still awaits three lookups one after another, so N rows cost 3N awaited
			// calls.
			FavoriteDatabase favoriteDatabase = new FavoriteDatabase();
			RecentlyVisitedDatabase visitedDatabase = new RecentlyVisitedDatabase();
			NotesDatabase notesDatabase = new NotesDatabase();

			foreach (DBCampground item in campgrounds)
			{
				StateCampground campground = new StateCampground();
				campground.IdNumber = item.IdNumber;
				campground.Campground = item.Name;
				// Location joins city and abbreviation, e.g. City "Springfield" and Abrv "IL" give
				// "Springfield, IL".
				campground.Location = item.City + ", " + item.Abrv;
				campground.RegRates = item.RegRates;
				campground.PARates = item.PARates;
				// Every list item gets the same bundled logo image.
				campground.Photo = "circle_logo.png";
				campground.Latitude = item.Latitude;
				campground.Longitude = item.Longitude;
				campground.ListBadgeText = "";
				campground.City = item.City;
				campground.State = item.State;
				campground.Zipcode = item.Zipcode;
				campground.StateId = item.StateId;
				campground.CountryId = item.CountryId;
				// This split keeps empty parts: "3,7" gives ["3","7"], while an empty string gives
				// one empty entry rather than an empty list.
				campground.AmenityIds = item.StrAmenities.Split(',').ToList();

				FavoriteCheck favoriteCheck = await favoriteDatabase.CheckIfFavorite(campground.IdNumber);
				campground.IsFavorite = favoriteCheck.IsFavorite;
				UserRecentlyVisitedCGCheck recentlyVisitedCheck = await visitedDatabase.CheckIfVisited(campground.IdNumber);
				campground.IsVisited = recentlyVisitedCheck.IsVisited;
				campground.HasNotes = await notesDatabase.CheckIfHasNotes(campground.IdNumber);
				stateCampgrounds.Add(campground);
			}

			return stateCampgrounds;
		}

		/// <summary>
		/// Same mapping as GetAllCampgrounds, but filtered in SQL by StateId, with fewer fields
		/// copied and a "NEW" badge when IsNew is set.
		/// </summary>
		public async Task<ObservableCollection<StateCampground>> GetCampgroundsInState(int stateId)
		{
			List<DBCampground> campgrounds = new List<DBCampground>();
			campgrounds = await database.Table<DBCampground>().Where(x => x.StateId == stateId).ToListAsync();

			ObservableCollection<StateCampground> stateCampgrounds = new ObservableCollection<StateCampground>();

			FavoriteDatabase favoriteDatabase = new FavoriteDatabase();
			RecentlyVisitedDatabase visitedDatabase = new RecentlyVisitedDatabase();
			NotesDatabase notesDatabase = new NotesDatabase();

			foreach (DBCampground item in campgrounds)
			{
				StateCampground campground = new StateCampground();
				campground.IdNumber = item.IdNumber;
				campground.Campground = item.Name;
				campground.Location = item.City + ", " + item.Abrv;
				campground.RegRates = item.RegRates;
				campground.PARates = item.PARates;
				campground.Photo = "circle_logo.png";
				campground.Latitude = item.Latitude;
				campground.Longitude = item.Longitude;
				campground.ListBadgeText = item.IsNew ? "NEW" : "";
				campground.City = item.City;

				FavoriteCheck favoriteCheck = await favoriteDatabase.CheckIfFavorite(campground.IdNumber);
				campground.IsFavorite = favoriteCheck.IsFavorite;
				UserRecentlyVisitedCGCheck recentlyVisitedCheck = await visitedDatabase.CheckIfVisited(campground.IdNumber);
				campground.IsVisited = recentlyVisitedCheck.IsVisited;
				campground.HasNotes = await notesDatabase.CheckIfHasNotes(campground.IdNumber);
				stateCampgrounds.Add(campground);
			}

			return stateCampgrounds;
		}

		public async Task<ObservableCollection<StateCampground>> GetNewCampgrounds()
		{
			List<DBCampground> campgrounds = new List<DBCampground>();
			// The cutoff is six calendar months before the current local time, time of day
			// included; a campground that joined exactly six months ago, earlier in the day than
			// now, is left out.
			DateTime markDate = DateTime.Now.AddMonths(-6);
			campgrounds = await database.Table<DBCampground>().Where(x => x.JoinDate >= markDate).ToListAsync();

			ObservableCollection<StateCampground> stateCampgrounds = new ObservableCollection<StateCampground>();

			FavoriteDatabase favoriteDatabase = new FavoriteDatabase();
			RecentlyVisitedDatabase visitedDatabase = new RecentlyVisitedDatabase();
			NotesDatabase notesDatabase = new NotesDatabase();

			foreach (DBCampground item in campgrounds)
			{
				StateCampground campground = new StateCampground();
				campground.IdNumber = item.IdNumber;
				campground.Campground = item.Name;
				campground.CountryId = item.CountryId;
				campground.Location = item.City + ", " + item.Abrv;
				campground.RegRates = item.RegRates;
				campground.PARates = item.PARates;
				campground.Photo = "circle_logo.png";
				campground.Latitude = item.Latitude;
				campground.Longitude = item.Longitude;
				// The badge shows the join date in the current culture's short date format.
				campground.ListBadgeText = "Joined on " + item.JoinDate.ToShortDateString();
				campground.City = item.City;

				FavoriteCheck favoriteCheck = await favoriteDatabase.CheckIfFavorite(campground.IdNumber);
				campground.IsFavorite = favoriteCheck.IsFavorite;
				UserRecentlyVisitedCGCheck recentlyVisitedCheck = await visitedDatabase.CheckIfVisited(campground.IdNumber);
				campground.IsVisited = recentlyVisitedCheck.IsVisited;
				campground.HasNotes = await notesDatabase.CheckIfHasNotes(campground.IdNumber);
				stateCampgrounds.Add(campground);
			}

			return stateCampgrounds;
		}

		/// <summary>
		/// Lists campgrounds with tent text. In SQL a NULL Tents value also fails the inequality,
		/// so only rows with a non-empty value are returned.
		/// </summary>
		public async Task<ObservableCollection<DiscountedTent>> GetDiscountedTents()
		{
			List<DBCampground> campgrounds = new List<DBCampground>();
			campgrounds = await database.Table<DBCampground>().Where(x => x.Tents != "").ToListAsync();

			ObservableCollection<DiscountedTent> discountedTents = new ObservableCollection<DiscountedTent>();

			FavoriteDatabase favoriteDatabase = new FavoriteDatabase();
			RecentlyVisitedDatabase visitedDatabase = new RecentlyVisitedDatabase();
			NotesDatabase notesDatabase = new NotesDatabase();

			foreach (var item in campgrounds)
			{
				DiscountedTent tent = new DiscountedTent();
				tent.Campground = item.Name;
				tent.City = item.City;
				tent.State = item.State;
				tent.IdNumber = item.IdNumber;
				tent.Tents = item.Tents;
				tent.Country = item.Country;
				tent.Abrv = item.Abrv;
				tent.CountryId = item.CountryId;
				tent.StateId = item.StateId;
				tent.Latitude = item.Latitude;
				tent.Longitude = item.Longitude;
				tent.Location = item.City + ", " + item.Abrv;
				tent.Photo = "circle_logo.png";

				FavoriteCheck favoriteCheck = await favoriteDatabase.CheckIfFavorite(tent.IdNumber);
				tent.IsFavorite = favoriteCheck.IsFavorite;
				UserRecentlyVisitedCGCheck recentlyVisitedCheck = await visitedDatabase.CheckIfVisited(tent.IdNumber);
				tent.IsVisited = recentlyVisitedCheck.IsVisited;
				tent.HasNotes = await notesDatabase.CheckIfHasNotes(tent.IdNumber);
				discountedTents.Add(tent);
			}

			return discountedTents;
		}

		/// <summary>
		/// Follows the same pattern as GetDiscountedTents, keyed on a non-empty Rentals column
		/// instead.
		/// </summary>
		public async Task<ObservableCollection<RentalAccommodation>> GetRentalAccommodations()
		{
			List<DBCampground> campgrounds = new List<DBCampground>();
			campgrounds = await database.Table<DBCampground>().Where(x => x.Rentals != "").ToListAsync();

			ObservableCollection<RentalAccommodation> rentals = new ObservableCollection<RentalAccommodation>();

			FavoriteDatabase favoriteDatabase = new FavoriteDatabase();
			RecentlyVisitedDatabase visitedDatabase = new RecentlyVisitedDatabase();
			NotesDatabase notesDatabase = new NotesDatabase();

			foreach (var item in campgrounds)
			{
				RentalAccommodation rental = new RentalAccommodation();
				rental.Campground = item.Name;
				rental.City = item.City;
				rental.State = item.State;
				rental.IdNumber = item.IdNumber;
				rental.Rentals = item.Rentals;
				rental.Country = item.Country;
				rental.Abrv = item.Abrv;
				rental.Location = item.City + ", " + item.Abrv;
				rental.CountryId = item.CountryId;
				rental.StateId = item.StateId;
				rental.Latitude = item.Latitude;
				rental.Longitude = item.Longitude;
				rental.Photo = "circle_logo.png";

				FavoriteCheck favoriteCheck = await favoriteDatabase.CheckIfFavorite(rental.IdNumber);
				rental.IsFavorite = favoriteCheck.IsFavorite;
				UserRecentlyVisitedCGCheck recentlyVisitedCheck = await visitedDatabase.CheckIfVisited(rental.IdNumber);
				rental.IsVisited = recentlyVisitedCheck.IsVisited;
				rental.HasNotes = await notesDatabase.CheckIfHasNotes(rental.IdNumber);
				rentals.Add(rental);
			}

			return rentals;
		}

		/// <summary>
		/// Builds the full detail model. It copies the row's scalar fields, then adds addresses,
		/// three phone numbers and named amenities, and builds the display address last.
		/// </summary>
		public async Task<Campground> GetCampgroundDetails(int idNumber)
		{
			Campground campground = new Campground();

			// FirstOrDefaultAsync yields the first row whose IdNumber matches.
			DBCampground result = await database.Table<DBCampground>().Where(x => x.IdNumber == idNumber).FirstOrDefaultAsync();

			campground.IdNumber = result.IdNumber;
			campground.Name = result.Name;
			campground.Account = result.Account;
			campground.Status = result.Status;
			campground.Email = result.Email;
			campground.EmailVisible = result.EmailVisible;
			campground.Website = result.Website;
			campground.WebsiteVisible = result.WebsiteVisible;
			campground.Facebook = result.Facebook;
			campground.FacebookVisible = result.FacebookVisible;
			campground.Latitude = result.Latitude;
			campground.Longitude = result.Longitude;
			campground.Coordinates = result.Coordinates;
			campground.City = result.City;
			campground.StateId = result.StateId;
			campground.State = result.State;
			campground.Abrv = result.Abrv;
			campground.CountryId = result.CountryId;
			campground.Country = result.Country;
			campground.JoinDate = result.JoinDate;
			campground.GooglePlaceId = result.GooglePlaceId;
			campground.Directions = result.Directions;
			campground.Highlights = result.Highlights;
			campground.Notes = result.Notes;
			campground.Rentals = result.Rentals;
			campground.RentalsVisible = result.RentalsVisible;
			campground.Tents = result.Tents;
			campground.TentsVisible = result.TentsVisible;
			campground.Description = result.Description;
			campground.DescriptionVisible = result.DescriptionVisible;
			campground.AreaAttractions = result.AreaAttractions;
			campground.AreaAttractionsVisible = result.AreaAttractionsVisible;
			campground.ParkEvents = result.ParkEvents;
			campground.ParkEventsVisible = result.ParkEventsVisible;
			campground.Tax = result.Tax;
			campground.IsFavorited = result.IsFavorited;
			campground.FavoriteId = result.FavoriteId;
			campground.RegRates = result.RegRates;
			campground.PARates = result.PARates;
			campground.URL = result.URL;
			campground.TestimonialCount = result.TestimonialCount;
			campground.UpdatesCount = result.UpdatesCount;
			campground.Addresses = new List<Address>();

			// Addresses come from a separate table keyed by the same IdNumber. Each flat row is
			// rebuilt with nested State and Country objects made from its own columns.
			ObservableCollection<DBAddress> addressResults = await GetCampgroundAddresses(idNumber);
			foreach ( DBAddress item in addressResults)
			{
				Address address = new Address();
				address.AddressId = item.AddressId;
				address.IdNumber = item.IdNumber;
				address.AddressType = item.AddressType;
				address.Status = item.Status;
				address.ShipTo = item.ShipTo;
				address.Street1 = item.Street1;
				address.Street2 = item.Street2;
				address.City = item.City;
				State stateInfo = new State();
				stateInfo.Id = item.StateId;
				stateInfo.Name = item.State;
				stateInfo.Abrv = item.Abrv;
				address.State = stateInfo;
				address.Abrv = item.Abrv;
				Country countryInfo = new Country();
				countryInfo.Id = item.CountryId;
				countryInfo.Name = item.Country;
				address.Country = countryInfo;
				address.Zipcode = item.Zipcode;
				address.PostalZone = item.PostalZone;
				address.StartDate = item.StartDate;
				address.EndDate = item.EndDate;
				address.Mailings = item.Mailings;
				address.Packages = item.Packages;
				address.Commissions = item.Commissions;
				address.Important = item.Important;
				campground.Addresses.Add(address);
			}

			// The row stores three phone numbers as flat column groups; each becomes a PhoneNumber
			// tagged with the campground's IdNumber.
			PhoneNumber local1 = new PhoneNumber();
			local1.Viewable = result.Local1Viewable;
			local1.IdNumber = result.IdNumber;
			local1.PhoneType = result.Local1PhoneType;
			local1.Number = result.Local1Number;
			campground.Local1 = local1;

			PhoneNumber local2 = new PhoneNumber();
			local2.Viewable = result.Local2Viewable;
			local2.IdNumber = result.IdNumber;
			local2.PhoneType = result.Local2PhoneType;
			local2.Number = result.Local2Number;
			campground.Local2 = local2;

			PhoneNumber tollFree = new PhoneNumber();
			tollFree.Viewable = result.TollFreeViewable;
			tollFree.IdNumber = result.IdNumber;
			tollFree.PhoneType = result.TollFreePhoneType;
			tollFree.Number = result.TollFreeNumber;
			campground.TollFree = tollFree;

			// The whole amenity table is loaded once and then searched in memory for each id
			// below.
			var amenities = await GetAmenities();

			campground.Amenities = new List<Amenity>();
			// Empty parts are dropped here, so "3,,7," gives ["3","7"] and an empty string gives
			// no amenities; each remaining part is parsed as an int.
			List<string> amenityIds = result.StrAmenities.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			foreach (var id in amenityIds)
			{
				Amenity campgroundAmenity = new Amenity();
				campgroundAmenity.AmenityId = int.Parse(id);
				// Name and image file are taken from the first in-memory amenity with the matching
				// id.
				campgroundAmenity.Name = amenities.Where(x => x.AmenityId == campgroundAmenity.AmenityId).FirstOrDefault().Name;
				campgroundAmenity.ImageFileName = amenities.Where(x => x.AmenityId == campgroundAmenity.AmenityId).FirstOrDefault().ImageFileName;
				campground.Amenities.Add(campgroundAmenity);
			}

			// Runs only after addresses, phones and amenities are attached, so it sees the
			// completed model.
			campground.BuildDisplayAddress();
			return campground;
		}

		public async Task<ObservableCollection<DBAddress>> GetCampgroundAddresses(int idNumber) 
		{
			return new ObservableCollection<DBAddress>(await database.Table<DBAddress>().Where(x => x.IdNumber == idNumber).ToListAsync());
		}

		public async Task<ObservableCollection<Amenity>> GetAmenities() 
		{
			return new ObservableCollection<Amenity>(await database.Table<Amenity>().ToListAsync());
		}

		private async Task SaveInfoDatabase(DBInfo info)
		{
			// Clearing before the insert leaves this one row as the only DBInfo row, which
			// HasOfflineData and GetLastUpdateDate read with FirstOrDefault.
			await database.DeleteAllAsync<DBInfo>();
			await database.InsertAsync(info);
		}

		private async Task SaveAllCampgrounds(ObservableCollection<DBCampground> campgrounds)
		{
			await database.DeleteAllAsync<DBCampground>();
			// Replaces the table contents; the true argument makes InsertAllAsync run the whole
			// batch of inserts in one transaction.
			await database.InsertAllAsync(campgrounds, true);
		}

		private async Task SaveAllCountries(ObservableCollection<Country> countries)
		{
			await database.DeleteAllAsync<Country>();
			await database.InsertAllAsync(countries, true);
		}

		private async Task SaveAllStates(ObservableCollection<State> states)
		{
			await database.DeleteAllAsync<State>();
			await database.InsertAllAsync(states, true);
		}
		private async Task SaveAllAddresses(ObservableCollection<DBAddress> addresses)
		{
			await database.DeleteAllAsync<DBAddress>();
			await database.InsertAllAsync(addresses, true);
		}
		private async Task SaveAllAmenities(ObservableCollection<Amenity> amenities)
		{
			await database.DeleteAllAsync<Amenity>();
			await database.InsertAllAsync(amenities, true);
		}
	}
}
