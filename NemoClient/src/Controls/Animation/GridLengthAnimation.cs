/*
 * A WPF animation timeline for GridLength values, such as a grid column's width. It moves linearly
 * from From to To in pixels, using the dependency properties that the static constructor
 * registers.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace NemoClient.Controls.Animation {
    public class GridLengthAnimation : AnimationTimeline {
        public static readonly DependencyProperty FromProperty;
        public static readonly DependencyProperty ToProperty;

        static GridLengthAnimation()
        {
            FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
            ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));
        }

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this concrete type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        /// <summary>
        /// Both branches interpolate linearly. For From 0 to To 100 at progress 0.25, the result is
        /// 0.25*100+0 = 25. For From 100 to To 0, it is (1-0.25)*100+0 = 75. Only the numeric Value
        /// is read, so units are dropped and the result is always in pixels. The default origin and
        /// destination values are ignored.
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

        public GridLength From
        {
            get => (GridLength)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public GridLength To
        {
            get => (GridLength)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }
    }
}
