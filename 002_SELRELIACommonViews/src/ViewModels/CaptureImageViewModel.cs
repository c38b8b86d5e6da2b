/*
 * Shows a live webcam preview in a WinForms PictureBox hosted inside WPF, and saves a snapshot of
 * it as a PNG. Loaded creates the PictureBox, lists the video input devices and starts the first
 * one. From then on each frame arrives on the capture thread through VideoCaptureDevice_NewFrame
 * and is passed to the PictureBox's UI thread. Capture takes the image the box is showing, resizes
 * and crops it, writes it under the application data folder and closes the screen. StopRecording
 * halts the device and is a separate call from closing.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using SELRELIA.Translations;
using System;
using System.Windows;
using System.Windows.Forms.Integration;
using DrawingSize = System.Drawing.Size;
using PictureBox = System.Windows.Forms.PictureBox;
using PictureBoxSizeMode = System.Windows.Forms.PictureBoxSizeMode;
using TextBox = System.Windows.Controls.TextBox;
using WinFormsControl = System.Windows.Forms.Control;

namespace SELRELIA.CommonViews.ViewModels
{
	public class CaptureImageViewModel : Screen
	{
		private EndpointFactory _endpointFactory;
		private BindableCollection<string> _cameras;
		private string _fileName = string.Empty;
		private string _selectedCamera;
		private FilterInfoCollection filterInfoCollection;
		private VideoCaptureDevice videoCaptureDevice;
		/// <summary>
		/// Roaming application data folder; Capture builds both FileName and the save directory
		/// from it.
		/// </summary>
		private string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		public PictureBox PictureBox { get; set; }

		public BindableCollection<string> Cameras
		{
			get
			{
				return _cameras;
			}
			set
			{
				_cameras = value;
				NotifyOfPropertyChange(() => Cameras);
			}
		}

		public string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				_fileName = value;
				NotifyOfPropertyChange(() => FileName);
			}
		}

		public string SelectedCamera
		{
			get
			{
				return _selectedCamera;
			}
			set
			{
				_selectedCamera = value;
				NotifyOfPropertyChange(() => SelectedCamera);
			}
		}

		public CaptureImageViewModel(EndpointFactory endpointFactory)
        {
			_endpointFactory = endpointFactory;
		}

		public void Loaded(object source, EventArgs args)
		{
			try
			{ 
				PictureBox = new PictureBox();
				PictureBox.SizeMode = PictureBoxSizeMode.Zoom;
				Cameras = new BindableCollection<string>();
				(source as WindowsFormsHost).Child = PictureBox;

				filterInfoCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);

                // With no video input devices the screen shows a warning and closes itself before
                // any device is created.
                if (filterInfoCollection.Count < 1)
                {
					DisplayInfoHelper.ShowShortInfoMessage(Resources.cameraNotAvailable, true, InfoType.Warning);
					Close();
					return;
                }


				foreach (FilterInfo value in filterInfoCollection)
				{
					Cameras.Add(value.Name);
				}

				videoCaptureDevice = new VideoCaptureDevice();
                
                // The first device in the list is the one previewed, whichever entry is chosen in
                // the camera list.
                videoCaptureDevice = new VideoCaptureDevice(filterInfoCollection[0].MonikerString);
				videoCaptureDevice.NewFrame += VideoCaptureDevice_NewFrame;
                videoCaptureDevice.Start();

			}
			catch (Exception)
			{
				DisplayInfoHelper.ShowShortInfoMessage(Resources.cameraNotAvailable , true, InfoType.Warning);
			}
		}

		public void VideoCaptureDevice_NewFrame(object source, NewFrameEventArgs eventArgs)
		{
			try
			{
				// The frame bitmap belongs to the capture device and is reused once this handler
				// returns. A copy is therefore taken here, on the capture thread, before the UI
				// thread uses it.
				var frame = (System.Drawing.Bitmap)eventArgs.Frame.Clone();
				// BeginInvoke queues the swap on the PictureBox's UI thread and does not block
				// capture.
				PictureBox.BeginInvoke(new Action(() =>
				{
					var previous = PictureBox.Image;
					PictureBox.Image = frame;
					// The old bitmap is disposed only after the new one is assigned, so the box
					// never paints a disposed image.
					previous?.Dispose();
				}));
			}
			catch (Exception ex)
			{
				ExceptionHelper.ShowErrorView(ex);
			}
		}

		public void Capture()
		{
			try
			{

				DateTime dt = DateTime.Now;
				// The name is the number of seconds since midnight. A capture at exactly 00:01:30
				// is saved as 90.png, and two captures at the same instant get the same name.
				string imageName = dt.TimeOfDay.TotalSeconds.ToString();
				FileName = appDataPath + "\\SELRELIA\\Images\\" + imageName + ".png";
				byte[] binaryImg = ImageManager.ImageToByteArray(PictureBox.Image);
				ImageProcessingService.ImageManager imageManager = new ImageProcessingService.ImageManager();

				var resized = imageManager.ResizeToWidth(binaryImg, 640);

				// After resizing to a width of 640, an offset of 80 and a width of 480 leave 80
				// pixels on each side, since 640 - 480 = 160.
				byte[] cropImageBinary = imageManager.CropToWidth(resized.Item1, 80, 0, 480, 480);

				ImageManager.SaveImageToPath(cropImageBinary, appDataPath + "\\SELRELIA\\Images\\", imageName, "png");
                // Closing with true reports a completed capture to whoever opened this screen.
                TryCloseAsync(true); ;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ShowErrorView(ex);
			}

		}

		public void StopRecording()
		{
			try
			{

				if (videoCaptureDevice != null)
				{
					if (videoCaptureDevice.IsRunning)
					{
						// SignalToStop asks the capture thread to end and WaitForStop blocks until
						// it has; Stop runs only after that.
						videoCaptureDevice.SignalToStop();
						videoCaptureDevice.WaitForStop();
						videoCaptureDevice.Stop();
					}
				}
					
			}
			catch (Exception ex )
			{
				ExceptionHelper.ShowErrorView(ex);
			}
		}

		public void Close()
		{
			TryCloseAsync();
		}
	}
}
