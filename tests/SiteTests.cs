/*
 * End-to-end xUnit tests that talk to an already running copy of the site at the SITE address. The
 * helpers build clients that keep their own cookies and do not follow redirects, so a test can
 * read where a response sends the browser. SignedIn and Admin return such clients after a sign-in,
 * and PostAd creates an ad through the real forms. The tests share one database and look only for
 * their own fresh names, so they can run in any order alongside older data.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Each test drives the running site over HTTP, as a browser would, with names unique to the run.
public class SiteTests
{
    /// <summary>
    /// Falls back to a local port when SITE is unset.
    /// </summary>
    static readonly Uri Site = new Uri(Environment.GetEnvironmentVariable("SITE") ?? "http://127.0.0.1:8090/");
    /// <summary>
    /// Sixteen random bytes per run, used as every ad's photo so tests can compare the bytes
    /// RetrieveImage returns.
    /// </summary>
    static readonly byte[] Photo = Guid.NewGuid().ToByteArray();

    /// <summary>
    /// The first 10 hex digits of a new GUID, used as a user name, company, city or subject.
    /// </summary>
    static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 10);

    /// <summary>
    /// Redirects are not followed, so Location stays readable. A fresh CookieContainer per client
    /// makes each client a separate browser session.
    /// </summary>
    static HttpClient Client() => new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
        { BaseAddress = Site, Timeout = TimeSpan.FromMinutes(5) };

    /// <summary>
    /// kv alternates field names and values: for example "Name","Ann","Email","a@x" gives two
    /// fields. An odd count throws IndexOutOfRangeException.
    /// </summary>
    static Task<HttpResponseMessage> Post(HttpClient c, string url, params string[] kv)
    {
        var form = new List<KeyValuePair<string, string>>();
        for (int i = 0; i < kv.Length; i += 2) form.Add(new KeyValuePair<string, string>(kv[i], kv[i + 1]));
        return c.PostAsync(url, new FormUrlEncodedContent(form));
    }

    static MultipartFormDataContent Multipart(byte[] photo, string fileName, params string[] kv)
    {
        var form = new MultipartFormDataContent();
        for (int i = 0; i < kv.Length; i += 2) form.Add(new StringContent(kv[i + 1]), kv[i]);
        // The file part is always named ImageData, with the given file name.
        form.Add(new ByteArrayContent(photo), "ImageData", fileName);
        return form;
    }

    /// <summary>
    /// Resolves a relative or absolute Location header against Site and keeps only the path and
    /// query, so "/account/timeline" compares equal in both forms.
    /// </summary>
    static string Location(HttpResponseMessage r) => new Uri(Site, r.Headers.Location).PathAndQuery;

    static async Task<HttpClient> SignedIn(string name)
    {
        var c = Client();
        // The sign-up response is not checked here; the verify redirect below proves the account
        // works.
        await Post(c, "/account/insert", "Name", name, "Email", name + "@x.example", "Password", "pw");
        Assert.Equal("/account/timeline", Location(await Post(c, "/account/verify", "Email", name + "@x.example", "Password", "pw")));
        return c;
    }

    static async Task<HttpClient> Admin()
    {
        var c = Client();
        // Signs in as the seeded admin, so the password sent must match the adminPassword setting
        // the site was started with.
        Assert.Equal("/admin/dashboard", Location(await Post(c, "/account/verify", "Email", "admin@classifieds.example", "Password", "admin")));
        return c;
    }

    // Posts an ad through the postAd form and returns its Id, read off the timeline.
    static async Task<string> PostAd(HttpClient c, string company, string category = "mobile", string city = "Paris")
    {
        // The form carries the signed-in user's id in a hidden uid field, which the save request
        // sends back.
        var uid = Regex.Match(await c.GetStringAsync("/account/postAd"), "name=\"uid\" value=\"(\\d+)\"").Groups[1].Value;
        var form = Multipart(Photo, "photo.jpg", "uid", uid, "company", company, "details", "used", "phone", "555", "address", "1 Main", "city", city, "price", "10", "category", category);
        Assert.Equal("/account/timeline", Location(await c.PostAsync("/account/saveTimeLineData", form)));
        // Finds the image link just before this company's name. Groups[1].Value is empty when
        // nothing matches, so callers can assert on it.
        return Regex.Match(await c.GetStringAsync("/account/timeline"), "RetrieveImage/(\\d+)\" width=\"200\" />\\s*<p>" + company).Groups[1].Value;
    }

    [Fact]
    public async Task Pages_render_with_navigation()
    {
        var c = Client();
        Assert.Contains("action=\"/Items/searchResult\"", await c.GetStringAsync("/"));
        Assert.Contains("href=\"contact\"", await c.GetStringAsync("/home/about"));
        Assert.Contains("action=\"/home/saveMessage\"", await c.GetStringAsync("/home/contact"));
    }

    [Fact]
    public async Task Contact_message_is_stored_and_listed_for_the_admin()
    {
        var subject = Unique();
        // A saved message redirects home and appears on the dashboard as the subject, a dash, then
        // the message.
        Assert.Equal("/", Location(await Post(Client(), "/home/saveMessage", "Name", "Ann", "Email", "ann@x.example", "Subject", subject, "Msg", "Hello")));
        Assert.Contains(subject + " - Hello", await (await Admin()).GetStringAsync("/admin/dashboard"));
    }

    [Fact]
    public async Task Sign_up_with_name_check()
    {
        var name = Unique();
        var c = Client();
        // checkName answers with JSON: an empty string for a free name and the name itself once it
        // is taken.
        Assert.Equal("\"\"", await c.GetStringAsync("/account/checkName?name=" + name));
        Assert.Equal("/account/signin", Location(await Post(c, "/account/insert", "Name", name, "Email", name + "@x.example", "Password", "pw")));
        Assert.Equal("\"" + name + "\"", await c.GetStringAsync("/account/checkName?name=" + name));
    }

    [Fact]
    public async Task Sign_in_sets_cookies_and_a_wrong_password_goes_back()
    {
        var name = Unique();
        var c = await SignedIn(name);
        Assert.Contains(name + "@x.example", await c.GetStringAsync("/account/timeline"));
        // A wrong password and an anonymous request for the timeline both redirect to signin.
        Assert.Equal("/account/signin", Location(await Post(Client(), "/account/verify", "Email", name + "@x.example", "Password", "wrong")));
        Assert.Equal("/account/signin", Location(await Client().GetAsync("/account/timeline")));
    }

    [Fact]
    public async Task Timeline_shows_only_the_users_own_ads()
    {
        string mine = Unique(), theirs = Unique();
        var c = await SignedIn(mine);
        await PostAd(c, mine);
        await PostAd(await SignedIn(theirs), theirs);
        var timeline = await c.GetStringAsync("/account/timeline");
        Assert.Contains(mine, timeline);
        // The other user's ad must not appear in this timeline even though both ads exist.
        Assert.DoesNotContain(theirs, timeline);
    }

    [Fact]
    public async Task Post_an_ad_needs_sign_in()
    {
        Assert.Equal("/account/signin", Location(await Client().GetAsync("/account/postAd")));
        var name = Unique();
        Assert.NotEmpty(await PostAd(await SignedIn(name), name));
    }

    [Fact]
    public async Task Ad_photo_is_returned()
    {
        var name = Unique();
        var c = await SignedIn(name);
        Assert.Equal(Photo, await c.GetByteArrayAsync("/account/RetrieveImage/" + await PostAd(c, name)));
    }

    [Fact]
    public async Task Edit_saves_changed_fields_and_keeps_empty_ones()
    {
        var name = Unique();
        var c = await SignedIn(name);
        var id = await PostAd(c, name);
        Assert.Contains("value=\"555\"", await (await Post(c, "/account/updatePost", "Id", id)).Content.ReadAsStringAsync());
        // The empty photo and empty text fields must leave the stored values alone; only details
        // changes.
        var form = Multipart(new byte[0], "empty.jpg", "Id", id, "company", "", "details", "like new", "phone", "", "address", "", "city", "", "price", "");
        Assert.Equal("/account/timeline", Location(await c.PostAsync("/account/saveUpdatedData", form)));
        // Each timeline entry reads company, category, city: details (price, phone, address).
        Assert.Contains(name + ", mobile, Paris: like new (10, 555, 1 Main)", await c.GetStringAsync("/account/timeline"));
        Assert.Equal(Photo, await c.GetByteArrayAsync("/account/RetrieveImage/" + id));
    }

    [Fact]
    public async Task Delete_own_ad()
    {
        var name = Unique();
        var c = await SignedIn(name);
        var id = await PostAd(c, name);
        // An anonymous delete request must leave the ad in place, as the next assertion checks.
        await Client().GetAsync("/account/deletePost/" + id);
        Assert.Contains(name + ", mobile", await c.GetStringAsync("/account/timeline"));
        Assert.Equal("/account/timeline", Location(await c.GetAsync("/account/deletePost/" + id)));
        // Strips the email so that the name could only remain through the ad.
        Assert.DoesNotContain(name, (await c.GetStringAsync("/account/timeline")).Replace(name + "@", ""));
    }

    [Fact]
    public async Task Browse_by_category()
    {
        string book = Unique(), bike = Unique();
        var c = await SignedIn(book);
        await PostAd(c, book, "books");
        await PostAd(c, bike, "bikes");
        // A category path redirects to loadedItems with the category in the query string.
        Assert.Equal("/Items/loadedItems?category=books", Location(await c.GetAsync("/Items/books")));
        var page = await c.GetStringAsync("/Items/loadedItems?category=books");
        Assert.Contains(book, page);
        Assert.DoesNotContain(bike, page);
    }

    [Fact]
    public async Task Search_by_name_and_city()
    {
        string name = Unique(), city = Unique();
        var c = await SignedIn(name);
        await PostAd(c, name, "Other", city);
        Assert.Contains(name, await c.GetStringAsync($"/Items/loadedItems1?ItemName={name}&city={city}"));
        Assert.Contains(name, await c.GetStringAsync("/Items/loadedItems1?city=" + city));
        // loadedItems1 answers with JSON, so no match gives an empty array.
        Assert.Equal("[]", await c.GetStringAsync($"/Items/loadedItems1?ItemName={name}&city=Elsewhere"));
        Assert.Equal($"/Items/loadedItems1?ItemName={name}&city={city}", Location(await Post(c, "/Items/searchResult", "ItemName", name, "city", city)));
    }

    [Fact]
    public async Task Dashboard_is_for_the_admin_only()
    {
        var name = Unique();
        var c = await SignedIn(name);
        // Non-admins are sent to signup. Only the shape of the counts line is checked, because
        // other runs share the database.
        Assert.Equal("/account/signup", Location(await c.GetAsync("/admin/dashboard")));
        var page = await (await Admin()).GetStringAsync("/admin/dashboard");
        Assert.Matches("\\d+ users, \\d+ ads, \\d+ messages", page);
        Assert.Contains(name + "@x.example", page);
    }

    [Fact]
    public async Task Admin_deletes_an_ad_and_a_user()
    {
        string name = Unique(), ad = Unique();
        var id = await PostAd(await SignedIn(name), ad);
        Assert.Equal("/account/signup", Location(await Client().GetAsync("/admin/deletePost/" + id)));
        var admin = await Admin();
        Assert.Contains(ad, await admin.GetStringAsync("/admin/dashboard"));
        Assert.Equal("/admin/dashboard", Location(await admin.GetAsync("/admin/deletePost/" + id)));
        // The user id is read from the delete link that follows the user's email on the dashboard.
        var userId = Regex.Match(await admin.GetStringAsync("/admin/dashboard"), name + "@x.example <a href=\"/admin/deleteUser/(\\d+)").Groups[1].Value;
        await admin.GetAsync("/admin/deleteUser/" + userId);
        var page = await admin.GetStringAsync("/admin/dashboard");
        Assert.DoesNotContain(ad, page);
        Assert.DoesNotContain(name, page);
    }
}
