/*
 * Keeps the user's campground notes in a local SQLite file. Notes are queried by campground
 * IdNumber or by NoteId and listed newest first by DateSaved. SaveNote stamps the save time and
 * chooses insert or update from NoteId, so one method serves both new and edited notes.
 */
using MelbeNor.Models;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public class NotesDatabase
    {
        readonly SQLiteAsyncConnection database;

        public NotesDatabase()
        {
            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            database = new SQLiteAsyncConnection(Path.Combine(folderPath, "NotesDatabase.db3"));
            database.CreateTableAsync<Note>().Wait();
        }

        public async Task<bool> CheckIfHasNotes(int idNumber)
        {
            // Counts the matching rows in SQL rather than loading them.
            return await database.Table<Note>().Where(x => x.IdNumber == idNumber).CountAsync() > 0;
        }

        public async Task<ObservableCollection<Note>> GetNotesForCampgroundId(int idNumber)
        {
            return new ObservableCollection<Note>(await database.Table<Note>().Where(x => x.IdNumber == idNumber).OrderByDescending(x => x.DateSaved).ToListAsync());
        }

        public async Task<ObservableCollection<Note>> GetAllNotes()
        {
            return new ObservableCollection<Note>(await database.Table<Note>().OrderByDescending(x => x.DateSaved).ToListAsync());
        }

        public Task<Note> GetNoteById(int noteId)
        {
            return database.Table<Note>().Where(x => x.NoteId == noteId).FirstOrDefaultAsync();
        }

        public async Task SaveNote(Note note)
        {
            // Stamps local time on every save, including edits, so the descending sort puts the
            // most recently edited note first.
            note.DateSaved = DateTime.Now;
            // Keeps a display copy of the date in the current culture's short date format.
            note.StrDateSaved = note.DateSaved.ToShortDateString();

            // NoteId 0 marks a note that has never been stored. Any other id updates the row with
            // that key, and an id with no row updates nothing.
            if (note.NoteId == 0)
            {
                await database.InsertAsync(note);
            }
            else
            {
                await database.UpdateAsync(note);
            }
        }

        public async Task DeleteNote(int noteId)
        {
            // Deletes by primary key; an unknown id removes nothing.
            await database.DeleteAsync<Note>(noteId);
        }

        public async Task DeleteAllNotes()
        {
            await database.DeleteAllAsync<Note>();
        }
    }
}
