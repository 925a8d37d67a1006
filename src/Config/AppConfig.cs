/*
 * Defines the settings record and loads or saves it as indented UTF-8 JSON in a config folder
 * under the user's application-data directory. Load falls back to built-in defaults, including the
 * embedded default stylesheet, whenever reading or parsing fails, so callers always get a usable
 * object. SaveToJson replaces the whole file. Callers reload the settings from disk on each use
 * rather than caching them.
 */
using System;
using System.IO;

namespace MaDoVi.Config
{
	/// <summary>
	/// Chooses how the opened file's path appears in the main window title.
	/// </summary>
	public enum OpenedFilePathFormat
	{
		FileNameOnly,	// ファイル名のみ
		ParentDir,      // 親ディレクトリ名+ファイル名
		FullPath,		// フルパス
	}

	[Serializable]
	public class AppConfig
	{
		public OpenedFilePathFormat FilePathFormat
		{ get; set; }

		/// <summary>
		/// Milliseconds the main window sleeps after a file change before it reloads; the default
		/// is 1000.
		/// </summary>
		public int WaitTimeWhenReload
		{ get; set; }

		public bool UseFileSystemWatcher
        { get; set; }

        // CSSのスタイルの文字列
        public string StyleSheet
        { get; set; }
	}

	public static class AppConfigUtils
	{
		private static readonly string CONF_PATH = @"./ObraTo/MaDoVi/Config";
		private static readonly string CONF_FILE_NAME = "madovi.conf";


		public static DirectoryInfo GetConfigDirectory(bool createIfNotExists)
		{
			DirectoryInfo di = new DirectoryInfo(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				    CONF_PATH
                )
            );
			// Creates the folder only when asked to and when it does not yet exist; either way the
			// returned object points at the same path.
			if (!di.Exists & createIfNotExists)
			{
				di.Create();
			}
			return di;
		}


		public static AppConfig Load()
		{
            try
            {

                // Any failure here, including a missing or malformed file, returns the defaults
                // without writing them to disk.
                return LoadFromJson<AppConfig>(Path.Combine(GetConfigDirectory(true).FullName, CONF_FILE_NAME));
            }
			catch(Exception e)
			{
				return CreateDefaultConfig();
			}
		}
		


        public static void SaveToJson(AppConfig conf)
        {
            string filepath = Path.Combine(GetConfigDirectory(true).FullName, CONF_FILE_NAME);
            SaveToJson(conf, filepath);
        }

        public static void SaveToJson(AppConfig conf, string path)
        {
            // FileMode.Create truncates an existing file, so the old settings are replaced
            // entirely.
            using (var writer = new BinaryWriter(new FileStream(path, FileMode.Create)))
            {
                var bin = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(
                    conf,
                        new System.Text.Json.JsonSerializerOptions()
                        {
                            WriteIndented = true,
                        }
                    );
                
                writer.Write(bin);
            }

        }

        public static T LoadFromJson<T>(string path)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(new FileStream(path, FileMode.Open)))
				{
					var fi = new FileInfo(path);
					// Reads the whole file in one call, sized by its length on disk.
					var bin = reader.ReadBytes((int)fi.Length);

					var json = new System.Text.Json.Utf8JsonReader(bin);
                    var data = System.Text.Json.JsonSerializer.Deserialize<T>(ref json);
					return data!;
				}
			}
			catch (Exception e)
            {
                throw e;
            }
        }


		public static AppConfig CreateDefaultConfig()
		{
            // CSSをリソースから読み込む
            using (var data = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.CSS_PATH))
            {
                using (var sr = new StreamReader(data!))
                {
                    string csstext = sr.ReadToEnd();

                    return new AppConfig()
                    {
                        FilePathFormat = OpenedFilePathFormat.ParentDir,
                        UseFileSystemWatcher = false,
                        WaitTimeWhenReload = 1000,
                        StyleSheet = csstext,
                    };
                }
            }
		}
	}
}
