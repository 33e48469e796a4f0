/*
 * Turns the engine's audio level into a microphone meter and adds a GridLength animation.
 * UCMicPhone listens to onGetAudioLevel on the GalviRia singleton only while it is loaded. It maps
 * each level to a 0–1 offset and animates the template's gs0 gradient stop toward it over 0.1 s.
 * GridLengthAnimation interpolates a pixel GridLength between From and To as its clock advances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GalviRiaCLI;

namespace TalviTra.Resources
{
    [TemplatePart(Name = "gs0", Type = typeof(GradientStop))]
    [TemplatePart(Name = "gs1", Type = typeof(GradientStop))]
    [TemplatePart(Name = "mgrid", Type = typeof(Grid))]
    public class UCMicPhone : UserControl
    {
        /// <summary>
        /// The meter follows the engine's audio level while it is on screen.
        /// </summary>
        public UCMicPhone()
        {
            GalviRia venue = GalviRia.Instance;
            // Subscribing on Loaded and unsubscribing on Unloaded stops the singleton from holding
            // the control after it leaves the tree.
            Loaded += (s, e) => venue.onGetAudioLevel += Instance_onGetAudioLevel;
            Unloaded += (s, e) => venue.onGetAudioLevel -= Instance_onGetAudioLevel;
        }

        void Instance_onGetAudioLevel(int audiolevel)
        {
            // InvokeAsync queues the update without blocking the thread that raised the level.
            this.Dispatcher.InvokeAsync(new System.Action(() =>
            {
                var animation = new DoubleAnimation();
                // Scales by Int16.MaxValue, which is 32767. A level of 16384 gives about 0.5, a
                // negative level gives 0 and a level above 32767 gives 1.
                double dBased = (double)audiolevel / Int16.MaxValue;
                
                if(dBased < 0)
                {
                    animation.To = 0;
                }
                else if(dBased > 1)
                {
                    animation.To = 1;
                }
                else
                {
                    animation.To = dBased;
                }

                animation.Duration = new System.Windows.Duration(TimeSpan.FromSeconds(0.1));
                // FindName returns null before the template is applied, and the null-conditional
                // call then skips the animation.
                var gs = this.Template.FindName("gs0", this) as GradientStop;
                gs?.BeginAnimation(GradientStop.OffsetProperty, animation);
            }));
            
        }
    }

    public class GridLengthAnimation : AnimationTimeline
    {
        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        #region From

        public GridLength From
        {
            get { return (GridLength)this.GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(GridLength),
            typeof(GridLengthAnimation));

        #endregion

        #region To

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(GridLength),
            typeof(GridLengthAnimation));

        #endregion

        /// <summary>
        /// Ignores the default origin and destination values and the unit types of From and To, and
        /// returns a Pixel length. From 100 to 200 at progress 0.25 gives 125, and from 200 to 100
        /// gives 175. Both branches are the same linear interpolation.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            double fromVal = ((GridLength)GetValue(FromProperty)).Value;
            double toVal = ((GridLength)GetValue(ToProperty)).Value;

            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value) * (fromVal - toVal) + toVal, GridUnitType.Pixel);
            else
                return new GridLength(animationClock.CurrentProgress.Value * (toVal - fromVal) + fromVal, GridUnitType.Pixel);
        }
    }
}
