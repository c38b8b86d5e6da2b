using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Sign-in account of a user of a company; LockoutEnd is null when the account is not locked.
    /// </summary>
    public class AspNetUsers
    {
        public string Id { get; set; }
        public string IdCompany { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public bool TwoFactorEnabled { get; set; }
        public bool LockoutEnabled { get; set; }
        public DateTimeOffset? LockoutEnd { get; set; }
    }
}
