using System.IO;
using System.Reflection;
using System.Windows;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml: shows the communication log LogData.txt beside the exe.
    /// </summary>
    internal partial class LogWindow : Window
    {
        internal LogWindow()
        {
            InitializeComponent();
            Title = NorlaDor.Properties.Resources.ViewLog;
            CloseButton.Content = NorlaDor.Properties.Resources.Close;
            string fileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\LogData.txt";
            if (File.Exists(fileName))
            {
                // The device timer keeps appending to the log while it is shown.
                using (StreamReader reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    LogText.Text = reader.ReadToEnd();
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
