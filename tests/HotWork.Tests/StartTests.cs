/*
 * Checks a fresh start: at least 20 questions with QuizId 0, and a first index visit that creates
 * a default admin and redirects to settings.
 */
namespace HotWork.Tests;

public class StartTests
{
    [Fact]
    public async Task FreshStartHasQuestionsAndIndexCreatesDefaultAdmin()
    {
        using var app = new AppFactory();
        var response = await app.Client().GetAsync("/");

        Assert.True(app.Db(c => c.Questions.Count(q => q.QuizId == 0)) >= 20);
        Assert.Equal("password1", app.Db(c => c.Admins.Single()).Password);
        Assert.Equal("Home/EditAdmin", response.Headers.Location!.ToString());
    }
}
