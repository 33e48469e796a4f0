/*
 * Runs one meeting session through the engine from start to end and prints each answer along the
 * way. Handlers are attached first, then the device is chosen, the room joined, the media server
 * connected, and voice, layout and screen share exercised. After that the engine's IM logs in with
 * the same user and room and sends and reads messages. The room is left last.
 */
using System;
using System.Linq;
using GalviRiaCLI;

namespace GalviRiaExample
{
    /// <summary>
    /// Drives GalviRiaCLI from start to end and prints what the engine answers at each step.
    /// </summary>
    class Program
    {
        static void Main()
        {
            GalviRia venue = GalviRia.Instance;
            // Handlers are assigned before initialize and joinRoom, so answers raised by those
            // calls are printed too.
            venue.onJoinRoom = (code, message) => Console.WriteLine("onJoinRoom: " + code + " " + message);
            venue.onAudioEnableChange = a => Console.WriteLine("onAudioEnableChange: code " + a.code + ", enable " + a.enable + ", " + a.message);
            venue.onLeaveRoom = (user, error) => Console.WriteLine("onLeaveRoom: error " + error);

            venue.initialize(IntPtr.Zero, "your-appKey", "your-appSecret");
            venue.initDevices();
            var cams = venue.getDeviceNames();
            Console.WriteLine("cameras: " + string.Join(", ", cams));
            // Reading cams[0] and later sizes.Last() requires at least one camera that has at
            // least one resolution.
            var sizes = venue.getDeviceSupportedResolution(cams[0]);
            Console.WriteLine("resolutions of " + cams[0] + ": " + string.Join(", ", sizes.Select(s => s.Width + "x" + s.Height)));
            venue.setCurrentDevice(cams[0]);
            // The last listed resolution is taken, whatever order the engine lists them in.
            venue.setCurrentResolution(sizes.Last());

            venue.joinRoom("880012", "", "张三", true, true);
            Console.WriteLine("room " + venue.getRoomId() + ", nickname " + venue.getNickName() + ", role " + venue.getRole());
            venue.connectMediaServer();
            PrintLocations(venue);

            venue.setVoiceEnable(false);
            venue.setVoiceEnable(true);

            var layouts = venue.getLayoutTypes();
            Console.WriteLine("layouts: " + string.Join(", ", layouts.Select(l => l.type + " " + l.name)));
            // Index 1 requires that the engine lists at least two layouts.
            venue.changeLayout(layouts[1].type);
            Console.WriteLine("current layout: " + venue.getCurrentLayout());

            var screens = venue.getScreenSourceList();
            var windows = venue.getWindowSourceList();
            Console.WriteLine("screen sources: " + string.Join(", ", screens.Select(s => s.id + " " + s.title)));
            Console.WriteLine("window sources: " + string.Join(", ", windows.Select(s => s.id + " " + s.title)));
            // Shares the first window source found; screens is only printed.
            venue.connectScreenShare(VenueDesktopCaptureTypeCLI.Window, windows[0].id);
            PrintLocations(venue);
            venue.stopScreenShare();

            VenueIM im = VenueIM.Instance;
            im.InitSDK();
            im.onIMLogin = code => Console.WriteLine("onIMLogin: " + code);
            im.onGetRoomMessages = list => Console.WriteLine("room messages: " + string.Join(" | ", list));
            // The IM login reuses the engine's user id and nickname, so it runs after joinRoom has
            // set them.
            im.Login(venue.getUserId(), venue.getNickName());
            im.JoinRoom(venue.getRoomId());
            Console.WriteLine("sent: " + im.SendTextMessage("大家好", true));
            // The messages come back through onGetRoomMessages, which was assigned before Login.
            im.GetRoomMessages(10);
            im.LeaveRoom();

            venue.leaveRoom();
        }

        /// <summary>
        /// Prints each participant's stream state and rectangle as the engine reports them after a
        /// layout change.
        /// </summary>
        static void PrintLocations(GalviRia venue)
        {
            foreach (var hub in venue.getCurrentLocations())
            {
                Console.WriteLine(string.Format("  hub {0} {1} {2}: audio {3}, video {4}, at {5},{6} size {7}x{8}",
                    hub.sessionId, hub.mediaType, hub.nickname, hub.audioEnable, hub.videoEnable, hub.x, hub.y, hub.w, hub.h));
            }
        }
    }
}
