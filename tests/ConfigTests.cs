/*
 * Checks that settings saved to disk load back unchanged and that defaults come back when no file
 * exists or it cannot be parsed. Each test gets its own temporary XDG_CONFIG_HOME, which
 * AppConfigUtils follows to find madovi.conf; Dispose restores the earlier value and deletes the
 * folder.
 */
using System;
using System.IO;
using MaDoVi.Config;
using Xunit;

namespace MaDoVi.Tests
{
	/// <summary>
	/// The settings file, under a fresh XDG_CONFIG_HOME so the user's own config is never touched.
	/// One class, so these tests never run in parallel over the one environment variable.
	/// </summary>
	public class ConfigTests : IDisposable
	{
		/// <summary>
		/// Read when the fields initialize, before the constructor overwrites the variable; if it
		/// was unset, null is restored, which removes it again.
		/// </summary>
		private readonly string? savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		private readonly string configHome = Directory.CreateTempSubdirectory("madovi-config").FullName;

		public ConfigTests()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
			Directory.Delete(configHome, true);
		}

		private static void AssertDefaults(AppConfig conf)
		{
			Assert.Equal(OpenedFilePathFormat.ParentDir, conf.FilePathFormat);
			Assert.False(conf.UseFileSystemWatcher);
			Assert.Equal(1000, conf.WaitTimeWhenReload);
			// The default stylesheet must equal the embedded CSS resource exactly.
			Assert.Equal(TestResources.ReadText(Constants.CSS_PATH), conf.StyleSheet);
			Assert.Contains("body", conf.StyleSheet);
		}

		[Fact]
		public void SavedSettingsLoadBackWhole()
		{
			// The quotes and backslash in the stylesheet check that text needing JSON escaping
			// survives the round trip.
			var conf = new AppConfig()
			{
				FilePathFormat = OpenedFilePathFormat.FullPath,
				UseFileSystemWatcher = true,
				WaitTimeWhenReload = 250,
				StyleSheet = "h1 { content: \"\\201C\"; }\n",
			};
			AppConfigUtils.SaveToJson(conf);

			Assert.True(File.Exists(Path.Combine(configHome, "ObraTo", "MaDoVi", "Config", "madovi.conf")));
			var loaded = AppConfigUtils.Load();
			Assert.Equal(conf.FilePathFormat, loaded.FilePathFormat);
			Assert.True(loaded.UseFileSystemWatcher);
			Assert.Equal(250, loaded.WaitTimeWhenReload);
			Assert.Equal(conf.StyleSheet, loaded.StyleSheet);
		}

		[Fact]
		public void FirstRunAndUnreadableConfigGiveDefaults()
		{
			AssertDefaults(AppConfigUtils.Load());

			// Text that is not JSON must make Load fall back to defaults rather than throw.
			File.WriteAllText(Path.Combine(AppConfigUtils.GetConfigDirectory(true).FullName, "madovi.conf"), "not json");
			AssertDefaults(AppConfigUtils.Load());
		}
	}
}
