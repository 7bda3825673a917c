/*
 * Stores recently visited campgrounds in a local SQLite file with one table, built the same way as
 * the favorites store. Rows are listed newest first by DateVisited. A check by campground IdNumber
 * returns a found flag and the row id.
 */
using MelbeNor.Models;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public class RecentlyVisitedDatabase
    {
        readonly SQLiteAsyncConnection database;

        public RecentlyVisitedDatabase()
        {
            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            database = new SQLiteAsyncConnection(Path.Combine(folderPath, "RecentlyVisitedDatabase.db3"));
            // Blocking on table creation in the constructor lets every method query without first
            // waiting for setup.
            database.CreateTableAsync<UserRecentlyVisitedCG>().Wait();
        }

        public async Task<ObservableCollection<UserRecentlyVisitedCG>> GetUserRecentlyVisitedCGs()
        {
            return new ObservableCollection<UserRecentlyVisitedCG>(await database.Table<UserRecentlyVisitedCG>().OrderByDescending(x => x.DateVisited).ToListAsync());
        }

        public async Task<UserRecentlyVisitedCGCheck> CheckIfVisited(int idNumber)
        {
            UserRecentlyVisitedCG visited = await database.Table<UserRecentlyVisitedCG>().Where(x => x.IdNumber == idNumber).FirstOrDefaultAsync();
            // Only the first matching row is considered; no match gives IsVisited false and
            // RecentlyVisitedId 0.
            return new UserRecentlyVisitedCGCheck { IsVisited = visited != null, RecentlyVisitedId = visited?.RecentlyVisitedId ?? 0 };
        }

        public async Task<int> SaveUserRecentlyVisitedCG(UserRecentlyVisitedCG visited)
        {
            await database.InsertAsync(visited);
            // Returns RecentlyVisitedId as it reads on the object after the insert.
            return visited.RecentlyVisitedId;
        }

        public async Task DeleteUserRecentlyVisitedCG(int recentlyVisitedId)
        {
            // Deletes by primary key; an unknown id removes nothing.
            await database.DeleteAsync<UserRecentlyVisitedCG>(recentlyVisitedId);
        }

        public async Task DeleteAllUserRecentlyVisitedCGs()
        {
            await database.DeleteAllAsync<UserRecentlyVisitedCG>();
        }
    }
}
