/*
 * Tests for setting reads and writes, the room form's inverted flags, the schedule grouping text
 * and VenueUserHubCLI's equality and copy. Every test rewrites the program's config file back to
 * its original text, so parallel runs are disabled for the assembly. Saved reads the file again
 * rather than the cached section.
 */
using System;
using System.Configuration;
using System.IO;
using GalviRiaCLI;
using TalviTra;
using TalviTra.Commons;
using TalviTra.MainPages;
using TalviTra.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalviTra.Tests
{
    /// <summary>The rules the settings, the room form, the schedule lists and the tiles rest on.</summary>
    public class SettingsTests
    {
        static readonly string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        /// <summary>
        /// The original text is read once, at type initialisation, before any test has written the
        /// file.
        /// </summary>
        static readonly string pristine = File.ReadAllText(configFile);

        /// <summary>
        /// Each test starts from the settings the test project ships.
        /// </summary>
        public SettingsTests()
        {
            File.WriteAllText(configFile, pristine);
            // Without this, ConfigurationManager may keep serving values from the previous test.
            ConfigurationManager.RefreshSection("appSettings");
        }

        [Fact]
        public void TypedReadersFallBackToTheDefault()
        {
            Assert.Equal(3, SettingManager.ReadSetting("NoSuchKey", 3));
            // The stored value does not parse as an int, so the default comes back.
            Assert.Equal(3, SettingManager.ReadSetting("AudioInputIndex", 3));          // "abc"
            Assert.Equal(0.7, SettingManager.ReadSetting("AudioInputVolume", 0.5));
            Assert.Equal(0.5, SettingManager.ReadSetting("NoSuchKey", 0.5));
            // The stored value is uppercase, so the parse ignores case.
            Assert.True(SettingManager.ReadSetting("HardwareAccelerate", false));       // "TRUE"
            Assert.Equal("", SettingManager.ReadSetting("NoSuchKey"));
        }

        /// <summary>
        /// The value in the program's config file. (Mono does not re-read appSettings after
        /// RefreshSection, so what the program saves is read from the file.)
        /// </summary>
        static string Saved(string key)
        {
            // A missing key gives null through ?. instead of throwing.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key]?.Value;
        }

        [Fact]
        public void SettingIsSavedAtOnce()
        {
            SettingManager.AddUpdateAppSettings("CameraName", "USB 摄像头");
            Assert.Equal("USB 摄像头", Saved("CameraName"));
            // Saving one key leaves the other keys as they were.
            Assert.Equal("abc", Saved("AudioInputIndex"));
        }

        [Fact]
        public void RoomFlagsAreStoredPositiveAndShownNegated()
        {
            var room = new RoomInfoViewModel();
            // The key is missing, so the view model treats audio as enabled and writes "True" to
            // the file on construction.
            Assert.False(room.IsNotAudioEnabled);                    // missing: enabled,
            Assert.Equal("True", Saved("IsAudioEnabled"));           // and written back
            Assert.True(room.IsNotVedioEnabled);                     // "false" in any case
            // Setting the negated property to false stores the positive flag as "True".
            room.IsNotVedioEnabled = false;
            Assert.Equal("True", Saved("IsVedioEnabled"));
        }

        [Fact]
        public void ScheduleGroupTextFollowsStartTime()
        {
            var item = new ScheduleItem { StartTime = new DateTime(2019, 6, 1, 15, 30, 0) };
            // The year is two digits, the month and day are unpadded, and the time of day is
            // ignored.
            Assert.Equal("19年6月1日", item.GroupText);
            item.StartTime = new DateTime(2020, 12, 31);
            Assert.Equal("20年12月31日", item.GroupText);
        }

        [Fact]
        public void EqualsExAndCopyExCoverEveryField()
        {
            // A factory gives every comparison a fresh baseline, so one change cannot leak into
            // the next.
            Func<VenueUserHubCLI> hub = () => new VenueUserHubCLI { sessionId = "s", mediaType = "video", nickname = "n", x = 0.1, y = 0.2, w = 0.3, h = 0.4 };
            // Each action changes exactly one of the twelve fields listed. A field not listed here
            // is never checked.
            var changes = new Action<VenueUserHubCLI>[]
            {
                u => u.audioEnable = true, u => u.enableDrag = true, u => u.h = 1, u => u.isAnchor = true,
                u => u.isScreenShare = true, u => u.mediaType = "share_screen", u => u.nickname = "m",
                u => u.sessionId = "t", u => u.videoEnable = true, u => u.w = 1, u => u.x = 1, u => u.y = 1
            };
            Assert.True(hub().EqualsEx(hub()));
            foreach (var change in changes)
            {
                VenueUserHubCLI changed = hub();
                change(changed);
                // Any single changed field must break equality, and CopyEx must then restore it.
                Assert.False(hub().EqualsEx(changed));
                VenueUserHubCLI copy = hub();
                copy.CopyEx(changed);
                Assert.True(copy.EqualsEx(changed));
            }
        }
    }
}
