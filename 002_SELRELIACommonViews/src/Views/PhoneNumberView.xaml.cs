/*
 * Window code-behind with no logic of its own; its constructor only loads the elements declared in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.Library;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for PhoneNumberView.xaml
    /// </summary>
    public partial class PhoneNumberView : Window
    {
        #region Constructor

        public PhoneNumberView()
        {
            // Must precede any use of controls named in the markup.
            InitializeComponent();
        }
        #endregion
    }
}
