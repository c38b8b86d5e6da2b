/*
 * A Caliburn.Micro screen that backs a dialog for viewing, editing or creating an article in
 * either an official catalog or the clinic's own custom catalog. The constructor picks one of
 * three paths: an existing article, a new article, or a material linked to an existing article.
 * Each path sets group lists, visibilities and a proposed article number, then starts loading
 * tariff modes, price types and prices. The UI handlers MainGroupChange, ArticleLetterChange and
 * PriceTypeChange keep those values in step as the user picks items. SaveCustomArticle inserts or
 * updates the article and its prices through the EndpointFactory endpoints, refreshes the shared
 * article list and closes the dialog.
 */
using Caliburn.Micro;
using CalculationsService;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// The view model also implements IDataErrorInfo, so WPF bindings validate through the indexer
    /// below; only the No property is checked.
    /// </summary>
    public class CustomArticleViewModel : Screen, IDataErrorInfo
    {
        /// <summary>
        /// Gives access to the treatment and article endpoints used for every load and save in this
        /// class.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;
        private Article _article;
        private CustomArticle _customArticle;
        private string _no;
        private Clinic_ArticleCatalog _clinicArticleCatalog;
        private BindableCollection<ArticleMainGroup> _ArticleMainGroups;
        /// <summary>
        /// The *All collections hold every group passed in, and the unsuffixed ones hold the subset
        /// shown for the current main group.
        /// </summary>
        private BindableCollection<ArticleMainGroup> _ArticleMainGroupsAll;
        private BindableCollection<ArticleGroup> _ArticleGroups;
        private BindableCollection<ArticleGroup> _ArticleGroupsAll;
        private TariffMode _selectedTariffMode;
        private PriceType _selectedPriceType;
        private BindableCollection<PriceType> _PriceTypes;
        private BindableCollection<TariffMode> _TariffModes;
        private Visibility _points;
        private Visibility _price;
        private Visibility _time;
        private ArticlePrice _selectedArticlePrice;
        private ArticlePrice _ArticlePriceSV;
        private ArticlePrice _ArticlePricePPmax;
        private ArticlePrice _ArticlePricePPmin;
        private ArticlePrice _ArticlePriceTariff;
        private ArticlePrice _ArticlePriceBuyingPrice;
        private ArticlePrice _ArticlePriceSellingPrice;
        private ArticlePrice _ArticlePriceTime;
        private BindableCollection<ArticlePrice> _ArticlePrices;
        /// <summary>
        /// Holds one price per tariff mode, in the order the tariff modes arrive; slots 0 to 6 are
        /// mirrored by the seven named ArticlePrice properties.
        /// </summary>
        private BindableCollection<ArticlePrice> _ArticlePricesForAllTariff;
        private BindableCollection<ArticlePrice> _ArticlePricesPerArticle;
        private OfficialArticle _selectedOfficialArticle;
        private bool _allowedEditig;
        private bool _allowedChangingMain;
        private bool _isArticleNoEnabled;
        private string _articleT;
        private Visibility _isOfficialCatalog;
        private Visibility _isCustomCatalog;
        private BindableCollection<CustomArticleMainGroup> _CustomArticleMainGroups;
        private BindableCollection<CustomArticleMainGroup> _CustomArticleMainGroupsAll;
        private BindableCollection<CustomArticleGroup> _CustomArticleGroups;
        private BindableCollection<CustomArticleGroup> _CustomArticleGroupsAll;
        /// <summary>
        /// True only when the constructor got no article; it switches the number validation on and
        /// decides the constructor path.
        /// </summary>
        private bool isAddingNew;

        public Clinic Clinic
        {
            get => _clinic;
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }
        public Article Article
        {
            get => _article;
            set
            {
                _article = value;
                NotifyOfPropertyChange(() => Article);
            }
        }
        public CustomArticle CustomArticle { 
            get => _customArticle; 
            set
            {
                _customArticle = value;
                NotifyOfPropertyChange(() => CustomArticle);
            }
        }

        /// <summary>
        /// Starts as "SaveNotClicked" and is set to an empty string once a save begins.
        /// </summary>
        private string _saveClicked = "SaveNotClicked";

        /// <summary>
        /// materialNo and referenceeToExistingArticle are only used when article is null; a
        /// non-empty materialNo picks the material-for-existing-article path, otherwise a new
        /// article gets a generated number.
        /// </summary>
        public CustomArticleViewModel(
            EndpointFactory endpointFactory, 
            Clinic clinic,
            Article article,
            BindableCollection<ArticleMainGroup> aricleMainGroups,
            BindableCollection<ArticleGroup> articleGroups,
            BindableCollection<CustomArticleMainGroup> aricleCustomMainGroups,
            BindableCollection<CustomArticleGroup> articleCustomGroups,
            Clinic_ArticleCatalog clinic_ArticleCatalog,
            string materialNo,
            string referenceeToExistingArticle)
        {
            isAddingNew = article == null;
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            Article = article;
            // The *All lists must be set before any filtering below, because LoadArticleGroups,
            // AddNewArticleAsync and the change handlers filter from them.
            ArticleGroupsAll = articleGroups;
            ArticleMainGroupsAll = aricleMainGroups;
            ArticleMainGroups = ArticleMainGroupsAll;
            CustomArticleGroupsAll = articleCustomGroups;
            CustomArticleMainGroupsAll = aricleCustomMainGroups;
            CustomArticleGroups = CustomArticleGroupsAll;
            ClinicArticleCatalog = clinic_ArticleCatalog;
            // All three price panels start hidden; PriceTypeChange shows one of them later.
            SetPriceVisibilityToCollapsed();

            AllowedEditig = true;
            AllowedChangingMain = true;
            // No is the number bound to the view; CustomArticle.No is what gets saved, and
            // InsertArticle copies No into it.
            No = materialNo;
            // A fresh CustomArticle is always created as the edit buffer; for an existing article
            // it is filled from Article by MapArticleToCustomArticle.
            CustomArticle = new CustomArticle();
            CustomArticle.IdClinic = clinic.IdClinic;
            // Existing article: the number field and the main group are locked, and the mapped
            // copy drives the title before the groups are filtered.
            if (!isAddingNew)
            {
                IsArticleNoEnabled = false;
                AllowedChangingMain = false;
                // Turns a null Active into false so the mapped copy always has a definite value.
                Article.Active = article.Active.GetValueOrDefault();
                No = Article.No;
                MapArticleToCustomArticle();
                SetTitle();
                // Custom catalogs filter the custom group list and show the custom controls; other
                // catalogs filter the official group list and also apply the edit rules of the
                // article's main group.
                if (ClinicArticleCatalog.IsCustom)
                {
                    LoadCustomArticleGroups(article);
                    SetVisibilityForOfficial();
                }
                else
                {
                    ArticleMainGroup articleMainGroup = ArticleMainGroupsAll.FirstOrDefault(x => x.IdArticleMainGroup == article.IdArticleMainGroup);
                    LoadArticleGroups(article);
                    SetVisibilityAndAccessibility(article, articleMainGroup);
                }
            }
            else
            {
                CustomArticle.Active = true;
                // For a new article the number can be typed only in a custom catalog; other
                // catalogs fill it in.
                IsArticleNoEnabled = ClinicArticleCatalog.IsCustom;
                if (!string.IsNullOrEmpty(No))
                {
                    AddMaterialToExistingArticle(articleGroups, referenceeToExistingArticle);
                }
                else
                {
                    // This call is not awaited, so the number generated here may arrive after the
                    // constructor has returned.
                    AddNewArticleAsync(clinic_ArticleCatalog);
                }
            }
            
            // Also not awaited; the tariff modes, price types and the seven named prices are set
            // once the endpoint calls complete.
            LoadItems(_endpointFactory, clinic);
        }

        /// <summary>
        /// Shows the custom-catalog controls and hides the official-catalog ones.
        /// </summary>
        private void SetVisibilityForOfficial()
        {
            IsOfficialCatalog = Visibility.Collapsed;
            IsCustomCatalog = Visibility.Visible;
        }

        /// <summary>
        /// Keeps only the custom groups that belong to the article's custom main group.
        /// </summary>
        private void LoadCustomArticleGroups(Article article)
        {
            CustomArticleGroups = new BindableCollection<CustomArticleGroup>(
                CustomArticleGroupsAll
                .Where(x => x.IdCustomArticleMainGroup == article.IdCustomArticleMainGroup)
                );
        }

        /// <summary>
        /// Keeps only the groups that belong to the article's main group.
        /// </summary>
        private void LoadArticleGroups(Article article)
        {
            ArticleGroups = new BindableCollection<ArticleGroup>( 
                ArticleGroupsAll
                .Where(x => x.IdArticleMainGroup == article.IdArticleMainGroup)
                );
        }
        /// <summary>
        /// Editing follows the main group's IsEditable flag, except that an article with OFFICIAL
        /// source is always read-only; the main group can never be changed here.
        /// </summary>
        private void SetVisibilityAndAccessibility(
            Article article, 
            ArticleMainGroup articleMainGroup
            )
        {
            AllowedEditig = articleMainGroup.IsEditable;
            if (article.IdArticleSource == (int)Enums.ArticleSource.OFFICIAL)
            {
                AllowedEditig = false;
            }
            AllowedChangingMain = false;
            IsOfficialCatalog = Visibility.Visible;
            IsCustomCatalog = Visibility.Collapsed;
        }

        /// <summary>
        /// Prepares a new article with an empty number in the catalog passed in, selects the first
        /// main group and its first group, then asks CalculateArticleNoAsync for a number.
        /// </summary>
        private async Task AddNewArticleAsync(Clinic_ArticleCatalog clinic_ArticleCatalog)
        {
            CustomArticle.No = "";
            ArticleT = "ADDING CUSTOM ";
            CustomArticle.IdArticleCatalog = clinic_ArticleCatalog.IdArticleCatalog;
            // Stays null on the custom path, so CalculateArticleNoAsync does not take its
            // group-letter branch for custom catalogs.
            ArticleGroup firstGroup = null;
            if (!ClinicArticleCatalog.IsCustom)
            {
                // FirstOrDefault only sets the default main group; the user can change it later
                // through MainGroupChange.
                CustomArticle.IdArticleMainGroup = ArticleMainGroupsAll.FirstOrDefault().IdArticleMainGroup;
                ArticleGroups = new BindableCollection<ArticleGroup>(
                    ArticleGroupsAll.Where(g => g.IdArticleMainGroup == CustomArticle.IdArticleMainGroup)
                    );
                firstGroup = ArticleGroups.FirstOrDefault();
                // The group id is left null when the first main group has no groups.
                CustomArticle.IdArticleGroup = firstGroup?.IdArticleGroup;
                IsOfficialCatalog = Visibility.Visible;
                IsCustomCatalog = Visibility.Collapsed;
            }
            else
            {
                CustomArticle.IdCustomArticleMainGroup = CustomArticleMainGroupsAll.FirstOrDefault().IdCustomArticleMainGroup;
                CustomArticleGroups = new BindableCollection<CustomArticleGroup>(
                        CustomArticleGroupsAll.
                        Where(g => g.IdCustomArticleMainGroup == CustomArticle.IdCustomArticleMainGroup)
                        );
                CustomArticle.IdCustomArticleGroup = CustomArticleGroups.FirstOrDefault()?.IdCustomArticleGroup;
                IsOfficialCatalog = Visibility.Collapsed;
                IsCustomCatalog = Visibility.Visible;
            }
            await CalculateArticleNoAsync(firstGroup);
        }

        /// <summary>
        /// Sets up a material that refers to another article: it keeps the given material number,
        /// uses the first main group marked IsDependent and that group's first group, and always
        /// uses the DENTOTAR catalog.
        /// </summary>
        private void AddMaterialToExistingArticle(BindableCollection<ArticleGroup> articleGroups, string referenceeToExistingArticle)
        {
            CustomArticle.IdOfficialArticle = referenceeToExistingArticle;
            CustomArticle.No = No;
            CustomArticle.IdArticleMainGroup = ArticleMainGroupsAll.Where(x => x.IsDependent).FirstOrDefault().IdArticleMainGroup;
            ArticleGroups = new BindableCollection<ArticleGroup>(
                    ArticleGroupsAll.Where(g => g.IdArticleMainGroup == CustomArticle.IdArticleMainGroup)
                    );
            // ArticleGroups is already filtered to this main group, so the extra Where only
            // repeats that filter.
            CustomArticle.IdArticleGroup = ArticleGroups.Where(g => g.IdArticleMainGroup == CustomArticle.IdArticleMainGroup).FirstOrDefault()?.IdArticleGroup;
            CustomArticle.IdArticleCatalog = (int)Enums.ArticleCatalogs.DENTOTAR;
            AllowedChangingMain = false;
            ArticleT = "ADDING MATERIAL TO ";
            IsOfficialCatalog = Visibility.Visible;
            IsCustomCatalog = Visibility.Collapsed;
            // articleGroups is the full list passed to the constructor; First needs a group whose
            // id matches the one chosen above.
            FillArticleNoDependingOnArticleGroup(articleGroups.First(g => g.IdArticleGroup == CustomArticle.IdArticleGroup));
        }

        private void SetPriceVisibilityToCollapsed()
        {
            Points = Visibility.Collapsed;
            Price = Visibility.Collapsed;
            Time = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the title prefix from the mapped article source; any source other than OFFICIAL
        /// counts as custom.
        /// </summary>
        private void SetTitle()
        {
            if (CustomArticle.IdArticleSource == (int)Enums.ArticleSource.OFFICIAL)
            {
                ArticleT = "VIEW OF OFFICIAL ";
            }
            else
            {
                ArticleT = "VIEW/EDIT OF CUSTOM ";
            }
        }

        /// <summary>
        /// Copies the loaded Article into the CustomArticle edit buffer; the nullable group ids are
        /// copied only when present, so a missing value keeps whatever CustomArticle already had.
        /// </summary>
        private void MapArticleToCustomArticle()
        {
            CustomArticle.No = Article.No;
            CustomArticle.BookText = Article.BookText;
            CustomArticle.ButtonText = Article.ButtonText;
            CustomArticle.Description = Article.Description;
            if (Article.EntryDate != null)
                CustomArticle.EntryDate = Convert.ToDateTime(Article.EntryDate);
            CustomArticle.IdArticle = Article.IdArticle;
            CustomArticle.IdArticleCatalog = Article.IdArticleCatalog;
            if (Article.IdArticleGroup != null)
                CustomArticle.IdArticleGroup = Convert.ToInt32(Article.IdArticleGroup);
            if (Article.IdArticleMainGroup != null)
                CustomArticle.IdArticleMainGroup = Convert.ToInt32(Article.IdArticleMainGroup);
            if (Article.IdCustomArticleGroup != null)
                CustomArticle.IdCustomArticleGroup = Article.IdCustomArticleGroup;
            if (Article.IdCustomArticleMainGroup != null)
                CustomArticle.IdCustomArticleMainGroup = Article.IdCustomArticleMainGroup;
            CustomArticle.IdArticleSource = Article.IdArticleSource;
            CustomArticle.IdClinic = Article.IdClinic;
            CustomArticle.IdOfficialArticle = Article.IdOfficialArticle;
            // Convert is used to turn the Article values into the types that CustomArticle
            // expects.
            CustomArticle.IdPriceType = Convert.ToInt32(Article.IdPriceType);
            CustomArticle.LastBookingDate = Article.LastBookingDate;
            CustomArticle.ModificationDate = Convert.ToDateTime(Article.ModificationDate);
            CustomArticle.OldId = Article.OldId;
            CustomArticle.ShortDescription = Article.ShortDescription;
            CustomArticle.UseToothNo = Convert.ToInt32(Article.UseToothNo);
            CustomArticle.Active = Article.Active.GetValueOrDefault();
        }

        /// <summary>
        /// Loads tariff modes and price types, then builds one ArticlePrice per tariff mode:
        /// existing prices come from the server, and missing ones become zero prices. Any exception
        /// is caught here and not passed on.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Clinic clinic)
        {
            try
            {

                List<TariffMode> responseTariffModes = await endpointFactory.TreatmentEndpoint.GetAllTariffModes();
                TariffModes = new BindableCollection<TariffMode>(responseTariffModes);
                List<PriceType> responsePriceTypes = await endpointFactory.ArticleEndPoint.GetPriceTypes();
                PriceTypes = new BindableCollection<PriceType>(responsePriceTypes);

                ArticlePricesForAllTariff = new BindableCollection<ArticlePrice>();
                if (_article != null)
                {
                    // Preselects the price type stored on the article, or null if none matches.
                    SelectedPriceType = PriceTypes.FirstOrDefault(x => x.IdPriceType == _article.IdPriceType);

                    List<ArticlePrice> responseArticlePrices =
                        await endpointFactory.ArticleEndPoint.
                        GetArticlesPriceByIdArticle(_article.IdArticle);
                    ArticlePrices = new BindableCollection<ArticlePrice>(responseArticlePrices);

                    // Keeps tariff-mode order, so the list index equals the tariff mode's
                    // position; a tariff mode with no stored price gets a new zero price tied to
                    // this article.
                    foreach (TariffMode tariffMode in TariffModes)
                    {
                        ArticlePrice ap = new ArticlePrice();
                        // Only the first stored price for each tariff mode is used.
                        if (ArticlePrices.Any(x => x.IdTarifMode == tariffMode.IdTariffMode))
                        {
                            ap = ArticlePrices
                                .FirstOrDefault(x => x.IdTarifMode == tariffMode.IdTariffMode);
                        }
                        else
                        {
                            ap.IdTarifMode = tariffMode.IdTariffMode;
                            ap.IdArticle = _article.IdArticle;
                            ap.Price = 0;
                        }

                        ArticlePricesForAllTariff.Add(ap);
                    }
                }
                else
                {
                    // For a new article the first price type becomes the default and is written
                    // into CustomArticle so that InsertArticlePrices can match against it.
                    SelectedPriceType = PriceTypes.FirstOrDefault();
                    CustomArticle.IdPriceType = SelectedPriceType.IdPriceType;
                    NotifyOfPropertyChange(() => CustomArticle);
                    foreach (TariffMode tariffMode in TariffModes)
                    {
                        ArticlePrice ap = new ArticlePrice();
                        ap.IdTarifMode = tariffMode.IdTariffMode;
                        // The article id stays empty until InsertArticlePrices stamps the id
                        // returned by the insert.
                        ap.IdArticle = "";
                        ap.Price = 0;
                        ArticlePricesForAllTariff.Add(ap);
                    }
                }
                // Maps positions to named prices; this needs at least seven tariff modes, in the
                // server's order, or the indexing throws and the catch below ends the load.
                ArticlePriceSV = ArticlePricesForAllTariff[0];
                ArticlePricePPmax = ArticlePricesForAllTariff[1];
                ArticlePricePPmin = ArticlePricesForAllTariff[2];
                ArticlePriceTariff = ArticlePricesForAllTariff[3];
                ArticlePriceBuyingPrice = ArticlePricesForAllTariff[4];
                ArticlePriceSellingPrice = ArticlePricesForAllTariff[5];
                ArticlePriceTime = ArticlePricesForAllTariff[6];
            }
            catch (Exception ex)
            {
                string s = ex.ToString();
            }
        }

        /// <summary>
        /// Save entry point: new articles (empty IdArticle) are inserted and then get their prices;
        /// existing ones are updated and their prices are replaced. Then the shared article list is
        /// reloaded and the dialog closes with a true result. Errors are shown in an error view and
        /// the dialog stays open.
        /// </summary>
        public async Task SaveCustomArticle()
        {
            try
            {
                if (CustomArticle == null)
                {
                    return;
                }
                SaveClicked = string.Empty;
                if (string.IsNullOrEmpty(CustomArticle.IdArticle))
                {
                    // Custom catalog numbers are stored with an "A-" prefix, for example "9001"
                    // becomes "A-9001"; a number that already starts with 'A' is left as it is.
                    if (ClinicArticleCatalog.IsCustom && !No.StartsWith('A'))
                    {
                        No = ("A-" + No);
                    }
                    // The insert must finish first, because InsertArticlePrices uses the IdArticle
                    // returned by the server.
                    await InsertArticle();
                    await InsertArticlePrices();
                }
                else
                {
                    await UpdateArticle();
                    await DeleteAndInsertArticlePrices();
                }
                // The language id falls back to 2 when the selected clinic has none.
                SharedData.LoadArticles(_endpointFactory, SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2), SharedData.SelectedClinic.IdClinic);
                TryCloseAsync(true);
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }

        }

        /// <summary>
        /// Deletes the price of every tariff mode, then reinserts only the prices that belong to
        /// the selected price type: type 1 writes SV, PPmax and PPmin, type 2 writes buying and
        /// selling price, and type 3 writes time; any other type leaves the article with no prices.
        /// </summary>
        private async Task DeleteAndInsertArticlePrices()
        {
            foreach (ArticlePrice ap in ArticlePricesForAllTariff)
            {
                await _endpointFactory.ArticleEndPoint.DeleteArticlePrice(ap);
            }
            switch (SelectedPriceType.IdPriceType)
            {
                case 1:
                {
                    await _endpointFactory.ArticleEndPoint.InsertArticlePrice(ArticlePriceSV);
                    await _endpointFactory.ArticleEndPoint.InsertArticlePrice(ArticlePricePPmax);
                    await _endpointFactory.ArticleEndPoint.InsertArticlePrice(ArticlePricePPmin);
                    break;
                }                
                case 2:
                {
                    await _endpointFactory.ArticleEndPoint.InsertArticlePrice(ArticlePriceBuyingPrice);
                    await _endpointFactory.ArticleEndPoint.InsertArticlePrice(ArticlePriceSellingPrice);
                    break;
                }
                case 3:
                {
                    await _endpointFactory.ArticleEndPoint.InsertArticlePrice(ArticlePriceTime);
                    break;
                }
                default: 
                    break;
            }
        }

        /// <summary>
        /// Stamps today as the modification date and replaces the buffer with the article the
        /// server returns.
        /// </summary>
        private async Task UpdateArticle()
        {
            CustomArticle.ModificationDate = DateTime.Today;
            CustomArticle = await _endpointFactory.ArticleEndPoint.UpdateCustomArticle(CustomArticle);
        }

        /// <summary>
        /// Fills the new-article fields (number, entry and modification date, CUSTOM source) and
        /// keeps the server's returned object, which carries the new IdArticle.
        /// </summary>
        private async Task InsertArticle()
        {
            CustomArticle.No = No;
            CustomArticle.EntryDate = DateTime.Today;
            CustomArticle.ModificationDate = DateTime.Today;
            CustomArticle.IdArticleSource = (int)Enums.ArticleSource.CUSTOM;
            CustomArticle = await _endpointFactory.ArticleEndPoint.InsertCustomArticle(CustomArticle);
        }        

        /// <summary>
        /// Writes the seven named prices back into their slots, so a price object replaced through
        /// a binding is the one that gets saved. It then inserts each price whose tariff mode
        /// belongs to the article's price type.
        /// </summary>
        private async Task InsertArticlePrices()
        {
            ArticlePricesForAllTariff[0]= ArticlePriceSV;
            ArticlePricesForAllTariff[1]= ArticlePricePPmax;
            ArticlePricesForAllTariff[2]= ArticlePricePPmin;
            ArticlePricesForAllTariff[3]= ArticlePriceTariff;
            ArticlePricesForAllTariff[4]= ArticlePriceBuyingPrice;
            ArticlePricesForAllTariff[5]= ArticlePriceSellingPrice;
            ArticlePricesForAllTariff[6]= ArticlePriceTime;

            // Tariff modes are fetched again here because the price-type match needs each mode's
            // IdPriceType.
            List<TariffMode> responseTariffModes = await _endpointFactory.TreatmentEndpoint.GetAllTariffModes();
            BindableCollection<TariffMode> tt = new BindableCollection<TariffMode>(
                responseTariffModes
                );

            foreach (ArticlePrice ap in ArticlePricesForAllTariff)
            {
                // Every price gets the new article id, even ones that are then skipped.
                ap.IdArticle = CustomArticle.IdArticle;
                if (tt.Any(x => x.IdTariffMode == ap.IdTarifMode && x.IdPriceType == CustomArticle.IdPriceType))
                {
                    await _endpointFactory.ArticleEndPoint.InsertArticlePrice(ap);
                }
            }
        }

        /// <summary>
        /// Group combo handler: in non-custom catalogs it rebuilds the number from the selected
        /// group's letter; in custom catalogs it does nothing.
        /// </summary>
        public void ArticleLetterChange(ComboBox sender)
        {
            if (!ClinicArticleCatalog.IsCustom)
            {
                if (sender == null || sender.SelectedItem == null) return;
                ArticleGroup at = sender.SelectedItem as ArticleGroup;
                FillArticleNoDependingOnArticleGroup(at);
            }
        }

        /// <summary>
        /// Reloads the shared articles and returns one more than the highest custom number, read
        /// from each number after RemoveNonDigit: with "A-9005" as the highest it returns "A-9006".
        /// A maximum of 0 gives "A-9001", and any failure, including an empty list, gives "A-9000".
        /// </summary>
        private async Task<string> GetNextCustomArticleNoAsync()
        {
            try
            {
                await SharedData.LoadArticles(
                SharedData.EndpointFactory,
                SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2),
                SharedData.SelectedClinic.IdClinic
                );
                int num = SharedData.ArticlesCustom.Max(a => int.Parse(a.No.RemoveNonDigit()));
                num = num == 0 ? 9000 : num;
                return $"A-{num + 1}";
            }
            catch (Exception)
            {

                return "A-9000";
            }

        }
        /// <summary>
        /// Like the custom variant, but it uses only active articles in the current main group and
        /// returns a bare number: a highest "4711" gives "4712". A maximum of 0 gives "9001", and
        /// any failure gives "9000".
        /// </summary>
        private async Task<string> GetNextDHArticleNoAsync()
        {
            try
            {
                await SharedData.LoadArticles(
                SharedData.EndpointFactory,
                SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2),
                SharedData.SelectedClinic.IdClinic
                );
                int num = SharedData.Articles
                    .Where(a => a.IdArticleMainGroup == CustomArticle.IdArticleMainGroup && a.Active == true)
                    .Max(x => int.Parse(x.No));
                num = num == 0 ? 9000 : num;
                return $"{num + 1}";
            }
            catch (Exception)
            {

                return "9000";
            }
        }
        /// <summary>
        /// Compares in the stored form, adding "A-" unless the number already starts with 'A', so
        /// "9001" and "A-9001" count as the same number.
        /// </summary>
        private bool IsCustomArticleNoDouble()
        {
            string savedNo = No.StartsWith('A') ? No : ("A-" + No);
            return SharedData.ArticlesCustom
                .Where(a => a.No == savedNo)
                .Any(); ;
        }
        /// <summary>
        /// A number is a duplicate only within the same catalog as the clinic's current catalog.
        /// </summary>
        private bool IsCatalogArticleNoDouble()
        {
            return SharedData.Articles
                .Where(a => a.IdArticleCatalog == ClinicArticleCatalog.IdArticleCatalog 
                & a.No == No).Any(); ;
        }

        /// <summary>
        /// Builds the number from the group letter, with 'X' when the group has none. Prefix groups
        /// replace the first character ("B1234" with 'C' gives "C1234"), and an empty number
        /// becomes "C.nnnn". Other groups insert the letter before a trailing ".n".
        /// </summary>
        private void FillArticleNoDependingOnArticleGroup(ArticleGroup at)
        {
            var articleGroupLetter = at.Letter.GetValueOrDefault('X');
            char prefix;
            if (at.IsPrefix)
            {
                if (CustomArticle.No.Length > 0)
                {
                    prefix = articleGroupLetter;
                    No = $"{prefix}"+CustomArticle.No.Substring(1);
                }
                else
                {
                    prefix = articleGroupLetter;
                    No = $"{prefix}.nnnn";
                }
            }
            else
            {
                // Non-prefix groups with an empty number leave No unchanged, and that value is
                // still copied into CustomArticle.No.
                if (CustomArticle.No.Length > 0)
                {
                    if (CustomArticle.No.Any(char.IsLetter))
                    {
                        // Cuts off the previous letter and its last dot: "12.B.n" has its last dot
                        // at 4, keeps "12." and with 'C' becomes "12.C.n". A number without
                        // letters such as "123" becomes "123.C.n".
                        int indexOfLast = CustomArticle.No.LastIndexOf('.');
                        prefix = articleGroupLetter;
                        No = $"{CustomArticle.No.Substring(0, indexOfLast - 1)}{prefix}.n";
                    }
                    else
                    {
                        prefix = articleGroupLetter;
                        No = $"{CustomArticle.No}.{prefix}.n";
                    }
                    
                }
            }
            CustomArticle.No = No;
        }

        /// <summary>
        /// Main-group combo handler: it refilters the group list for the selected main group,
        /// selects its first group and notifies the view, so the group combo follows. Errors are
        /// logged and swallowed.
        /// </summary>
        public void MainGroupChange(ComboBox sender)
        {
            try
            {
                if (!ClinicArticleCatalog.IsCustom)
                {
                    ArticleMainGroup amg = sender.SelectedItem as ArticleMainGroup;
                    ArticleGroups = new BindableCollection<ArticleGroup>(
                        ArticleGroupsAll
                            .Where(x => x.IdArticleMainGroup == amg.IdArticleMainGroup)
                            .ToList()
                        );
                    CustomArticle.IdArticleGroup = ArticleGroups.FirstOrDefault()?.IdArticleGroup;
                    NotifyOfPropertyChange(() => CustomArticle);
                    // No group is passed, so only the DH and Artikel catalogs get a new number
                    // here; DENTOTAR keeps its current number until a group is chosen. The call is
                    // not awaited.
                    CalculateArticleNoAsync();
                }
                else
                {
                    CustomArticleMainGroup amg = sender.SelectedItem as CustomArticleMainGroup;
                    CustomArticleGroups = new BindableCollection<CustomArticleGroup>(
                        CustomArticleGroupsAll
                            .Where(x=>
                                x.IdCustomArticleMainGroup == amg.IdCustomArticleMainGroup)
                            .ToList()
                        );
                    CustomArticle.IdCustomArticleGroup = CustomArticleGroups.FirstOrDefault()?.IdCustomArticleGroup;
                    NotifyOfPropertyChange(() => CustomArticle);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "NO");
                return;
            }
        }

        /// <summary>
        /// Proposes a number only for articles not yet saved (empty IdArticle). Each of the three
        /// catalog checks is separate, so at most the branch matching the catalog id runs. Errors
        /// are logged and rethrown.
        /// </summary>
        private async Task CalculateArticleNoAsync(ArticleGroup group = null)
        {
            try
            {
                if (CustomArticle.IdArticleCatalog == (int)Enums.ArticleCatalogs.DHTarif &&
                    string.IsNullOrEmpty(CustomArticle.IdArticle))
                {
                    CustomArticle.No = await GetNextDHArticleNoAsync();
                    No = CustomArticle.No;
                    NotifyOfPropertyChange(()=>CustomArticle);
                }

                // DENTOTAR numbers come from the group letter, so this branch needs a group.
                if(CustomArticle.IdArticleCatalog == (int)Enums.ArticleCatalogs.DENTOTAR &&
                    string.IsNullOrEmpty(CustomArticle.IdArticle) &&
                    group != null)
                {
                    FillArticleNoDependingOnArticleGroup(group);
                }

                if(CustomArticle.IdArticleCatalog == (int)Enums.ArticleCatalogs.Artikel &&
                    string.IsNullOrEmpty(CustomArticle.IdArticle))
                {
                    CustomArticle.No = await GetNextCustomArticleNoAsync();
                    No = CustomArticle.No;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Get next no");
                throw;
            }
        }
        /// <summary>
        /// Price-type combo handler: it stores the selection and shows only the matching panel (1
        /// shows points, 2 shows price, 3 shows time); a null or unknown type hides all three.
        /// </summary>
        public void PriceTypeChange(ComboBox sender)
        {
            try
            {
                SelectedPriceType = sender.SelectedItem as PriceType;
                if (SelectedPriceType != null)
                {
                    switch (SelectedPriceType.IdPriceType)
                    {
                        case 1:
                            Points = Visibility.Visible;
                            Price = Visibility.Collapsed;
                            Time = Visibility.Collapsed;
                            break;
                        case 2:
                            Points = Visibility.Collapsed;
                            Price = Visibility.Visible;
                            Time = Visibility.Collapsed;
                            break;
                        case 3:
                            Points = Visibility.Collapsed;
                            Price = Visibility.Collapsed;
                            Time = Visibility.Visible;
                            break;
                        default:
                            Points = Visibility.Collapsed;
                            Price = Visibility.Collapsed;
                            Time = Visibility.Collapsed;
                            break;
                    }
                }
                else
                {
                    Points = Visibility.Collapsed;
                    Price = Visibility.Collapsed;
                    Time = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
                return;
            }
        }
        /// <summary>
        /// IDataErrorInfo validation: returning null marks a property valid. Only "No" is checked,
        /// and only for new articles, where an empty or duplicate number returns the message "No".
        /// </summary>
        public string this[string name] 
        {
            get 
            {
                string valid = null;

                switch (name)
                {
                    case "No":
                        if (isAddingNew)
                        {
                            // The duplicate check depends on the catalog kind: custom catalogs
                            // compare the "A-" form against the custom articles, and other
                            // catalogs compare against articles in the same catalog.
                            if(string.IsNullOrEmpty(No) ||
                                (ClinicArticleCatalog.IsCustom && IsCustomArticleNoDouble()) ||
                                (!ClinicArticleCatalog.IsCustom && IsCatalogArticleNoDouble()))
                            {
                                return "No";
                            }
                        }
                        break;
                    default: 
                        break;
                }

                return valid;
            }
        }
        /// <summary>
        /// No object-level error is reported; all validation happens per property in the indexer.
        /// </summary>
        public string Error => null;
        /// <summary>
        /// The number as shown and validated in the view; validation reruns whenever this raises a
        /// property change.
        /// </summary>
        public string No
        {
            get => _no;
            set
            {
                _no = value;
                NotifyOfPropertyChange(() => No);
            }
        }

        public string SaveClicked
        {
            get => _saveClicked;
            set
            {
                _saveClicked = value;
                NotifyOfPropertyChange(() => SaveClicked);
            }
        }

        /// <summary>
        /// Its IsCustom flag decides almost every branch: which group lists are used, how numbers
        /// are made and checked, and which controls are visible.
        /// </summary>
        public Clinic_ArticleCatalog ClinicArticleCatalog
        {
            get => _clinicArticleCatalog;
            set
            {
                _clinicArticleCatalog = value;
                NotifyOfPropertyChange(() => ClinicArticleCatalog);
            }
        }

        public BindableCollection<ArticleMainGroup> ArticleMainGroups
        {
            get => _ArticleMainGroups;
            set
            {
                _ArticleMainGroups = value;
                NotifyOfPropertyChange(() => ArticleMainGroups);
            }
        }

        public BindableCollection<ArticleMainGroup> ArticleMainGroupsAll
        {
            get => _ArticleMainGroupsAll;
            set
            {
                _ArticleMainGroupsAll = value;
                NotifyOfPropertyChange(() => ArticleMainGroupsAll);
            }
        }

        public BindableCollection<ArticleGroup> ArticleGroups
        {
            get => _ArticleGroups;
            set
            {
                _ArticleGroups = value;
                NotifyOfPropertyChange(() => ArticleGroups);
            }
        }

        public BindableCollection<ArticleGroup> ArticleGroupsAll
        {
            get => _ArticleGroupsAll;
            set
            {
                _ArticleGroupsAll = value;
                NotifyOfPropertyChange(() => ArticleGroupsAll);
            }
        }
       
        public TariffMode SelectedTariffMode
        {
            get => _selectedTariffMode;
            set
            {
                _selectedTariffMode = value;
                NotifyOfPropertyChange(() => SelectedTariffMode);
            }
        }
        /// <summary>
        /// Decides which named prices DeleteAndInsertArticlePrices writes when an existing article
        /// is saved.
        /// </summary>
        public PriceType SelectedPriceType
        {
            get => _selectedPriceType;
            set
            {
                _selectedPriceType = value;
                NotifyOfPropertyChange(() => SelectedPriceType);
            }
        }

        public BindableCollection<PriceType> PriceTypes
        {
            get => _PriceTypes;
            set
            {
                _PriceTypes = value;
                NotifyOfPropertyChange(() => PriceTypes);
            }
        }
        public BindableCollection<TariffMode> TariffModes
        {
            get => _TariffModes;
            set
            {
                _TariffModes = value;
                NotifyOfPropertyChange(() => TariffModes);
            }
        }
        /// <summary>
        /// Points, Price and Time are the visibilities of the three price panels; PriceTypeChange
        /// shows at most one of them.
        /// </summary>
        public Visibility Points
        {
            get => _points;
            set
            {
                _points = value;
                NotifyOfPropertyChange(() => Points);
            }
        }
        public Visibility Price
        {
            get => _price;
            set
            {
                _price = value;
                NotifyOfPropertyChange(() => Price);
            }
        }
        public Visibility Time
        {
            get => _time;
            set
            {
                _time = value;
                NotifyOfPropertyChange(() => Time);
            }
        }

        public ArticlePrice SelectedArticlePrice
        {
            get => _selectedArticlePrice;
            set
            {
                _selectedArticlePrice = value;
                NotifyOfPropertyChange(() => SelectedArticlePrice);
            }
        }

        /// <summary>
        /// The named price properties below are bound to the view; each one refers to a slot of
        /// ArticlePricesForAllTariff, with SV at slot 0 through Time at slot 6.
        /// </summary>
        public ArticlePrice ArticlePriceSV
        {
            get => _ArticlePriceSV;
            set
            {
                _ArticlePriceSV = value;
                NotifyOfPropertyChange(() => ArticlePriceSV);
            }
        }
        public ArticlePrice ArticlePricePPmax
        {
            get => _ArticlePricePPmax;
            set
            {
                _ArticlePricePPmax = value;
                NotifyOfPropertyChange(() => ArticlePricePPmax);
            }
        }
        public ArticlePrice ArticlePricePPmin
        {
            get => _ArticlePricePPmin;
            set
            {
                _ArticlePricePPmin = value;
                NotifyOfPropertyChange(() => ArticlePricePPmin);
            }
        }
        public ArticlePrice ArticlePriceTariff
        {
            get => _ArticlePriceTariff;
            set
            {
                _ArticlePriceTariff = value;
                NotifyOfPropertyChange(() => ArticlePriceTariff);
            }
        }
        public ArticlePrice ArticlePriceBuyingPrice
        {
            get => _ArticlePriceBuyingPrice;
            set
            {
                _ArticlePriceBuyingPrice = value;
                NotifyOfPropertyChange(() => ArticlePriceBuyingPrice);
            }
        }
        public ArticlePrice ArticlePriceSellingPrice
        {
            get => _ArticlePriceSellingPrice;
            set
            {
                _ArticlePriceSellingPrice = value;
                NotifyOfPropertyChange(() => ArticlePriceSellingPrice);
            }
        }
        public ArticlePrice ArticlePriceTime
        {
            get => _ArticlePriceTime;
            set
            {
                _ArticlePriceTime = value;
                NotifyOfPropertyChange(() => ArticlePriceTime);
            }
        }

        public BindableCollection<ArticlePrice> ArticlePrices
        {
            get => _ArticlePrices;
            set
            {
                _ArticlePrices = value;
                NotifyOfPropertyChange(() => ArticlePrices);
            }
        }
        public BindableCollection<ArticlePrice> ArticlePricesForAllTariff
        {
            get => _ArticlePricesForAllTariff;
            set
            {
                _ArticlePricesForAllTariff = value;
                NotifyOfPropertyChange(() => ArticlePricesForAllTariff);
            }
        }
        public BindableCollection<ArticlePrice> ArticlePricesPerArticle
        {
            get => _ArticlePricesPerArticle;
            set
            {
                _ArticlePricesPerArticle = value;
                NotifyOfPropertyChange(() => ArticlePricesPerArticle);
            }
        }

        public OfficialArticle SelectedOfficialArticle
        {
            get => _selectedOfficialArticle;
            set
            {
                _selectedOfficialArticle = value;
                NotifyOfPropertyChange(() => SelectedOfficialArticle);
            }
        }

        /// <summary>
        /// False for OFFICIAL-source articles and for main groups that are not editable.
        /// </summary>
        public bool AllowedEditig
        {
            get => _allowedEditig;
            set
            {
                _allowedEditig = value;
                NotifyOfPropertyChange(() => AllowedEditig);
            }
        }
        /// <summary>
        /// The main group can be chosen only when creating a brand-new article; the other paths set
        /// this to false.
        /// </summary>
        public bool AllowedChangingMain
        {
            get => _allowedChangingMain;
            set
            {
                _allowedChangingMain = value;
                NotifyOfPropertyChange(() => AllowedChangingMain);
            }
        }
        public bool IsArticleNoEnabled
        {
            get => _isArticleNoEnabled;
            set
            {
                _isArticleNoEnabled = value;
                NotifyOfPropertyChange(() => IsArticleNoEnabled);
            }
        }
        /// <summary>
        /// Title prefix such as "ADDING CUSTOM " or "VIEW OF OFFICIAL ", chosen by the constructor
        /// path.
        /// </summary>
        public string ArticleT
        {
            get => _articleT;
            set
            {
                _articleT = value;
                NotifyOfPropertyChange(() => ArticleT);
            }
        }
        /// <summary>
        /// IsOfficialCatalog and IsCustomCatalog are always set as an opposite pair, so only one
        /// set of group controls shows.
        /// </summary>
        public Visibility IsOfficialCatalog
        {
            get => _isOfficialCatalog;
            set
            {
                _isOfficialCatalog = value;
                NotifyOfPropertyChange(() => IsOfficialCatalog);
            }
        }
        public Visibility IsCustomCatalog
        {
            get => _isCustomCatalog;
            set
            {
                _isCustomCatalog = value;
                NotifyOfPropertyChange(() => IsCustomCatalog);
            }
        }

        public BindableCollection<CustomArticleMainGroup> CustomArticleMainGroups
        {
            get => _CustomArticleMainGroups;
            set
            {
                _CustomArticleMainGroups = value;
                NotifyOfPropertyChange(() => CustomArticleMainGroups);
            }
        }

        public BindableCollection<CustomArticleMainGroup> CustomArticleMainGroupsAll
        {
            get => _CustomArticleMainGroupsAll;
            set
            {
                _CustomArticleMainGroupsAll = value;
                NotifyOfPropertyChange(() => CustomArticleMainGroupsAll);
            }
        }

        public BindableCollection<CustomArticleGroup> CustomArticleGroups
        {
            get => _CustomArticleGroups;
            set
            {
                _CustomArticleGroups = value;
                NotifyOfPropertyChange(() => CustomArticleGroups);
            }
        }

        public BindableCollection<CustomArticleGroup> CustomArticleGroupsAll
        {
            get => _CustomArticleGroupsAll;
            set
            {
                _CustomArticleGroupsAll = value;
                NotifyOfPropertyChange(() => CustomArticleGroupsAll);
            }
        }

        /// <summary>
        /// Closes the dialog with a false result and without saving.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }
    }
}
