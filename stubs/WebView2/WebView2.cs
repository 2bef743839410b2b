// Stand-in for the Edge WebView2 runtime, used only off Windows: the WinForms WebView2 control
// with the members ChildWebView2's ucWeb uses. Pages load on a worker thread (see Page in
// CoreWebView2.cs); the events and script results reach the UI thread through BeginInvoke, as
// WebView2 delivers them through the message loop. The control paints the page's title and text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms {
	/// <summary>Only the type exists; the designer sets CreationProperties to null.</summary>
	public class CoreWebView2CreationProperties {
	}

	public class WebView2 : Control, ISupportInitialize {
		private CoreWebView2 _core;
		private Page _page;                     // the page shown; null until the core is initialized
		private Uri _requested;                 // Source set before the core or the first page exists
		private bool _initializing;
		private readonly List<Uri> _history = new List<Uri>();
		private int _historyIndex = -1;
		private int _navigationId;              // the navigation in progress, 0 for none
		private int _navigationIdCounter;
		private CancellationTokenSource _loading;
		private readonly Queue<Action> _pending = new Queue<Action>();
		private double _zoomFactor = 1.0;
		private Color _defaultBackgroundColor = Color.White;

		public WebView2() {
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			AllowDrop = true;
		}

		public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
		public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

		/// <summary>Null until EnsureCoreWebView2Async or setting Source initializes it.</summary>
		[Browsable(false)]
		public CoreWebView2 CoreWebView2 { get { return _core; } }

		[Browsable(false)]
		public CoreWebView2CreationProperties CreationProperties { get; set; }

		public bool AllowExternalDrop { get { return AllowDrop; } set { AllowDrop = value; } }

		public Color DefaultBackgroundColor {
			get { return _defaultBackgroundColor; }
			set { _defaultBackgroundColor = value; Invalidate(); }
		}

		public double ZoomFactor {
			get { return _zoomFactor; }
			set {
				_zoomFactor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The address of the page shown (after redirects), about:blank once the core is
		/// initialized. Setting it navigates: NavigationStarting, the load, NavigationCompleted.
		/// </summary>
		public Uri Source {
			get { return _page != null ? _page.Address : _requested; }
			set {
				if (_initializing || DesignMode) {
					_requested = value;
					return;
				}
				if (_page == null) { _requested = value; }
				Initialize();
				Navigate(value, true);
			}
		}

		public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null) {
			Initialize();
			return Task.FromResult(0);
		}

		/// <summary>Runs javaScript in the page shown; the result is JSON ("\"text\"", "null", "12").</summary>
		public Task<string> ExecuteScriptAsync(string javaScript) {
			var result = new TaskCompletionSource<string>();
			Post(() => {
				var page = _page;
				result.TrySetResult(page == null ? "null" : page.Evaluate(javaScript));
				Invalidate();
			});
			return result.Task;
		}

		public void Reload() {
			if (_core == null) { return; }
			var address = Source;
			if (address != null) { Navigate(address, false); }
		}

		public void GoBack() {
			if (_core == null || _historyIndex <= 0) { return; }
			_historyIndex--;
			Navigate(_history[_historyIndex], false);
		}

		public void GoForward() {
			if (_core == null || _historyIndex >= _history.Count - 1) { return; }
			_historyIndex++;
			Navigate(_history[_historyIndex], false);
		}

		/// <summary>Stops the navigation in progress; NavigationCompleted follows.</summary>
		public void Stop() {
			if (_navigationId == 0) { return; }
			_navigationId = 0;
			_loading?.Cancel();
			Post(() => NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs()));
		}

		void ISupportInitialize.BeginInit() { _initializing = true; }

		void ISupportInitialize.EndInit() {
			_initializing = false;
			if (_requested != null && _page == null && !DesignMode) { Source = _requested; }
		}

		/// <summary>Creates the core and the empty page about:blank, once.</summary>
		private void Initialize() {
			if (_core != null) { return; }
			_core = new CoreWebView2();
			_page = Task.Run(() => Page.LoadAsync(new Uri("about:blank"), _core.Settings.UserAgent, WindowOpen, CancellationToken.None)).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Starts a navigation: NavigationStarting now (through the message loop), the load on a
		/// worker thread, then Source, the history and NavigationCompleted back on the UI thread.
		/// </summary>
		private void Navigate(Uri address, bool newEntry) {
			Stop();
			int id = ++_navigationIdCounter;
			_navigationId = id;
			var cancel = new CancellationTokenSource();
			_loading = cancel;
			string userAgent = _core.Settings.UserAgent;
			Post(() => {
				if (_navigationId != id) { return; }
				NavigationStarting?.Invoke(this, new CoreWebView2NavigationStartingEventArgs());
				if (_navigationId != id) { return; }
				Task.Run(() => Page.LoadAsync(address, userAgent, WindowOpen, cancel.Token)).ContinueWith(t => {
					if (IsDisposed) {
						if (t.Status == TaskStatus.RanToCompletion) { t.Result.Dispose(); }
					} else {
						Post(() => Finish(id, newEntry, t));
					}
				}, TaskScheduler.Default);
			});
		}

		/// <summary>On the UI thread: shows the loaded page, unless another navigation replaced this one.</summary>
		private void Finish(int id, bool newEntry, Task<Page> load) {
			bool loaded = load.Status == TaskStatus.RanToCompletion;
			if (_navigationId != id || !loaded) {
				if (loaded) { load.Result.Dispose(); }
				if (_navigationId == id) {
					_navigationId = 0;
					NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
				}
				return;
			}
			_navigationId = 0;
			var old = _page;
			_page = load.Result;
			_requested = null;
			old?.Dispose();
			if (newEntry) {
				if (_historyIndex < 0 || _history[_historyIndex] != _page.Address) {
					_history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
					_history.Add(_page.Address);
					_historyIndex = _history.Count - 1;
				}
			} else if (_historyIndex >= 0) {
				_history[_historyIndex] = _page.Address;
			}
			Invalidate();
			NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
		}

		/// <summary>Called by the page's window.open(url), on whichever thread runs the script.</summary>
		private void WindowOpen(string address) {
			Post(() => _core?.OnNewWindowRequested(new CoreWebView2NewWindowRequestedEventArgs(address)));
		}

		/// <summary>Runs action on the UI thread through the message loop, once the handle exists.</summary>
		private void Post(Action action) {
			if (IsDisposed) { return; }
			lock (_pending) {
				if (!IsHandleCreated) {
					_pending.Enqueue(action);
					return;
				}
			}
			try {
				BeginInvoke(action);
			} catch (InvalidOperationException) {
				// The handle went away meanwhile (disposed): nothing left to deliver to.
			}
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			lock (_pending) {
				while (_pending.Count > 0) { BeginInvoke(_pending.Dequeue()); }
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			var g = e.Graphics;
			g.Clear(_defaultBackgroundColor);
			var page = _page;
			float size = (float)(Font.SizeInPoints * _zoomFactor);
			using (var titleFont = new Font(Font.FontFamily, size * 1.3f, FontStyle.Bold))
			using (var textFont = new Font(Font.FontFamily, size))
			using (var text = new SolidBrush(Color.Black)) {
				var area = new RectangleF(4, 4, Math.Max(1, ClientSize.Width - 8), Math.Max(1, ClientSize.Height - 8));
				if (page == null) { return; }
				string title = page.Title;
				if (title != "") {
					g.DrawString(title, titleFont, text, area);
					float h = g.MeasureString(title, titleFont, (int)area.Width).Height + 4;
					area.Y += h;
					area.Height -= h;
				}
				if (area.Height > 0) { g.DrawString(page.Text, textFont, text, area); }
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				_navigationId = 0;
				_loading?.Cancel();
				_page?.Dispose();
				_page = null;
				lock (_pending) { _pending.Clear(); }
			}
			base.Dispose(disposing);
		}
	}
}
