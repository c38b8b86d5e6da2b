/*
 * Backs a dialog for choosing one acceptor company from SharedData.ClinicAcceptorCompanies, with a
 * type-to-filter search. AllCompanies keeps the full list and Companies holds the filtered copy
 * shown in the grid. Each text change refilters starting from AllCompanies. A double-click on a
 * row or the select button closes with a true result, leaving the choice in Company, while the
 * close button returns false.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using PhoneNumbers;
using System;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.IO.Packaging;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using AForge.Video;
using AForge.Video.DirectShow;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SelectCompanyViewModel : Caliburn.Micro.Screen
    {
        ClinicAcceptorCompany _company;
        BindableCollection<ClinicAcceptorCompany> _companies;
        BindableCollection<ClinicAcceptorCompany> _allCompanies;
        bool _isCompanySelected;
        string _word;

        public SelectCompanyViewModel()
        {
            // Both collections are copied from the same shared list, so replacing Companies with a
            // filtered result never shrinks AllCompanies.
            Companies = new BindableCollection<ClinicAcceptorCompany>(SharedData.ClinicAcceptorCompanies);
            AllCompanies = new BindableCollection<ClinicAcceptorCompany>(SharedData.ClinicAcceptorCompanies);
        }

        public bool IsCompanySelected
        {
            get { return _isCompanySelected; }
            set
            {
                _isCompanySelected = value;
                NotifyOfPropertyChange(() => IsCompanySelected);
            }
        }

        /// <summary>
        /// Any assigned value, null included, turns IsCompanySelected on, and nothing in this class
        /// turns it back off.
        /// </summary>
        public ClinicAcceptorCompany Company
        {
            get { return _company; }
            set
            {
                _company = value;
                if (IsCompanySelected == false)
                {
                    IsCompanySelected = true;
                }
                NotifyOfPropertyChange(() => Company);
            }
        }

        public BindableCollection<ClinicAcceptorCompany> Companies
        {
            get
            {
                return _companies;
            }
            set
            {
                _companies = value;
                NotifyOfPropertyChange(() => Companies);
            }
        }

        public BindableCollection<ClinicAcceptorCompany> AllCompanies
        {
            get
            {
                return _allCompanies;
            }
            set
            {
                _allCompanies = value;
                NotifyOfPropertyChange(() => AllCompanies);
            }
        }

        public string Word
        {
            get { return _word; }
            set
            {
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }

        public void FocusTextBox(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }

        /// <summary>
        /// Reads Word rather than the sender's text. Filtering always starts again from
        /// AllCompanies, so deleting characters widens the result.
        /// </summary>
        public void TextChanged(object sender, EventArgs args)
        {
            FilterCompanies(Word);
        }

        protected void FilterCompanies(string searchString)
        {
            try
            {
                Companies = SearchCompanies(AllCompanies, searchString);
                NotifyOfPropertyChange(() => Companies);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Splits text on single spaces and keeps a company only if every term appears, ignoring
        /// case, in at least one of its Name, City, PLC or Address. Example: "north 12" keeps
        /// companies where some field contains NORTH and some field contains 12. An empty string,
        /// or an empty token from doubled spaces, matches every company because Contains("") is
        /// true.
        /// </summary>
        public static BindableCollection<ClinicAcceptorCompany> SearchCompanies(BindableCollection<ClinicAcceptorCompany> companies, string text)
        {
            BindableCollection<ClinicAcceptorCompany> queryResult = new BindableCollection<ClinicAcceptorCompany>(companies);
            string[] data = text.Split(' ');

            for (int i = 0; i < data.Length; ++i)
            {
                string searchString = data[i];
                queryResult = new BindableCollection<ClinicAcceptorCompany>(queryResult.Where(p =>
                p.Name.ToString().ToUpper().Contains(searchString.ToUpper()) ||
                (p.City != null && p.City.ToUpper().Contains(searchString.ToUpper())) ||
                (p.PLC != null && p.PLC.ToUpper().Contains(searchString.ToUpper())) ||
                (p.Address != null && p.Address.ToUpper().Contains(searchString.ToUpper()))));
            }

            return queryResult;
        }

        /// <summary>
        /// A double-click selects a company and closes only when it lands on a DataGridRow bound to
        /// a company; clicks on headers or empty space are ignored.
        /// </summary>
        public async Task HandlePreviewMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (GetHitElement.GetTargetElement(e) is System.Windows.Controls.DataGridRow row)
            {
                if (row.DataContext is ClinicAcceptorCompany item)
                {
                    Company = item;
                    TryCloseAsync(true);
                }
            }
        }

        /// <summary>
        /// Closes with true; the choice is whatever Company currently holds.
        /// </summary>
        public void SelectButtonClick(object sender, EventArgs args)
        {
            TryCloseAsync(true);
        }

        /// <summary>
        /// Closes with false and leaves Company as it is.
        /// </summary>
        public void CloseButtonClick(object sender, EventArgs args)
        {
            TryCloseAsync(false);
        }
    }
}
