using System.Windows;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml: a modal message box whose callers set its
    /// title, text, icon and which of the Yes, No and OK buttons it shows.
    /// </summary>
    internal partial class CustomMessageBox : Window
    {
        /// <summary>
        /// True only when the Yes button closed the box.
        /// </summary>
        public bool isYesPressed = false;

        internal CustomMessageBox()
        {
            InitializeComponent();
            Title = NorlaDor.Properties.Resources.MessageCaption;
            OK.Content = NorlaDor.Properties.Resources.OK;
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            isYesPressed = true;
            Close();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            isYesPressed = false;
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
