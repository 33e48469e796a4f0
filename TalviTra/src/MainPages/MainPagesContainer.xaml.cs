/*
 * Main window that shows pages in mainFrame, switched by the toggle_index, toggle_message and
 * toggle_contact buttons. The toggles act as a radio group: checking one clears the others and
 * navigates to the relative URI in its CommandParameter, and unchecking is undone at once. The
 * GoToPage command is enabled only for an unchecked toggle, and GoBack navigates mainFrame back.
 * Both ShowDialog overloads open a modal window owned by this one and set the IsDisplayCover flag
 * while it is shown. Switching user hands this window's DataContext to a new Index window and
 * closes this one, and OnClosed closes the App's main window once no container or Index window is
 * left.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace TalviTra.MainPages
{
    /// <summary>
    /// MainPagesContainer.xaml 的交互逻辑
    /// </summary>
    public partial class MainPagesContainer : System.Windows.Window
    {
	    public MainPagesContainer()
	    {
		    InitializeComponent();
            
            // GoToPage can run only when the ToggleButton that raised the query is unchecked, so
            // the toggle for the page already shown is disabled.
            CommandBindings.Add(new System.Windows.Input.CommandBinding(
                   Command.IndexCommands.GoToPage,
                   async (ss, ee) =>
                   {
                   },
                   (ss, ee) =>
                   {
                       System.Windows.Controls.Primitives.ToggleButton tb = ee.OriginalSource as System.Windows.Controls.Primitives.ToggleButton;
                       if (tb != null)
                       {
                           // A null IsChecked (third state) counts as unchecked. Example:
                           // IsChecked false gives CanExecute true, and true gives false.
                           ee.CanExecute = !(tb.IsChecked ?? false);
                       }
                       else
                       {
                           ee.CanExecute = false;
                       }
                   }));
            
            CommandBindings.Add(new System.Windows.Input.CommandBinding(
           Command.IndexCommands.GoBack,
           async (ss, ee) =>
           {
               mainFrame.NavigationService.GoBack();
               mainFrame.NavigationService.RemoveBackEntry();
           }));
	    }

		/// <summary>
		/// Attached bool, false by default. Both ShowDialog overloads set it on this window to true
		/// when their dialog loads, and may set it back to false when the dialog closes.
		/// </summary>
		public static readonly DependencyProperty IsDisplayCoverProperty =
			  DependencyProperty.RegisterAttached("IsDisplayCover", typeof(bool), typeof(MainPagesContainer), new PropertyMetadata(false));

		public static bool GetIsDisplayCover(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDisplayCoverProperty);
		}

		public static void SetIsDisplayCover(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDisplayCoverProperty, value);
		}

        private void Btn_Info_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Undoing the uncheck means clicking a checked toggle again can't clear it, so one toggle
        /// stays checked. Handled stops the event from routing further up.
        /// </summary>
        private void Toggle_contact_Unchecked(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = true;
            e.Handled = true;
        }

        
        /// <summary>
        /// Clears every toggle except the source, then navigates mainFrame to the page whose
        /// relative URI the source carries in CommandParameter.
        /// </summary>
        private void Toggle_contact_Checked(object sender, RoutedEventArgs ee)
        {
            System.Windows.Controls.Primitives.ToggleButton tb = ee.OriginalSource as System.Windows.Controls.Primitives.ToggleButton;

            // Any exception, such as a source that isn't a ToggleButton or has no
            // CommandParameter, is caught and dropped, so nothing is navigated.
            try
            {
                if (toggle_index != tb)
                {
                    toggle_index.IsChecked = false;
                }
                if (toggle_message != tb)
                {
                    toggle_message.IsChecked = false;
                }
                if (toggle_contact != tb)
                {
                    toggle_contact.IsChecked = false;
                }
                mainFrame.Navigate(new Uri(tb.CommandParameter.ToString(), UriKind.Relative));
            }
            catch {
                
            }
        }

        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Anchors the menu to Btn_Info so that it opens at that button.
            cm.PlacementTarget = Btn_Info;
        }

        private void Button_Click_SelectUser(object sender, RoutedEventArgs e)
        {
            this.Hide();

            // Signing in there shows the main window that its join page then takes into the room,
            // as for the account window opened from the login window.
            (System.Windows.Application.Current as App).mainwindow = (System.Windows.Application.Current as App).mainwindow ?? new MainWindow();
            (System.Windows.Application.Current as App).indexWindow = new Index();
            (System.Windows.Application.Current as App).indexWindow.Show();

            (System.Windows.Application.Current as App).indexWindow.DataContext = this.DataContext;
            // Index was already shown, so OnClosed still finds an Index window open and leaves
            // mainwindow open.
            this.Close();
            (System.Windows.Application.Current as App).mainPagesContainer = null;
        }
        protected override void OnClosed(EventArgs args)
        {
            base.OnClosed(args);

            // The check matches exact types, so only MainPagesContainer and Index windows keep the
            // App's main window alive. When the last of them closes, mainwindow is closed and the
            // reference cleared, so the ?? in Button_Click_SelectUser later builds a new one.
            if (!Application.Current.Windows.Cast<Window>().Any(x => {
               return x.GetType()  == typeof(MainPagesContainer)|| x.GetType() == typeof(Index); }))
            {
                if ((System.Windows.Application.Current as App).mainwindow != null) {
                    (System.Windows.Application.Current as App).mainwindow.Close();

                    (System.Windows.Application.Current as App).mainwindow = null;

                }
            }

        }
        /// <summary>
        /// Wraps any content in a DialogWindow of width × height (200 × 200 by default) and blocks
        /// until it closes. The title is the content's Tag when the content is a FrameworkElement
        /// with a Tag; otherwise it is empty.
        /// </summary>
        public void ShowDialog(object win_content, double width = 200, double height = 200)
        {
			
            var dw = new DialogWindow { Height = height, Width = width, contentControl = { Content = win_content } };
            dw.Title = (win_content as FrameworkElement)?.Tag?.ToString() ?? "";
            dw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dw.Loaded += (ss, ee) =>
            {
                MainPagesContainer.SetIsDisplayCover(this, true);
            };
            dw.Closed += (ss, ee) =>
            {
				 // The cover is cleared only if the owner has four or fewer owned windows when
				 // this dialog closes; otherwise it stays set.
				 if (GetWindow(this).OwnedWindows.Count <= 4)
				 {
					 MainPagesContainer.SetIsDisplayCover(this, false);
				 }
			};
            // The owner is this window, set before ShowDialog so that CenterOwner has a window to
            // center on.
            dw.Owner = GetWindow(this);
            dw.ShowDialog();
        }

        /// <summary>
        /// Same cover handling for a ready-made window, which keeps its own size, title and startup
        /// location.
        /// </summary>
        public void ShowDialog(Window w)
        {
            w.Loaded += (ss, ee) =>
            {
                MainPagesContainer.SetIsDisplayCover(this, true);
            };
            w.Closed += (ss, ee) =>
            {
           if (GetWindow(this).OwnedWindows.Count <= 4)
                {
                    MainPagesContainer.SetIsDisplayCover(this, false);
                }
            };
            w.Owner = GetWindow(this);
            w.ShowDialog();
        }

        /// <summary>
        /// Same as ContextMenu_Loaded, but takes the menu from sender rather than the cm field.
        /// </summary>
        private void ContextMenu_Loaded_1(object sender, RoutedEventArgs e)
        {
            (sender as ContextMenu).PlacementTarget = this.Btn_Info;
        }
    }
}
