/*
 * A WPF button whose command, images, caption and background colours are switched by a state
 * value. A StateButtonStateControl holds a collection of Parameter objects, one per state. When
 * CurrentState changes, or when the template is applied, the button looks up the Parameter whose
 * TheState equals the state's text. It then copies that Parameter's values onto itself and onto
 * the named template parts. Each Parameter is a FrameworkElement that only carries values, so a
 * state set is written in XAML as a list of such elements.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Data;

namespace TalviTra.Resources.Controls.CButton
{
    /// <summary>
    /// 状态按钮 根据当前状态设置图片、文字、颜色及命令
    /// </summary>
    [TemplatePart(Name = "Part_Grid", Type = typeof(Grid))]
    [TemplatePart(Name = "Part_Border", Type = typeof(Border))]
    [TemplatePart(Name = "Part_Text", Type = typeof(Grid))]
    [TemplatePart(Name = "alter_brush", Type = typeof(SolidColorBrush))]//加载颜色
    [TemplatePart(Name = "Part_Notice", Type = typeof(Label))]//右上角圆球的提示
    public class StateButton : Button
    {
        /// <summary>
        /// Attached property holding the set of state Parameters; because it is registered as
        /// attached, the static GetStateControl/SetStateControl pair and the StateControl instance
        /// property read and write the same value.
        /// </summary>
        public static readonly DependencyProperty StateControlProperty = DependencyProperty.RegisterAttached("StateControl"
            , typeof(StateButtonStateControl), typeof(StateButton), new PropertyMetadata(null));


        /// <summary>
        /// Attached Parameter value, default null, kept beside the state set; TrySetState takes its
        /// values from StateControl, not from here.
        /// </summary>
        public static readonly DependencyProperty DefaultParameterProperty = DependencyProperty.RegisterAttached("DefaultParameter"
            , typeof(Parameter), typeof(StateButton), new PropertyMetadata(null));


        /// <summary>
        /// The state key accepts any object, and its change callback turns it into text for the
        /// lookup: an enum member Busy becomes "Busy", and the int 2 becomes "2".
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.RegisterAttached("CurrentState"
            , typeof(object), typeof(StateButton), new PropertyMetadata(null, OnCurrentPropertyChanged));


        private static void OnCurrentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A change to null is ignored, so the button keeps the appearance and command of the
            // last state that was applied.
            if (e.NewValue == null)
                return;
            var obj = d as StateButton;
            // Passes the value's ToString() text, so a Parameter matches only if its TheState is
            // exactly that text, with case included.
            obj.TrySetState(e.NewValue.ToString());
        }

        /// <summary>
        /// 是否执行完成，
        /// </summary>
        /// <param name="state"></param>
        /// <returns> 完成——>1 “控制权移交给template和command” 未完成——>0“代表本控件处理不了，需要继续传入command处理”</returns>
        internal int TrySetState(string state)
        {
            string strCmd = string.Empty;
            // Returns 1 when any step throws and 0 otherwise; a null StateControl also gives 0,
            // with nothing changed. Example: with Parameters for "On" and "Off", TrySetState("On")
            // applies the "On" values and returns 0, while TrySetState("Idle") finds no match and
            // returns 1.
            try
            {
                // SingleOrDefault yields null when no Parameter has this state and throws when two
                // or more do; both cases end in the catch below and return 1. A null state matches
                // a Parameter whose TheState was never set, since that property defaults to null.
                Parameter defaultValue = StateControl?.Parameters?.SingleOrDefault(x => x.TheState == state);

                if (this.StateControl != null)
                {
                    // Reading TheState here throws for a missing match before any property is
                    // touched, so an unknown state leaves the button exactly as it was.
                    strCmd = defaultValue.TheState;
                    // Template parts are looked up on every call. When no template has been
                    // applied yet, Template is null, the parts come back null, and only the
                    // button's own properties are updated below.
                    Image Part_Image = this.Template?.FindName("Part_Image", this) as Image,//普通状态
                    Part_Image_Alter = this.Template?.FindName("Part_Image_Alter", this) as Image;//鼠标经过态

                    TextBlock Part_Text = this.Template?.FindName("Part_Text", this) as TextBlock;

                    // The command is replaced even when the Parameter has none, so a state without
                    // TheCommand clears the previous command.
                    this.Command = defaultValue.TheCommand;

                    if (Part_Image != null)
                        Part_Image.Source = defaultValue.TheImageSource;

                    if (Part_Image_Alter != null)
                        Part_Image_Alter.Source = defaultValue.TheAlterImageSource;

                    // The images are also stored on the button as Parameter's attached values, so
                    // they can be read from the button itself whether or not the template has
                    // image parts.
                    this.SetValue(Parameter.TheImageSourceProperty, defaultValue.TheImageSource);
                    this.SetValue(Parameter.TheAlterImageSourceProperty, defaultValue.TheAlterImageSource);

                    if (Part_Text != null)
                        Part_Text.Text = defaultValue.TextDisplay;

                    // Both colours come from the Parameter, which defaults them to Transparent
                    // when the state sets none.
                    this.BackgroundColor = defaultValue.Background;
                    this.BackgroundHighlight = defaultValue.BackgroundAlter;
                }

            }
            catch (System.Exception)
            {
                //未找到指令，代表逻辑已经写在template，故通知移交给所使用的控件
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Second background colour, default Transparent, written by TrySetState from the
        /// Parameter's BackgroundAlter.
        /// </summary>
        public static readonly DependencyProperty BackgroundHighlightProperty = DependencyProperty.RegisterAttached("BackgroundHighlight"
            , typeof(Color), typeof(StateButton), new PropertyMetadata(Colors.Transparent, OnBackgroundHighlightChanged));
        private static void OnBackgroundHighlightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// 当前状态改变时，根据状态设置一系列参数
        /// </summary>
        public object CurrentState
        {
            get { return GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
        }

        /// <summary>
        /// Notice content and the IsNotice flag are plain attached values with no change callbacks;
        /// TrySetState does not touch them.
        /// </summary>
        public static readonly DependencyProperty NoticeProperty = DependencyProperty.RegisterAttached("Notice"
            , typeof(object), typeof(StateButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsNoticeProperty = DependencyProperty.RegisterAttached("IsNotice"
            , typeof(bool), typeof(StateButton), new PropertyMetadata(false));

        /// <summary>
        /// Main background colour, default Transparent, written by TrySetState from the Parameter's
        /// Background.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.RegisterAttached("BackgroundColor"
            , typeof(Color), typeof(StateButton), new PropertyMetadata(Colors.Transparent));

        public Color BackgroundHighlight
        {
            get { return (Color)this.GetValue(BackgroundHighlightProperty); }
            set { this.SetValue(BackgroundHighlightProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)this.GetValue(BackgroundColorProperty); }
            set { this.SetValue(BackgroundColorProperty, value); }
        }

        public StateButton() : base()
        {
        }

        /// <summary>
        /// 应用模板后按当前状态设置参数
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The call is repeated here because a state set before the template existed could not
            // reach the Image and TextBlock parts then. As in the change handler, any value is
            // passed on as its ToString() text.
            TrySetState(CurrentState?.ToString());
        }

        /// <summary>
        /// Static accessors for the attached form, so the state set can also be set on elements
        /// other than a StateButton.
        /// </summary>
        public static StateButtonStateControl GetStateControl(DependencyObject obj)
        {
            return (StateButtonStateControl)obj.GetValue(StateControlProperty);
        }

        public static void SetStateControl(DependencyObject obj, StateButtonStateControl value)
        {
            obj.SetValue(StateControlProperty, value);
        }
        /// <summary>
        /// 可包含样式及内部命令集合（所有指令集合)
        /// </summary>
        public StateButtonStateControl StateControl
        {
            get { return (StateButtonStateControl)this.GetValue(StateControlProperty); }
            set { this.SetValue(StateControlProperty, value); }
        }
        public static Parameter GetDefaultParameter(DependencyObject obj)
        {
            return (Parameter)obj.GetValue(DefaultParameterProperty);
        }

        public static void SetDefaultParameter(DependencyObject obj, Parameter value)
        {
            obj.SetValue(DefaultParameterProperty, value);
        }
        public static object GetNotice(DependencyObject obj)
        {
            return obj.GetValue(NoticeProperty);
        }

        public static void SetNotice(DependencyObject obj, object value)
        {
            obj.SetValue(NoticeProperty, value);
        }

        public static bool GetIsNotice(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNoticeProperty);
        }

        public static void SetIsNotice(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNoticeProperty, value);
        }
    }

    /// <summary>
    /// 管理所有的状态集
    /// </summary>
    public class StateButtonStateControl : Control
    {
        public StateButtonStateControl()
        {
            // ParametersProperty has no default value, so each instance creates its own collection
            // here. Without it, Parameters would be null and every state lookup in TrySetState
            // would fail. A separate collection per instance also keeps states added to one
            // control out of another.
            this.Parameters = new ObservableCollection<Parameter>();
        }

        public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register("Parameters", typeof(ObservableCollection<Parameter>),
            typeof(StateButtonStateControl), null);

        public ObservableCollection<Parameter> Parameters
        {
            get { return (ObservableCollection<Parameter>)GetValue(ParametersProperty); }
            set { SetValue(ParametersProperty, value); }
        }
    }

    /// <summary>
    /// 状态中所用的参数
    /// 参数，指令，命令（用command。则视为没有指令处理而继续传递到底）
    /// </summary>
    public class Parameter : System.Windows.FrameworkElement
    {
        /// <summary>
        /// Holds all values for one state. Every property except TextDisplay is registered as
        /// attached, which lets StateButton store TheImageSource and TheAlterImageSource on itself.
        /// </summary>
        public static readonly DependencyProperty TextDisplayProperty = DependencyProperty.Register("TextDisplay", typeof(string), typeof(Parameter), null);
        public static readonly DependencyProperty TheImageSourceProperty = DependencyProperty.RegisterAttached("TheImageSource", typeof(System.Windows.Media.ImageSource), typeof(Parameter), new PropertyMetadata(null));
        public static readonly DependencyProperty TheAlterImageSourceProperty = DependencyProperty.RegisterAttached("TheAlterImageSource", typeof(System.Windows.Media.ImageSource), typeof(Parameter), new PropertyMetadata(null));
        public static readonly DependencyProperty TheCommandProperty = DependencyProperty.RegisterAttached("TheCommand", typeof(ICommand), typeof(Parameter), new PropertyMetadata(null));
        /// <summary>
        /// TheState has no metadata, so it defaults to null. This is the key that TrySetState
        /// compares with the button's state text, using ordinal string equality.
        /// </summary>
        public static readonly DependencyProperty TheStateProperty = DependencyProperty.RegisterAttached("TheState", typeof(string), typeof(Parameter), null);
        /// <summary>
        /// Colours default to Transparent, so applying a state that sets no colour makes the
        /// button's backgrounds transparent.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.RegisterAttached("Background", typeof(Color), typeof(Parameter), new PropertyMetadata(Colors.Transparent));
        public static readonly DependencyProperty BackgroundAlterProperty = DependencyProperty.RegisterAttached("BackgroundAlter", typeof(Color), typeof(Parameter), new PropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Static accessors let the colours be set as attached values on other elements; the
        /// instance properties below use the same registrations.
        /// </summary>
        public static Color GetBackgroundAlter(DependencyObject obj)
        {
            return (Color)obj.GetValue(BackgroundAlterProperty);
        }

        public static void SetBackgroundAlter(DependencyObject obj, Color value)
        {
            obj.SetValue(BackgroundAlterProperty, value);
        }

        public static Color GetBackground(DependencyObject obj)
        {
            return (Color)obj.GetValue(BackgroundProperty);
        }

        public static void SetBackground(DependencyObject obj, Color value)
        {
            obj.SetValue(BackgroundProperty, value);
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color Background
        {
            get { return (Color)this.GetValue(BackgroundProperty); }
            set { this.SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// 背景高亮颜色
        /// </summary>
        public Color BackgroundAlter
        {
            get { return (Color)this.GetValue(BackgroundAlterProperty); }
            set { this.SetValue(BackgroundAlterProperty, value); }
        }

        public Parameter()
        {

        }
        /// <summary>
        /// 按钮的状态
        /// </summary>
        public string TheState
        {
            get { return (string)this.GetValue(TheStateProperty); }
            set { this.SetValue(TheStateProperty, value); }
        }
        public string TextDisplay
        {
            get { return (string)this.GetValue(TextDisplayProperty); }
            set { this.SetValue(TextDisplayProperty, value); }
        }
        public ICommand TheCommand
        {
            get { return (ICommand)this.GetValue(TheCommandProperty); }
            set { this.SetValue(TheCommandProperty, value); }
        }

        public ImageSource TheImageSource
        {
            get { return (ImageSource)this.GetValue(TheImageSourceProperty); }
            set { this.SetValue(TheImageSourceProperty, value); }
        }

        public ImageSource TheAlterImageSource
        {
            get { return (ImageSource)this.GetValue(TheAlterImageSourceProperty); }
            set { this.SetValue(TheAlterImageSourceProperty, value); }
        }
    }
}
