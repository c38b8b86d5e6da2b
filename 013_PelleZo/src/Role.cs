/*
 * Holds a role name, which model validation requires to be present.
 */
using System.ComponentModel.DataAnnotations;

namespace PelleZo
{
    public class Role
    {
        [Required]
        public string RoleName { get; set; }
    }
}
