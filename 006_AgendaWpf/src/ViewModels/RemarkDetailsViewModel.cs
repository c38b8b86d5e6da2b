/*
 * Shows the details of one agenda remark. The constructor takes the remark, the practitioner and
 * the agenda view model, then looks up the clinic and room names and works out the duration and
 * its display text. It also derives a readable font colour from the remark type's colour. Every
 * property raises change notification for binding. Assigning a non-null practitioner writes that
 * practitioner's image to disk and loads it back for display.
 */
using ColourManager;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace AgendaWpf.ViewModels
{
    public class RemarkDetailsViewModel : Caliburn.Micro.Screen
    {
        #region properties
        
        private string _remarkColor;
        private AgendaRemark _agendaRemark;
        private string _fontColor;
        private Employee _practitioner;
        private Image _practImage;
        private string _clinicName;
        private string _roomName;
        private int _duration;
        private string _durationString;

        private EndpointFactory _endpointFactory;


        #endregion

        #region getters and setters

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

        public Employee Practitioner
        {
            get { return _practitioner; }
            set 
            { 
                _practitioner = value;
                NotifyOfPropertyChange(() => Practitioner);
                // Only a non-null practitioner loads an image; assigning null leaves the previous
                // PractImage in place.
                if(value != null)
                {
                    PractImage = GetPractitionerImage();
                }
            }
        }

        public Image PractImage
        {
            get { return _practImage; }
            set { 
                _practImage = value;
                NotifyOfPropertyChange(() => PractImage);
            }
        }

        public AgendaRemark AgendaRemark
        {
            get { return _agendaRemark; }
            set 
            { 
                _agendaRemark = value;
                NotifyOfPropertyChange(() => AgendaRemark);
            }
        }

        public string FontColor
        {
            get { return _fontColor; }
            set { 
                _fontColor = value;
                NotifyOfPropertyChange(() => FontColor);
            }
        }

        public string RemarkColor
        {
            get { 
                return _remarkColor; 
            }
            set 
            {
                _remarkColor = value;
                // The font colour comes from the remark type's colour on _agendaRemark, not from
                // the assigned string, so AgendaRemark must be set before RemarkColor; the BGR
                // integer becomes an RGB colour, a contrasting colour is picked and written as hex
                // with a leading '#'.
                FontColor = "#" + RGBManager.ColorToHexString(RGBManager.ContrastColor(RGBManager.BGRIntToRGBColor(_agendaRemark.AgendaRemarkType.Colour)));
                NotifyOfPropertyChange(() => RemarkColor);
            }
        }

        #endregion
        public RemarkDetailsViewModel(EndpointFactory endpointFactory, AgendaViewModel avm, AgendaRemark remark, Employee p)
        {
            try
            {
                _endpointFactory = endpointFactory;

                Practitioner = p;
                AgendaRemark = remark;

                RemarkColor = "#" + RGBManager.IntToHexString(AgendaRemark.AgendaRemarkType.Colour);

                // An exception in any of these lookups jumps to the catch and is shown to the
                // user; properties assigned before it keep their values and later ones stay unset.
                ClinicName = SELRELIA.Library.Classes.SharedData.UserClinics.Find(c => c.IdClinic == remark.IdClinic).Name;
                RoomName = avm.Rooms.Find(c => c.IdRoom == remark.IdRoom).Name;

                // Duration must be set before DurationString, which is built from it.
                Duration = GetDuration(AgendaRemark.TimeFrom, AgendaRemark.TimeTo);
                DurationString = GetDurationString(Duration);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public int GetDuration(DateTime from,  DateTime to)
        {
            // The cast cuts fractional minutes toward zero: 45 minutes 50 seconds gives 45, and a
            // TimeTo before TimeFrom gives a negative count.
            return (int)(to - from).TotalMinutes;
        }

        public string GetDurationString(int duration)
        {
            string returnval = "";
            // Under an hour shows minutes with an apostrophe (45 gives 45'), whole hours show
            // hours only (120 gives 2h), and anything else shows hours and two-digit minutes (95
            // gives 1:35 h); negative durations fall into the first branch.
            if(duration < 60)
            {
                returnval = duration.ToString() + "'";
            } else if(duration % 60 == 0)
            {
                returnval = (duration / 60).ToString() + "h";
            }
            else
            {
                returnval = (duration / 60).ToString() + ":" +  (duration % 60).ToString("00") + " h";
            }
            return returnval;
        }

        public Image GetPractitionerImage()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The file is named after the employee id in an Images folder under the user's roaming
            // application data, so the save and the load below use the same path.
            string path = folder + @"\SELRELIA\Images\" + _practitioner.IdEmployee.ToString() + ".png";
            try
            {
                // A failed save is ignored; the load below can still find a file written earlier
                // for the same employee.
                ImageManager.SaveImageToPath(_practitioner.Image, folder + @"\SELRELIA\Images", _practitioner.IdEmployee.ToString(), "png");
            }
            catch { 
            }
            try
            {
                return ImageManager.GetWpfImageFromPath(path);
            }
            catch
            {
                // Any load failure yields no image instead of an exception, leaving PractImage
                // null.
                return null;
            }
        }

        public void CloseView(object sender, System.Windows.Input.MouseEventArgs args)
        {
            // The close task is not awaited, so the handler returns before the screen has closed.
            TryCloseAsync();
        }

        public async Task WindowLoaded()
        {

        }

    }
}
