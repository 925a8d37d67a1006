/*
 * Hosts a WebView2 control that shows Markdown files. A file chosen from the menu, dropped on the
 * window or given at startup is navigated to directly, and each completed navigation then runs the
 * embedded marked script together with a conversion script that carries the configured CSS.
 * Settings are reread from disk at each open, reload and conversion, so changes apply without a
 * restart. When watching is enabled, a FileSystemWatcher on the open file triggers a delayed
 * reload, and the Reloading flag suppresses further change events until the next conversion
 * finishes.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics.X86;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Threading;

using MaDoVi.Config;
using MaDoVi.Resources;
using MaDoVi.Windows;

namespace MaDoVi
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{
		//-------------------
		//	プロパティ
		//-------------------
		public string? StartupFilePath
		{ get; set; }

		/// <summary>
		/// Set by the first change event and cleared only at the end of ConvertMarkdown, so a burst
		/// of writes yields a single reload.
		/// </summary>
		private bool Reloading = false;

		private FileSystemWatcher? watcher;

		//--------------------
		//	コンストラクタ
		//--------------------
		public MainWindow()
		{
			InitializeComponent();
		}


		//---------------------------------
		//	インスタンスメソッド
		//---------------------------------
		private bool IsMarkdownFile(object? o)
		{
			// Accepts exactly one path ending in .txt or .md, compared case-insensitively; for
			// example "Notes.MD" passes, while two dropped files fail.
			var ss = o as string[];
			if (ss == null) return false;
			if (ss.Length != 1) return false;
			var file = ss[0].ToLower();
			return (file.EndsWith(".txt") || file.EndsWith(".md"));
		}

		private void OpenFile()
		{
			var ofd = new OpenFileDialog();
			ofd.Multiselect = false;
			ofd.FilterIndex = 1;
			ofd.Filter = "Markdown Files (*.md)|*.md";
			var ret = ofd.ShowDialog();
			if (ret == true)
			{
				OpenFile(ofd.FileName);
			}
		}


		/// <summary>
		/// ファイルを開く
		/// </summary>
		/// <param name="path"></param>
		private void OpenFile(string path)
		{
			// Navigation needs an initialized CoreWebView2, which is why the startup file is
			// opened from the first NavigationCompleted event rather than from App.
			if (Edge.CoreWebView2 == null) return;

			var fi = new FileInfo(path);
			// ファイル名チェック
			if(!IsMarkdownFile(new string[] { path }))
			{
                // A rejected file leaves the current page loaded and only reports the file name in
                // the title.
                Title = string.Format(Strings.MAIN_WINDOW_NOT_MARKDOWN, fi.Name);
                return;
            }
			
			
			// 設定の変更が生じていたらすぐ反映させておく
			var conf = AppConfigUtils.Load();

			Title = CreateFileNameView(fi, conf) + " - MaDoVi";

			// FileSystemWatchを必要に応じて起動
			if(watcher != null)
			{
				// The previous watcher is always stopped before a new file opens, even when
				// watching is now turned off.
				EndWatcher(watcher);
			}
			if (conf.UseFileSystemWatcher)
			{
				watcher = StartWatcher(fi);
			}

			// When this navigation completes, Edge_NavigationCompleted fires and renders the page.
			Edge.CoreWebView2.Navigate(path);
		}


		//===========================
		//	※　FileSystemWatcher
		//===========================
		private FileSystemWatcher StartWatcher(FileInfo target)
		{
			var watcher = new FileSystemWatcher(target.Directory!.FullName);
			watcher.Filter = target.Name;
			// Watches only last-write changes to this one file name within its folder.
			watcher.NotifyFilter = NotifyFilters.LastWrite;
			watcher.Changed += Watcher_Changed;
			watcher.EnableRaisingEvents = true;
			return watcher;
		}

		private void EndWatcher(FileSystemWatcher watcher)
		{
			watcher.EnableRaisingEvents = false;
			watcher.Changed -= Watcher_Changed;
			watcher.Dispose();
        }

		/// <summary>
		/// ファイル変更イベントをハンドリングするリスナ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Watcher_Changed(object sender, FileSystemEventArgs e)
		{
			if (Reloading) return;
			Reloading = true;
			
			// Runs on the watcher's worker thread, so sleeping here delays the reload without
			// blocking the UI; the reload itself has to go through the Dispatcher.
			Thread.Sleep(AppConfigUtils.Load().WaitTimeWhenReload);
			this.Dispatcher.BeginInvoke(() =>
			{
				this.Edge.Reload();
			});
			
			
		}


		//============================
		//	ＪＳ実行関連のメソッド
		//============================
		private string LoadTextResource(string path)
		{
			using (var data = Assembly.GetExecutingAssembly().GetManifestResourceStream(path))
			{
				using (var sr = new StreamReader(data!))
				{
					return sr.ReadToEnd();
				}
			}
		}
		private async void ConvertMarkdown()
		{
			var conf = AppConfigUtils.Load();
			
			// JSのリソースを読み込む
			string marked_js= LoadTextResource(Constants.MARKED_JS_PATH);
			string convert_js =LoadTextResource(Constants.CONVERT_JS_PATH);
			// Inserts the stylesheet text in place of the %%CSS%% marker before the scripts run.
			convert_js = convert_js.Replace("%%CSS%%", conf.StyleSheet);


			// スクリプトを実行する
			await Edge.ExecuteScriptAsync(marked_js + convert_js);
			Reloading = false;
        }







		//---------------------
		//	メニュー系
		//---------------------
		private string CreateFileNameView(FileInfo fi, AppConfig conf)
		{
			switch (conf.FilePathFormat)
			{
				case OpenedFilePathFormat.FileNameOnly:
					return fi.Name;
				case OpenedFilePathFormat.FullPath:
					return fi.FullName;
				case OpenedFilePathFormat.ParentDir:
					// Keeps the last folder segment. For C:\docs\readme.md, LastIndexOf gives 2,
					// so the result is docs/readme.md; for a file directly under C:\ it is
					// /readme.md.
					return fi.DirectoryName!.Substring(fi.DirectoryName.LastIndexOf('\\') + 1) + "/" + fi.Name;
				default:
					return fi.Name;
			}
		}

		private void ExitApplication()
		{
			Application.Current.Shutdown();
		}

        //--------------------------
        //	UIイベントリスナ
        //--------------------------
        private void Edge_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // On the first completed navigation after startup, a pending startup file is opened
            // and then cleared; every other completed navigation converts the loaded page.
            if (StartupFilePath != null)
            {
                OpenFile(StartupFilePath);
                StartupFilePath = null;
            }
			else
			{
                ConvertMarkdown();
            }
			
        }

        private void AddressBar_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;        // ここを設定するとドラッグオーバーの表示をできます．
                // Marks the event handled so the address bar accepts file drags with the copy
                // cursor.
                e.Handled = e.Data.GetDataPresent(DataFormats.FileDrop);

            }
			else
			{
				e.Effects = DragDropEffects.None;
			}
        }



		//=========================
		//	ドラッグイベント
		//=========================
        private void Window_PreviewDragEnter(object sender, DragEventArgs e)
        {
			// The browser stays hidden while a drag is over the window and is shown again on drag
			// leave or drop.
			Edge.Visibility = Visibility.Hidden;
			
        }

        private void Window_PreviewDragLeave(object sender, DragEventArgs e)
        {
			Edge.Visibility = Visibility.Visible;
        }

        private void Window_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
				// Shows the copy cursor only for a single .txt or .md file.
				if(IsMarkdownFile(e.Data.GetData(DataFormats.FileDrop)))
				{
                    e.Effects = DragDropEffects.Copy;
                }
				else
				{
                    e.Effects = DragDropEffects.None;
                }
				

            }
			else
			{
				e.Effects = DragDropEffects.None;
			}
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
				if(e.Data.GetData(DataFormats.FileDrop) is string[] ss)
				{
					if (ss.Length > 0)
					{
						// Opens only the first path; OpenFile still rejects it by extension if
						// needed.
						OpenFile(ss[0]);
					
					}
				}
            }
			Edge.Visibility = Visibility.Visible;
        }

        private void MenuTool_About_Click(object sender, RoutedEventArgs e)
        {
			var dialog = new AboutDialog();
			dialog.ShowDialog();
        }

        private void MenuFile_Open_Click(object sender, RoutedEventArgs e)
        {
			OpenFile();
        }

        private void MenuTool_Settings_Click(object sender, RoutedEventArgs e)
        {
			var dialog = new SettingsDialog();
			dialog.ShowDialog();
        }

        private void MenuFile_Exit_Click(object sender, RoutedEventArgs e)
        {
			ExitApplication();
        }



		
    }
}
