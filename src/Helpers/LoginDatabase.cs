/*
 * Keeps the signed-in account as a single UserAccount row in a local SQLite file. Saving replaces
 * whatever was stored and logout clears the table, so a read returns the first row or null.
 */
using MelbeNor.Models;
using SQLite;
using System;
using System.IO;
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public class LoginDatabase
    {
        readonly SQLiteAsyncConnection database;

        public LoginDatabase()
        {
            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            database = new SQLiteAsyncConnection(Path.Combine(folderPath, "LoginDatabase.db3"));
            database.CreateTableAsync<UserAccount>().Wait();
        }

        public Task<UserAccount> GetUserAccountAsync()
        {
            return database.Table<UserAccount>().FirstOrDefaultAsync();
        }

        public async Task SaveUserAccountAsync(UserAccount account)
        {
            // Clearing the table before the insert leaves only the newly saved account, so
            // GetUserAccountAsync's first row is that account.
            await database.DeleteAllAsync<UserAccount>();
            await database.InsertAsync(account);
        }

        public async Task Logout()
        {
            await database.DeleteAllAsync<UserAccount>();
        }
    }
}
