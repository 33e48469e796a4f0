/*
 * Pairs a ClientInfoViewModel and a RoomInfoViewModel, both created with the object. Replacing
 * either one notifies, but edits inside them raise events only on the child objects.
 */
namespace TalviTra.ViewModel
{
    public class PermisViewModel : NotifyPropertyChangedImp
    {
        
        private ClientInfoViewModel clientInfo = new ClientInfoViewModel();
        private RoomInfoViewModel roomInfo = new RoomInfoViewModel();

        #region 属性

        public ClientInfoViewModel ClientInfo
        {
            get
            {
                return clientInfo;
            }

            set
            {
                UpdateProper(ref clientInfo, value);
            }
        }
        

        public RoomInfoViewModel RoomInfo
        {
            get
            {
                return roomInfo;
            }

            set
            {
                UpdateProper(ref roomInfo, value);
            }
        }
        #endregion
    }
}
