using System;

namespace PelleZo
{
    /// <summary>
    /// Registers or updates a user's sign-in account for a company.
    /// </summary>
    public class UserRegistration
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string IdCompany { get; set; }
        public bool LockoutEnabled { get; set; }
        public DateTimeOffset? LockoutEnd { get; set; }
        public bool TwoFactorEnabled { get; set; }
    }
}
