// Stand-in for the services the app talks to over HTTP, which can't be had here: the learning-record service
// behind APICalls (tokens, customer accounts, enrolments per course with a status) and the app's data end point
// behind UserDataManager (ping, application settings, login). A small local server with real state, bound to
// 127.0.0.1 on the port given at its start. It enrols nobody by itself: only a caller's own Enrol adds one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace WelmeLin.Stubs
{
    public sealed class LocalServer : IDisposable
    {
        private sealed class Account
        {
            public string FirstName;
            public string LastName;
            public string Password;
        }

        private sealed class Enrolment
        {
            public string Id;
            public string Email;
            public string CourseDescription;
            public string Status;
        }

        private sealed class Token
        {
            public string Email;
            public DateTime Expiry;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>();
        private readonly List<Enrolment> _enrolments = new List<Enrolment>();

        /// <summary>The application settings the data end point hands out.</summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        /// <summary>How long a token lasts.</summary>
        public TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        public string BaseUrl { get; }

        /// <summary>Starts listening on 127.0.0.1 at the port, or at a free one when the port is 0.</summary>
        public LocalServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Enrols the account in a course (what a purchase does); returns the enrolment id.</summary>
        public string Enrol(string email, string courseDescription, string status = "Enrolled")
        {
            lock (_lock)
            {
                var enrolment = new Enrolment { Id = Guid.NewGuid().ToString("N"), Email = email, CourseDescription = courseDescription, Status = status };
                _enrolments.Add(enrolment);
                return enrolment.Id;
            }
        }

        /// <summary>The status of the account's enrolment in the course, or null when there is none.</summary>
        public string EnrolmentStatus(string email, string courseDescription)
        {
            lock (_lock)
                return _enrolments.FirstOrDefault(e => e.Email.Equals(email, StringComparison.OrdinalIgnoreCase) && e.CourseDescription == courseDescription)?.Status;
        }

        /// <summary>Registers an account, as the customers route does for a signed-up trainee.</summary>
        public void AddAccount(string email, string firstName, string lastName, string password)
        {
            lock (_lock)
                _accounts[email] = new Account { FirstName = firstName, LastName = lastName, Password = password };
        }

        public bool HasAccount(string email)
        {
            lock (_lock)
                return _accounts.ContainsKey(email);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    var (status, body) = Handle(context.Request);
                    var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private (int, object) Handle(HttpListenerRequest request)
        {
            var form = HttpUtility.ParseQueryString(request.HasEntityBody ? new System.IO.StreamReader(request.InputStream).ReadToEnd() : "");
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var bearer = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            lock (_lock)
            {
                var caller = _tokens.TryGetValue(bearer, out var token) && token.Expiry > DateTime.UtcNow ? token : null;
                switch (request.HttpMethod + " " + path)
                {
                    case "GET /ping":
                        return (200, new { status = "Ok" });
                    case "GET /settings":
                        return (200, Settings.Select(s => new { Key = s.Key, Value = s.Value }));
                    case "POST /token":
                        if (form["grant_type"] == "client_credentials")
                            return (200, new { access_token = Issue(null).Item1, token_type = "bearer" });
                        if (form["grant_type"] == "password" && PasswordMatches(form["username"], form["password"]))
                            return (200, new { access_token = Issue(form["username"]).Item1, token_type = "bearer" });
                        return (400, new { error = "invalid_grant" });
                    case "POST /login":
                        if (!PasswordMatches(form["username"], form["password"]))
                            return (401, new { error = "invalid_credentials" });
                        var account = _accounts[form["username"]];
                        var (authToken, expiry) = Issue(form["username"]);
                        return (200, new { username = form["username"], firstName = account.FirstName, lastName = account.LastName, authToken, tokenExpiry = expiry.ToString("o") });
                    case "POST /customers":
                        if (caller == null || caller.Email != null)
                            return (401, new { error = "client token required" });
                        if (string.IsNullOrEmpty(form["email"]) || string.IsNullOrEmpty(form["password"]))
                            return (400, new { error = "email and password required" });
                        if (_accounts.ContainsKey(form["email"]))
                            return (409, new { error = "account exists" });
                        _accounts[form["email"]] = new Account { FirstName = form["firstName"], LastName = form["lastName"], Password = form["password"] };
                        return (201, new { email = form["email"] });
                    case "GET /enrolments":
                        if (caller?.Email == null)
                            return (401, new { error = "user token required" });
                        return (200, _enrolments.Where(e => e.Email.Equals(caller.Email, StringComparison.OrdinalIgnoreCase))
                            .Select(e => new { id = e.Id, courseDescription = e.CourseDescription, status = e.Status }));
                }
                var parts = path.Split('/');
                if (request.HttpMethod == "POST" && parts.Length == 4 && parts[1] == "enrolments" && parts[3] == "status")
                {
                    var enrolment = _enrolments.FirstOrDefault(e => e.Id == parts[2]);
                    if (caller?.Email == null || enrolment == null || !enrolment.Email.Equals(caller.Email, StringComparison.OrdinalIgnoreCase))
                        return (404, new { error = "no such enrolment" });
                    enrolment.Status = form["status"];
                    return (200, new { id = enrolment.Id, status = enrolment.Status });
                }
                return (404, new { error = "not found" });
            }
        }

        private bool PasswordMatches(string email, string password)
        {
            return email != null && _accounts.TryGetValue(email, out var account) && account.Password == password;
        }

        private (string, DateTime) Issue(string email)
        {
            var value = Guid.NewGuid().ToString("N");
            var expiry = DateTime.UtcNow + TokenLifetime;
            _tokens[value] = new Token { Email = email, Expiry = expiry };
            return (value, expiry);
        }
    }
}
