using Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HotWork.Tests;

/// <summary>
/// Runs the real Program, Startup and controller in a fresh working folder that holds a copy of
/// HotWork/src's content, so every factory starts on a new database.
/// </summary>
public class AppFactory : WebApplicationFactory<Program>
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "hotwork-tests", Guid.NewGuid().ToString());

    public AppFactory()
    {
        var source = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(source, "HotWork", "src")))
            source = Path.GetDirectoryName(source)!;
        source = Path.Combine(source, "HotWork", "src");
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var relative = Path.GetRelativePath(source, file);
            if (relative.StartsWith("bin") || relative.StartsWith("obj") || relative.StartsWith('\\')) continue;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, relative))!);
            File.Copy(file, Path.Combine(Folder, relative));
        }
        Directory.CreateDirectory(Path.Combine(Folder, "wwwroot", "userphoto"));
        // The database path is relative, so pooled connections of an earlier folder must go.
        SqliteConnection.ClearAllPools();
        Directory.SetCurrentDirectory(Folder);
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseContentRoot(Folder);

    public HttpClient Client() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    public Task<HttpResponseMessage> Post(HttpClient client, string url, Dictionary<string, string> fields)
        => client.PostAsync(url, new FormUrlEncodedContent(fields));

    public static Dictionary<string, string> AdminFields() => new()
    {
        ["Id"] = "1", ["Password"] = "secret", ["CompanyName"] = "Acme Ltd", ["Address3"] = "North Site",
        ["SiteContactName"] = "Sam Site", ["EmergencyTelephoneNumber"] = "0100 999", ["TestLifeSpanMonths"] = "12",
        ["PassMark"] = "7", ["NumberOfQuestions"] = "10", ["CompanyLogo1"] = "LOGO1.JPG",
    };

    /// <summary>Sets the site up as an admin would, then opens the intro screen.</summary>
    public async Task<HttpClient> Ready()
    {
        var client = Client();
        await client.GetAsync("/");
        await Post(client, "/Home/UpdateAdmin", AdminFields());
        await client.GetAsync("/");
        return client;
    }

    /// <summary>Registers a candidate on a set-up site.</summary>
    public async Task<HttpClient> Candidate()
    {
        var client = await Ready();
        await Post(client, "/Home/NewCandidate", new()
        {
            ["CandidateId"] = "0", ["FirstName"] = "Jo", ["LastName"] = "Welder", ["Company"] = "Sparks Ltd",
            ["Email"] = "jo@example.com", ["UserName"] = "07000 000000", ["UsesA"] = "false",
        });
        return client;
    }

    /// <summary>Starts a quiz, ticks every right answer (or none), and opens the score.</summary>
    public async Task<HttpResponseMessage> SitQuiz(HttpClient client, bool right)
    {
        await client.GetAsync("/Home/Quiz");
        Db(c =>
        {
            foreach (var answer in c.QuizSessionDetailAnswers)
                answer.IsSelected = right && c.Answers.Single(a => a.AnswerId == answer.AnswerId).IsCorrect;
            return c.SaveChanges();
        });
        return await client.GetAsync("/Home/Score");
    }

    public T Db<T>(Func<HWDataContext, T> query)
    {
        using var scope = Services.CreateScope();
        return query(scope.ServiceProvider.GetRequiredService<HWDataContext>());
    }
}
