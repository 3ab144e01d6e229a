/*
 * Tests two lower layers of the client library without a seeded server: the JSON-to-XML conversion
 * used to read responses, and how Client.ExecuteAsync turns HTTP status codes into exceptions and
 * carries session cookies. The HTTP tests start an HttpListener on a random loopback port and,
 * from a thread-pool work item, answer exactly the requests the test sends. The listener is
 * stopped in finally whether or not the assertions pass.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using dotNETApiForJiraLib.Atlassian;
using Xunit;

namespace VstoJira.Tests.JiraClient
{
    public class TransportTests
    {
        /// <summary>
        /// Feeds the JSON as a UTF-8 stream, as a response body would arrive, and wraps the
        /// resulting document for XPath queries.
        /// </summary>
        private static XmlRead Convert(string json)
        {
            var doc = JsonStreamToXml.ConvertToXmlDocument(Encoding.UTF8, new MemoryStream(Encoding.UTF8.GetBytes(json)));
            return new XmlRead(doc);
        }

        private class XmlRead
        {
            private readonly System.Xml.XmlDocument _doc;
            public XmlRead(System.Xml.XmlDocument doc) { _doc = doc; }
            /// <summary>
            /// Count is 0 when the document has no root element, rather than throwing.
            /// </summary>
            public int Count(string xpath) => _doc.DocumentElement?.SelectNodes(xpath).Count ?? 0;
            public string Text(string xpath) => _doc.DocumentElement.SelectSingleNode(xpath)?.InnerText;
        }

        [Fact]
        public void JsonIsReadAsXmlBelowData()
        {
            // The top-level JSON sits under a data element, and each array element becomes a
            // repeated element with the array's name, so issues[2] is the second issue because
            // XPath counts from 1.
            var x = Convert("{\"issues\":[{\"key\":\"A-1\"},{\"key\":\"A-2\"}],\"total\":2,\"avatarUrls\":{\"48x48\":\"u\"},\"empty\":[]}");
            Assert.Equal(2, x.Count("data/issues"));
            Assert.Equal("A-2", x.Text("data/issues[2]/key"));
            // A name that is not valid in XML, such as 48x48 starting with a digit, gets
            // InvalidNamePrefix put in front.
            Assert.Equal("u", x.Text("data/avatarUrls/" + JsonStreamToXml.InvalidNamePrefix + "48x48"));
            // An empty array yields no element at all.
            Assert.Equal(0, x.Count("data/empty"));
            Assert.Equal(2, Convert("[{\"id\":\"1\"},{\"id\":\"2\"}]").Count("data"));
            // Empty input still yields one data element, while text that is not JSON yields none.
            Assert.Equal(1, Convert("").Count("data"));
            Assert.Equal(0, Convert("not json").Count("data"));
        }

        [Theory]
        [InlineData(400, "{\"errorMessages\":[\"bad jql\"],\"errors\":{\"summary\":\"required\"}}", typeof(FailedWithErrorMessagesException), "bad jql\r\n\"summary\" : required")]
        [InlineData(401, "", typeof(NotAuthenticatedException), null)]
        [InlineData(404, "plain text", typeof(FailedWithErrorMessagesException), "plain text")]
        [InlineData(500, "oops", typeof(InfrastructureFailedException), null)]
        public void ErrorResponsesMapToTheirException(int status, string body, Type expected, string message)
        {
            var listener = new HttpListener();
            // Picks a port from 20000 to 59999; if that port is already in use, Start throws.
            int port = new Random().Next(20000, 60000);
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The answering side runs on a pool thread because GetContext blocks until the
            // client's request arrives.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var ctx = listener.GetContext();
                ctx.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            });
            try
            {
                var client = new Client { UserName = "u", Password = "p" };
                var ex = Assert.ThrowsAny<AggregateException>(() => client.ExecuteAsync(Client.Method.GET, new Uri($"http://127.0.0.1:{port}/rest/api/2/x")).Wait());
                // The mapped exception is the aggregate's direct InnerException, not nested any
                // deeper.
                Assert.IsType(expected, ex.InnerException);
                if (message != null)
                {
                    // The expected text is written with CRLF and converted to the platform newline
                    // before the comparison.
                    Assert.Equal(message.Replace("\r\n", Environment.NewLine), ex.InnerException.Message);
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    
        [Fact]
        public void SessionCookieOfAnAnswerGoesWithTheNextRequest()
        {
            var listener = new HttpListener();
            int port = new Random().Next(20000, 60000);
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            string cookie = null;
            // The first answer sets JSESSIONID, and the Cookie header of the second request is
            // captured for the assertion.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var first = listener.GetContext();
                first.Response.Headers.Add("Set-Cookie", "JSESSIONID=abc; Path=/");
                first.Response.Close();
                var second = listener.GetContext();
                cookie = second.Request.Headers["Cookie"];
                second.Response.Close();
            });
            try
            {
                var client = new Client { UserName = "u", Password = "p" };
                var url = new Uri($"http://127.0.0.1:{port}/rest/api/2/myself");
                client.ExecuteAsync(Client.Method.GET, url).Wait();
                // Both requests go through the same client, so the cookie stored from the first
                // answer has to go with the second.
                client.ExecuteAsync(Client.Method.GET, url).Wait();
                // cookie is assigned on the pool thread before the second response is closed, so
                // it is set by the time the second Wait returns.
                Assert.Equal("JSESSIONID=abc", cookie);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
