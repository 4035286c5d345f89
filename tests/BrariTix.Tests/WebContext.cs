/*
 * Supplies an in-memory HttpContextBase for controllers to run against: a dictionary session, a
 * request with form, query string and posted files, a response that leaves paths unchanged, and a
 * server that maps ~/ into a temp folder. The constructor optionally signs in a forms identity and
 * sets HttpContext.Current, so code that reads the static current context finds one. Controller<T>
 * creates a controller and calls MVC's non-public Initialize with this context and route data
 * naming the controller. It then sets a value provider taken from the query and form values as
 * they are at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace BrariTix.Tests
{
    /// <summary>
    /// A request as the site hands it to a controller: session, form, query string, signed-in
    /// user; the controller is initialised the way MVC does before an action runs.
    /// </summary>
    public class WebContext : HttpContextBase
    {
        private readonly FakeSession session = new FakeSession();
        private readonly FakeRequest request = new FakeRequest();
        private readonly FakeResponse response = new FakeResponse();
        private readonly Dictionary<object, object> items = new Dictionary<object, object>();
        /// <summary>
        /// Starts as an identity with an empty name, which is unauthenticated, until SignIn
        /// replaces it.
        /// </summary>
        public IPrincipal Principal = new GenericPrincipal(new GenericIdentity(""), new string[0]);

        public WebContext(string userName = null)
        {
            if (userName != null) SignIn(userName);
            // This is replaced by every new WebContext, so HttpContext.Current belongs to the
            // context created last.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
        }

        public void SignIn(string userName)
        {
            // A non-empty name makes Identity.IsAuthenticated true, and no roles are given.
            Principal = new GenericPrincipal(new GenericIdentity(userName, "Forms"), new string[0]);
        }

        /// <summary>
        /// The folder that ~/ maps to (Server.MapPath).
        /// </summary>
        public string SiteFolder = Path.Combine(Path.GetTempPath(), "braritix-site-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Controllers see the added file through Request.Files.
        /// </summary>
        public void PostFile(string fileName, byte[] content)
        {
            request.files.Add(new FakeFile(fileName, content));
        }

        public override HttpSessionStateBase Session { get { return session; } }
        /// <summary>
        /// The request's user is refreshed on every access, so a later SignIn or User assignment
        /// shows up in IsAuthenticated.
        /// </summary>
        public override HttpRequestBase Request { get { request.user = Principal; return request; } }
        public override HttpResponseBase Response { get { return response; } }
        public override IPrincipal User { get { return Principal; } set { Principal = value; } }
        public override System.Collections.IDictionary Items { get { return items; } }
        /// <summary>
        /// A new server object is made on each access, but every one maps into the same SiteFolder.
        /// </summary>
        public override HttpServerUtilityBase Server { get { return new FakeServer(SiteFolder); } }

        public T Controller<T>() where T : Controller, new()
        {
            T controller = new T();
            RouteData routeData = new RouteData();
            // The route value is the class name without "Controller", so ProductOrderController
            // gives ProductOrder.
            routeData.Values["controller"] = typeof(T).Name.Replace("Controller", "");
            RequestContext requestContext = new RequestContext(this, routeData);
            // Initialize is protected on Controller, so reflection is used to call it. It sets
            // ControllerContext and Url from the request context, as MVC does before an action
            // runs.
            typeof(Controller).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(controller, new object[] { requestContext });
            // AllValues returns a new collection, so form or query values added after this call
            // are not seen by model binding.
            controller.ValueProvider = new NameValueCollectionValueProvider(request.AllValues(), System.Globalization.CultureInfo.InvariantCulture);
            return controller;
        }

        private class FakeSession : HttpSessionStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public override object this[string name]
            {
                // A missing key reads as null instead of throwing.
                get { object v; return values.TryGetValue(name, out v) ? v : null; }
                set { values[name] = value; }
            }
            public override void Remove(string name) { values.Remove(name); }
            public override void Clear() { values.Clear(); }
            public override void Abandon() { values.Clear(); }
        }

        private class FakeRequest : HttpRequestBase
        {
            public readonly NameValueCollection form = new NameValueCollection();
            public readonly NameValueCollection query = new NameValueCollection();
            public IPrincipal user;
            public readonly FakeFiles files = new FakeFiles();
            public override HttpFileCollectionBase Files { get { return files; } }
            public NameValueCollection AllValues()
            {
                // Query values are copied first and form values are appended. A key present in
                // both reads back through the indexer as a comma-joined value.
                NameValueCollection all = new NameValueCollection(query);
                all.Add(form);
                return all;
            }
            public override NameValueCollection Form { get { return form; } }
            public override NameValueCollection QueryString { get { return query; } }
            /// <summary>
            /// The form value wins over the query value for the same key.
            /// </summary>
            public override string this[string key] { get { return form[key] ?? query[key]; } }
            /// <summary>
            /// This relies on user having been set by WebContext.Request before it is read.
            /// </summary>
            public override bool IsAuthenticated { get { return user.Identity.IsAuthenticated; } }
            public override string ApplicationPath { get { return "/"; } }
            public override string AppRelativeCurrentExecutionFilePath { get { return "~/"; } }
            public override string PathInfo { get { return ""; } }
            public override Uri Url { get { return new Uri("http://localhost/"); } }
            /// <summary>
            /// The method is POST only when the form holds values; an empty form reports GET.
            /// </summary>
            public override string HttpMethod { get { return form.Count > 0 ? "POST" : "GET"; } }
            public override NameValueCollection Headers { get { return new NameValueCollection(); } }
            public override HttpCookieCollection Cookies { get { return new HttpCookieCollection(); } }
        }

        private class FakeResponse : HttpResponseBase
        {
            public override string ApplyAppPathModifier(string virtualPath) { return virtualPath; }
            public override HttpCookieCollection Cookies { get { return new HttpCookieCollection(); } }
        }

        private class FakeServer : HttpServerUtilityBase
        {
            private readonly string root;
            public FakeServer(string root) { this.root = root; }
            /// <summary>
            /// Leading ~ and / characters are trimmed so the rest combines under root, for example
            /// ~/Uploads/a.txt becomes root/Uploads/a.txt.
            /// </summary>
            public override string MapPath(string path) { return Path.Combine(root, path.TrimStart('~', '/')); }
        }

        private class FakeFiles : HttpFileCollectionBase
        {
            private readonly List<HttpPostedFileBase> list = new List<HttpPostedFileBase>();
            public void Add(HttpPostedFileBase file) { list.Add(file); }
            public override int Count { get { return list.Count; } }
            public override HttpPostedFileBase this[int index] { get { return list[index]; } }
        }

        private class FakeFile : HttpPostedFileBase
        {
            private readonly string name;
            private readonly byte[] content;
            public FakeFile(string name, byte[] content) { this.name = name; this.content = content; }
            public override string FileName { get { return name; } }
            public override int ContentLength { get { return content.Length; } }
            /// <summary>
            /// Writes the held bytes to the given path. File.WriteAllBytes does not create missing
            /// directories.
            /// </summary>
            public override void SaveAs(string filename) { File.WriteAllBytes(filename, content); }
        }
    }
}
