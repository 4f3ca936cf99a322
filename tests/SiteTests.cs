using System;
using System.Net.Http;
using Xunit;

public class SiteTests
{
    static readonly Uri Site = new Uri(Environment.GetEnvironmentVariable("SITE") ?? "http://127.0.0.1:8090/");

    static HttpClient Client(bool redirects = true) =>
        new HttpClient(new HttpClientHandler { AllowAutoRedirect = redirects }) { BaseAddress = Site, Timeout = TimeSpan.FromMinutes(5) };

    [Fact]
    public void Pages_render_with_navigation()
    {
        var home = Client().GetStringAsync("/").Result;
        Assert.Contains("href=\"home/about\"", home);
        Assert.Contains("action=\"/Items/searchResult\"", home);
    }
}
