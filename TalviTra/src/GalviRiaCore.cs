using GalviRiaCLI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using TalviTra.ViewModel;

namespace TalviTra
{
    public class GalviRiaCore
    {
        public GalviRia venue;
        /// <summary>
        /// Subscribing to the GalviRia.Instance events makes that singleton hold a reference to
        /// this object.
        /// </summary>
        public GalviRiaCore()
        {
            venue = GalviRia.Instance;
            venue.onJoinRoom += Instance_onJoinRoom;
            venue.onLeaveRoom += Instance_onLeaveRoom;
        }

        private void Instance_onLeaveRoom(int _localUserID, int _errorcode)
        {
        }

        private void Instance_onJoinRoom(int _errorcode, string _errormessage)
        {
            
        }
    }
}
