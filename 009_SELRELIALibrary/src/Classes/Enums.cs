/*
 * Groups enums for article catalogs, tariff modes and types, price kinds and invoice recipients.
 * Every value is explicit and none is zero, so default(T) matches no named member.
 */
namespace SELRELIA.Library.Classes
{
    public static class Enums
    {
        public enum ArticleCatalog
        {
            DENTOTAR = 1,
            DENTTarif = 2,
            MEDTarif = 3,
            DHTarif = 4,
            LaborTarif = 5,
            Artikel = 6
        }

        /// <summary>
        /// Members are 5 and 6, not 0 and 1, so any code converting integers to this type must use
        /// these exact numbers.
        /// </summary>
        public enum TarifMode
        {
            BuyingPrice = 5,
            SellingPrice = 6
        }

        public enum TarifType
        {
            PraxisTariff = 1,
            SocialTariff = 2
        }

        public enum PriceType
        {
            Points = 1,
            Price = 2
        }

        public enum RecipientType
        {
            Person = 1,
            Guarantor = 2,
            Insurance = 3
        }
    }
}
