using System.Windows.Controls;

namespace TalviTra.Resources.Controls.CMenuItem
{
    /// <summary>
    /// An item of a drop-down menu: the choice at ItemIndex of the group GroupName, of which one
    /// is checked at a time.
    /// </summary>
    public class CustomsizeMenuItem : MenuItem
    {
        public string GroupName { get; set; }

        public int ItemIndex { get; set; }
    }
}
