
// MaDoVi: converts the raw Markdown text that the page shows into HTML.
// Runs after marked.js; MainWindow replaces the placeholder below with the stylesheet text.
(function () {
	// Chromium shows a text file as <body><pre>text</pre></body>; about:blank has no <pre>.
	var pre = document.body ? document.body.querySelector("pre") : null;
	if (pre == null) return;

	document.body.innerHTML = marked.parse(pre.textContent);

	var style = document.createElement("style");
	style.textContent = String.raw`%%CSS%%`;
	document.head.appendChild(style);
})();
