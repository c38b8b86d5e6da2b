/*
 * Pairs a user with a role name and whether it is active.
 */
namespace PelleZo
{
    public class ActiveUserRoles
    {
        public string RoleName { get; set; }
        public bool Active { get; set; }
        public string User { get; set; }
    }
}
