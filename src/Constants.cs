/*
 * Holds the manifest resource names of the embedded scripts and the default stylesheet that the
 * windows load.
 */
using System;
using System.Security.Policy;

namespace MaDoVi
{
	public static class Constants
	{
		public static readonly string MARKED_JS_PATH = "MaDoVi.Resources.js.marked.js";
		public static readonly string CONVERT_JS_PATH = "MaDoVi.Resources.js.Convert.js";
		public static readonly string CSS_PATH = "MaDoVi.Resources.css.markdown_default.css";
	}
}
