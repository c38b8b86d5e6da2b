using SELRELIA.Library.Classes.ClinicDataForProgramRun;
using System.Windows.Controls;
using System.Windows;
using CommonViews.ClassesForCommonViews;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.Library.Classes.Localisation;
using static SELRELIA.Library.ComGeneral;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for PaymentJournalView.xaml
    /// </summary>
    public partial class PaymentJournalView : Window
    {

        /// <summary>
        /// The window only loads its markup; it holds no fields or handlers in this file.
        /// </summary>
        public PaymentJournalView()
        {
            InitializeComponent();
        }

    }
}
