/*
 * Backs a dialog for editing a practitioner's OA settings at a clinic (function, description,
 * order number and number of blocked first days) and their profile image. The constructor copies
 * those settings into local properties, so edits do not reach SelectedPractitioner until Save
 * copies them back and closes the screen with true; Close discards them. The image is handled
 * separately. SelectAndUploadImage uploads the chosen file, stores the returned URL on the
 * practitioner and sends the update to the API at once, whether or not Save is pressed later. It
 * then calls LoadPractitionerImage, which downloads the bytes and switches between the image and
 * the placeholder.
 */
using Caliburn.Micro;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using PhoneNumbers;
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Utils;
using Resource = SELRELIA.Translations.Resources;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Caliburn.Micro screen; Count sets the upper limit for the order number.
    /// </summary>
    public class OAEditPractitionerViewModel : Screen
    {
        public EndpointFactory _endpointFactory;

        /// <summary>
        /// Set to true for the whole file selection and upload, and reset in the finally block even
        /// when the dialog is cancelled or the upload fails.
        /// </summary>
        private bool _isDarkMode;
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        private string _imageSource;
        public string ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; NotifyOfPropertyChange(() => ImageSource); }
        }

        private byte[] _imageByteArray;
        public byte[] ImageByteArray
        {
            get { return _imageByteArray; }
            set { _imageByteArray = value; NotifyOfPropertyChange(() => ImageByteArray); }
        }

        private Visibility _imageNotExistingVisibility;
        public Visibility ImageNotExistingVisibility
        {
            get { return _imageNotExistingVisibility; }
            set { _imageNotExistingVisibility = value; NotifyOfPropertyChange(() => ImageNotExistingVisibility); }
        }

        private Visibility _imageExistingVisibility;
        public Visibility ImageExistingVisibility
        {
            get { return _imageExistingVisibility; }
            set { _imageExistingVisibility = value; NotifyOfPropertyChange(() => ImageExistingVisibility); }
        }

        private Employee_Clinic _selectedPractitioner;
        public Employee_Clinic SelectedPractitioner
        {
            get { return _selectedPractitioner; }
            set { _selectedPractitioner = value; NotifyOfPropertyChange(() => SelectedPractitioner); }
        }

        private Clinic _clinic;
        public Clinic Clinic
        {
            get { return _clinic; }
            set { _clinic = value; NotifyOfPropertyChange(() => Clinic); }
        }

        /// <summary>
        /// The highest order number accepted by PreviewTextInputIntOrder.
        /// </summary>
        private int _count;
        public int Count
        {
            get { return _count; }
            set { _count = value; NotifyOfPropertyChange(() => Count); }
        }

        private string _function;
        public string Function
        {
            get { return _function; }
            set { _function = value; NotifyOfPropertyChange(() => Function); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; NotifyOfPropertyChange(() => Description); }
        }

        private int _order;
        public int Order
        {
            get { return _order; }
            set { _order = value; NotifyOfPropertyChange(() => Order); }
        }

        private int _blockDays;
        public int BlockDays
        {
            get { return _blockDays; }
            set { _blockDays = value; NotifyOfPropertyChange(() => BlockDays); }
        }

        #region New
        public OAEditPractitionerViewModel(EndpointFactory endpointFactory, Clinic clinic, Employee_Clinic selectedPractitioner, int count) : base()
        {
            _endpointFactory = endpointFactory;
            Clinic = clinic;
            SelectedPractitioner = selectedPractitioner;
            Count = count;
            Function = SelectedPractitioner.FunctionOA;
            Description = SelectedPractitioner.DescriptionOA;
            Order = SelectedPractitioner.OrderNoOA;
            BlockDays = SelectedPractitioner.BlockFirstDaysOA;
            // Started without awaiting, so the image or placeholder appears when the download
            // finishes.
            LoadPractitionerImage();
        }
        #endregion

        public void PreviewTextInputInt(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true rejects the typed text, so this input is blocked whenever
            // TextBoxFormatting.IsTextAllowedInt returns true.
            e.Handled = TextBoxFormatting.IsTextAllowedInt(e.Text);
        }

        /// <summary>
        /// Allows only digits that keep the order number between 1 and Count. It works out the text
        /// as it would be after insertion at the caret. Example with Count 5: typing "3" is
        /// allowed, but "6", or "1" followed by "2" (giving 12), is blocked.
        /// </summary>
        public void PreviewTextInputIntOrder(object sender, TextCompositionEventArgs e)
        {

            if (!int.TryParse(e.Text, out _))
            {
                e.Handled = true;
            }
            else
            {
                var tb = sender as System.Windows.Controls.TextBox;
                if (tb == null) return;

                string text = tb.Text.Insert(tb.SelectionStart, e.Text);

                // A lone zero is rejected because order numbers start at 1.
                if (text == "0")
                {
                    e.Handled = true;
                    return;
                }

                if (int.TryParse(text, out int result) && result > Count)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Writes the edited values back onto the shared SelectedPractitioner and closes with true;
        /// nothing is sent to the API here.
        /// </summary>
        public async Task Save()
        {
            SelectedPractitioner.FunctionOA = Function;
            SelectedPractitioner.DescriptionOA = Description;
            SelectedPractitioner.OrderNoOA = Order;
            SelectedPractitioner.BlockFirstDaysOA = BlockDays;
            TryCloseAsync(true);
        }

        public void Close()
        {
            TryCloseAsync(false);
        }


        public async Task SelectAndUploadImage()
        {
            try
            {
                IsDarkMode = true;
                var openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"
                };

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string imagePath = openFileDialog.FileName;
                    // The extension is passed to the upload without its dot, for example "png".
                    string extension = Path.GetExtension(imagePath).TrimStart('.');

                    // The name combines the clinic name, the practitioner name and a timestamp
                    // (day, month, year, then hours, minutes, seconds), so repeated uploads get
                    // different names.
                    string fileName = $"{Clinic.Name}_{SelectedPractitioner.PractitionerName}_{DateTime.Now:ddMMyyyy_HHmmss}";

                    byte[] fileBytes = File.ReadAllBytes(imagePath);

                    string uploadedUrl = await _endpointFactory.DocumentEndpoint.UploadOAFileAsync(fileBytes, fileName, extension);

                    // An empty or null URL is treated as a failed upload, and the practitioner is
                    // left unchanged.
                    if (!string.IsNullOrEmpty(uploadedUrl))
                    {
                        SelectedPractitioner.ImageUrl = uploadedUrl;
                        // The new image URL is saved to the API right away, so it remains even if
                        // the dialog is later closed with Close.
                        await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(SelectedPractitioner);
                        await LoadPractitionerImage();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error uploading image");
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task LoadPractitionerImage()
        {
            try
            {
                // With no URL the placeholder is shown and nothing is downloaded.
                if (string.IsNullOrEmpty(SelectedPractitioner.ImageUrl))
                {
                    ImageExistingVisibility = Visibility.Collapsed;
                    ImageNotExistingVisibility = Visibility.Visible;
                    return;
                }

                using (HttpClient client = new HttpClient())
                {
                    // The downloaded bytes go to ImageByteArray. The image is shown only after the
                    // download succeeds; if it fails, the catch block shows the placeholder
                    // instead.
                    ImageByteArray = await client.GetByteArrayAsync(SelectedPractitioner.ImageUrl);
                    ImageExistingVisibility = Visibility.Visible;
                    ImageNotExistingVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error loading image");
                ImageExistingVisibility = Visibility.Collapsed;
                ImageNotExistingVisibility = Visibility.Visible;
            }
        }
    }
}
