/*
 * xUnit tests that drive the GalviRia and VenueIM singletons through their public calls and check
 * the values and callbacks that come back: device lists, room joins, hub locations, media toggles,
 * screen sharing, layouts, live state, leaving and IM messages. All tests share one engine
 * instance and assign its callback fields with =, each replacing the previous test's handler, so
 * parallel runs are turned off for the assembly. Tests that need a room call Join first rather
 * than relying on state left by another test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalviRiaCLI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalviRiaCLI.Tests
{
    /// <summary>Each test drives the one engine through GalviRia.Instance, as the client does.</summary>
    public class EngineTests
    {
        static readonly GalviRia venue = GalviRia.Instance;

        static void Join(bool audio = true, bool video = true)
        {
            int code = 0;
            // The assertion holds only if joinRoom raises onJoinRoom before it returns; otherwise
            // code is still 0.
            venue.onJoinRoom = (c, m) => code = c;
            venue.joinRoom("880012", "pw", "张三", audio, video);
            Assert.Equal(200, code);
        }

        static VenueUserHubCLI Self()
        {
            // Single throws unless exactly one hub has mediaType video, so this finds the user's
            // own camera hub only while no other video hub is present.
            return venue.getCurrentLocations().Single(h => h.mediaType == "video");
        }

        [Fact]
        public void DevicesAndResolutionsRoundTrip()
        {
            bool inited = false;
            venue.onAudioDeviceListInited = () => inited = true;
            venue.initDevices();
            venue.initAudioDevices();
            // inited is checked right after the call, so initAudioDevices must raise
            // onAudioDeviceListInited before it returns.
            Assert.True(inited);
            List<string> cams = venue.getDeviceNames();
            Assert.Equal(new[] { "USB 摄像头", "Integrated Camera" }, cams);
            // The 320.0 makes the expected array double, matching the Width values; cams[1] is
            // "Integrated Camera", whose three resolutions end at 1920 by 1080.
            Assert.Equal(new[] { 320.0, 640, 1920 }, venue.getDeviceSupportedResolution(cams[1]).Select(s => s.Width));
            Assert.Equal(1080, venue.getDeviceSupportedResolution(cams[1])[2].Height);
            // An unknown device name gives an empty list, not null or an exception.
            Assert.Empty(venue.getDeviceSupportedResolution("none"));
            Assert.Equal("麦克风 (USB Audio)", venue.getAudioInputNames()[0]);
            Assert.Equal(2, venue.getAudioOutputNames().Count);

            // the chosen camera and resolution give the preview its size
            venue.setCurrentDevice(cams[1]);
            venue.setCurrentResolution(new System.Windows.Size(1920, 1080));
            var frame = new ManualResetEventSlim();
            venue.onPreviewFrame = () => frame.Set();
            venue.startPreview(IntPtr.Zero);
            // Preview frames come asynchronously, so the test waits up to 5000 ms for the first
            // onPreviewFrame.
            Assert.True(frame.Wait(5000));
            venue.stopPreview();
            // The buffer is read after stopPreview and must still hold a frame sized to the
            // resolution set above, 1920 by 1080.
            venue.getPreviewBuffer(out IntPtr buffer, out int width, out int height);
            Assert.NotEqual(IntPtr.Zero, buffer);
            Assert.Equal(1920, width);
            Assert.Equal(1080, height);
        }

        [Fact]
        public void JoinAnswers200AndTheGettersAnswerFromTheRoom()
        {
            Join();
            Assert.Equal("880012", venue.getRoomId());
            Assert.Equal("880012", venue.getCurrentRoomId());
            Assert.Equal("张三", venue.getNickName());
            Assert.Equal("host", venue.getRole());
            Assert.StartsWith("session-", venue.getSessionId());
            Assert.StartsWith("user-", venue.getUserId());
            // a nickname whose UTF-8 bytes do not pair up into UTF-16 units
            venue.joinRoom("880012", "pw", "aسارة", true, true);
            Assert.Equal("aسارة", venue.getNickName());
        }

        [Fact]
        public void JoinWithoutRoomIdAnswersAnError()
        {
            int code = 0;
            string message = null;
            venue.onJoinRoom = (c, m) => { code = c; message = m; };
            venue.joinRoom("", "pw", "张三", true, true);
            // An empty room id is answered through onJoinRoom with 400 and a message, not by an
            // exception.
            Assert.Equal(400, code);
            Assert.Equal("房间号不能为空", message);
        }

        [Fact]
        public void LocationsMarshalEveryField()
        {
            Join(audio: false, video: true);
            VenueUserHubCLI hub = venue.getCurrentLocations().Single();
            Assert.Equal(venue.getSessionId(), hub.sessionId);
            Assert.Equal("video", hub.mediaType);
            Assert.Equal("张三", hub.nickname);
            Assert.False(hub.audioEnable);
            Assert.True(hub.videoEnable);
            Assert.True(hub.isAnchor);
            Assert.True(hub.enableDrag);
            Assert.False(hub.isScreenShare);
            // A lone participant fills the whole surface: x 0, y 0, width 1, height 1; the 0.0
            // makes the array double.
            Assert.Equal(new[] { 0.0, 0, 1, 1 }, new[] { hub.x, hub.y, hub.w, hub.h });
        }

        [Fact]
        public void VoiceAndVideoRaiseTheEnableEvents()
        {
            Join(audio: false, video: true);
            VenueEventArgsCLI audio = null, video = null;
            int updates = 0;
            var scores = new List<string>();
            venue.onAudioEnableChange = a => audio = a;
            venue.onVideoEnableChange = a => video = a;
            venue.onUpdateLocations = () => updates++;
            venue.onProducerScoreChange = (id, score) => scores.Add(id + "=" + score);
            venue.connectMediaServer();
            venue.setVoiceEnable(true);
            venue.setVideoEnable(Self(), false);
            Assert.Equal(200, audio.code);
            Assert.True(audio.enable);
            Assert.True(audio.self);
            Assert.Equal(venue.getSessionId(), audio.id);
            Assert.False(video.enable);
            // One onUpdateLocations per toggle gives two updates.
            Assert.Equal(2, updates);
            Assert.True(Self().audioEnable);
            Assert.False(Self().videoEnable);
            string sid = venue.getSessionId();
            // The expected order matches the joined state and then the toggles: audio 0 and video
            // 10 while audio is off and video on, then audio 10 after setVoiceEnable(true) and
            // video 0 after the video is turned off.
            Assert.Equal(new[] { sid + "-audio=0", sid + "-video=10", sid + "-audio=10", sid + "-video=0" }, scores);
        }

        [Fact]
        public void ScreenShareAndLayoutChangeMoveTheHubs()
        {
            Join();
            var windows = venue.getWindowSourceList();
            Assert.Equal(2, windows.Count);
            Assert.Equal(320, windows[0].screenshot.Width);
            var screen = venue.getScreenSourceList().Single();
            // The one screen source has the zero handle as its id, and that id is what
            // connectScreenShare takes below.
            Assert.Equal(IntPtr.Zero, screen.id);
            Assert.NotNull(screen.screenshot);

            venue.connectScreenShare(VenueDesktopCaptureTypeCLI.Screen, screen.id);
            Assert.True(venue.isScreenConnected());
            VenueUserHubCLI share = venue.getCurrentLocations().Single(h => h.mediaType == "share_screen");
            Assert.True(share.isScreenShare && share.isAnchor);
            // In the starting layout the share hub is half the surface wide.
            Assert.Equal(0.5, share.w);

            var layouts = venue.getLayoutTypes();
            Assert.Equal("演讲者", layouts[1].name);
            // Layout entry 1 widens the share to 0.8 and moves the user's camera to a 0.2 square
            // at x 0.8, y 0.
            venue.changeLayout(layouts[1].type);
            Assert.Equal(1, venue.getCurrentLayout());
            share = venue.getCurrentLocations().Single(h => h.mediaType == "share_screen");
            Assert.Equal(0.8, share.w);
            Assert.Equal(new[] { 0.8, 0, 0.2, 0.2 }, new[] { Self().x, Self().y, Self().w, Self().h });

            venue.stopScreenShare();
            Assert.False(venue.isScreenConnected());
            // Stopping the share removes its hub, leaving only the user's own.
            Assert.Single(venue.getCurrentLocations());
        }

        [Fact]
        public void LiveStartsAndStops()
        {
            Join();
            VenueEventArgsCLI started = null, stopped = null;
            venue.onStartLive = a => started = a;
            venue.onStopLive = a => stopped = a;
            venue.startLive();
            Assert.Equal(200, started.code);
            Assert.True(started.enable);
            // Live status comes back as a string, "1" while live and "0" after stopLive.
            Assert.Equal("1", venue.getLiveStatus());
            venue.stopLive();
            Assert.False(stopped.enable);
            Assert.Equal("0", venue.getLiveStatus());
        }

        [Fact]
        public void LeaveRaisesLeaveRoomAndEmptiesTheRoom()
        {
            Join();
            int left = -1;
            venue.onLeaveRoom = (user, error) => left = error;
            venue.leaveRoom();
            // A normal leave reports error 0 and empties the locations.
            Assert.Equal(0, left);
            Assert.Empty(venue.getCurrentLocations());
        }

        [Fact]
        public void ImMessageComesBackFromTheRoomHistory()
        {
            VenueIM im = VenueIM.Instance;
            int login = -1;
            string member = null, received = null;
            List<string> history = null;
            im.InitSDK();
            im.onIMLogin = c => login = c;
            im.onMemberJoin = n => member = n;
            im.onReceiveMessage = m => received = m;
            im.onGetRoomMessages = l => history = l;
            im.Login("u1", "李四");
            im.JoinRoom("880012");
            // Login and join raise onIMLogin with 0 and onMemberJoin with the login nickname
            // before these asserts run.
            Assert.Equal(0, login);
            Assert.Equal("李四", member);
            // Two messages are sent so that GetRoomMessages(1) must return only the latest one,
            // not the first.
            Assert.True(im.SendTextMessage("first", true));
            Assert.True(im.SendTextMessage("你好，会议", true));
            Assert.Equal("你好，会议", received);
            im.GetRoomMessages(1);
            Assert.Equal(new[] { "你好，会议" }, history);
            // an odd number of UTF-8 bytes, read by length and up to the terminator
            Assert.True(im.SendTextMessage("aمرحبا", true));
            Assert.Equal("aمرحبا", received);
            im.GetRoomMessages(1);
            Assert.Equal(new[] { "aمرحبا" }, history);
            // Leaving ends the IM session; the handlers set above stay assigned until another test
            // replaces them.
            im.LeaveRoom();
        }
    }
}
