// STAND-IN for MahApps.Metro (not served by NuGet): only what TalviTra uses, the templated strip
// of window buttons that WindowButtonCommandsEx extends. Its look comes from the template the
// program gives it.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class WindowButtonCommands : ContentControl
    {
    }
}
