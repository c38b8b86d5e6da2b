/*
 * An empty view model with only a parameterless constructor and no state.
 */
namespace SELRELIA.ViewModels
{
    internal class SelectClinicViewModel
    {
        public SelectClinicViewModel()
        {}
       
    }
}
