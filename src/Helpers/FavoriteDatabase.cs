/*
 * Stores favorites locally as Favorite rows in a SQLite file in the app's local data folder. The
 * constructor opens the file and creates the table, blocking until that is done, so each instance
 * is ready for the async queries that follow. Lists come back newest first by DateFavorited.
 */
using MelbeNor.Models;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public class FavoriteDatabase
    {
        readonly SQLiteAsyncConnection database;

        public FavoriteDatabase()
        {
            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            database = new SQLiteAsyncConnection(Path.Combine(folderPath, "FavoriteDatabase.db3"));
            // Blocks until the table exists; an existing table keeps its rows.
            database.CreateTableAsync<Favorite>().Wait();
        }

        public async Task<ObservableCollection<Favorite>> GetFavorites()
        {
            return new ObservableCollection<Favorite>(await database.Table<Favorite>().OrderByDescending(x => x.DateFavorited).ToListAsync());
        }

        public async Task<FavoriteCheck> CheckIfFavorite(int idNumber)
        {
            Favorite favorite = await database.Table<Favorite>().Where(x => x.IdNumber == idNumber).FirstOrDefaultAsync();
            // No match gives IsFavorite false and FavoriteId 0.
            return new FavoriteCheck { IsFavorite = favorite != null, FavoriteId = favorite?.FavoriteId ?? 0 };
        }

        public async Task<int> SaveFavorite(Favorite favorite)
        {
            await database.InsertAsync(favorite);
            return favorite.FavoriteId;
        }

        public async Task DeleteFavorite(int favoriteId)
        {
            // Deletes by primary key; an unknown id removes nothing.
            await database.DeleteAsync<Favorite>(favoriteId);
        }

        public async Task DeleteAllFavorites()
        {
            await database.DeleteAllAsync<Favorite>();
        }
    }
}
