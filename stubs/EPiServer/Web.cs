// Stand-in for the EPiServer CMS 5 host: the URL rewriter. The stand-in's friendly URLs put a page
// id into the path: the internal "/Templates/Page.aspx?id=5&x=1" is "/id/5/Templates/Page.aspx?x=1"
// outside. UrlRewriteModule turns requests back to internal form; HtmlRewriteToExternal turns the
// links (src and href) of the HTML pages it serves to external form. Every rewrite raises an event
// first, and a handler that sets Cancel keeps that URL as it is.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace EPiServer.Web
{
    public class UrlRewriteEventArgs : EventArgs
    {
        public UrlRewriteEventArgs(UrlBuilder url)
        {
            Url = url;
        }

        public UrlBuilder Url { get; private set; }
        public bool Cancel { get; set; }
    }

    public class HtmlRewriteEventArgs : EventArgs { }

    public class UrlRewriteModule : IHttpModule
    {
        private static readonly Regex InternalQuery = new Regex(@"^\?(?:(.*?)&)?id=(\d+)(?:&(.*))?$", RegexOptions.IgnoreCase);
        private static readonly Regex ExternalPath = new Regex(@"^/id/(\d+)(/.*)$", RegexOptions.IgnoreCase);

        /// <summary>Raised when a module instance starts, with the module as sender.</summary>
        public static event EventHandler<UrlRewriteEventArgs> HttpRewriteInit;

        public event EventHandler<UrlRewriteEventArgs> HttpRewritingToExternal;
        public event EventHandler<UrlRewriteEventArgs> HttpRewritingToInternal;

        public void Init(HttpApplication application)
        {
            EventHandler<UrlRewriteEventArgs> init = HttpRewriteInit;
            if (init != null)
                init(this, new UrlRewriteEventArgs(null));
            application.BeginRequest += delegate
            {
                HttpContext context = application.Context;
                UrlBuilder url = new UrlBuilder(context.Request.RawUrl);
                if (ConvertToInternal(url))
                    context.RewritePath(url.ToString());
            };
            application.PostRequestHandlerExecute += delegate
            {
                HttpResponse response = application.Context.Response;
                if (response.ContentType == "text/html")
                    response.Filter = new HtmlRewriteToExternal(this).CreateFilter(response.Filter, response.ContentEncoding);
            };
        }

        public void Dispose() { }

        /// <summary>Rewrites the URL to internal form, unless a handler cancels; true when it changed.</summary>
        public bool ConvertToInternal(UrlBuilder url)
        {
            Match match = ExternalPath.Match(url.Path);
            if (!match.Success || Raise(HttpRewritingToInternal, url))
                return false;
            url.Path = match.Groups[2].Value;
            url.Query = "?id=" + match.Groups[1].Value + (url.Query.Length > 1 ? "&" + url.Query.Substring(1) : "");
            return true;
        }

        /// <summary>Rewrites the URL to external form, unless a handler cancels; true when it changed.</summary>
        public bool ConvertToExternal(UrlBuilder url)
        {
            Match match = InternalQuery.Match(url.Query);
            if (!url.Path.StartsWith("/") || !match.Success || Raise(HttpRewritingToExternal, url))
                return false;
            string rest = match.Groups[1].Value + (match.Groups[1].Length > 0 && match.Groups[3].Length > 0 ? "&" : "") + match.Groups[3].Value;
            url.Path = "/id/" + match.Groups[2].Value + url.Path;
            url.Query = rest.Length > 0 ? "?" + rest : "";
            return true;
        }

        /// <summary>Raises the event; true when a handler cancelled.</summary>
        internal bool Raise(EventHandler<UrlRewriteEventArgs> handler, UrlBuilder url)
        {
            if (handler == null)
                return false;
            UrlRewriteEventArgs e = new UrlRewriteEventArgs(url);
            handler(this, e);
            return e.Cancel;
        }
    }

    /// <summary>Rewrites the links of an HTML page to their external form.</summary>
    public class HtmlRewriteToExternal
    {
        private static readonly Regex Link = new Regex("((?:src|href)\\s*=\\s*)([\"'])(.*?)\\2", RegexOptions.IgnoreCase);
        private readonly UrlRewriteModule _module;

        /// <summary>Raised when a rewriter is made, with the rewriter as sender.</summary>
        public static event EventHandler<HtmlRewriteEventArgs> HtmlRewriteInit;

        /// <summary>Raised for each link before it is rewritten.</summary>
        public event EventHandler<UrlRewriteEventArgs> HtmlRewritingUrl;

        public HtmlRewriteToExternal(UrlRewriteModule module)
        {
            _module = module;
            EventHandler<HtmlRewriteEventArgs> init = HtmlRewriteInit;
            if (init != null)
                init(this, new HtmlRewriteEventArgs());
        }

        public string RewriteHtml(string html)
        {
            return Link.Replace(html, delegate(Match match)
            {
                UrlBuilder url = new UrlBuilder(HttpUtility.HtmlDecode(match.Groups[3].Value));
                if (_module.Raise(HtmlRewritingUrl, url) || !_module.ConvertToExternal(url))
                    return match.Value;
                return match.Groups[1].Value + match.Groups[2].Value + HttpUtility.HtmlAttributeEncode(url.ToString()) + match.Groups[2].Value;
            });
        }

        internal Stream CreateFilter(Stream output, Encoding encoding)
        {
            return new Filter(this, output, encoding);
        }

        /// <summary>Collects the page and writes it, rewritten, when the response is closed.</summary>
        private class Filter : MemoryStream
        {
            private readonly HtmlRewriteToExternal _rewriter;
            private readonly Stream _output;
            private readonly Encoding _encoding;

            public Filter(HtmlRewriteToExternal rewriter, Stream output, Encoding encoding)
            {
                _rewriter = rewriter;
                _output = output;
                _encoding = encoding;
            }

            public override void Close()
            {
                byte[] html = _encoding.GetBytes(_rewriter.RewriteHtml(_encoding.GetString(ToArray())));
                if (html.Length > 0)
                    _output.Write(html, 0, html.Length);
                _output.Close();
                base.Close();
            }
        }
    }
}
