// Stand-in for a Jira server (Jira Server REST API 2, R4J 1.0, T4J 1.0/2.0 and the licence app).
// It keeps its state in memory, seeded from a JSON document, and does the work the add-in asks for.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace JiraServer
{
    public class JiraStandIn : IDisposable
    {
        private const string R4J = "rest/com.easesolutions.jira.plugins.requirements/1.0/";
        private const string T4J = "rest/com.easesolutions.jira.plugins.testmanagement/";

        private class JiraError : Exception
        {
            public readonly int Status; public readonly JObject Body;
            public JiraError(int status, string message, JObject errors = null) : base(message)
            {
                Status = status;
                Body = new JObject(new JProperty("errorMessages", message == null ? new JArray() : new JArray(message)), new JProperty("errors", errors ?? new JObject()));
            }
        }

        private class Request
        {
            public string Method, Path, User;
            public NameValueCollection Query;
            public JToken Body;
            public Match Match;
            public string this[int group] => Uri.UnescapeDataString(Match.Groups[group].Value);
        }

        private TcpListener _listener;
        private readonly List<Tuple<string, Regex, Func<Request, object>>> _routes = new List<Tuple<string, Regex, Func<Request, object>>>();
        private readonly object _lock = new object();
        private readonly JObject _state;
        private int _nextId = 20000;

        public string BaseUrl { get; private set; }

        public JiraStandIn(string seedJson)
        {
            _state = JObject.Parse(seedJson);
            foreach (var name in new[] { "links", "remotelinks", "comments", "filters", "users", "projects", "fields", "issues", "issuetypes", "priorities", "issueLinkTypes" })
            {
                if (_state[name] == null) _state[name] = name == "remotelinks" || name == "comments" ? (JToken)new JObject() : new JArray();
            }
            if (_state["r4j"] == null) _state["r4j"] = new JObject();
            if (_state["testSteps"] == null) _state["testSteps"] = new JObject();
            Routes();
        }

        /// <summary>Starts on 127.0.0.1 at the given port, or at a free port when port is 0.</summary>
        public JiraStandIn Start(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/";
            new Thread(Loop) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        /// <summary>The stored issue with this key (for a look at the state).</summary>
        public JObject Issue(string key)
        {
            lock (_lock) return FindIssue(key, false);
        }

        private void Loop()
        {
            while (true)
            {
                TcpClient connection;
                try { connection = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(connection)) { IsBackground = true }.Start(); // not the pool: the add-in blocks pool threads while it waits
            }
        }

        /// <summary>One HTTP/1.1 exchange a connection: request line, headers, a body of Content-Length bytes (none without it).</summary>
        private void Serve(TcpClient connection)
        {
            // Each connection carries exactly one request and is closed after the reply
            // (Connection: close), while Jira keeps HTTP/1.1 connections alive. A body sent
            // without Content-Length, such as a chunked one, is read here as empty.
            using (connection)
            using (var stream = connection.GetStream())
            {
                try
                {
                    var target = ReadLine(stream).Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (var line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string length;
                    var body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                    for (int read = 0; read < body.Length;)
                    {
                        int n = stream.Read(body, read, body.Length - read);
                        if (n <= 0) break;
                        read += n;
                    }
                    string authorization;
                    headers.TryGetValue("Authorization", out authorization);
                    var response = Handle(target[0], target[1], authorization, Encoding.UTF8.GetString(body));
                    var bytes = Encoding.UTF8.GetBytes(response.Item2);
                    var head = $"HTTP/1.1 {response.Item1} {(response.Item1 < 300 ? "OK" : "Error")}\r\nContent-Type: application/json;charset=UTF-8\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception) { }
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
                if (b != '\r') line.Append((char)b);
            return line.ToString();
        }

        private Tuple<int, string> Handle(string method, string target, string authorization, string text)
        {
            int status = 200;
            string body = "";
            try
            {
                int query = target.IndexOf('?');
                var req = new Request
                {
                    Method = method,
                    Path = (query < 0 ? target : target.Substring(0, query)).TrimStart('/'),
                    Query = HttpUtility.ParseQueryString(query < 0 ? "" : target.Substring(query + 1))
                };
                // Only Basic and Bearer headers log a user in. Every other request except
                // serverInfo gets 401 with an empty body, whereas Jira also accepts session
                // cookies and can answer anonymous requests where its permissions allow them.
                req.User = Authenticate(authorization);
                if (req.User == null && req.Path != "rest/api/2/serverInfo") // Jira answers serverInfo without a login
                {
                    status = 401;
                }
                else
                {
                    req.Body = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                    var route = _routes.FirstOrDefault(r => r.Item1 == req.Method && (req.Match = r.Item2.Match(req.Path)).Success);
                    if (route == null) throw new JiraError(404, "Not found: " + req.Method + " " + req.Path);
                    object result;
                    // Every route runs under one lock, and no permission is checked: any logged-in
                    // user may read, change or delete anything, including other users' filters.
                    // Jira applies project permissions and filter shares.
                    lock (_lock) result = route.Item3(req);
                    if (result == null) status = 204;
                    else if (result is Tuple<int, JToken> created) { status = created.Item1; body = created.Item2.ToString(); }
                    else body = ((JToken)result).ToString();
                }
            }
            catch (JiraError e) { status = e.Status; body = e.Body.ToString(); }
            catch (JqlException e) { status = 400; body = new JiraError(400, e.Message).Body.ToString(); }
            catch (Exception e) { status = 500; body = new JiraError(500, e.Message).Body.ToString(); }
            return Tuple.Create(status, body);
        }

        private string Authenticate(string header)
        {
            if (header == null) return null;
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                var token = header.Substring(7).Trim();
                return (string)_state["users"].FirstOrDefault(u => (string)u["token"] == token)?["name"];
            }
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
            catch (FormatException) { return null; }
            int colon = pair.IndexOf(':');
            if (colon < 0) return null;
            var user = _state["users"].FirstOrDefault(u => (string)u["name"] == pair.Substring(0, colon));
            return user != null && (string)user["password"] == pair.Substring(colon + 1) ? (string)user["name"] : null;
        }

        private void On(string method, string pattern, Func<Request, object> handler)
        {
            _routes.Add(Tuple.Create(method, new Regex("^" + pattern + "/?$", RegexOptions.IgnoreCase), handler));
        }

        private void Routes()
        {
            const string api = "rest/api/2/";
            // These server details are fixed whatever the seed holds, while Jira reports its own
            // version, build number and title.
            On("GET", api + "serverInfo", r => new JObject { ["baseUrl"] = BaseUrl.TrimEnd('/'), ["version"] = "8.20.10", ["versionNumbers"] = new JArray(8, 20, 10), ["deploymentType"] = "Server", ["buildNumber"] = 820010, ["serverTitle"] = "Jira stand-in" });
            On("GET", api + "myself", r => UserJson(r.User));
            On("GET", api + "user", r => UserJson(r.Query["username"]) ?? throw new JiraError(404, $"The user named '{r.Query["username"]}' does not exist"));
            On("GET", api + "field", r => new JArray(_state["fields"].Select(f => { var c = (JObject)f.DeepClone(); c.Remove("allowedValues"); c.Remove("required"); return c; })));
            On("GET", api + "issuetype", r => _state["issuetypes"]);
            On("GET", api + "priority", r => _state["priorities"]);
            On("GET", api + "priority/([^/]+)", r => _state["priorities"].FirstOrDefault(p => (string)p["id"] == r[1]) ?? throw new JiraError(404, "No priority with id " + r[1]));
            On("GET", api + "issueLinkType", r => new JObject { ["issueLinkTypes"] = _state["issueLinkTypes"] });
            On("GET", api + "project", r => new JArray(_state["projects"].Select(p => ProjectJson(p, r.Query["expand"] != null))));
            On("GET", api + "project/([^/]+)", r => ProjectJson(FindProject(r[1]), true));
            On("GET", api + "project/([^/]+)/components", r => FindProject(r[1])["components"] ?? new JArray());
            On("GET", api + "project/([^/]+)/versions", r => FindProject(r[1])["versions"] ?? new JArray());
            On("GET", api + "issue/createmeta", CreateMeta);
            On("GET", api + "issue/createmeta/([^/]+)/issuetypes/([^/]+)", r =>
            {
                var values = new JArray(MetaFields(FindProject(r[1]), IssueType(r[2], true), true).Properties().Select(p => { var v = (JObject)p.Value.DeepClone(); v["fieldId"] = p.Name; return v; }));
                // All fields come back in one page with isLast true, and startAt and maxResults in
                // the query are ignored. Jira pages this list by startAt and maxResults.
                return new JObject { ["startAt"] = 0, ["maxResults"] = values.Count, ["total"] = values.Count, ["isLast"] = true, ["values"] = values };
            });
            On("GET", api + "search", r => Search(r.Query["jql"], ParseFields(r.Query["fields"]), Int(r.Query["startAt"]), Int(r.Query["maxResults"])));
            On("POST", api + "search", r => Search((string)r.Body?["jql"], r.Body?["fields"] is JArray f ? f.Select(x => (string)x).ToList() : null, (int?)r.Body?["startAt"] ?? 0, (int?)r.Body?["maxResults"] ?? 0));
            On("POST", api + "issue", r => CreateIssue(r));
            On("GET", api + "issue/([^/]+)", r => IssueJson(FindIssue(r[1]), ParseFields(r.Query["fields"])));
            On("PUT", api + "issue/([^/]+)", r => { UpdateIssue(FindIssue(r[1]), r.Body, false); return null; });
            // The issue is removed with no further checks, so its links, comments, remote links,
            // test steps and tree entries stay in the state; IssueLinks skips a link whose other
            // end is gone. Jira deletes an issue's links and comments with it, and refuses an
            // issue that has subtasks unless deleteSubtasks=true.
            On("DELETE", api + "issue/([^/]+)", r => { ((JArray)_state["issues"]).Remove(FindIssue(r[1])); return null; });
            On("GET", api + "issue/([^/]+)/editmeta", r =>
            {
                var issue = FindIssue(r[1]);
                var fields = MetaFields(FindProject((string)issue["fields"]["project"]["key"]), IssueType((string)issue["fields"]["issuetype"]["id"], true), false);
                fields.Remove("project");
                return new JObject { ["fields"] = fields };
            });
            // Always empty: no workflow runs here, so no transition is ever offered. Jira lists
            // the transitions open from the issue's current status.
            On("GET", api + "issue/([^/]+)/transitions", r => new JObject { ["transitions"] = new JArray() });
            On("GET", api + "issue/([^/]+)/comment", r =>
            {
                var all = Comments(FindIssue(r[1])).ToList();
                int start = Int(r.Query["startAt"]) ?? 0;
                // The maxResults query parameter is ignored, and a page always holds up to 50
                // comments; for example, startAt=40 with 55 comments returns the last 15. Jira
                // honours maxResults on this resource.
                return new JObject { ["startAt"] = start, ["maxResults"] = 50, ["total"] = all.Count, ["comments"] = new JArray(all.Skip(start).Take(50)) };
            });
            On("POST", api + "issue/([^/]+)/comment", r =>
            {
                var issue = FindIssue(r[1]);
                var now = Now();
                // The comment id is stored as a JSON number, whereas Jira sends comment ids as
                // strings. Lookups compare through (string), so either form matches.
                var comment = new JObject { ["id"] = NextId(), ["body"] = (string)r.Body?["body"] ?? "", ["author"] = UserJson(r.User), ["updateAuthor"] = UserJson(r.User), ["created"] = now, ["updated"] = now };
                Comments(issue).Add(comment);
                return Tuple.Create(201, (JToken)comment);
            });
            On("GET", api + "issue/([^/]+)/comment/([^/]+)", r => FindComment(r[1], r[2]));
            On("PUT", api + "issue/([^/]+)/comment/([^/]+)", r => { var c = FindComment(r[1], r[2]); c["body"] = (string)r.Body?["body"]; c["updated"] = Now(); c["updateAuthor"] = UserJson(r.User); return c; });
            On("DELETE", api + "issue/([^/]+)/comment/([^/]+)", r => { FindComment(r[1], r[2]).Remove(); return null; });
            On("GET", api + "issue/([^/]+)/remotelink", r => RemoteLinks(FindIssue(r[1])));
            On("POST", api + "issue/([^/]+)/remotelink", r =>
            {
                var link = RemoteLinkJson(r.Body, NextId());
                RemoteLinks(FindIssue(r[1])).Add(link);
                return Tuple.Create(201, (JToken)new JObject { ["id"] = link["id"] });
            });
            On("PUT", api + "issue/([^/]+)/remotelink/([^/]+)", r => { FindRemoteLink(r[1], r[2]).Replace(RemoteLinkJson(r.Body, int.Parse(r[2]))); return null; });
            On("DELETE", api + "issue/([^/]+)/remotelink/([^/]+)", r => { FindRemoteLink(r[1], r[2]).Remove(); return null; });
            On("POST", api + "issueLink", r =>
            {
                var type = _state["issueLinkTypes"].FirstOrDefault(t => string.Equals((string)t["name"], (string)r.Body?["type"]?["name"], StringComparison.OrdinalIgnoreCase) || (string)t["id"] == (string)r.Body?["type"]?["id"])
                    ?? throw new JiraError(404, $"No issue link type with name '{r.Body?["type"]?["name"]}' found.");
                var inward = FindIssue((string)r.Body["inwardIssue"]?["key"] ?? (string)r.Body["inwardIssue"]?["id"]);
                var outward = FindIssue((string)r.Body["outwardIssue"]?["key"] ?? (string)r.Body["outwardIssue"]?["id"]);
                ((JArray)_state["links"]).Add(new JObject { ["id"] = NextId(), ["type"] = type["id"], ["inward"] = inward["key"], ["outward"] = outward["key"] });
                if (r.Body["comment"]?["body"] != null) Comments(outward).Add(new JObject { ["id"] = NextId(), ["body"] = r.Body["comment"]["body"], ["author"] = UserJson(r.User), ["updateAuthor"] = UserJson(r.User), ["created"] = Now(), ["updated"] = Now() });
                return Tuple.Create(201, (JToken)new JObject());
            });
            On("DELETE", api + "issueLink/([^/]+)", r => { (_state["links"].FirstOrDefault(l => (string)l["id"] == r[1]) ?? throw new JiraError(404, "No issue link with id " + r[1])).Remove(); return null; });
            // Filters of every owner are listed, and a filter without a favourite flag counts as a
            // favourite. Jira lists only the calling user's favourite filters.
            On("GET", api + "filter/favourite", r => new JArray(_state["filters"].Where(f => (bool?)f["favourite"] ?? true)));
            On("GET", api + "filter/([0-9]+)", r => _state["filters"].FirstOrDefault(f => (string)f["id"] == r[1]) ?? throw new JiraError(400, $"The selected filter is not available to you, perhaps it has been deleted or had its permissions changed."));
            On("POST", api + "filter", r =>
            {
                Jql.Parse((string)r.Body?["jql"], ResolveField);
                var filter = new JObject { ["id"] = NextId(), ["name"] = r.Body["name"], ["description"] = r.Body["description"] ?? "", ["jql"] = r.Body["jql"], ["favourite"] = (bool?)r.Body["favourite"] ?? false, ["owner"] = UserJson(r.User), ["sharePermissions"] = new JArray() };
                ((JArray)_state["filters"]).Add(filter);
                return filter;
            });
            On("GET", api + "jql/autocompletedata/suggestions", r =>
            {
                var typed = r.Query["fieldValue"] ?? "";
                // Only labels get their own suggestions; every other field name is answered with
                // user names. Jira suggests the values of the field asked for, such as project
                // keys or statuses.
                IEnumerable<string> values = r.Query["fieldName"] == "labels"
                    ? _state["issues"].SelectMany(i => i["fields"]["labels"] as JArray ?? new JArray()).Select(l => (string)l).Distinct()
                    : _state["users"].Select(u => (string)u["name"]);
                return new JObject { ["results"] = new JArray(values.Where(v => v.StartsWith(typed, StringComparison.OrdinalIgnoreCase)).OrderBy(v => v).Select(v => new JObject { ["value"] = v, ["displayName"] = v })) };
            });

            foreach (var app in new[] { "requirements", "testmanagement", "excelforjira" })
            {
                string version = (string)_state["appVersions"]?[app] ?? "1.0.0";
                On("GET", $"rest/com.easesolutions.jira.plugins.{app}/1.0/version", r => new JObject { ["version"] = version });
                // The licence endpoints always refuse: the add-in's licence check stays in force.
                On("GET", $"rest/com.easesolutions.jira.plugins.{app}/1.0/licensestatus", r => throw new JiraError(403, "No valid licence for this app."));
            }
            On("GET", R4J + "projects", r => new JArray(_state["projects"].Where(p => _state["r4j"][(string)p["key"]] != null).Select(p => new JObject { ["prjID"] = int.Parse((string)p["id"]), ["prjKey"] = p["key"], ["prjName"] = p["name"] })));
            On("GET", R4J + "tree/([^/]+)", r => TreeJson(Tree(r[1])));
            On("POST", R4J + "tree/([^/]+)/folder(?:/([0-9]+))?", r =>
            {
                var tree = Tree(r[1]);
                var parent = r.Match.Groups[2].Success ? FindFolder(tree, int.Parse(r[2])) : tree;
                var folder = new JObject { ["id"] = NextId(), ["name"] = r.Query["name"] ?? "New folder", ["folders"] = new JArray(), ["issues"] = new JArray() };
                Children(parent, "folders").Add(folder);
                return new JObject { ["id"] = folder["id"], ["name"] = folder["name"] };
            });
            On("POST", R4J + "tree/([^/]+)/(folderissue|rootissue)(?:/([0-9]+))?", r =>
            {
                var tree = Tree(r[1]);
                var issue = FindIssue(r.Query["issuekey"]);
                var target = r[2] == "folderissue" && r.Match.Groups[3].Success ? FindFolder(tree, int.Parse(r[3])) : tree;
                RemoveFromTree(tree, (string)issue["key"]);
                Children(target, "issues").Add(new JObject { ["key"] = issue["key"] });
                return null;
            });
            On("DELETE", R4J + "tree/([^/]+)/(folderissue|rootissue)(?:/([0-9]+))?", r => { RemoveFromTree(Tree(r[1]), FindIssue(r.Query["issuekey"])["key"].ToString()); return null; });
            On("POST", R4J + "tree/([^/]+)/moveissue", r =>
            {
                var tree = Tree(r[1]);
                var key = (string)FindIssue(r.Query["issuekey"])["key"];
                var target = r.Query["to"] != null ? FindFolder(tree, int.Parse(r.Query["to"])) : tree;
                var node = RemoveFromTree(tree, key) ?? new JObject { ["key"] = key };
                Children(target, "issues").Add(node);
                return null;
            });
            On("POST", R4J + "child-req/([^/]+)/([^/]+)", r =>
            {
                var tree = Tree(r[1]);
                var parentKey = (string)FindIssue(r[2])["key"];
                var childKey = (string)FindIssue(r.Query["childKey"])["key"];
                var parent = TreeNodes(tree).FirstOrDefault(n => (string)n["key"] == parentKey) ?? throw new JiraError(400, $"Issue {parentKey} is not in the requirement tree.");
                var node = RemoveFromTree(tree, childKey) ?? new JObject { ["key"] = childKey };
                Children(parent, "children").Add(node);
                return null;
            });
            On("DELETE", R4J + "child-req/([^/]+)/([^/]+)", r => { RemoveFromTree(Tree(r[1]), (string)FindIssue(r.Query["childKey"])["key"]); return null; });
            On("GET", R4J + "issue/req-path/(.+)", r => RequirementPaths(r[1]));
            On("POST", R4J + "issue/req-path", r => RequirementPaths(r.Query["jql"]));

            On("GET", T4J + "1.0/teststep/([^/]+)/([^/]+)", r => Steps(r[2]));
            On("GET", T4J + "2.0/projects/([^/]+)/steps/issues/([^/]+)", r => Steps(r[2]));
            On("POST", T4J + "1.0/teststep/([^/]+)/([^/]+)", r => AddStep(r[2], r.Query["name"], r.Query["description"], r.Query["expectedResult"]));
            On("POST", T4J + "2.0/projects/([^/]+)/steps/issues/([^/]+)", r => AddStep(r[2], (string)r.Body?["name"], (string)r.Body?["description"], (string)r.Body?["expectedResult"]));
            On("PUT", T4J + "2.0/projects/([^/]+)/steps/([0-9]+)", r =>
            {
                var step = ((JObject)_state["testSteps"]).Properties().SelectMany(p => p.Value).FirstOrDefault(s => (string)s["id"] == r[2]) ?? throw new JiraError(404, "No test step with id " + r[2]);
                foreach (var name in new[] { "name", "description", "expectedResult" })
                    if (r.Body?[name] != null) step[name] = r.Body[name];
                return step;
            });
        }

        // ---- issues

        private JObject Search(string jqlText, List<string> fields, int? startAt, int? maxResults)
        {
            var jql = Jql.Parse(jqlText, ResolveField);
            var found = _state["issues"].Cast<JObject>().Where(i => jql.Filter(f => Values(i, f))).ToList();
            IOrderedEnumerable<JObject> sorted = null;
            foreach (var order in jql.OrderBy.DefaultIfEmpty(new KeyValuePair<string, bool>("key", false)))
            {
                var comparer = Comparer<string>.Create(Jql.Compare);
                Func<JObject, string> sortKey = i => Values(i, order.Key).FirstOrDefault() ?? "";
                sorted = sorted == null
                    ? (order.Value ? found.OrderByDescending(sortKey, comparer) : found.OrderBy(sortKey, comparer))
                    : (order.Value ? sorted.ThenByDescending(sortKey, comparer) : sorted.ThenBy(sortKey, comparer));
            }
            int start = Math.Max(0, startAt ?? 0);
            // A maxResults of 0 or less means 50, and no upper bound applies. Jira caps a page of
            // search results at a server limit.
            int max = maxResults > 0 ? maxResults.Value : 50;
            return new JObject
            {
                ["expand"] = "schema,names",
                ["startAt"] = start,
                ["maxResults"] = max,
                ["total"] = found.Count,
                ["issues"] = new JArray(sorted.Skip(start).Take(max).Select(i => IssueJson(i, fields)))
            };
        }

        private JObject IssueJson(JObject issue, List<string> fields)
        {
            var all = (JObject)issue["fields"].DeepClone();
            all["issuelinks"] = IssueLinks((string)issue["key"]);
            var comments = Comments(issue);
            all["comment"] = new JObject { ["comments"] = new JArray(comments), ["maxResults"] = comments.Count, ["total"] = comments.Count, ["startAt"] = 0 };
            var result = new JObject();
            // *all and *navigable both give every field, and a name written as -summary is not
            // read as an exclusion. Jira returns only navigable fields for *navigable and drops
            // fields written with a leading minus.
            bool every = fields == null || fields.Count == 0 || fields.Any(f => f == "*all" || f == "*navigable");
            foreach (var field in _state["fields"])
            {
                var id = (string)field["id"];
                if (every || fields.Contains(id)) result[id] = all[id] ?? JValue.CreateNull();
            }
            if ((every || fields.Contains("parent")) && all["parent"] != null) result["parent"] = all["parent"];
            return new JObject { ["expand"] = "", ["id"] = issue["id"], ["self"] = BaseUrl + "rest/api/2/issue/" + issue["id"], ["key"] = issue["key"], ["fields"] = result };
        }

        private JArray IssueLinks(string key)
        {
            var result = new JArray();
            foreach (var link in _state["links"])
            {
                var type = _state["issueLinkTypes"].First(t => (string)t["id"] == (string)link["type"]);
                string other = (string)link["inward"] == key ? "outward" : (string)link["outward"] == key ? "inward" : null;
                if (other == null) continue;
                var target = FindIssue((string)link[other], false);
                if (target == null) continue;
                result.Add(new JObject
                {
                    ["id"] = link["id"],
                    ["type"] = type.DeepClone(),
                    [other + "Issue"] = new JObject { ["id"] = target["id"], ["key"] = target["key"], ["fields"] = new JObject { ["summary"] = target["fields"]["summary"], ["status"] = target["fields"]["status"], ["issuetype"] = target["fields"]["issuetype"] } }
                });
            }
            return result;
        }

        private Tuple<int, JToken> CreateIssue(Request r)
        {
            var fields = r.Body?["fields"] as JObject ?? throw new JiraError(400, "No fields given.");
            var project = FindProjectOrNull((string)fields["project"]?["key"] ?? (string)fields["project"]?["id"]);
            var type = project == null ? null : IssueType((string)fields["issuetype"]?["name"] ?? (string)fields["issuetype"]?["id"], false);
            var errors = new JObject();
            if (project == null) errors["project"] = "project is required";
            else if (type == null || !project["issuetypes"].Any(t => (string)t == (string)type["id"])) errors["issuetype"] = "valid issue type is required";
            if (errors.HasValues) throw new JiraError(400, null, errors);
            // The next number is one more than the highest number stored for the project: with
            // PRJ-1 and PRJ-3 stored, the new key is PRJ-4. After PRJ-4 is deleted, the next
            // create gives PRJ-4 again, whereas Jira keeps a per-project counter and never reuses
            // a number.
            int number = _state["issues"].Where(i => ((string)i["key"]).StartsWith(project["key"] + "-")).Select(i => int.Parse(((string)i["key"]).Split('-').Last())).DefaultIfEmpty(0).Max() + 1;
            var issue = new JObject
            {
                ["id"] = NextId().ToString(),
                ["key"] = $"{project["key"]}-{number}",
                ["fields"] = new JObject { ["status"] = _state["statuses"]?.First?.DeepClone() ?? new JObject { ["name"] = "Open" }, ["reporter"] = UserJson(r.User), ["created"] = Now(), ["updated"] = Now() }
            };
            UpdateIssue(issue, r.Body, true, project, type);
            ((JArray)_state["issues"]).Add(issue);
            return Tuple.Create(201, (JToken)new JObject { ["id"] = issue["id"], ["key"] = issue["key"], ["self"] = BaseUrl + "rest/api/2/issue/" + issue["id"] });
        }

        private void UpdateIssue(JObject issue, JToken body, bool creating, JToken project = null, JToken type = null)
        {
            project = project ?? FindProject((string)issue["fields"]["project"]["key"]);
            type = type ?? IssueType((string)issue["fields"]["issuetype"]["id"], true);
            var meta = MetaFields(project, type, creating);
            var errors = new JObject();
            var values = (JObject)issue["fields"];
            var changes = new List<Tuple<string, string, JToken>>();
            foreach (var p in (body?["fields"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                changes.Add(Tuple.Create(p.Name, "set", p.Value));
            foreach (var p in (body?["update"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var sets = new JArray();
                foreach (var op in p.Value is JArray a ? a.Cast<JToken>() : new[] { p.Value })
                {
                    var opProp = (op as JObject)?.Properties().FirstOrDefault(x => x.Name == "set" || x.Name == "add" || x.Name == "remove");
                    if (opProp == null || opProp.Name == "set") sets.Add(opProp != null ? opProp.Value : op);
                    else changes.Add(Tuple.Create(p.Name, opProp.Name, opProp.Value));
                }
                // several "set" operations on one field set it to all their values
                if (sets.Count > 0) changes.Insert(0, Tuple.Create(p.Name, "set", sets.Count == 1 ? sets[0] : sets));
            }
            foreach (var change in changes)
            {
                var id = change.Item1;
                if (id == "parent")
                {
                    var parent = FindIssue((string)change.Item3?["key"] ?? (string)change.Item3?["id"], false);
                    if (parent == null) errors["parent"] = "Could not find issue by id or key.";
                    else values["parent"] = new JObject { ["id"] = parent["id"], ["key"] = parent["key"], ["fields"] = new JObject { ["summary"] = parent["fields"]["summary"] } };
                    continue;
                }
                var field = _state["fields"].FirstOrDefault(f => (string)f["id"] == id);
                if (field == null || meta[id] == null)
                {
                    errors[id] = $"Field '{id}' cannot be set. It is not on the appropriate screen, or unknown.";
                    continue;
                }
                try { Apply(values, field, change.Item2, change.Item3); }
                catch (JiraError e) { errors[id] = e.Message; }
            }
            foreach (var f in meta.Properties().Where(f => (bool)f.Value["required"]))
                if (values[f.Name] == null || values[f.Name].Type == JTokenType.Null || (values[f.Name] is JValue v && (string)v == ""))
                    errors[f.Name] = $"You must specify a {f.Value["name"]} of the issue.";
            if (errors.HasValues) throw new JiraError(400, null, errors);
            values["updated"] = Now();
        }

        private void Apply(JObject values, JToken field, string op, JToken value)
        {
            var id = (string)field["id"];
            var schema = field["schema"];
            if ((string)schema?["type"] == "array")
            {
                var list = values[id] as JArray ?? new JArray();
                var items = value is JArray arr ? arr.Cast<JToken>().ToList() : new List<JToken> { value };
                if (op == "set" && !(items.Count > 0 && items.All(i => i is JObject o && o.Count == 1 && new[] { "add", "set", "remove" }.Contains(o.Properties().First().Name))))
                    list = new JArray();
                foreach (var item in items)
                {
                    var itemOp = op;
                    var itemValue = item;
                    if (item is JObject o && o.Count == 1 && new[] { "add", "set", "remove" }.Contains(o.Properties().First().Name))
                    {
                        itemOp = o.Properties().First().Name;
                        itemValue = o.Properties().First().Value;
                    }
                    if (itemValue == null || itemValue.Type == JTokenType.Null) continue;
                    if ((itemValue as JObject)?.Properties().All(p => p.Value.Type == JTokenType.Null) == true) continue;
                    var normal = Normalize(field, (string)schema["items"], itemValue);
                    var same = list.FirstOrDefault(x => JToken.DeepEquals(x, normal));
                    if (itemOp == "remove") same?.Remove();
                    else if (same == null) list.Add(normal);
                }
                if (list.Count == 0) values.Remove(id); else values[id] = list;
            }
            else if (value == null || value.Type == JTokenType.Null || op == "remove")
            {
                values.Remove(id);
            }
            else
            {
                values[id] = Normalize(field, (string)schema?["type"], value);
            }
        }

        /// <summary>Turns a written value into the shape Jira returns for a field of this type.</summary>
        private JToken Normalize(JToken field, string type, JToken value)
        {
            string Name(JToken v) => v is JObject o ? (string)(o["name"] ?? o["value"] ?? o["key"] ?? o["id"] ?? o["accountId"]) : (string)v;
            switch (type)
            {
                case "user":
                    return UserJson(Name(value)) ?? throw new JiraError(400, $"User '{Name(value)}' does not exist.");
                case "priority":
                    return (_state["priorities"].FirstOrDefault(p => string.Equals((string)p["name"], Name(value), StringComparison.OrdinalIgnoreCase) || (string)p["id"] == Name(value))
                        ?? throw new JiraError(400, $"Specify a valid priority: '{Name(value)}'")).DeepClone();
                case "issuetype":
                    return IssueType(Name(value), true).DeepClone();
                case "project":
                    return ProjectJson(FindProject(Name(value)), false);
                case "number":
                    return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (JToken)d : throw new JiraError(400, $"'{value}' is an invalid number");
                case "option":
                case "component":
                case "version":
                case "option-with-child":
                    var allowed = field["allowedValues"] as JArray ?? new JArray();
                    var option = allowed.FirstOrDefault(a => string.Equals(Name(a), Name(value), StringComparison.OrdinalIgnoreCase) || (string)a["id"] == Name(value))
                        ?? throw new JiraError(400, $"Option value '{Name(value)}' is not valid");
                    var result = new JObject { ["id"] = option["id"], [type == "option" || type == "option-with-child" ? "value" : "name"] = Name(option) };
                    var child = value["child"];
                    if (type == "option-with-child" && child != null && Name(child) != null)
                    {
                        var childOption = (option["children"] ?? new JArray()).FirstOrDefault(c => string.Equals(Name(c), Name(child), StringComparison.OrdinalIgnoreCase))
                            ?? throw new JiraError(400, $"Option value '{Name(child)}' is not valid");
                        result["child"] = new JObject { ["id"] = childOption["id"], ["value"] = Name(childOption) };
                    }
                    return result;
                default:
                    return value is JObject || value is JArray ? value.DeepClone() : new JValue(Name(value));
            }
        }

        /// <summary>The searchable text values of a field of an issue.</summary>
        private IEnumerable<string> Values(JObject issue, string fieldId)
        {
            if (fieldId == "key" || fieldId == "issuekey") return new[] { (string)issue["key"] };
            if (fieldId == "id") return new[] { (string)issue["id"] };
            var value = fieldId == "issuelinks" ? IssueLinks((string)issue["key"]) : issue["fields"][fieldId];
            if (value == null || value.Type == JTokenType.Null) return new string[0];
            var items = value is JArray a ? a.Cast<JToken>() : new[] { value };
            return items.SelectMany(i => i is JObject o
                ? new[] { "key", "name", "value", "id", "displayName" }.Select(n => (string)o[n]).Where(s => s != null)
                : new[] { (string)i }).ToList();
        }

        private string ResolveField(string name)
        {
            if (new[] { "key", "issuekey", "id", "parent" }.Contains(name.ToLowerInvariant())) return name.ToLowerInvariant() == "issuekey" ? "key" : name.ToLowerInvariant();
            var cf = Regex.Match(name, @"^cf\[(\d+)\]$", RegexOptions.IgnoreCase);
            if (cf.Success) name = "customfield_" + cf.Groups[1].Value;
            var field = _state["fields"].FirstOrDefault(f => string.Equals((string)f["id"], name, StringComparison.OrdinalIgnoreCase))
                ?? _state["fields"].FirstOrDefault(f => string.Equals((string)f["name"], name, StringComparison.OrdinalIgnoreCase));
            if (field == null && name.Equals("type", StringComparison.OrdinalIgnoreCase)) return "issuetype";
            return (string)field?["id"];
        }

        private JObject FindIssue(string keyOrId, bool required = true)
        {
            var issue = _state["issues"].Cast<JObject>().FirstOrDefault(i => string.Equals((string)i["key"], keyOrId, StringComparison.OrdinalIgnoreCase) || (string)i["id"] == keyOrId);
            if (issue == null && required) throw new JiraError(404, "Issue Does Not Exist");
            return issue;
        }

        private JArray Comments(JObject issue) => (JArray)(_state["comments"][(string)issue["key"]] ?? (_state["comments"][(string)issue["key"]] = new JArray()));

        private JObject FindComment(string key, string id) => (JObject)Comments(FindIssue(key)).FirstOrDefault(c => (string)c["id"] == id) ?? throw new JiraError(404, "Can not find a comment for the id: " + id);

        private JArray RemoteLinks(JObject issue) => (JArray)(_state["remotelinks"][(string)issue["key"]] ?? (_state["remotelinks"][(string)issue["key"]] = new JArray()));

        private JToken FindRemoteLink(string key, string id) => RemoteLinks(FindIssue(key)).FirstOrDefault(l => (string)l["id"] == id) ?? throw new JiraError(404, "No remote link with id " + id);

        private static JObject RemoteLinkJson(JToken body, int id)
        {
            if (string.IsNullOrEmpty((string)body?["object"]?["url"])) throw new JiraError(400, null, new JObject { ["url"] = "'url' is a required field" });
            return new JObject
            {
                ["id"] = id,
                ["globalId"] = body["globalId"],
                ["application"] = body["application"] ?? new JObject(),
                ["relationship"] = body["relationship"],
                ["object"] = new JObject { ["url"] = body["object"]["url"], ["title"] = body["object"]["title"] ?? body["object"]["url"] }
            };
        }

        // ---- metadata

        private JObject CreateMeta(Request r)
        {
            // Only projectKeys narrows the result; projectIds, issuetypeIds and issuetypeNames,
            // which Jira also reads, are ignored here. As a result, every issue type of each
            // listed project is returned.
            var keys = r.Query["projectKeys"]?.Split(',');
            bool withFields = (r.Query["expand"] ?? "").Contains("projects.issuetypes.fields");
            return new JObject
            {
                ["expand"] = "projects",
                ["projects"] = new JArray(_state["projects"].Where(p => keys == null || keys.Contains((string)p["key"], StringComparer.OrdinalIgnoreCase)).Select(p =>
                {
                    var project = ProjectJson(p, true);
                    project["issuetypes"] = new JArray(p["issuetypes"].Select(t =>
                    {
                        var type = (JObject)IssueType((string)t, true).DeepClone();
                        if (withFields) type["fields"] = MetaFields(p, type, true);
                        return type;
                    }));
                    return project;
                }))
            };
        }

        /// <summary>The fields that can be written for this project and issue type, derived from the field list.</summary>
        private JObject MetaFields(JToken project, JToken type, bool creating)
        {
            var result = new JObject();
            // Every project and issue type gets the same list, built from the seeded fields marked
            // orderable, with hasDefaultValue always false. Jira derives this list from the screen
            // configured for the project, issue type and operation.
            foreach (var field in _state["fields"].Where(f => (bool?)f["orderable"] == true))
            {
                var id = (string)field["id"];
                var allowed = field["allowedValues"] as JArray;
                if (id == "issuetype") allowed = new JArray(project["issuetypes"].Select(t => IssueType((string)t, true)));
                if (id == "priority") allowed = (JArray)_state["priorities"];
                if (id == "project") allowed = new JArray(ProjectJson(project, false));
                if (id == "components") allowed = project["components"] as JArray ?? new JArray();
                if (id == "fixVersions" || id == "versions") allowed = project["versions"] as JArray ?? new JArray();
                var meta = new JObject
                {
                    ["required"] = (bool?)field["required"] ?? false,
                    ["schema"] = field["schema"],
                    ["name"] = field["name"],
                    ["key"] = id,
                    ["hasDefaultValue"] = false,
                    ["operations"] = (string)field["schema"]?["type"] == "array" ? new JArray("add", "set", "remove") : new JArray("set")
                };
                if (allowed != null) meta["allowedValues"] = allowed.DeepClone();
                result[id] = meta;
            }
            return result;
        }

        private JToken FindProjectOrNull(string keyOrId) => keyOrId == null ? null : _state["projects"].FirstOrDefault(p => string.Equals((string)p["key"], keyOrId, StringComparison.OrdinalIgnoreCase) || (string)p["id"] == keyOrId || (string)p["name"] == keyOrId);

        private JToken FindProject(string keyOrId) => FindProjectOrNull(keyOrId) ?? throw new JiraError(404, $"No project could be found with key '{keyOrId}'.");

        private JObject ProjectJson(JToken p, bool expand)
        {
            var result = new JObject { ["self"] = BaseUrl + "rest/api/2/project/" + p["id"], ["id"] = p["id"], ["key"] = p["key"], ["name"] = p["name"] };
            if (expand)
            {
                result["description"] = p["description"] ?? "";
                result["lead"] = UserJson((string)p["lead"]);
            }
            return result;
        }

        private JToken IssueType(string nameOrId, bool required)
        {
            var type = _state["issuetypes"].FirstOrDefault(t => (string)t["id"] == nameOrId || string.Equals((string)t["name"], nameOrId, StringComparison.OrdinalIgnoreCase));
            if (type == null && required) throw new JiraError(400, null, new JObject { ["issuetype"] = "valid issue type is required" });
            return type;
        }

        private JObject UserJson(string name)
        {
            var u = _state["users"].FirstOrDefault(x => string.Equals((string)x["name"], name, StringComparison.OrdinalIgnoreCase));
            // Only these keys are returned, with a fixed time zone and locale and active always
            // true. Jira's user JSON also carries self and avatarUrls, and it reports the
            // account's own time zone, locale and active state.
            return u == null ? null : new JObject
            {
                ["name"] = u["name"],
                ["key"] = u["name"],
                ["emailAddress"] = u["emailAddress"],
                ["displayName"] = u["displayName"],
                ["active"] = true,
                ["timeZone"] = "UTC",
                ["locale"] = "en_US"
            };
        }

        private int NextId() => Interlocked.Increment(ref _nextId);

        private static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'+0000'", CultureInfo.InvariantCulture);

        private static int? Int(string s) => int.TryParse(s, out int i) ? i : (int?)null;

        private static List<string> ParseFields(string fields) => string.IsNullOrEmpty(fields) ? null : fields.Split(',').Select(f => f.Trim()).ToList();

        // ---- R4J: requirement trees. A stored folder is {id, name, folders[], issues[]}; a stored issue is {key, children[]}.

        private JObject Tree(string projectKey)
        {
            var project = FindProject(projectKey);
            var tree = (JObject)_state["r4j"][(string)project["key"]];
            if (tree == null) _state["r4j"][(string)project["key"]] = tree = new JObject { ["folders"] = new JArray(), ["issues"] = new JArray() };
            return tree;
        }

        private static JArray Children(JToken node, string name) => (JArray)(node[name] ?? (node[name] = new JArray()));

        private static IEnumerable<JObject> Folders(JToken node) => Children(node, "folders").Cast<JObject>().SelectMany(f => new[] { f }.Concat(Folders(f)));

        private static IEnumerable<JObject> TreeNodes(JToken node)
        {
            IEnumerable<JObject> Issues(JObject i) => new[] { i }.Concat(Children(i, "children").Cast<JObject>().SelectMany(Issues));
            return new[] { node }.Concat(Folders(node)).SelectMany(f => Children(f, "issues").Cast<JObject>().SelectMany(Issues));
        }

        private static JObject FindFolder(JObject tree, int id) => Folders(tree).FirstOrDefault(f => (int)f["id"] == id) ?? throw new JiraError(404, "No folder with id " + id);

        private static JToken RemoveFromTree(JObject tree, string key)
        {
            var node = TreeNodes(tree).FirstOrDefault(n => (string)n["key"] == key);
            node?.Remove();
            return node;
        }

        private JObject TreeJson(JObject tree)
        {
            JObject IssueNode(JToken i, bool top)
            {
                var stored = FindIssue((string)i["key"], false);
                var node = new JObject { ["issueId"] = int.Parse((string)stored?["id"] ?? "0"), ["key"] = i["key"] };
                if (top) node.AddFirst(new JProperty("id", node["issueId"]));
                node["childReqs"] = new JObject { ["childReq"] = new JArray(Children(i, "children").Select(c => IssueNode(c, false))) };
                return node;
            }
            JObject FolderNode(JToken f, int parent) => new JObject
            {
                ["id"] = f["id"],
                ["name"] = f["name"],
                ["parent"] = parent,
                ["folders"] = new JArray(Children(f, "folders").Select(c => FolderNode(c, (int)f["id"]))),
                ["issues"] = new JArray(Children(f, "issues").Select(i => IssueNode(i, true)))
            };
            return new JObject
            {
                ["id"] = -1,
                ["folders"] = new JArray(Children(tree, "folders").Select(f => FolderNode(f, -1))),
                ["issues"] = new JArray(Children(tree, "issues").Select(i => IssueNode(i, true)))
            };
        }

        /// <summary>R4J issue/req-path: for each issue the JQL finds, its paths (folder names and parent requirement keys) in each tree.</summary>
        private JArray RequirementPaths(string jql)
        {
            var result = new JArray();
            foreach (var issue in (JArray)Search(jql, new List<string> { "key" }, 0, int.MaxValue)["issues"])
            {
                var paths = new JArray();
                foreach (var tree in ((JObject)_state["r4j"]).Properties())
                {
                    void Walk(JToken node, List<string> path, bool isFolder)
                    {
                        foreach (var i in Children(node, isFolder ? "issues" : "children"))
                        {
                            if ((string)i["key"] == (string)issue["key"]) paths.Add(new JObject { ["prjKey"] = tree.Name, ["path"] = new JArray(path) });
                            Walk(i, path.Concat(new[] { (string)i["key"] }).ToList(), false);
                        }
                        if (isFolder)
                            foreach (var f in Children(node, "folders"))
                                Walk(f, path.Concat(new[] { (string)f["name"] }).ToList(), true);
                    }
                    Walk(tree.Value, new List<string>(), true);
                }
                if (paths.Count > 0) result.Add(new JObject { ["issueKey"] = issue["key"], ["paths"] = paths });
            }
            return result;
        }

        // ---- T4J: test steps

        private JArray Steps(string key)
        {
            var issue = FindIssue(key);
            return (JArray)(_state["testSteps"][(string)issue["key"]] ?? (_state["testSteps"][(string)issue["key"]] = new JArray()));
        }

        private JObject AddStep(string key, string name, string description, string expectedResult)
        {
            var step = new JObject { ["id"] = NextId(), ["name"] = name ?? "", ["description"] = description ?? "", ["expectedResult"] = expectedResult ?? "" };
            Steps(key).Add(step);
            return step;
        }
    }
}
