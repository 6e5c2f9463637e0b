/*
 * Pins down what each BaseService method does, and RemaindTimeService where it differs, for a
 * given HTTP status or an unreachable port: which RalbeVik exception it throws, when it returns
 * null, and which other exception gets out. The constructor starts an HttpListener on one free
 * loopback port, and Serve answers its requests in the background. Nothing is started on a second
 * free port, so requests to closed cannot connect.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Service;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// A listener on 127.0.0.1 answers /{status} with that status code and an empty body, and
    /// keeps the loginName it was sent in the query.
    /// </summary>
    public class BaseServiceErrorTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private readonly string closed;
        private string sentLoginName;

        public BaseServiceErrorTests()
        {
            Bootstrap.Initialize();
            root = string.Format("http://127.0.0.1:{0}/", FreePort());
            closed = string.Format("http://127.0.0.1:{0}/x", FreePort());
            listener.Prefixes.Add(root);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free loopback port, and the socket is stopped at
        /// once so the caller can use that port; BackendTests uses this too.
        /// </summary>
        internal static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>
        /// Serves one request at a time: the path without its slashes becomes the status code, so
        /// /407 gives 407, and the loginName query value is kept so the escaping in GetData can be
        /// checked.
        /// </summary>
        private async Task Serve()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                sentLoginName = context.Request.QueryString["loginName"];
                context.Response.StatusCode = int.Parse(context.Request.Url.AbsolutePath.Trim('/'));
                context.Response.Close();
            }
        }

        private BaseService<SimpleResult> Service(string url)
        {
            return new BaseService<SimpleResult>(url);
        }

        /// <summary>
        /// A shared request body with only LoginName set, which GetData sends as the loginName
        /// query value the listener records.
        /// </summary>
        private static readonly LoginModel Data = new LoginModel { LoginName = "alice" };

        [Fact]
        public void PostData()
        {
            Assert.Throws<RalbeVikInternalServerException>(() => Service(root + "500").PostData(Data));
            Assert.Throws<RalbeVikProxyServerException>(() => Service(root + "407").PostData(Data));
            Assert.Throws<RalbeVikProxyServerException>(() => new RemaindTimeService<RemaindTimeResult>(root + "407").PostData(Data));
            Assert.Null(Service(root + "404").PostData(Data));
            Assert.Throws<RalbeVikNetworkException>(() => Service(closed).PostData(Data));
        }

        [Fact]
        public void PostDataEx()
        {
            Assert.Throws<RalbeVikInternalServerException>(() => Service(root + "500").PostDataEx(Data));
            Assert.Throws<RalbeVikProxyServerException>(() => Service(root + "407").PostDataEx(Data));
            Assert.Null(Service(root + "404").PostDataEx(Data));
        }

        [Fact]
        public void GetData()
        {
            // Unlike PostData and PostDataEx, GetData returns null on a 500 instead of throwing.
            Assert.Null(Service(root + "500").GetData(Data));
            Assert.Throws<RalbeVikProxyServerException>(() => Service(root + "407").GetData(Data));
            Assert.Throws<RalbeVikNetworkException>(() => Service(closed).GetData(Data));

            // Characters that are special in a query string (&, #, = and +) must reach the
            // listener unchanged for both service classes, so GetData has to escape the value.
            var name = new LoginModel { LoginName = "Tom & Jerry #1=a+b" };
            Service(root + "404").GetData(name);
            Assert.Equal(name.LoginName, sentLoginName);
            new RemaindTimeService<RemaindTimeResult>(root + "404").GetData(name);
            Assert.Equal(name.LoginName, sentLoginName);
        }

        [Fact]
        public async Task Download()
        {
            // Download throws InvalidOperationException on a 404, while RemaindTimeService still
            // maps a 407 to the proxy exception.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Service(root + "404").Download(root + "404", null, new MemoryStream(), CancellationToken.None));
            await Assert.ThrowsAsync<RalbeVikProxyServerException>(() => new RemaindTimeService<RemaindTimeResult>(root + "407").Download(root + "407", null, new MemoryStream(), CancellationToken.None));
            // A token that is already cancelled must stop the download; ThrowsAnyAsync also
            // accepts subclasses such as TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Service(root + "200").Download(root + "200", null, new MemoryStream(), new CancellationToken(true)));
        }

        [Fact]
        public void UploadFile()
        {
            Assert.Null(Service(root + "500").UploadFile("avatar", new MemoryStream(new byte[4]), Data));
            // UploadFile returns null on a 500, and on a closed port it lets an AggregateException
            // out rather than RalbeVikNetworkException.
            Assert.Throws<AggregateException>(() => Service(closed).UploadFile("avatar", new MemoryStream(new byte[4]), Data));
        }

        public void Dispose()
        {
            // Closes the listener that Serve is waiting on.
            listener.Close();
        }
    }
}
