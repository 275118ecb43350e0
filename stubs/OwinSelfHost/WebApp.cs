// Stands in for Microsoft.Owin.Hosting.WebApp (packages Microsoft.Owin.Hosting and Microsoft.Owin.Host.HttpListener):
// runs TStartup.Configuration, then hands each request taken by a System.Net.HttpListener to Web API's own HttpServer.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var builder = new AppBuilder();
            var startup = Activator.CreateInstance(typeof(TStartup), true);
            typeof(TStartup).GetMethod("Configuration").Invoke(startup, new object[] { builder });
            if (builder.Configuration == null)
                throw new InvalidOperationException("Startup did not call UseWebApi.");
            return new Host(url, new HttpServer(builder.Configuration));
        }

        class Host : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            readonly HttpMessageInvoker invoker;

            public Host(string url, HttpServer server)
            {
                invoker = new HttpMessageInvoker(server);
                listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
                listener.Start();
                Task.Run(Listen);
            }

            async Task Listen()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; } // stopped
                    _ = Task.Run(() => Serve(context));
                }
            }

            async Task Serve(HttpListenerContext context)
            {
                var response = context.Response;
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                    if (context.Request.HasEntityBody)
                        request.Content = new StreamContent(context.Request.InputStream);
                    foreach (string name in context.Request.Headers)
                    {
                        var values = context.Request.Headers.GetValues(name);
                        if (!request.Headers.TryAddWithoutValidation(name, values))
                            request.Content?.Headers.TryAddWithoutValidation(name, values);
                    }

                    using (var answer = await invoker.SendAsync(request, CancellationToken.None))
                    {
                        response.StatusCode = (int)answer.StatusCode;
                        var body = answer.Content == null ? new byte[0] : await answer.Content.ReadAsByteArrayAsync();
                        var headers = answer.Content == null ? answer.Headers : answer.Headers.Concat(answer.Content.Headers);
                        foreach (var header in headers)
                        {
                            if (header.Key == "Content-Length" || header.Key == "Transfer-Encoding") continue;
                            response.AddHeader(header.Key, string.Join(", ", header.Value));
                        }
                        response.ContentLength64 = body.Length;
                        await response.OutputStream.WriteAsync(body, 0, body.Length);
                    }
                }
                catch (Exception e)
                {
                    response.StatusCode = 500;
                    var body = System.Text.Encoding.UTF8.GetBytes(e.Message);
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                finally
                {
                    response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
                invoker.Dispose();
            }
        }
    }
}
