/*
 * Screen that holds a person and an image control for display and resizes that image to 400 by 400
 * when one is given; Close ends the screen.
 */
using Caliburn.Micro;
using PelleZo.ApiResponse;
using System.Windows.Controls;

namespace SELRELIA.Patients.ViewModels
{
    public class PatientImageViewModel : Screen
    {
        private Person _person;
        private Image _personImage;
        public Person Person
        {
            get => _person;
            set { _person = value; NotifyOfPropertyChange(() => Person); }
        }
        public Image PersonImage
        {
            get => _personImage;
            set { _personImage = value; NotifyOfPropertyChange(() => PersonImage); }
        }

        public PatientImageViewModel(Person person, Image personImage)
        {
            Person = person;
            PersonImage = personImage;
            // A null image is allowed and is left as is.
            if(PersonImage != null)
            {
                PersonImage.Width = 400;
                PersonImage.Height = 400;
            }           
        }

        public void Close()
        {
            // The true result tells the caller the dialog ended normally.
            TryCloseAsync(true);
        }
    }
}
