using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Resources;
using MaDoVi.Resources;
using Xunit;

namespace MaDoVi.Tests
{
	public class ResourceTests
	{
		/// <summary>
		/// Every text that the windows read through Strings is in the built assembly, and so are the
		/// licence text and version that the About dialog shows. ResourceManager can't be used on
		/// Linux (it reads assembly attributes that name PresentationCore), so the stream is read.
		/// </summary>
		[Fact]
		public void WindowsFindAllTheirTexts()
		{
			var assembly = typeof(Strings).Assembly;
			var values = new Dictionary<string, string>();
			using (var reader = new ResourceReader(assembly.GetManifestResourceStream("MaDoVi.Resources.Strings.resources")!))
			{
				foreach (DictionaryEntry entry in reader)
				{
					values[(string)entry.Key] = (string)entry.Value!;
				}
			}

			var members = typeof(Strings).GetProperties(BindingFlags.Public | BindingFlags.Static)
				.Where(p => p.PropertyType == typeof(string))
				.Select(p => p.Name);
			Assert.All(members, name => Assert.False(string.IsNullOrWhiteSpace(values.GetValueOrDefault(name)), name));

			// The refused file's name goes into the title; the About link must open in a browser.
			Assert.Contains("notes.pdf", string.Format(values["MAIN_WINDOW_NOT_MARKDOWN"], "notes.pdf"));
			Assert.True(System.Uri.IsWellFormedUriString(values["ABOUT_URL"], System.UriKind.Absolute));

			// The About dialog: licence texts, and the company and version of the file.
			Assert.Contains("Permission is hereby granted", TestResources.ReadText("MaDoVi.Resources.licenses.txt"));
			var version = FileVersionInfo.GetVersionInfo(assembly.Location);
			Assert.Equal("ObraTo", version.CompanyName);
			Assert.Matches(@"^\d+\.\d+\.\d+$", version.ProductVersion);
		}
	}
}
