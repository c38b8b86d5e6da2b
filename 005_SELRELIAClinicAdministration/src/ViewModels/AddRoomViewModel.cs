/*
 * Backs a dialog that creates a room for a clinic or edits the room it is given. The constructor
 * binds either that room or a new Room tagged with the clinic id. Save chooses insert or update
 * from the length of the room id and closes the dialog only when the call succeeds.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    public class AddRoomViewModel : Screen
    {
        #region Fields

        public EndpointFactory _endpointFactory;

        private Room _room;
        private string _actionText;

        #endregion Fields

        #region Properties

        public Room SelectedRoom
        {
            get
            {
                return _room;
            }
            set
            {
                _room = value;
                NotifyOfPropertyChange(() => SelectedRoom);
            }
        }

        public string ActionText
        {
            get
            {
                return _actionText;
            }
            set
            {
                _actionText = value;
                NotifyOfPropertyChange(() => ActionText);
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// id is used only for a new room, as its clinic id. It is ignored when room is not null.
        /// </summary>
        public AddRoomViewModel(EndpointFactory endpointFactory, Room room, string actionText, string id)
        {
            _endpointFactory = endpointFactory;
            ActionText = actionText;

            if (room == null)
            {
                SelectedRoom = new Room();
                SelectedRoom.IdClinic = id;
            }
            else
                SelectedRoom = room;
        }

        #endregion Constructors

        #region Methods

        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }

        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                // A room id of exactly 11 characters counts as existing and is updated; any other
                // length is inserted. A null IdRoom throws and is reported like any endpoint
                // error.
                if (SelectedRoom.IdRoom.Length != 11)
                    await _endpointFactory.RoomEndpoint.InsertRoom(SelectedRoom);
                else
                    await _endpointFactory.RoomEndpoint.UpdateRoom(SelectedRoom);
            }
            catch (Exception e)
            {
                e.ShowErrorView();
                // Returning here keeps the dialog open after an error, unlike the employee
                // dialog's Save.
                return;
            }
            // The dialog closes with true only when the save succeeded.
            TryCloseAsync(true);
        }

        #endregion Methods
    }
}
