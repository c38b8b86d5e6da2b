/*
 * Adds WPF pack URI flag image paths to countries and looks up a country in a list by the code
 * "CH" or by id. Both lookups return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using PelleZo.ApiResponse;

namespace SELRELIA.Library.Utils
{
    public static class CountryExtensions
    {
        public static Country ExtendByFlagPath(this Country country)
        {
            // The lowercased two-letter code picks the file, so "DE" gives ".../de.png"; a null
            // Code2Letters throws.
            country.FlagImagePath = "pack://application:,,,/SELRELIA;component/Images/Flags16x12/" + country.Code2Letters.ToLower() + ".png";
            return country;
        }

        public static List<Country> ExtendByFlagPath(this List<Country> countries)
        {
            // The countries are changed in place; the returned list is new but holds the same
            // objects.
            return countries.Select(ExtendByFlagPath).ToList();
        }

        public static Country GetSwitzerland(this List<Country> countries)
        {
            return countries.Where(c => c.Code == "CH").FirstOrDefault();
        }

        public static Country GetById(this List<Country> countries, string idCountry)
        {
            return countries.Where(c => c.IdCountry == idCountry).FirstOrDefault();
        }
    }
}
