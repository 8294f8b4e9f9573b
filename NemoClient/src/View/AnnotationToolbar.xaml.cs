using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Tools of the annotation window: the pen kind (mouse, pencil, highlighter, eraser, clear)
    /// and its color. The annotation window listens to ButtonClicked and ColorChanged and reads
    /// CurrentColor.
    /// </summary>
    public partial class AnnotationToolbar : Window
    {
        public event EventHandler<ButtonClickEventArgs> ButtonClicked;
        public event EventHandler<ColorEventArgs> ColorChanged;

        public WhiteboardColorType CurrentColor { get; private set; } = WhiteboardColorType.Red;

        public AnnotationToolbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the tools away; the annotation window shows them again on demand.
        /// </summary>
        public void CloseBar()
        {
            Visibility = Visibility.Hidden;
        }

        private void Command_Click(object sender, RoutedEventArgs e)
        {
            CommandType command = (CommandType)Enum.Parse(typeof(CommandType), (string)((Button)sender).Tag);
            ButtonClicked?.Invoke(this, new ButtonClickEventArgs(command));
        }

        private void Color_Click(object sender, RoutedEventArgs e)
        {
            CurrentColor = (WhiteboardColorType)Enum.Parse(typeof(WhiteboardColorType), (string)((Button)sender).Tag);
            ColorChanged?.Invoke(this, new ColorEventArgs(CurrentColor));
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseBar();
        }

        private void Toolbar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
