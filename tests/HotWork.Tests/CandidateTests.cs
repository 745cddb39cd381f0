/*
 * Drives the candidate journey through AppFactory: registration, the webcam photo, the drawing of
 * quiz questions, storing ticks, scoring, retries and the certificate page. Candidate first sets
 * up the site with AdminFields, so each quiz has 10 questions and a pass mark of 7. SitQuiz writes
 * the selections straight into the database, then opens the score page.
 */
using System.Drawing;
using Microsoft.EntityFrameworkCore;
using System.Drawing.Imaging;

namespace HotWork.Tests;

public class CandidateTests
{
    /// <summary>
    /// The report path is absolute, unlike the relative photo paths, so it is not inside the
    /// per-test working folder.
    /// </summary>
    const string Report = @"\HotWork\UserFiles\hotworkreport.csv";

    [Fact]
    public async Task NewCandidateSavesTheRowAndRejectsAnEmptyFirstName()
    {
        using var app = new AppFactory();
        var client = await app.Candidate();

        // A post with no first name is expected to give the error page and to add no second row.
        var missing = await app.Post(client, "/Home/NewCandidate", new() { ["LastName"] = "X", ["Company"] = "Y", ["Email"] = "e", ["UserName"] = "1" });

        Assert.Equal("Welder", app.Db(c => c.Candidates.Single()).LastName);
        Assert.Contains("An error occurred", await missing.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task PhotoRelayCropsTheWebcamFrameIntoUserPhotos()
    {
        using var app = new AppFactory();
        var client = await app.Candidate();
        var frame = new MemoryStream();
        // The webcam frame is 640 by 480; the stored photo is expected to be cropped to 200 by
        // 300.
        new Bitmap(640, 480).Save(frame, ImageFormat.Jpeg);

        await app.Post(client, "/Home/PhotoRelay", new() { ["p1"] = "data:image/jpeg;base64," + Convert.ToBase64String(frame.ToArray()) });

        using var photo = Image.FromFile("wwwroot/userphoto/" + app.Db(c => c.Candidates.Single()).PhotoUri);
        Assert.Equal(new Size(200, 300), photo.Size);
    }

    [Fact]
    public async Task QuizDrawsTheMandatoryQuestionsAndUpdateQuizStoresTicks()
    {
        using var app = new AppFactory();
        var client = await app.Candidate();

        await client.GetAsync("/Home/Quiz");
        // CreateQuiz numbers the details from 1, so Sequence 1 is the first question shown.
        var detail = app.Db(c => c.QuizSessionDetails.Include(d => d.QuizSessionDetailAnswers).Single(d => d.Sequence == 1));
        var tick = detail.QuizSessionDetailAnswers.First().QuizSessionDetailAnswerId;
        // Only the first helper item is posted, with field names that follow AnswerHelperItem,
        // identified by its saved row id.
        await app.Post(client, "/Home/UpdateQuiz", new()
        {
            ["QuizSessionDetailId"] = detail.QuizSessionDetailId.ToString(),
            ["AnswerHelperItems[0].QuizSessionDetailAnswerId"] = tick.ToString(),
            ["AnswerHelperItems[0].IsSelected"] = "true",
        });

        var questions = app.Db(c => c.QuizSessionDetails.Select(d => d.QuestionId).ToList());
        // The count of 10 comes from NumberOfQuestions in AdminFields, and every mandatory
        // question has to be drawn.
        Assert.Equal(10, questions.Count);
        Assert.Subset(questions.ToHashSet(), app.Db(c => c.Questions.Where(q => q.IsMandatory == true).Select(q => q.QuestionId).ToHashSet()));
        Assert.True(app.Db(c => c.QuizSessionDetailAnswers.Single(a => a.QuizSessionDetailAnswerId == tick)).IsSelected);
    }

    [Fact]
    public async Task ScoreReportsAndCertifiesOnlyAPass()
    {
        using var app = new AppFactory();
        var client = await app.Candidate();

        // With nothing ticked the candidate fails, and no report file is written.
        var fail = await app.SitQuiz(client, right: false);
        Assert.Contains("You did not pass", await fail.Content.ReadAsStringAsync());
        Assert.False(File.Exists(Report));

        // A second quiz on the same client; ticking every correct answer gives 10 of 10, above the
        // pass mark of 7.
        var pass = await app.SitQuiz(client, right: true);
        Assert.Contains("You scored 10 of 10", await pass.Content.ReadAsStringAsync());
        var report = File.ReadAllLines(Report);
        Assert.StartsWith("CandidateId,FirstName,LastName", report[0]);
        // The candidate id is 1 because each factory starts on an empty database.
        Assert.StartsWith("1,\"Jo\",\"Welder\",", report[1]);
        Assert.True(File.Exists(@"\HotWork\UserFiles\certificate_1.jpg"));
        Assert.True(File.Exists("wwwroot/userphoto/certificate_1.jpg"));
    }

    [Fact]
    public async Task TryAgainCountsTheAttemptAndStartsANewQuiz()
    {
        using var app = new AppFactory();
        var client = await app.Candidate();
        await app.SitQuiz(client, right: false);

        var again = await client.GetAsync("/Home/TryAgain");
        await app.SitQuiz(client, right: true);

        Assert.Equal("Quiz", again.Headers.Location!.ToString());
        Assert.Equal(2, app.Db(c => c.QuizSessionHeaders.Count(h => h.CandidateId == 1)));
        // After one failed attempt and a retry, the sixth field of the candidate's report row is
        // expected to read 2.
        Assert.Equal("2", File.ReadAllLines(Report)[1].Split(',')[5]);
    }

    [Fact]
    public async Task CertShowsTheCertificate()
    {
        using var app = new AppFactory();
        var client = await app.Candidate();
        await app.SitQuiz(client, right: true);

        var page = await (await client.GetAsync("/Home/Cert")).Content.ReadAsStringAsync();

        Assert.Contains("certificate for Jo Welder", page);
        Assert.Contains("/userphoto/certificate_1.jpg", page);
    }
}
