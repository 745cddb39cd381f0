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
        await client.GetAsync("/");
        var form = new MultipartFormDataContent();
        foreach (var field in AppFactory.AdminFields())
            form.Add(new StringContent(field.Value), field.Key);
        var logo = new MemoryStream();
        new Bitmap(600, 400).Save(logo, ImageFormat.Jpeg);
        form.Add(new ByteArrayContent(logo.ToArray()), "Image", "logo.jpg");

        var response = await client.PostAsync("/Home/UpdateAdmin", form);

        Assert.Equal("EditAdmin", response.Headers.Location!.ToString());
        var admin = app.Db(c => c.Admins.Single());
        Assert.Equal("Acme Ltd", admin.CompanyName);
        using var image = Image.FromFile("wwwroot/resources/" + admin.CompanyLogo1);
        Assert.True(image.Width <= 300 && image.Height <= 100);
    }

    [Fact]
    public async Task ChosenInsurerLogoSurvivesTheStartScreen()
    {
        using var app = new AppFactory();
        var client = await app.Ready();

        await client.GetAsync("/Home/ChangeLogoTo/Member2.png");
        var intro = await client.GetAsync("/");

        Assert.Contains("/resources/member-logos/Member2.png", await intro.Content.ReadAsStringAsync());
        Assert.Equal("member-logos/Member2.png", app.Db(c => c.Admins.Single()).CompanyLogo2);
    }

    [Fact]
    public async Task LoginAcceptsTheRightPasswordOnly()
    {
        using var app = new AppFactory();
        var noAdmin = await app.Post(app.Client(), "/Home/ProcessLogin", new() { ["Password"] = "secret" });
        var client = await app.Ready();

        var right = await app.Post(client, "/Home/ProcessLogin", new() { ["Password"] = "secret" });
        var wrong = await app.Post(client, "/Home/ProcessLogin", new() { ["Password"] = "guess" });

        Assert.Contains("An error occurred while processing your request", await noAdmin.Content.ReadAsStringAsync());
        Assert.Equal("EditAdmin", right.Headers.Location!.ToString());
        Assert.Contains("action=\"/Home/ProcessLogin\"", await wrong.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task IndexShowsIntroOnlyWhenEverySettingIsFilled()
    {
        using var app = new AppFactory();
        var client = await app.Ready();

        var intro = await client.GetAsync("/");
        app.Db(c => { c.Admins.Single().SiteContactName = ""; return c.SaveChanges(); });
        var missing = await client.GetAsync("/");

        Assert.Contains("Welcome", await intro.Content.ReadAsStringAsync());
        Assert.Equal("Home/EditAdmin", missing.Headers.Location!.ToString());
    }

    [Fact]
    public async Task UpdateAdminWithoutPasswordShowsTheErrorPage()
    {
        using var app = new AppFactory();
        var client = app.Client();
        await client.GetAsync("/");
        var fields = AppFactory.AdminFields();
        fields["Password"] = "";

        var response = await app.Post(client, "/Home/UpdateAdmin", fields);

        Assert.Contains("An error occurred", await response.Content.ReadAsStringAsync());
    }
}
