using EvnoBex.Core.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace EvnoBex
{
    /// <summary>
    /// Логика взаимодействия для AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Stays null until a download succeeds and parses, so the hint stays hidden and the
        /// hyperlink does nothing until then.
        /// </summary>
        private VersionModel remoteVersion = null;

        public AboutWindow()
        {
            InitializeComponent();
        }

        #region EVENTS

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textVersionDownload.Visibility = Visibility.Hidden;
            SetupView();
            // CheckRemoteVersion is async void, so the dialog is shown without waiting; the await
            // resumes on the WPF dispatcher, which lets UpdateVersionDownload touch controls
            // safely.
            CheckRemoteVersion();
        }

        #endregion


        #region HANDLERS

        private void SetupView()
        {
            textBlockDescription.Text = GetAssemblyDescription();
            textBlockVersion.Text = string.Format("Версия: {0}", Assembly.GetExecutingAssembly().GetName().Version);
            textBlockCopyright.Text = GetAssemblyCopyright();
        }

        private async void CheckRemoteVersion()
        {
            using (WebClient client = new WebClient())
            {
                // These ServicePointManager values are process-wide and must be set before the
                // request starts; they also apply to any later web request the program makes.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // A network failure or bad JSON is caught here and leaves remoteVersion unchanged,
                // so the hint stays hidden and nothing is reported.
                try
                {
                    string res = await client.DownloadStringTaskAsync("https://dists.example/LabelPrinter/version.json");
                    remoteVersion = JsonConvert.DeserializeObject<VersionModel>(res);
                }
                catch(Exception exc)
                { }
            }
            UpdateVersionDownload();
        }

        private void UpdateVersionDownload()
        {
            // Example: remote Code 3 with local VersionCode 1 shows the hint, and equal codes such
            // as 1 and 1 hide it.
            if (remoteVersion == null || remoteVersion.Code <= Properties.Settings.Default.VersionCode)
            {
                textVersionDownload.Visibility = Visibility.Hidden;
                return;
            }
            textVersionDownload.Visibility = Visibility.Visible;
        }

        private string GetAssemblyDescription()
        {
            // Only the first attribute is used, and an assembly without one yields an empty
            // string.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                AssemblyDescriptionAttribute descriptionAttribute = (AssemblyDescriptionAttribute)attributes[0];
                if (descriptionAttribute.Description != "")
                {
                    return descriptionAttribute.Description;
                }
            }

            return string.Empty;
        }

        private string GetAssemblyCopyright()
        {
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

            if (attributes.Length > 0)
            {
                AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute)attributes[0];
                return copyrightAttribute.Copyright;
            }

            return string.Empty;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Before a remote record has been parsed, clicking the link has no effect.
            if (remoteVersion != null)
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "https://dists.example/LabelPrinter/InstallerEvnoBex.zip";
                psi.UseShellExecute = true;
                Process.Start(psi);
            }
        }

        #endregion
    }
}
