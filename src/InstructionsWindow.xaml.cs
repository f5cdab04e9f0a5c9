/*
 * Backs a window that shows an HTML instructions page and can start a helper executable. Both
 * files are found in a Content folder beside the entry assembly. The constructor sets the title
 * and button captions from localized resources, and the click handlers launch the program or close
 * the window.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using System.CodeDom;
using System.Windows.Markup;


namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for InstructionsWindow.xaml
    /// </summary>
   
    partial class InstructionsWindow : Window
    {
        
        internal InstructionsWindow()
        {
            InitializeComponent();
            this.QuamerixInstructionWindow.Title = NorlaDor.Properties.Resources.NorlaDorInstruction;
            this.Launch.Content = NorlaDor.Properties.Resources.Launch;
            this.CloseButton.Content = NorlaDor.Properties.Resources.Close;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // The page path is built from the entry assembly's directory, so it does not depend on
            // the current working directory.
            webBrowser.Navigate(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Content\\Instructions.htm");

        }

        private void Launch_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Content\\HIDBootLoader.exe";
                Process.Start(startInfo);
            }
            catch (SystemException exception)
            {
                App.MessageBox(exception.Message);
            }
        

        }


        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
