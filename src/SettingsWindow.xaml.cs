/*
 * Edits the printer settings and writes each change to Properties.Settings.Default at once, with
 * no confirm or cancel step. Window_Loaded fills the controls from saved values. Setting those
 * values raises the same change handlers, which write the values back. Dpi, gap and density accept
 * only input that starts with a digit. Speed accepts input that parses as a number once "0" is
 * appended. A value is saved only when the whole box parses, so an empty box leaves the previous
 * value saved.
 */
using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvnoBex
{
    /// <summary>
    /// Логика взаимодействия для SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        #region EVENTS
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetupData();
        }

        /// <summary>
        /// This also fires when SetupPrinters sets SelectedIndex, which saves the same name again.
        /// </summary>
        private void ComboBoxPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectPrinter(comboBoxPrinter.SelectedItem.ToString());
        }

        private void RadioButtonPrintDirection0_Checked(object sender, RoutedEventArgs e)
        {
            SavePrintDirection(0);
        }

        private void RadioButtonPrintDirection1_Checked(object sender, RoutedEventArgs e)
        {
            SavePrintDirection(1);
        }

        private void TextBoxDpi_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composed text is checked; a non-digit one is marked
            // handled and never reaches the box.
            if (!char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }

        private void TextBoxDpi_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TryParse fails on empty text or an int overflow such as "99999999999", and the last
            // saved dpi then stays.
            if (int.TryParse(textBoxDpi.Text, out int dpi)) { SaveDpi(dpi); }
        }

        private void TextBoxGap_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }

        private void TextBoxGap_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(textBoxGap.Text, out int gap)) { SaveGap(gap); }
        }

        private void TextBoxSpeed_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Appending "0" lets a lone separator or sign through while typing: "-" becomes "-0"
            // and parses, but "a" becomes "a0" and is rejected. Which separator passes depends on
            // the current culture.
            if (!double.TryParse(e.Text + "0", out double _))
            {
                e.Handled = true;
            }
        }

        private void TextBoxSpeed_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Parsed with the current culture, the same one that SetupSpeed uses to format the
            // saved value.
            if (double.TryParse(textBoxSpeed.Text, out double speed)) { SaveSpeed(speed); }
        }

        private void TextBoxDensity_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }

        private void TextBoxDensity_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(textBoxDensity.Text, out int density)) { SaveDensity(density); }
        }
        #endregion

        #region HANDLERS

        private void SetupData()
        {
            SetupPrinters();
            SetupDpi();
            SetupPrintDirection();
            SetupGap();
            SetupSpeed();
            SetupDensity();
        }

        private void SetupPrinters()
        {
            // The list is cleared and rebuilt from the installed printers.
            comboBoxPrinter.Items.Clear();

            PrinterSettings.StringCollection printers = PrinterSettings.InstalledPrinters;
            for (int i = 0; i < printers.Count; i++)
            {
                string printer = printers[i];
                comboBoxPrinter.Items.Add(printer);

                // The match is exact and case-sensitive. If the saved printer is not installed,
                // nothing is selected and the saved name is kept.
                if (string.Equals(Properties.Settings.Default.PrinterName, printer))
                {
                    comboBoxPrinter.SelectedIndex = i;
                }
            }
        }

        private void SetupDpi()
        {
            textBoxDpi.Text = Properties.Settings.Default.PrinterDpi.ToString();
        }

        private void SetupPrintDirection()
        {
            // Any saved value other than 0 is shown as direction 1.
            if (Properties.Settings.Default.PrintDirection == 0)
            {
                radioButtonPrintDirection0.IsChecked = true;
                radioButtonPrintDirection1.IsChecked = false;
            }
            else
            {
                radioButtonPrintDirection0.IsChecked = false;
                radioButtonPrintDirection1.IsChecked = true;
            }
        }

        private void SetupGap()
        {
            textBoxGap.Text = Properties.Settings.Default.PrinterGap.ToString();
        }

        private void SetupSpeed()
        {
            textBoxSpeed.Text = Properties.Settings.Default.PrintSpeed.ToString();
        }

        private void SetupDensity()
        {
            textBoxDensity.Text = Properties.Settings.Default.PrintDensity.ToString();
        }

        private void SelectPrinter(string name)
        {
            Properties.Settings.Default.PrinterName = name;
            // Every setter here calls Save at once, so each keystroke that parses persists, and
            // MainWindow reads the result after the dialog closes.
            Properties.Settings.Default.Save();
        }

        private void SaveDpi(int dpi)
        {
            Properties.Settings.Default.PrinterDpi = dpi;
            Properties.Settings.Default.Save();
        }

        private void SavePrintDirection(int direction)
        {
            Properties.Settings.Default.PrintDirection = direction;
            Properties.Settings.Default.Save();
        }

        private void SaveGap(int gap)
        {
            Properties.Settings.Default.PrinterGap = gap;
            Properties.Settings.Default.Save();
        }

        private void SaveSpeed(double speed)
        {
            Properties.Settings.Default.PrintSpeed = speed;
            Properties.Settings.Default.Save();
        }

        private void SaveDensity(int density)
        {
            Properties.Settings.Default.PrintDensity = density;
            Properties.Settings.Default.Save();
        }

        #endregion
    }
}
