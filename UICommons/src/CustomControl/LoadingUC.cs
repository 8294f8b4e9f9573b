using System.Windows;
using System.Windows.Controls;

namespace UICommons.CustomControl
{
    /// <summary>
    /// Loading indicator: a veil over the page with a message. The caller shows and hides it
    /// through Visibility; its look is in Themes/Generic.xaml.
    /// </summary>
    public class LoadingUC : UserControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(LoadingUC), new PropertyMetadata(string.Empty));

        static LoadingUC()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingUC), new FrameworkPropertyMetadata(typeof(LoadingUC)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void Loading(string text)
        {
            Text = text;
        }
    }
}
