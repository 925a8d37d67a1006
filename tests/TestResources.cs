using System.IO;
using Xunit;

namespace MaDoVi.Tests
{
	/// <summary>
	/// Reads the text resources embedded in the real MaDoVi assembly, as MainWindow does.
	/// </summary>
	internal static class TestResources
	{
		public static string ReadText(string name)
		{
			using (var stream = typeof(Constants).Assembly.GetManifestResourceStream(name))
			{
				Assert.NotNull(stream);
				using (var sr = new StreamReader(stream!))
				{
					return sr.ReadToEnd();
				}
			}
		}
	}
}
