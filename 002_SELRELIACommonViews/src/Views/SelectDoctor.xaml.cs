/*
 * Code-behind for a WPF window: the constructor builds its markup-defined layout, and a handler
 * with an empty body accepts window events.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Логика взаимодействия для SelectDoctor.xaml
/// </summary>
public partial class SelectDoctorView : Window
{
    public SelectDoctorView()
    {
        // Loads the layout from the paired XAML; named controls stay null until this runs.
        InitializeComponent();
    }


    /// <summary>
    /// The body is empty, so this handler changes no state when called.
    /// </summary>
    private void Window_Deactivated(object sender, EventArgs e)
    {
    }  
}
