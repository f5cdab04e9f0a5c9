using System.Windows;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml: asks whether the firmware of the connected
    /// meter is to be updated. Yes sets App.flagStatus, which the caller reads and resets.
    /// </summary>
    internal partial class MessageBoxWindow : Window
    {
        internal MessageBoxWindow(string kind, string version)
        {
            InitializeComponent();
            Title = NorlaDor.Properties.Resources.MessageCaption;
            if (kind == "DeviceFirmwareGTLatest")
            {
                Question.Text = string.Format(NorlaDor.Properties.Resources.DeviceFirmwareNewerThanLatest, version);
            }
            else
            {
                Question.Text = string.Format(NorlaDor.Properties.Resources.NewFirmwareAvailable, version);
            }
            Comment.Text = App.NewFirmwareComment;
            Yes.Content = NorlaDor.Properties.Resources.Yes;
            No.Content = NorlaDor.Properties.Resources.No;
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            App.flagStatus = true;
            Close();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
