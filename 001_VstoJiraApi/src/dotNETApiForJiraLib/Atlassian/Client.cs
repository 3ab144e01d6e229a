/*
 * Sends JSON or multipart HTTP requests and returns the response stream with its encoding, turning
 * error replies into typed exceptions. Each Execute method checks its arguments, then runs
 * GetReadStream on a task; GetReadStream has Start build, authenticate and write the request,
 * waits for the reply, and on success picks the response charset and captures cookies.
 * Authentication state is shared across calls: Basic credentials are sent until a reply sets
 * cookies, after which those cookies are sent instead, and setting UserName or Password drops
 * them. On failure the error body is mapped to FailedWithErrorMessagesException,
 * NotAuthenticatedException or InfrastructureFailedException.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace dotNETApiForJiraLib.Atlassian
{
    internal class Client : WebClient
    {
        /// <summary>
        /// Name/value snapshot of a response's cookies, exposed to callers only as an object
        /// through AuthenticatedData and the object constructor, both of which accept nothing but
        /// this exact type.
        /// </summary>
        private class CookieData
        {
            private readonly List<KeyValuePair<string, string>> _values;
            public CookieData(HttpWebResponse resp)
            {
                this._values = new List<KeyValuePair<string, string>>();
                // A null response gives an empty list, which AddCookieData then discards.
                if (resp != null)
                {
                    foreach (Cookie c in resp.Cookies)
                    {
                        this._values.Add(new KeyValuePair<string, string>(c.Name, c.Value));
                    }
                }
            }
            public IEnumerable<KeyValuePair<string, string>> Values
            {
                get { return this._values; }
            }
        }

        /// <summary>
        /// Extra headers for one request: a Content-Type entry replaces the JSON default in Start,
        /// Accept entries are skipped and all others are added verbatim.
        /// </summary>
        private class Options
        {
            private readonly Dictionary<string, string> _headers;
            public Options()
            {
                this._headers = new Dictionary<string, string>();
            }
            public Dictionary<string, string> Headers
            {
                get { return this._headers; }
            }
        }

        private const string cContentTypeHeaderKey = "Content-Type";
        private const string cApplicationJsonContentType = "application/json";

        /// <summary>
        /// When non-null, Start sends these cookies instead of a Basic Authorization header;
        /// AddCookieData fills it from the first reply that carries cookies, and changing UserName
        /// or Password clears it.
        /// </summary>
        private CookieData _cookieData;
        private string _userName = string.Empty;
        private string _password = string.Empty;

        public enum Method
        {
            DELETE,
            GET,
            POST,
            PUT
        }

        /// <summary>
        /// Restores a session from another Client's AuthenticatedData; null or anything not exactly
        /// a CookieData is rejected with ArgumentException.
        /// </summary>
        public Client(object objCookieData)
        {
            if (objCookieData == null || typeof(CookieData) != objCookieData.GetType())
            {
                throw new ArgumentException("objCookieData");
            }
            this._cookieData = (CookieData)objCookieData;
        }

        /// <summary>
        /// With no cookie data, requests start with Basic auth from UserName and Password, which
        /// stay empty until set.
        /// </summary>
        public Client()
        {
        }

        // -- Authorization Data
        public object AuthenticatedData
        {
            get
            {
                return this._cookieData;
            }
            set
            {
                // Null cannot be used to clear the session; setting UserName or Password does that
                // instead.
                if (value == null || typeof(CookieData) != value.GetType())
                {
                    throw new ArgumentException("AuthenticatedData");
                }
                this._cookieData = (CookieData)value;
            }
        }

        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                // Blank values are rejected; a new value drops the cookie data so the next request
                // authenticates with Basic auth using the new credentials.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("UserName");
                }
                this._userName = value;
                this._cookieData = null;
            }
        }

        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                // Same rule as UserName: blank values are rejected and cookies are dropped.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Password");
                }
                this._password = value;
                this._cookieData = null;
            }
        }

        public Task<KeyValuePair<Encoding, Stream>> ExecuteAsync(Method method, Uri url, string requestBody)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            // Only null is rejected; an empty string is still written as a zero-length UTF-8 body.
            // Argument errors throw synchronously, before any task starts.
            if (requestBody == null)
            {
                throw new ArgumentNullException("requestBody");
            }
            return Task<KeyValuePair<Encoding, Stream>>.Factory.StartNew(() =>
            {
                return GetReadStream(method, url, Encoding.UTF8, requestBody);
            });
        }

        public Task<KeyValuePair<Encoding, Stream>> ExecuteAsync(Method method, Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            return Task<KeyValuePair<Encoding, Stream>>.Factory.StartNew(() =>
            {
                // Null encoding and body make Start write no request body.
                return GetReadStream(method, url, null, null);
            });
        }

        public Task<KeyValuePair<Encoding, Stream>> ExecuteUploadAsync(Method method, Uri url, Stream content, string mimeType, string fileName)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }
            if (string.IsNullOrWhiteSpace(mimeType))
            {
                throw new ArgumentException("mimeType");
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("fileName");
            }
            // The multipart body is built in memory inside the task and then sent with a multipart
            // Content-Type that carries the generated boundary, plus an extra no-check token
            // header.
            return Task<KeyValuePair<Encoding, Stream>>.Factory.StartNew(() =>
            {
                string boundary;
                Stream streamBody = CreateUploadBodyContent(content, mimeType, fileName, out boundary);

                var opts = new Options();
                opts.Headers.Add(cContentTypeHeaderKey, string.Format("multipart/form-data; boundary={0}", boundary));
                opts.Headers.Add("X-Atlassian-Token", "nocheck");

                // requestBody stays null, so Start takes the stream branch rather than the string
                // branch.
                return GetReadStream(method, url, null, null, streamBody, opts);
            });
        }

        // ---- Used for main read request
        private KeyValuePair<Encoding, Stream> GetReadStream(Method method, Uri url, Encoding requestEncoding,
            string requestBody, Stream streamBody = null, Options opts = null)
        {
            try
            {
                // Start may block while opening and writing the request body.
                WebRequest req = Start(method, url, requestEncoding, requestBody, streamBody, opts);

                // Begin/End with a wait handle makes the call synchronous; the callback does
                // nothing.
                IAsyncResult reqResult = req.BeginGetResponse(this.EmptyAsyncCallback, null);
                reqResult.AsyncWaitHandle.WaitOne();

                // EndGetResponse throws WebException for error statuses, sending control to the
                // catch block; the check below handles an unauthorized status if one arrives here
                // without an exception.
                WebResponse resp = req.EndGetResponse(reqResult);

                
                var httpResp = resp as HttpWebResponse;                

                if (httpResp != null
                    && httpResp.StatusCode == HttpStatusCode.Unauthorized)
                {
                    MemoryStream mstream;
                    var body = GetBodyContent(httpResp, GetBodyStreamContent(httpResp, out mstream));
                    throw new NotAuthenticatedException(body);
                }
                
                // UTF-8 is used unless the response names a charset that Encoding.GetEncoding
                // recognises; an unknown name is ignored.
                Encoding respEncoding = Encoding.UTF8;
                if (httpResp != null
                    && !string.IsNullOrWhiteSpace(httpResp.CharacterSet))
                {
                    try
                    {
                        respEncoding = Encoding.GetEncoding(httpResp.CharacterSet);
                    }
                    catch
                    {
                        //ok
                    }
                }
                // Captures cookies only if none are held yet, so the first cookie-bearing reply
                // fixes the session until the credentials change.
                AddCookieData(httpResp);

                // The caller owns the returned response stream and must read and close it.
                return new KeyValuePair<Encoding, Stream>(respEncoding, resp.GetResponseStream());
            }
            catch (WebException ex)
            {
                // ex.Response is null for failures with no HTTP reply, such as connection errors;
                // each helper below then does nothing and InfrastructureFailedException is thrown.
                var httpResp = ex.Response as HttpWebResponse;

                // May itself throw: if the error body parses as JSON with messages or field
                // errors, the structured FailedWithErrorMessagesException is thrown here, before
                // the status checks, so a 401 carrying such messages surfaces as that exception.
                var body = GetResponseBody(httpResp);

                // 401 and 403 become NotAuthenticatedException with the body text.
                HandleResponseStatusBody(httpResp, body);

                // Other 4xx statuses with a body get a FailedWithErrorMessagesException holding
                // the raw body text; other statuses, or a missing response, fall through to
                // InfrastructureFailedException wrapping the original error.
                if (httpResp != null && body != null
                    && (int)httpResp.StatusCode >= 400 && (int)httpResp.StatusCode < 500)
                {
                    ErrorResponseException(httpResp, body);
                }

                throw new InfrastructureFailedException(ex);
            }
        }

        private void AddCookieData(HttpWebResponse httpResp)
        {
            if (this._cookieData == null)
            {
                var cookieData = new CookieData(httpResp);
                // A reply without cookies leaves _cookieData null, so later requests keep using
                // Basic auth.
                if (cookieData.Values.Any())
                {
                    this._cookieData = cookieData;
                }
            }
        }

        /// <summary>
        /// Throws the raw-body exception; if building it fails, for example on an unknown charset
        /// name, it returns normally and the caller throws InfrastructureFailedException instead.
        /// </summary>
        private void ErrorResponseException(HttpWebResponse httpResp, byte[] body)
        {
            FailedWithErrorMessagesException failEx;
            try
            {
                failEx = CreateFailedWithErrorMessagesExceptionFrom(httpResp, body);
            }
            catch
            {
                failEx = null;
            }
            if (failEx != null)
            {
                throw failEx;
            }
        }

        /// <summary>
        /// Buffers the error body and returns its bytes, but first throws a
        /// FailedWithErrorMessagesException when the body's JSON has at least one message or error
        /// entry. Parse failures or empty results are swallowed; if reading the body fails, null is
        /// returned.
        /// </summary>
        private byte[] GetResponseBody(HttpWebResponse httpResp)
        {
            byte[] body = null;
            if (httpResp != null)
            {
                FailedWithErrorMessagesException failEx;
                try
                {
                    MemoryStream mstream;

                    body = GetBodyStreamContent(httpResp, out mstream);

                    // GetBodyStreamContent leaves the buffer at its end, so it is rewound before
                    // the JSON converter reads it.
                    mstream.Position = 0;
                    failEx = CreateFailedWithErrorMessagesExceptionFrom(httpResp, mstream);
                    if (!failEx.Errors.Any() && !failEx.Messages.Any())
                    {
                        failEx = null;
                    }
                }
                catch
                {
                    failEx = null;
                }
                if (failEx != null)
                {
                    throw failEx;
                }
            }
            return body;
        }

        private void HandleResponseStatusBody(HttpWebResponse httpResp, byte[] body)
        {
            if (httpResp != null)
            {
                if (httpResp.StatusCode == HttpStatusCode.Unauthorized
                    || httpResp.StatusCode == HttpStatusCode.Forbidden)
                {
                    string strBody = GetBodyContent(httpResp, body);
                    throw new NotAuthenticatedException(strBody);
                }
            }
        }

        /// <summary>
        /// No-op callback; completion is observed through AsyncWaitHandle instead.
        /// </summary>
        private void EmptyAsyncCallback(IAsyncResult result)
        {

        }

        // NOTE: CAN BLOCK //
        private WebRequest Start(Method method, Uri url, Encoding requestEncoding, 
            string requestBody, Stream streamBody = null, Options options = null)
        {
            // Builds the request: sets the verb, then authentication, then content and accept
            // headers, then writes any body. Cookies, headers and bodies are applied only when the
            // request is an HttpWebRequest.
            WebRequest req = this.GetWebRequest(url);

            switch (method)
            {
                case Method.DELETE:
                    req.Method = "DELETE";
                    break;

                case Method.GET:
                    req.Method = "GET";
                    break;

                case Method.POST:
                    req.Method = "POST";
                    break;

                case Method.PUT:
                    req.Method = "PUT";
                    break;

                default:
                    throw new ArgumentException("unmapped Method enumeration value");
            }                                   

            var httpReq = req as HttpWebRequest;
            if (httpReq != null)
                httpReq.CookieContainer = new CookieContainer();
            if (this._cookieData != null)
            {
                AddCookieToContainer(httpReq);
            }
            else
            {
                // Basic credentials are sent on every request until cookies are captured.
                req.Headers.Add("Authorization", string.Format("Basic {0}", this.FormBasicAuthHeaderValue()));
            }
            if (httpReq != null)
            {
                if (options != null && options.Headers.ContainsKey(cContentTypeHeaderKey))
                {
                    httpReq.ContentType = options.Headers[cContentTypeHeaderKey];
                }
                else
                {
                    httpReq.ContentType = cApplicationJsonContentType;
                }
                // Accept is fixed to JSON for HTTP requests; AddOptionsHeaders skips any Accept
                // option.
                httpReq.Accept = cApplicationJsonContentType;                
                AddOptionsHeaders(options, httpReq);
            }

            if (httpReq != null && requestEncoding != null && requestBody != null)
            {         
                // The string body is written only after the request stream is obtained, waiting
                // synchronously on the handle.
                IAsyncResult reqResult = httpReq.BeginGetRequestStream(this.EmptyAsyncCallback, null);
                reqResult.AsyncWaitHandle.WaitOne();
                Stream reqStreamOut = httpReq.EndGetRequestStream(reqResult);
                byte[] reqBytes = requestEncoding.GetBytes(requestBody);                
                reqStreamOut.Write(reqBytes, 0, reqBytes.Length);
                reqStreamOut.Close();
            }

            // The stream body is copied from its current position only when no string body was
            // given; ExecuteUploadAsync passes a rewound MemoryStream.
            if (httpReq != null && requestBody == null && streamBody != null)
            {
                IAsyncResult reqResult = httpReq.BeginGetRequestStream(this.EmptyAsyncCallback, null);
                reqResult.AsyncWaitHandle.WaitOne();
                Stream reqStreamOut = httpReq.EndGetRequestStream(reqResult);             
                streamBody.CopyTo(reqStreamOut);
                reqStreamOut.Close();
            }

            return req;
        }

        private void AddCookieToContainer(HttpWebRequest httpReq)
        {
            if (httpReq == null)
            {
                throw new ArgumentNullException("httpReq");
            }
            foreach (KeyValuePair<string, string> p in this._cookieData.Values)
            {
                // Each cookie is scoped to the request host with path "/" so the container sends
                // it with this request.
                httpReq.CookieContainer.Add(new Cookie(p.Key, p.Value, "/", httpReq.RequestUri.Host));
            }
        }

        private static void AddOptionsHeaders(Options options, HttpWebRequest httpReq)
        {
            if (httpReq == null)
            {
                throw new ArgumentNullException("httpReq");
            }
            if (options != null)
            {
                foreach (KeyValuePair<string, string> p in options.Headers)
                {
                    // Content-Type and Accept are set through typed properties in Start;
                    // HttpWebRequest rejects them when they are added raw to Headers.
                    if (p.Key != cContentTypeHeaderKey
                        && p.Key != "Accept")
                    {
                        httpReq.Headers.Add(p.Key, p.Value);
                    }
                }
            }
        }

        private Stream CreateUploadBodyContent(Stream stream, string mimeType, string fileName, out string boundary)
        {
            // Uses a fresh GUID per upload; the delimiter lines put a further "--" in front of it.
            boundary = string.Format("---------------------------{0}", Guid.NewGuid().ToString());
            string sbBoundary = "--" + boundary;
            Encoding en = Encoding.UTF8;
            string crlf = "\r\n";
            var mstream = new MemoryStream();
            // Writes one form part named file: delimiter line, Content-Disposition with the file
            // name, Content-Type, blank line, the raw bytes, CRLF, then the closing delimiter
            // ending in "--".
            WriteToStream(mstream, en, sbBoundary);
            WriteToStream(mstream, en, crlf);
            WriteToStream(mstream, en, string.Format("Content-Disposition: form-data; name=\"file\"; filename=\"{0}\"", fileName));
            WriteToStream(mstream, en, crlf);
            WriteToStream(mstream, en, string.Format("Content-Type: {0}", mimeType));
            WriteToStream(mstream, en, crlf);
            WriteToStream(mstream, en, crlf);
            stream.CopyTo(mstream);
            WriteToStream(mstream, en, crlf);
            WriteToStream(mstream, en, sbBoundary);
            WriteToStream(mstream, en, "--");
            WriteToStream(mstream, en, crlf);
            // Rewound so Start copies the whole body; the entire file is held in memory.
            mstream.Position = 0;
            return mstream;
        }

        private void WriteToStream(Stream stream, Encoding en, string content)
        {
            byte[] bytes = en.GetBytes(content);
            stream.Write(bytes, 0, bytes.Length);
        }

        private string FormBasicAuthHeaderValue()
        {
            // E.g. user a and password b give "a:b", whose UTF-8 bytes in base64 are "YTpi".
            string basicAuth = string.Format("{0}:{1}", this._userName, this._password);
            byte[] bytes = Encoding.UTF8.GetBytes(basicAuth);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Converts the JSON body to XML with the payload under a data element, then collects
        /// errorMessages entries and message text as messages and each child of errors as a
        /// name/value error. E.g. errorMessages ["x"] with errors {summary: "required"} gives
        /// message x and error (summary, required). An unparseable body gives an empty document
        /// whose null DocumentElement throws, and GetResponseBody catches that.
        /// </summary>
        private FailedWithErrorMessagesException CreateFailedWithErrorMessagesExceptionFrom(HttpWebResponse httpResp, Stream streamResp)
        {
            FailedWithErrorMessagesException failEx = new FailedWithErrorMessagesException();
            Encoding respEncoding = Encoding.UTF8;
            if (httpResp != null && !string.IsNullOrWhiteSpace(httpResp.CharacterSet))
            {
                respEncoding = Encoding.GetEncoding(httpResp.CharacterSet);
            }

            var xdoc = JsonStreamToXml.ConvertToXmlDocument(respEncoding, streamResp);
            foreach (var xnode in xdoc.DocumentElement.SelectNodes("data/errorMessages"))
            {
                failEx.AddMessage(((System.Xml.XmlNode)xnode).InnerText);
            }

            foreach (var xnode in xdoc.DocumentElement.SelectNodes("data/message"))
            {
                failEx.AddMessage(((System.Xml.XmlNode)xnode).InnerText);
            }
            
            foreach (var xnode in xdoc.DocumentElement.SelectNodes("data/errors/*"))
            {
                failEx.AddError(((System.Xml.XmlNode)xnode).Name, ((System.Xml.XmlNode)xnode).InnerText);
            }
            
            return failEx;
        }

        private FailedWithErrorMessagesException CreateFailedWithErrorMessagesExceptionFrom(HttpWebResponse httpResp, 
            byte[] body)
        {
            FailedWithErrorMessagesException failEx = new FailedWithErrorMessagesException();
            // Wraps the whole decoded body as a single message.
            failEx.AddMessage(GetBodyContent(httpResp, body));
            return failEx;
        }

        private string GetBodyContent(HttpWebResponse httpResp, byte[] body)
        {
            // Uses the response charset if given, else UTF-8; an unrecognised charset name makes
            // GetEncoding throw. A null body gives an empty string.
            Encoding respEncoding = Encoding.UTF8;
            if (httpResp != null && !string.IsNullOrWhiteSpace(httpResp.CharacterSet))
            {
                respEncoding = Encoding.GetEncoding(httpResp.CharacterSet);
            }
            if (body != null)
            {
                return respEncoding.GetString(body);
            }
            else
            {
                return string.Empty;
            }
        }

        // NOTE: mstream must be disposed after caller is finished
        private byte[] GetBodyStreamContent(HttpWebResponse httpResp, out MemoryStream mstream)
        {
            // Copies the whole response into memory, then reads it back into an array of exactly
            // that length; mstream is left at its end, so callers that reuse it rewind first.
            mstream = new MemoryStream();
            httpResp.GetResponseStream().CopyTo(mstream);
            mstream.Position = 0;
            byte[] body = new byte[mstream.Length];
            mstream.Read(body, 0, body.Length);

            return body;
        }
    }
}
