/*
 * Main window of a desktop program for a measuring device. It loads and saves the device's logged
 * readings as CSV, reads them from the device, and manages firmware updates driven by a web-hosted
 * XML catalogue. When a device appears, DeviceConnected reads its version bytes and derives a
 * device name, language and firmware version. It then downloads or reuses the catalogue, validates
 * it with IsAllXmlDataValid, and fills the static FwHexFileInfo fields and AllVersions that the
 * update popup and UpgradeDeviceFirmware later read. Opening a file goes through openFile, which
 * picks one of two row layouts by column count and converts units to the user's setting;
 * DownloadData fills the same grid from the device. Static fields such as ConDevName,
 * IsNwConWorking and the two catalogue entries are state shared between these paths, and many
 * methods assume the constructor has already created the pages and windows they touch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Windows.Media;
using System.ComponentModel;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows.Threading;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    internal partial class MainWindow : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Sent as ASCII bytes to the device object's AcceptPassword before a firmware download;
        /// the download and upgrade steps run only when the device accepts it.
        /// </summary>
        const string devicePassword = "Quamerix";
        #region Declarations

        /// <summary>
        /// Recreated by every HomePage navigation in DisplayViewsAndWindows; the about window keeps
        /// whichever instance existed when the constructor ran, so later home pages are not the one
        /// it holds.
        /// </summary>
        HomePage homePage;
        /// <summary>
        /// Replaced by createNewGrid and createNewGridH, so a reference captured earlier can point
        /// to an old page; most methods dereference this field without a null check and rely on the
        /// constructor having created it.
        /// </summary>
        DataViewsPage dataViewsPage;
        /// <summary>
        /// Created in the constructor with this window and used for every serial command; the
        /// window's closing and exit paths close its port and dispose it.
        /// </summary>
        QuamerixDevice quamerixDevice;
        /// <summary>
        /// Created in the constructor and again each time the hardware setup dialog opens;
        /// DeviceConnected closes it when loaded, and ShowWaitCursor, SetSystemTime and the
        /// shutdown paths use it without checking for null.
        /// </summary>
        HardwareSettingsWindow hardwareSettingsWindow;
        AboutWindow aboutWindow;
        /// <summary>
        /// One catalogue entry for a firmware file. As a struct it is copied on assignment, while
        /// ClearData called directly on a field such as connecteddevchxfinfo clears that stored
        /// field in place.
        /// </summary>
        public struct FwHexFileInfo
        {
            public string hexfilepath;
            public string hexfilename;
            public string vernum;
            public bool IslatestVer;
            /// <summary>
            /// True only when GetDeviceFWHexFile matched the requested device, language and
            /// version; otherwise the string fields keep their default of null.
            /// </summary>
            public bool isfoundhexfile;
            public string vercomment;
            /// <summary>
            /// Resets the strings to empty rather than null, so after a disconnect vernum is an
            /// empty string, which UpgradeDeviceFirmware's null test treats differently from an
            /// entry that was never read.
            /// </summary>
            public void ClearData()
            {
                hexfilepath = string.Empty;
                hexfilename = string.Empty;
                vernum = string.Empty;
                IslatestVer = false;
                isfoundhexfile = false;
                vercomment = string.Empty;
            }

        }
        /// <summary>
        /// True for the whole run of DownloadData and cleared in its finally block;
        /// DownloadButton_Click skips a new download while it is set. Being static, it is shared by
        /// every instance of the window.
        /// </summary>
        static bool isdatadownloadinprogress = false;
         
         /// <summary>
         /// Derived in DeviceConnected from the version response and read later by ReGetAllXmlFile,
         /// RedownloadAllFWXmlFile, ConfirmFWUpdBtn_Click and the combo-box handler when they query
         /// the catalogue.
         /// </summary>
         public  static string ConDevName = string.Empty;
         public static string ConDevLang = string.Empty;
         public static string ConDevVer = string.Empty;

        #region Web Access to all xml files
        /// <summary>
        /// Catalogue file name; DownloadAllFWXmlFile appends it straight onto the base address, and
        /// the readers combine it with AllFwXMLLocalLocation.
        /// </summary>
        public static string AllFwXMLFile = "AllFirmwaresxml.xml";
        /// <summary>
        /// Folder of the last usable catalogue, ending with a backslash. It stays empty until a
        /// download succeeds or a local copy is found, and while it is empty the catalogue readers
        /// skip reading and return empty results.
        /// </summary>
        public static string AllFwXMLLocalLocation = string.Empty;        
        /// <summary>
        /// Base address of the catalogue folder; it must end with a slash because
        /// DownloadAllFWXmlFile adds the file name with no separator.
        /// </summary>
        public static string URILocation = "https://software.devicevendor.example/FirmwareSoftware/";//Live(Prod) location
        /// <summary>
        /// Catalogue entry matching the firmware currently on the device, filled in DeviceConnected
        /// and ReGetAllXmlFile.
        /// </summary>
        public static FwHexFileInfo connecteddevchxfinfo = new FwHexFileInfo();
        /// <summary>
        /// Entry to install: the one flagged latest after connection, or the version picked in the
        /// update popup once ConfirmFWUpdBtn_Click overwrites it. UpgradeDeviceFirmware builds the
        /// download address from its folder and file name.
        /// </summary>
        public static FwHexFileInfo latesthxfinfo = new FwHexFileInfo();
        /// <summary>
        /// True only while the last catalogue download succeeded; it gates the update popup's
        /// confirm button, the re-download and the combo-box comment lookup.
        /// </summary>
        public static bool IsNwConWorking = false;
        /// <summary>
        /// Version list for the update popup, backed by allversions. Assigning a new collection
        /// raises PropertyChanged, while GetDeviceFWHexFile and ClearReadFwData clear and refill
        /// the existing collection in place without that event.
        /// </summary>
        public ObservableCollection<string> AllVersions 
        {
            get 
            { 
                return allversions; 
            }

            set 
            { 
                allversions = value;
                OnPropertyChanged("AllVersions"); 
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills name with the calling member when no argument is passed; the
        /// AllVersions setter passes its name explicitly, so the event names the property either
        /// way.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #region Web XML files functionality
        /// <summary>
        /// Fallback after a failed download: looks for the catalogue in the AllFWSoftware folder
        /// beside the running executable and, if the file exists, points AllFwXMLLocalLocation at
        /// that folder and returns true. Any exception gives false and leaves the stored location
        /// as it was.
        /// </summary>
        internal bool CanUseLocalAllFwXmlFile()
        {
            bool IsFileDownloadedOrInLocal = false;
            try
            {
                //Check if the file is in Local Location
                var filepath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).ToString();
                // The AllFWSoftware folder beside the executable is where DownloadAllFWXmlFile
                // also writes, so both paths read and write the same cached file.
                var folderlocation = filepath + @"\AllFWSoftware\";
                var filelocation = filepath + @"\AllFWSoftware\" + AllFwXMLFile;
                if (File.Exists(filelocation))
                {
                    // Set only when the file exists, so a missing file keeps any location stored
                    // earlier.
                    MainWindow.AllFwXMLLocalLocation = string.Copy(folderlocation);
                    IsFileDownloadedOrInLocal = true;
                }
                return IsFileDownloadedOrInLocal;
            }
            catch ( Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the two installer files from the folder address uristr into localpath and
        /// returns true only when both files exist afterwards. localpath is joined by plain
        /// concatenation, so it needs a trailing separator. A blank address returns false without
        /// touching the disk, and any failure restores the arrow cursor and returns false.
        /// </summary>
        internal bool DownloadQuamerixInstallationFiles(string uristr, string localpath)
        {
            bool IsDownloaded = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(uristr))
                {
                    string filename1 = "QuamerixSetUp.msi";
                    string filename2 = "setup.exe";
                    string uripath1 = uristr + "/" + filename1;
                    string uripath2 = uristr + "/" + filename2;
                    string localpath2 = localpath + filename1;
                    string localpath3 = localpath + filename2;
                    // From here uristr names the first installer file; only that address is
                    // checked by IsUriAccessable, the second one is used as built.
                    uristr = uristr + "/" + filename1;

                    // IsUriAccessable checks only that the text is an absolute http or https
                    // address; no request is sent, so an unreachable server shows up later as a
                    // download exception.
                    if (IsUriAccessable(uristr))
                    {
                        //Create the local folder if it does not exist
                        try
                        {
                            if (!Directory.Exists(localpath))
                                Directory.CreateDirectory(localpath);

                            // Old copies are removed first so the existence test after the
                            // downloads reflects this run; an error while creating the folder or
                            // deleting is swallowed and the download is tried anyway.
                            if (File.Exists(localpath2))
                            {
                                File.Delete(localpath2);
                            }
                            if (File.Exists(localpath3))
                            {
                                File.Delete(localpath3);
                            }
                        }
                        catch (Exception)
                        {

                        }

                        // The WebClient is disposed when this block ends, whether the downloads
                        // finish or throw.
                        using (WebClient client = new WebClient())
                        {
                            try
                            {
                                // Downloads run one after the other and block the calling thread;
                                // if the first succeeds and the second throws, the first file
                                // stays on disk and false is returned.
                                client.DownloadFile(new Uri(uripath1), localpath2);
                                client.DownloadFile(new Uri(uripath2), localpath3);

                                if (File.Exists(localpath2) && File.Exists(localpath3))
                                {
                                    IsDownloaded = true;
                                }
                            }
                            catch (Exception)
                            {
                                this.Cursor = Cursors.Arrow;
                                return false;
                            }
                        }
                    }
                }
                return IsDownloaded;
            }
            catch (Exception)
            {
                this.Cursor = Cursors.Arrow;
                return false;
            }
        }

        /// <summary>
        /// Fetches the catalogue from uristr plus AllFwXMLFile into the AllFWSoftware folder beside
        /// the executable and, on success, points AllFwXMLLocalLocation at that folder. It returns
        /// false for a blank or malformed address and for any error while downloading. The caller
        /// decides whether to fall back to CanUseLocalAllFwXmlFile.
        /// </summary>
        internal bool DownloadAllFWXmlFile(string uristr)
        {
            bool IsAllXmlDownloaded = false;
            String uripath = String.Empty;
            string localpath = String.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(uristr))
                {
                    string filelocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).ToString();
                    var folderlocation = filelocation + @"\AllFWSoftware\";
                    var localfilename = filelocation + @"\AllFWSoftware\" + AllFwXMLFile;

                    uripath = uristr;
                    
                    // No separator is inserted, so uristr must end with a slash for the address to
                    // name the file inside that folder.
                    uripath += AllFwXMLFile;

                    if (IsUriAccessable(uripath))
                    {
                        //If the web xml files is reachable then
                        //Create local folder --AllFWSoftware. if it does not exits
                        try
                        {
                            if (!Directory.Exists(folderlocation))
                                Directory.CreateDirectory(folderlocation);

                            // The existing local copy is deleted before the download starts, so
                            // when the download then fails there is no local file left for
                            // CanUseLocalAllFwXmlFile to find.
                            if (File.Exists(localfilename))
                            {
                                File.Delete(localfilename);
                            }
                        }
                        catch (Exception)
                        {

                        }

                        using (WebClient client = new WebClient())
                        {
                            try
                            {
                                client.DownloadFile(new Uri(uripath), localfilename);                             

                                // AllFwXMLLocalLocation changes only after the file is confirmed
                                // on disk, so this path never points readers at a folder without a
                                // catalogue.
                                if (File.Exists(localfilename))
                                {
                                    IsAllXmlDownloaded = true;
                                    MainWindow.AllFwXMLLocalLocation = string.Copy(folderlocation);
                                }
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        }
                    }
                }
                return IsAllXmlDownloaded;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the Device, Languages, Language, Versions and Version nodes of the local catalogue
        /// and returns the entry for the given device and language, compared case-insensitively
        /// after trimming. With inputverno given, the Version whose VersionNumber equals it wins;
        /// with it blank, the first Version flagged IsLatest wins. If nothing matches,
        /// isfoundhexfile is false and the strings are null. It also rewrites AllVersions: cleared
        /// first, filled with every matching number, then reduced to the chosen number on a match.
        /// </summary>
        public FwHexFileInfo GetDeviceFWHexFile(string inputdevcname, string inputlangname, string inputverno="")
        {
            FwHexFileInfo fwhxfileinfo = new FwHexFileInfo();
            fwhxfileinfo.isfoundhexfile = false;
            string filename = AllFwXMLFile;
            var folderlocation = AllFwXMLLocalLocation;
            // With no known catalogue folder nothing is read, AllVersions is left untouched and an
            // empty entry is returned.
            if (!string.IsNullOrWhiteSpace(AllFwXMLLocalLocation))
            {
                var path = System.IO.Path.Combine(folderlocation, filename);
                XElement applicationSettings = XElement.Load(path);

                XmlDocument xmldoc = new XmlDocument();
                // A missing or malformed file throws from these loads; this method has no catch,
                // so the exception reaches its caller.
                xmldoc.Load(path);
                // Only Device nodes under this exact root and Devices path are visited; XPath
                // element names are case-sensitive.
                XmlNodeList devlist = xmldoc.SelectNodes($"QuamerixSoftware/Devices/Device");

                List<string> deviceInfoList = new List<string>();
                string deviceInfo = string.Empty;  //Device Complte information
                string outputDeviceName = string.Empty;//Device Name Only
                string languageName = string.Empty;//Language name Only
                string deviceInfoText = string.Empty;
                string versionNumber = string.Empty; //Version Number only
                string versionComment = string.Empty; //Version Number comment
                string versionIndex = string.Empty; //Version Identitifcation Index only
                // These running values hold the fields of the Version being read; they are
                // declared once for the whole walk, so a value is replaced only when the next
                // Version supplies that child.
                bool isLatestVersion = false;
                string hexFilePath = string.Empty;
                string hexFileName = string.Empty;
                bool isLatestParsed = false;
                deviceInfoList.Clear();
                // Cleared before the walk, so a call that finds no match leaves AllVersions
                // holding exactly the version numbers seen for the device and language.
                AllVersions.Clear();
                // Stop flag: once a match is stored, each loop level tests it and breaks out, so
                // the first match in document order is kept.
                bool FrmWareUptodate = false;

                foreach (XmlNode item in devlist)
                {
                    if (FrmWareUptodate)
                    {
                        break;
                    }
                    XmlNodeList data = item.SelectNodes("Languages");
                    foreach (XmlNode item1 in data)
                    {
                        if (FrmWareUptodate)
                        {
                            break;
                        }
                        foreach (XmlNode item2 in item1.ChildNodes)
                        {
                            if (FrmWareUptodate)
                            {
                                break;
                            }
                            //Language Node found
                            if (item2.LocalName == "Language")
                            {
                                //Set Language name
                                if (item2.FirstChild.Name == "LanguageName")
                                {
                                    // Names come from the first child of the Device node and of
                                    // the Language node; a Language whose first child is not
                                    // LanguageName keeps the names from the previous Language.
                                    outputDeviceName = item.FirstChild.InnerText;
                                    languageName = item2.FirstChild.InnerText;
                                    deviceInfo = item.FirstChild.InnerText + "       " + item2.FirstChild.InnerText;
                                }

                                //Version Node found
                                XmlNodeList innnerLangdata = item2.SelectNodes("Versions");
                                foreach (XmlNode item3 in innnerLangdata)
                                {
                                    if (FrmWareUptodate)
                                    {
                                        break;
                                    }
                                    if (item3.LocalName == "Versions")
                                    {
                                        //Set Version Details
                                        if (item3.FirstChild.Name == "Version")
                                        {
                                            
                                            // Each child of Versions is treated as a Version and
                                            // its own children are scanned by name, in any order.
                                            foreach (XmlNode item4 in item3.ChildNodes)
                                            {
                                                if (FrmWareUptodate)
                                                {
                                                    break;
                                                }
                                                // A child missing from one Version leaves the value
                                                // read from an earlier Version in place, because the
                                                // running values are never reset between Versions.
                                                foreach (XmlNode item5 in item4.ChildNodes)
                                                {
                                                    //Get the Version Identification Index
                                                    if (item5.Name == "Index")
                                                    {
                                                        versionIndex = item5.InnerText;
                                                        deviceInfo = deviceInfo + "       " + item5.InnerText;
                                                    }

                                                    //Get the latest version flag
                                                    if (item5.Name == "IsLatest")
                                                    {
                                                        // Text other than true or false makes TryParse
                                                        // return false and sets isLatestVersion to false, so
                                                        // such an entry never counts as latest.
                                                        isLatestParsed =  Boolean.TryParse(item5.InnerText,out isLatestVersion);
                                                        deviceInfo = deviceInfo + "       " + item5.InnerText;
                                                    }

                                                    //Get the HEX file Path
                                                    if (item5.Name == "FWurl")
                                                    {
                                                        // FWurl is the download folder and HexFileName the
                                                        // file name; UpgradeDeviceFirmware joins them with a
                                                        // slash to form the download address.
                                                        hexFilePath = item5.InnerText;
                                                        deviceInfo = deviceInfo + "       " + item5.InnerText;
                                                    }

                                                    //Get the HEX file Name
                                                    if (item5.Name == "HexFileName")
                                                    {
                                                        hexFileName = item5.InnerText;
                                                        deviceInfo = deviceInfo + "       " + item5.InnerText;
                                                    }

                                                    //Get the Version Comment
                                                    if (item5.Name == "VersionComment")
                                                    {
                                                        // The comment is what
                                                        // AvaiVersComboBox_SelectionChanged shows for the
                                                        // selected version.
                                                        versionComment = item5.InnerText;
                                                        deviceInfo = deviceInfo + "       " + item5.InnerText;
                                                    }
                                                    
                                                    //Get the Version Number
                                                    if (item5.Name == "VersionNumber")
                                                    {
                                                        versionNumber = item5.InnerText;
                                                        deviceInfo = deviceInfo + "       " + item5.InnerText;

                                                        // Every VersionNumber of the requested device and
                                                        // language is added here, so AllVersions holds the
                                                        // full list whenever no match ends the walk early.
                                                        if (string.Compare(inputdevcname.Trim(), outputDeviceName.Trim(), true) == 0 &&
                                                                                string.Compare(inputlangname.Trim(), languageName.Trim(), true) == 0)
                                                        {
                                                            //Add all the firmware versions of device and language combinations
                                                            AllVersions.Add(item5.InnerText);
                                                        }                                                      
                                                    }
                                                }
                                                // This test runs after all children of the Version
                                                // have been read, so the fields stored on a match
                                                // belong to this Version whatever order its children
                                                // come in.
                                                if (string.Compare(inputdevcname.Trim(), outputDeviceName.Trim(), true) == 0 &&
                                                           string.Compare(inputlangname.Trim(), languageName.Trim(), true) == 0)
                                                {

                                                    //Requested version found
                                                    if (string.Compare(inputverno.Trim(), versionNumber.Trim(), true) == 0)
                                                    {
                                                        // Example: inputverno 1.20 with Versions 1.10 and
                                                        // 1.20 for the device adds 1.10, adds 1.20, then
                                                        // clears AllVersions, stores the 1.20 entry and
                                                        // leaves AllVersions holding only 1.20.
                                                        AllVersions.Clear();
                                                        deviceInfoList.Clear();
                                                        deviceInfo = string.Empty;
                                                        fwhxfileinfo.hexfilepath = hexFilePath;
                                                        fwhxfileinfo.hexfilename = hexFileName;
                                                        fwhxfileinfo.IslatestVer = isLatestVersion;
                                                        fwhxfileinfo.vernum = versionNumber;
                                                        fwhxfileinfo.isfoundhexfile = true;
                                                        fwhxfileinfo.vercomment = versionComment;
                                                        deviceInfo = versionNumber + "  " + isLatestVersion.ToString() + "  " + hexFilePath + "  " + hexFileName;
                                                        AllVersions.Add(versionNumber);
                                                        // Setting the flag and breaking ends this Version
                                                        // loop; every outer loop then sees the flag and
                                                        // stops too.
                                                        FrmWareUptodate = true;
                                                        break;
                                                    }

                                                    // A blank inputverno asks for the latest entry; the
                                                    // equality test above only matches a Version with an
                                                    // empty number in that case, so the IsLatest flag
                                                    // decides here.
                                                    if (string.IsNullOrWhiteSpace(inputverno))
                                                    {
                                                        //Get the HEX file Path only if this is the latest version
                                                        if (isLatestVersion)
                                                        {
                                                            AllVersions.Clear();
                                                            deviceInfoList.Clear();
                                                            deviceInfo = string.Empty;
                                                            fwhxfileinfo.hexfilename = hexFileName;
                                                            fwhxfileinfo.hexfilepath = hexFilePath;
                                                            fwhxfileinfo.IslatestVer = isLatestVersion;
                                                            fwhxfileinfo.vernum = versionNumber;
                                                            fwhxfileinfo.isfoundhexfile = true;
                                                            fwhxfileinfo.vercomment = versionComment;
                                                            deviceInfo = versionNumber + "  " + isLatestVersion.ToString() + "  " + hexFilePath + "  " + hexFileName;
                                                            AllVersions.Add(versionNumber);
                                                            FrmWareUptodate = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                deviceInfoList.Add(deviceInfo);
                            }
                        }
                    }
                }

                foreach (string deviceInfoLine in deviceInfoList)
                    deviceInfoText = deviceInfoText + deviceInfoLine + "\n";

            }
            // Returned by value; callers store the copy in the static fields or read it directly.
            return fwhxfileinfo;
        }
                
        /// <summary>
        /// Returns a new collection of the version numbers listed for the device and language, in
        /// catalogue order, stopping after the version flagged IsLatest; names are compared
        /// case-insensitively after trimming. Example: Versions 1.10 (false), 1.20 (true), 1.30
        /// (false) give 1.10 and 1.20, so selecting the last item picks the latest. With no
        /// catalogue folder the collection is empty, and unlike GetDeviceFWHexFile this does not
        /// touch AllVersions.
        /// </summary>
        public ObservableCollection<string> GetAllAvailableVersionNumbers(string inputdevcname, string inputlangname)
        {
            string filename = AllFwXMLFile;
            ObservableCollection<string> listVersionNumbers = new ObservableCollection<string>();
            var folderlocation = AllFwXMLLocalLocation;
            // An empty catalogue location returns the empty collection without reading any file.
            if (!string.IsNullOrWhiteSpace(AllFwXMLLocalLocation))
            {
                var path = System.IO.Path.Combine(folderlocation, filename);
                XElement applicationSettings = XElement.Load(path);

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(path);
                XmlNodeList devlist = xmldoc.SelectNodes($"QuamerixSoftware/Devices/Device");

                string languageName = string.Empty;//Language name Only
                string outputDeviceName = string.Empty;//Device Name Only
                // Set once a true IsLatest is seen for the device and language and never reset, so
                // the walk stops at the next version number read.
                bool IslatestVer1 = false;
                bool FrmWareUptodate1 = false;
                foreach (XmlNode item in devlist)
                {
                    if (FrmWareUptodate1)
                    {
                        break;
                    }
                    XmlNodeList data = item.SelectNodes("Languages");
                    foreach (XmlNode item1 in data)
                    {
                        if (FrmWareUptodate1)
                        {
                            break;
                        }
                        foreach (XmlNode item2 in item1.ChildNodes)
                        {
                            if (FrmWareUptodate1)
                            {
                                break;
                            }
                            //Language Node found
                            if (item2.LocalName == "Language")
                            {
                                //Set Language name
                                if (item2.FirstChild.Name == "LanguageName")
                                {
                                    // As in GetDeviceFWHexFile, the names come from the first
                                    // children of the Device and Language nodes.
                                    outputDeviceName = item.FirstChild.InnerText;
                                    languageName = item2.FirstChild.InnerText;
                                }

                                //Version Node found
                                XmlNodeList innnerLangdata = item2.SelectNodes("Versions");
                                foreach (XmlNode item3 in innnerLangdata)
                                {
                                    if (FrmWareUptodate1)
                                    {
                                        break;
                                    }
                                    if (item3.LocalName == "Versions")
                                    {
                                        //Set Version Details
                                        if (item3.FirstChild.Name == "Version")
                                        {

                                            foreach (XmlNode item4 in item3.ChildNodes)
                                            {                                                    
                                                if (FrmWareUptodate1)
                                                {
                                                    break;
                                                }
                                                foreach (XmlNode item5 in item4.ChildNodes)
                                                {

                                                    // This inner test lets the walk stop in the middle
                                                    // of a Version's children as soon as the stop flag
                                                    // is set.
                                                    if (FrmWareUptodate1)
                                                    {
                                                        break; 
                                                    }
                                                    //Get the Version Number
                                                    if (item5.Name == "VersionNumber")
                                                    {
                                                        // The stop applies at the first VersionNumber read
                                                        // after a true IsLatest; when IsLatest comes after
                                                        // VersionNumber inside a Version, the next Version's
                                                        // number is also added before stopping.
                                                        if (string.Compare(inputdevcname.Trim(), outputDeviceName.Trim(), true) == 0 &&
                                                                                string.Compare(inputlangname.Trim(), languageName.Trim(), true) == 0)
                                                        {
                                                            //Add all the firmware versions of device, language and sub language combinations
                                                            listVersionNumbers.Add(item5.InnerText);
                                                            if (IslatestVer1)
                                                            {
                                                                FrmWareUptodate1 = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    //Get the latest version flag
                                                    if (item5.Name.Trim() == "IsLatest")
                                                    {
                                                        if (string.Compare(inputdevcname.Trim(), outputDeviceName.Trim(), true) == 0 &&
                                                                                string.Compare(inputlangname.Trim(), languageName.Trim(), true) == 0)
                                                        {
                                                            // Text that does not parse as a boolean is ignored
                                                            // here rather than reported, so it never marks a
                                                            // version as latest.
                                                            bool isLatestVersion = false;
                                                            bool isLatestParsed = Boolean.TryParse(item5.InnerText, out isLatestVersion);
                                                            if (isLatestParsed)
                                                            {
                                                                if (isLatestVersion)
                                                                {
                                                                    //Found the latest FW Version
                                                                    IslatestVer1 = true;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }

            return listVersionNumbers;
        }

        /// <summary>
        /// Checks the structure of the whole local catalogue and the entries for the given device
        /// and language. A missing Languages or Versions element, a Language not led by
        /// LanguageName, an unknown child name inside a Version, an Index that is not a positive
        /// integer unique in its block, two true IsLatest flags in one block, an empty FWurl or
        /// HexFileName, or an empty or repeated VersionNumber for the device and language all mark
        /// the walk invalid. Any exception gives false.
        /// </summary>
        public bool IsAllXmlDataValid(string inputdevcname, string inputlangname)
        {
            bool isallxmldatavalid = false;
            bool IsDevListRead = true;
            // Starts at 0, so a catalogue without any IsLatest element fails the final check.
            int latestVersionCount = 0;
            try
            {
               
                string filename = AllFwXMLFile;
                ObservableCollection<string> listVersionNumbers = new ObservableCollection<string>();
                // Allowed child names inside a Version, compared after trimming; any other name
                // fails, including an XML comment, whose node name is #comment. The order of the
                // children is not checked.
                List<string> ListOfxmlnodes = new List<string>() {"Index","IsLatest","FWurl","HexFileName","VersionComment","VersionNumber" };
                var folderlocation = AllFwXMLLocalLocation;
                if (!string.IsNullOrWhiteSpace(AllFwXMLLocalLocation))
                {
                    var path = System.IO.Path.Combine(folderlocation, filename);
                    // Errors from loading or parsing the file are caught below and returned as
                    // false.
                    XElement applicationSettings = XElement.Load(path);

                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(path);
                    XmlNodeList devlist = xmldoc.SelectNodes($"QuamerixSoftware/Devices/Device");

                    string languageName = string.Empty;//Language name Only
                    string outputDeviceName = string.Empty;//Device Name Only
                    bool validdataerrorfound = false;
                    // These lists are cleared for each Versions block, so Index uniqueness and the
                    // IsLatest count apply per device-and-language block, not across the file.
                    List<int> ListOfVersionIndex = new List<int>();
                    List<bool> ListOfIsLatestInXml = new List<bool>();
                    List<string> ListOfVersionNumbers = new List<string>();

                    // Every Device is walked structurally, not only the requested one.
                    foreach (XmlNode item in devlist)
                    {                        
                        if (validdataerrorfound)
                        {
                            break;
                        }
                        XmlNodeList data = item.SelectNodes("Languages");
                        // A Device with no Languages element stops the walk.
                        if (data.Count < 1) { validdataerrorfound = true; break; }
                        foreach (XmlNode item1 in data)
                        {
                            if (validdataerrorfound)
                            {
                                break;
                            }
                            // An empty Languages element stops the walk the same way.
                            if(item1.ChildNodes.Count < 1) { validdataerrorfound = true; break; }
                            foreach (XmlNode item2 in item1.ChildNodes)
                            {
                                if (validdataerrorfound)
                                {
                                    break;
                                }
                                //Language Node found
                                if (item2.LocalName == "Language")
                                {
                                    //Set Language name
                                    if (item2.FirstChild.Name == "LanguageName")
                                    {
                                        outputDeviceName = item.FirstChild.InnerText;
                                        languageName = item2.FirstChild.InnerText;
                                    }
                                    else
                                    {
                                        // A Language whose first child is not LanguageName marks
                                        // the catalogue invalid.
                                        IsDevListRead = false;
                                        isallxmldatavalid = false;
                                        validdataerrorfound = true;
                                        break;
                                    }

                                    //Version Node found
                                    XmlNodeList innnerLangdata = item2.SelectNodes("Versions");
                                    // A Language without a Versions element marks the catalogue
                                    // invalid.
                                    if (innnerLangdata.Count < 1) 
                                    {
                                        IsDevListRead = false;
                                        isallxmldatavalid = false;
                                        validdataerrorfound = true;
                                        break; 
                                    }
                                    foreach (XmlNode item3 in innnerLangdata)
                                    {
                                        if (validdataerrorfound)
                                        {
                                            break;
                                        }
                                        if (item3.LocalName == "Versions")
                                        {
                                            //Set Version Details
                                            if (item3.FirstChild.Name == "Version")
                                            {
                                                // An empty Versions element fails; its FirstChild is
                                                // null, so the name test above throws first and the
                                                // catch returns false either way.
                                                if (item3.ChildNodes.Count < 1) 
                                                {
                                                    IsDevListRead = false;
                                                    isallxmldatavalid = false;
                                                    validdataerrorfound = true;
                                                    break; 
                                                }
                                                // Per-block state restarts here so each
                                                // device-and-language block is checked on its own.
                                                ListOfVersionIndex.Clear();
                                                ListOfIsLatestInXml.Clear();
                                                ListOfVersionNumbers.Clear();
                                                var countIslesttrues = 0;

                                                foreach (XmlNode item4 in item3.ChildNodes)
                                                {
                                                    if (validdataerrorfound)
                                                    {
                                                        break;
                                                    }
                                                    foreach (XmlNode item5 in item4.ChildNodes)
                                                    {
                                                        // Any child name outside the allowed list marks the
                                                        // catalogue invalid and stops the walk.
                                                        if (!ListOfxmlnodes.Contains(item5.Name.Trim())) 
                                                        {
                                                            IsDevListRead = false;
                                                            isallxmldatavalid = false;
                                                            validdataerrorfound = true;
                                                            break; 
                                                        }
                                                        //Get the Version Identification Index
                                                        if (item5.Name.Trim() == "Index")
                                                        {
                                                            bool isValidEntry = false;
                                                            int indexvalue = 0;
                                                            // Example: Index values 1, 2 and 3 in one block
                                                            // pass; 0, -1, non-numeric text, or a second 2 in
                                                            // the same block fail.
                                                            bool isIndexParsed = int.TryParse(item5.InnerText, out indexvalue);
                                                            if (isIndexParsed)
                                                            {
                                                                if (indexvalue > 0)
                                                                {
                                                                    if (!ListOfVersionIndex.Contains(indexvalue))
                                                                    {
                                                                        ListOfVersionIndex.Add(indexvalue);
                                                                        isValidEntry = true;
                                                                    }
                                                                    else 
                                                                    {
                                                                        isValidEntry = false;
                                                                    }
                                                                }
                                                            }

                                                            if (!isValidEntry)
                                                            {
                                                                IsDevListRead = false;
                                                                isallxmldatavalid = false;
                                                                validdataerrorfound = true;
                                                                break;
                                                            }
                                                        }

                                                        //Get the latest version flag
                                                        if (item5.Name.Trim() == "IsLatest")
                                                        {
                                                            bool isValidEntry = false;
                                                            bool isLatestVersion = false;
                                                            bool isLatestParsed = Boolean.TryParse(item5.InnerText, out isLatestVersion);
                                                            if (isLatestParsed)
                                                            {
                                                                if ((isLatestVersion) || !(isLatestVersion))
                                                                {
                                                                    ListOfIsLatestInXml.Add(isLatestVersion);
                                                                    isValidEntry = true;

                                                                }
                                                                // The true count is recomputed over the whole block
                                                                // after each IsLatest, so a second true flag in one
                                                                // block fails as soon as it is read.
                                                                countIslesttrues = 0;
                                                                foreach (var listitem in ListOfIsLatestInXml)
                                                                {
                                                                    if (listitem)
                                                                        countIslesttrues++;
                                                                }
                                                                // Overwritten at every IsLatest, so at the end it
                                                                // holds the true count of the last block read in the
                                                                // file, and that is the count the final check
                                                                // compares with one.
                                                                latestVersionCount = countIslesttrues;
                                                                if (countIslesttrues > 1)
                                                                    isValidEntry = false;
                                                            }

                                                            if (!isValidEntry)
                                                            {
                                                                IsDevListRead = false;
                                                                isallxmldatavalid = false;
                                                                validdataerrorfound = true;
                                                                break;
                                                            }
                                                        }

                                                        //Get the HEX file Path
                                                        if (item5.Name.Trim() == "FWurl")
                                                        {
                                                            // A whitespace-only folder or file name fails, since
                                                            // the update path builds the download address from
                                                            // both.
                                                            if (string.IsNullOrWhiteSpace(item5.InnerText.Trim()))
                                                            {
                                                                IsDevListRead = false;
                                                                isallxmldatavalid = false;
                                                                validdataerrorfound = true;
                                                                break;
                                                            }
                                                        }

                                                        //Get the HEX file Name
                                                        if (item5.Name.Trim() == "HexFileName")
                                                        {
                                                            if (string.IsNullOrWhiteSpace(item5.InnerText.Trim()))
                                                            {
                                                                IsDevListRead = false;
                                                                isallxmldatavalid = false;
                                                                validdataerrorfound = true;
                                                                break;
                                                            }
                                                        }

                                                        //Get the Version Number
                                                        if (item5.Name.Trim() == "VersionNumber")
                                                        {
                                                            // Only the requested device and language feed
                                                            // listVersionNumbers, which must hold at least one
                                                            // entry for the catalogue to pass.
                                                            if (string.Compare(inputdevcname.Trim(), outputDeviceName.Trim(), true) == 0 &&
                                                                                    string.Compare(inputlangname.Trim(), languageName.Trim(), true) == 0)
                                                            {
                                                                // Example: two Versions both numbered 1.20 under the
                                                                // requested language fail here; an empty number
                                                                // fails as well.
                                                                if (string.IsNullOrWhiteSpace(item5.InnerText) ||
                                                                    listVersionNumbers.Contains(item5.InnerText))
                                                                {
                                                                    IsDevListRead = false;
                                                                    isallxmldatavalid = false;
                                                                    validdataerrorfound = true;
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    if (!ListOfVersionNumbers.Contains(item5.InnerText.Trim()))
                                                                    {
                                                                        //Add all the firmware versions of device, language and sub language combinations
                                                                        listVersionNumbers.Add(item5.InnerText.Trim());
                                                                    }
                                                                    else 
                                                                    {
                                                                        IsDevListRead = false;
                                                                        isallxmldatavalid = false;
                                                                        validdataerrorfound = true;
                                                                        break;
                                                                    }

                                                                }
                                                            }
                                                            
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A child of Languages that is not a Language element marks
                                    // the catalogue invalid; comment nodes count as such children.
                                    IsDevListRead = false;
                                    isallxmldatavalid = false;
                                    validdataerrorfound = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Example: a clean walk listing versions 1.10 and 1.20 for the device, with one
                // true IsLatest in the last block read, returns true; no true flag at all leaves
                // the count at zero and returns false.
                if (IsDevListRead && listVersionNumbers.Count > 0 && latestVersionCount == 1)
                    isallxmldatavalid = true;
                else
                    isallxmldatavalid = false;
                return isallxmldatavalid;
            }
            catch (Exception)
            {
                // Missing files, malformed XML and missing child nodes all end here as false.
                return false;
            }
        }
        /// <summary>
        /// Checks only the form of the text: it must parse as an absolute address with the http or
        /// https scheme. No connection is made, so true says nothing about whether the server
        /// answers. Example: a relative path or an ftp address gives false.
        /// </summary>
        public bool IsUriAccessable(string uristr)
        {
            Uri uriResult;
            bool isAccessable = false;
            isAccessable = Uri.TryCreate(uristr, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            return isAccessable;
        }

        #endregion Web XML files functionality

        #endregion Web Access to all xml files
        /// <summary>
        /// Polls for the device every five seconds once the constructor enables it; as a
        /// DispatcherTimer its ticks run on the UI thread.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        public short usStartAfter = 1;
        public short usLogInterval = 1;
        public short usStopAfter = 31;
        public short usJobNumber = 1;
        public int refint = 0;
        private string deviceserialNO = string.Empty;
        /// <summary>
        /// Backing collection for AllVersions; ClearReadFwData, ClearFwUpdPopupData and
        /// GetDeviceFWHexFile clear and refill it in place.
        /// </summary>
        private ObservableCollection<string> allversions = new ObservableCollection<string>();
        #endregion


        #region Initializers

        /// <summary>
        /// Builds the window in a fixed order: captions, log rotation and logo first, then the home
        /// page, the device object, the polling timer, the hardware window, the data page and the
        /// about window. The about window receives the home page created by the HomePage
        /// navigation, so that navigation has to come before it.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Copies the unit preference from the saved settings into App before any page is
            // created.
            App.TemperatureInCelsius = NorlaDor.Properties.Settings.Default.TemperatureInCelsius;
            setGuiCaptions();
            moveLargeLogFile();
            // Runs before dataViewsPage exists, which is why SetCompanyNameAndLogo checks that
            // field for null.
            SetCompanyNameAndLogo();
            // Creates homePage, which the about window below receives.
            DisplayViewsAndWindows(EventsId.HomePage, string.Empty);
            //Create a Quamerix Instance
            quamerixDevice = new QuamerixDevice(this);
            // Ticks cannot start until the dispatcher runs after the constructor returns, so
            // quamerixDevice, set just above, is ready for timer_Tick.
            timer.Interval = TimeSpan.FromMilliseconds(5000);
            // Subscribe to that event
            timer.Tick += new EventHandler(timer_Tick);
            timer.IsEnabled = true;
            //Sets hardware setting window , date and time and disable buttons.
            hardwareSettingsWindow = new HardwareSettingsWindow(quamerixDevice, this);
                        // Binds the grid to the fourteen-value collection by default; openFile and
                        // DownloadData switch DataSource when the twelve-value layout is needed.
                        dataViewsPage = new DataViewsPage();
            dataViewsPage.dataGrid.ShowCellToolTips = false;//Defect:19194
            dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollection;
            // Hides the frame's navigation bar so its back and forward buttons are not shown.
            ContentFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            dataViewsPage.UpdateLayout();
            // The about window is built with the homePage created by the navigation above.
            aboutWindow = new AboutWindow(homePage);
        }

        /// <summary>
        /// Replaces the XAML captions with the localized resource strings at startup. The Celsius
        /// setting also chooses the date format label, so the temperature choice doubles as the
        /// date style choice.
        /// </summary>
        private void setGuiCaptions()
        {

            // Menu
            NorlaDorWindow.Title = Properties.Resources.NorlaDor;

            FileMenu.Header = Properties.Resources.File;
            ExitMenu.Header = Properties.Resources.Exit;
            NewMenu.Header = Properties.Resources.New;
            OpenMenu.Header = Properties.Resources.Open;
            EditMenu.Header = Properties.Resources.Edit;
            CopyMenu.Header = Properties.Resources.Copy;
            SaveMenu.Header = Properties.Resources.Save;
            PrintMenu.Header = Properties.Resources.Print;
            ToolsMenu.Header = Properties.Resources.Tools;
            DownloadDataMenu.Header = Properties.Resources.DownloadData;
            GrpahCurrentResultsMenu.Header = Properties.Resources.GraphCurrentResults;
            ViewLogMenu.Header = Properties.Resources.ViewLog;
            SettingsMenu.Header = Properties.Resources.Settings;
            HardwareSetupMenu.Header = Properties.Resources.HardwareSetup;
            ApplicationSetupMenu.Header = Properties.Resources.ApplicationSetup;
            HelpMenu.Header = Properties.Resources.Help;
            GetStartedMenu.Header = Properties.Resources.GetStarted;
            HelpMenuItem.Header = Properties.Resources.Help;

            // left panels
            StatusWindowCaption.Content = Properties.Resources.StatusWindow;
            DownloadButton.ToolTip = Properties.Resources.DownloadData;
            DownloadDataCaption.Content = Properties.Resources.DownloadData;

            TimeStampCaption.Content = Properties.Resources.TimeStamp;
            SynchronizeButton.ToolTip = Properties.Resources.Synchronize;
            DeviceCaption.Content = Properties.Resources.Device;
            PCCaption.Content = Properties.Resources.System;

            // The label shows the metric date format when the Celsius setting is on and the other
            // format otherwise.
            if (Properties.Settings.Default.TemperatureInCelsius)
            {
                lblDateTime.Content = Properties.Resources.DateTimeFormat_Metric_String;
            }
            else
            {
                lblDateTime.Content = Properties.Resources.DateTimeFormat_String;
            }
        }
        /// <summary>
        /// This method changes the name of the log file if the size of the file exceeds 2 MB
        /// </summary>
        private void moveLargeLogFile()
        {
            // Runs once at startup: a log file over 2,097,152 bytes, which is 2 x 1024 x 1024, is
            // renamed and the old content kept, so logging starts again in a new LogData.txt.
            string filename = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\LogData.txt";
            if (File.Exists(filename))
            {
                FileInfo f = new FileInfo(filename);
                if (f.Length > 2097152)
                {
                    // GetRandomFileName supplies a random prefix in the same folder, so repeated
                    // rotations produce distinct names.
                    string newFileName = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + System.IO.Path.GetRandomFileName() + "LogData.txt";
                    File.Move(filename, newFileName);
                }
            }
        }
        /// <summary>
        /// Applies the branding settings. With display on, it shows the saved name and the saved
        /// logo when that file exists, otherwise NoLogo.png from the program folder; with display
        /// off, it clears both. An open report view is rebuilt afterwards. Image load errors are
        /// only traced.
        /// </summary>
        internal void SetCompanyNameAndLogo()
        {
            if (Properties.Settings.Default.IsCompanyLogoDisplay)
            {
                CompanyName.Text = Properties.Settings.Default.CompanyName;
                String logoAbsolutePath = Properties.Settings.Default.CompanyLogo;
                if ((!String.IsNullOrEmpty(logoAbsolutePath)) && System.IO.File.Exists(logoAbsolutePath))
                {
                    try
                    {
                        BitmapImage source = new BitmapImage();
                        source.BeginInit();
                        // OnLoad reads the whole image during EndInit, so the logo file is not
                        // held open after this method returns.
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.UriSource = new Uri(logoAbsolutePath);
                        source.EndInit();
                        CompanyLogo.Source = source;
                    }
                    catch (SystemException systemException)
                    {
                        Trace.WriteLine(systemException.Message);
                    }
                }                
                else
                {
                    //put no logo png 
                    logoAbsolutePath = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\NoLogo.png";
                    try
                    {
                        BitmapImage source = new BitmapImage();
                        source.BeginInit();
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.UriSource = new Uri(logoAbsolutePath);
                        source.EndInit();
                        CompanyLogo.Source = source;
                    }
                    catch (SystemException systemException)
                    {
                        Trace.WriteLine(systemException.Message);
                    }
                }
                // dataViewsPage is null when the constructor calls this, so the report rebuild is
                // skipped then.
                if (dataViewsPage != null && dataViewsPage.CurrentView() == Views.ReportView)
                {

                    dataViewsPage.CreateReport();

                }
            }
            else
            {
                // With display off, both the name and the logo are cleared.
                CompanyName.Text = null;
                CompanyLogo.Source = null;
            }
        }

        #endregion
        #region MMS2 View and Windows creation methods

        /// <summary>
        /// Central navigation switch. HomePage builds a fresh home page and disables document
        /// menus; the two data cases create or load a document in dataViewsPage; the two settings
        /// cases open modal dialogs. fileName is only used by the document cases.
        /// </summary>
        internal void DisplayViewsAndWindows(EventsId id, string fileName)
        {
            switch (id)
            {
                case EventsId.HomePage:
                    // A new home page each time, with its recent-documents list refreshed before
                    // it is shown.
                    homePage = new HomePage();
                    homePage.UpdateMruDocumentList();
                    homePage.Tag = this;
                    ContentFrame.Navigate(homePage);
                    // Document menus are off because the home page shows no document.
                    DisableMenuItems();
                    break;
                case EventsId.DataViewsPageCreateNewDocument:
                    // With no device connected, a new document always uses the fourteen-value grid
                    // and records that CSV type.
                    if (!App.IsDeviceConnected)
                    {
                        createNewGrid();
                        App.CsvFileType = "MMS2CsvFile";
                    }
                    else if(App.deviceNo == "8800" ||App.deviceNo == "9800")
                    {
                        // For devices 8800 and 9800 a named CSV of either type decides the grid;
                        // without one the fourteen-value grid is used.
                        if(App.fromCsvFile && App.CsvFileType == "MMS2CsvFile" && !string.IsNullOrWhiteSpace(fileName))
                        {
                            createNewGrid();
                        }
                        else if(App.fromCsvFile && App.CsvFileType == "H2CsvFile" && !string.IsNullOrWhiteSpace(fileName))
                        {
                            createNewGridH();
                        }
                        else
                        {
                            createNewGrid();
                        }
                    }
                    else if(App.deviceNo == "7750")
                    {
                        // Device 7750 defaults to the twelve-value grid unless a fourteen-value
                        // CSV is named.
                        if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile" && !string.IsNullOrWhiteSpace(fileName))
                        {
                            createNewGrid();
                        }
                        else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile" && !string.IsNullOrWhiteSpace(fileName))
                        {
                            createNewGridH();
                        }
                        else
                        {
                            createNewGridH();
                        }
                    }
                    else
                    {
                        // Any other device number behaves like 8800 and 9800.
                        if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile" && !string.IsNullOrWhiteSpace(fileName))
                        {
                            createNewGrid();
                        }
                        else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile" && !string.IsNullOrWhiteSpace(fileName))
                        {
                            createNewGridH();
                        }
                        else
                        {
                            createNewGrid();
                        }
                    }
                    App.IsNew = true;
                    dataViewsPage.Tag = this;
                    dataViewsPage.AddLocationList();
                    dataViewsPage.SetLocation(string.Empty);
                    dataViewsPage.SetTabIndex(Views.DataView);
                    changeColumnHeader("");//column header which are currently working for csv file  
                    // Row 0 exists because createNewGrid and createNewGridH each add exactly one
                    // empty row; the grid has to hold that row before this write.
                    dataViewsPage.dataGrid.Rows[0].Cells[1].Value = " "; //setting the data for new file
                    ContentFrame.Navigate(dataViewsPage);
                    EnableMenus();
                    break;
                case EventsId.DataViewsPageCreateOpenExistingDocument:
                    // On a failed load the previous page stays shown, yet the document menus are
                    // still enabled below.
                    if (openFile(fileName))
                    {
                        // The opened path is written to the settings file immediately.
                        Properties.Settings.Default.docName = fileName;
                        Properties.Settings.Default.Save();
                        dataViewsPage.Tag = this;
                        dataViewsPage.SetTabIndex(Views.DataView);
                      
                        App.IsNew = false;
                        dataViewsPage.UpdateLayout();
                        ContentFrame.Navigate(dataViewsPage);
                    }
                    
                    EnableMenus();
                    break;
                case EventsId.ApplicationSettingsWindow:
                    applicationWindow();
                    break;
                case EventsId.HardwareSettingsWindow:
                    displayHardwareSetupWindow();
                    break;
            }
            // Layout is forced after every case so the frame shows the new content at once.
            ContentFrame.UpdateLayout();
        }
        /// <summary>
        /// Replaces dataViewsPage with a fresh page bound to the fourteen-value collection and
        /// seeds it with one empty row: every reading is null and the last argument is an empty
        /// string.
        /// </summary>
        private void createNewGrid()
        {
            dataViewsPage = new DataViewsPage();
            dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollection;
            dataViewsPage.QuamerixDataCollection.Clear();

            for (int i = 0; i < 1; i++)
            {
                string[] datarow = new String[14];
                dataViewsPage.QuamerixDataCollection.Add(new QuamerixData(
                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    ""));

            }
        }
        /// <summary>
        /// Twelve-value counterpart of createNewGrid: a fresh page bound to the twelve-value
        /// collection with one empty row whose serial number is an empty string.
        /// </summary>
        private void createNewGridH()
        {
            dataViewsPage = new DataViewsPage();
            dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollectionH;
            dataViewsPage.QuamerixDataCollectionH.Clear();

            for (int i = 0; i < 1; i++)
            {
                string[] datarow = new string[12];
                dataViewsPage.QuamerixDataCollectionH.Add(new QuamerixDataH(                    
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    "")); //Serial number
            }
        }
        /// <summary>
        /// Save and Print are enabled together when a document is shown; CommandExecuted tests
        /// these flags before acting on the keyboard commands.
        /// </summary>
        internal void EnableMenus()
        {
            SaveMenu.IsEnabled = true;
            PrintMenu.IsEnabled = true;
        }
        internal void disableMenus()
        {
            SaveMenu.IsEnabled = false;
            PrintMenu.IsEnabled = false;
        }
        /// <summary>
        /// Computes enthalpy from relative humidity rh in percent and air temperature tair,
        /// returning it in the opposite unit system to the one named by metric. Metric input gives
        /// the Fahrenheit-based formula; imperial input is converted to Celsius and gives the
        /// Celsius-based formula. openFile calls it only when the file's units differ from the
        /// user's, so the result matches the user's setting.
        /// </summary>
        internal static double? CalculateEnthalpyAsPerUserSetting(double? rh, double? tair, bool metric)
        {
            double Enth = 0.0;
            // Null in either input gives null, so a row with a missing reading leaves that column
            // empty.
            if (rh == null || tair == null)
                return null;
            // rh is tested before tair, so when both carry error codes the rh code is returned.
            if (rh < (int)ERROR_VALUES.CALC_ERR_CHK)
                return rh;
            if (tair < (int)ERROR_VALUES.CALC_ERR_CHK)
                return tair;

            // Imperial temperatures are converted first because the vapour pressure expression
            // below works in Celsius.
            if (!metric)
            {
                tair = App.ConvertFahrenheitToCelsius((double)tair);
            }

            // Saturation vapour pressure in hectopascals from the Magnus form, scaled by rh / 100
            // to the actual vapour pressure.
            double pressure = (double)(6.112 * rh * Math.Exp((double)(17.62 * tair / (243.12 + tair))) / 100.0);
            // Mixing ratio in kilograms of water per kilogram of dry air, using a fixed total
            // pressure of 1013.25 hPa.
            double W = 0.622 * pressure / (1013.25 - pressure);
            if (!metric)
            {
                Enth = (double)(1.00545 * tair + (2500.827 + 1.85894 * tair) * W);
            }
            else
            {

                // The Celsius temperature is turned into Fahrenheit for the Fahrenheit-based
                // formula below.
                double Tair_in_F = (double)(tair * 9 / 5) + 32.0;
                Enth = 0.240148 * Tair_in_F + (1061 + 0.444 * Tair_in_F) * W;
            }

            // Example: rh 50 and tair 20 with metric true give a vapour pressure near 11.66 hPa
            // and W near 0.00724; tair becomes 68 F and the result is 0.240148 x 68 + (1061 +
            // 0.444 x 68) x 0.00724, about 24.23.
            return Math.Round(Enth, 2);
        }

        /// <summary>
        /// Loads a CSV document into dataViewsPage and returns true on success. The field count of
        /// the second line, the header row, picks the layout: 13 or fewer is the twelve-value
        /// layout, 14 or more the fourteen-value one. The first line carries the location, the
        /// header tells whether values are metric, and later lines are data rows that must have
        /// exactly 12 or 14 fields. Values are converted to the user's units as they are read; any
        /// failure shows a message and returns false, keeping rows already added.
        /// </summary>
        private bool openFile(string filename)
        {            
            try
            {
                // The whole file is read once only to count the header fields; a file with fewer
                // than two lines throws here and is reported as invalid data.
                string[] lines = System.IO.File.ReadAllLines(filename);
                // The two ranges cover every count, so exactly one layout is always chosen.
                int columns = lines[1].Split(',').Length;
                if (columns <= 13)
                {
                    // Opening either layout enables graphing of the loaded data.
                    GrpahCurrentResultsMenu.IsEnabled = true;
                    App.fromCsvFile = true;
                    App.CsvFileType = "H2CsvFile";
                    // The device object receives the collection the grid now shows, so a later
                    // device download fills what is on screen.
                    quamerixDevice.SetDatalistH(dataViewsPage.QuamerixDataCollectionH);
                    dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollectionH;
                    string[] datarow = QuamerixDataH.ColumnsHeadersH.Split(',');
                    dataViewsPage.QuamerixDataCollectionH.Clear();
                }
                if (columns >= 14)
                {
                    GrpahCurrentResultsMenu.IsEnabled = true;
                    App.CsvFileType = "MMS2CsvFile";
                    App.fromCsvFile = true;
                    quamerixDevice.SetDatalist(dataViewsPage.QuamerixDataCollection);
                    dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollection;
                    string[] datarow = QuamerixData.ColumnsHeaders.Split(',');
                    dataViewsPage.QuamerixDataCollection.Clear();
                }
                string deviceLocation = String.Empty;
                string deviceTimeStr = String.Empty;
                // Defaults to metric; the header line overrides it.
                bool metric = true;

                // The same column test as above chooses which reader runs.
                if (columns <= 13)
                {
                    // The file is read again as a stream, line by line, for the actual import.
                    using (System.IO.TextReader tr = new System.IO.StreamReader(filename))
                    {


                        // Counts file lines from 1; the first two are the location and header
                        // lines, everything after them is data.
                        int lineCount = 1;
                        // Peek returns -1 at the end of the stream, which ends the loop.
                        while (tr.Peek() >= 0)//H2 file
                        {
                            string line = tr.ReadLine();//H2 file
                            if (lineCount == 1)
                            {//H2 file
                                string[] attrib1 = line.Split(',');
                                // The location is the second field of the first line.
                                deviceLocation = attrib1[1].ToString();
                            }
                            else if (lineCount == 2)
                            {//H2 file
                                string[] attrib2 = line.Split(',');
                                if (attrib2.Length >= 2)
                                {
                                    if (string.IsNullOrEmpty(attrib2[5]))
                                    {
                                        App.MessageBox(Properties.Resources.DataIsNotValid);
                                        return false;
                                    }

                                    // The file counts as metric only when the fourth header field
                                    // is exactly Tair(DegC); any other text means imperial.
                                    if (!string.IsNullOrEmpty(attrib2[3]) && attrib2[3].Equals("Tair(DegC)"))
                                    {
                                        metric = true;
                                    }
                                    else
                                    {
                                        metric = false;
                                    }
                                    // Rewrites the grid headers for the twelve-value layout.
                                    changeCSVHdrH(attrib2[2]);
                                }
                            }
                            else
                            {
                                if (!(lineCount == 2))
                                {

                                    // The line is trimmed before splitting, so leading or trailing
                                    // spaces do not change the field count.
                                    string[] datarow = line.Trim().Split(',');//H2 columns 12
                                    DateTime? tstamp = null;
                                       
                                        // An empty date field leaves the timestamp null.
                                        if (!string.IsNullOrWhiteSpace(datarow[1]))
                                        {
                                            // The timestamp is printed with a format without
                                            // seconds and parsed back, which drops the seconds;
                                            // the Celsius setting picks the metric format.
                                            // Example: 10:15:42 becomes 10:15:00.
                                            tstamp = App.GetDateFromFile(datarow[1], metric);
                                            DateTime tstampdatetime = tstamp.Value;
                                        if (Properties.Settings.Default.TemperatureInCelsius)
                                            {
                                                deviceTimeStr = tstampdatetime.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                                                tstamp = DateTime.ParseExact(deviceTimeStr, Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric, System.Globalization.CultureInfo.CurrentCulture);
                                            }
                                            else
                                            {
                                                deviceTimeStr = tstampdatetime.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                                                tstamp = DateTime.ParseExact(deviceTimeStr, Properties.Resources.DateTimeCustomFormatWithoutSeconds, System.Globalization.CultureInfo.CurrentCulture);
                                            }
                                        }

                                    // A row with any field count other than 12 stops the import.
                                    if (datarow.Length == 12)
                                    {
                                        // The row is copied into a separate array before parsing;
                                        // later steps, including the enthalpy recalculation, read
                                        // the original text from this copy.
                                        string[] tmpdatarow = new String[datarow.Length];
                                        Array.Copy(datarow, 0, tmpdatarow, 0, tmpdatarow.Length);
                                        double?[] tmpdataInDouble = new double?[tmpdatarow.Length];
                                        string serialNumber = null;
                                        for (int i = 0; i < tmpdatarow.Length; i++)
                                        {
                                            // Field 1 is the timestamp handled above and field 11
                                            // the serial number kept as text; every other field,
                                            // including field 0, becomes a number.
                                            if (i == 1)//date and time column
                                                continue;
                                            if (i == 11) //serial number
                                            {
                                                serialNumber = tmpdatarow[i];
                                                continue;
                                            }
                                                
                                            double? val;
                                            // Either invalid-data marker is stored as -32768;
                                            // empty fields become null, and anything else is
                                            // parsed with en-US rules, so a dot is the decimal
                                            // separator whatever the PC's culture.
                                            if (tmpdatarow[i].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                || tmpdatarow[i].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                            {
                                                val = -32768.0;
                                            }
                                            else
                                            {
                                                val = !string.IsNullOrEmpty(tmpdatarow[i]) ? Convert.ToDouble(tmpdatarow[i], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                            }
                                            if (val != null)
                                            {
                                                // Values below the error threshold are stored
                                                // unchanged, so error codes pass through unit
                                                // conversion untouched.
                                                if (val < (int)ERROR_VALUES.CALC_ERR_CHK)
                                                {
                                                    tmpdataInDouble[i] = val;
                                                }
                                                else if (metric)
                                                {
                                                    //File values are metric; convert them only if the user setting is imperial
                                                    if (!Properties.Settings.Default.TemperatureInCelsius)
                                                    {
                                                        // Column roles in this layout: 3 to 6 are
                                                        // temperatures, 7 enthalpy, 8 absolute humidity, 9
                                                        // vapour pressure and 10 a temperature difference.
                                                        switch (i)
                                                        {
                                                            case 3:
                                                            case 4:
                                                            case 5:
                                                            case 6:
                                                                val = App.ConvertCelsiusToFahrenheit((double)val);
                                                                val = Math.Round((double)val, 2);
                                                                break;
                                                            case 7:
                                                                // Enthalpy is recomputed from the raw text of field
                                                                // 2 as the humidity argument and field 3 as the
                                                                // temperature argument, both in the file's own
                                                                // units, not from values converted earlier.
                                                                double? tairc = new Double?(0);
                                                                double? tdegrees = new Double?(0);
                                                                if (tmpdatarow[2].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[2].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tairc = -32768.0;
                                                                }
                                                                else
                                                                {
                                                                    tairc = !string.IsNullOrEmpty(tmpdatarow[2]) ? Convert.ToDouble(tmpdatarow[2], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                if (tmpdatarow[3].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[3].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tdegrees = -32768.0;
                                                                }
                                                                else
                                                                {
                                                                    tdegrees = !string.IsNullOrEmpty(tmpdatarow[3]) ? Convert.ToDouble(tmpdatarow[3], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                // The recalculation happens only when the file's own
                                                                // enthalpy field holds something other than the
                                                                // invalid marker; otherwise the parsed value stays.
                                                                if ((tmpdatarow[i] != null) && (tmpdatarow[i] != Properties.Resources.InvalidDataRepresentation.Trim()) && (tmpdatarow[i] != ""))
                                                                {
                                                                    double? enthalpy = CalculateEnthalpyAsPerUserSetting(tairc, tdegrees, metric);
                                                                    val = Math.Round((double)enthalpy, 2);
                                                                }
                                                                break;
                                                            case 8:
                                                                // Absolute humidity is multiplied by 7 when going
                                                                // from metric to imperial; the reverse branch
                                                                // divides by 7.
                                                                double? AbsHumidityGm_m3 = val * 7.00;
                                                                val = Math.Round((double)AbsHumidityGm_m3, 2);
                                                                break;
                                                            case 9:
                                                                // Vapour pressure conversion is left to the data
                                                                // page.
                                                                val = dataViewsPage.ConvertVapourPressureUnits(val);
                                                                break;
                                                            case 10:
                                                                // The difference uses values already converted
                                                                // earlier in this row, since indexes 4 to 6 come
                                                                // before 10: field 5 minus field 4 is preferred, and
                                                                // field 6 minus field 4 is used when field 5 is
                                                                // null. Example: converted values 50 and 59 give 9.
                                                                if (tmpdataInDouble[4] != null && tmpdataInDouble[5] != null)
                                                                {
                                                                    val = tmpdataInDouble[5] - tmpdataInDouble[4];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                else if (tmpdataInDouble[4] != null && tmpdataInDouble[6] != null)
                                                                {
                                                                    val = tmpdataInDouble[6] - tmpdataInDouble[4];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                break;
                                                        }
                                                    }
                                                    // When the file's units match the user's, the switch
                                                    // is skipped and the parsed value is stored as it
                                                    // is.
                                                    tmpdataInDouble[i] = val;
                                                }
                                                else if (!(metric))
                                                {
                                                    //File values are imperial; convert them only if the user setting is metric
                                                    if (Properties.Settings.Default.TemperatureInCelsius)
                                                    {
                                                        // Same column roles as the metric branch, converted
                                                        // in the other direction.
                                                        switch (i)
                                                        {
                                                            case 3:
                                                            case 4:
                                                            case 5:
                                                            case 6:
                                                                val = App.ConvertFahrenheitToCelsius((double)val);
                                                                val = Math.Round((double)val, 2);
                                                                break;
                                                            case 7:
                                                                double? tairf = new Double?(0);
                                                                double? tdegreesf = new Double?(0);
                                                                if (tmpdatarow[2].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[2].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tairf = -32768.0;
                                                                }
                                                                else
                                                                {
                                                                    tairf = !string.IsNullOrEmpty(tmpdatarow[2]) ? Convert.ToDouble(tmpdatarow[2], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                if (tmpdatarow[3].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[3].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tdegreesf = -32768.0;
                                                                }
                                                                else
                                                                {
                                                                    tdegreesf = !string.IsNullOrEmpty(tmpdatarow[3]) ? Convert.ToDouble(tmpdatarow[3], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                if ((tmpdatarow[i] != null) && (tmpdatarow[i] != Properties.Resources.InvalidDataRepresentation.Trim()) && (tmpdatarow[i] != ""))
                                                                {
                                                                    double? hexEnthalpy = CalculateEnthalpyAsPerUserSetting(tairf, tdegreesf, metric);
                                                                    val = Math.Round((double)hexEnthalpy, 2);
                                                                }
                                                                break;
                                                            case 8:
                                                                // Dividing by 7 reverses the multiplication used for
                                                                // metric files.
                                                                double? AbsHumidityGrams_Per_pound = val / 7.0;
                                                                double x = (double)AbsHumidityGrams_Per_pound;
                                                                val = x;
                                                                val = Math.Round((double)val, 2);
                                                                break;
                                                            case 9:
                                                                val = dataViewsPage.ConvertVapourPressureUnits(val);
                                                                break;
                                                            case 10:
                                                                if (tmpdataInDouble[4] != null && tmpdataInDouble[5] != null)
                                                                {
                                                                    val = tmpdataInDouble[5] - tmpdataInDouble[4];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                else if (tmpdataInDouble[4] != null && tmpdataInDouble[6] != null)
                                                                {
                                                                    val = tmpdataInDouble[6] - tmpdataInDouble[4];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                break;
                                                        }

                                                    }
                                                    tmpdataInDouble[i] = val;
                                                }

                                            }
                                            else
                                            {
                                                // Empty fields become null in the row.
                                                tmpdataInDouble[i] = null;
                                            }
                                        }
                                        ExtensionMethods.Refresh(dataViewsPage);
                                        // The row is built from the timestamp, the serial text and
                                        // the twelve parsed values; slots 1 and 11 of the value
                                        // array stay null.
                                        dataViewsPage.QuamerixDataCollectionH.Add(new QuamerixDataH(
                                                 tstamp,
                                                 serialNumber,
                                                 tmpdataInDouble
                                                 ));
                                    }
                                    else
                                    {
                                        // A data row with the wrong field count stops the import;
                                        // rows added before it stay in the collection.
                                        App.MessageBox(Properties.Resources.DataIsNotValid);
                                        return false;
                                    }
                                }
                                
                            }
                            lineCount++;
                        }
                        tr.Close();
                    }
                    // After a full read the file is recorded as a recent document, the location
                    // list is rebuilt and set to the file's location, settings are saved, and the
                    // hardware window is told the data is saved.
                    App.SaveDocumentDetails(filename);
                    homePage.UpdateMruDocumentList();
                    dataViewsPage.AddLocationList();
                    dataViewsPage.SetLocation(deviceLocation);
                    Properties.Settings.Default.Save();
                    if (hardwareSettingsWindow != null)
                    {
                        hardwareSettingsWindow.SetSavedStatus();
                    }
                }          
                else if (columns >= 14)//MMS2 file
                {
                    // Same flow as the twelve-value reader for the fourteen-value layout: the air
                    // temperature header is the sixth field, rows need 14 fields, and the serial
                    // number is field 13.
                    using (System.IO.TextReader tr = new System.IO.StreamReader(filename))
                    {
                        int lineCount = 1;
                        while (tr.Peek() >= 0)//MMS2 and Hygoplus file
                        {
                            string line = tr.ReadLine();//MMS2 and Hygoplus file
                            if (lineCount == 1)
                            {//MMS2 and Hygoplus file
                                string[] attrib1 = line.Split(',');
                                deviceLocation = attrib1[1].ToString();
                            }
                            else if (lineCount == 2)
                            {//MMS2 and Hygoplus file
                                string[] attrib2 = line.Split(',');
                                if (attrib2.Length >= 2)
                                {
                                    if (string.IsNullOrEmpty(attrib2[5]))
                                    {
                                        App.MessageBox(Properties.Resources.DataIsNotValid);
                                        return false;
                                    }
                                    // Metric only when the sixth header field is exactly
                                    // Tair(DegC).
                                    if (!string.IsNullOrEmpty(attrib2[5]) && attrib2[5].Equals("Tair(DegC)"))
                                    {
                                        metric = true;
                                    }
                                    else
                                    {
                                        metric = false;
                                    }
                                    // Rewrites the grid headers for the fourteen-value layout.
                                    changeCSVHdr(attrib2[2]);
                                }
                            }
                            else
                            {
                                if (!(lineCount == 2))
                                {

                                    string[] datarow = line.Trim().Split(','); //mms2 columns 14
                                    DateTime? tstamp = null;
                                        if (!string.IsNullOrWhiteSpace(datarow[1]))
                                        {
                                            tstamp = App.GetDateFromFile(datarow[1], metric);
                                            DateTime tstampdatetime = tstamp.Value;
                                        if (Properties.Settings.Default.TemperatureInCelsius)
                                            {
                                                deviceTimeStr = tstampdatetime.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                                                tstamp = DateTime.ParseExact(deviceTimeStr, Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric, System.Globalization.CultureInfo.CurrentCulture);
                                            }
                                            else
                                            {
                                                deviceTimeStr = tstampdatetime.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                                                tstamp = DateTime.ParseExact(deviceTimeStr, Properties.Resources.DateTimeCustomFormatWithoutSeconds, System.Globalization.CultureInfo.CurrentCulture);
                                            }
                                        }
                                        // A row must have exactly 14 fields; any other count stops
                                        // the import.
                                        if (datarow.Length == 14)
                                    {
                                        string[] tmpdatarow = new String[datarow.Length];
                                        Array.Copy(datarow, 0, tmpdatarow, 0, tmpdatarow.Length);
                                        double?[] tmpdataInDouble = new double?[tmpdatarow.Length];
                                        string deviceSerialno = null;
                                        for (int i = 0; i < tmpdatarow.Length; i++)
                                        {
                                            if (i == 1)//date and time column
                                                continue;
                                            // Field 13 is the serial number, kept as text.
                                            if (i == 13)
                                            {
                                                deviceSerialno = tmpdatarow[i]; // serial number
                                                continue;
                                            }
                                                                  
                                            double? val;
                                            if (tmpdatarow[i].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                || tmpdatarow[i].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                            {
                                                val = -32768.0;
                                            }
                                            else
                                            {
                                                val = !string.IsNullOrEmpty(tmpdatarow[i]) ? Convert.ToDouble(tmpdatarow[i], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                            }
                                            if (val != null)
                                            {
                                                // Error codes below the threshold pass through
                                                // unchanged.
                                                if (val < (int)ERROR_VALUES.CALC_ERR_CHK)
                                                {
                                                    tmpdataInDouble[i] = val;
                                                }
                                                else if (metric)
                                                {
                                                    //File values are metric; convert them only if the user setting is imperial

                                                    if (!Properties.Settings.Default.TemperatureInCelsius)
                                                    {
                                                        // Column roles in this layout: 5 to 8 are
                                                        // temperatures, 9 enthalpy, 10 absolute humidity, 11
                                                        // vapour pressure and 12 a temperature difference;
                                                        // fields 2 to 4 are stored without conversion.
                                                        switch (i)
                                                        {
                                                            case 5:
                                                            case 6:
                                                            case 7:
                                                            case 8:
                                                                val = App.ConvertCelsiusToFahrenheit((double)val);
                                                                val = Math.Round((double)val, 2);
                                                                break;
                                                            case 9:
                                                                // Enthalpy is recomputed from the raw text of field
                                                                // 4 as the humidity argument and field 5 as the
                                                                // temperature argument, in the file's units.
                                                                double? tairc = new Double?(0);
                                                                double? tdegrees = new Double?(0);
                                                                if (tmpdatarow[4].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[4].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tairc = -32768.0;
                                                                }
                                                                else
                                                                {
                                                                    tairc = !string.IsNullOrEmpty(tmpdatarow[4]) ? Convert.ToDouble(tmpdatarow[4], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                if (tmpdatarow[5].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[5].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tdegrees = -32768.0;

                                                                }
                                                                else
                                                                {
                                                                    tdegrees = !string.IsNullOrEmpty(tmpdatarow[5]) ? Convert.ToDouble(tmpdatarow[5], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                if ((tmpdatarow[i] != null) && (tmpdatarow[i] != Properties.Resources.InvalidDataRepresentation.Trim()) && (tmpdatarow[i] != ""))
                                                                {
                                                                    double? enthalpy = CalculateEnthalpyAsPerUserSetting(tairc, tdegrees, metric);
                                                                    val = Math.Round((double)enthalpy, 2);

                                                                }
                                                                break;
                                                            case 10:
                                                                // Multiplied by 7 for imperial display.
                                                                double? AbsHumidityGm_m3 = val * 7.00;
                                                                val = Math.Round((double)AbsHumidityGm_m3, 2);
                                                                break;
                                                            case 11:
                                                                val = dataViewsPage.ConvertVapourPressureUnits(val);
                                                                break;
                                                            case 12:
                                                                // Fields 6 to 8 are already converted when index 12
                                                                // is reached, so the difference is in the user's
                                                                // unit: field 7 minus field 6 is preferred, and
                                                                // field 8 minus field 6 is used when field 7 is
                                                                // null.
                                                                if (tmpdataInDouble[6] != null && tmpdataInDouble[7] != null)
                                                                {
                                                                    val = tmpdataInDouble[7] - tmpdataInDouble[6];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                else if (tmpdataInDouble[6] != null && tmpdataInDouble[8] != null)
                                                                {
                                                                    val = tmpdataInDouble[8] - tmpdataInDouble[6];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                break;
                                                        }
                                                    }
                                                    // Stores the converted value, or the parsed one when
                                                    // the units already match.
                                                    tmpdataInDouble[i] = val;
                                                }
                                                else if (!(metric))
                                                { 
                                                    //File values are imperial; convert them only if the user setting is metric

                                                    if (Properties.Settings.Default.TemperatureInCelsius)
                                                    {
                                                        // Same roles as the metric branch above, converted
                                                        // from imperial to metric.
                                                        switch (i)
                                                        {
                                                            case 5:
                                                            case 6:
                                                            case 7:
                                                            case 8:
                                                                val = App.ConvertFahrenheitToCelsius((double)val);
                                                                val = Math.Round((double)val, 2);
                                                                break;
                                                            case 9:
                                                                double? tairf = new Double?(0);
                                                                double? tdegreesf = new Double?(0);
                                                                if (tmpdatarow[4].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[4].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tairf = -32768.0;
                                                                }
                                                                else
                                                                {
                                                                    tairf = !string.IsNullOrEmpty(tmpdatarow[4]) ? Convert.ToDouble(tmpdatarow[4], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                if (tmpdatarow[5].Trim() == Properties.Resources.InvalidDataRepresentation.Trim() //INVALID test string
                                                                    || tmpdatarow[5].Trim() == Properties.Resources.InvalidRelDataRepresentation.Trim())
                                                                {
                                                                    tdegreesf = -32768.0;

                                                                }
                                                                else
                                                                {
                                                                    tdegreesf = !string.IsNullOrEmpty(tmpdatarow[5]) ? Convert.ToDouble(tmpdatarow[5], new System.Globalization.CultureInfo("en-US")) : (double?)null;
                                                                }
                                                                if ((tmpdatarow[i] != null) && (tmpdatarow[i] != Properties.Resources.InvalidDataRepresentation.Trim()) && (tmpdatarow[i] != ""))
                                                                {
                                                                    double? enthalpy = CalculateEnthalpyAsPerUserSetting(tairf, tdegreesf, metric);
                                                                    val = Math.Round((double)enthalpy, 2);

                                                                }
                                                                break;
                                                            case 10:
                                                                // Divided by 7 for metric display.
                                                                double? AbsHumidityGm_m3 = val / 7.00;
                                                                double x = (double)AbsHumidityGm_m3;
                                                                val = (double)x;
                                                                val = Math.Round((double)val, 2);
                                                                break;
                                                            case 11:
                                                                val = dataViewsPage.ConvertVapourPressureUnits(val);
                                                                break;
                                                            case 12:
                                                                if (tmpdataInDouble[6] != null && tmpdataInDouble[7] != null)
                                                                {
                                                                    val = tmpdataInDouble[7] - tmpdataInDouble[6];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                else if (tmpdataInDouble[6] != null && tmpdataInDouble[8] != null)
                                                                {
                                                                    val = tmpdataInDouble[8] - tmpdataInDouble[6];
                                                                    val = Math.Round((double)val, 2);
                                                                }
                                                                break;
                                                        }
                                                    }
                                                    tmpdataInDouble[i] = val;
                                                }

                                            }
                                            else
                                            {
                                                tmpdataInDouble[i] = null;
                                            }
                                        }
                                        ExtensionMethods.Refresh(dataViewsPage);
                                        // The row keeps the timestamp, the serial text and the 14
                                        // parsed values; slots 1 and 13 of the value array stay
                                        // null.
                                        dataViewsPage.QuamerixDataCollection.Add(new QuamerixData(tstamp,
                                                deviceSerialno,
                                                tmpdataInDouble
                                                ));
                                    }
                                    else
                                    {
                                        App.MessageBox(Properties.Resources.DataIsNotValid);
                                        return false;
                                    }
                                }
                            }
                            lineCount++;
                        }
                        tr.Close();
                    }
                    // Same closing steps as the twelve-value reader: recent document, location
                    // list, settings save and saved status.
                    App.SaveDocumentDetails(filename);
                    homePage.UpdateMruDocumentList();
                    dataViewsPage.AddLocationList();
                    dataViewsPage.SetLocation(deviceLocation);
                    Properties.Settings.Default.Save();
                    if (hardwareSettingsWindow != null)
                    {
                        hardwareSettingsWindow.SetSavedStatus();
                    }
                }
                // Also reached when a file ends right after its header line, leaving an empty
                // collection.
                return true;
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // A missing file gets its own message; every other SystemException, including
                // parse errors and short rows, is reported as invalid data.
                MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                Trace.WriteLine(ex.Message);
                return false;
            }
            catch (SystemException systemException)
            {
                App.MessageBox(Properties.Resources.DataIsNotValid);
                Trace.WriteLine(systemException.Message);
                return false;
            }
        }
        /// <summary>
        /// Sets grid headers for the connected device's layout and the user's units. With no device
        /// and the fourteen-value collection shown, it hands over to changeCSVHdr. Devices 8800 and
        /// 9800 get fourteen-column headers, 7750 twelve-column headers, and any other number only
        /// the header-list rebuild and settings reset at the end. dewPointColumnHeader is only
        /// passed on in the no-device case.
        /// </summary>
        public void changeColumnHeader(string dewPointColumnHeader)
        {
            string[] columnHeaders = QuamerixData.ColumnsHeaders.Split(',');
            string[] columnHeadersH = QuamerixDataH.ColumnsHeadersH.Split(',');

            // Copies the global device number into this window's field before the checks below.
            deviceserialNO = App.deviceNo;
            // With no device and the fourteen-value grid shown, the CSV header routine does the
            // work and the rest is skipped.
            if (!App.IsDeviceConnected && dataViewsPage.dataGrid.DataSource == dataViewsPage.QuamerixDataCollection)
            {
                changeCSVHdr(dewPointColumnHeader);
                return;
            }
            if (deviceserialNO == "8800" || deviceserialNO == "9800")
            {
                // Column 2 takes its caption from the stored header list; column 3 keeps the
                // caption it already has.
                dataViewsPage.dataGrid.ColumnHeadersHeight = 65;
                dataViewsPage.dataGrid.Columns[0].HeaderText = Properties.Resources.JobNumberDataViewHeading;//Job no
                dataViewsPage.dataGrid.Columns[1].HeaderText = Properties.Resources.DateTimeHeading;//Date & Time
                dataViewsPage.dataGrid.Columns[2].HeaderText = columnHeaders[2].ToString();//RH
                dataViewsPage.dataGrid.Columns[4].HeaderText = Properties.Resources.HeadingRH;//RH
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TaiDegCDataViewHeading;//Ta
                    dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TdewDegCDataViewHeading;//Tdew/W.B
                    dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.TsIRDegCDataViewHeading;//TsIR
                    dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.TsDegCDataViewHeading;//Ts
                    dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.EnthalpykiloJouleskgDataViewHeading;//Enthalpy
                    dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.ABSHumidityGramsPerkgDataViewHeading;//Abs Humidity
                    dataViewsPage.dataGrid.Columns[11].HeaderText = Properties.Resources.VapourPressureKiloPascalsDataViewHeading;//Vapour Pressure
                    dataViewsPage.dataGrid.Columns[12].HeaderText = Properties.Resources.TDiffDegCDataViewHeading;//TDiff
                }
                else//ImperialUnits
                {
                    dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TaiDegFDataViewHeading;//Ta
                    dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TdewDegFDataViewHeading;//Tdew/W.B
                    dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.TsIRDegFDataViewHeading;//TsIR
                    dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.TsDegFDataViewHeading;//Ts
                    dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.EnthalpyBtuPerPoundDataViewDataView;//Enthalpy
                    dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.ABSHumidityGramsPerPoundDataView;//Abs Humidity
                    dataViewsPage.dataGrid.Columns[11].HeaderText = Properties.Resources.VapourPressureInInchesOfMercuryDataView;//Vapour Pressure
                    dataViewsPage.dataGrid.Columns[12].HeaderText = Properties.Resources.TDiffDegFDataViewHeading;//TDiff
                }
                // Columns 10 to 12 are sized from column 13 before column 13 itself is widened, so
                // the order of these lines sets the final widths. Example: column 13 at 100 gives
                // 105 for columns 10 to 12 and 110 for column 13; each further call adds another
                // 10 to column 13.
                dataViewsPage.dataGrid.Columns[10].Width = dataViewsPage.dataGrid.Columns[13].Width + 5;
                dataViewsPage.dataGrid.Columns[11].Width = dataViewsPage.dataGrid.Columns[13].Width + 5;
                dataViewsPage.dataGrid.Columns[12].Width = dataViewsPage.dataGrid.Columns[13].Width + 5;
                dataViewsPage.dataGrid.Columns[13].Width = dataViewsPage.dataGrid.Columns[13].Width + 10;
                dataViewsPage.dataGrid.Columns[13].HeaderText = Properties.Resources.SerialNumber;//Device serial number
                // The columns named Rel and Wme move to display positions 2 and 3 without changing
                // their data index.
                dataViewsPage.dataGrid.Columns["Rel"].DisplayIndex = 2;
                dataViewsPage.dataGrid.Columns["Wme"].DisplayIndex = 3;
            }
            // Twelve-column layout: humidity in column 2, temperatures and derived values in 3 to
            // 10.
            if (deviceserialNO == "7750")
            {
                dataViewsPage.dataGrid.ColumnHeadersHeight = 65;
                dataViewsPage.dataGrid.Columns[0].HeaderText = Properties.Resources.JobNumberDataViewHeading;//Job no
                dataViewsPage.dataGrid.Columns[1].HeaderText = Properties.Resources.DateTimeHeading;//Date & Time
                dataViewsPage.dataGrid.Columns[2].HeaderText = Properties.Resources.HeadingRH;//RH
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    dataViewsPage.dataGrid.Columns[3].HeaderText = Properties.Resources.TaiDegCDataViewHeading;//Ta
                    dataViewsPage.dataGrid.Columns[4].HeaderText = Properties.Resources.TdewDegCDataViewHeading;//Tdew/W.B
                    dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TsIRDegCDataViewHeading;//TsIR
                    dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TsDegCDataViewHeading;//Ts
                    dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.EnthalpykiloJouleskgDataViewHeading;//Enthalpy
                    dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.ABSHumidityGramsPerkgDataViewHeading;//Abs Humidity
                    dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.VapourPressureKiloPascalsDataViewHeading;//Vapour Pressure
                    dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.TDiffDegCDataViewHeading;//TDiff
                }
                else//ImperialUnits
                {
                    dataViewsPage.dataGrid.Columns[3].HeaderText = Properties.Resources.TaiDegFDataViewHeading;//Ta
                    dataViewsPage.dataGrid.Columns[4].HeaderText = Properties.Resources.TdewDegFDataViewHeading;//Tdew/W.B
                    dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TsIRDegFDataViewHeading;//TsIR
                    dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TsDegFDataViewHeading;//Ts
                    dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.EnthalpyBtuPerPoundDataViewDataView;//Enthalpy
                    dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.ABSHumidityGramsPerPoundDataView;//Abs Humidity
                    dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.VapourPressureInInchesOfMercuryDataView;//Vapour Pressure
                    dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.TDiffDegFDataViewHeading;//TDiff
                }
                // In this layout the serial number is column 11.
                dataViewsPage.dataGrid.Columns[11].HeaderText = Properties.Resources.SerialNumber;//Device serial number
            }

              

            string columnHeadersText = string.Empty;
            foreach (string item in columnHeaders)
                // The name after the trailing comma is empty; skipping it keeps one trailing comma.
                if (item.Length > 0)
                    columnHeadersText = columnHeadersText + item + ",";

            // The header list is written back and HumidityCalcationValue reset to 0 for every
            // device number, and the settings are saved at once.
            QuamerixData.ColumnsHeaders = columnHeadersText;
            Properties.Settings.Default.HumidityCalcationValue = 0;
            Properties.Settings.Default.Save();             
        }

        /// <summary>
        /// Runs a firmware update in two stages. If App.fwUpdate is set, it picks a prompt by
        /// comparing the connected firmware's catalogue entry with latesthxfinfo. It then goes on
        /// if App.flagStatus or a Yes allows it: sends the device password, downloads the file
        /// named by latesthxfinfo into a folder chosen by device number, switches the device into
        /// upgrade mode and starts the matching loader with the file path. The finally block
        /// restores cursors, hides the progress popup and clears App.fwUpdateninprogress.
        /// </summary>
        internal async void UpgradeDeviceFirmware()
        {
            // As an async void method, callers continue once the first await is reached and cannot
            // observe its completion or exceptions.
            try
            {
                // Records whether any prompt was shown, so the fallback comparison at the end of
                // the prompt stage runs only when none was.
                bool fwupdpopupuptionchosen = false;

                // Filled in only when the device enters upgrade mode.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                ShowWaitCursor(true);
                CustomMessageBox yesNoMessageBox = new CustomMessageBox();
                CustomMessageBox fwIsLatest = new CustomMessageBox();
                CustomMessageBox fwNotLatest = new CustomMessageBox();

                if (App.fwUpdate)
                {
                    //Show the Message saying HIGHER VERSION HEX file is available :New version of fw is available 
                    //or trying to updgrade a non latest fw 
                    if (App.IsDeviceConnected)
                    {
                        // Copied before any prompt so it matches latesthxfinfo at this moment.
                        App.NewFirmwareComment = latesthxfinfo.vercomment;

                        // Set when the selected entry is not the latest, which suppresses the
                        // prompts based on the device's own firmware.
                        bool ispickedoldversionfw = false;
                        if ((latesthxfinfo.isfoundhexfile))
                        {
                            // A found entry not flagged latest means an older version was chosen,
                            // so the user is asked to confirm installing it.
                            if (!latesthxfinfo.IslatestVer)
                            {
                                fwNotLatest.MessageTitle.Content = Properties.Resources.MessageCaption;
                                fwNotLatest.textBlock1.Text = "This selected version is not latest firmware" + "\n" + Properties.Resources.FRMDownLoad;
                                fwNotLatest.Yes.Content = Properties.Resources.Yes;
                                fwNotLatest.No.Content = Properties.Resources.No;
                                fwNotLatest.Yes.Visibility = Visibility.Visible;
                                fwNotLatest.No.Visibility = Visibility.Visible;
                                fwNotLatest.OK.Visibility = Visibility.Hidden;
                                Uri iconUri = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                                fwNotLatest.image.Source = new BitmapImage(iconUri);
                                ispickedoldversionfw = true;
                                // ShowDialog blocks until the user answers; the answer is read
                                // later through isYesPressed.
                                fwNotLatest.ShowDialog();
                                fwupdpopupuptionchosen = true;
                            }
                        }
                        if ((!ispickedoldversionfw) && connecteddevchxfinfo.isfoundhexfile)
                        {
                            // When the device already runs the catalogue's latest version, the
                            // user is asked whether to download it again.
                            if (connecteddevchxfinfo.IslatestVer)
                            {
                                fwIsLatest.MessageTitle.Content = Properties.Resources.MessageCaption;
                                fwIsLatest.textBlock1.Text = Properties.Resources.DeviceFirmwareIsUptodate + "\n" + Properties.Resources.FRMDownLoad;
                                fwIsLatest.Yes.Content = Properties.Resources.Yes;
                                fwIsLatest.No.Content = Properties.Resources.No;
                                fwIsLatest.Yes.Visibility = Visibility.Visible;
                                fwIsLatest.No.Visibility = Visibility.Visible;
                                fwIsLatest.OK.Visibility = Visibility.Hidden;
                                Uri iconUri = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                                fwIsLatest.image.Source = new BitmapImage(iconUri);
                                fwIsLatest.ShowDialog();
                                fwupdpopupuptionchosen = true;
                            }
                            else 
                            {
                                // Versions are compared as floats, and text that fails to parse
                                // counts as 0. Example: device 1.20 against catalogue 1.30
                                // compares 1.2 with 1.3, so the new-firmware window is shown; a
                                // device at 1.40 shows nothing.
                                float condevvernuminfloat = 0;
                                float latesthxfinfovernuminfloat = 0;
                                bool validvernum1 = false;
                                bool validvernum2 = false;
                                validvernum1 = float.TryParse(connecteddevchxfinfo.vernum, out condevvernuminfloat);
                                validvernum2 = float.TryParse(latesthxfinfo.vernum, out latesthxfinfovernuminfloat);
                                // Nothing is shown when the device's firmware is newer than the
                                // catalogue's latest.
                                if (condevvernuminfloat > latesthxfinfovernuminfloat)
                                { }
                                else 
                                {
                                    MessageBoxWindow messageBoxWindow = new MessageBoxWindow("Firmware", latesthxfinfo.vernum);
                                    messageBoxWindow.ShowDialog();
                                    fwupdpopupuptionchosen = true;
                                }
                            }
                        }
                        // A null vernum means no catalogue entry was read for the device's
                        // firmware; the version is then taken straight from App.VersionNumber, and
                        // a newer device firmware gets its own window instead of the update offer.
                        if ((connecteddevchxfinfo.vernum == null))
                        {
                            if (!fwupdpopupuptionchosen)
                            {
                                bool calloldmsgbox = true;
                                string connecteddevvernumb = string.Empty;
                                if (App.IsDeviceConnected)
                                {
                                    // The version comes from the raw version text because the
                                    // catalogue had no entry for it.
                                    connecteddevvernumb = GetConnectedDeviceFWVerNum(App.VersionNumber);
                                    float condevvernuminfloat = 0;
                                    bool covdevvernumres = float.TryParse(connecteddevvernumb, out condevvernuminfloat);
                                    float latesthxfinfovernuminfloat = 0;
                                    bool latesthxfinfovernumres = float.TryParse(latesthxfinfo.vernum, out latesthxfinfovernuminfloat);
                                    // Non-short-circuit &: both parses have already run, and the
                                    // comparison happens only when both succeeded.
                                    if (covdevvernumres & latesthxfinfovernumres)
                                    {
                                        if (condevvernuminfloat > latesthxfinfovernuminfloat)
                                        {
                                            calloldmsgbox = false;
                                            MessageBoxWindow fwDevGTLatestMessageBoxWindow =
                                                new MessageBoxWindow("DeviceFirmwareGTLatest", latesthxfinfo.vernum);
                                            fwDevGTLatestMessageBoxWindow.ShowDialog();
                                        }
                                    }
                                }
                                // Without a usable comparison, the new-firmware window is shown.
                                if (calloldmsgbox)
                                {
                                    MessageBoxWindow messageBoxWindow = new MessageBoxWindow("Firmware", latesthxfinfo.vernum);
                                    messageBoxWindow.ShowDialog();
                                }
                            }
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.NoCommunicationWithDevice, Properties.Resources.MessageCaption,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    // Cleared once the prompt stage is done, so the prompts appear once per
                    // request.
                    App.fwUpdate = false;


                }
                // By De Morgan this reads: go on if yesNoMessageBox.isYesPressed or App.flagStatus
                // is set, or Yes was pressed on either confirmation prompt.
                if (!( (!yesNoMessageBox.isYesPressed)
                        && (!App.flagStatus)) 
                        || fwNotLatest.isYesPressed || fwIsLatest.isYesPressed)
                {

                    // The wait cursor override is set through the UI dispatcher and removed in
                    // finally.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    }));
                    // Both flags are reset so a later call starts without pending consent.
                    yesNoMessageBox.isYesPressed = false;
                    App.flagStatus = false;

                    // Only an accepted password leads to the download; a rejection goes to
                    // SerialCommStatus, which reports the serial status.
                    if (quamerixDevice.AcceptPassword(Encoding.ASCII.GetBytes(devicePassword)))
                    {
                        try
                        {
                            WebClient webClient = new WebClient();
                            string fileloc2 = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).ToString();
                            string fileloc = string.Empty;
                            String hexfilepath = string.Empty;
                            // URILocation is only an initial value; each device branch replaces
                            // uriloc with the entry's folder and file name joined by a slash.
                            var uriloc = URILocation;
                            // Each device number has its own local folder beside the executable.
                            if (App.deviceNo == "7750")
                            {
                                hexfilepath = fileloc2 + @"\" + "HM2" + @"\";
                                uriloc = latesthxfinfo.hexfilepath + "/" + latesthxfinfo.hexfilename;
                                // GetFirmwareLocalPath throws InvalidDataException if the
                                // catalogue's file name would leave that folder; the surrounding
                                // catch shows the message and nothing is started.
                                fileloc = GetFirmwareLocalPath(hexfilepath, latesthxfinfo.hexfilename);
                                // When the address check fails, the download is skipped and the
                                // code continues to the upgrade step with the same local path.
                                if (IsUriAccessable(uriloc))
                                {
                                    //Create the local firmware folder if it does not exist
                                    try
                                    {
                                        if (!Directory.Exists(hexfilepath))
                                            Directory.CreateDirectory(hexfilepath);

                                        if (Directory.Exists(hexfilepath))
                                        {
                                            // File.Delete does nothing when the file is absent, so
                                            // an old copy is removed only if present; errors in
                                            // this block are ignored.
                                            File.Delete(fileloc);
                                        }
                                    }
                                    catch (SystemException)
                                    {
                                    }
                                    // The progress popup shows the source and target while the
                                    // download is awaited, and the UI stays responsive during the
                                    // await.
                                    ShowCopyFileProgressbar(true, uriloc, fileloc);
                                    // A download error surfaces as an exception and is shown by
                                    // the catch below.
                                    await webClient.DownloadFileTaskAsync(new Uri(uriloc), fileloc);
                                    ShowCopyFileProgressbar(false);

                                }
                            }
                            else if (App.deviceNo == "8800")
                            {
                                // Same steps as the 7750 branch with this device's folder.
                                hexfilepath = fileloc2 + @"\" + "MMS2" + @"\";
                                uriloc = latesthxfinfo.hexfilepath + "/" + latesthxfinfo.hexfilename;
                                fileloc = GetFirmwareLocalPath(hexfilepath, latesthxfinfo.hexfilename);
                                if (IsUriAccessable(uriloc))
                                {
                                    //Create the local firmware folder if it does not exist
                                    try
                                    {
                                        if (!Directory.Exists(hexfilepath))
                                            Directory.CreateDirectory(hexfilepath);

                                        if (Directory.Exists(hexfilepath))
                                        {
                                            File.Delete(fileloc);
                                        }
                                    }
                                    catch (SystemException)
                                    {
                                    }
                                    ShowCopyFileProgressbar(true, uriloc, fileloc);
                                    await webClient.DownloadFileTaskAsync(new Uri(uriloc), fileloc);
                                    ShowCopyFileProgressbar(false);
                                }
                            }
                            else if (App.deviceNo == "9800")
                            {
                                // Same steps as the 7750 branch with this device's folder.
                                hexfilepath = fileloc2 + @"\" + "MMS3" + @"\";
                                uriloc = latesthxfinfo.hexfilepath + "/" + latesthxfinfo.hexfilename;
                                fileloc = GetFirmwareLocalPath(hexfilepath, latesthxfinfo.hexfilename);
                                if (IsUriAccessable(uriloc))
                                {
                                    //Create the local firmware folder if it does not exist
                                    try
                                    {
                                        if (!Directory.Exists(hexfilepath))
                                            Directory.CreateDirectory(hexfilepath);

                                        if (Directory.Exists(hexfilepath))
                                        {
                                            File.Delete(fileloc);
                                        }
                                    }
                                    catch (SystemException)
                                    {
                                    }
                                    ShowCopyFileProgressbar(true, uriloc, fileloc);
                                    await webClient.DownloadFileTaskAsync(new Uri(uriloc), fileloc);
                                    ShowCopyFileProgressbar(false);
                                }
                            }
                            else
                            {
                                // Unknown device numbers stop here, before the device is told to
                                // upgrade.
                                App.MessageBox(Properties.Resources.InvalidDeviceNumber);
                                return;
                            }


                            // Only when the device accepts the upgrade command is the loader
                            // started.
                            if (quamerixDevice.UpgradeDeviceFirmware())
                            {
                                // Blocks the UI thread for three seconds before the loader starts.
                                Thread.Sleep(3000);

                                // Quotes keep a path with spaces together as one argument.
                                startInfo.Arguments = "\"" + fileloc + "\"";
                                if (App.deviceNo == "7750" || App.deviceNo == "9800")
                                {
                                    startInfo.FileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Content\PC_loader.exe";
                                    // Devices 7750 and 9800 use the same loader, started directly;
                                    // device 8800 uses the other loader with the platform's
                                    // default shell setting.
                                    startInfo.UseShellExecute = false;
                                }
                                else if (App.deviceNo == "8800")
                                {
                                    startInfo.FileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Content\HIDBootLoader.exe";
                                }
                                else
                                {
                                    App.MessageBox(Properties.Resources.InvalidDeviceNumber);
                                    return;
                                }

                                // The loader is started and not waited for, so this method
                                // finishes while the loader runs as a separate process.
                                Process.Start(startInfo);

                            }
                        }
                        catch (SystemException systemException)
                        {
                            // A failed download, a rejected file name or a failure to start the
                            // loader is shown as the exception text.
                            App.MessageBox(systemException.Message);
                        }

                    }
                    else
                    {
                        // Reports the status left by the failed password exchange.
                        SerialCommStatus();
                    }
                }
                else
                {
                    if (App.fwUpdate)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.NoCommunicationWithDevice, Properties.Resources.MessageCaption,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        quamerixDevice.connectedPort = "";
                        DeviceDisConnected();
                    }
                }

            }
            catch (SystemException systemException)
            {
                App.MessageBox(systemException.Message);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the cursors and the
                // progress popup are always reset.
                ShowCopyFileProgressbar(false);
                ShowWaitCursor(false);
                App.fwUpdateninprogress = false;
                // The cursor override is removed on the UI thread, ending the wait cursor set
                // before the password step.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Mouse.OverrideCursor = null;
                }));
            }
        }
        /// <summary>
        /// Opens the application settings dialog with the saved logo path: the path when the file
        /// exists, null when a path is saved but missing, and an empty string when none is saved.
        /// After the modal dialog closes the data tab is selected again, which needs dataViewsPage
        /// to exist.
        /// </summary>
        private void applicationWindow()
        {
            ApplicationSettingsWindow applicationSettingsWindow = new ApplicationSettingsWindow(this);
            if (Properties.Settings.Default.CompanyLogo != null && Properties.Settings.Default.CompanyLogo != "")
            {
                if (System.IO.File.Exists(Properties.Settings.Default.CompanyLogo))
                {
                    applicationSettingsWindow.SetLogo(Properties.Settings.Default.CompanyLogo);
                }
                else
                {
                    applicationSettingsWindow.SetLogo(null);
                }
            }
            else
            {
                applicationSettingsWindow.SetLogo(string.Empty);
            }
            applicationSettingsWindow.SetComapnyNameAndLogo();
            applicationSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            applicationSettingsWindow.ShowDialog();
            dataViewsPage.SetTabIndex(Views.DataView);
            ExtensionMethods.Refresh(applicationSettingsWindow);
        }
        /// <summary>
        /// Each five-second tick asks the device object to check whether a device is connected.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            //Check if device is connected periodically
            quamerixDevice.chkIfDeviceConnected();
        }
        /// <summary>
        /// Checks if device is registered
        /// </summary>
        internal bool CheckIsDeviceRegistrationStatus()
        {
            // Reads the five-byte serial from the device, turns it into digit text in
            // App.SerialNumber, and looks for it among the path values of a registration XML
            // fetched from the web. It returns true only when the serial was not found, the user
            // agreed, and the registration page was started. A found serial, a refusal, a wrong
            // root element or any error gives false. DeviceConnected runs its follow-up steps when
            // this returns false.
            int i, index;
            byte[] str = new byte[12];
            bool IsResultSuccess = false;
            this.Cursor = Cursors.Wait;
            // The serial is read first and SerialCommStatus reports any failure; only a successful
            // read continues.
            byte[] deviceSerial = quamerixDevice.GetSerialNumber();
            SerialCommStatus();
            index = 0;
            if (quamerixDevice.SerialCommunicationStatus == SerialData.Success)
            {
                // Each byte holds two digits, one in each half; adding 0x30 turns each half into
                // an ASCII digit. Example: 0x12 gives the characters 1 and 2. Five bytes give ten
                // characters in the twelve-byte buffer.
                for (i = 0; i < 2; i++)
                {
                    str[index++] = (byte)((deviceSerial[i] >> 4) + 0x30);
                    str[index++] = (byte)((deviceSerial[i] & 0x0F) + 0x30);
                }
                for (i = 2; i < 4; i++)
                {
                    str[index++] = (byte)((deviceSerial[i] >> 4) + 0x30);
                    str[index++] = (byte)((deviceSerial[i] & 0x0F) + 0x30);
                }
                str[index++] = (byte)((deviceSerial[4] >> 4) + 0x30);
                str[index++] = (byte)((deviceSerial[4] & 0x0F) + 0x30);

                // The digit text is stored globally and compared with the registration list below.
                App.SerialNumber = Encoding.ASCII.GetString(str);

                this.Cursor = Cursors.Wait;
                string pagePath = string.Empty;
                string serialNumPath = "http://www.devicevendor.example/registration/registration.xml";
                string getSerialNumPath = "http://www.devicevendor.example/registration/devicexml.php";
                string devRegLivePath = "http://www.devicevendor.example/en/device-registration";
                XmlTextReader xmlreader = null;
                bool regStatus = false;
                try
                {
                    // The browser control navigates to the server page before the XML is read;
                    // only the XML text decides the result.
                    webBrowserOnMainWindow.Navigate(new Uri(getSerialNumPath));
                    xmlreader = new XmlTextReader(serialNumPath);
                    // Ignore skips any DTD in the response instead of processing it.
                    xmlreader.DtdProcessing = DtdProcessing.Ignore;
                    xmlreader.MoveToContent();
                    string elementName = "";
                    // The root must be an element named xml; any other root leaves the result
                    // false without asking the user.
                    if ((xmlreader.NodeType == XmlNodeType.Element) && (xmlreader.Name == "xml"))
                    {
                        while (xmlreader.Read())
                        {
                            if (xmlreader.NodeType == XmlNodeType.Element)
                            {
                                elementName = xmlreader.Name;
                            }
                            else
                            {
                                if ((xmlreader.NodeType == XmlNodeType.Text) && (xmlreader.HasValue))
                                {
                                    switch (elementName)
                                    {
                                        // Only text inside elements named path is compared, with
                                        // string.CompareTo, which compares using the current
                                        // culture.
                                        case "path":
                                            pagePath = xmlreader.Value;
                                            //when the device is registered its serial number is present here
                                            if (pagePath.CompareTo(App.SerialNumber) == 0)
                                            {
                                                regStatus = true;
                                            }
                                            break;
                                    }
                                    // Reading stops at the first match.
                                    if (regStatus)
                                    {
                                        this.UpdateLayout();
                                        break;
                                    }
                                }
                            }
                        }
                        // When the serial is absent the user is asked to register; Yes hands the
                        // registration page address to Process.Start and returns true.
                        if (!regStatus)
                        {
                            CustomMessageBox custMsgBox = new CustomMessageBox();
                            custMsgBox.MessageTitle.Content = Properties.Resources.MessageCaption;
                            custMsgBox.textBlock1.Text = Properties.Resources.RequestToRegisterTheDevice;
                            custMsgBox.Yes.Content = Properties.Resources.Yes;
                            custMsgBox.No.Content = Properties.Resources.No;
                            custMsgBox.Yes.Visibility = Visibility.Visible;
                            custMsgBox.No.Visibility = Visibility.Visible;
                            custMsgBox.OK.Visibility = Visibility.Hidden;
                            Uri iconUri = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                            custMsgBox.image.Source = new BitmapImage(iconUri);
                            custMsgBox.ShowDialog();
                            if (custMsgBox.isYesPressed)
                            {
                                this.UpdateLayout();
                                    try
                                    {
                                        // Process.Start with an address opens it through the
                                        // shell.
                                        Process.Start(devRegLivePath);
                                        IsResultSuccess = true;
                                    }
                                    catch (SystemException systemException)
                                    {
                                        Trace.WriteLine(systemException.Message);
                                        if (xmlreader != null)
                                        {
                                            xmlreader.Close();
                                        }
                                        // A failure to open the page restores the cursor and
                                        // returns false after closing the reader.
                                        this.Cursor = Cursors.Arrow;
                                        return false;
                                    }
                            }
                            else
                            {
                                IsResultSuccess = false;
                            }
                        }
                        else
                        {
                            IsResultSuccess = false;
                        }
                    }
                }
                catch (SystemException systemException)
                {
                    // Network and XML errors are traced and give false.
                    Trace.WriteLine(systemException.Message);
                    this.Cursor = Cursors.Arrow;
                    return false;
                }
                finally
                {
                    // Closes the reader on every path, including the returns inside the try.
                    if (xmlreader != null)
                    {
                        xmlreader.Close();
                    }
                }


            }
            // Also reached when the serial read failed; SerialCommStatus has already reported why,
            // and the result stays false.
            this.Cursor = Cursors.Arrow;
            return IsResultSuccess;
        }
        
        /// <summary>
        /// Maps the two internal names used for device 8800 to one shared display name, compared
        /// case-insensitively; any other name, including an empty one, is returned unchanged.
        /// </summary>
        private string ConnectedDeviceDispName(string strdvname)
        {
            string strdispname = string.Empty;
            if (string.Compare(strdvname, "MMS2_Old",true) == 0  || string.Compare(strdvname, "MMS2_New", true) == 0)
            {
                strdispname = "MMS2";
            }
            else
                strdispname = strdvname;

            return strdispname;
        }

        /// <summary>
        /// Rebuilds the firmware version text from App.VersionNumber, which DeviceConnected forms
        /// by appending each response byte as decimal text. Each pair of the first eight digits
        /// becomes one character. Example: 49465048 gives the characters 1, dot, 2 and 0, so the
        /// result is 1.20. The pairing holds only when each of the first four bytes had a two-digit
        /// value. With no device, an empty or null string, or fewer than eight characters, the
        /// result is empty.
        /// </summary>
        private string GetConnectedDeviceFWVerNum(string vernm)
        {
            byte[] vernumbasecalc = new byte[8];
            char[] convertedvernum = new char[5];
            string devvernumber = string.Empty;
            
            //Only two letters from left side is required
            string MajMin = string.Empty;
            try
            {
                if (App.IsDeviceConnected && vernm != "" && vernm.Length > 0)
                {
                    // Subtracting 48, the code of the digit 0, turns each digit character into its
                    // value.
                    vernumbasecalc[0] = (byte)((byte)(vernm[0]) - 48);
                    vernumbasecalc[1] = (byte)((byte)(vernm[1]) - 48);
                    vernumbasecalc[2] = (byte)((byte)(vernm[2]) - 48);
                    vernumbasecalc[3] = (byte)((byte)(vernm[3]) - 48);
                    vernumbasecalc[4] = (byte)((byte)(vernm[4]) - 48);
                    vernumbasecalc[5] = (byte)((byte)(vernm[5]) - 48);
                    vernumbasecalc[6] = (byte)((byte)(vernm[6]) - 48);
                    vernumbasecalc[7] = (byte)((byte)(vernm[7]) - 48);
                    // Each pair of digit values forms one two-digit number, which is cast to the
                    // character with that code.
                    convertedvernum[0] = (char)((vernumbasecalc[0] * 10) + vernumbasecalc[1]);
                    convertedvernum[1] = (char)((vernumbasecalc[2] * 10) + vernumbasecalc[3]);
                    convertedvernum[2] = (char)((vernumbasecalc[4] * 10) + vernumbasecalc[5]);
                    convertedvernum[3] = (char)((vernumbasecalc[6] * 10) + vernumbasecalc[7]);
                    convertedvernum[4] = (char)0;
                    devvernumber = convertedvernum[0].ToString() + convertedvernum[1].ToString() + convertedvernum[2].ToString() + convertedvernum[3].ToString();
                    MajMin = devvernumber.Substring(0, 2).ToString();
                }
                return devvernumber;
            }
            catch (Exception)
            {
                return devvernumber;
            }

        }

        /// <summary>
        /// Parses the version text as a System.Version, stores it in App.ActualFirmwareAppVersion,
        /// and picks the language from the tens digit of the minor part. Example: 1.20 has minor
        /// 20, 20 / 10 = 2, giving Norwegian; minor 5 gives 0 and English, and minors of 90 and
        /// above fall to the English default. Text that System.Version cannot parse returns an
        /// empty string and leaves App.ActualFirmwareAppVersion unchanged.
        /// </summary>
        private string GetConnectedDeviceLang(string strVersion)
        {
            string strlanguage = string.Empty;
            try
            {
                // System.Version needs at least a major and a minor part, so 1.20 parses while a
                // single number does not.
                System.Version devlangversionnm = new System.Version(strVersion);
                App.ActualFirmwareAppVersion = devlangversionnm;
                int devlangversionnm1 = devlangversionnm.Minor;
                // Integer division keeps only the tens digit of the minor part.
                devlangversionnm1 = devlangversionnm1 / 10;
                switch (devlangversionnm1)
                {
                    case 0:
                        strlanguage = "English";
                        break;
                    case 1:
                        strlanguage = "English";
                        break;
                    case 2:
                        strlanguage = "Norwegian";
                        break;
                    case 3:
                        strlanguage = "French";
                        break;
                    case 4:
                        strlanguage = "German";
                        break;
                    case 5:
                        strlanguage = "Swedish";
                        break;
                    case 6:
                        strlanguage = "Danish";
                        break;
                    case 7:
                        strlanguage = "Spanish";
                        break;
                    case 8:
                        strlanguage = "Italian";
                        break;
                    default:
                        strlanguage = "English";
                        break;


                }
                return strlanguage;
            }
                catch(Exception )
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an internal name from the device number and, for 8800, the major part of the
        /// firmware version: major 1 and 2 give the two 8800 names. 7750 and 9800 have fixed names,
        /// and any other number gives an empty string. The version is parsed before the try, so an
        /// empty or unparsable version, as GetConnectedDeviceFWVerNum returns on short input,
        /// throws to the caller.
        /// </summary>
        private string GetConnectedDeviceName(string devcnum, string devvernum)
        {
            string devicename = string.Empty;
            System.Version devvernumberinver = new System.Version(devvernum);
            try
            {
                if (string.Compare(devcnum, "8800") == 0)
                {
                    if (null != devvernumberinver)
                    {
                        // A major part other than 1 or 2 leaves the name empty, which later makes
                        // DeviceConnected show the invalid-catalogue message.
                        if (devvernumberinver.Major == 1)
                        {
                            devicename = "MMS2_Old";
                        }
                        else if (devvernumberinver.Major == 2)
                            devicename = "MMS2_New";
                    }
                }
                else if (string.Compare(devcnum, "7750") == 0)
                {
                    devicename = "Hygromaster2";
                }
                else if(string.Compare(devcnum, "9800") == 0)
                {
                    devicename = "MMS3";
                }

                return devicename;
            }
            catch (Exception )
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Handles a newly detected device. It closes the hardware window, then queues all work on
        /// the UI thread. That work enables device controls, shows PC and device time, reads the
        /// version response into the static device fields, and gets, validates and reads the
        /// catalogue into the update popup. An invalid catalogue shows a message and stops there.
        /// Otherwise it checks registration, offers to download logged data, marks an update as due
        /// when the firmware is not the latest, and starts UpgradeDeviceFirmware after a fresh
        /// download.
        /// </summary>
        internal void DeviceConnected()
        {
            bool IsAllXmlDownloaded = false;
            bool Uselocalxmlfile = false;
            bool IsValidContentsinAllXmlFile = false;

            if (hardwareSettingsWindow != null)
            {
                // The hardware window is closed through its own dispatcher, and only if it is
                // loaded.
                hardwareSettingsWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    if (hardwareSettingsWindow.IsLoaded)
                    {
                        hardwareSettingsWindow.Close();
                    }
                }));
            }
            // Everything below runs later on the window's UI thread, not in the caller.
            StatusImage.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {

                DownloadButton.IsEnabled = true;
                SynchronizeButton.IsEnabled = true;
                DownloadDataMenu.IsEnabled = true;
                // The connected flag is set only when this queued work runs.
                App.IsDeviceConnected = true;
                DateTime dt = DateTime.Now;
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    // The PC time uses the metric or imperial pattern to match the unit setting.
                    PCTime.Content = dt.ToString(Properties.Resources.DateTimeFormat_Metric);
                }
                else
                {
                    try
                    {
                        PCTime.Content = dt.ToString(Properties.Resources.DateTimeFormat);
                    }
                    catch (Exception errinfo)
                    {
                        // A failing imperial format is shown to the user and the rest continues.
                        MessageBox.Show(errinfo.Message);
                    }
                }
                // setDownloadImageAndLabel hides the device name unless the status text equals its
                // fixed English text.
                setDownloadImageAndLabel("Images/DownloadDataEnabled.png", "Images/DeviceConnected.png", Properties.Resources.DeviceConnectedTOPC, Brushes.Green);
                // GetDeviceTime queues its read on the same dispatcher, so it runs after this
                // delegate finishes.
                GetDeviceTime(DeviceTime);
                byte[] response;
                // Cleared before the read so a failed read leaves it empty, which the checks after
                // registration treat as an improper connection.
                App.VersionNumber = string.Empty;
                response = quamerixDevice.GetVersion().ToArray();
                if (response.Length != 0)
                {
                    // Bytes 17 to 20 of the response hold the device number as characters; an
                    // empty response skips all device, catalogue and popup setup.
                    string number = getDeviceNo(response[17], response[18], response[19], response[20]);
                    App.deviceNo = number;
                    // Each byte is appended as decimal text; for example bytes 49 and 46 add 4946.
                    // GetConnectedDeviceFWVerNum reverses this.
                    foreach (byte b in response)
                    {
                        App.VersionNumber += b;
                    }
                    string ConDevNameInMW = string.Empty;
                    string ConDevLangInMW = string.Empty;
                    string ConDevVerInMw = string.Empty;
                    // The rebuilt version feeds the device name and, for 8800, the language.
                    ConDevVerInMw = GetConnectedDeviceFWVerNum(App.VersionNumber);
                    ConDevNameInMW = GetConnectedDeviceName(App.deviceNo, ConDevVerInMw);
                    connectedDevice.Text = ConnectedDeviceDispName(ConDevNameInMW);
                    if ((!string.IsNullOrWhiteSpace(ConDevNameInMW)) && (string.Compare(ConDevNameInMW, "MMS2_Old", true) == 0 || string.Compare(ConDevNameInMW, "MMS2_New", true) == 0)) 
                    {
                        // Only the 8800 names carry a language in the version; every other device
                        // is treated as English.
                        ConDevLangInMW = GetConnectedDeviceLang(ConDevVerInMw);
                    }
                    else
                    {
                        ConDevLangInMW = "English";
                    }
                    connectedDevice.Visibility = Visibility.Visible;
                    // Published to the static fields read later by the update popup handlers.
                    ConDevName = ConDevNameInMW;
                    ConDevLang = ConDevLangInMW;
                    ConDevVer = ConDevVerInMw;

                    // A successful download marks the network as working; a failure clears
                    // IsNwConWorking, which later keeps the confirm button and re-download
                    // disabled.
                    IsAllXmlDownloaded = DownloadAllFWXmlFile(MainWindow.URILocation);
                    if (IsAllXmlDownloaded) IsNwConWorking = true;
                    else IsNwConWorking = false;

                    Uselocalxmlfile = false;
                    // The local copy is tried only when the download failed.
                    if (!IsAllXmlDownloaded)
                    {
                        //This function returns true if the file is locally available in 
                        //Local AllFwXMLLocalLocation is MainWindow's
                        Uselocalxmlfile = CanUseLocalAllFwXmlFile();
                    }
                    IsValidContentsinAllXmlFile = false;
                    
                    // Validation needs both a name and a language; an unknown device keeps the
                    // result false and leads to the message below.
                    if ((!string.IsNullOrWhiteSpace(ConDevName))&&(!string.IsNullOrWhiteSpace(ConDevLang)))
                        IsValidContentsinAllXmlFile = IsAllXmlDataValid(ConDevName, ConDevLang);
                    // Returning here skips the registration check, the data download offer and the
                    // firmware steps.
                    if (!IsValidContentsinAllXmlFile) 
                    {
                        //tell user about not downloaded and not found local copy
                        //Allow user to connec to internet and download it later so search and
                        //find firmware updates using ->"software update" button manually
                        App.Isallxmlfilecurreadvalid = false;
                        App.MessageBox(Properties.Resources.InvalidDatainAllFirmwaresxml);
                        return;
                    }

                    // Non-short-circuit operators: the entries are read when either source worked
                    // and the catalogue is valid.
                    if ((IsAllXmlDownloaded|Uselocalxmlfile)& IsValidContentsinAllXmlFile)
                    {
                        //Read hex file Details
                        connecteddevchxfinfo = GetDeviceFWHexFile(ConDevName, ConDevLang, ConDevVer);
                        // The first call finds the device's own entry and the second the latest;
                        // each also rewrites AllVersions, which GetAllAvailableVersionNumbers then
                        // replaces with the full list.
                        latesthxfinfo = GetDeviceFWHexFile(ConDevName, ConDevLang);

                        //Get the available firmware Versions to populate in combo box
                        AllVersions = GetAllAvailableVersionNumbers(ConDevName, ConDevLang);
                        App.NewFirmwareversion = new System.Version(latesthxfinfo.vernum);
                    }

                    // An empty list disables the confirm button and marks the catalogue as not
                    // ready.
                    if (AllVersions.Count > 0)
                    {
                        // Items are copied into the combo box rather than bound, so later changes
                        // to AllVersions do not alter the list shown.
                        AvaiVersComboBox.Items.Clear();
                        foreach (var avavers in AllVersions)
                            AvaiVersComboBox.Items.Add(avavers);
                        // The last item is selected, which is the latest version because
                        // GetAllAvailableVersionNumbers stops there.
                        if (AvaiVersComboBox.HasItems)
                            AvaiVersComboBox.SelectedIndex = AvaiVersComboBox.Items.Count - 1;
                        DevNameTxtBox.Text = connectedDevice.Text;
                        LangTxtBox.Text = ConDevLang;
                        VNTxtBox.Text = ConDevVer;
                        FWLocTxtBox.Text = connecteddevchxfinfo.hexfilepath;
                        FWFileNameTxtBox.Text = connecteddevchxfinfo.hexfilename;
                        // The confirm button and the ready flag are set here only after a fresh
                        // download; with a local copy the list is shown but this path does not
                        // enable installing.
                        if (IsAllXmlDownloaded)
                        {
                            ConfirmFWUpdBtn.IsEnabled = true;
                            App.Isallxmlfilecurreadvalid = true;
                        }
                        
                    }
                    else
                    {
                        App.Isallxmlfilecurreadvalid = false;
                        ConfirmFWUpdBtn.IsEnabled = false;
                    }

                    // The language row in the popup is shown only for the 8800 names, the only
                    // ones with a language in their version.
                    if ((!string.IsNullOrWhiteSpace(ConDevName)) && (string.Compare(ConDevName, "MMS2_Old", true) == 0 || string.Compare(ConDevName, "MMS2_New", true) == 0))
                    {
                        LangTxtBlk.Visibility = System.Windows.Visibility.Visible;
                        LangTxtBox.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        LangTxtBlk.Visibility = System.Windows.Visibility.Hidden;
                        LangTxtBox.Visibility = System.Windows.Visibility.Hidden;
                    }
                    
                    // A new HomePage instance, not the displayed homePage field, receives the
                    // device number.
                    HomePage homePage = new HomePage();
                    homePage.DisableUpdateButton(App.deviceNo);
                }

                // CheckIsDeviceRegistrationStatus returns false both for a registered device and
                // when the user declines, so the steps below run in those cases.
                if (!CheckIsDeviceRegistrationStatus())//Update registration status
                {
                    // True when the connected flag is off or the version text is empty; the
                    // connection is then treated as improper and undone.
                    if (!(App.IsDeviceConnected && !string.IsNullOrWhiteSpace(App.VersionNumber) && App.VersionNumber.Length > 0))//DefectID 19662
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.ImproperDeviceConnection, Properties.Resources.ProtimeteMMS2,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        this.Cursor = Cursors.Arrow;
                        dataViewsPage.Cursor = Cursors.Arrow;
                        hardwareSettingsWindow.Cursor = Cursors.Arrow;
                        this.Cursor = Cursors.Arrow;
                        DeviceDisConnected();
                    }
                    else if (App.IsDeviceConnected && !string.IsNullOrWhiteSpace(App.VersionNumber) && App.VersionNumber.Length > 0)
                    {
                        // A download is offered only when the device reports logged data.
                        if (quamerixDevice.IsDataAvailableToDownLoad())
                        {
                            CustomMessageBox custMsgBox = new CustomMessageBox();
                            custMsgBox.MessageTitle.Content = Properties.Resources.MessageCaption;
                            custMsgBox.textBlock1.Text = Properties.Resources.DownloadMessage;
                            custMsgBox.Yes.Content = Properties.Resources.Yes;
                            custMsgBox.No.Content = Properties.Resources.No;
                            custMsgBox.Yes.Visibility = Visibility.Visible;
                            custMsgBox.No.Visibility = Visibility.Visible;
                            custMsgBox.OK.Visibility = Visibility.Hidden;
                            Uri iconUri = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                            custMsgBox.image.Source = new BitmapImage(iconUri);
                            custMsgBox.ShowDialog();
                            if (custMsgBox.isYesPressed)
                            {
                                ShowWaitCursor(true);
                                DownloadData();
                            }
                        }
                    }
                    // An unmatched or non-latest current firmware marks an update as due, so
                    // UpgradeDeviceFirmware shows its prompts.
                    if (!connecteddevchxfinfo.IslatestVer) App.fwUpdate = true;
                    // The update stage starts here only after a fresh catalogue download; with
                    // only a local copy no update is started.
                    if ((IsNwConWorking) & (IsAllXmlDownloaded))//New FW
                    {
                        // Not awaited: UpgradeDeviceFirmware is async void, so this delegate
                        // finishes while the download may still be running.
                        UpgradeDeviceFirmware();

                    }
                   
                }
            }
        ));
        }

        /// <summary>
        /// Sets the same cursor on this window, the data page, the hardware window, the home page,
        /// the about window and the update popup; none is checked for null, so all must exist.
        /// </summary>
        private void ShowWaitCursor(bool showwait)
        {
            if (showwait)
            {
                this.Cursor = Cursors.Wait;
                dataViewsPage.Cursor = Cursors.Wait;
                hardwareSettingsWindow.Cursor = Cursors.Wait;
                homePage.Cursor = Cursors.Wait;
                aboutWindow.Cursor = Cursors.Wait;
                this.Cursor = Cursors.Wait;
                FirmwareUpdatePopup.Cursor = Cursors.Wait;
            }
            else 
            {
                this.Cursor = Cursors.Arrow;
                dataViewsPage.Cursor = Cursors.Arrow;
                hardwareSettingsWindow.Cursor = Cursors.Arrow;
                homePage.Cursor = Cursors.Arrow;
                aboutWindow.Cursor = Cursors.Arrow;
                this.Cursor = Cursors.Arrow;
                FirmwareUpdatePopup.Cursor = Cursors.Arrow;

            }
        }


        /// <summary>
        /// This function gets Device number
        /// </summary>
        /// <param name="response">Version number</param>
        /// <returns>Device number with 8 bytes</returns>
        public string getDeviceNo(byte b1, byte b2, byte b3, byte b4)
        {
            //devicenumber format xxxxYYYY(Quamerix MMS=8800)+Hardware Version(1 byte)+ Software Version(2 bytes).
            string output = string.Empty;
            // Each byte becomes the character with that code; for example bytes 56, 56, 48, 48
            // give 8800.
            byte[] deviceInfo = new byte[] { b1, b2, b3, b4 }; //Quamerix MMS serial number
            foreach (byte deviceByteValue in deviceInfo)
            {
                char hexCharacterValue = (char)deviceByteValue;
                output += hexCharacterValue;

            }

            return output;
        }
        /// <summary>
        /// Queues a read of the device clock on the text block's dispatcher and shows it in the
        /// user's date format. Bytes read: 0 seconds, 1 minutes, 2 hours, 3 day, 5 month, 6 years
        /// after 2000; byte 4 is skipped, matching SetSystemTime, which stores the weekday there.
        /// The text goes to the given block, App.GetDeviceTime and the DeviceTime block.
        /// </summary>
        internal void GetDeviceTime(TextBlock deviceTimeTextBlock)
        {
            deviceTimeTextBlock.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                // The clock is read on the UI thread when the queued delegate runs.
                List<byte> deviceDateInfo = quamerixDevice.getRtcDateAndTime();
                SerialCommStatus();
                if (quamerixDevice.SerialCommunicationStatus == SerialData.Success)
                {
                    byte[] bArray = deviceDateInfo.ToArray();
                    try
                    {
                        // Example: bytes 30, 15 and 9 at positions 0 to 2 give 09:15:30.
                        DateTime deviceDateTime = new DateTime(2000 + bArray[6], bArray[5], bArray[3], bArray[2], bArray[1], bArray[0]);
                        if (Properties.Settings.Default.TemperatureInCelsius)
                        {
                            deviceTimeTextBlock.Text = " " + deviceDateTime.ToString(Properties.Resources.DateTimeFormat_Metric);
                        }
                        else
                        {
                            deviceTimeTextBlock.Text = " " + deviceDateTime.ToString(Properties.Resources.DateTimeFormat);
                        }
                        App.GetDeviceTime = deviceTimeTextBlock.Text;
                        // DeviceTime is updated too, even when another text block was passed in.
                        DeviceTime.Text = deviceTimeTextBlock.Text;
                    }
                    catch (SystemException systemException)
                    {
                        Trace.WriteLine(systemException.Message);
                        // On an invalid date the raw numbers are shown as month/day/year and
                        // hours, minutes, seconds instead, and App.GetDeviceTime is not updated.
                        if ((bArray != null) && (bArray.Length > 6))
                        {
                            deviceTimeTextBlock.Text = " " + bArray[5] + "/" + bArray[3] + "/" + bArray[6] + " :"
                                                       + bArray[2] + ":" + bArray[1] + ":" + bArray[0];
                        }
                    }

                }
            }));
        }
        /// <summary>
        /// Loads the two relative image resources into the status and download images and sets the
        /// status text and colour. The device-name label is hidden whenever the status text differs
        /// from the exact English text tested below.
        /// </summary>
        private void setDownloadImageAndLabel(string downloadImageFile, string statusColorImage, string statusString, SolidColorBrush color)
        {
            BitmapImage bitmap;
            bitmap = new BitmapImage();
            bitmap.BeginInit();
            Uri imageURI = new Uri(statusColorImage, UriKind.Relative);
            bitmap.UriSource = imageURI;
            bitmap.EndInit();
            StatusImage.Source = bitmap;
            StatusLabel.Text = statusString;
            if (StatusLabel.Text != "Device is connected to PC")
            {
                connectedDevice.Visibility = Visibility.Hidden;
            }
            StatusLabel.Foreground = color;
            bitmap = new BitmapImage();
            bitmap.BeginInit();
            imageURI = new Uri(downloadImageFile, UriKind.Relative);
            bitmap.UriSource = imageURI;
            bitmap.EndInit();

            DownloadImage.Source = bitmap;
        }
        /// <summary>
        /// Fills the data grid from the connected device. Download controls are disabled and the
        /// in-progress flag set for the whole run, and finally restores them. If the grid already
        /// has rows the user chooses whether to clear them first. Either way the collection for the
        /// device number is handed to the device object and bound to the grid before the device's
        /// read call. Afterwards headers are refreshed and the data page is shown.
        /// </summary>
        private void DownloadData()
        {
            try
            {
                // A device download starts a new document that does not come from a CSV file.
                App.IsNew = true;
                App.fromCsvFile = false;
                EnableDowloadDataButtons(false);
                isdatadownloadinprogress = true;
                // The grid is a Windows Forms control with its own wait-cursor settings, reset at
                // the end.
                dataViewsPage.dataGrid.UseWaitCursor = true;
                // Continues only with a device flagged connected and a non-empty version text;
                // otherwise the connection is dropped and nothing is read.
                if (!(App.IsDeviceConnected && !(App.VersionNumber == "")) || (!(App.VersionNumber.Length > 0)))//Defect ID 19727,19733
                {
                    System.Windows.MessageBox.Show(Properties.Resources.ImproperDeviceConnection, Properties.Resources.ProtimeteMMS2,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.Cursor = Cursors.Arrow;
                    dataViewsPage.Cursor = Cursors.Arrow;
                    hardwareSettingsWindow.Cursor = Cursors.Arrow;
                    this.Cursor = Cursors.Arrow;
                    DeviceDisConnected();
                    return;
                }
                // A grid that already has rows leads to the question about clearing them.
                if (dataViewsPage.dataGrid.RowCount != 0)
                {
                    CustomMessageBox custMsgBox = new CustomMessageBox();
                    custMsgBox.MessageTitle.Content = Properties.Resources.MessageCaption;
                    custMsgBox.textBlock1.Text = Properties.Resources.ClearExistingData;
                    custMsgBox.Yes.Content = Properties.Resources.Yes;
                    custMsgBox.No.Content = Properties.Resources.No;
                    custMsgBox.Yes.Visibility = Visibility.Visible;
                    custMsgBox.No.Visibility = Visibility.Visible;
                    custMsgBox.OK.Visibility = Visibility.Hidden;
                    Uri iconUri = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                    custMsgBox.image.Source = new BitmapImage(iconUri);
                    custMsgBox.ShowDialog();
                    if (custMsgBox.isYesPressed)
                    {
                        dataViewsPage.dataGrid.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                        // Both collections are emptied, whichever layout is shown.
                        dataViewsPage.QuamerixDataCollection.Clear();
                        dataViewsPage.QuamerixDataCollectionH.Clear();
                        // Pauses the UI thread for two seconds before the read.
                        Thread.Sleep(2000);
                        // Device 7750 uses the twelve-value collection; every other number uses
                        // the fourteen-value one.
                        if (App.deviceNo == "7750")
                        {
                            quamerixDevice.SetDatalistH(dataViewsPage.QuamerixDataCollectionH);
                            dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollectionH;
                        }
                        else
                        {
                            quamerixDevice.SetDatalist(dataViewsPage.QuamerixDataCollection);
                            dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollection;
                        }
                        if (App.deviceNo == "7750")
                        {
                            quamerixDevice.GetSensorDataH();
                            SerialCommStatus();
                            Trace.WriteLine(dataViewsPage.QuamerixDataCollectionH.Count);
                        }
                        else if (App.deviceNo == "8800")
                        {
                            quamerixDevice.GetSensorData();
                            SerialCommStatus();
                            Trace.WriteLine(dataViewsPage.QuamerixDataCollection.Count);

                        }
                        else if (App.deviceNo == "9800")
                        {
                            // Device 9800 also gets the fourteen-value collection through its own
                            // setter and reads with its own method.
                            quamerixDevice.SetDatalistMMS3(dataViewsPage.QuamerixDataCollection);
                            quamerixDevice.GetSensorDataMMS3();
                            SerialCommStatus();
                        }

                    }
                    else
                    {
                        // Declining keeps the existing rows in the collection while the read runs.
                        dataViewsPage.dataGrid.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                        if (App.deviceNo == "7750")
                        {
                            quamerixDevice.SetDatalistH(dataViewsPage.QuamerixDataCollectionH);
                            dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollectionH;
                        }
                        else
                        {
                            quamerixDevice.SetDatalist(dataViewsPage.QuamerixDataCollection);
                            dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollection;
                        }
                        if (App.deviceNo == "7750")
                        {
                            quamerixDevice.GetSensorDataH();
                            SerialCommStatus();
                        }
                        else if (App.deviceNo == "9800")
                        {
                            quamerixDevice.SetDatalistMMS3(dataViewsPage.QuamerixDataCollection);
                            quamerixDevice.GetSensorDataMMS3();
                            SerialCommStatus();
                        }
                        else if (App.deviceNo == "8800")
                        {
                            quamerixDevice.GetSensorData();
                            SerialCommStatus();
                        }

                    }
                }
                else
                {
                    // With an empty grid only device numbers 8800, 9800 and 7750 trigger a read;
                    // any other number only refreshes headers and the page.
                    dataViewsPage.dataGrid.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    if (App.deviceNo == "8800")
                    {

                        quamerixDevice.SetDatalist(dataViewsPage.QuamerixDataCollection);
                        dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollection;
                        quamerixDevice.GetSensorData();
                    }
                    else if (App.deviceNo == "9800")
                    {

                        quamerixDevice.SetDatalistMMS3(dataViewsPage.QuamerixDataCollection);
                        dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollection;
                        quamerixDevice.GetSensorDataMMS3();
                    }
                    else if (App.deviceNo == "7750")
                    {

                        quamerixDevice.SetDatalistH(dataViewsPage.QuamerixDataCollectionH);
                        dataViewsPage.dataGrid.DataSource = dataViewsPage.QuamerixDataCollectionH;
                        quamerixDevice.GetSensorDataH();
                    }

                    SerialCommStatus();
                }
                this.Cursor = Cursors.Wait;

                // Headers are set for the device layout after the data is in.
                changeColumnHeader("");
                dataViewsPage.Tag = this;
                dataViewsPage.SetTabIndex(Views.DataView);
                dataViewsPage.AddLocationList();
                dataViewsPage.SetLocation(string.Empty);
                // The data page is shown after the read so the new rows are visible.
                ContentFrame.Navigate(dataViewsPage);
                dataViewsPage.UpdateLayout();
                ContentFrame.UpdateLayout();
                EnableMenus();
                this.Cursor = Cursors.Arrow;
                dataViewsPage.Cursor = Cursors.Arrow;
                this.Cursor = Cursors.Arrow;
                dataViewsPage.dataGrid.Cursor = System.Windows.Forms.Cursors.Arrow;
                dataViewsPage.dataGrid.UseWaitCursor = false;
            }
            finally
            {
                // Runs after the early return for a bad connection too, so the flag is always
                // cleared.
                isdatadownloadinprogress = false;
                EnableDowloadDataButtons(true);
            }
        }
        /// <summary>
        /// Reports the device object's last serial status. No communication also clears the port
        /// name and runs the disconnect handling; a response error is reported by its hardware
        /// error code. Success and any other status show nothing.
        /// </summary>
        internal void SerialCommStatus()
        {
            switch (quamerixDevice.SerialCommunicationStatus)
            {
                case SerialData.NoCommunication:
                    System.Windows.MessageBox.Show(Properties.Resources.NoCommunicationWithDevice, Properties.Resources.MessageCaption,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // Clearing the port name and running the disconnect handling put the window
                    // into its no-device state.
                    quamerixDevice.connectedPort = "";
                    DeviceDisConnected();
                    break;
                case SerialData.Error:
                    App.MessageBox(Properties.Resources.DataNotProperFormat);
                    break;
                case SerialData.ResponseError:
                    // The hardware error code chooses the message; unknown codes get a general
                    // response message.
                    switch (quamerixDevice.HwErrorCodeValue)
                    {
                        case HWErrorCodes.ERR_NO_LOGGING:
                            App.MessageBox(Properties.Resources.NoLoggingInProgress);
                            break;
                        case HWErrorCodes.ERR_OTHER_CAL_IS_IN_PROGRESS:
                            App.MessageBox(Properties.Resources.CalibrationInProgress);
                            break;
                        case HWErrorCodes.ERR_PREVIOUS_LOG_IN_PREGRESS:
                            App.MessageBox(Properties.Resources.PreviousLoggingIsInProgress);
                            break;
                        case HWErrorCodes.ERR_SERIAL_NOT_YET_SET:
                            App.MessageBox(Properties.Resources.SerialNumberNotYetSet);
                            break;
                        default:
                            App.MessageBox(Properties.Resources.ResponseCodeError);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates a new hardware window each time and stores it in the field, so later calls such
        /// as ShowWaitCursor use the newest one. It is shown modally over this window and refreshed
        /// after closing.
        /// </summary>
        private void displayHardwareSetupWindow()
        {
            hardwareSettingsWindow = new HardwareSettingsWindow(quamerixDevice, this);
            hardwareSettingsWindow.Owner = this;
            hardwareSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            hardwareSettingsWindow.SetSavedStatus();
            hardwareSettingsWindow.ShowDialog();
            ExtensionMethods.Refresh(hardwareSettingsWindow);
        }

        /// <summary>
        /// Reconverts the data page to the user's units, updates headers with the stored humidity
        /// value, saves settings, and rebuilds a graph or report when that view is shown. Nothing
        /// happens without a data page.
        /// </summary>
        internal void ChangeHumidityCalculationUnit()
        {
            if (dataViewsPage != null)
            {
                dataViewsPage.ConvertTemperatureToUserPreference();
                dataViewsPage.dataGrid.Update();
                // The stored value is read into the argument before changeColumnHeader resets it
                // to 0 and saves.
                changeColumnHeader(Properties.Settings.Default.HumidityCalcationValue.ToString());
                Properties.Settings.Default.Save();

                if (dataViewsPage != null && dataViewsPage.CurrentView() == Views.GraphView)
                {

                    dataViewsPage.createGraph();
                }
                if (dataViewsPage != null && dataViewsPage.CurrentView() == Views.ReportView)
                {

                    dataViewsPage.CreateReport();

                }
            }
        }

        /// <summary>
        /// Clears App.VersionNumber and the catalogue data at once; the connected flag, controls,
        /// status image and hardware window change only when the queued dispatcher work runs.
        /// </summary>
        internal void DeviceDisConnected()
        {
            // Cleared synchronously so code running before the queued work already sees no
            // version.
            App.VersionNumber = string.Empty;
            StatusImage.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                App.IsDeviceConnected = false;
                
                DisableDeviceControls();
                setDownloadImageAndLabel("Images/DownloadDataDisabled.png", "Images/DeviceDisconnected.png", Properties.Resources.DeviceNotConnectedToPC, Brushes.Red);
                if (hardwareSettingsWindow != null)
                {
                    hardwareSettingsWindow.EnableDisableControls(false);
                }
            }));
            // Runs immediately on the calling thread, before the queued UI work.
            ClearReadFwData();
        }

        /// <summary>
        /// Resets both static catalogue entries to empty strings in place, empties AllVersions and
        /// clears the popup fields.
        /// </summary>
        internal void ClearReadFwData()
        {
            connecteddevchxfinfo.ClearData();
            latesthxfinfo.ClearData();
            AllVersions.Clear();
            ClearFwUpdPopupData();
        }
        
        /// <summary>
        /// Empties the popup texts and disables the confirm button; AllVersions and the combo box
        /// are cleared only when the box has items. Any exception is swallowed, which can leave the
        /// popup partly cleared.
        /// </summary>
        internal void ClearFwUpdPopupData()
        {
            try
            {
                DevNameTxtBox.Text = string.Empty;
                LangTxtBox.Text = string.Empty;
                VNTxtBox.Text = string.Empty;
                FWLocTxtBox.Text = string.Empty;
                FWFileNameTxtBox.Text = string.Empty;
                ConfirmFWUpdBtn.IsEnabled = false;
                VNCommentTxtBox.Text = string.Empty;
                if ((AvaiVersComboBox != null) && (AvaiVersComboBox.Items != null) && (AvaiVersComboBox.Items.Count > 0))
                {
                    AllVersions.Clear();
                    AvaiVersComboBox.Items.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lets DownloadData block the button and menu while a download runs and re-enable them
        /// afterwards.
        /// </summary>
        internal void EnableDowloadDataButtons(bool btnsenable)
        {
            if (btnsenable)
            {
                DownloadButton.IsEnabled = true;
                DownloadDataMenu.IsEnabled = true;
            }
            else
            {
                DownloadButton.IsEnabled = false;
                DownloadDataMenu.IsEnabled = false;
            }
        }

        /// <summary>
        /// The device clock display is emptied while no device is connected.
        /// </summary>
        internal void DisableDeviceControls()
        {
            DownloadButton.IsEnabled = false;
            SynchronizeButton.IsEnabled = false;
            DownloadDataMenu.IsEnabled = false;
            DeviceTime.Text = string.Empty;
        }

        /// <summary>
        /// Called when the home page is shown, so document commands stay off until a document is
        /// created or opened.
        /// </summary>
        internal void DisableMenuItems()
        {
            SaveMenu.IsEnabled = false;
            PrintMenu.IsEnabled = false;
            CopyMenu.IsEnabled = false;
            GrpahCurrentResultsMenu.IsEnabled = false;
        }
        internal void EnableGraphMenus()
        {
            PrintMenu.IsEnabled = true;
            CopyMenu.IsEnabled = true;
            GrpahCurrentResultsMenu.IsEnabled = true;
        }
        internal void DisableGraphMenus()
        {
            CopyMenu.IsEnabled = false;
            GrpahCurrentResultsMenu.IsEnabled = true;
        }
        /// <summary>
        /// Selecting the graph tab enables Copy, which CommandExecuted also requires for the copy
        /// command.
        /// </summary>
        private void GrpahMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CopyMenu.IsEnabled = true;
            dataViewsPage.SetTabIndex(Views.GraphView);
        }

        /// <summary>
        /// Reads from the device only when it reports data; otherwise a no-communication status
        /// gives one message and any other status a no-records message. The in-progress flag
        /// prevents a second run.
        /// </summary>
        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            // A device download never counts as a CSV document.
            App.fromCsvFile = false;
            if (quamerixDevice.IsDataAvailableToDownLoad())
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                if (!isdatadownloadinprogress)
                {
                    DownloadData();
                }
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            else
            {
                if (quamerixDevice.SerialCommunicationStatus == SerialData.NoCommunication)
                {
                    App.MessageBox(Properties.Resources.NoCommunicationFromTheDevice);
                }
                else
                {

                    App.MessageBox(Properties.Resources.NoRecordsToDownload);
                }
            }
        }
        /// <summary>
        /// Asks for confirmation, writes the PC's current time to the device clock, waits half a
        /// second, then reads the device time back and refreshes the PC time label.
        /// </summary>
        private void SynchronizeButton_Click(object sender, RoutedEventArgs e)
        {

            if (App.IsDeviceConnected)
            {
                CustomMessageBox custMsgBox = new CustomMessageBox();
                custMsgBox.MessageTitle.Content = Properties.Resources.MessageCaption;
                custMsgBox.textBlock1.Text = Properties.Resources.SynchronizeMessage;
                custMsgBox.Yes.Content = Properties.Resources.Yes;
                custMsgBox.No.Content = Properties.Resources.No;
                custMsgBox.Yes.Visibility = Visibility.Visible;
                custMsgBox.No.Visibility = Visibility.Visible;
                custMsgBox.OK.Visibility = Visibility.Hidden;
                Uri iconUri = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                custMsgBox.image.Source = new BitmapImage(iconUri);
                custMsgBox.ShowDialog();
                if (custMsgBox.isYesPressed)
                {
                    DateTime dt = DateTime.Now;

                    // The device clock is set to the PC time taken just before.
                    if (SetSystemTime(dt))
                    {
                        Thread.Sleep(500);
                        GetDeviceTime(DeviceTime);
                        if (Properties.Settings.Default.TemperatureInCelsius)
                        {
                            PCTime.Content = DateTime.Now.ToString(Properties.Resources.DateTimeFormat_Metric);
                        }
                        else
                        {
                            PCTime.Content = DateTime.Now.ToString(Properties.Resources.DateTimeFormat);
                        }
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(Properties.Resources.DeviceNotConnectedToPC, Properties.Resources.ProtimeteMMS2,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
        /// Packs the time into seven bytes: second, minute, hour, day, weekday, month and two-digit
        /// year, the layout GetDeviceTime reads back. Example: 14:05:09 gives 9, 5 and 14 in the
        /// first three bytes. A failure is reported through SerialCommStatus. The hardware window
        /// shows the wait cursor meanwhile, so it must exist.
        /// </summary>
        internal bool SetSystemTime(DateTime MyDateTime)
        {
            hardwareSettingsWindow.Cursor = Cursors.Wait;
            byte[] deviceTime = new byte[7];
            deviceTime[0] = (byte)MyDateTime.Second;
            deviceTime[1] = (byte)MyDateTime.Minute;
            deviceTime[2] = (byte)MyDateTime.Hour;
            deviceTime[3] = (byte)MyDateTime.Day;
            // DayOfWeek counts from Sunday as 0.
            deviceTime[4] = (byte)MyDateTime.DayOfWeek;
            deviceTime[5] = (byte)MyDateTime.Month;
            // The yy format gives the two-digit year, parsed as a byte.
            deviceTime[6] = byte.Parse(MyDateTime.ToString("yy"));
            // A false result leads to SerialCommStatus, which shows the reason.
            if (quamerixDevice.SetRtcDateAndTime(deviceTime))
            {
                hardwareSettingsWindow.Cursor = Cursors.Arrow;
                return true;
            }
            else
            {
                SerialCommStatus();
                hardwareSettingsWindow.Cursor = Cursors.Arrow;
                return false;
            }
        }

        private void HwsetupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            displayHardwareSetupWindow();
        }
        private void AppsetupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            applicationWindow();
        }
        private void printMenuItem_Click(object sender, RoutedEventArgs e)
        {
            dataViewsPage.Print();
        }
        private void GetStartedMenu_Click(object sender, RoutedEventArgs e)
        {
            homePage.DisplayAboutWindow();
        }

        private void HelpMenu_Click(object sender, RoutedEventArgs e)
        {
            homePage.OpenHelpFile();
        }

        /// <summary>
        /// After every navigation the data page is laid out and its grid selection cleared, even
        /// when the home page was the target.
        /// </summary>
        private void ContentFrame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ContentFrame.UpdateLayout();
            dataViewsPage.UpdateLayout();
            dataViewsPage.dataGrid.ClearSelection();
            this.InvalidateVisual();
        }

        private void ViewLogItem_Click(object sender, RoutedEventArgs e)
        {
            LogWindow logWindow = new LogWindow();
            logWindow.Owner = this;
            logWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            logWindow.ShowDialog();
            ExtensionMethods.Refresh(logWindow);
        }

        private void ContentFrame_ContentRendered(object sender, EventArgs e)
        {
            this.UpdateLayout();
        }

        #region MMS2 Window Event Handlers
        /// <summary>
        /// Routes the standard application commands. Save, Print and Copy act only when their menu
        /// item is enabled, so keyboard shortcuts follow the same rules as the menus; New and Open
        /// enable the graph menu and hand over to the home page.
        /// </summary>
        private void CommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Command.Equals(ApplicationCommands.New))
            {
                GrpahCurrentResultsMenu.IsEnabled = true;
                homePage.CreateNewFile();
            }
            else if (e.Command.Equals(ApplicationCommands.Open))
            {
                GrpahCurrentResultsMenu.IsEnabled = true;
                homePage.OpenExistingFile();
            }
            else if (e.Command.Equals(ApplicationCommands.Save))
            {//save the current file
                if(SaveMenu.IsEnabled)
                {
                    dataViewsPage.SaveAsFile();
                }
                    
            }
            else if (e.Command.Equals(ApplicationCommands.Print))
            {
                if(PrintMenu.IsEnabled)
                { 
                    dataViewsPage.Print(); 
                }
            }
            else if (e.Command.Equals(ApplicationCommands.Close))
            {
                // Close raises the Closing handler, which runs the shutdown steps.
                Close();
            }
            else if (e.Command.Equals(ApplicationCommands.Copy))
            {
                if(CopyMenu.IsEnabled)
                {
                    dataViewsPage.CopyGraph();
                }
            }
        }

        /// <summary>
        /// The software update check starts once the window has loaded.
        /// </summary>
        private void NorlaDorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            homePage.checkForSoftwareUpdates();
        }

        /// <summary>
        /// Saves pending hardware settings, closes that window, releases the serial port and the
        /// device object, closes the report and shuts the application down. If any step throws, the
        /// error is shown and closing goes ahead.
        /// </summary>
        private void NorlaDorWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
                try
                {
                    hardwareSettingsWindow.Savepending();
                    hardwareSettingsWindow.Close();
                    quamerixDevice.ClosePort();
                    quamerixDevice.Dispose();
                    // With explicit shutdown mode the application does not end on its own as
                    // windows close, so Shutdown below ends it.
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    dataViewsPage.CloseReport();
                    Application.Current.Shutdown();
                }
                catch (SystemException systemException)
                {
                    System.Windows.MessageBox.Show(systemException.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Cancel is set to false so the window still closes after an error.
                    e.Cancel = false;
                }
            
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Same teardown as the closing handler, followed by Environment.Exit.
        /// </summary>
        private void ExitMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                hardwareSettingsWindow.Savepending();
                hardwareSettingsWindow.Close();
                quamerixDevice.ClosePort();
                quamerixDevice.Dispose();
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown();
                dataViewsPage.CloseReport();
                // Environment.Exit ends the process at once with the current exit code.
                Environment.Exit(Environment.ExitCode);
            }
            catch (Exception exception)
            {
                System.Windows.MessageBox.Show(exception.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        #endregion
        /// <summary>
        /// Sets the fourteen-column headers for a CSV document in the user's units, with the same
        /// captions, widths and column moves as the 8800 and 9800 device path, then stores the
        /// header list and resets HumidityCalcationValue to 0.
        /// </summary>
        public void changeCSVHdr(string dewPointColumnHeader)
        {
            string[] columnHeaders = QuamerixData.ColumnsHeaders.Split(',');
            dataViewsPage.dataGrid.ColumnHeadersHeight = 65;
            dataViewsPage.dataGrid.Columns[0].HeaderText = Properties.Resources.JobNumberDataViewHeading;//Job no
            dataViewsPage.dataGrid.Columns[1].HeaderText = Properties.Resources.DateTimeHeading;//Date & Time
            dataViewsPage.dataGrid.Columns[2].HeaderText = columnHeaders[2].ToString();//RH
            dataViewsPage.dataGrid.Columns[4].HeaderText = Properties.Resources.HeadingRH;//RH
            if (Properties.Settings.Default.TemperatureInCelsius)
            {
                dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TaiDegCDataViewHeading;//Ta
                dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TdewDegCDataViewHeading;//Tdew/W.B
                dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.TsIRDegCDataViewHeading;//TsIR
                dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.TsDegCDataViewHeading;//Ts
                dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.EnthalpykiloJouleskgDataViewHeading;//Enthalpy
                dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.ABSHumidityGramsPerkgDataViewHeading;//Abs Humidity
                dataViewsPage.dataGrid.Columns[11].HeaderText = Properties.Resources.VapourPressureKiloPascalsDataViewHeading;//Vapour Pressure
                dataViewsPage.dataGrid.Columns[12].HeaderText = Properties.Resources.TDiffDegCDataViewHeading;//TDiff
            }
            else//ImperialUnits
            {
                dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TaiDegFDataViewHeading;//Ta
                dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TdewDegFDataViewHeading;//Tdew/W.B
                dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.TsIRDegFDataViewHeading;//TsIR
                dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.TsDegFDataViewHeading;//Ts
                dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.EnthalpyBtuPerPoundDataViewDataView;//Enthalpy
                dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.ABSHumidityGramsPerPoundDataView;//Abs Humidity
                dataViewsPage.dataGrid.Columns[11].HeaderText = Properties.Resources.VapourPressureInInchesOfMercuryDataView;//Vapour Pressure
                dataViewsPage.dataGrid.Columns[12].HeaderText = Properties.Resources.TDiffDegFDataViewHeading;//TDiff
            }
            // Columns 10 to 12 take column 13's width plus 5 before column 13 itself grows by 10,
            // so each call widens column 13 further.
            dataViewsPage.dataGrid.Columns[10].Width = dataViewsPage.dataGrid.Columns[13].Width + 5;
            dataViewsPage.dataGrid.Columns[11].Width = dataViewsPage.dataGrid.Columns[13].Width + 5;
            dataViewsPage.dataGrid.Columns[12].Width = dataViewsPage.dataGrid.Columns[13].Width + 5;
            dataViewsPage.dataGrid.Columns[13].Width = dataViewsPage.dataGrid.Columns[13].Width + 10;
            dataViewsPage.dataGrid.Columns[13].HeaderText = Properties.Resources.SerialNumber;//Device serial number
            dataViewsPage.dataGrid.Columns["Rel"].DisplayIndex = 2;
            dataViewsPage.dataGrid.Columns["Wme"].DisplayIndex = 3;

            string columnHeadersText = string.Empty;
            foreach (string item in columnHeaders)
                // The name after the trailing comma is empty; skipping it keeps one trailing comma.
                if (item.Length > 0)
                    columnHeadersText = columnHeadersText + item + ",";

            // The stored header list and the reset value are saved at once.
            QuamerixData.ColumnsHeaders = columnHeadersText;
            Properties.Settings.Default.HumidityCalcationValue = 0;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Twelve-column variant: humidity in column 2, temperatures and derived values in columns
        /// 3 to 10, serial number in column 11.
        /// </summary>
        public void changeCSVHdrH(string dewPointColumnHeader)
        {
            // Reads and rewrites the fourteen-value header list, as the other header routines do.
            string[] columnHeaders = QuamerixData.ColumnsHeaders.Split(',');
            dataViewsPage.dataGrid.ColumnHeadersHeight = 65;
            dataViewsPage.dataGrid.Columns[0].HeaderText = Properties.Resources.JobNumberDataViewHeading;//Job no
            dataViewsPage.dataGrid.Columns[1].HeaderText = Properties.Resources.DateTimeHeading;//Date & Time
            dataViewsPage.dataGrid.Columns[2].HeaderText = Properties.Resources.HeadingRH;//RH
            if (Properties.Settings.Default.TemperatureInCelsius)
            {
                dataViewsPage.dataGrid.Columns[3].HeaderText = Properties.Resources.TaiDegCDataViewHeading;//Ta
                dataViewsPage.dataGrid.Columns[4].HeaderText = Properties.Resources.TdewDegCDataViewHeading;//Tdew/W.B
                dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TsIRDegCDataViewHeading;//TsIR
                dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TsDegCDataViewHeading;//Ts
                dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.EnthalpykiloJouleskgDataViewHeading;//Enthalpy
                dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.ABSHumidityGramsPerkgDataViewHeading;//Abs Humidity
                dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.VapourPressureKiloPascalsDataViewHeading;//Vapour Pressure
                dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.TDiffDegCDataViewHeading;//TDiff
            }
            else//ImperialUnits
            {
                dataViewsPage.dataGrid.Columns[3].HeaderText = Properties.Resources.TaiDegFDataViewHeading;//Ta
                dataViewsPage.dataGrid.Columns[4].HeaderText = Properties.Resources.TdewDegFDataViewHeading;//Tdew/W.B
                dataViewsPage.dataGrid.Columns[5].HeaderText = Properties.Resources.TsIRDegFDataViewHeading;//TsIR
                dataViewsPage.dataGrid.Columns[6].HeaderText = Properties.Resources.TsDegFDataViewHeading;//Ts
                dataViewsPage.dataGrid.Columns[7].HeaderText = Properties.Resources.EnthalpyBtuPerPoundDataViewDataView;//Enthalpy
                dataViewsPage.dataGrid.Columns[8].HeaderText = Properties.Resources.ABSHumidityGramsPerPoundDataView;//Abs Humidity
                dataViewsPage.dataGrid.Columns[9].HeaderText = Properties.Resources.VapourPressureInInchesOfMercuryDataView;//Vapour Pressure
                dataViewsPage.dataGrid.Columns[10].HeaderText = Properties.Resources.TDiffDegFDataViewHeading;//TDiff
            }


            dataViewsPage.dataGrid.Columns[11].HeaderText = Properties.Resources.SerialNumber;//Device serial number

            string columnHeadersText = string.Empty;
            foreach (string item in columnHeaders)
                // The name after the trailing comma is empty; skipping it keeps one trailing comma.
                if (item.Length > 0)
                    columnHeadersText = columnHeadersText + item + ",";

            QuamerixData.ColumnsHeaders = columnHeadersText;
            Properties.Settings.Default.HumidityCalcationValue = 0;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Opens the update popup; without a working network the confirm button is disabled first,
        /// whatever state DeviceConnected left it in.
        /// </summary>
        internal void showfwupdpopup()
        {
            if (!IsNwConWorking)
                ConfirmFWUpdBtn.IsEnabled = false;
            ShowFirmwareUpdatePopupModalDialog(true);
        }

        private void FirmwareUpdatePopup_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Refreshes the catalogue while the network is marked working: downloads again, rereads
        /// both entries and the version list for the stored device, and refills the popup. An
        /// invalid result clears the popup. The wait cursor is always reset.
        /// </summary>
        internal void ReGetAllXmlFile()
        {
            try
            {
                // With the network marked down nothing is refreshed; only the cursor reset in
                // finally runs.
                if (IsNwConWorking)
                {
                    ShowWaitCursor(true);
                    bool isreallxmlvalid = RedownloadAllFWXmlFile();
                    if (isreallxmlvalid)
                    {
                        //Read hex file Details
                        connecteddevchxfinfo = GetDeviceFWHexFile(MainWindow.ConDevName, MainWindow.ConDevLang, MainWindow.ConDevVer);
                        // Both entries are reread with the stored device details;
                        // GetAllAvailableVersionNumbers then replaces AllVersions.
                        latesthxfinfo = GetDeviceFWHexFile(MainWindow.ConDevName, MainWindow.ConDevLang);
                        //Get the available firmware Versions to populate in combo box
                        AllVersions = GetAllAvailableVersionNumbers(MainWindow.ConDevName, MainWindow.ConDevLang);
                        App.NewFirmwareversion = new System.Version(latesthxfinfo.vernum);
                        if (AllVersions.Count > 0)
                        {
                            AvaiVersComboBox.Items.Clear();
                            foreach (var avavers in AllVersions)
                                AvaiVersComboBox.Items.Add(avavers);
                            if (AvaiVersComboBox.HasItems)
                                AvaiVersComboBox.SelectedIndex = AvaiVersComboBox.Items.Count - 1;
                            DevNameTxtBox.Text = ConnectedDeviceDispName(ConDevName);
                            if ((!string.IsNullOrWhiteSpace(ConDevName)) && (string.Compare(ConDevName, "MMS2_Old", true) == 0 || string.Compare(ConDevName, "MMS2_New", true) == 0))
                            {
                                // The language is derived again from the stored version rather
                                // than taken from ConDevLang.
                                LangTxtBox.Text = GetConnectedDeviceLang(ConDevVer);
                            }
                            else
                            {
                                LangTxtBox.Text = "English";
                            }

                            VNTxtBox.Text = ConDevVer;
                            FWLocTxtBox.Text = connecteddevchxfinfo.hexfilepath;
                            FWFileNameTxtBox.Text = connecteddevchxfinfo.hexfilename;

                            // Here the confirm button is enabled whenever versions are found,
                            // whether the fresh download or the local copy was read.
                            ConfirmFWUpdBtn.IsEnabled = true;
                            App.Isallxmlfilecurreadvalid = true;
                        }
                        else
                        {
                            App.Isallxmlfilecurreadvalid = false;
                            ConfirmFWUpdBtn.IsEnabled = false;
                        }

                        if ((!string.IsNullOrWhiteSpace(ConDevName)) && (string.Compare(ConDevName, "MMS2_Old", true) == 0 || string.Compare(ConDevName, "MMS2_New", true) == 0))
                        {
                            LangTxtBlk.Visibility = System.Windows.Visibility.Visible;
                            LangTxtBox.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            LangTxtBlk.Visibility = System.Windows.Visibility.Hidden;
                            LangTxtBox.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else
                    {
                        // An invalid or missing catalogue empties the popup.
                        App.Isallxmlfilecurreadvalid = false;
                        ClearFwUpdPopupData();
                    }
                }
            }
            finally
            {
                ShowWaitCursor(false);
            }
        }

        /// <summary>
        /// Downloads the catalogue again and sets IsNwConWorking from the result, tries the local
        /// copy on failure, and validates whichever file AllFwXMLLocalLocation now points to.
        /// Returns false at once when the network is already marked down or the stored name or
        /// language is blank.
        /// </summary>
        private bool RedownloadAllFWXmlFile()
        {
            bool IsAllXmlDownloaded = false;
            bool Uselocalxmlfile = false;
            bool isreallxmlvalid = false;
                if (IsNwConWorking)
                {

                    IsAllXmlDownloaded = DownloadAllFWXmlFile(MainWindow.URILocation);

                    // A failed download marks the network as down, so later refreshes are refused
                    // until DeviceConnected succeeds again.
                    if (IsAllXmlDownloaded) IsNwConWorking = true;
                    else IsNwConWorking = false;

                    Uselocalxmlfile = false;
                    if (!IsAllXmlDownloaded)
                    {
                        //This function returns true if the file is locally available in 
                        //Local AllFwXMLLocalLocation is MainWindow's
                        Uselocalxmlfile = CanUseLocalAllFwXmlFile();
                    }
                    isreallxmlvalid = false;
                    if (!string.IsNullOrWhiteSpace(ConDevName) && !string.IsNullOrWhiteSpace(ConDevLang))
                        isreallxmlvalid = IsAllXmlDataValid(ConDevName, ConDevLang);
                    if (!isreallxmlvalid)
                    {
                        return isreallxmlvalid;
                    }
                }
            return isreallxmlvalid;
        }

        /// <summary>
        /// Installs the version chosen in the combo box: latesthxfinfo is replaced with that
        /// version's entry, both update flags are set so UpgradeDeviceFirmware runs its prompt
        /// stage, and the popup closes before the update starts.
        /// </summary>
        private void ConfirmFWUpdBtn_Click(object sender, RoutedEventArgs e)
        {
            if (IsNwConWorking)
            {
                if (AllVersions.Count > 0)
                {
                    // The selected item is read directly, so one has to be selected.
                    string selecteditem = AvaiVersComboBox.SelectedItem.ToString();
                    if (!string.IsNullOrWhiteSpace(selecteditem))
                    {
                        latesthxfinfo = GetDeviceFWHexFile(ConDevName, ConDevLang, selecteditem.Trim());
                        // Cleared again in UpgradeDeviceFirmware's finally block.
                        App.fwUpdateninprogress = true;
                        App.fwUpdate = true;
                        // Closing the popup re-enables the main grid before the prompts appear.
                        ShowFirmwareUpdatePopupModalDialog(false);
                        UpgradeDeviceFirmware();
                    }
                }
            }
        }

        private void CancelFWUpdBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowFirmwareUpdatePopupModalDialog(false);


        }

        /// <summary>
        /// The popup is not a window, so the main grid is disabled while it is open to keep the
        /// rest of the window from taking input.
        /// </summary>
        private void ShowFirmwareUpdatePopupModalDialog(bool bShow)
        {
            this.FirmwareUpdatePopup.IsOpen = bShow;
            MainGridPanel.IsEnabled = !bShow;
        }

        /// <summary>
        /// Shows the catalogue comment of the selected version. The lookup goes through
        /// GetDeviceFWHexFile, which rewrites AllVersions to hold only this version; the combo box
        /// keeps its own copy of the items, so its list is unchanged.
        /// </summary>
        private void AvaiVersComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Show the comment of the selected firmware version
            if (IsNwConWorking && AllVersions.Count > 0)
            {
                if (AvaiVersComboBox.SelectedItem != null)
                {
                    string selecteditem = AvaiVersComboBox.SelectedItem.ToString();
                    if (!string.IsNullOrWhiteSpace(selecteditem))
                    {
                        FwHexFileInfo selectedhxfinfo = GetDeviceFWHexFile(ConDevName, ConDevLang, selecteditem.Trim());
                        VNCommentTxtBox.Text = selectedhxfinfo.vercomment;
                    }
                }
            }
        }

        /// <summary>
        /// Opens or closes the download progress popup, filling the source and target texts only
        /// when opening; it does nothing while the popup does not exist.
        /// </summary>
        private void ShowCopyFileProgressbar(bool showprogsbar, string srcloc="", string dstloc="")
        {
            if (FileCopyProgressPopup!=null)
            {
                FileCopyProgressPopup.IsOpen = showprogsbar;
                if (showprogsbar) 
                {
                    SrcFileBlkTxtBox.Text = srcloc;
                    DstFileBlkTxtBox.Text = dstloc;
                }
            }
        }

        /// <summary>
        /// Builds the full local path for a downloaded firmware file and rejects names that do not
        /// land strictly inside folder. A trailing separator is added so a sibling folder sharing
        /// the prefix cannot pass the StartsWith test. Example: folder C:\app\X with fw.hex gives
        /// C:\app\X\fw.hex; ..\fw.hex resolves to C:\app\fw.hex and throws, as does a null or empty
        /// name, which resolves to the folder itself.
        /// </summary>
        private static string GetFirmwareLocalPath(string folder, string fileName)
        {
            string fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullFolder += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(fullFolder, fileName ?? string.Empty));
            // The comparison ignores case, matching how Windows treats paths.
            if (!fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase) || fullPath.Length == fullFolder.Length)
                throw new InvalidDataException(Properties.Resources.DataIsNotValid);
            return fullPath;
        }

        private void FileCopyProgressPopup_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion

    }
}
