using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace NorlaDor
{
    using System.Windows.Input;



    using Microsoft.Win32;

    /// <summary>
    /// This class implements the QuickStart Home Page of NORLADOR software.
    /// </summary>
    internal partial class HomePage : Page
    {
        /// <summary>
        /// This string variable contains the name of xml file containing FW reference to be downloaded from quamerix server.
        /// </summary>
       public static string AllFwXMLFile = "AllFirmwaresxml.xml";

        /// <summary>
        /// This string variable contains local path of xml file containing FW reference to be downloaded from quamerix server.
        /// </summary>
        public static string AllFwXMLLocalLocation = string.Empty;

        /// <summary>
        /// This string variable contains URI from which firmware shall be downloaded.
        /// </summary>
        public static string URILocation = "https://software.sensor-maker.example/MeterSoftware/";

        /// <summary>
        /// Initializes a new instance of the HomePage class.
        /// </summary>
        internal HomePage()
        {
            // Load XAML file.
            this.InitializeComponent();

            // Load localized text strings.
            this.setGuiCaptions();

            // Load most recent used files list.
            this.UpdateMruDocumentList();
            
        }

        /// <summary>
        /// Sets the text caption of Buttons, Labels and TextBoxes according to the selected language.
        /// </summary>
        private void setGuiCaptions()
        {
            this.QuickStartWelcomeScreenCaption.Content = NorlaDor.Properties.Resources.QuickStartWelcomeScreen;
            this.NewCaption.Text = NorlaDor.Properties.Resources.CreateNewDocumentFile;
            this.OpenCaption.Text = NorlaDor.Properties.Resources.OpenExistingDocumentFile;
            this.txtBlockRegisterDevice.Text = NorlaDor.Properties.Resources.RegisterDeviceForFreeWarrenty;
            this.AppConfigCaption.Text = NorlaDor.Properties.Resources.ApplicationConfiguration;
            this.HwConfigCaption.Text = NorlaDor.Properties.Resources.HardwareConfiguration;

            if (App.deviceNo == "8800" || App.deviceNo == "9800")
            {
                this.HwConfigCaption.Text = NorlaDor.Properties.Resources.HardwareConfiguration;
            }
            else
            {
                this.HwConfigCaption.Text = "Meter Setup"; 
            }

            this.SettingsCaption.Content = NorlaDor.Properties.Resources.Settings;
            this.SwUpdatesCaption.Text = NorlaDor.Properties.Resources.SoftwareUpdatesAvailabeForThisSoftware;
            this.HelpCaption.Text = NorlaDor.Properties.Resources.GetStarted;
            this.RecentDocumentsCaption.Content = NorlaDor.Properties.Resources.RecentDocuments;
            this.DocumentDetailsCaption.Content = NorlaDor.Properties.Resources.DocumentDetails;
        }

        /// <summary>
        /// This method updates MRU document list box.
        /// </summary>
        internal void UpdateMruDocumentList()
        {
            // Check if the MruDocumentList exist.
            if ((null != NorlaDor.Properties.Settings.Default.DocumentList) && (0 < NorlaDor.Properties.Settings.Default.DocumentList.Count))
            {
                // Clear previous entries from the list.
                this.DocumentList.Items.Clear();

                int i = 0;
                // Update the list with most recently used files.
                foreach (string mruFile in NorlaDor.Properties.Settings.Default.DocumentList)
                {
                    // Add the file in the list.
                    this.DocumentList.Items.Add(string.Format(CultureInfo.CurrentCulture, "{0}. {1}", ++i, System.IO.Path.GetFileName(mruFile)));
                }
            }
        }
        /// <summary>
        /// open webpage to register device.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        private void RegisterDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.sensor-maker.example/en/device-registration");

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates a new data file.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        private void CreateNewDocumentFile_Click(object sender, RoutedEventArgs e)
        {
            this.CreateNewFile();
        }

        /// <summary>
        /// Creates new csv file.
        /// </summary>
        internal void CreateNewFile()
        {
            (this.Tag as MainWindow).DisplayViewsAndWindows(EventsId.DataViewsPageCreateNewDocument, string.Empty);
        }

        /// <summary>
        ///  Opens a .csv file.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        private void OpenAnExistingDocumentFile_Click(object sender, RoutedEventArgs e)
        {
            this.OpenExistingFile();
        }

        /// <summary>
        /// Displays Open file dialog box and opens selected file.
        /// </summary>
        internal void OpenExistingFile()
        {
            string fileName = string.Empty;

            // Initialize the dialog box
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = App.CSVFormat
            };

            // Check the response of the user
            if (dlg.ShowDialog().Value == true)
            {
                // Store the selected file name.
                fileName = dlg.FileName;
                NorlaDor.Properties.Settings.Default.docName = dlg.FileName;
                Properties.Settings.Default.Save();
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                (this.Tag as MainWindow).DisplayViewsAndWindows(EventsId.DataViewsPageCreateOpenExistingDocument, fileName);
            }
        }

        /// <summary>
        /// Displays Application Settings Configuration window.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        private void ApplicationConfiguration_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).DisplayViewsAndWindows(EventsId.ApplicationSettingsWindow, string.Empty);
        }

        /// <summary>
        /// Displays Hardware Settings Configuration window.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        private void HardwareConfiguration_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).DisplayViewsAndWindows(EventsId.HardwareSettingsWindow, string.Empty);
        }

        /// <summary>
        /// Displays the About window.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        private void GetStartedHelp_Click(object sender, RoutedEventArgs e)
        {
            this.DisplayAboutWindow();
        }

        /// <summary>
        /// Opens help file to assist the user.
        /// </summary>
        internal void OpenHelpFile()
        {
            try
            {
                System.Windows.Forms.Help.ShowHelp(null, this.GetHelpFilePath());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Gets the help file full path.
        /// </summary>
        /// <returns>Returns the help file full path.</returns>     
        internal string GetHelpFilePath()
        {
            // Get installation path of the application.
            string fullPath = Assembly.GetExecutingAssembly().Location;

            try
            {
                // Get path of current selected culture i.e. help file path.     
                string filename = string.Empty;

                switch (System.Configuration.ConfigurationManager.AppSettings["Culture"].ToLower())
                {
                    case "de-de":
                        filename = "MMS2QuamerixHelp_de-DE.chm";
                        break;
                    case "fr-fr":
                        filename = "MMS2QuamerixHelp_fr-FR.chm";
                        break;
                    case "nn-no":
                        filename = "MMS2QuamerixHelp_nn-NO.chm";
                        break;
                    case "sv-se":
                        filename = "MMS2QuamerixHelp_sv-SE.chm";
                        break;
                    case "dm-da":
                        filename = "MMS2QuamerixHelp_dm-DA.chm";
                        break;
                    default:
                        filename = "MMS2QuamerixHelp.chm";
                        break;
                }

                // Path of help file.
                string helpFileLocaion = Path.GetDirectoryName(fullPath) + "\\Content\\" + filename;

                // Return path of help file.
                return helpFileLocaion;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);

                // Path of help file.
                string helpFileLocaion = Path.GetDirectoryName(fullPath) + "\\Content\\" + "MMS2QuamerixHelp.chm";

                // Return path of help file.
                return helpFileLocaion;
            }
        }

        /// <summary>
        /// This methods shows the About Window.
        /// </summary>
        internal void DisplayAboutWindow()
        {
            AboutWindow aboutBox = new AboutWindow(this)
            {
                // Set the startup location of aboutbox as center of parent window.
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // Show the window.
            aboutBox.ShowDialog();

            aboutBox.Refresh();
        }

        /// <summary>
        /// This methods updates detail of the selected document to Document detail textbox.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">SelectionChangedEventArgs event argument.</param>
        private void DocumentList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Check if selected index is valid.
            if ((0 <= this.DocumentList.SelectedIndex) && (NorlaDor.Properties.Settings.Default.DocumentList.Count > this.DocumentList.SelectedIndex))
            {
                try
                {
                    // Create file info.
                    FileInfo file = new FileInfo(NorlaDor.Properties.Settings.Default.DocumentList[this.DocumentList.SelectedIndex]);

                    // Update the text block.
                    this.DocDetailsTextBlock.Text = string.Format("{0}{1}{0}{2}{0}{3}{0}{4} {5}.", Environment.NewLine, file.Name, file.FullName, file.CreationTime, file.Length, NorlaDor.Properties.Resources.Bytes);
                }
                catch (FileNotFoundException ex)
                {
                    MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);

                    // Log value to console.
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// This method opens selected MRU document.
        /// </summary>
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">MouseButtonEventArgs event argument.</param>
        private void DocumentList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Check if selected index is valid.
            if ((0 <= this.DocumentList.SelectedIndex) && (NorlaDor.Properties.Settings.Default.DocumentList.Count > this.DocumentList.SelectedIndex))
            {
                // Open the selected MRU document.
                // Assign main window reference.              
                (this.Tag as MainWindow).DisplayViewsAndWindows(EventsId.DataViewsPageCreateOpenExistingDocument, NorlaDor.Properties.Settings.Default.DocumentList[this.DocumentList.SelectedIndex]);
            }
        }

        /// <summary>
        /// Starts the firmware update of the connected device.
        /// </summary>        
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        private void HardwareFirmwareUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (!App.fwUpdateninprogress)
            {
                if (App.IsDeviceConnected)
                {
                    (this.Tag as MainWindow).ReGetAllXmlFile();

                    if (App.Isallxmlfilecurreadvalid)
                    {
                        (this.Tag as MainWindow).showfwupdpopup();

                    }
                    else
                    {
                        App.MessageBox(Properties.Resources.InvalidDatainAllFirmwaresxml);

                    }

                }
                else
                {
                    MessageBox.Show(NorlaDor.Properties.Resources.NoCommunicationWithDevice, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Information);

                }

            }
            else
            {
                MessageBox.Show(NorlaDor.Properties.Resources.FirmwareUpdateInProgress, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Information);


            }
        }

        /// <summary>
        /// Checks for a software update and reports when the software is up to date.
        /// </summary>        
        /// <param name="sender">the object which raised this event.</param>
        /// <param name="e">RoutedEventArgs event argument.</param>
        internal void SoftwareUpdates_Click(object sender, RoutedEventArgs e)
        {
            bool success = false;
            
            success = this.checkForSoftwareUpdates();

            if (success)
            {
                Version currentSoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (currentSoftwareVersion.CompareTo(App.NewSoftwareVersion) >= 0)
                {
                    MessageBox.Show(NorlaDor.Properties.Resources.SoftwareVersionIsUptoDate, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Checks the downloaded software list for updates and offers to download a newer version.
        /// </summary>
        /// <returns>Returns a boolean value indicating updates have been read successfully.</returns>
        internal bool checkForSoftwareUpdates()
        {
            Cursor = Cursors.Wait;
            string downloadUrl = string.Empty;
            Version softwareVersion = null;
            string newsoftwarecomment = "";
            XmlTextReader xmlTextReader = null;
            bool boolversion = false;
            bool boolnewswcmt = false;
            bool boolurl = false;
            try
            {
                        XmlDocument xDoc = new XmlDocument();

                        string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location).ToString();

                        string fileToRead = path + "\\AllFWSoftware\\" + AllFwXMLFile;
                        if (File.Exists(fileToRead))
                        {
                            xmlTextReader = new XmlTextReader(fileToRead);
                            xmlTextReader.DtdProcessing = DtdProcessing.Ignore;
                            xmlTextReader.MoveToContent();
                            string elementName = string.Empty;

                            if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "QuamerixSoftware")
                            {
                                while (xmlTextReader.Read())
                                {
                                    if (xmlTextReader.NodeType == XmlNodeType.Element)
                                    {
                                        elementName = xmlTextReader.Name;
                                    }
                                    else if (xmlTextReader.NodeType == XmlNodeType.Text && xmlTextReader.HasValue)
                                    {
                                        switch (elementName)
                                        {
                                            case "SoftwareVersion":
                                                softwareVersion = new Version(xmlTextReader.Value);
                                                App.NewSoftwareVersion = softwareVersion;
                                                boolversion = true;
                                                break;
                                            case "SoftwareComment":
                                                newsoftwarecomment = xmlTextReader.Value;
                                                App.NewSoftwareComment = newsoftwarecomment;
                                                boolnewswcmt = true;
                                                break;
                                            case "SWurl":
                                                downloadUrl = xmlTextReader.Value;
                                                App.DownLoadUrl = downloadUrl;
                                                boolurl = true;
                                                break;
                                        }
                                    }

                                    if (boolversion && boolnewswcmt && boolurl)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                  
                
            }
            catch (SystemException ex)
            {
                MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.SoftwareVErsionINformation, MessageBoxButton.OK, MessageBoxImage.Error);
                Cursor = Cursors.Arrow;
                return false;
            }
            finally
            {
                if (xmlTextReader != null)
                {
                    xmlTextReader.Close();
                }

                Version currentSoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version;

                if (((null != currentSoftwareVersion) && (null != softwareVersion)) && (currentSoftwareVersion.CompareTo(softwareVersion) < 0))
                {
                    string curdwnlddirectory = string.Empty;

                    using (RegistryKey Key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main"))
                    if (Key != null)

                        curdwnlddirectory = (string)Key.GetValue("Default Download Directory");
                    if (string.IsNullOrEmpty(curdwnlddirectory))
                    {
                        curdwnlddirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "\\downloads\\QuamerixSetup\\";

                    }
                    if (MessageBoxResult.Yes == MessageBox.Show(NorlaDor.Properties.Resources.NewSoftwareVersion + softwareVersion.Major + "." + softwareVersion.Minor + "." + softwareVersion.Build + "." + softwareVersion.MinorRevision + NorlaDor.Properties.Resources.AvailableDoYouWantToDownload + "\n\n" + NorlaDor.Properties.Resources.FWchange + " " + newsoftwarecomment + "\n\n" + NorlaDor.Properties.Resources.CloseAppBeforeInstallation + "\n\n" + NorlaDor.Properties.Resources.IgnoreIfDownloaded, NorlaDor.Properties.Resources.SoftwareVErsionINformation, MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        if (!(string.IsNullOrEmpty(downloadUrl)) && !(string.IsNullOrEmpty(curdwnlddirectory)))
                        {
                            // Pass the url and filename to download method.
                            (this.Tag as MainWindow).DownloadQuamerixInstallationFiles(downloadUrl, curdwnlddirectory);
                        }
                    }
                }

                Cursor = Cursors.Arrow;
            }

            return softwareVersion != null;
        }

        /// <summary>
        /// This method removes MMS application from list of add/remove programs.
        /// /// </summary>
        /// <param name="apllicationName">string variable containing name of the application to be removed.</param>
        public static void RemoveControlPanelProgram(string apllicationName)
        {
            RegistryKey key = Registry.LocalMachine;
            key = key.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", true);
            foreach (string s in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(s)) { }
            }
            key.Close();
            // remove from add/remove programsins
            string uninstallRegKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallRegKey, true);
            RegistryKey key2 = rk.OpenSubKey(apllicationName);

            if (key2 != null)
            {
                key2.Close();
                rk.DeleteSubKey(apllicationName);
            }
            rk.Close();
        }

        /// <summary>
        /// This method decompresses giver tar file.
        /// </summary>
        /// <param name="fi"> FileInfo to compressed tar file.</param>
        public static void Decompress(FileInfo fi)
        {
            // Get the stream of the source file.
            using (FileStream inFile = fi.OpenRead())
            {
                // Get original file extension, for example "doc" from report.doc.gz.
                string curFile = fi.FullName;

                // Create the decompressed file.
                string newFile = curFile.Remove(curFile.Length - fi.Extension.Length);
                using (FileStream outFile = File.Create(newFile))
                {
                    using (GZipStream decompressionStream = new GZipStream(inFile, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(outFile);
                        Console.WriteLine("Decompressed: {0}", fi.Name);
                    }
                }
            }
        }

        /// <summary>
        /// This method does nothing.
        /// </summary>
        /// <param name="val">Unused parameter.</param>
        public void DisableUpdateButton(string val)
        {
            return;
        }
    }
}
