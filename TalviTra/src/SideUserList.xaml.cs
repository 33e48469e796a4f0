using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using GalviRiaCLI;

namespace TalviTra
{
    /// <summary>
    /// The participant list: each participant with the state of their microphone and camera,
    /// then the screens being shared.
    /// </summary>
    public partial class SideUserList : UserControl, IDockControl
    {
        /// <summary>
        /// The first GB2312 code of each initial: level-1 Chinese characters are ordered by their
        /// pinyin reading, so a character's initial is the last letter whose code is not above it.
        /// </summary>
        private static readonly int[] pinyinStarts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string pinyinInitials = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public SideUserList()
        {
            InitializeComponent();
        }

        public string ClassName { get { return "SideUserList"; } }

        public bool IsDocked { get; set; } = true;

        public void UpdateUserInfoList(List<VenueUserHubCLI> venueUserHubs)
        {
            userList.ItemsSource = venueUserHubs.OrderBy(x => x.isScreenShare).Select(x => new
            {
                Name = x.isScreenShare ? x.nickname + " 的共享屏幕" : x.nickname,
                Audio = x.isScreenShare ? "" : x.audioEnable ? "麦克风开" : "已静音",
                Video = x.isScreenShare ? "" : x.videoEnable ? "摄像头开" : "摄像头关"
            }).ToList();
        }

        /// <summary>
        /// The letter a name is listed under: its first letter, the pinyin initial of a Chinese
        /// first character, or '#'.
        /// </summary>
        public static char GetCodeChar(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return '#';
            }
            char c = char.ToUpperInvariant(name[0]);
            if (c >= 'A' && c <= 'Z')
            {
                return c;
            }
            byte[] gb = Encoding.GetEncoding("GB2312").GetBytes(name.Substring(0, 1));
            if (gb.Length < 2)
            {
                return '#';
            }
            int code = gb[0] << 8 | gb[1];
            for (int i = pinyinInitials.Length - 1; i >= 0; i--)
            {
                if (code >= pinyinStarts[i] && code < pinyinStarts[pinyinStarts.Length - 1])
                {
                    return pinyinInitials[i];
                }
            }
            return '#';
        }
    }
}
