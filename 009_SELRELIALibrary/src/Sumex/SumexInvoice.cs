/*
 * Declares an invoice type that has no members besides a parameterless constructor.
 */
namespace SELRELIA.Library.Sumex
{
    public class SumexInvoice
    {
        public SumexInvoice()
        {
            
        }
    }
}
