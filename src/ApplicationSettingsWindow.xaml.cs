/*
 * Edits the company name, a logo image and a flag for showing the logo on the main window, and
 * saves them to the application settings only when OK is pressed. Browse picks an image, rejects
 * files over 100 KB and previews it through SetLogo. OK copies the previewed image into a
 * CompanyImages folder next to the executable, then saves the name, the copied path (empty when
 * there is no image) and the flag, and asks the main window to reapply them. The constructor only
 * sets captions, so a caller fills the fields through SetComapnyNameAndLogo and SetLogo before
 * showing the window. Cancel closes without saving.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for ApplicationSettingsWindow.xaml
    /// </summary>
    internal partial class ApplicationSettingsWindow : Window
    {
        /// <summary>
        /// Kept so OK can tell the main window to reapply the saved name and logo.
        /// </summary>
        MainWindow mainWindow;

        internal ApplicationSettingsWindow(MainWindow mainWindow)
        {
            InitializeComponent();

            MMS2ApplicationSettingsWindow.Title = NorlaDor.Properties.Resources.MMS2ApplicationSettings;
            this.mainWindow = mainWindow;
            // Setting the owner lets the CenterOwner startup location in the markup center this
            // window over the main window.
            this.Owner = mainWindow;
            ApplicationSettingsTitle.Content = NorlaDor.Properties.Resources.NorlaDorApplicationSettings;
            CompanyNameCaption.Content = NorlaDor.Properties.Resources.CompanyName;
            CompanyLogoCaption.Content = NorlaDor.Properties.Resources.CompanyLogo;
            BrowseButton.ToolTip = NorlaDor.Properties.Resources.Browse;
            CompanyLogoDisplay.Content = NorlaDor.Properties.Resources.CompanyLogoDisplayOnMainWindow;

            OK.Content = NorlaDor.Properties.Resources.OK;
            Cancel.Content = NorlaDor.Properties.Resources.Cancel;
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = NorlaDor.Properties.Resources.ImageFormat;
            openFileDialog.AddExtension = true;

            // ShowDialog returns a nullable bool and the cast assumes it holds a value; false, as
            // on cancel, leaves the form unchanged.
            if ((bool)openFileDialog.ShowDialog())
            {
                // File existence validation not required as there is already one validation in OpenFileDialog
                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                {
                    // Validate file size
                    FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
                    // The limit is 1024 * 100 = 102,400 bytes, so a 150 KB file (153,600 bytes) is
                    // rejected, the preview falls back to the NoLogo image and the file name box is
                    // cleared, so OK then saves no logo.
                    if (fileInfo.Length > 1024 * 100)
                    {
                        App.MessageBox(NorlaDor.Properties.Resources.MaximumFileSize);
                        SetLogo(null);
                        FileName.Clear();
                    }
                    else
                    {
                        FileName.Text = openFileDialog.FileName;
                        // If decoding fails, SetLogo clears both the preview and the file name, so
                        // OK then saves no logo.
                        SetLogo(openFileDialog.FileName);
                    }
                }
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string outputFilePath = string.Empty;
            // Source is also non-null when the NoLogo placeholder is shown; the file name box is
            // then empty, and no logo is saved.
            if (CompanyLogo.Source != null && !string.IsNullOrEmpty(FileName.Text))
            {
                string outputDir = System.IO.Path.GetDirectoryName(Application.ResourceAssembly.Location) + "\\CompanyImages";
                // This assumes the Source is a BitmapImage built from a file URI, as SetLogo
                // creates it; LocalPath turns that URI back into a file system path.
                string inputFilePathRetrieved = ((BitmapImage)CompanyLogo.Source).UriSource.LocalPath;
                string inputFilePath = System.IO.Path.GetFullPath(inputFilePathRetrieved);
                // The copy keeps the file name of the source URI's last segment, so a later logo
                // with the same name replaces the earlier copy.
                outputFilePath = System.IO.Path.Combine(outputDir, System.IO.Path.GetFileName(CompanyLogo.Source.ToString()));

                // Copy image file to desired output path
                try
                {
                    // Create image folder to save the image
                    if (!Directory.Exists(outputDir))
                    {
                        Directory.CreateDirectory(outputDir);
                    }

                    File.Copy(inputFilePath, outputFilePath, true);
                }
                catch (SystemException exception)
                {
                    System.Diagnostics.Trace.WriteLine(exception.Message);
                }
            }

            NorlaDor.Properties.Settings.Default.CompanyName = CompanyName.Text;
            NorlaDor.Properties.Settings.Default.CompanyLogo = outputFilePath;
            NorlaDor.Properties.Settings.Default.IsCompanyLogoDisplay = (bool)CompanyLogoDisplay.IsChecked;
            // Save writes the values to the settings store so they last across runs.
            NorlaDor.Properties.Settings.Default.Save();

            mainWindow.SetCompanyNameAndLogo();

            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Set the company name and company logo to the setting window insertions
        /// </summary>
        internal void SetComapnyNameAndLogo()
        {
            // Only the name and the display flag are restored here; the logo preview is set
            // separately through SetLogo.
            CompanyName.Text = NorlaDor.Properties.Settings.Default.CompanyName;
            CompanyLogoDisplay.IsChecked = NorlaDor.Properties.Settings.Default.IsCompanyLogoDisplay;
        }

        /// <summary>
        /// Shows the selected logo file, or the NoLogo image from the application directory when no file is given.
        /// </summary>
        /// <param name="filePath"></param>
        internal void SetLogo(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    BitmapImage logo = new BitmapImage();
                    logo.BeginInit();
                    // OnLoad decodes the whole file during EndInit and does not keep it open, so
                    // OK can later copy the file or overwrite its earlier copy; decode errors are
                    // raised inside this try.
                    logo.CacheOption = BitmapCacheOption.OnLoad;
                    logo.UriSource = new Uri(filePath);
                    logo.EndInit();
                    CompanyLogo.Source = logo;
                    FileName.Text = filePath;
                }
                else
                {
                    // The placeholder is loaded from the entry assembly's folder, and FileName is
                    // left as it was.
                    string filePath1 = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\NoLogo.png";
                    BitmapImage logo1 = new BitmapImage();
                    logo1.BeginInit();
                    logo1.CacheOption = BitmapCacheOption.OnLoad;
                    logo1.UriSource = new Uri(filePath1);
                    logo1.EndInit();
                    CompanyLogo.Source = logo1;
                }
            }
            catch (NotSupportedException notSupportedException)
            {
                // For an unsupported or corrupt image, the preview and the file name are cleared,
                // so a later OK saves an empty logo path.
                App.MessageBox(NorlaDor.Properties.Resources.ImproperImageFileFormat);
                System.Diagnostics.Trace.WriteLine(notSupportedException.Message);

                // Set empty image in case of exceptions
                CompanyLogo.Source = null;
                FileName.Clear();
            }
            catch (BadImageFormatException badImageFormatException)
            {
                App.MessageBox(NorlaDor.Properties.Resources.ImproperImageFileFormat);
                System.Diagnostics.Trace.WriteLine(badImageFormatException.Message);

                // Set empty image in case of exceptions
                CompanyLogo.Source = null;
                FileName.Clear();
            }
            catch (System.IO.FileNotFoundException notFoundException)
            {
                // A missing file, including a missing NoLogo.png, shows the exception's own
                // message rather than a localized one.
                System.Windows.MessageBox.Show(notFoundException.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                System.Diagnostics.Trace.WriteLine(notFoundException.Message);

                // Set empty image in case of exceptions
                CompanyLogo.Source = null;
                FileName.Clear();
            }
            catch (SystemException systemException)
            {
                // Other decoder and file system errors, such as a corrupt image or a file that
                // cannot be read, also show the exception's own message.
                System.Windows.MessageBox.Show(systemException.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                System.Diagnostics.Trace.WriteLine(systemException.Message);

                // Set empty image in case of exceptions
                CompanyLogo.Source = null;
                FileName.Clear();
            }
        }
    }
}
