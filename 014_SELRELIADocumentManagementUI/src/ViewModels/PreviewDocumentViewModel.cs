/*
 * Drives a WPF document browser for a clinic, optionally limited to one person. It loads main
 * categories and their subcategories from the document endpoint, lists a category's documents and
 * previews the chosen one in a WebView2 control, with download, send, rename, delete, upload and
 * drag-and-drop move. Selection runs from LoadMainCategories through MainCategorySwitched to
 * ParentCategorySwitched or CategorySwitched, then LoadDocuments, SetCategory and
 * DocumentSelected, and ends in PreviewFile and PreviewFileFromPath. A side pane lists files from
 * a local scan or upload folder; they preview straight from disk and are uploaded by dropping one
 * on the document list. Uploads and moves first pass the advance-mode login, and shared
 * visibility, column-width and grid-row properties switch the layout between browsing and
 * uploading.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.DocumentManagementUI.Common;
using SELRELIA.DocumentManagementUI.FileConverters;
using SELRELIA.DocumentManagementUI.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using ImageProcessingService;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SELRELIA.DocumentManagementUI.ViewModels
{
    /// <summary>
    /// Screen supplies NotifyOfPropertyChange and TryCloseAsync; every public property here raises
    /// a change notification so the bound view updates, and several public methods take view event
    /// arguments such as DragEventArgs or MouseEventArgs.
    /// </summary>
    public class PreviewDocumentViewModel : Screen
    {
        /// <summary>
        /// Every server call in this class goes through this factory, and it is also passed on to
        /// the error, message and login dialogs opened here.
        /// </summary>
        private readonly EndpointFactory _endpointFactory;
        /// <summary>
        /// ColumnWidth and ColumnWidthArrow size the side pane with the folder file list: 270 and
        /// 40 when it opens, 0 and 0 when it closes.
        /// </summary>
        private double _columnWidth;
        private double _columnWidthArrow;
        /// <summary>
        /// Filled in LoadMainCategories with all subcategories for the current language.
        /// </summary>
        private List<DocumentCategory> _allCategories;
        private BindableCollection<DocumentMainCategory> _mainCategories;
        private BindableCollection<DocumentCategory> _categories;
        private BindableCollection<Document> _documents;
        private DocumentMainCategory _selectedMainCategory;
        private DocumentCategory _selectedCategory;
        private Document _selectedDocument;
        /// <summary>
        /// Assigned from the control's Loaded event in WebView2Loaded and null until then, which is
        /// why every navigation call is null-conditional.
        /// </summary>
        private WebView2 _webView;
        /// <summary>
        /// Bare file names from UploadFolderPath; DocumentForPreviewSelected and ListViewDrop join
        /// a name back onto UploadFolderPath to reach the file.
        /// </summary>
        private BindableCollection<string> _scannedFiles;
        /// <summary>
        /// Starting layout: upload buttons Hidden, so they keep their space, while the modify
        /// buttons and the upload pane are Collapsed.
        /// </summary>
        private Visibility _buttonsVisibility = Visibility.Hidden;
        private Visibility _modifyButtonsVisibility = Visibility.Collapsed;
        private Visibility _uploadModeVisibility = Visibility.Collapsed;
        private Visibility _uploadScannedVisibility = Visibility.Collapsed;
        private string _selectedScannedFile;
        private string _uploadFolderPath;
        /// <summary>
        /// Roaming application-data folder; DownloadFile writes each previewed or sent document
        /// here under its bare file name, so a later document with the same name replaces the
        /// earlier file.
        /// </summary>
        private readonly string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Data-owner id sent with the main-category request: 0 by default, 1 once the constructor
        /// has received a person.
        /// </summary>
        private int IdDataOwner;
        public Person Person { 
            get => _person; 
            set
            {
                _person = value;
                NotifyOfPropertyChange(() => Person);
            }
        }

        public Clinic SelectedClinic { 
            get => _selectedClinic;
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        public bool LoggedIn
        {
            get { return _loggedIn; }
            set
            {
                _loggedIn = value;
                NotifyOfPropertyChange(() => LoggedIn);
            }
        }

        /// <summary>
        /// Starts as Scan, the enum's first member, until UploadFiles sets Custom.
        /// </summary>
        private UploadModes _uploadMode;
        private Visibility _uploadFolderModeVisibility;
        private Visibility _uploadScanFolderModeVisibility;
        private string _idEmployeeUser;
        private string _initials;
        private bool _loggedIn;
        private Person _person;
        /// <summary>
        /// Turns local files into HTML for the preview: GetHtml for .html files and ImageToHtml for
        /// images.
        /// </summary>
        private FileConverter c = new FileConverter();
        private Clinic _selectedClinic;

        /// <summary>
        /// Grid row and row span of the preview area; UploadModeVisibility sets 3 and 3 while the
        /// upload pane is visible and 2 and 4 otherwise, so the preview takes over the pane's row
        /// when the pane is hidden.
        /// </summary>
        private int _viewRow = 3;
        public int ViewRow {
            get { return _viewRow; }
            set
            {
                _viewRow = value;
                NotifyOfPropertyChange(() => ViewRow);
            }
        }

        private int _viewRowSpan = 3;
        public int ViewRowSpan
        {
            get { return _viewRowSpan; }
            set
            {
                _viewRowSpan = value;
                NotifyOfPropertyChange(() => ViewRowSpan);
            }
        }

        private string _uploadScanText;
        /// <summary>
        /// Both tool tips end with an arrow and are copied into UploadScanToolTipText by whichever
        /// folder-mode visibility was last set to Visible.
        /// </summary>
        private string _uploadToolTip = $"{Translations.Resources.uploadToolTip}  ⬅";
        private string _scanToolTip = $"{Translations.Resources.scanToolTip}  ⬅";
        private string _uploadScanToolTipText;
        /// <summary>
        /// Counts the SetCategory calls that expanded and selected tree nodes; after two such calls
        /// SetCategory no longer changes IsExpanded or IsSelected.
        /// </summary>
        private int _expandCounter;
        private Clinic _clinic;

        public string UploadScanText
        {
            get { return _uploadScanText; }
            set
            {
                _uploadScanText = value;
                NotifyOfPropertyChange(() => UploadScanText);
            }
        }

        public string UploadScanToolTipText
        {
            get { return _uploadScanToolTipText; }
            set
            {
                _uploadScanToolTipText = value;
                NotifyOfPropertyChange(() => UploadScanToolTipText);
            }
        }

        /// <summary>
        /// Handles the control's Loaded event. Only the first call stores the control and awaits
        /// EnsureCoreWebView2Async, which creates CoreWebView2; later Loaded events are ignored
        /// because WebView is already set. If initialisation fails, the error view is shown and
        /// WebView stays assigned with a null CoreWebView2, which PreviewFileFromPath then tries to
        /// initialise again.
        /// </summary>
        public async Task WebView2Loaded(object source, EventArgs args)
        {
            try
            {
                if(WebView == null)
                {
                    WebView = (WebView2)source;
                    await WebView.EnsureCoreWebView2Async();
                }
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// person is optional: with it, documents are queried and uploaded for that IdPerson and
        /// IdDataOwner becomes 1; without it IdPerson stays null and IdDataOwner 0.
        /// UploadFolderPath starts from the saved upload setting.
        /// </summary>
        public PreviewDocumentViewModel(EndpointFactory endpointFactory, Clinic selectedClinic, Person person = null)
        {
            _endpointFactory = endpointFactory;
            _selectedClinic = selectedClinic;
            UploadFolderPath = ClientSettingsManager.ClientSettings.UploadFolderPath;
            if(person != null)
            {
                Person = person;
                IdDataOwner = 1; // person
            }

            // A constructor cannot await, so LoadMainCategories runs on its own and MainCategories
            // may still be null when the view first binds.
            LoadMainCategories();
        }

        #region validation of advance mode

        public string Initials
        {
            get { return _initials; }
            set
            {
                _initials = value;
                NotifyOfPropertyChange(() => Initials);
            }
        }

        public string IdEmployeeUser
        {
            get { return _idEmployeeUser; }
            set
            {
                _idEmployeeUser = value;
                NotifyOfPropertyChange(() => IdEmployeeUser);
            }
        }

        public string SelectedScannedFile
        {
            get { return _selectedScannedFile; }
            set
            {
                _selectedScannedFile = value;
                NotifyOfPropertyChange(() => SelectedScannedFile);
            }
        }

        /// <summary>
        /// Decides which saved setting SetUplaodFolderPath writes: Scan stores ScanFolderPath,
        /// Custom stores UploadFolderPath.
        /// </summary>
        enum UploadModes
        {
            Scan,
            Custom
        };

        UploadModes UploadMode
        {
            get { return _uploadMode; }
            set
            {
                _uploadMode = value;
                NotifyOfPropertyChange(() => UploadMode);
            }
        }

        public string UploadFolderPath
        {
            get { return _uploadFolderPath; }
            set
            {
                _uploadFolderPath = value;
                NotifyOfPropertyChange(() => UploadFolderPath);
            }
        }

        public BindableCollection<string> ScannedFiles
        {
            get { return _scannedFiles; }
            set
            {
                _scannedFiles = value;
                NotifyOfPropertyChange(() => ScannedFiles);
            }
        }
        #endregion

        public double ColumnWidth
        {
            get { return _columnWidth; }
            set
            {
                _columnWidth = value;
                NotifyOfPropertyChange(() => ColumnWidth);
            }
        }

        public double ColumnWidthArrow
        {
            get { return _columnWidthArrow; }
            set
            {
                _columnWidthArrow = value;
                NotifyOfPropertyChange(() => ColumnWidthArrow);
            }
        }

        /// <summary>
        /// While CoreWebView2 is null, the null-conditional Navigate and NavigateToString calls
        /// made through this property do nothing.
        /// </summary>
        public WebView2 WebView
        {
            get { return _webView; }
            set
            {
                _webView = value;
                NotifyOfPropertyChange(() => _webView);
            }
        }

        public Visibility UploadScannedVisibility
        {
            get { return _uploadScannedVisibility; }
            set
            {
                _uploadScannedVisibility = value;
                NotifyOfPropertyChange(() => UploadScannedVisibility);
            }
        }

        /// <summary>
        /// Setting Visible switches the drop-area text and tool tip to the upload wording;
        /// Collapsed leaves the text as it was, so the wording follows whichever of this and
        /// UploadScanFolderModeVisibility was last made Visible.
        /// </summary>
        public Visibility UploadFolderModeVisibility
        {
            get { return _uploadFolderModeVisibility; }
            set
            {
                _uploadFolderModeVisibility = value;
                if (value == Visibility.Visible)
                {
                    UploadScanText = Translations.Resources.dragDropMessageUpload;
                    UploadScanToolTipText = _uploadToolTip;
                }
                NotifyOfPropertyChange(() => UploadFolderModeVisibility);
            }
        }

        /// <summary>
        /// Same as UploadFolderModeVisibility but with the scan wording; SwichToScanMode sets this
        /// one last, so the scan text is the one shown.
        /// </summary>
        public Visibility UploadScanFolderModeVisibility
        {
            get { return _uploadScanFolderModeVisibility; }
            set
            {
                _uploadScanFolderModeVisibility = value;
                if (value == Visibility.Visible)
                {
                    UploadScanText = Translations.Resources.dragDropMessageScan;
                    UploadScanToolTipText = _scanToolTip;
                }
                NotifyOfPropertyChange(() => UploadScanFolderModeVisibility);
            }
        }

        /// <summary>
        /// Besides showing the upload pane, this moves the preview: Visible gives ViewRow 3 and
        /// span 3, any other value gives row 2 and span 4. DocumentSelected reads this property to
        /// tell whether upload mode is active.
        /// </summary>
        public Visibility UploadModeVisibility
        {
            get { return _uploadModeVisibility; }
            set
            {
                _uploadModeVisibility = value;
                if (value == Visibility.Visible)
                {
                    ViewRow = 3;
                    ViewRowSpan = 3;
                }
                else
                {
                    ViewRow = 2;
                    ViewRowSpan = 4;
                }

                NotifyOfPropertyChange(() => UploadModeVisibility);
            }
        }

        public Visibility ButtonsVisibility
        {
            get { return _buttonsVisibility; }
            set
            {
                _buttonsVisibility = value;
                NotifyOfPropertyChange(() => ButtonsVisibility);
            }
        }

        public Visibility ModifyButtonsVisibility
        {
            get { return _modifyButtonsVisibility; }
            set
            {
                _modifyButtonsVisibility = value;
                NotifyOfPropertyChange(() => ModifyButtonsVisibility);
            }
        }

        private Visibility _selectedDocButtonsVisibility;
        public Visibility SelectedDocButtonsVisibility
        {
            get { return _selectedDocButtonsVisibility; }
            set
            {
                _selectedDocButtonsVisibility = value;
                NotifyOfPropertyChange(() => SelectedDocButtonsVisibility);
            }
        }

        public Document SelectedDocument
        {
            get { return _selectedDocument; }
            set
            {
                _selectedDocument = value;
                NotifyOfPropertyChange(() => SelectedDocument);
            }
        }
        public DocumentCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                NotifyOfPropertyChange(() => SelectedCategory);
            }
        }

        public DocumentMainCategory SelectedMainCategory
        {
            get { return _selectedMainCategory; }
            set
            {
                _selectedMainCategory = value;
                NotifyOfPropertyChange(() => SelectedMainCategory);
            }
        }

        public BindableCollection<Document> Documents
        {
            get { return _documents; }
            set
            {
                _documents = value;
                NotifyOfPropertyChange(() => Documents);
            }
        }

        public BindableCollection<DocumentCategory> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                NotifyOfPropertyChange(() => Categories);
            }
        }
        public BindableCollection<DocumentMainCategory> MainCategories
        {
            get { return _mainCategories; }
            set
            {
                _mainCategories = value;
                NotifyOfPropertyChange(() => MainCategories);
            }
        }

        /// <summary>
        /// Loads the main-category tree for the data owner and language, then selects the first
        /// main category. With SharedData.IdLanguage 0 the main categories are requested with
        /// language 2, while the subcategory list still uses 0; with IdLanguage 3 both requests use
        /// 3. If no main category comes back, nothing is selected or loaded.
        /// </summary>
        public async Task LoadMainCategories()
        {
            List<DocumentMainCategory> categories;

            if(SharedData.IdLanguage == 0)
            {
                categories = await _endpointFactory.DocumentEndpoint.GetDocumentMainCategoryForDataOwner(IdDataOwner, 2);
                MainCategories = new BindableCollection<DocumentMainCategory>(categories);
            }
            else
            {
                categories = await _endpointFactory.DocumentEndpoint.GetDocumentMainCategoryForDataOwner(IdDataOwner, SharedData.IdLanguage);
                MainCategories = new BindableCollection<DocumentMainCategory>(categories);
            }

            _allCategories = await _endpointFactory.DocumentEndpoint.GetDocumentCategories(SharedData.IdLanguage);
            if (MainCategories.Any())
            {
                await MainCategorySwitched(MainCategories.First());
            }
        }

        /// <summary>
        /// Tree-selection handler where a node may be a main category or a subcategory; the runtime
        /// type chooses ParentCategorySwitched or CategorySwitched, and any other object is
        /// ignored.
        /// </summary>
        public async Task MainCategorySwitched(object selectedItem)
        {
            if (selectedItem is DocumentMainCategory mCategory)
            {
                await ParentCategorySwitched(mCategory);
            }
            else
            {
                if (selectedItem is DocumentCategory category)
                {
                    await CategorySwitched(category);
                }
            }
        }

        /// <summary>
        /// Selects a main category and resets the upload pane and document list before loading.
        /// With subcategories, the list shows the documents of the whole main category; without
        /// them SelectedCategory becomes null, no documents are requested and the document buttons
        /// collapse.
        /// </summary>
        public async Task ParentCategorySwitched(DocumentMainCategory category)
        {
            if (category != null)
            {
                DocumentMainCategory? selected = category as DocumentMainCategory;
                if (selected == null)
                {
                    return;
                }
                SelectedMainCategory = selected;
                if (selected.CategoryList != null && selected.CategoryList.Any())
                {
                    ButtonsVisibility = Visibility.Hidden;
                    HideScanningMenu();
                    Documents?.Clear();
                    // IdDocumentCategory is not set and keeps its default, which LoadDocuments
                    // reads as a query by main category: main category 7 gives IdMainCategory 7
                    // and IdCategory 0. DocumentSelected later uses the same 0 to switch to the
                    // subcategory of the chosen document.
                    DocumentCategory firstCategory = new() { Name = "Alle", IdDocumentMainCategory = selected.IdDocumentMainCategory }; // category is subcategory of selected parent
                    await CategorySwitched(firstCategory);
                }
                else // if clicked category has not subcategories
                {
                    SelectedCategory = null;
                    ButtonsVisibility = Visibility.Hidden;
                    HideScanningMenu();
                    Documents?.Clear();
                    SelectedDocButtonsVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The order matters: documents load before DocumentSelected reads Documents, and
        /// SetCategory runs before it because DocumentSelected reads SelectedCategory. A null
        /// category does nothing, which also covers ExitUpload when no category is selected.
        /// </summary>
        public async Task CategorySwitched(DocumentCategory category)
        {
            if (category == null)
            { 
                return;
            }
            await LoadDocuments(category);
            SetCategory(category);
            CleanPreviewWindow();
            // For an empty list FirstOrDefault gives null, and DocumentSelected then collapses the
            // document buttons instead of previewing.
            DocumentSelected(Documents.FirstOrDefault());
        }

        /// <summary>
        /// Makes category current and sets the upload buttons from its IsUploadAllowed flag; a
        /// category without upload rights also closes the upload pane through HideScanningMenu.
        /// During the first two calls both SelectedMainCategory and category must be non-null,
        /// because their tree nodes are expanded and selected.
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
                _expandCounter++;
            }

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

        /// <summary>
        /// Lets the user pick a folder in the Windows Forms dialog, which the using block disposes.
        /// Cancel or a blank path changes nothing; otherwise the path is saved for the current
        /// UploadMode and the side pane is refilled from it.
        /// </summary>
        public void ChangeUploadFolder()
        {
            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = fbd.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    SetUplaodFolderPath(fbd.SelectedPath);
                    OpenUploadDocuments();
                }
            }
        }

        /// <summary>
        /// Stores the path in UploadFolderPath, writes it to the setting that matches UploadMode
        /// and saves the settings at once. Because UploadMode starts as Scan, a folder chosen
        /// before UploadFiles has run is saved as the scan folder.
        /// </summary>
        private void SetUplaodFolderPath(string path)
        {
            UploadFolderPath = path;
            if (UploadMode == UploadModes.Scan)
            {
                ClientSettingsManager.ClientSettings.ScanFolderPath = UploadFolderPath;
            }
            else
            {
                ClientSettingsManager.ClientSettings.UploadFolderPath = UploadFolderPath;
            }

            ClientSettingsManager.SaveSettings();
        }

        /// <summary>
        /// Builds the query from the category: IdDocumentCategory 0 asks by main category, a
        /// positive id asks by subcategory. For example {IdDocumentCategory 0,
        /// IdDocumentMainCategory 4} sends IdMainCategory 4 and IdCategory 0, and
        /// {IdDocumentCategory 12} sends 0 and 12. WithContent false leaves FileBytes empty, so
        /// DownloadFile fetches the content on demand. On failure the error is reported and
        /// Documents keeps its previous collection.
        /// </summary>
        public async Task LoadDocuments(DocumentCategory category)
        {
            try
            {
                var request = new DocumentRequest()
                {
                    IdMainCategory = category.IdDocumentCategory == 0 ? category.IdDocumentMainCategory : 0,
                    IdCategory = category.IdDocumentCategory > 0 ? category.IdDocumentCategory : 0,
                    IdPerson = Person?.IdPerson,
                    WithContent = false
                };
                List<Document> docs = await _endpointFactory.DocumentEndpoint.GetForRequest(request);
                Documents = new BindableCollection<Document>(docs);
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Load documents");
            }
        }

        /// <summary>
        /// Navigating to about:blank clears the preview; nothing happens while the WebView or its
        /// CoreWebView2 is null.
        /// </summary>
        public async Task CleanPreviewWindow()
        {
            WebView?.CoreWebView2?.Navigate("about:blank");
        }

        public async Task UploadDocument(Document document)
        {
            await _endpointFactory.DocumentEndpoint.UploadDocument(document);
        }

        /// <summary>
        /// Leaves upload mode first, then handles a null document, then aligns the category and
        /// previews. ExitUpload runs CategorySwitched, which calls back into this method;
        /// HideScanningMenu has collapsed UploadModeVisibility by then, so the nested call does not
        /// leave upload mode again.
        /// </summary>
        public async Task DocumentSelected(Document document)
        {
            if (UploadModeVisibility == Visibility.Visible)
            {
                ExitUpload();
            }

            if (document == null)
            {
                SelectedDocButtonsVisibility = Visibility.Collapsed;
                ModifyButtonsVisibility = Visibility.Collapsed;
                return;
            }

            SelectedDocument = document;
            // While the list shows a whole main category (id 0), the subcategory that owns the
            // document becomes current so its IsUploadAllowed controls the buttons. A document
            // with IdDocumentCategory 12 under a main category whose CategoryList holds 12
            // switches SelectedCategory to 12. SelectedCategory must be non-null here.
            if (SelectedCategory.IdDocumentCategory == 0 && SelectedMainCategory.CategoryList.Any())
            {
                DocumentCategory selectedCategory = SelectedMainCategory.CategoryList.FirstOrDefault(c => c.IdDocumentCategory == SelectedDocument.IdDocumentCategory);
                // If no subcategory matches, the current category is kept.
                if (selectedCategory != null)
                {
                    SetCategory(selectedCategory);
                }
            }

            // Only this line turns the modify buttons on; a null document, UploadFiles and
            // HideScanningMenu turn them off.
            if (SelectedCategory != null && SelectedCategory.IsUploadAllowed)
            {
                ModifyButtonsVisibility = Visibility.Visible;
            }

            SelectedDocButtonsVisibility = Visibility.Visible;
            await PreviewFile(document);
        }

        /// <summary>
        /// Previews a file from the side pane. Only the last part of fileName is joined to
        /// UploadFolderPath, so "x\scan1.pdf" and "scan1.pdf" both resolve to scan1.pdf inside
        /// UploadFolderPath.
        /// </summary>
        public async Task DocumentForPreviewSelected(string fileName)
        {
            SelectedScannedFile = fileName;
            string fPath = Path.Combine(UploadFolderPath, Path.GetFileName(fileName));
            await PreviewFile(fPath: fPath);
        }

        /// <summary>
        /// Takes one of two sources: a stored document, written to AppData and previewed by its
        /// Extension field, or a local path whose extension is taken from the name without the dot,
        /// so scan1.pdf gives pdf. A name without an extension makes Substring(1) throw, and the
        /// catch shows the error view. If both arguments are null, the method returns with the
        /// preview unchanged.
        /// </summary>
        public async Task PreviewFile(Document? document = null, string? fPath = null)
        {
            try
            {
                var filePath = string.Empty;
                if (fPath == null)
                {
                    if (document == null)
                    {
                        return;
                    }

                    filePath = await DownloadFile(document);
                    await PreviewFileFromPath(filePath, document.Extension);
                    return;
                }
                else
                {
                    filePath = fPath;
                    await PreviewFileFromPath(filePath, Path.GetExtension(filePath).Substring(1));
                }
            }
            catch (Exception e)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// Chooses the viewer by extension with case-sensitive matching: only the listed spellings
        /// match, so PNG or PDF reach default and leave the view unchanged. HTML and image files
        /// become HTML strings, PDFs are opened by navigating to the file path, and Word files only
        /// show an info message.
        /// </summary>
        public async Task PreviewFileFromPath(string filePath, string extension)
        {
            // The WebView may not be initialised yet when a preview is requested. Only a control
            // already assigned from the Loaded event is initialised here.
            if (WebView != null && WebView.CoreWebView2 == null)
            {
                await WebView.EnsureCoreWebView2Async();
            }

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
                    var imageHtml = c.ImageToHtml(filePath);
                    // The converted image HTML is measured in characters; above 1,500,000 an info
                    // message is shown and the WebView keeps whatever it showed before.
                    if (imageHtml.Length > 1500000)
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.imageToLarge, true, InfoType.Info);
                        return;
                    }
                    WebView?.CoreWebView2?.NavigateToString(imageHtml);
                    break;
                case "docx":
                case "doc":
                    // The try wraps only the info message; if showing it throws, an error dialog
                    // with a fixed message and the exception is shown instead.
                    try
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.microsoftServiceUnavailable, true, InfoType.Info);
                        break;
                    }
                    catch (Exception e)
                    {
                        var errorView = new SELRELIA.CommonViews.Views.ErrorView();
                        var errorViewModel = new SELRELIA.CommonViews.ViewModels.ErrorViewModel(_endpointFactory, "Fehler", 
                            "Die Vorschau des MS Word-Dokuments konnte nicht angezeigt werden. Sie können das Dokument weiterhin über die Schaltfläche „Herunterladen“ herunterladen und manuell öffnen.!", e);
                        ViewModelBinder.Bind(errorViewModel, errorView, null);
                        errorView.ShowDialog();
                        break;
                    }
                case "pdf":
                    // The path goes straight to Navigate, so the WebView opens the file from disk;
                    // for stored documents this is the AppData copy written by DownloadFile.
                    WebView?.CoreWebView2?.Navigate(filePath);
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// Always fetches the content again and replaces SelectedDocument with the returned object,
        /// then offers a save dialog. The filter is built from Extension: pdf gives "PDF Files
        /// (.pdf)|*.pdf|All Files (*.*)|*.*" with pdf as the default extension. Cancelling returns
        /// without writing, and errors, a failed write included, go to the error view.
        /// </summary>
        public async Task DownloadSelectedFile()
        {
            try
            {
                if (SelectedDocument == null)
                {
                    return;
                }
                // Assigning SelectedDocument raises its change notification, so bindings see the
                // object that now carries FileBytes.
                SelectedDocument = await _endpointFactory.DocumentEndpoint.DownloadDocumentFile(SelectedDocument);
                Byte[] bytes = SelectedDocument.FileBytes;
                
                // Configure save file dialog box
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = $"{SelectedDocument.Extension.ToUpper()} Files (.{SelectedDocument.Extension})|*.{SelectedDocument.Extension}|All Files (*.*)|*.*", // Filter files by extension
                    DefaultExt = SelectedDocument.Extension,
                    FileName = SelectedDocument.FileName
                };

                // Show save file dialog box
                bool? result = dlg.ShowDialog();

                // Process save file dialog box results
                if (result == true && dlg.FileName != string.Empty)
                {
                    File.WriteAllBytes(dlg.FileName, bytes);
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Writes the selected document to AppData through DownloadFile and opens the message
        /// dialog with that file as the only attachment, for the current Person and the
        /// file-transfer category. The clinic's standard text for that message type and category is
        /// requested before the dialog opens.
        /// </summary>
        public async Task SendSelectedDocument()
        {
            try
            {
                if (SelectedDocument == null)
                {
                    return;
                }
                // same as Download
                string filePath = await DownloadFile(SelectedDocument);

                // Name is the stored file name and Path the AppData copy, so the attachment refers
                // to a local file that stays on disk after the dialog closes.
                Attachment attachment = new Attachment()
                {
                    Name = SelectedDocument.FileName,
                    Path = filePath,
                };

                var selectedClinicText = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(SharedData.SelectedClinic.IdClinic, (int)Enums.MessageTypes.Info, (int)Enums.MessageCategory.FileTransfer);
                var sendMessageView = new SELRELIA.CommonViews.Views.SendMessageView();
                SELRELIA.CommonViews.ViewModels.SendMessageViewModel sendMEssageViewModel = new SELRELIA.CommonViews.ViewModels.SendMessageViewModel(
                    _endpointFactory,
                    Person,
                    Enums.MessageCategory.FileTransfer,
                    true,
                    new List<Attachment>() { attachment },
                    true
                );
                ViewModelBinder.Bind(sendMEssageViewModel, sendMessageView, null);
                sendMessageView.ShowDialog();

            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Writes the selected document to AppData and opens the message dialog with that file as a
        /// file-transfer attachment for the current Person, after requesting the clinic's standard
        /// text.
        /// </summary>
        public async Task MoveDocument()
        {
            try
            {
                if (SelectedDocument == null)
                {
                    return;
                }
                // same as Download
                string filePath = await DownloadFile(SelectedDocument);

                Attachment attachment = new Attachment()
                {
                    Name = SelectedDocument.FileName,
                    Path = filePath,
                };

                var selectedClinicText = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(SharedData.SelectedClinic.IdClinic, (int)Enums.MessageTypes.Info, (int)Enums.MessageCategory.FileTransfer);
                var sendMessageView = new SELRELIA.CommonViews.Views.SendMessageView();
                SELRELIA.CommonViews.ViewModels.SendMessageViewModel sendMEssageViewModel = new SELRELIA.CommonViews.ViewModels.SendMessageViewModel(
                    _endpointFactory,
                    Person,
                    Enums.MessageCategory.FileTransfer,
                    true,
                    new List<Attachment>() { attachment },
                    true
                );
                ViewModelBinder.Bind(sendMEssageViewModel, sendMessageView, null);
                sendMessageView.ShowDialog();

            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// Asks for confirmation first; after the deletion the current category is reloaded and the
        /// preview is blanked.
        /// </summary>
        public async Task DeleteSelectedDocument()
        {
            if (SelectedDocument == null)
            {
                return;
            }

            var deleteDocument = SELRELIA.CommonViews.Common.DocumentsHelper.DocuemntsDeleteUserConfirmation();

            if (deleteDocument)
            {
                await _endpointFactory.DocumentEndpoint.DeleteDocument(SelectedDocument);
                await LoadDocuments(SelectedCategory);
                await CleanPreviewWindow();
            }
        }

        /// <summary>
        /// Sample call of FillDvtForm with two fixed file paths; the output file goes into the same
        /// folder as the input.
        /// </summary>
        public void FillPDF() //Example
        {
            FillDvtForm(@"C:\TestFiles\Radiologische_Untersuchung_ZZM.pdf", @"C:\TestFiles\Radiologische_Untersuchung_ZZM Programski.pdf");
        }

        /// <summary>
        /// Fills a PDF form with the Syncfusion PDF library. The input is opened read-only, the
        /// loaded form is handed to DvtFormFiller.LoadFields before any field is set, the fields
        /// are then set through its properties and the result is saved to outputPath.
        /// FileMode.Create replaces an existing output file, and a missing input file makes the
        /// FileStream constructor throw, which this method does not catch.
        /// </summary>
        public void FillDvtForm(string inputPath, string outputPath)
        {
            using (FileStream fileStreamInput = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
            {
                PdfLoadedDocument loadedDocument = new PdfLoadedDocument(fileStreamInput);
                PdfLoadedForm loadedForm = loadedDocument.Form;

                DvtFormFiller dvtForm = new DvtFormFiller();
                dvtForm.LoadFields(loadedForm);

                // Fülle die Felder
                dvtForm.Nachname.Text = "Muster";
                dvtForm.Vorname.Text = "Max";
                dvtForm.TagGeburtsdatum.Text = "01";
                dvtForm.MonatGeburtsdatum.Text = "01";
                dvtForm.JahrGeburtsdatum.Text = "2000";
                dvtForm.PLZ.Text = "8000";
                dvtForm.Ort.Text = "Zürich";
                dvtForm.Strasse.Text = "Musterstrasse 10";
                dvtForm.TelefonGeschaeft.Text = "0441234567";
                dvtForm.TelefonPrivat.Text = "0431234567";
                dvtForm.Mobiltelefon.Text = "0791234567";
                dvtForm.Patientennr.Text = "123456";

                dvtForm.Fragestellung.Text = "Abklärung Weisheitszähne";
                dvtForm.DatumAufgebot.Text = "31.07.2025";
                dvtForm.DatumPatiententermin.Text = "05.08.2025";
                dvtForm.UhrzeitPatiententermin.Text = "10:30";

                dvtForm.Frau.Checked = true;
                dvtForm.Herr.Checked = false;
                dvtForm.OPT.Checked = true;
                dvtForm.DVT.Checked = true;
                dvtForm.MitBefund.Checked = true;
                dvtForm.PatientBitteAufbieten.Checked = true;
                dvtForm.CDAnZuweiser.Checked = true;
                dvtForm.RechnungPatient.Checked = true;

                // Speichern
                using (FileStream fileStreamOutput = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                {
                    // Saving happens inside the input using block, so the input stream is still
                    // open while the document is written; Close(true) releases the loaded document
                    // before both streams are disposed.
                    loadedDocument.Save(fileStreamOutput);
                    loadedDocument.Close(true);
                }
            }
        }


        /// <summary>
        /// Lets the user change only Title and DocumentDate of the selected document. The uploading
        /// employee is looked up in SharedData.AllEmployees by IdEmployeeUser, and a missing id or
        /// no match passes null to the dialog. Only an OK result sends the update, reloads the
        /// current category and shows the success message.
        /// </summary>
        public async Task ModifySelectedDocument()
        {
            if (SelectedDocument == null)
            {
                return;
            }
            
            Employee? emp = null;
            if(SelectedDocument.IdEmployeeUser != null)
            {
                emp = SharedData.AllEmployees.FirstOrDefault(e => e.IdEmployee == SelectedDocument.IdEmployeeUser);
            }

            var view = new EnterFileNameView();
            var viewModel = new EnterFileNameViewModel(SelectedDocument, emp, SelectedCategory.Name);
            ViewModelBinder.Bind(viewModel, view, null);
            if (view.ShowDialog() == true)
            {
                SelectedDocument.Title = viewModel.Title;
                SelectedDocument.DocumentDate = viewModel.DocumentDate;
                
                await _endpointFactory.DocumentEndpoint.UpdateDocument(SelectedDocument);
                await LoadDocuments(SelectedCategory);
                SELRELIA.CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.documentUpdated, true, InfoType.Success);

            }
        }

        /// <summary>
        /// Enters custom upload mode: the saved upload folder becomes current, the modify buttons
        /// close, the upload pane opens with the upload wording and the folder's files are listed.
        /// UploadMode is set first so that a later ChangeUploadFolder saves to the upload setting.
        /// </summary>
        public void UploadFiles()
        {
            UploadMode = UploadModes.Custom;
            UploadFolderPath = ClientSettingsManager.ClientSettings.UploadFolderPath;
            ModifyButtonsVisibility = Visibility.Collapsed;
            UploadModeVisibility = Visibility.Visible;
            UploadFolderModeVisibility = Visibility.Visible;
            UploadScanFolderModeVisibility = Visibility.Collapsed;
            OpenUploadDocuments();
        }

        /// <summary>
        /// Asks the server for content only when FileBytes is null, writes the bytes to AppData
        /// under the file name without directory parts and returns that path. For example FileName
        /// "a\report.pdf" becomes report.pdf in the roaming AppData folder, replacing any earlier
        /// file of that name.
        /// </summary>
        private async Task<string> DownloadFile(Document document)
        {
            if (document?.FileBytes == null)
            {
                document = await _endpointFactory.DocumentEndpoint.DownloadDocumentFile(document);
            }
            var bytes = document?.FileBytes;

            var filePath = Path.Combine(appDataFolder, Path.GetFileName(document.FileName));
            File.WriteAllBytes(filePath, bytes);

            return filePath;
        }

        /// <summary>
        /// Unlike DownloadFile, always asks the server for the content and returns the object the
        /// endpoint gives back; TreeViewDrop changes that object and uploads it.
        /// </summary>
        private async Task<Document> DownloadFileBytes(Document document)
        {
            document = await _endpointFactory.DocumentEndpoint.DownloadDocumentFile(document);

            return document;
        }

        /// <summary>
        /// Uploads any file from disk. The advance-mode gate runs first: without a stored
        /// AdvanceMode the login dialog decides LoggedIn, otherwise its employee id and initials
        /// are copied. A cancelled login or file dialog ends the method with nothing uploaded. Size
        /// is in whole kilobytes by integer division, so 1536 bytes give 1 and 900 bytes give 0.
        /// </summary>
        public async Task OpenFileDialogForUploading()
        {
            try
            {
                if (SharedData.AdvanceMode == null)
                {
                    await GoToAdvanceMode();
                }
                else
                {
                    LoggedIn = true;
                    IdEmployeeUser = SharedData.AdvanceMode.IdEmployee;
                    Initials = SharedData.AdvanceMode.Initials;
                }

                if (LoggedIn)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.InitialDirectory = "C:\\";
                    openFileDialog.Multiselect = false;
                    if (openFileDialog.ShowDialog() == true)
                    {
                        string filePath = openFileDialog.FileName;
                        string fileName = Path.GetFileName(filePath);
                        // Extension without the dot; a chosen file without an extension throws
                        // here and the catch shows the error view.
                        string extension = Path.GetExtension(filePath).Substring(1);
                        byte[] fileBytes = File.ReadAllBytes(filePath);
                        int sizeInKB = fileBytes.Length / 1024;

                        var view = new EnterFileNameView();
                        var viewModel = new EnterFileNameViewModel(fileName, IdEmployeeUser, Initials, sizeInKB, SelectedCategory.Name);
                        ViewModelBinder.Bind(viewModel, view, null);
                        if (view.ShowDialog() == true)
                        {
                            // The new document goes into SelectedCategory for the current Person
                            // and clinic; title, date, file name and employee come from the
                            // dialog, and EntryDate is the local time of the upload.
                            Document document = new Document()
                            {
                                DocumentCategory = SelectedCategory,
                                IdDocumentCategory = SelectedCategory.IdDocumentCategory,
                                Extension = extension,
                                FileBytes = fileBytes,
                                FileSizeKB = sizeInKB,
                                IdPerson = Person?.IdPerson,
                                Title = viewModel.Title,
                                EntryDate = DateTime.Now,
                                DocumentDate = viewModel.DocumentDate,
                                IdClinic = SharedData.SelectedClinic.IdClinic,
                                FileName = viewModel.FileName,
                                IdEmployeeUser = viewModel.IdEmployeeUser
                            };

                            // The current category is reloaded after the upload so the new
                            // document shows up in the list.
                            await UploadDocument(document);
                            await LoadDocuments(SelectedCategory);

                            SELRELIA.CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.documentUploaded, true, InfoType.Success);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Opens the scan pane: switches the mode and wording, lists the saved scan folder and
        /// previews its first file.
        /// </summary>
        public void OpenScannedDocuments()
        {
            SwichToScanMode();
            LoadDocumentFromPath(ClientSettingsManager.ClientSettings.ScanFolderPath);
            SelectedScannedFile = ScannedFiles?.FirstOrDefault();
            DocumentForPreviewSelected(SelectedScannedFile);
        }

        /// <summary>
        /// UploadScanFolderModeVisibility is set after UploadFolderModeVisibility is collapsed, so
        /// the drop area ends up with the scan text and tool tip; UploadModeVisibility Visible
        /// moves the preview to row 3 with span 3.
        /// </summary>
        private void SwichToScanMode()
        {
            UploadMode = UploadModes.Scan;
            UploadFolderPath = ClientSettingsManager.ClientSettings.ScanFolderPath;
            ColumnWidth = 270;
            ColumnWidthArrow = 40;
            UploadModeVisibility = Visibility.Visible;
            UploadFolderModeVisibility = Visibility.Collapsed;
            UploadScanFolderModeVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Refills the side pane from the current UploadFolderPath, both from UploadFiles and after
        /// a folder change, and previews the first listed file.
        /// </summary>
        public void OpenUploadDocuments()
        {
            ColumnWidth = 270;
            ColumnWidthArrow = 40;
            LoadDocumentFromPath(UploadFolderPath);
            SelectedScannedFile = ScannedFiles?.FirstOrDefault();
            DocumentForPreviewSelected(SelectedScannedFile);
        }

        /// <summary>
        /// Closes the side pane only by setting both column widths to zero; the mode and the
        /// visibility flags stay as they are.
        /// </summary>
        public void CloseScannedDocuments()
        {
            ColumnWidth = 0;
            ColumnWidthArrow = 0;
        }

        /// <summary>
        /// Lists only the files directly in path, as bare names, in a new collection. An invalid or
        /// missing folder shows an error dialog with a fixed message and leaves ScannedFiles
        /// unchanged.
        /// </summary>
        public void LoadDocumentFromPath(string path)
        {
            try
            {
                ScannedFiles = new BindableCollection<string>(Directory.GetFiles(path).Select(f => Path.GetFileName(f)));
            }
            catch (Exception ex)
            {
                var errorView = new SELRELIA.CommonViews.Views.ErrorView();
                var errorViewModel = new SELRELIA.CommonViews.ViewModels.ErrorViewModel(_endpointFactory, "Fehler", "Bitte geben Sie den korrekten Pfad zum Scan-Ordner ein!", ex);
                ViewModelBinder.Bind(errorViewModel, errorView, null);
                errorView.ShowDialog();
            }
        }

        /// <summary>
        /// Starts Screen's TryCloseAsync without waiting for it to finish.
        /// </summary>
        public void Close()
        {
            TryCloseAsync();
        }

        /// <summary>
        /// Returns to the browse layout: closes the side pane, hides the upload-done and modify
        /// buttons and collapses the upload pane, which through UploadModeVisibility puts the
        /// preview in row 2 with span 4.
        /// </summary>
        public void HideScanningMenu()
        {
            ColumnWidth = 0;
            ColumnWidthArrow = 0;
            UploadScannedVisibility = Visibility.Collapsed;
            ModifyButtonsVisibility = Visibility.Collapsed;
            UploadModeVisibility = Visibility.Collapsed;
        }
        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        /// <summary>
        /// Loads the clinic's active employees and shows the advance-mode login dialog with them.
        /// An OK result sets LoggedIn and copies the employee id and initials from
        /// SharedData.AdvanceMode; any other result sets LoggedIn to false. If an exception occurs,
        /// the error view is shown and LoggedIn keeps its previous value.
        /// </summary>
        public async Task GoToAdvanceMode()
        {
            try
            {
                await SharedData.LoadAllActiveEmployees(_endpointFactory, _selectedClinic.IdClinic);

                var view = new SELRELIA.Views.GoToAdvanceModeView();
                var viewModel = new SELRELIA.ViewModels.GoToAdvanceModeViewModel(_endpointFactory, _selectedClinic, new BindableCollection<Employee>(SharedData.ActiveEmployees));
                ViewModelBinder.Bind(viewModel, view, null);
                var success = view.ShowDialog();
                if (success == true)
                {
                    LoggedIn = true;
                    IdEmployeeUser = SharedData.AdvanceMode.IdEmployee;
                    Initials = SharedData.AdvanceMode.Initials;
                }
                else
                {
                    LoggedIn = false;
                }
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// Starts dragging the list's selected item while the left button is held; DoDragDrop
        /// returns only when the drop is over. The payload is the item itself, which TreeViewDrop
        /// reads as a Document, and sender must be a ListView.
        /// </summary>
        public void ListViewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ListView listView = sender as ListView;

                if (listView.SelectedItem != null)
                    DragDrop.DoDragDrop(listView, listView.SelectedItem, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Moves a dragged document to the category under the drop point. Nothing is changed until
        /// the target allows uploads, the user confirms and the advance-mode login succeeds. The
        /// move downloads the content, uploads a copy with the new category and then deletes.
        /// </summary>
        public async Task TreeViewDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (!e.Data.GetDataPresent(typeof(Document)))
                {
                    return;
                }

                var document = e.Data.GetData(typeof(Document)) as Document;

                // The drop usually lands on an element inside a tree node, so the visual tree is
                // walked upward to the enclosing TreeViewItem.
                var treeViewItem = GetNearestTreeViewItem(e.OriginalSource as DependencyObject);

                if (treeViewItem == null)
                    return;

                // Only nodes bound to a DocumentCategory accept drops; any other data context ends
                // the method without a message.
                var targetCategory = treeViewItem.DataContext as DocumentCategory;

                if (targetCategory == null)
                {
                    return;
                }

                if (!targetCategory.IsUploadAllowed)
                {
                    SELRELIA.CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.uploadNotAllowedTo + " " + targetCategory.Name, true, InfoType.Info);
                    return;
                }
                var upload = SELRELIA.CommonViews.Common.DocumentsHelper.DocuemntsMoveUserConfirmation(targetCategory.Name);
                if(!upload)
                {
                    return;
                }

                if (SharedData.AdvanceMode == null)
                {
                    await GoToAdvanceMode();
                }
                else
                {
                    LoggedIn = true;
                    IdEmployeeUser = SharedData.AdvanceMode.IdEmployee;
                    Initials = SharedData.AdvanceMode.Initials;
                }

                if(!LoggedIn)
                {
                    return;
                }
                // The full content is downloaded so the uploaded copy carries the file; its
                // category, uploading employee and a remark naming the old and new category are
                // set before the upload.
                var documentUpload = await DownloadFileBytes(document);
                documentUpload.IdDocumentCategory = targetCategory.IdDocumentCategory;
                documentUpload.IdEmployeeUser = IdEmployeeUser;
                documentUpload.Remark = "File moved from category " + SelectedCategory.Name + " to " + targetCategory.Name;
                
                // The copy is uploaded before the original is deleted, so a failed upload leaves
                // the original in place; the deletion acts on SelectedDocument, not on the dropped
                // object.
                await UploadDocument(documentUpload);
                await _endpointFactory.DocumentEndpoint.DeleteDocument(SelectedDocument);

                // Reloading SelectedCategory, the source category, removes the moved document from
                // the list.
                await LoadDocuments(SelectedCategory);
                await CleanPreviewWindow();

                SELRELIA.CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.documentUploaded, true, InfoType.Success);

            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Error uploading file");
            }
        }

        /// <summary>
        /// Walks up the parents with VisualTreeHelper until it reaches a TreeViewItem or runs out
        /// of parents, and returns null in the second case.
        /// </summary>
        private TreeViewItem? GetNearestTreeViewItem(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            return source as TreeViewItem;
        }

        /// <summary>
        /// Uploads a file dragged from the side pane onto the document list. The login runs before
        /// the payload is checked, and after it only a string file name of at most 200 characters
        /// is handled; other payloads, such as a Document dragged inside the list, do nothing.
        /// </summary>
        public async Task ListViewDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (SharedData.AdvanceMode == null)
                {
                    await GoToAdvanceMode();
                }
                else
                {
                    LoggedIn = true;
                    IdEmployeeUser = SharedData.AdvanceMode.IdEmployee;
                    Initials = SharedData.AdvanceMode.Initials;
                }

                if (LoggedIn)
                {
                    if (e.Data.GetDataPresent(typeof(string)))
                    {
                        string item = e.Data.GetData(typeof(string)) as string;
                        if (item.Length > 200)
                        {
                            return;
                        }
                        // Categories with IdDocumentTypeThumbnail set accept only names for which
                        // ImageManager.IsImage returns true, and this is checked before any file
                        // is read.
                        if (SelectedCategory.IdDocumentTypeThumbnail != null)
                        {
                            if (!ImageProcessingService.ImageManager.IsImage(item))
                            {
                                SELRELIA.CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.OnlyImageUploadIsAllowed, true, InfoType.Info);
                                return;
                            }
                        }
                        var fileName = item;

                        // first get the file
                        var filePath = Path.Combine(UploadFolderPath, fileName);
                        byte[] fileBytes;
                        // A read failure is rethrown unchanged and reported by the outer catch as
                        // an upload error.
                        try
                        {
                            fileBytes = File.ReadAllBytes(filePath);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        string extension = Path.GetExtension(filePath).Substring(1);
                        int sizeInKB = fileBytes.Length/1024;

                        var view = new EnterFileNameView();
                        // The dialog receives the dropped name, the logged-in employee, the size
                        // in whole kilobytes and the category name, and its results fill the new
                        // document the same way as in OpenFileDialogForUploading.
                        var viewModel = new EnterFileNameViewModel(fileName, IdEmployeeUser, Initials, sizeInKB, SelectedCategory.Name);
                        ViewModelBinder.Bind(viewModel, view, null);
                        if (view.ShowDialog() == true)
                        {
                            Document document = new Document()
                            {
                                DocumentCategory = SelectedCategory,
                                IdDocumentCategory = SelectedCategory.IdDocumentCategory,
                                Extension = extension,
                                FileBytes = fileBytes,
                                FileSizeKB = sizeInKB,
                                IdPerson = Person?.IdPerson,
                                Title = viewModel.Title,
                                EntryDate = DateTime.Now,
                                DocumentDate = viewModel.DocumentDate,
                                IdClinic = SharedData.SelectedClinic.IdClinic,
                                FileName = viewModel.FileName,
                                IdEmployeeUser = viewModel.IdEmployeeUser
                            };

                            await UploadDocument(document);
                            await LoadDocuments(SelectedCategory);

                            SELRELIA.CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.documentUploaded, true, InfoType.Success);
                            // Shown once a dropped file has been uploaded; HideScanningMenu
                            // collapses it again.
                            UploadScannedVisibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Error uploading file");
            }
        }

        public async Task InsertAndUpdateDocument(string fileExtension, string fileBytes)
        {

        }

        public bool ListContains(string fileName)
        {
            return false;
        }

        /// <summary>
        /// Leaves upload mode: hides the upload buttons and the side pane, clears the list and
        /// reloads the current category, which also previews that category's first document.
        /// </summary>
        public void ExitUpload()
        {
            ButtonsVisibility = Visibility.Hidden;
            HideScanningMenu();
            Documents?.Clear();
            CategorySwitched(SelectedCategory);
        }
    }
}
