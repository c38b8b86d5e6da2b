using Caliburn.Micro;
using SELRELIA.Library;
using SELRELIA.Library.Interfaces;
using SELRELIA.Library.Services;
using SELRELIA.Validation.Selection;
using PelleZo.ApiResponse;
using PelleZo.Company;
using System.Windows;
using SELRELIA.Library.Messages;
namespace SELRELIA.ViewModels
{
    internal class SelectClinicViewModel
    {
        /// <summary>
        /// Parameterless constructor with no state to initialise.
        /// </summary>
        public SelectClinicViewModel()
        {}
       
    }
}
