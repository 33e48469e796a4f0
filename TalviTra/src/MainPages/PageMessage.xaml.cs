/*
 * Wires three routed commands on a message page. One removes the conversation whose item raised it
 * from the list box. One opens an absolute http or https link, given as the command parameter,
 * with the system's default handler. The last opens a context menu, looked up by resource key,
 * under the clicked button. The bindings are added to the page in the constructor, so commands
 * routed up from any element inside the page reach them. An icon click handler opens a fixed
 * context menu the same way.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace TalviTra.MainPages
{
    /// <summary>
    /// PageMessage.xaml 的交互逻辑
    /// </summary>
    public partial class PageMessage : Page
    {
        public PageMessage()
        {
            this.InitializeComponent();

            // The conversation to remove is found through the DataContext of the element that
            // raised the command, so the list box items must be those same data objects.
            this.CommandBindings.Add(new CommandBinding(Command.IndexCommands.CloseConversasion,
                async (ss, ee) =>
                {

                    FrameworkElement element = ee.OriginalSource as FrameworkElement;

                    this.listBox.Items.Remove(element.DataContext);

                }));
            this.CommandBindings.Add(new CommandBinding(Command.IndexCommands.FowardLink,
                async (ss, ee) =>
                {

                    UIElement element = ee.OriginalSource as UIElement;

                    System.Uri link;
                    // A null parameter, a relative path or any other scheme, such as a file URI,
                    // fails this test, and the command then does nothing.
                    if (System.Uri.TryCreate(ee.Parameter?.ToString(), System.UriKind.Absolute, out link) &&
                        (link.Scheme == System.Uri.UriSchemeHttp || link.Scheme == System.Uri.UriSchemeHttps))
                    {
                        System.Diagnostics.Process.Start(link.AbsoluteUri);
                    }

                }));

            this.CommandBindings.Add(new CommandBinding(Command.IndexCommands.BtnDropDownContextMenu,
                async (ss, ee) =>
                {                    

                    UIElement element = ee.OriginalSource as UIElement;

                    Button btn = ee.OriginalSource as Button;

                    // The command parameter is a resource key, searched from MainGrid up through
                    // its ancestors and the application resources; FindResource throws if no
                    // resource has that key.
                    ContextMenu m = this.MainGrid.FindResource(ee.Parameter) as ContextMenu;

                    m.PlacementTarget = btn;
                    m.IsOpen = true;
                    // Giving the menu the button's DataContext lets the menu items bind to the
                    // same data item as the button that opened it.
                    m.DataContext = btn.DataContext;

                }));
        }

        private void Part_Icon_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            
                // Unlike the command above, the resource key here is fixed and the menu's
                // DataContext is left unchanged.
                ContextMenu m = MainGrid.FindResource("btnContextMenu1") as ContextMenu;

                m.PlacementTarget = btn;
                m.IsOpen = true;

        }


    }
}
