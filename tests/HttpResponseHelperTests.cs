/*
 * Serves three responses from a local HttpListener on port 8766 and checks the encoding that
 * HttpResponseHelper.DetectEncoding picks: the Content-Type charset first, then a meta charset in
 * the body, else null.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using QuabeNex;
using Xunit;

public class HttpResponseHelperTests
{
    private static HttpWebResponse Fetch(HttpListener listener, string contentType, string body)
    {
        // The request starts before GetContext, so the listener on this same thread has a request
        // to accept, and Result then waits for the closed response.
        Task<WebResponse> response = WebRequest.Create("http://localhost:8766/").GetResponseAsync();
        HttpListenerContext context = listener.GetContext();
        context.Response.ContentType = contentType;
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
        context.Response.Close();
        return (HttpWebResponse)response.Result;
    }

    [Fact]
    public void DetectEncodingTriesTheHeaderThenTheMeta()
    {
        using HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:8766/");
        listener.Start();
        HttpWebResponse response = Fetch(listener, "text/html; charset=iso-8859-1", "<p>x</p>");
        Assert.Equal("iso-8859-1", HttpResponseHelper.DetectEncoding(response, out MemoryStream body).WebName);
        // With the charset in the header the body isn't read and comes back null; below, the body
        // read for the meta comes back whole.
        Assert.Null(body);
        Assert.Contains("Key: Content-Type Value 0: text/html; charset=iso-8859-1", HttpResponseHelper.NameValueCollectionAsString(response.Headers, ""));

        string page = "<html><head><meta charset=\"utf-8\"></head><body>\u00e6</body></html>";
        Assert.Equal("utf-8", HttpResponseHelper.DetectEncoding(Fetch(listener, "text/html", page), out body).WebName);
        Assert.Equal(page, new StreamReader(body).ReadToEnd());

        Assert.Null(HttpResponseHelper.DetectEncoding(Fetch(listener, "text/html", "<p>x</p>"), out body));
    }
}
