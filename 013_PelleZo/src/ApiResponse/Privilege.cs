/*
 * Carries a privilege with an id, a name and an active flag, plus translations that give the
 * privilege name for each language id.
 */
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class Privilege
    {
        public int IdPrivilege { get; set; }
        public string Name { get; set; }
        public List<PrivilegeTranslation> Translations { get; set; }
        public bool Active { get; set; }
    }

    public class PrivilegeTranslation
    {
        public string IdPrivilege { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}
