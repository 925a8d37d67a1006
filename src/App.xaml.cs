/*
 * Creates and shows the main window, first handing it the full path of the first command-line
 * argument if that argument names an existing file that is not a directory.
 */
using System.IO;
using System.Windows;

namespace MaDoVi
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			var mainWindow = new MainWindow();
			
			// 引数処理
			if(e.Args.Length != 0){
				var fi = new FileInfo(e.Args[0]);
				if(fi.Exists && ((fi.Attributes & FileAttributes.Directory) == 0)){
					mainWindow.StartupFilePath = fi.FullName;
				}
			}
			

			mainWindow.Show();

		}
	}
}
