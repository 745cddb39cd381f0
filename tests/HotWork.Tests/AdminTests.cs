/*
 * Runs the admin endpoints in-process through AppFactory with redirects turned off, so each test
 * reads the Location header and then checks the saved Admins row through Db. Every test builds its
 * own AppFactory and so starts on a new database and working folder. The tests cover saving
 * settings with an uploaded logo, the password gate on the settings and exit pages, keeping a
 * chosen insurer logo, and the index's dependence on filled settings.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace HotWork.Tests;

public class AdminTests
{
    [Fact]
    public async Task UpdateAdminSavesSettingsAndRescalesUploadedLogo()
    {
        using var app = new AppFactory();
        var client = app.Client();
        // The first index request creates the default admin row, as the start test shows, which
        // the update then overwrites.
        await client.GetAsync("/");
        var form = new MultipartFormDataContent();
        foreach (var field in AppFactory.AdminFields())
            form.Add(new StringContent(field.Value), field.Key);
        var logo = new MemoryStream();
        // The upload is 900 by 2; the expected 300 by 1 is a third of the width, with two thirds
        // of a pixel of height ending up as 1.
        new Bitmap(900, 2).Save(logo, ImageFormat.Jpeg);
        form.Add(new ByteArrayContent(logo.ToArray()), "Image", "logo.jpg");

        var response = await client.PostAsync("/Home/UpdateAdmin", form);

        // The expected redirect is the bare action name, with no controller prefix.
        Assert.Equal("EditAdmin", response.Headers.Location!.ToString());
        var admin = app.Db(c => c.Admins.Single());
        Assert.Equal("Acme Ltd", admin.CompanyName);
        // The stored logo name is read relative to the current directory, which AppFactory set to
        // the test's working folder.
        using var image = Image.FromFile("wwwroot/resources/" + admin.CompanyLogo1);
        Assert.Equal(new Size(300, 1), image.Size);
    }

    [Fact]
    public async Task ChosenInsurerLogoSurvivesTheStartScreen()
    {
        using var app = new AppFactory();
        var client = await app.Ready();
        await app.Post(client, "/Home/ProcessLogin", new() { ["Password"] = "secret" });

        // This client logged in on the line above, and the logo file name is passed as a path
        // segment.
        await client.GetAsync("/Home/ChangeLogoTo/Member2.png");
        // The index is loaded again to check that it keeps the chosen logo.
        var intro = await client.GetAsync("/");

        Assert.Contains("/resources/member-logos/Member2.png", await intro.Content.ReadAsStringAsync());
        // The setting is stored without the "/resources/" prefix that the page shows.
        Assert.Equal("member-logos/Member2.png", app.Db(c => c.Admins.Single()).CompanyLogo2);
    }

    [Fact]
    public async Task SettingsAndExitNeedTheRightPassword()
    {
        using var app = new AppFactory();
        // A fresh client logs in before any index visit has created the admin row, so an error
        // page is expected.
        var noAdmin = await app.Post(app.Client(), "/Home/ProcessLogin", new() { ["Password"] = "secret" });
        var client = await app.Ready();
        var fields = AppFactory.AdminFields();
        fields["Password"] = "taken";

        var edit = await client.GetAsync("/Home/EditAdmin");
        var update = await app.Post(client, "/Home/UpdateAdmin", fields);
        var exit = await client.GetAsync("/Home/ExitWebServerProcess");
        // A wrong password is expected to show the login form again and leave the client signed
        // out.
        var wrong = await app.Post(client, "/Home/ProcessLogin", new() { ["Password"] = "guess" });
        var stillOut = await client.GetAsync("/Home/EditAdmin");
        var right = await app.Post(client, "/Home/ProcessLogin", new() { ["Password"] = "secret" });
        var signedIn = await client.GetAsync("/Home/EditAdmin");

        Assert.Contains("An error occurred while processing your request", await noAdmin.Content.ReadAsStringAsync());
        Assert.Equal("/Home/Login", edit.Headers.Location!.ToString());
        Assert.Equal("/Home/Login", update.Headers.Location!.ToString());
        Assert.Equal("/Home/Login", exit.Headers.Location!.ToString());
        Assert.Equal("secret", app.Db(c => c.Admins.Single()).Password);
        Assert.Contains("action=\"/Home/ProcessLogin\"", await wrong.Content.ReadAsStringAsync());
        Assert.Equal("/Home/Login", stillOut.Headers.Location!.ToString());
        Assert.Equal("EditAdmin", right.Headers.Location!.ToString());
        Assert.Contains("Acme Ltd", await signedIn.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task IndexShowsIntroOnlyWhenEverySettingIsFilledAndClearsTheCandidate()
    {
        using var app = new AppFactory();
        var client = await app.Candidate();

        var intro = await client.GetAsync("/");
        Assert.Empty(app.Db(c => c.Candidates.ToList()));
        // Blanking one setting directly in the database is enough to send the index back to
        // settings.
        app.Db(c => { c.Admins.Single().SiteContactName = ""; return c.SaveChanges(); });
        var missing = await client.GetAsync("/");

        Assert.Contains("Welcome", await intro.Content.ReadAsStringAsync());
        // This redirect has the controller prefix but no leading slash.
        Assert.Equal("Home/EditAdmin", missing.Headers.Location!.ToString());
    }

    [Fact]
    public async Task UpdateAdminWithoutPasswordShowsTheErrorPage()
    {
        using var app = new AppFactory();
        var client = app.Client();
        await client.GetAsync("/");
        var fields = AppFactory.AdminFields();
        // A blank password makes the update show the error page instead of redirecting.
        fields["Password"] = "";

        var response = await app.Post(client, "/Home/UpdateAdmin", fields);

        Assert.Contains("An error occurred", await response.Content.ReadAsStringAsync());
    }
}
