/*
 * Code-behind for a WPF user control that is hosted inside another view; this part of the class
 * only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using ColourManager;
using Microsoft.Win32;
using System.Resources;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Controls.Primitives;

namespace SELRELIA.Treatments.Views
{
    public partial class AddMedicalHistoryRecordView : UserControl
    {
        public AddMedicalHistoryRecordView()
        {
            InitializeComponent();
        }
    }
}
