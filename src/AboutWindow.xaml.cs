/*
 * Builds the about dialog's whole display in the constructor. Every caption comes from the
 * localized resources. The model labels are picked from App.deviceNo and blanked when
 * App.IsDeviceConnected is false. The version shown comes from the ClickOnce deployment when the
 * program is network-deployed, and from the executing assembly otherwise. The support link opens
 * in the system's default handler, and the instructions button opens a modal child window owned by
 * this dialog.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;


using System.Reflection;
using System.Net.NetworkInformation;
using System.Deployment.Application;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    internal partial class AboutWindow : Window
    {
        HomePage homePage;
        internal AboutWindow(HomePage homePage)
        {
            this.homePage = homePage;
            InitializeComponent();

            AboutNorlaDorWindow.Title = NorlaDor.Properties.Resources.AboutNorlaDor;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The cast succeeds only if the HomePage's parent is a Window or null; the CenterOwner
            // setting above centers the dialog over this owner when it is shown.
            this.Owner = (Window)homePage.Parent;
            AboutWindowTitle.Content = NorlaDor.Properties.Resources.AboutNorlaDor;
            QuamerixCaption.Content = NorlaDor.Properties.Resources.ProtimeteMMS2;
            MMS2Caption.Content = NorlaDor.Properties.Resources.Mms2;
            // The device number chooses both model captions, which overwrites the default set just
            // above; for example "7750" shows Hygromaster2 and BLD7750, and any unrecognised
            // number leaves both blank.
            if (App.deviceNo == "8800")
            {
                BLDCaption.Content = "BLD8800";
                MMS2Caption.Content = "MMS2";
            }
            else if (App.deviceNo == "7750")
            {
                BLDCaption.Content = "BLD7750";
                MMS2Caption.Content = "Hygromaster2";
            }
            else if(App.deviceNo == "9800")
            {
                BLDCaption.Content = "BLD9800";
                MMS2Caption.Content = "MMS3";
            }
            else
            {
                BLDCaption.Content = "";
                MMS2Caption.Content = "";
            }
            // This check comes after the mapping, so a disconnected meter always shows no model,
            // whatever deviceNo holds.
            if(!App.IsDeviceConnected)
            {
                BLDCaption.Content = "";
                MMS2Caption.Content = "";
            }

            // CurrentDeployment throws when the program is not network-deployed, so
            // IsNetworkDeployed must be checked first.
            Version applicationVersion = ApplicationDeployment.IsNetworkDeployed ? ApplicationDeployment.CurrentDeployment.CurrentVersion : Assembly.GetExecutingAssembly().GetName().Version;
            RightsAndVersion.Text = NorlaDor.Properties.Resources.RightsAndVersion;
            RightsAndVersion1.Text = NorlaDor.Properties.Resources.RightsAndVersion1;
            // The version is appended after a single space in its dotted Version.ToString form.
            RightsAndVersion2.Text = NorlaDor.Properties.Resources.RightsAndVersion2 + " " +applicationVersion;
            Support.Text = NorlaDor.Properties.Resources.Support;
            CopyrightCaption.Text = NorlaDor.Properties.Resources.Copyright;
            CheckForUpdates.Content = NorlaDor.Properties.Resources.CheckForUpdates;
            InstructionsForUpgrading.Content = NorlaDor.Properties.Resources.InstructionsForUpgradingFirmware;
            CloseButton.Content = NorlaDor.Properties.Resources.Close;
        }

        private void CheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            homePage.SoftwareUpdates_Click(sender, e);
        }

        private void Instructions_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this dialog until the instructions window closes, and the owner
            // lets CenterOwner place it over this dialog.
            InstructionsWindow instructionsWindow = new InstructionsWindow();
            instructionsWindow.Owner = this;
            instructionsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            instructionsWindow.ShowDialog();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // On .NET Framework, ProcessStartInfo uses the shell by default, so the URI opens in
            // the registered browser; marking the event handled stops the Hyperlink from
            // navigating on its own.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void AboutNorlaDorWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }

}
