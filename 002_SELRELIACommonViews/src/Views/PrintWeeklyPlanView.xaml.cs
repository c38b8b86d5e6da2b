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
    /// Interaction logic for PrintWeeklyPlanView.xaml
    /// </summary>
    public partial class PrintWeeklyPlanView : Window
    {
        /// <summary>
        /// Only the markup is loaded; any setup that needs named controls must come after this
        /// call.
        /// </summary>
        public PrintWeeklyPlanView()
        {
            InitializeComponent();
        }
    }
}
