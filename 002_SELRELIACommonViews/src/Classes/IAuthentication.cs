/*
 * Contract for applying authentication to a web client passed by reference.
 */
namespace SELRELIA.CommonViews.Classes
{
    public interface IAuthentication
    {
        void Apply(ref MyWebClient webClient);
    }
}
