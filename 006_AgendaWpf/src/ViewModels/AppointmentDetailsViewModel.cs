/*
 * Builds the data for a detail screen about one appointment. The constructor takes the appointment
 * and its practitioner and works out the display values: the type colour, a contrasting font
 * colour, the patient's name, the clinic and room names, and the length in minutes with its
 * formatted text. Setting Practitioner loads the practitioner image at once. The patient image
 * loads only when WindowLoaded runs. Each setter raises a change notification so bound controls
 * refresh.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using System;
using System.Threading.Tasks;
using SELRELIA.Library.Classes;
using MaterialDesignThemes.Wpf;
using System.Windows.Input;

namespace AgendaWpf.ViewModels
{
    public class AppointmentDetailsViewModel : Screen
    {
        #region PRIVATE VARS
        private Appointment _appointment;
        private Employee _practitioner;
        private string _appointmentColor;
        private string _roomName;
        private string _clinicName;
        private System.Windows.Controls.Image _practImage;
        private System.Windows.Controls.Image _patientImage;
        /// <summary>
        /// Set only as a side effect of the AppointmentColor setter.
        /// </summary>
        private string _fontColor;
        private string _fullName = "";
        private int _duration;
        private string _durationString;
        private EndpointFactory _endpointFactory;
#endregion

        #region UI METHODS
        public void CloseView(object sender, System.Windows.Input.MouseEventArgs args)
        {
            // The close task is not awaited, so the handler returns before the screen has closed.
            this.TryCloseAsync();
        }
        #endregion

        #region CONSTRUCTORS
        public AppointmentDetailsViewModel(EndpointFactory endpointFactory, AgendaViewModel avm, Appointment app, Employee p)
        {
            try
            {
                _endpointFactory = endpointFactory;

                // Practitioner is assigned first because its setter builds PractImage straight
                // away.
                this.Practitioner = p;
                // Appointment must be set before AppointmentColor, because that setter reads
                // _appointment to work out FontColor.
                this.Appointment = app;
                this.AppointmentColor = "#" + ColourManager.RGBManager.IntToHexString(this.Appointment.ClinicAppointmentType.Colour.Value);
                this.FullName = this.Appointment.Person.FirstName + " " + this.Appointment.Person.LastName;
                // Find returns null when no clinic matches, and .Name then throws. The catch below
                // ends the constructor there, so RoomName, Duration and DurationString stay unset.
                this.ClinicName = SharedData.UserClinics.Find(c => c.IdClinic == app.IdClinic).Name;
                this.RoomName = avm.Rooms.Find(c => c.IdRoom == app.IdRoom).Name;
                // For example, 09:00 to 10:30 gives 90, which the next line turns into "1:30 h".
                this.Duration = GetDuration(this.Appointment.TimeFrom, this.Appointment.TimeTo);
                this.DurationString = GetDurationString(this.Duration);
            }
            catch (Exception ex)
            {
                // Any failure above is shown to the user instead of being rethrown, so the view
                // model is still created with only some values filled.
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #endregion

        #region INIT
        public async Task WindowLoaded()
        {
            try
            {
                // The patient image is fetched here, after the window loads, rather than in the
                // constructor, so the awaited call is not made inside the constructor.
                this.PatientImage = await GetPatientImageAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #endregion

        #region PROPERTIES
        public Appointment Appointment
        {
            get { return _appointment; }
            set
            {
                _appointment = value;
                NotifyOfPropertyChange(() => Appointment);
            }
        }

        public int Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                NotifyOfPropertyChange(() => Duration);
            }
        }

        public string DurationString
        {
            get { return _durationString; }
            set
            {
                _durationString = value;
                NotifyOfPropertyChange(() => DurationString);
            }
        }

        public string AppointmentColor
        {
            get { return _appointmentColor; }
            set
            {
                _appointmentColor = value;
                // The font colour comes from the stored integer colour, not from the hex string
                // just set. The integer is read as BGR, converted to an RGB colour, passed through
                // ContrastColor and formatted as hex.
                FontColor = "#" + ColourManager.RGBManager.ColorToHexString(ColourManager.RGBManager.ContrastColor(ColourManager.RGBManager.BGRIntToRGBColor(_appointment.ClinicAppointmentType.Colour.Value)));
                NotifyOfPropertyChange(() => AppointmentColor);
            }
        }

        public string FontColor
        {
            get { return _fontColor; }
            set
            {
                _fontColor = value;
                NotifyOfPropertyChange(() => FontColor);
            }
        }
        public string FullName
        {
            get { return _fullName; }
            set
            {
                _fullName = value;
                NotifyOfPropertyChange(() => FullName);
            }
        }

        public Employee Practitioner
        {
            get { return _practitioner; }
            set 
            {
                _practitioner = value;
                NotifyOfPropertyChange(() => Practitioner);
                // Assigning null clears the practitioner but keeps the previous PractImage.
                if (value != null)
                {
                    this.PractImage = GetPractitionerImage();       
                }
            }
        }
        public System.Windows.Controls.Image PractImage
        {
            get { return _practImage; }
            set
            {
                _practImage = value;
                NotifyOfPropertyChange(() => PractImage);
            }
        }

        public System.Windows.Controls.Image PatientImage
        {
            get { return _patientImage; }
            set
            {
                _patientImage = value;
                NotifyOfPropertyChange(() => PatientImage);
            }
        }

        public string RoomName
        {
            get { return _roomName; }
            set 
            {
                _roomName = value;
                NotifyOfPropertyChange(() => RoomName);
            }
        }
        public string ClinicName
        {
            get { return _clinicName; }
            set
            {
                _clinicName = value;
                NotifyOfPropertyChange(() => ClinicName);
            }
        }

        /// <summary>
        /// Writes the practitioner's image to AppData\SELRELIA\Images\&lt;IdEmployee&gt;.png and
        /// loads it back as a WPF Image. A failed save is ignored, so a file left by an earlier
        /// save can still load. A failed load returns null.
        /// </summary>
        public System.Windows.Controls.Image GetPractitionerImage()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string fullPath = appDataFolder + @"\SELRELIA\Images\" + _practitioner.IdEmployee.ToString() + ".png";
            try
            {
                SELRELIA.CommonViews.Common.ImageManager.SaveImageToPath(_practitioner.Image, appDataFolder + @"\SELRELIA\Images", _practitioner.IdEmployee.ToString(), "png");
            }
            catch { }

            try
            {
                System.Windows.Controls.Image prtImage = SELRELIA.CommonViews.Common.ImageManager.GetWpfImageFromPath(fullPath);
                return prtImage;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region METHODS

        public int GetDuration(DateTime from, DateTime to)
        {
            // The cast drops fractional minutes, so 29.9 becomes 29. If to is earlier than from,
            // the result is negative.
            return (int)(to - from).TotalMinutes;
        }

        /// <summary>
        /// Examples: 45 gives "45'", 120 gives "2h", and 95 gives "1:35" plus " h", with the
        /// minutes padded to two digits. Zero and negative values take the first branch.
        /// </summary>
        public string GetDurationString(int duration)
        {
            string durationText = "";
            if (duration < 60)
            {
                durationText = duration.ToString() + "'";
            }
            else if (duration % 60 == 0)
            {
                durationText = (duration / 60).ToString() + "h";
            }
            else
            {
                durationText = (duration / 60).ToString()  + ":" + (duration % 60).ToString("00") + " h";
            }

            return durationText;
        }

        public async Task<System.Windows.Controls.Image> GetPatientImageAsync()
        {
            // Returns null when no appointment is set, without calling the image manager.
            if (this.Appointment == null) { return null; }
            return await SELRELIA.CommonViews.Common.ImageManager.GetImageForPatientAsync(Appointment.Person);
        }

        public System.Windows.Controls.Image GetPatientImage()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The file name is the first name plus the current millisecond, 0 to 999, and it is
            // written back onto the Person. Two calls in the same millisecond share a name, and
            // each call overwrites ImageFileName.
            Appointment.Person.ImageFileName = Appointment.Person.FirstName + DateTime.Now.Millisecond.ToString();
            string fullPath = appDataFolder + @"\SELRELIA\Images\" + Appointment.Person.ImageFileName + ".png";
            // A failed save is ignored, and the load below then fails, so the method returns null.
            try {SELRELIA.CommonViews.Common.ImageManager.SaveImageToPath(Appointment.Person.Image, appDataFolder + @"\SELRELIA\Images", Appointment.Person.ImageFileName, "png");}
            catch {}

            try
            {
                System.Windows.Controls.Image patImage = SELRELIA.CommonViews.Common.ImageManager.GetWpfImageFromPath(fullPath);
                return patImage;
            }
            catch
            {
                return null;
            }
        }
        #endregion

    }
}
