/*
 * Shows the about dialog, filling it with the embedded license text and with the company name and
 * product version read from the running assembly's file version information.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace MaDoVi.Windows
{
    /// <summary>
    /// AboutDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();

            //-----------------------
            //	ライセンス表示
            //-----------------------
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MaDoVi.Resources.licenses.txt"))
            using (var sr = new System.IO.StreamReader(stream!))
            {
                LicenseTextBlock.Text = sr.ReadToEnd();
            }

            //----------------------
            //	Version情報
            //----------------------
            var ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            txtAuthor.Text = ver.CompanyName;
            txtVersion.Text = ver.ProductVersion;
        }

        //--------------------------
        //	UIイベントリスナ
        //--------------------------
        private void ManualPage_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the operating system open the link's URI with its default
            // handler; Process.Start cannot launch a URL directly without it.
            var ps = new ProcessStartInfo(e.Uri.ToString());
            ps.UseShellExecute = true;
            Process.Start(ps);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true to the caller.
            DialogResult = true;
            Close();
        }


    }
}
