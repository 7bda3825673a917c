/*
 * Model of one directory change record, holding what changed, the new entry, and the modification
 * date as a string.
 */
namespace MelbeNor.Models
{
    public class DirectoryUpdate
    {
        public string WhatChanged { get; set; }
        public string DateModified { get; set; }
        public string NewEntry { get; set; }

        public DirectoryUpdate()
        {
        }
    }
}
