using System.Diagnostics;
using System.IO;
using System.Net;
using MaDoVi.Config;
using Xunit;

namespace MaDoVi.Tests
{
	/// <summary>
	/// Opening a file: the embedded scripts, joined as MainWindow.ConvertMarkdown joins them, run in
	/// Debian's chromium (the engine of WebView2) over a page that shows the raw file as Chromium does.
	/// </summary>
	public class RenderTests
	{
		private const string MARKDOWN = "# Title\n\n- first\n- second\n\n| a | b |\n|---|---|\n| 1 | 2 |\n";

		private static string RenderInChromium(string pageBody, string script)
		{
			var dir = Directory.CreateTempSubdirectory("madovi-render").FullName;
			try
			{
				File.WriteAllText(Path.Combine(dir, "convert.js"), script);
				File.WriteAllText(Path.Combine(dir, "page.html"),
					"<html><head></head><body>" + pageBody + "<script src=\"convert.js\"></script></body></html>");

				var psi = new ProcessStartInfo("chromium")
				{
					RedirectStandardOutput = true,
					RedirectStandardError = true,
				};
				// Its own config folder, apart from the one that ConfigTests points XDG_CONFIG_HOME at.
				psi.Environment["XDG_CONFIG_HOME"] = dir;
				foreach (var arg in new[] {
					"--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
					"--disable-background-networking", "--disable-component-update", "--disable-sync",
					"--user-data-dir=" + Path.Combine(dir, "profile"), "--dump-dom", "file://" + Path.Combine(dir, "page.html") })
				{
					psi.ArgumentList.Add(arg);
				}
				using (var process = Process.Start(psi)!)
				{
					process.BeginErrorReadLine();
					var dom = process.StandardOutput.ReadToEnd();
					Assert.True(process.WaitForExit(60000), "chromium did not exit");
					return dom;
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		private static string JoinedScript(string css)
		{
			return TestResources.ReadText(Constants.MARKED_JS_PATH)
				+ TestResources.ReadText(Constants.CONVERT_JS_PATH).Replace("%%CSS%%", css);
		}

		[Fact]
		public void MarkdownFileIsRenderedWithTheStylesheet()
		{
			var css = AppConfigUtils.CreateDefaultConfig().StyleSheet;
			var dom = RenderInChromium(
				"<pre style=\"word-wrap: break-word; white-space: pre-wrap;\">" + WebUtility.HtmlEncode(MARKDOWN) + "</pre>",
				JoinedScript(css));

			Assert.Contains("<h1>Title</h1>", dom);
			Assert.Contains("<li>second</li>", dom);
			Assert.Contains("<td>2</td>", dom);
			Assert.DoesNotContain("<pre", dom);
			Assert.Contains(css, dom);
		}

		/// <summary>
		/// Any stylesheet text stays valid script, and the first about:blank page (no pre) is left alone.
		/// </summary>
		[Fact]
		public void ScriptSurvivesAnyStylesheetAndTheBlankPage()
		{
			var css = "p::before { content: \"\\201C it's\"; }\n";
			var script = JoinedScript(css) + "\ndocument.body.setAttribute('data-ran', 'yes');";

			Assert.Contains(css, RenderInChromium("<pre># Title</pre>", script));
			Assert.Contains("data-ran=\"yes\"", RenderInChromium("", script));
		}
	}
}
