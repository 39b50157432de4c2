/*
 * Keeps the label JSON from a .csl file in JsonLabel, shows its preview image, size and counts,
 * and sends it to a PrinterLabelJsonTsc built from the saved settings. Text from the command line
 * or the open dialog goes through OpenFile, SetupLabel and UpdateView, then FillView and
 * UpdateLabelsCount. UpdateLabelsCount is the only place that turns the print button on.
 * PrinterLabelJson is rebuilt each time the settings dialog closes, so the next print uses the new
 * values.
 */
using EvnoBex.Core.Printer;
using EvnoBex.Core.Utils;
using CSharpJSON;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EvnoBex
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public PrinterLabelJsonBase PrinterLabelJson { get; private set; }
        public string JsonLabel { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
        }

        #region EVENTS

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetupPrinter();
            UpdateView();

            // Index 0 holds the executable path and index 1 the first real argument, which is
            // where a file opened from the shell arrives.
            string[] args = Environment.GetCommandLineArgs();
            if(args != null)
            {
                if(args.Length > 0)
                    {
                    string ext = ".csl";
                    string exePath = args[0];
                    // Registers .csl with this executable on any launch where it is not yet
                    // associated.
                    FileAssociation fa = new FileAssociation(Assembly.GetExecutingAssembly().GetName().Name, exePath);
                    if (!fa.IsAssociated(ext)) { fa.Associate(ext, "", ""); }
                }

            if (args.Length > 1)
                {
                    OpenFile(args[1]);
                }
            }
        }

        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            PrintJson(JsonLabel);
        }

        private void MenuFileExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void MenuFileOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = $"Ценники BravaFen (*.csl)|*.csl|Все файлы (*.*)|*.*"
            };
            if (dialog.ShowDialog() == true)
            {
                OpenFile(dialog.FileName);
            }
        }

        private void MenuFileClose_Click(object sender, RoutedEventArgs e)
        {
            // An empty label makes UpdateView clear the preview and disable printing.
            SetupLabel("");
            UpdateView();
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowPrinterSettings();
        }

        private void MenuHelpAbout_Click(object sender, RoutedEventArgs e)
        {
            ShowAboutWindow();
        }

        #endregion


        #region HANDLERS

        private void OpenFile(string path)
        {
            // A file that cannot be read is reported, and the label already open stays.
            try
            {
                // The text is shown only if reading succeeds; UpdateView decides between clearing
                // and filling the view.
                SetupLabel(File.ReadAllText(path));
                UpdateView();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SetupPrinter()
        {
            Properties.Settings settings = Properties.Settings.Default;
            PrinterLabelJson = new PrinterLabelJsonTsc(settings.PrinterName, settings.PrinterDpi, settings.PrintDirection, settings.PrinterGap, settings.PrintSpeed, settings.PrintDensity);
        }

        private void SetupLabel(string json)
        {
            JsonLabel = json;
            // JsonLabel is set before this check, and a parse error is only reported, so the text
            // stays set either way; FillView then parses it again and clears the view if it fails.
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    new JSONObject(json);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void UpdateView()
        {
            // Null or empty text clears the view; any other text goes to FillView.
            if (string.IsNullOrEmpty(JsonLabel))
            {
                ClearView();
                return;
            }
            FillView(JsonLabel);
        }

        private void ClearView()
        {
            imagePreview.Source = null;
            imagePreview.ToolTip = "";
            labelLabelSize.Content = "";
            labelProductsCount.Content = "0";
            labelLabelsCount.Content = "0";
            buttonPrint.IsEnabled = false;
        }

        private void FillView(string json)
        {
            try
            {
                JSONObject jObject = new JSONObject(json);

                // A missing label object yields an empty tooltip rather than an exception, through
                // the null-conditional and the ?? fallback.
                imagePreview.ToolTip = jObject.OptJSONObject("label")?.OptString("name", "") ?? "";
                
                string imageUrl = jObject.OptJSONObject("label")?.OptString("preview", "") ?? "";
                // An empty or relative preview string makes the absolute Uri constructor throw,
                // which only drops the preview and lets the size and counts still be shown.
                try
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(imageUrl, UriKind.Absolute);
                    bitmap.EndInit();
                    imagePreview.Source = bitmap;
                }
                catch
                {
                    imagePreview.Source = null;
                }

                JSONObject size = jObject.OptJSONObject("label")?.OptJSONObject("size");
                if (size != null)
                {
                    // Example: width "58" and height "40" display as "58x40".
                    labelLabelSize.Content = size.OptString("width","") + "x" + size.OptString("height", "");
                }
                else
                {
                    labelLabelSize.Content = "";
                }

                UpdateLabelsCount(jObject.OptJSONArray("list"));
            }
            catch (Exception exc)
            {
                // Any parse error resets every field and disables printing before reporting.
                ClearView();
                MessageBox.Show(exc.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resets counts and disables printing first, so a missing "list" leaves printing off. Each
        /// object entry adds its "repeat" value, with at least 1 per entry. Example: repeats 3, 0
        /// and missing give 3 + 1 + 1 = 5 labels for 3 products. An entry that is not an object
        /// counts as a product but adds no labels. Printing is enabled only when at least one label
        /// is counted.
        /// </summary>
        private void UpdateLabelsCount(JSONArray products)
        {
            labelProductsCount.Content = "0";
            labelLabelsCount.Content = "0";
            buttonPrint.IsEnabled = false;

            if (products != null)
            {
                int productsCount = products.Count;
                labelProductsCount.Content = productsCount.ToString();
                int labelsCount = 0;
                for (int i = 0; i < productsCount; i++)
                {
                    JSONObject product = products.OptJSONObject(i);
                    if (product != null)
                    {
                        labelsCount += Math.Max(product.OptInt("repeat", 0), 1);
                    }
                }
                if (labelsCount > 0)
                {
                    labelLabelsCount.Content = labelsCount.ToString();
                    buttonPrint.IsEnabled = true;
                }
            }
        }

        private void PrintJson(string json)
        {
            // Checks run in order: no label loaded, then no printer name configured, and only then
            // printing.
            if (string.IsNullOrEmpty(json))
            {
                MessageBox.Show("Выберите файл с ценниками.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (PrinterLabelJson == null || string.IsNullOrEmpty(PrinterLabelJson.Name))
            {
                // Choosing Yes opens the settings and then returns without printing, so the user
                // must press Print again.
                if(MessageBox.Show("Необходимо настроить принтер. Настроить его сейчас?", "Ошибка", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                {
                    ShowPrinterSettings();
                }
                return;
            }

            try
            {
                PrinterLabelJson.Print(json);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ShowPrinterSettings()
        {
            SettingsWindow settings = new SettingsWindow
            {
                Owner = this
            };
            settings.ShowDialog();
            // SettingsWindow saves every change as it happens, so rebuilding the printer here
            // picks up whatever was saved, however the dialog was closed.
            SetupPrinter();
        }

        private void ShowAboutWindow()
        {
            AboutWindow about = new AboutWindow
            {
                Owner = this
            };
            about.ShowDialog();
        }

        #endregion
    }
}
