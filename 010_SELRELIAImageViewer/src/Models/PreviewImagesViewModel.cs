/*
 * Holds one person's image Document records for a bound preview view and opens a clicked image at
 * full size in a modal window. The list arrives in one of two ways: a constructor passes it in, or
 * a request to the document endpoint fetches it. That request uses the selected clinic, the person
 * id and category 2. The property setter raises change notification, so a request that finishes
 * after construction still refreshes the view. On a click, the image's Tag is matched to a
 * document id and the bytes are downloaded only if missing. The bytes are then decoded into a
 * bitmap shown in a dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;

namespace SELRELIA.ImageViewer.Models
{
    public class PreviewImagesViewModel : Screen
    {
        
        #region Variables

            private EndpointFactory _endpointFactory;

            private string _idPerson;

            /// <summary>
            /// Stays null until a constructor sets it or a load completes; the view's image Tags
            /// refer to the ids of these documents.
            /// </summary>
            private List<Document>? _imagesList;

        #endregion

        #region Properties

            public List<Document>? ImagesList
            {
                get => _imagesList;
                set
                {
                    _imagesList = value;
                    NotifyOfPropertyChange(() => ImagesList);
                }
            }

        #endregion

        #region Constructors

            public PreviewImagesViewModel()
            {
                
            }

            /// <summary>
            /// The load is started without being awaited, so ImagesList is still null when
            /// construction returns.
            /// </summary>
            public PreviewImagesViewModel(EndpointFactory endpointFactory,string idPerson)
            {
                _endpointFactory = endpointFactory;

                _idPerson = idPerson;
                
                LoadMedicalImagesAsync();
            }

            /// <summary>
            /// No request is made here, and _idPerson is left unset.
            /// </summary>
            public PreviewImagesViewModel(EndpointFactory endpointFactory, List<Document> imagesList)
            {
                _endpointFactory = endpointFactory;
                
                ImagesList = imagesList;
            }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the list of images
        /// </summary>
        /// <returns></returns>
        public async Task LoadMedicalImagesAsync()
        {
            try
            {
                // The request filters by the clinic currently selected in SharedData, the person
                // id given to the constructor, and category id 2.
                List<Document> images = await _endpointFactory.DocumentEndpoint.GetForRequest(new DocumentRequest()
                {
                    IdClinic = SharedData.SelectedClinic.IdClinic,
                    IdPerson = _idPerson,
                    IdCategory = 2
                });

                ImagesList = images;

            }
            catch (Exception ex)
            {
                // On failure the error view is shown and ImagesList keeps whatever value it had
                // before.
                ExceptionHelper.ShowErrorView(ex);  
            }
            
        }
        
        /// <summary>
        /// Opens a preview image in a new window
        /// </summary>
        public async void Image_MouseLeftButtonUp(object source, EventArgs eventArgs)
        {
            // Find which image has been clicked (to get the bytes)
            Image clickedImage = (Image) source;

            // Find the relevant Document
            Document clickedDocument =
                ImagesList.Where(d => d.IdDocument.ToString() == clickedImage.Tag.ToString()).FirstOrDefault();

            
            // Couldn't find a Document to match.
            if (clickedDocument == null)
            {
                // No document's IdDocument text equals the clicked image's Tag text, so no window
                // opens.
                return;
            }

            // Download the file (if not already downloaded)
            if (clickedDocument.FileBytes == null)
            {
                try
                {
                    // A failed download shows the error and returns before any bitmap or window is
                    // built.
                    clickedDocument = await _endpointFactory.DocumentEndpoint.DownloadDocumentFile(clickedDocument);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                    return;
                }
            }
            
            // Set image bytes
            byte[] documentBytes = clickedDocument.FileBytes;

            // Create and display new bitmap
            if (documentBytes != null)
            {
                // BitmapImage properties such as StreamSource must be set between BeginInit and
                // EndInit; EndInit is where the bytes are decoded.
                BitmapImage convBitmapImage = new BitmapImage();
                convBitmapImage.BeginInit();
                convBitmapImage.StreamSource = new MemoryStream(documentBytes);
                convBitmapImage.EndInit();
                
                Window imageWindow = new Window
                {
                    Title = ""
                };
                
                imageWindow.Content = new Image
                {
                    Source = convBitmapImage,
                    Stretch = Stretch.Uniform,
                    Margin = new Thickness(50)
                };
                
                imageWindow.MaxWidth = 1500;
                imageWindow.MaxHeight = 1000;
                // Bitmap Width and Height are in device-independent units, and MaxWidth and
                // MaxHeight clamp them: a 3000 by 2000 image gives a 1500 by 1000 window, with the
                // 50-unit margin taken inside it.
                imageWindow.Width = convBitmapImage.Width;
                imageWindow.Height = convBitmapImage.Height;
                
                imageWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // ShowDialog blocks this handler until the user closes the window.
                imageWindow.ShowDialog();
            }
            
        }
        #endregion
    }
}
