/*
 * Links a profile image id to person and employee id strings, with an optional entry date.
 */
using System;

namespace PelleZo.ApiResponse
{
    public class ProfileImage
    {
        public string IdProfileImage { get; set; }
        public string IdPerson { get; set; }
        public string IdEmployee { get; set; }
        public DateTime? EntryDate { get; set; }
    }
}
