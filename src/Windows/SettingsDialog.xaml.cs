/*
 * Edits the stored settings. The constructor fills the controls from AppConfigUtils.Load, OK
 * writes a fresh AppConfig built from the controls back to disk, and Cancel closes without saving.
 * The reload wait has no control of its own, so it is carried over from the currently stored
 * settings.
 */
using MaDoVi.Config;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace MaDoVi.Windows
{
    /// <summary>
    /// SettingsDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsDialog : Window
    {
        public SettingsDialog()
        {
            InitializeComponent();

            LoadSettings();


        }

        private void LoadSettings()
        {
            var conf = AppConfigUtils.Load();

            this.CheckUseFileSystemWatcher.IsChecked = conf.UseFileSystemWatcher;
            this.CssText.Text = conf.StyleSheet;
            // If the stored format matches none of these cases, this code checks no option.
            switch (conf.FilePathFormat)
            {
                case OpenedFilePathFormat.FileNameOnly:
                    this.OptionFileNameOnly.IsChecked = true;
                    break;
                case OpenedFilePathFormat.ParentDir:
                    this.OptionFileAndDir.IsChecked = true;
                    break;
                case OpenedFilePathFormat.FullPath:
                    this.OptionFileFullpath.IsChecked = true;
                    break;

            }
        }

        private void SaveSettings()
        {
            // The checked radio buttons map to formats in order; when neither of the first two is
            // checked, the full path is chosen.
            var filepathFormat =
                this.OptionFileNameOnly.IsChecked == true ? OpenedFilePathFormat.FileNameOnly :
                this.OptionFileAndDir.IsChecked == true ? OpenedFilePathFormat.ParentDir :
                OpenedFilePathFormat.FullPath;
            

            var conf = new AppConfig();
            conf.UseFileSystemWatcher = this.CheckUseFileSystemWatcher.IsChecked == true;
            conf.FilePathFormat = filepathFormat;
            conf.StyleSheet = CssText.Text;
            // Reads the wait from disk again, which gives the default of 1000 when no readable
            // file exists.
            conf.WaitTimeWhenReload = AppConfigUtils.Load().WaitTimeWhenReload;

            AppConfigUtils.SaveToJson(conf);
        }


        private void RestoreDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            using (var data = Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.CSS_PATH))
            {
                using (var sr = new StreamReader(data!))
                {
                    // Only refills the text box; the default CSS is stored only if OK is then
                    // pressed.
                    this.CssText.Text = sr.ReadToEnd();
                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            DialogResult = true;
            
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
