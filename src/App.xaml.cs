/*
 * On startup, migrates user settings once: UpgradeRequired defaults to true, so the first run
 * calls Upgrade, clears the flag and saves it, and later runs skip this.
 */
using System.Windows;

namespace EvnoBex
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            UpgradeProperties();
        }

        #region HANDLERS

        private void UpgradeProperties()
        {
            Properties.Settings settings = EvnoBex.Properties.Settings.Default;

            if (settings.UpgradeRequired)
            {
                settings.Upgrade();
                settings.UpgradeRequired = false;
                settings.Save();
            }
        }

        #endregion
    }
}
