// Stand-in for Xilium.CefGlue.WPF's WpfCefBrowser: renders no page. It shows the address it
// was sent to, keeps it in the main frame of its Browser, raises LoadStart/LoadEnd for each
// address, and accepts and drops scripts.
using System;
using System.Windows;
using System.Windows.Controls;
using Xilium.CefGlue;

namespace Xilium.CefGlue.WPF
{
    public class WpfCefBrowser : ContentControl, IDisposable
    {
        private readonly CefBrowser _browser = new CefBrowser();
        private readonly TextBlock _address = new TextBlock();
        private bool _started;
        private bool _disposed;

        public WpfCefBrowser()
        {
            _address.TextWrapping = TextWrapping.Wrap;
            _address.Margin = new Thickness(4);
            Content = _address;
            Loaded += WpfCefBrowser_Loaded;
        }

        /// <summary>
        /// Address opened when the control is first loaded, unless NavigateTo came first.
        /// </summary>
        public string StartUrl { get; set; }

        public CefBrowser Browser
        {
            get { return _browser; }
        }

        public event EventHandler<LoadStartEventArgs> LoadStart;

        public event EventHandler<LoadEndEventArgs> LoadEnd;

        public void NavigateTo(string url)
        {
            Open(url);
        }

        /// <summary>
        /// No script engine runs; the script is dropped.
        /// </summary>
        public void ExecuteJavaScript(string code)
        {
        }

        public void Dispose()
        {
            _disposed = true;
            Loaded -= WpfCefBrowser_Loaded;
        }

        private void WpfCefBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_started && StartUrl != null)
                Open(StartUrl);
        }

        private void Open(string url)
        {
            if (_disposed)
                return;
            _started = true;
            CefFrame frame = _browser.GetMainFrame();
            frame.Url = url;
            _address.Text = url;
            var loadStart = LoadStart;
            if (loadStart != null)
                loadStart(this, new LoadStartEventArgs(frame));
            var loadEnd = LoadEnd;
            if (loadEnd != null)
                loadEnd(this, new LoadEndEventArgs(frame));
        }
    }

    public class LoadStartEventArgs : EventArgs
    {
        public LoadStartEventArgs(CefFrame frame)
        {
            Frame = frame;
        }

        public CefFrame Frame { get; private set; }
    }

    public class LoadEndEventArgs : EventArgs
    {
        public LoadEndEventArgs(CefFrame frame)
        {
            Frame = frame;
        }

        public CefFrame Frame { get; private set; }
    }
}
