/*
 * Code-behind for a WPF window whose layout and behaviour are declared entirely in its paired XAML
 * markup.
 */
using SELRELIA.CommonViews.ViewModels;
using System.Net.Http;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for EnterPhoneNumberView.xaml
    /// </summary>
    public partial class EnterPhoneNumberView : Window
    {
        public EnterPhoneNumberView()
        {
            // Builds the controls declared in XAML; without this call the window opens empty.
            InitializeComponent();
        }
    }
}
