/*
 * Links a username to a role name; validation requires both values.
 */
using System.ComponentModel.DataAnnotations;

namespace PelleZo
{
    public class UserRole
    {
        [Required]
        public string RoleName { get; set; }

        [Required]
        public string Username { get; set; }
    }
}
