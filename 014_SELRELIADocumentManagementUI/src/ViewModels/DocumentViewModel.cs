using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System.IO;
using SELRELIA.Translations;
using SELRELIA.Library.Api;
using SELRELIA.Library.Services;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.DocumentManagementUI.Views;
using SELRELIA.DocumentManagementUI.FileConverters;
using PelleZo.ApiResponse;
using Syncfusion.UI.Xaml.TreeView;
using Microsoft.Web.WebView2.Wpf;
using SELRELIA.Library.Classes;
using Syncfusion.UI.Xaml.TreeView.Engine;
using PelleZo.ApiRequest;

namespace SELRELIA.DocumentManagementUI.ViewModels
{
    /// <summary>
    /// Screen whose public methods and properties are bound by its view; it holds the selected
    /// clinic, the person and all selection state for the document tree.
    /// </summary>
    public class DocumentViewModel : Screen
    {

        /// <summary>
        /// Source of DocumentEndpoint and MessagesEndPoint for every server call; it is set once in
        /// the constructor.
        /// </summary>
        private readonly EndpointFactory _endpointFactory;

        /// <summary>
        /// Data owner id sent to GetDocumentMainCategoryForDataOwner; it stays 0 unless the
        /// constructor receives a person, which sets it to 1.
        /// </summary>
        private int IdDataOwner = 0;
        /// <summary>
        /// Counts the automatic expand-and-select operations shared by SetCategory and
        /// CategoryExpanded; once it reaches 2, neither touches IsExpanded or IsSelected again. For
        /// example, a click on a main category raises it to 1 and the following category click
        /// raises it to 2; later clicks leave the tree as the user set it.
        /// </summary>
        private int _expandCounter = 0;


        private Clinic _selectedClinic;
        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set { _selectedClinic = value; NotifyOfPropertyChange(() => SelectedClinic); }
        }

        private List<DocumentCategory> _allCategories;
        public List<DocumentCategory> AllCategories
        {
            get { return _allCategories; }
            set { _allCategories = value; NotifyOfPropertyChange(() => AllCategories); }
        }

        /// <summary>
        /// Upload tool tip text with an arrow appended; UploadFolderModeVisibility copies it into
        /// UploadScanToolTipText when upload folder mode becomes visible.
        /// </summary>
        private String _uploadToolTip = Resources.uploadToolTip + "  ⬅";

        private string _scanToolTip = Resources.scanToolTip + "  ⬅";

        private string _uploadFolderPath;
        public string UploadFolderPath
        {
            get { return _uploadFolderPath; }
            set { _uploadFolderPath = value; NotifyOfPropertyChange(() => UploadFolderPath); }
        }


        /// <summary>
        /// Folder where DownloadFile writes documents for preview and sending. Files are named by
        /// the document file name alone, so a later document with the same name replaces the
        /// earlier file.
        /// </summary>
        string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Converter that turns html files and images into HTML strings for WebView2 in
        /// PreviewFileFromPath.
        /// </summary>
        FileConverter c = new FileConverter();


        // Person which is passed to view model
        private Person _person;
        public Person Person
        {
            get { return _person; }
            set { _person = value; NotifyOfPropertyChange(() => Person); }
        }

        private BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set { _practitioners = value; NotifyOfPropertyChange(() => Practitioners); }
        }

        private bool _documentPreviewMode;
        public bool DocumentPreviewMode
        {
            get { return _documentPreviewMode; }
            set { _documentPreviewMode = value; NotifyOfPropertyChange(() => DocumentPreviewMode); }
        }

        private bool _imageTooLarge;
        public bool ImageTooLarge
        {
            get { return _imageTooLarge; }
            set { _imageTooLarge = value; NotifyOfPropertyChange(() => ImageTooLarge); }
        }

        private BindableCollection<DocumentCategory> _categoriesInSelectedMainCategory;
        public BindableCollection<DocumentCategory> CategoriesInSelectedMainCategory
        {
            get { return _categoriesInSelectedMainCategory; }
            set { _categoriesInSelectedMainCategory = value; NotifyOfPropertyChange(() => CategoriesInSelectedMainCategory); }
        }
        

        #region Tree view data binding methods

        private object _selectedTreeItem;

        /// <summary>
        /// Main entry for tree selection, also reached through Navigation. The setter clears every
        /// selection first and then rebuilds the one that matches the item's type, so nothing from
        /// the previous item survives.
        /// </summary>
        public object SelectedTreeItem
        {
            get { return _selectedTreeItem; }
            set
            {
                _selectedTreeItem = value;
                NotifyOfPropertyChange(() => SelectedTreeItem);
                
                // Reset all derived state. The two collections are cleared through their fields,
                // so their change notifications are raised once, at the end of the setter, with
                // the final value.
                SelectedDocument = null;
                SelectedCategory = null;
                SelectedMainCategory = null;
                _documentsInSelectedCategory = null;
                _categoriesInSelectedMainCategory = null;

                if (value is DocumentMainCategory mainCategory)
                {
                    SelectedMainCategory = mainCategory;
                    // A main category fills the category list and leaves the document list null.
                    _categoriesInSelectedMainCategory = new BindableCollection<DocumentCategory>(mainCategory.CategoryList);
                    DocumentPreviewMode = false;

                    CategoryExpanded(mainCategory);
                }
                else if (value is DocumentCategory category)
                {
                    SelectedCategory = category;
                    // The parent is found by id in MainCategories; a category whose main category
                    // is not loaded leaves SelectedMainCategory null and CurrentPath empty.
                    SelectedMainCategory = MainCategories.FirstOrDefault(mc => mc.IdDocumentMainCategory == category.IdDocumentMainCategory);
                    _documentsInSelectedCategory = new BindableCollection<Document>(category.Documents);
                    DocumentPreviewMode = false;

                    CategoryExpanded(category);
                }
                else if (value is Document document)
                {
                    // The preview is started, and the setter goes on without waiting for it;
                    // DocumentPreviewMode becomes true only after PreviewFile finishes.
                    PreviewFileForAsync(document);
                    //Only for when in document view mode as in upload mode this throws errors.
                    DocumentCategory parentCategory = MainCategories.SelectMany(mc => mc.CategoryList).FirstOrDefault(c => c.IdDocumentCategory == document.IdDocumentCategory);
                    SelectedCategory = parentCategory;
                    // If no category matches the document's IdDocumentCategory, parentCategory is
                    // null, and the ?. makes SelectedMainCategory null as well.
                    SelectedMainCategory = MainCategories.FirstOrDefault(mc => mc.IdDocumentMainCategory == parentCategory?.IdDocumentMainCategory);
                    SelectedDocument = document;
                }

                // Assigning through the properties here raises the notifications skipped above;
                // CurrentPath is computed, so it needs its own notification.
                CategoriesInSelectedMainCategory = _categoriesInSelectedMainCategory;
                DocumentsInSelectedCategory = _documentsInSelectedCategory;
                NotifyOfPropertyChange(() => CurrentPath);
            }
        }
        #endregion


        #region Tree view Selected binding setters to avoid behavior
        // Event handling falls back to the main Category setter when a document, meaning the selected Tree view item is updated. 
        private DocumentCategory _selectedCategoryItem;
        /// <summary>
        /// Unlike SelectedTreeItem, this setter does not clear the other selections first.
        /// SelectedDocument and CategoriesInSelectedMainCategory keep their previous values, and a
        /// null value is stored but otherwise ignored.
        /// </summary>
        public DocumentCategory SelectedCategoryItem
        {
            get { return _selectedCategoryItem; }
            set
            {
                _selectedCategoryItem = value;
                NotifyOfPropertyChange(() => SelectedCategoryItem);

                if (value != null)
                {
                    SelectedCategory = value;
                    SelectedMainCategory = MainCategories.FirstOrDefault(mc => mc.IdDocumentMainCategory == value.IdDocumentMainCategory);
                    DocumentsInSelectedCategory = new BindableCollection<Document>(value.Documents);
                    DocumentPreviewMode = false;

                    NotifyOfPropertyChange(() => CurrentPath);
                    NotifyOfPropertyChange(() => CategoriesInSelectedMainCategory);
                    NotifyOfPropertyChange(() => DocumentsInSelectedCategory);
                }
            }
        }


        private Document _selectedDocumentItem;
        /// <summary>
        /// DocumentPreviewMode is set before the preview is requested. PreviewFile is started
        /// without waiting, and the parent category and main category are then looked up by id as
        /// in SelectedTreeItem.
        /// </summary>
        public Document SelectedDocumentItem
        {
            get { return _selectedDocumentItem; }
            set
            {
                _selectedDocumentItem = value;
                NotifyOfPropertyChange(() => SelectedDocumentItem);
                if (value != null)
                {
                    DocumentPreviewMode = true;
                    //Only for when in document view mode as in upload mode this throws errors.
                    PreviewFile(value); 
                    DocumentCategory parentCategory = MainCategories.SelectMany(mc => mc.CategoryList).FirstOrDefault(c => c.IdDocumentCategory == value.IdDocumentCategory);
                    SelectedCategory = parentCategory;
                    SelectedMainCategory = MainCategories.FirstOrDefault(mc => mc.IdDocumentMainCategory == parentCategory?.IdDocumentMainCategory);
                    SelectedDocument = value;
                    NotifyOfPropertyChange(() => CurrentPath);
                    NotifyOfPropertyChange(() => CategoriesInSelectedMainCategory);
                    NotifyOfPropertyChange(() => DocumentsInSelectedCategory);

                }
            }
        }
        #endregion

        private Document _selectedDocument;
        public Document SelectedDocument
        {
            get { return _selectedDocument; }
            set { _selectedDocument = value; NotifyOfPropertyChange(() => SelectedDocument); }
        }

        private DocumentCategory _selectedCategory;
        public DocumentCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; NotifyOfPropertyChange(() => SelectedCategory); }
        }

        private DocumentMainCategory _selectedMainCategory;
        public DocumentMainCategory SelectedMainCategory
        {
            get { return _selectedMainCategory; }
            set { _selectedMainCategory = value; NotifyOfPropertyChange(() => SelectedMainCategory); }
        }

        /// <summary>
        /// Builds the breadcrumb from the three selections and stops at the first one that is null.
        /// For example, main "Reports", category "Lab" and document "Blood" give "Reports / Lab /
        /// Blood"; with no document the result is "Reports / Lab". A document selected without a
        /// category is not shown.
        /// </summary>
        public string CurrentPath
        {
            get
            {
                if (SelectedMainCategory != null)
                {
                    if (SelectedCategory != null)
                    {
                        if (SelectedDocument == null)
                        {
                            return SelectedMainCategory.Name + " / " + SelectedCategory.Name;
                        }
                        return $"{SelectedMainCategory.Name} / {SelectedCategory.Name} / {SelectedDocument.Name}";
                    }
                    return SelectedMainCategory.Name;
                }
                return string.Empty;
            }
        }

        private BindableCollection<Document> _documentsInSelectedCategory;
        public BindableCollection<Document> DocumentsInSelectedCategory
        {
            get { return _documentsInSelectedCategory; }
            set { _documentsInSelectedCategory = value; NotifyOfPropertyChange(() => DocumentsInSelectedCategory); }
        }

        private BindableCollection<Document> _documents;
        public BindableCollection<Document> Documents
        {
            get { return _documents; }
            set { _documents = value; NotifyOfPropertyChange(() => Documents); }
        }

        private BindableCollection<Document> _documentsToUpload;
        public BindableCollection<Document> DocumentsToUpload
        {
            get { return _documentsToUpload; }
            set { _documentsToUpload = value; NotifyOfPropertyChange(() => DocumentsToUpload); }
        }


        private BindableCollection<DocumentCategory> _categories;
        public BindableCollection<DocumentCategory> Categories
        {
            get { return _categories; }
            set { _categories = value; NotifyOfPropertyChange(() => Categories); }
        }

        private BindableCollection<DocumentMainCategory> _mainCategories;
        public BindableCollection<DocumentMainCategory> MainCategories
        {
            get { return _mainCategories; }
            set { _mainCategories = value; NotifyOfPropertyChange(() => MainCategories); }
        }


        /// <summary>
        /// Grid placement values bound by the view; UploadModeVisibility switches them between 3/3
        /// and 2/4.
        /// </summary>
        private int _viewRow = 3;

        public int ViewRow
        {
            get { return _viewRow; }
            set { _viewRow = value; NotifyOfPropertyChange(() => ViewRow); }
        }

        private int _viewRowSpan = 3;

        public int ViewRowSpan
        {
            get { return _viewRowSpan; }
            set { _viewRowSpan = value; NotifyOfPropertyChange(() => ViewRowSpan); }
        }


        private Visibility _buttonsVisibility;
        public Visibility ButtonsVisibility
        {
            get { return _buttonsVisibility; }
            set { _buttonsVisibility = value; NotifyOfPropertyChange(() => ButtonsVisibility); }
        }

        private Visibility _uploadScannedVisibility;
        public Visibility UploadScannedVisibility
        {
            get { return _uploadScannedVisibility; }
            set { _uploadScannedVisibility = value; NotifyOfPropertyChange(() => UploadScannedVisibility); }
        }

        private Visibility _uploadFolderModeVisibility;
        public Visibility UploadFolderModeVisibility
        {
            get { return _uploadFolderModeVisibility; }
            set 
            { 
                _uploadFolderModeVisibility = value;
                // Only the Visible case rewrites the text and tool tip; other values leave the
                // last text in place.
                if (value == Visibility.Visible)
                {
                    UploadScanText = Resources.dragDropMessageUpload;
                    UploadScanToolTipText = _uploadToolTip;
                }
                NotifyOfPropertyChange(() => UploadFolderModeVisibility); 
            }
        }

        private string _uploadScanText;
        public string UploadScanText
        {
            get { return _uploadScanText; }
            set { _uploadScanText = value; NotifyOfPropertyChange(() => UploadScanText); }
        }

        private string _uploadScanToolTipText;
        public string UploadScanToolTipText
        {
            get { return _uploadScanToolTipText; }
            set { _uploadScanToolTipText = value; NotifyOfPropertyChange(() => UploadScanToolTipText); }
        }

        private Visibility _modifyButtonsVisibility;
        public Visibility ModifyButtonsVisibility
        {
            get { return _modifyButtonsVisibility; }
            set { _modifyButtonsVisibility = value; NotifyOfPropertyChange(() => ModifyButtonsVisibility); }
        }

        private Visibility _uploadModeVisibility;
        public Visibility UploadModeVisibility
        {
            get { return _uploadModeVisibility; }
            set 
            { 
                _uploadModeVisibility = value;
                // Both layouts end on the same row (3 + 3 = 2 + 4 = 6), so leaving upload mode
                // makes the bound element start one row higher and span one more row.
                if (value == Visibility.Visible)
                {
                    ViewRow = 3;
                    ViewRowSpan = 3;
                }
                else
                {
                    ViewRow= 2;
                    ViewRowSpan= 4;
                }
                NotifyOfPropertyChange(() => UploadModeVisibility); 
            }
        }

        /// <summary>
        /// Set by WebView2Loaded from the view's control. PreviewFileFromPath and
        /// CleanPreviewWindow reach it through ?., so until then they do nothing.
        /// </summary>
        private WebView2 _webView;
        public WebView2 WebView
        {
            get { return _webView; }
            set { _webView = value; NotifyOfPropertyChange(() => _webView); }
        }

        private Visibility _selectedDocButtonsVisibility;

        public Visibility SelectedDocButtonsVisibility
        {
            get { return _selectedDocButtonsVisibility; }
            set { _selectedDocButtonsVisibility = value; NotifyOfPropertyChange(() => SelectedDocButtonsVisibility); }
        }

        /// <summary>
        /// Starts LoadMainCategories without awaiting it, so the constructor returns while
        /// categories and documents are still being fetched; MainCategories stays null until the
        /// first request completes.
        /// </summary>
        public DocumentViewModel(EndpointFactory endpointFactory, Clinic selectedClinic, Person person = null)
        {

            _endpointFactory = endpointFactory;
            _selectedClinic = selectedClinic;

            // The upload folder path and the practitioner list are read once from shared settings
            // at construction.
            UploadFolderPath = ClientSettingsManager.ClientSettings.UploadFolderPath;
            Practitioners = new BindableCollection<Employee>(SharedData.CompanyPractitioners);

            if (person != null)
            {
                Person = person;
                IdDataOwner = 1;
            }

            LoadMainCategories();
        }

        /// <summary>
        /// Selects and previews the first document in the first category of the first main category. (Called on load)
        /// </summary>
        public void SelectFirstDocument()
        {
            // Walks only the first main category and its first category; if that category has no
            // documents, nothing is selected, even when later categories have some.
            DocumentMainCategory firstMainCategory = MainCategories.FirstOrDefault();
            if (firstMainCategory != null)
            {
                DocumentCategory firstCategory = firstMainCategory.CategoryList.FirstOrDefault();
                if (firstCategory != null)
                {
                    Document firstDocument = firstCategory.Documents.FirstOrDefault();
                    if (firstDocument != null)
                    {
                        SelectedTreeItem = firstDocument;
                    }
                }
            }
        }

        // Load main categories
        public async Task LoadMainCategories()
        {
            // 2 as the unimposed fallback language id in default data table "LanguagesResources"
            List<DocumentMainCategory> mainCategoriesRequest;
            // Language 0 is replaced by the fallback only for the main category request;
            // AllCategories below is requested with SharedData.IdLanguage as it is.
            if(SharedData.IdLanguage == 0)
            {
                mainCategoriesRequest = await _endpointFactory.DocumentEndpoint.GetDocumentMainCategoryForDataOwner(IdDataOwner, 2);
                MainCategories = new BindableCollection<DocumentMainCategory>(mainCategoriesRequest);
            }
            else
            {
                mainCategoriesRequest = await _endpointFactory.DocumentEndpoint.GetDocumentMainCategoryForDataOwner(IdDataOwner, SharedData.IdLanguage);
                MainCategories = new BindableCollection<DocumentMainCategory>(mainCategoriesRequest);
            }
            // Some documents belong to no category, therefore we need this seperate function

            AllCategories = await _endpointFactory.DocumentEndpoint.GetDocumentCategories(SharedData.IdLanguage);
            // Documents are fetched one category at a time, each awaited before the next, and
            // stored on the category object itself.
            foreach (var item in MainCategories)
            {
               foreach (var category in item.CategoryList)
               {
                    await LoadDocuments(category);    
               }
            }

            // Runs only after every category's documents have been loaded, so the first document
            // can be found.
            SelectFirstDocument();
        }

        // Load documents to preview on first load or for when select a new main category
        public async Task MainCategorySwitched(object selectedItem)
        {
            // Dispatches by runtime type; any other object, including null or a document, is
            // ignored.
            if (selectedItem is DocumentMainCategory)
            {
                await ParentCategorySwitched((DocumentMainCategory)selectedItem);
            }
            else if (selectedItem is DocumentCategory)
            {
                await CategorySwitched((DocumentCategory)selectedItem);
            }



        }

        public async Task ParentCategorySwitched(DocumentMainCategory category)
        {
            if (category != null)
            {

                var documentCategory = category as DocumentMainCategory;

                if (documentCategory == null)
                    return;



                SelectedMainCategory = documentCategory;

                // Display buttons if has categories
                if (documentCategory.CategoryList != null && documentCategory.CategoryList.Any())
                {
                    // With categories present, the upload buttons and the scanning menu are
                    // hidden, and a placeholder category is built below so the documents of the
                    // whole main category can be shown.
                    ButtonsVisibility = Visibility.Hidden;
                    HideScanningMenu();
                    Documents?.Clear();

                    // The placeholder "Alle" carries only the main category id, and
                    // IdDocumentCategory is left unassigned. When that id is 0, LoadDocuments
                    // requests by IdMainCategory, and DocumentSelected later swaps in the
                    // document's real category.
                    DocumentCategory cat = new DocumentCategory();
                    cat.Name = "Alle";
                    cat.IdDocumentMainCategory = documentCategory.IdDocumentMainCategory;
                    await CategorySwitched(cat);

                }
                else
                {
                    // A main category without categories clears the category selection, the
                    // documents and the buttons.
                    SelectedCategory = null;
                    ButtonsVisibility = Visibility.Hidden;
                    HideScanningMenu();
                    Documents?.Clear();
                    SelectedDocButtonsVisibility = Visibility.Collapsed;
                } 
            }
        }

        // Load documents when select new category
        public async Task CategorySwitched(DocumentCategory category)
        {
            // Order matters: documents are loaded first so that SetCategory and the choice of
            // first document see the fresh list, and the preview is blanked before that document
            // is shown.
            if (category == null)
                return;


            await LoadDocuments(category);
            SetCategory(category);
            CleanPreviewWindow();
            // This reads the category's own list, which LoadDocuments has just filled.
            DocumentSelected(category.Documents?.FirstOrDefault());
        }

        public void HideScanningMenu()
        {
            // Collapsing UploadModeVisibility also sets ViewRow and ViewRowSpan to 2 and 4 through
            // that property's setter.
            UploadScannedVisibility = Visibility.Collapsed;
            ModifyButtonsVisibility = Visibility.Collapsed;
            UploadModeVisibility = Visibility.Collapsed;
        }

        // Load Documents
        public async Task LoadDocuments(DocumentCategory category)
        {
            try
            {
                // The request filters by the main category or by the category, never both. A
                // category with id 7 sends IdMainCategory 0 and IdCategory 7; the placeholder with
                // id 0 under main category 3 sends IdMainCategory 3 and IdCategory 0. File
                // contents are not requested, because DownloadFile fetches them later.
                List<Document> documentsRequest = await _endpointFactory.DocumentEndpoint.GetForRequest
                    (new DocumentRequest
                    {
                        IdMainCategory = category.IdDocumentCategory == 0 ? category.IdDocumentMainCategory : 0,
                        IdCategory = category.IdDocumentCategory > 0 ? category.IdDocumentCategory : 0,
                        IdPerson = Person.IdPerson,
                        WithContent = false
                    });

                // A new collection replaces the category's Documents; DeleteSelectedDocument and
                // UploadDocument reassign DocumentsInSelectedCategory afterwards to show it.
                category.Documents = new BindableCollection<Document>(documentsRequest);
               
                
            }
            catch (Exception ex)
            {
                // A failure is passed to ExceptionHelper.ErrorHandling and leaves the category's
                // previous Documents in place; callers continue as if loading had succeeded.
                ExceptionHelper.ErrorHandling(ex, "Load documents");
            }
        }

        /// <summary>
        /// SelectedMainCategory must already be set while the counter is below 2, because it is
        /// expanded and selected together with the category.
        /// </summary>
        private void SetCategory(DocumentCategory category)
        {
            SelectedCategory = category;
            if (_expandCounter < 2)
            {
                SelectedMainCategory.IsExpanded = true;
                SelectedMainCategory.IsSelected = true;
                SelectedCategory.IsExpanded = true;
                SelectedCategory.IsSelected = true;
                _expandCounter += 1;
            }

            // IsUploadAllowed decides whether the upload buttons show; when it is false, the
            // scanning menu and upload mode are hidden too.
            if (category.IsUploadAllowed)
            {
                ButtonsVisibility = Visibility.Visible;
            }
            else
            {
                ButtonsVisibility = Visibility.Hidden;
                HideScanningMenu();
            }
        }

        public async Task CleanPreviewWindow()
        {
            // Blanks the preview by navigating to about:blank; without a WebView or an initialised
            // CoreWebView2, nothing happens.
            WebView?.CoreWebView2?.Navigate($"about:blank");
        }

        public async Task DocumentSelected(Document document)
        {
            // Leaving upload mode calls CategorySwitched for the current category, which comes
            // back here. By then HideScanningMenu has collapsed UploadModeVisibility, so this
            // branch does not run a second time.
            if (UploadModeVisibility == Visibility.Visible)
            {
                ExitUpload();
            }

            // Null, for example from an empty category, hides the document and modify buttons and
            // stops; SelectedCategory must be set for the rest of the method.
            if (document == null)
            {
                SelectedDocButtonsVisibility = Visibility.Collapsed;
                ModifyButtonsVisibility = Visibility.Collapsed;
                return;
            }

            SelectedDocument = document;

            // Under the "Alle" placeholder the real category is taken from the document's category
            // id. The placeholder stays selected if no category under the main category matches.
            if (SelectedCategory.IdDocumentCategory == 0)
            {
                if (SelectedMainCategory.CategoryList.Any())
                {
                    DocumentCategory parentCategory = SelectedMainCategory.CategoryList.FirstOrDefault(c => c.IdDocumentCategory == SelectedDocument.IdDocumentCategory);

                    if (parentCategory != null)
                    {
                        SetCategory(parentCategory);
                    }
                }
            }


            // Modify buttons are shown only for a category that allows upload.
            if (SelectedCategory != null && SelectedCategory.IsUploadAllowed)
            {
                ModifyButtonsVisibility = Visibility.Visible;
            }

            SelectedDocButtonsVisibility = Visibility.Visible;
            await PreviewFile(document);
            
            
        }

        /// <summary>
        /// Hides the upload and scanning controls, clears Documents, and reloads the current
        /// category, which selects its first document again.
        /// </summary>
        public void ExitUpload()
        {
            ButtonsVisibility = Visibility.Hidden;
            HideScanningMenu();
            Documents?.Clear();
            CategorySwitched(SelectedCategory);
        }

        /// <summary>
        /// DocumentPreviewMode is set after the preview call returns; PreviewFile catches its own
        /// errors, so the flag is set even when the preview failed.
        /// </summary>
        public async Task PreviewFileForAsync(Document document = null, string fPath = null)
        {
            await PreviewFile(document, fPath);
            DocumentPreviewMode = true;
        }

        public async Task PreviewFile(Document document = null, string fPath = null)
        {
            try
            {
                var filePath = string.Empty;
                // A document is written to disk first and previewed by its Extension. A given path
                // is previewed by the extension taken from it without the leading dot: "scan.pdf"
                // gives ".pdf", then "pdf". A path with no extension makes Substring(1) throw, and
                // the catch below shows that error.
                if (fPath == null)
                {
                    if (document == null) return;
                    filePath = await DownloadFile(document);
                    await PreviewFileFromPath(filePath, document.Extension);
                }
                else
                {
                    filePath = fPath;
                    await PreviewFileFromPath(filePath, Path.GetExtension(filePath).Substring(1));
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        private async Task<string> DownloadFile(Document document)
        {
            // Bytes are fetched from the server only when the document does not already carry
            // them.
            if (document?.FileBytes == null)
            {
                document = await _endpointFactory.DocumentEndpoint.DownloadDocumentFile(document);
            }

            byte[] fileBytes = document?.FileBytes;
            // Only the last segment of the stored name is used, so "sub\a.pdf" is written as
            // "a.pdf" directly in appDataFolder; an empty name, "." or ".." is refused with an
            // exception.
            string fileName = Path.GetFileName(document.FileName);
            if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
            {
                throw new InvalidOperationException($"Invalid document file name: {document.FileName}");
            }
            string fPath = Path.Combine(appDataFolder, fileName);
            File.WriteAllBytes(fPath, fileBytes);

            return fPath;
        }

        public async Task PreviewFileFromPath(string filePath, string extension)
        {
            // Initialises CoreWebView2 when a control is assigned but not yet ready; with no
            // control at all, the navigation calls below do nothing.
            if (WebView != null && WebView.CoreWebView2 == null)
            {
                // The view's load event normally sets WebView. Only a control already assigned
                // from it is initialised here.
                await WebView.EnsureCoreWebView2Async();
            }

            // Matching is case-sensitive, and only the listed spellings are handled; "PNG" or
            // "PDF" falls through and leaves the preview unchanged.
            switch (extension)
            {
                case "html":
                    WebView?.CoreWebView2?.NavigateToString(c.GetHtml(filePath));
                    break;

                case "jpeg":
                case "jpg":
                case "png":
                case "JPG":
                case "bmp":
                case "BMP":
                    var htmlImage = c.ImageToHtml(filePath);

                    // An image whose HTML is longer than 1,500,000 characters is not shown;
                    // ImageTooLarge is raised instead, and the previous preview stays.
                    if (htmlImage.Length > 1500000)
                    {

                        ImageTooLarge = true;
                        return;
                    }
                    else
                    {
                        // A smaller image clears the flag left by an earlier large one.
                        if (ImageTooLarge)
                        {
                            ImageTooLarge = false;
                        }


                        WebView?.CoreWebView2?.NavigateToString(htmlImage);
                    }
                    break;

                case "docx":
                case "doc":
                    try
                    {
                        // Word files get no preview; a warning message is shown, and the error
                        // dialog appears only if showing that message fails.
                        DisplayInfoHelper.ShowShortInfoMessage(Resources.microsoftServiceUnavailable, true, InfoType.Warning);

                    }
                    catch (Exception ex)
                    {
                        ErrorView errorView = new ErrorView();
                        ErrorViewModel viewModel = new ErrorViewModel(_endpointFactory, "Fehler", "Die Vorschau des MS Word-Dokuments konnte nicht angezeigt werden. Sie können das Dokument weiterhin über die Schaltfläche „Herunterladen“ herunterladen und manuell öffnen.!", ex);
                        ViewModelBinder.Bind(viewModel, errorView, null);
                        errorView.ShowDialog();
                    }

                    break;

                case "pdf":
                    // PDFs are opened by navigating WebView2 to the file on disk rather than
                    // converting them to HTML.
                    WebView?.CoreWebView2?.Navigate(filePath);
                    break;
            }

            
        }

        public async Task WebView2Loaded(object source, EventArgs args)
        {
            try
            {
                // Only the first load captures the control; later Loaded events keep the WebView
                // already held.
                if (WebView == null)
                {
                    WebView = (WebView2)source;
                    await WebView.EnsureCoreWebView2Async();
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void TreeView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap toggles expansion only for nodes that have children; leaves and null nodes are
            // left alone.
            TreeViewNode node = e.Node;
            if (node != null)
            {
                if (node.ChildNodes != null)
                {
                    if (node.ChildNodes.Count > 0)
                    {
                        node.IsExpanded = !node.IsExpanded;
                    }
                }
            }
        }

        public async Task Navigation(object categoryOrDocument)
        {
            try
            {
                // Selection goes through the SelectedTreeItem setter, so any exception it throws
                // is shown in the error view instead of escaping.
                SelectedTreeItem = categoryOrDocument;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Helper for opening the correct category level.
        /// </summary>
        /// <param name="categoryObject"></param>
        private void CategoryExpanded(Object categoryObject)
        {
            // Expand main cat
            if(categoryObject is DocumentMainCategory)
            {
                // Shares _expandCounter with SetCategory, so the first two automatic expansions of
                // either kind use it up.
                if (_expandCounter < 2)
                {
                    SelectedMainCategory.IsExpanded = true;
                    SelectedMainCategory.IsSelected = true;
                    _expandCounter += 1;
                }
            }
            // Expand cat
            else if (categoryObject is DocumentCategory)
            {
                if (_expandCounter < 2)
                {
                    // SelectedCategory has already been set by the SelectedTreeItem setter before
                    // this call.
                    SelectedCategory.IsExpanded = true;
                    SelectedCategory.IsSelected = true;
                    _expandCounter += 1;
                }
            }
        }




        #region User and File Functionality
        /// <summary>
        /// Opens the edit dialog for SelectedDocument. On OK it writes the edited title and date
        /// back, updates the server and reloads the category's documents.
        /// </summary>
        public async Task ModifySelectedDocument()
        {
            if (SelectedDocument == null) return;
            // Edit info about selected document

            Employee User = null;
            // IdEmployeeUser is nullable; when it is missing, or no employee matches, the dialog
            // gets a null user.
            if (SelectedDocument.IdEmployeeUser != null)
            {
                // Find user which uploaded document
                User  = SharedData.AllEmployees.FirstOrDefault(e => e.IdEmployee == SelectedDocument.IdEmployeeUser);
            }

            EnterFileNameView view = new EnterFileNameView
            {

            };

            // SelectedCategory must be set, since its name is passed to the dialog.
            EnterFileNameViewModel viewModel = new EnterFileNameViewModel(SelectedDocument, User, SelectedCategory.Name);
            ViewModelBinder.Bind(viewModel, view, null);
            if (view.ShowDialog() == true)
            {
                SelectedDocument.Title = viewModel.Title;
                SelectedDocument.DocumentDate = viewModel.DocumentDate;

                // Only Title and DocumentDate are copied from the dialog; all other fields keep
                // their values.
                await _endpointFactory.DocumentEndpoint.UpdateDocument(SelectedDocument);
                await LoadDocuments(SelectedCategory);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.documentUpdated);
            }
        }

        public async Task DeleteSelectedDocument()
        {
            if (SelectedDocument == null) return;

            // Nothing is deleted unless the user confirms.
            if (DocumentsHelper.DocuemntsDeleteUserConfirmation())
            {
                // Preview mode is turned off before the server call, and the preview is blanked
                // only after the category list has been reloaded and rebound.
                DocumentPreviewMode = false;
                await _endpointFactory.DocumentEndpoint.DeleteDocument(SelectedDocument);
                await LoadDocuments(SelectedCategory);
                DocumentsInSelectedCategory = new BindableCollection<Document>(SelectedCategory.Documents);
                await CleanPreviewWindow();
            }
        }

        public async Task DownloadSelectedFile()
        {
            try
            {
                if (SelectedDocument == null) return;
                // Always fetches the file from the server and replaces SelectedDocument with the
                // returned object, even when bytes are already present.
                SelectedDocument = await _endpointFactory.DocumentEndpoint.DownloadDocumentFile(SelectedDocument);
                byte[] fileBytes = SelectedDocument.FileBytes;

                string filename = string.Empty;

                // For extension "pdf" the filter reads "PDF Files (.pdf)|*.pdf|All Files
                // (*.*)|*.*", and the document's file name is offered as the default.
                var saveDialog = new SaveFileDialog()
                {
                    Filter = $"{SelectedDocument.Extension.ToUpper()} Files (.{SelectedDocument.Extension})|*.{SelectedDocument.Extension}|All Files (*.*)|*.*",
                    DefaultExt = SelectedDocument.Extension,
                    FileName = SelectedDocument.FileName
                };

                bool? saved = saveDialog.ShowDialog();

                // Writes only when the user confirmed the dialog with a non-empty file name.
                if (saved == true && saveDialog.FileName != string.Empty)
                {
                    File.WriteAllBytes(saveDialog.FileName, fileBytes);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task SendSelectedDocument()
        {
            try
            {
                if (SelectedDocument == null) return;

                // The file is written to appDataFolder first, and that path is handed to the
                // message dialog as its single attachment.
                string fPath = await DownloadFile(SelectedDocument);

                Attachment attachment = new Attachment
                {
                    Name = SelectedDocument.FileName,
                    Path = fPath
                };


                await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(SharedData.SelectedClinic.IdClinic, (int)Enums.MessageTypes.Email, (int)Enums.MessageCategory.InternalMessage);

                SendMessageView view = new SendMessageView();
                SendMessageViewModel vm = new SendMessageViewModel(_endpointFactory, Person, Enums.MessageCategory.InternalMessage, true, new List<Attachment>(1) { attachment }, true);

                ViewModelBinder.Bind(vm, view, null);

                view.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        public async Task UploadDocument()
        {
            try
            {
                // Without a selected category nothing happens, since the dialog needs it as the
                // upload target.
                if (SelectedCategory != null)
                {
                    UploadDocumentView view = new UploadDocumentView();
                    UploadDocumentViewModel viewModel = new UploadDocumentViewModel(_endpointFactory, SelectedCategory, Person, _selectedClinic);
                    ViewModelBinder.Bind(viewModel, view, null);
                    if (view.ShowDialog() == true)
                    {
                        DocumentsToUpload = viewModel.UploadedDocuments;
                        // Documents are uploaded one after another. An exception stops the
                        // remaining uploads and goes to the error view, and the list is then not
                        // reloaded.
                        foreach (var document in DocumentsToUpload)
                        {
                            await _endpointFactory.DocumentEndpoint.UploadDocument(document);
                        }

                        // Reload and rebind so that the new documents show in the category list.
                        await LoadDocuments(SelectedCategory);
                        DocumentsInSelectedCategory = new BindableCollection<Document>(SelectedCategory.Documents);
                        DisplayInfoHelper.ShowShortInfoMessage(Resources.documentUploaded);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        #endregion



        // Back to center page
        public void Close()
        {
            // Asks Caliburn.Micro to close this screen; the returned task is not awaited.
            TryCloseAsync();
        }
    }
}
