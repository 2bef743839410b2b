// Stand-in for the Edge WebView2 runtime, used only off Windows: the Microsoft.Web.WebView2.Core
// types that ChildWebView2's ucWeb uses, and the page behind the control (internal class Page),
// which AngleSharp loads and AngleSharp.Js (Jint) scripts. Not a browser: no layout, no CSS.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Io;
using AngleSharp.Scripting;
using Jint;
using Jint.Native;

namespace Microsoft.Web.WebView2.Core {
	/// <summary>Stands for the browser environment; only the type exists, for EnsureCoreWebView2Async(null).</summary>
	public sealed class CoreWebView2Environment {
		private CoreWebView2Environment() { }
	}

	/// <summary>The core of one WebView2 control: its settings and its new-window requests.</summary>
	public class CoreWebView2 {
		internal CoreWebView2() { }

		public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

		/// <summary>Raised (on the UI thread) when the page calls window.open(url).</summary>
		public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;

		internal void OnNewWindowRequested(CoreWebView2NewWindowRequestedEventArgs e) {
			NewWindowRequested?.Invoke(this, e);
		}
	}

	public class CoreWebView2Settings {
		internal const string DefaultUserAgent = "Mozilla/5.0 (compatible; WebView2 stand-in; AngleSharp)";

		internal CoreWebView2Settings() { }

		/// <summary>Sent as the User-Agent header of every http/https request the page makes.</summary>
		public string UserAgent { get; set; } = DefaultUserAgent;
	}

	public class CoreWebView2NavigationStartingEventArgs : EventArgs {
		internal CoreWebView2NavigationStartingEventArgs() { }
	}

	public class CoreWebView2NavigationCompletedEventArgs : EventArgs {
		internal CoreWebView2NavigationCompletedEventArgs() { }
	}

	public class CoreWebView2NewWindowRequestedEventArgs : EventArgs {
		internal CoreWebView2NewWindowRequestedEventArgs(string uri) { Uri = uri; }

		/// <summary>The absolute address the page asked to open.</summary>
		public string Uri { get; }

		/// <summary>True when the handler took care of the request. WebView2 opens a popup window
		/// otherwise; this stand-in opens nothing.</summary>
		public bool Handled { get; set; }
	}

	/// <summary>One loaded document with its own browsing context and script engine.</summary>
	internal sealed class Page : IDisposable {
		private readonly IBrowsingContext _context;
		private readonly PageScripting _scripting;

		public IDocument Document { get; }
		public Uri Address { get; }

		private Page(IBrowsingContext context, PageScripting scripting, IDocument document, Uri address) {
			_context = context;
			_scripting = scripting;
			Document = document;
			Address = address;
		}

		/// <summary>
		/// Loads uri: about:blank as an empty page, file: from disk, http/https through
		/// AngleSharp's loader with userAgent; the page's scripts run while it is parsed.
		/// An address that cannot be loaded gives an empty page too.
		/// windowOpen receives the absolute address of every window.open(url) of the page.
		/// </summary>
		public static async Task<Page> LoadAsync(Uri uri, string userAgent, Action<string> windowOpen, CancellationToken cancel) {
			var scripting = new PageScripting(windowOpen);
			var config = Configuration.Default
				.With(scripting)
				.With(new FileRequester())
				.With(new DefaultHttpRequester(string.IsNullOrEmpty(userAgent) ? CoreWebView2Settings.DefaultUserAgent : userAgent))
				.WithDefaultLoader(new LoaderOptions { IsResourceLoadingEnabled = true });
			var context = BrowsingContext.New(config);
			try {
				if (uri.AbsoluteUri == "about:blank") {
					var blank = await context.OpenAsync(r => r.Content("").Address("about:blank"), cancel).ConfigureAwait(false);
					return new Page(context, scripting, blank, uri);
				}

				IResponse response = null;
				try {
					var download = context.GetService<IDocumentLoader>().FetchAsync(DocumentRequest.Get(new Url(uri.AbsoluteUri)));
					using (cancel.Register(download.Cancel)) {
						response = await download.Task.ConfigureAwait(false);
					}
				} catch when (!cancel.IsCancellationRequested) { }
				cancel.ThrowIfCancellationRequested();

				if (response == null || (uri.IsFile && response.StatusCode == HttpStatusCode.NotFound)) {
					response?.Dispose();
					var failed = await context.OpenAsync(r => r.Content("").Address(uri.AbsoluteUri), cancel).ConfigureAwait(false);
					return new Page(context, scripting, failed, uri);
				}

				var document = await context.OpenAsync(response, cancel).ConfigureAwait(false);
				Uri loaded;
				if (!Uri.TryCreate(document.Url, UriKind.Absolute, out loaded)) { loaded = uri; }
				return new Page(context, scripting, document, loaded);
			} catch {
				context.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Runs script in this page and returns its value JSON-encoded as WebView2's
		/// ExecuteScriptAsync does: undefined, functions and thrown errors give "null".
		/// </summary>
		public string Evaluate(string script) {
			try {
				var engine = _scripting.EngineOf(Document);
				return ToJson(engine, engine.Evaluate(script ?? ""));
			} catch {
				return "null";
			}
		}

		/// <summary>JSON.stringify's text; undefined and functions, which it leaves undefined, give "null".</summary>
		private static string ToJson(Engine engine, JsValue value) {
			var json = new Jint.Native.Json.JsonSerializer(engine).Serialize(value);
			return json.IsString() ? json.AsString() : "null";
		}

		/// <summary>The page's title and visible text, for painting.</summary>
		public string Title { get { try { return Document.Title ?? ""; } catch { return ""; } } }

		public string Text {
			get {
				var sb = new StringBuilder();
				try { AppendText(Document.Body, sb); } catch { }
				return sb.ToString().Trim();
			}
		}

		private static readonly string[] BlockTags = {
			"address", "article", "aside", "blockquote", "dd", "div", "dl", "dt", "fieldset", "figure", "footer", "form",
			"h1", "h2", "h3", "h4", "h5", "h6", "header", "hr", "li", "main", "nav", "ol", "p", "pre", "section", "table",
			"tr", "ul" };

		private static void AppendText(INode node, StringBuilder sb) {
			if (node == null || sb.Length > 20000) { return; }
			foreach (var child in node.ChildNodes) {
				if (child is IText text) {
					foreach (char c in text.Data) {
						if (char.IsWhiteSpace(c)) {
							if (sb.Length > 0 && sb[sb.Length - 1] != ' ' && sb[sb.Length - 1] != '\n') { sb.Append(' '); }
						} else {
							sb.Append(c);
						}
					}
				} else if (child is IElement element) {
					string tag = element.LocalName;
					if (tag == "script" || tag == "style" || tag == "noscript" || tag == "template" || tag == "head") { continue; }
					bool block = Array.IndexOf(BlockTags, tag) >= 0;
					if (block || tag == "br") { NewLine(sb); }
					AppendText(element, sb);
					if (block) { NewLine(sb); }
				}
			}
		}

		private static void NewLine(StringBuilder sb) {
			while (sb.Length > 0 && sb[sb.Length - 1] == ' ') { sb.Length--; }
			if (sb.Length > 0 && sb[sb.Length - 1] != '\n') { sb.Append('\n'); }
		}

		public void Dispose() {
			try { _context.Dispose(); } catch { }
		}
	}

	/// <summary>
	/// AngleSharp.Js's scripting service, with window.open replaced in each document's engine
	/// before the first script runs: it hands the absolute address to the page's owner.
	/// </summary>
	internal sealed class PageScripting : IScriptingService {
		private readonly JsScriptingService _js = new JsScriptingService();
		private readonly Action<string> _windowOpen;

		public PageScripting(Action<string> windowOpen) { _windowOpen = windowOpen; }

		public bool SupportsType(string mimeType) { return ((IScriptingService)_js).SupportsType(mimeType); }

		public Task EvaluateScriptAsync(IResponse response, ScriptOptions options, CancellationToken cancel) {
			EngineOf(options.Document);
			return _js.EvaluateScriptAsync(response, options, cancel);
		}

		public Engine EngineOf(IDocument document) {
			var engine = _js.GetOrCreateJint(document);
			if (engine.GetValue("__webView2Open").IsUndefined()) {
				engine.SetValue("__webView2Open", new Action<string>(target => {
					string address = target;
					try { address = new Url(new Url(document.BaseUri), target).Href; } catch { }
					_windowOpen?.Invoke(address);
				}));
				engine.Execute("window.open = function (url) { __webView2Open(url === undefined ? '' : String(url)); return null; };");
			}
			return engine;
		}
	}

	/// <summary>Reads file: addresses from disk, for the page and the scripts it links.</summary>
	internal sealed class FileRequester : BaseRequester {
		public override bool SupportsProtocol(string protocol) { return protocol == "file"; }

		protected override Task<IResponse> PerformRequestAsync(Request request, CancellationToken cancel) {
			var response = new DefaultResponse { Address = request.Address, StatusCode = HttpStatusCode.NotFound, Content = new MemoryStream() };
			try {
				string path = new Uri(request.Address.Href).LocalPath;
				if (File.Exists(path)) {
					response.Content = new MemoryStream(File.ReadAllBytes(path));
					response.StatusCode = HttpStatusCode.OK;
				}
			} catch { }
			return Task.FromResult<IResponse>(response);
		}
	}
}
