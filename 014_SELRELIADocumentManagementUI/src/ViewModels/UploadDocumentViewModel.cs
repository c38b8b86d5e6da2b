/*
 * Lets a user stage files from a local upload folder as Document records for one person and
 * category. The constructor reads the folder from client settings and lists its bare file names in
 * ScannedFiles. Dragging a name from the list and dropping it runs ListViewDrop. That first
 * ensures an advance-mode login, then reads the file's bytes, asks for title and date in
 * EnterFileNameView, and adds a Document to UploadedDocuments. DocumentUploaded tracks whether
 * that list is non-empty. Upload and Close end the screen with a result of true or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Translations;
using ImageProcessingService;
using SELRELIA.DocumentManagementUI.Views;
using PelleZo.ApiResponse;
using SELRELIA.Views;
using SELRELIA.ViewModels;

namespace SELRELIA.DocumentManagementUI.ViewModels;

public class UploadDocumentViewModel : Screen
{
    /// <summary>
    /// Only handed on, to SharedData.LoadAllActiveEmployees and to the login view model in
    /// GoToAdvanceMode.
    /// </summary>
    readonly EndpointFactory _endpointFactory;
    private string _uploadFolderPath;
    private BindableCollection<string> _scannedFiles;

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

    private string _selectedScannedFile;

    public string SelectedScannedFile
    {
        get { return _selectedScannedFile; }
        set
        {
            _selectedScannedFile = value;
            NotifyOfPropertyChange(() => SelectedScannedFile);
        }
    }

    private DocumentCategory _selectedCategory;
    private Document _selectedDocument;
    private string? _idEmployeeUser;
    private string _initials;
    private Person _person;
    private BindableCollection<Document> _uploadedDocuments;
    private bool _documentUploaded;
    private Clinic? _selectedClinic;
    private bool _loggedIn;

    public DocumentCategory SelectedCategory
    {
        get { return _selectedCategory; }
        set
        {
            _selectedCategory = value;
            NotifyOfPropertyChange(() => SelectedCategory);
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

    public string? IdEmployeeUser
    {
        get => _idEmployeeUser;
        set
        {
            _idEmployeeUser = value;
            NotifyOfPropertyChange(() => IdEmployeeUser);
        }
    }

    public string Initials
    {
        get => _initials;
        set
        {
            _initials = value;
            NotifyOfPropertyChange(() => Initials);
        }
    }

    public Person Person
    {
        get => _person;
        set
        {
            _person = value;
            NotifyOfPropertyChange(() => Person);
        }
    }

    public BindableCollection<Document> UploadedDocuments
    {
        get => _uploadedDocuments;
        set
        {
            _uploadedDocuments = value;
            NotifyOfPropertyChange(() => UploadedDocuments);
        }
    }

    public bool DocumentUploaded
    {
        get => _documentUploaded;
        set
        {
            _documentUploaded = value;
            NotifyOfPropertyChange(() => DocumentUploaded);
        }
    }

    public Clinic? SelectedClinic
    {
        get => _selectedClinic;
        set
        {
            _selectedClinic = value;
            NotifyOfPropertyChange(() => SelectedClinic);
        }
    }

    public bool LoggedIn
    {
        get => _loggedIn;
        set
        {
            _loggedIn = value;
            NotifyOfPropertyChange(() => LoggedIn);
        }
    }

    /// <summary>
    /// Any exception while reading settings or listing the folder is shown in the error view
    /// instead of thrown, so the screen is still constructed.
    /// </summary>
    public UploadDocumentViewModel(EndpointFactory endpointFactory, DocumentCategory selectedcategory,
        Person person, Clinic? selectedClinic)
    {
        try
        {
            _endpointFactory = endpointFactory;
            SelectedCategory = selectedcategory;
            Person = person;
            // Assigned to the backing field, so no change notification is raised for
            // SelectedClinic here.
            _selectedClinic = selectedClinic;
            UploadedDocuments = new BindableCollection<Document>();

            // ChangeUploadFolder writes this setting back, so the last chosen folder is the one
            // read on the next construction.
            UploadFolderPath = ClientSettingsManager.ClientSettings.UploadFolderPath;
            OpenUploadDocuments();
        }
        catch (Exception ex)
        {
            SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
        }
    }

    public void ChangeUploadFolder()
    {
        using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
        {
            var result = folderBrowserDialog.ShowDialog();

            // A cancelled dialog or a blank path leaves the folder, the settings and the list
            // untouched.
            if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
            {
                SetUplaodFolderPath(folderBrowserDialog.SelectedPath);
                OpenUploadDocuments();
            }
        }
    }

    /// <summary>
    /// Updates the bound property and the client settings, then saves them so the choice persists.
    /// </summary>
    void SetUplaodFolderPath(string path)
    {
        UploadFolderPath = path;
        Library.Services.ClientSettingsManager.ClientSettings.UploadFolderPath = UploadFolderPath;
        ClientSettingsManager.SaveSettings();
    }


    /// <summary>
    /// If the folder is empty, or the listing failed on first load and left ScannedFiles null, the
    /// selection becomes null.
    /// </summary>
    public void OpenUploadDocuments()
    {
        LoadDocumentFromPath(UploadFolderPath);

        SelectedScannedFile = ScannedFiles?.FirstOrDefault();
        // Called without await; the method has no await inside, so it runs to completion
        // synchronously.
        DocumentForPreviewSelected(SelectedScannedFile);
    }

    /// <summary>
    /// Directory.GetFiles lists only files directly in the folder, not in subfolders. Only names
    /// are kept, and ListViewDrop later combines them with UploadFolderPath. If listing fails, the
    /// error is shown and ScannedFiles keeps its previous value.
    /// </summary>
    public void LoadDocumentFromPath(string path)
    {
        try
        {
            ScannedFiles = new
                BindableCollection<string>(Directory.GetFiles(path).Select(f =>
                {
                    return Path.GetFileName(f);
                }));
        }
        catch (Exception ex)
        {
            SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
        }
    }

    public async Task DocumentForPreviewSelected(string fileName)
    {
        SelectedScannedFile = fileName;
        var filepath = Path.Combine(UploadFolderPath, Path.GetFileName(fileName));
    }

    /// <summary>
    /// Starts a move drag only while the left button is held over a list with a selection. The
    /// payload is the selected item, a file name string, which ListViewDrop reads back as string.
    /// </summary>
    public void ListViewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            ListView? listView = sender as ListView;
            if (listView?.SelectedItem != null)
            {
                DragDrop.DoDragDrop(listView, listView.SelectedItem, DragDropEffects.Move);
            }
        }
    }


    /// <summary>
    /// Loads the clinic's active employees into SharedData and shows the login dialog with them. A
    /// true result copies the session's employee id and initials. A false or null result (window
    /// closed) sets LoggedIn to false. An exception is shown and leaves LoggedIn as it was.
    /// </summary>
    public async Task GoToAdvanceMode()
    {
        try
        {
            await SharedData.LoadAllActiveEmployees(_endpointFactory, _selectedClinic.IdClinic);

            var goToAdvanceModeView = new SELRELIA.Views.GoToAdvanceModeView();

            var goToAdvanceModeViewModel = new SELRELIA.ViewModels.GoToAdvanceModeViewModel(_endpointFactory, _selectedClinic,new BindableCollection<Employee>(SharedData.ActiveEmployees));

            ViewModelBinder.Bind(goToAdvanceModeViewModel, goToAdvanceModeView, null);

            var isSuccess = goToAdvanceModeView.ShowDialog();

            if (isSuccess == true)
            {
                LoggedIn = true;
                IdEmployeeUser = SharedData.AdvanceMode.IdEmployee;
                Initials = SharedData.AdvanceMode.Initials;
            }
            else
                LoggedIn = false;
        }
        catch (Exception ex)
        {
            SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
        }
    }

    public async Task ListViewDrop(object sender, System.Windows.DragEventArgs e)
    {
        try
        {
            // With no advance-mode session the user is asked to log in; otherwise the existing
            // session is reused without a prompt.
            if (SharedData.AdvanceMode is null)
                await GoToAdvanceMode();
            else
            {
                LoggedIn = true;
                IdEmployeeUser = SharedData.AdvanceMode.IdEmployee;
                Initials = SharedData.AdvanceMode.Initials;
            }

            // Drops that carry no string, or that follow a failed login, do nothing.
            if (LoggedIn && e.Data.GetDataPresent(typeof(string)))
            {
                string fileName = e.Data.GetData(typeof(string)) as string;

                // Names longer than 200 characters are ignored without a message.
                if (fileName.Length > 200)
                    return;

                //if there is setting for image data, we have to allow only image file selection
                if (SelectedCategory.IdDocumentTypeThumbnail != null)
                {
                    if (!ImageProcessingService.ImageManager.IsImage(fileName))
                    {
                        SELRELIA.CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.OnlyImageUploadIsAllowed);
                        return;
                    }
                }

                Document document;
                var filepath = Path.Combine(UploadFolderPath, fileName);

                // The inner catch rethrows, so a read failure ends the method and is reported by
                // the outer handler as "Error uploading file".
                byte[] bytes = new byte[0];
                try
                {
                    bytes = File.ReadAllBytes(filepath);
                }
                catch (Exception exception)
                {
                    throw;
                }

                // Substring(1) drops the leading dot, e.g. "scan.pdf" gives "pdf". A name with no
                // extension gives an empty string, and Substring(1) then throws, which the outer
                // handler reports.
                string extension = Path.GetExtension(filepath).Substring(1);
                // Integer division truncates, e.g. 1,500 bytes gives 1 KB and anything under 1,024
                // bytes gives 0.
                int fileSize = (bytes.Length) / 1024;

                EnterFileNameView enterFileNameView = new EnterFileNameView();
                EnterFileNameViewModel enterFileNameViewModel =
                    new EnterFileNameViewModel(fileName, IdEmployeeUser, Initials, fileSize,
                        SelectedCategory.Name);

                ViewModelBinder.Bind(enterFileNameViewModel, enterFileNameView, null);

                // Blocks until the dialog closes. Only a true result creates a Document; otherwise
                // the bytes read are discarded.
                var res = enterFileNameView.ShowDialog();


                if (res == true)
                {
                    // IdClinic is taken from SharedData.SelectedClinic, not from the clinic passed
                    // to the constructor. Title, dates, file name and employee come from the
                    // dialog.
                    document = new Document()
                    {
                        DocumentCategory = SelectedCategory,
                        IdDocumentCategory = SelectedCategory.IdDocumentCategory,
                        Extension = extension,
                        FileBytes = bytes,
                        FileSizeKB = fileSize,
                        IdPerson = Person.IdPerson,
                        Title = enterFileNameViewModel.Title,
                        EntryDate = DateTime.Now,
                        DocumentDate = enterFileNameViewModel.DocumentDate,
                        IdClinic = SharedData.SelectedClinic.IdClinic,
                        FileName = enterFileNameViewModel.FileName,
                        IdEmployeeUser = enterFileNameViewModel.IdEmployeeUser
                    };

                    // No duplicate check: dropping the same file twice adds two Documents.
                    UploadedDocuments.Add(document);
                    if (UploadedDocuments.Count > 0)
                    {
                        DocumentUploaded = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            SELRELIA.CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Error uploading file");
        }
    }

    /// <summary>
    /// The button's DataContext is the Document of its row. The flag is cleared once the last
    /// document is removed.
    /// </summary>
    public void RemoveDocument(System.Windows.Controls.Button source, EventArgs args)
    {
        var document = source.DataContext as Document;
        UploadedDocuments.Remove(document);

        if (UploadedDocuments.Count == 0)
        {
            DocumentUploaded = false;
        }
    }

    /// <summary>
    /// Closes with a true result. This class itself sends nothing; UploadedDocuments holds the
    /// staged documents.
    /// </summary>
    public void Upload()
    {
        TryCloseAsync(true);
    }

    /// <summary>
    /// Closes with a false result.
    /// </summary>
    public void Close()
    {
        TryCloseAsync(false);
    }
}
