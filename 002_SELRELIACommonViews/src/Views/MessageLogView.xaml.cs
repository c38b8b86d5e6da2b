/*
 * Plain WPF window code-behind; all visible structure comes from the XAML that the constructor
 * loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using SELRELIA.CommonViews.ViewModels;
using System.Security.Cryptography;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for MessageLogView.xaml
    /// </summary>
    public partial class MessageLogView : Window
    {
        public MessageLogView()
        {
            // Creates the window's controls from the XAML markup.
            InitializeComponent();
        }
    }
}
