using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace TalviTra.Resources.Controls.StyleableWindow
{
    /// <summary>
    /// The template must supply a Button with this name. Otherwise ToggleDock is null after the
    /// template is applied.
    /// </summary>
    [System.Windows.TemplatePart(Name = "PART_ToggleRightDock", Type = typeof(Button))]
    public class WindowButtonCommandsEx : WindowButtonCommands
    {
        /// <summary>
        /// Null until OnApplyTemplate runs. It is replaced each time the template is reapplied.
        /// </summary>
        private Button toggleDock;

        /// <summary>
        /// Returns the right dock toggle button.
        /// </summary>
        public Button ToggleDock
        {
            get { return this.toggleDock; }
            set { this.toggleDock = value; }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Be sure the internal template component are applied first
            base.OnApplyTemplate();
            // Retrieving the visual child elements
            this.toggleDock = this.Template.FindName("PART_ToggleRightDock", this) as Button;
        }
    }
}
