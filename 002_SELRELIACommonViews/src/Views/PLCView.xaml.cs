/*
 * WPF window whose elements are declared in XAML; the constructor loads that markup and adds
 * nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.Library;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for PLCView.xaml
    /// </summary>
    public partial class PLCView : Window
    {
        #region Constructor

        public PLCView()
        {
            // Until this runs, named elements from the XAML are unset.
            InitializeComponent();
        }
        #endregion
    }
}
