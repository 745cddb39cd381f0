/*
 * MVC controller for a single-site quiz kiosk. It keeps one settings row, registers a candidate
 * and their photo, runs a quiz session, scores it, and on a pass appends a CSV report line and
 * renders a certificate image. Progress lives in the static DataService properties rather than
 * per-user state: the current candidate, the quiz header, the question number, the settings copied
 * from the admin row and a CurrentState label, so every request in the process sees the same
 * values. The usual order is Index (which wipes prior data), Candidate/NewCandidate,
 * Photo/PhotoRelay, Quiz with no Id (which creates the session), Quiz(Id) and UpdateQuiz per
 * question, Score, and TryAgain to repeat. Admin-only actions check the session key "Admin", set
 * by ProcessLogin or by Index during setup.
 */
using Data;
using Hotwork;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;
using HotWork.Models;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.IO;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace HotWork.Controllers;

public class HomeController : Controller
{
    private readonly ILogger<HomeController> _logger;
    private readonly HWDataContext _context;

    /// <summary>
    /// Built from the same context in the constructor; no action in this controller reads it.
    /// </summary>
    private readonly Data.AppState.AppState _appState;
    private readonly IConfiguration Configuration;

    /// <summary>
    /// Template for uploaded company logos: UpdateAdmin replaces the text LOGO1 with a generated
    /// name, so uploads go beside this file in the resources folder.
    /// </summary>
    private string LogoFilePath = "./wwwroot/resources/LOGO1.JPG";


    /// <summary>
    /// Relative to the process's current directory, so the server must be started from the folder
    /// that contains wwwroot for logos, the certificate template and the blank photo to be found.
    /// </summary>
    private string ResourcesFilePath = "./wwwroot/resources/";
    /// <summary>
    /// Holds cropped candidate photos and copies of certificates; Index deletes every file here on
    /// each visit.
    /// </summary>
    private string UserPhotoFilePath = "./wwwroot/userphoto/";

    /// <summary>
    /// The context is scoped per request by the host, while DataService is shared, so values copied
    /// from the database into DataService outlive this instance.
    /// </summary>
    public HomeController(ILogger<HomeController> logger,
     HWDataContext context, 
      IConfiguration configuration)
    {
        this.Configuration = configuration;
        this._logger = logger;
        this._context = context;
        _appState = new Data.AppState.AppState(_context);

    }

    /// <summary>
    /// Opens a file-explorer window on the server machine at the shared UserFiles folder, which
    /// holds the report CSV and certificates; the window appears on the host, not in the browser.
    /// Start failures are only logged, and the JSON body is always null.
    /// </summary>
    public JsonResult OnGetList()
    {
      this._logger.LogInformation("Get List");

        try {
       
            ProcessStartInfo startInfo = new(
                "explorer.exe",
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\HotWork\UserFiles\");

            Process.Start(startInfo);
        }
        catch (Exception e) {
         this._logger.LogInformation(e.Message);
        }
        



      return new JsonResult(null);
   
    }


    // Set by a right password, or by Index while the settings are not all filled in.
    private bool AdminSignedIn() => HttpContext.Session.GetString("Admin") != null;

    public IActionResult ChangeLogoTo(string id)
    {
        // Non-admin callers are sent to the login page before anything changes.
        if (!AdminSignedIn()) return Redirect("~/Home/Login");
        // The static name changes before the save, so if the database update below fails (for
        // example no admin row, making admin null), the new logo is still used until the next
        // Index visit recomputes it.
        DataService.InsurerLogoName = "member-logos/"+ id;
        try {
            var admin = _context.Admins.FirstOrDefault();
            admin.CompanyLogo2 = DataService.InsurerLogoName;
            _context.Admins.Update(admin);
            _context.SaveChanges();

        }
        catch {
           
        }
        this._logger.LogInformation("member-logos/"+ id);
        return Redirect("~/");
    }
    /// <summary>
    /// Entry point that resets the kiosk: it deletes photos, quiz sessions and candidates, makes
    /// sure exactly one admin row exists, resolves logos and defaults, and then either sends the
    /// visitor to EditAdmin for the first missing setting or shows the intro screen.
    /// </summary>
    public IActionResult Index()
    {
        try
        {
            if (System.IO.Directory.Exists(UserPhotoFilePath))
            {
                // Each file is deleted separately so a locked file is logged and skipped instead
                // of stopping the reset.
                foreach (var photoFile in System.IO.Directory.GetFiles(UserPhotoFilePath))
                {
                    try
                    {
                        System.IO.File.Delete(photoFile);
                    }
                    catch (Exception)
                    {
                        this._logger.LogInformation("Error deleting " + photoFile);
                    }
                }
            }

            // Removal goes from answers to details to headers, the same nesting the Include calls
            // use elsewhere (header → details → answers), and is saved before candidates are
            // removed, since headers carry a CandidateId.
            _context.QuizSessionDetailAnswers.RemoveRange(_context.QuizSessionDetailAnswers);
            _context.QuizSessionDetails.RemoveRange(_context.QuizSessionDetails);
            _context.QuizSessionHeaders.RemoveRange(_context.QuizSessionHeaders);
            _context.SaveChanges();

            _context.Candidates.RemoveRange(_context.Candidates);
            _context.SaveChanges();
            this._logger.LogInformation("Resetting QSH records.");

            // Only one settings row is supported: the first row the query returns is kept and the
            // rest are deleted, so with three rows two are removed.
            if (_context.Admins.Count() > 1) {
                System.Linq.IQueryable<Data.Admin> excessAdmins = _context.Admins.Skip(1);
                _context.Admins.RemoveRange(excessAdmins);
                _context.SaveChanges();
                this._logger.LogInformation("More than one record found ... deleting excess records.");    
            }


            // Reached with an empty table; the defaults (10 questions, pass mark 7, 12-month
            // lifespan) leave company name, telephone and contact empty, so the checks below send
            // the visitor to EditAdmin.
            if (_context.Admins.Count() < 1) {
                var admin = new Admin();
                _context.Admins.Add(admin);
                admin.CompanyLogo1 = "LOGO1.JPG";
                admin.Password = "password1";
                admin.CompanyName = string.Empty;
                admin.NumberOfQuestions = "10";
                admin.PassMark = "7";
                admin.TestLifeSpanMonths = "12";
                admin.EmergencyTelephoneNumber =string.Empty;
                admin.SiteContactName = string.Empty;
                _context.SaveChanges();
                this._logger.LogInformation("No records found ... setting up a default record.");
            }

            // A configured logo wins only if the file really exists under the resources folder;
            // otherwise the logo stored in CompanyLogo2 is used, and if that is empty too, the
            // bundled generic logo.
            var insurerLogo = Configuration["Branding:Logo"];
            if (!string.IsNullOrEmpty(insurerLogo) && System.IO.File.Exists(ResourcesFilePath + insurerLogo))
            {
             this._logger.LogInformation($"Branding Present{ResourcesFilePath + insurerLogo}") ;   
                DataService.InsurerLogoName = insurerLogo;
            }
            else
            {
             this._logger.LogInformation($"Branding not present {ResourcesFilePath + insurerLogo}");    
                var storedLogo = _context.Admins.Select(o => o.CompanyLogo2).FirstOrDefault();
                DataService.InsurerLogoName = string.IsNullOrEmpty(storedLogo) ? "GenericInsuranceLogo.png" : storedLogo;
            }

            // Reset to the default before the admin row is read, so a row with no CompanyLogo1
            // falls back to LOGO1.JPG.
            DataService.CompanyLogoName = "LOGO1.JPG";
            var admin2 = _context.Admins.FirstOrDefault();
            if(admin2 != null)
            {
                // The resolved insurer logo is copied onto the tracked row; it reaches the
                // database with whichever SaveChanges call below runs next.
                admin2.CompanyLogo2 = DataService.InsurerLogoName;
                // Empty numeric settings get the same defaults as a new row. Address3 is set to an
                // empty string, so it is still empty afterwards and the NO_SITE_NAME check below
                // still fires.
                if(string.IsNullOrEmpty(admin2.NumberOfQuestions) || 
                string.IsNullOrEmpty(admin2.PassMark) ||
                string.IsNullOrEmpty(admin2.TestLifeSpanMonths) ||
                string.IsNullOrEmpty(admin2.Address3) ||
                string.IsNullOrEmpty(admin2.CompanyLogo2)
                )
                {
               
                    if(string.IsNullOrEmpty(admin2.NumberOfQuestions)) 
                    {
                        admin2.NumberOfQuestions = "10";
                    }
                    if(string.IsNullOrEmpty(admin2.PassMark))
                    {
                        admin2.PassMark = "7";
                    }
                    if(string.IsNullOrEmpty(admin2.TestLifeSpanMonths))
                    {
                        admin2.TestLifeSpanMonths = "12"; 
                    }
                    if(string.IsNullOrEmpty(admin2.Address3))
                    {
                        admin2.Address3 = string.Empty; 
                    }
                    
                    _context.Admins.Update(admin2);
                    _context.SaveChanges();  
                }


                // The presence of pwd.txt in UserFiles acts as a one-shot password reset: the
                // password is blanked, the file deleted, and the NO_ADMIN_PASSWORD check below
                // then opens EditAdmin.
                if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\HotWork\UserFiles\pwd.txt"))
                {
                    admin2.Password = "";
                    _context.Admins.Update(admin2);
                    _context.SaveChanges(); 
                    System.IO.File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\HotWork\UserFiles\pwd.txt"); 

                }

                if(!string.IsNullOrEmpty(admin2.CompanyLogo1))
                {
                    DataService.CompanyLogoName = admin2.CompanyLogo1;
                }
                // Quiz reads these copies, not the admin row, when it creates a session, so they
                // must be refreshed here or in Intro before a quiz starts.
                DataService.NumberOfQuestions = admin2.NumberOfQuestions;
                DataService.PassMark = admin2.PassMark;
            }

            // Until every setting is filled in, whoever opens the site is setting it up; once
            // they are, the start screen below ends the admin's session.
            HttpContext.Session.SetString("Admin", "SETUP");
            // The checks run in a fixed order: password, company name, site (Address3), emergency
            // telephone, site contact. Only the first missing one is reported in CurrentState, and
            // all of them redirect to the same EditAdmin page.
            if (string.IsNullOrEmpty(admin2.Password) && admin2 != null)
            {
                _logger.LogInformation("NO_ADMIN_PASSWORD -> Go to Admin Setup page");
                DataService.CurrentState = "NO_ADMIN_PASSWORD";
                return Redirect("Home/EditAdmin");
            }

            if (string.IsNullOrEmpty(admin2.CompanyName))
            {
                _logger.LogInformation("NO_COMPANY_NAME -> Go to company details");
                DataService.CurrentState = "NO_COMPANY_NAME";
                return Redirect("Home/EditAdmin");
            }

            if (string.IsNullOrEmpty(admin2.Address3))
            {
                _logger.LogInformation("NO_SITE_NAME -> Go to company details");
                DataService.CurrentState = "NO_SITE_NAME";
                return Redirect("Home/EditAdmin");
            }

            if (string.IsNullOrEmpty(admin2.EmergencyTelephoneNumber))
            {
                _logger.LogInformation("NO_ET -> Go to company details");
                DataService.CurrentState = "NO_ET";
                return Redirect("Home/EditAdmin");
            }

            if (string.IsNullOrEmpty(admin2.SiteContactName))
            {
                _logger.LogInformation("NO_SC -> Go to company details");
                DataService.CurrentState = "NO_SC";
                return Redirect("Home/EditAdmin");
            }

            // Full settings: operating mode clears the admin flag set above and any previous
            // candidate, so a new visitor starts at attempt count 0.
            DataService.CurrentState = "OPERATING_MODE";
            HttpContext.Session.Remove("Admin");
            DataService.CurrentUserId = 0;
            DataService.CurrentUser = String.Empty;
            DataService.NumberOfAttempts = 0;

            ViewBag.Title = "INTRO";

            return View("intro/intro");

        }
        catch (Exception e)
        {
            // Any failure during the reset, including a database error, renders Error101 with the
            // exception message instead of the intro.
            _logger.LogError("Index->" + e.Message);
            return View("Error101", "An error occurred" + e.Message);
        }
       
    }

    /// <summary>
    /// Shows the single admin row for editing; it needs the admin session flag, which Index grants
    /// automatically while setup is incomplete.
    /// </summary>
    public IActionResult EditAdmin()
    {
        if (!AdminSignedIn()) return Redirect("~/Home/Login");
        try
        {

            
      


            var admin = _context.Admins.FirstOrDefault();
            
            
            var viewModel = AdminViewModel.ToAdminViewModel(admin);
            // A row without a company logo is shown, and the shared name set, with the bundled
            // LOGO1.JPG.
            if(viewModel.CompanyLogo1 == null)
            {
                DataService.CompanyLogoName = "LOGO1.JPG";
                viewModel.CompanyLogo1 = "LOGO1.JPG";
            }
            
            DataService.CurrentState = "EDIT_ADMIN";
            return View("Admin/EditAdmin", viewModel);
        }
        catch (Exception e)
        {
            _logger.LogError("Index->" + e.Message);
            return View("Error101", "An error occurred" + e.Message);
        }
    }

    /// <summary>
    /// Saves the settings form. An uploaded image becomes a new company logo, and the row is added
    /// or updated depending on whether its Id already exists.
    /// </summary>
    [HttpPost]
    public IActionResult UpdateAdmin(AdminViewModel a)
    {
        if (!AdminSignedIn()) return Redirect("~/Home/Login");
        // An empty insurer logo on the form keeps the one currently in use instead of clearing it.
        if(string.IsNullOrEmpty(a.CompanyLogo2)) {
            a.CompanyLogo2 = DataService.InsurerLogoName;
        }

        try
        {
            if (a.Image != null) //THIS INDICATES THAT AN IMAGE IS PASSED
            {

                
                // A new GUID name per upload means the browser never shows an old cached logo. For
                // example, LOGO1 in the template becomes the GUID, giving
                // ./wwwroot/resources/<guid>.JPG, and CompanyLogo1 stores just <guid>.JPG.
                Guid g = Guid.NewGuid();
                var filename = $"{g}".Replace("{", "").Replace("}", "");
                var fulllogopath = LogoFilePath.Replace("LOGO1", filename);
                a.CompanyLogo1 = filename + ".JPG";
                DataService.CompanyLogoName = filename + ".JPG";
                using (var filestream = new FileStream(fulllogopath, FileMode.Create))
                {
                    a.Image.CopyTo(filestream);
                }
                _logger.LogInformation($"{fulllogopath}");
                // The saved upload is resized in place to fit 300 by 100 before anything reads it.
                CertificateFactory.RescaleDiskImage(fulllogopath, 300, 100);
            }

            // Upsert by Id: a posted Id with no matching row inserts a new row, which Index will
            // later trim back to one.
            if (_context.Admins.Where(
                            o => o.Id == a.Id
                            ).Count() < 1)
            {
                _context.Admins.Add(AdminViewModel.FromAdminViewModel(a));

            }
            else
            {
                _context.Admins.Update(AdminViewModel.FromAdminViewModel(a));
            }
            _context.SaveChanges();


            // Relative redirect, resolved against the current /Home/ path, so the form reloads
            // with the saved values.
            return Redirect("EditAdmin");

        }
        catch (Exception err)
        {
            _logger.LogError(err.Message);
            return View("Error101", "An error occurred" + err.Message);
        }
    }

    public IActionResult Intro()
    {

        try
        {
            var admin = _context.Admins.FirstOrDefault();

            // Logo and quiz settings are refreshed only when the row has a company logo; otherwise
            // DataService keeps what Index set.
            if (admin != null && !string.IsNullOrEmpty(admin.CompanyLogo1))
            {
                DataService.CompanyLogoName = admin.CompanyLogo1;
                DataService.NumberOfQuestions = admin.NumberOfQuestions;
                DataService.PassMark = admin.PassMark;
            }



            ViewBag.Title = "INTRO";
            return View("Intro/Intro");
        }
        catch (Exception e)
        {
            return View("Error101", "An error occurred" + e.Message);

        }
    }

    public IActionResult Instructions()
    {
        try
        {
            var admin = _context.Admins.FirstOrDefault();
            // The state label shows whether a candidate has been registered yet; CurrentUserId is
            // 0 after Index resets it.
            if (DataService.CurrentUserId == 0)
            {
                DataService.CurrentState = "NO_CANDIDATE";
            }
            else
            {
                DataService.CurrentState = "START_QUIZ";
            }

            return View("Instructions", admin);



        }
        catch (Exception e)
        {
            return View("Error101", "An error occurred" + e.Message);
        }
    }

    public IActionResult ChangeInsurerLogo()
    {
        return View("ChangeInsurerLogo");
    }
    public IActionResult Candidate()
    {
        try
        {

            // A null id is normalised to 0 so the .Value read below cannot throw, and the lookup
            // for 0 then finds no candidate.
            if (DataService.CurrentUserId == null)
            {
                DataService.CurrentUserId = 0;
                DataService.CurrentUser = String.Empty;
                DataService.CurrentState = "NO_CANDIDATE";
                DataService.CurrentQuestionId = 0;
                DataService.CurrentQuizSessionHeaderId = 0;
            }

            var CandidateId = DataService.CurrentUserId.Value;

            var candidate = _context.Candidates.Where(o => o.CandidateId == CandidateId).FirstOrDefault();
            // No matching candidate clears all progress state and renders the form empty; a match
            // resets only the quiz position, so a new quiz starts from the beginning.
            if (candidate == null)
            {
                DataService.CurrentUserId = 0;
                DataService.CurrentUser = String.Empty;
                DataService.CurrentState = "NO_CANDIDATE";
                DataService.CurrentQuestionId = 0;
                DataService.CurrentQuizSessionHeaderId = 0;
                return View("Candidate/Candidate", null);
            }
            else
            {
                DataService.CurrentUserId = candidate.CandidateId;
                DataService.CurrentUser = candidate.Email;
                DataService.CurrentState = "CANDIDATE_READY";
                DataService.CurrentQuestionId = 0;
                DataService.CurrentQuizSessionHeaderId = 0;
                return View("Candidate/Candidate", candidate);
            }

        }
        catch (Exception e)
        {
            return View("Error101", "An error occurred" + e.Message);
        }
    }

    /// <summary>
    /// Saves the registration form as an insert or an update keyed by CandidateId and makes that
    /// candidate current.
    /// </summary>
    [HttpPost]
    public IActionResult NewCandidate(Candidate c)
    {
        try
        {


            // An existing CandidateId updates the row in place; any other value adds a new
            // candidate.
            if (_context.Candidates.Where(o => o.CandidateId == c.CandidateId).Count() > 0)
            {
                _context.Candidates.Update(c);

            }
            else
            {
                _context.Candidates.Add(c);
            }
            _context.SaveChanges();


            if (string.IsNullOrEmpty(c.PhotoUri))
            {
                ViewData["PhotoUri"] = "~/resources/PhotoBlank.jpg";

            }
            else
            {
                ViewData["PhotoUri"] = c.PhotoUri;
            }

            // Read after SaveChanges so the id from the saved entity becomes current; the quiz
            // position is reset for a fresh quiz.
            DataService.CurrentUserId = c.CandidateId;
            DataService.CurrentUser = c.Email;
            DataService.CurrentState = "CANDIDATE_READY";
            DataService.CurrentQuestionId = 0;
            DataService.CurrentQuizSessionHeaderId = 0;
            DataService.UsesA = c.UsesA;

            return View("Candidate/Candidate", c);
        }
        catch (Exception e)
        {
            return View("Error101", "An error occurred" + e.Message);
        }
    }

    public IActionResult Video()
    {
        return View("Video/Video");
    }

    public IActionResult AVideo()
    {
        return View("AVideo/Video2");
    }

    /// <summary>
    /// Saves the ticks posted for one question, then re-renders the question at
    /// DataService.CurrentQuestionNumber for the current session.
    /// </summary>
    [HttpPost]
    public IActionResult UpdateQuiz(QuizHelperItem q)
    {
        try
        {
            var detailQuery = _context.QuizSessionDetails.Where(o => o.QuizSessionDetailId == q.QuizSessionDetailId).Include("QuizSessionDetailAnswers");
            var detail = detailQuery.FirstOrDefault();

            // Every stored answer of the detail is overwritten. An answer id missing from the post
            // gets FirstOrDefault's false, so an unposted answer ends up unselected. A missing
            // detail makes detail null and the loop throws into the Error101 handler.
            foreach (var detailAnswer in detail.QuizSessionDetailAnswers)
            {
                detailAnswer.IsSelected = q.AnswerHelperItems.Where(o => o.QuizSessionDetailAnswerId == detailAnswer.QuizSessionDetailAnswerId).
                Select(o => o.IsSelected).FirstOrDefault();
            }

            _context.QuizSessionDetails.Update(detail);
            _context.SaveChanges();

            // Rebuilt after the save, so the answers it carries reflect the selections just
            // stored.
            var quizViewModel = new QuizViewModel(_context, DataService.CurrentQuizSessionHeaderId.Value, DataService.CurrentQuestionNumber.Value);

            var quizHelperItem = new QuizHelperItem
            {
                CurrentQuestionId = quizViewModel.CurrentQuestionId,
                CurrentSequenceNumber = quizViewModel.CurrentSequenceNumber,
                NumberOfQuestions = quizViewModel.NumberOfQuestions,
                QuestionText = quizViewModel.Question.QuestionText,
                AnswerHelperItems = quizViewModel.AnswerHelperItems,
                QuizSessionDetailId = quizViewModel.QuizSessionDetailId
            };


            DataService.CurrentQuizSessionHeaderId = quizViewModel.Header.QuizSessionHeaderId;
            DataService.CurrentQuestionId = quizViewModel.Question.QuestionId;
            DataService.CurrentQuestionNumber = quizViewModel.CurrentSequenceNumber;


            return View("Quiz/Quiz", quizHelperItem);
        }
        catch (Exception e)
        {
            return View("Error101", "An error occurred" + e.Message);
        }
    }

    /// <summary>
    /// Id 0 or null starts a new session and shows its introduction; any other Id is the sequence
    /// number of a question in the current session.
    /// </summary>
    public IActionResult Quiz(int? Id = 0)
    {
        try
        {
            ViewBag.Id = Id;
            // Both checks are needed: CurrentUserId must be set and still exist in Candidates,
            // which Index empties on every visit.
            if (!DataService.CurrentUserId.HasValue ||
             !_context.Candidates.Where(o => o.CandidateId == DataService.CurrentUserId).Any())
            {
                return Redirect("Intro/Intro");
            }

            QuizViewModel vm = null;

            if (Id == 0 || Id == null)
            {
                vm = new QuizViewModel(_context);
                var NumberOfQuestions = DataService.NumberOfQuestions;
                var PassMark = DataService.PassMark;
                int iNumberOfQuestions = 0;
                int iPassMark = 0;
                // Settings are stored as text; TryParse leaves 0 when a value is not a number, so
                // "abc" questions becomes 0.
                int.TryParse(NumberOfQuestions, out iNumberOfQuestions);
                int.TryParse(PassMark, out iPassMark);

                // CreateQuiz returns the new header id, which later calls to Quiz, UpdateQuiz and
                // Score read through DataService.
                DataService.CurrentQuizSessionHeaderId = vm.CreateQuiz(DataService.CurrentUserId.Value, 0,
                iNumberOfQuestions, iPassMark);

                DataService.CurrentQuestionId = 0;



                // The question number is reset to 0 until the first question is opened with an Id.
                DataService.CurrentQuestionNumber = 0;

                return View("Quiz/Introduction", vm);
            }
            else
            {
                // Needs a current session; if CurrentQuizSessionHeaderId is null, .Value throws
                // and Error101 is shown.
                vm = new QuizViewModel(_context, DataService.CurrentQuizSessionHeaderId.Value, Id.Value);
            }


            var quizHelperItem = new QuizHelperItem
            {
                CurrentQuestionId = vm.CurrentQuestionId,
                CurrentSequenceNumber = vm.CurrentSequenceNumber,
                NumberOfQuestions = vm.NumberOfQuestions,
                QuestionText = vm.Question.QuestionText,
                AnswerHelperItems = vm.AnswerHelperItems,
                QuizSessionDetailId = vm.QuizSessionDetailId
            };

            // These three values record which question is on screen; UpdateQuiz reads
            // CurrentQuestionNumber to re-render it after a post.
            DataService.CurrentQuizSessionHeaderId = vm.Header.QuizSessionHeaderId;
            DataService.CurrentQuestionId = vm.Question.QuestionId;
            DataService.CurrentQuestionNumber = vm.CurrentSequenceNumber;
            return View("Quiz/Quiz", quizHelperItem);
        }
        catch (Exception e)
        {
            return View("Error101", "An error occurred" + e.Message);
        }
    }

    public IActionResult Login()
    {
        // The process id and name shown on the login page identify the running server process that
        // ExitWebServerProcess would end.
        Process currentProcess = Process.GetCurrentProcess();
        ViewBag.PID = string.Format("{0}-{1}", currentProcess.Id, currentProcess.ProcessName);
        
        return View("Admin/Login");
    }


    /// <summary>
    /// Ends the whole web server process for every user. Kill normally stops the process before the
    /// redirect below is sent.
    /// </summary>
    public IActionResult ExitWebServerProcess()
    {
        if (!AdminSignedIn()) return Redirect("~/Home/Login");

        try
        {
            var currentProcess = Process.GetCurrentProcess();
            currentProcess.Kill();
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return View("Error101", "An error occurred" + e.Message);
        }
        
        return Redirect("./Error101");
    }

    /// <summary>
    /// Compares the posted password with the stored one as plain text. A match sets the "Admin"
    /// session key to LOGIN and opens EditAdmin, and a mismatch shows the login page again with no
    /// message.
    /// </summary>
    [HttpPost]
    public IActionResult ProcessLogin(LoginViewModel p)
    {
        var admin = _context.Admins.FirstOrDefault();
        if (admin == null)
        {
            // With no admin row there is nothing to compare against, so the generic error page is
            // shown with the trace id.
            return View("Error", new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
        else
        {
            if (admin.Password == p.Password)
            {
                HttpContext.Session.SetString("Admin", "LOGIN");
                return Redirect("EditAdmin");
            }
            else
            {
                return View("Admin/Login");
            }
        }
    }

    /// <summary>
    /// Marks every question of the current session, stores the score on the header, and on a pass
    /// appends a report line and renders a certificate. The score view is returned whether or not
    /// the candidate passed.
    /// </summary>
    public IActionResult Score()
    {
        var admin = _context.Admins.FirstOrDefault();

        var header = _context.QuizSessionHeaders.Where(o => o.QuizSessionHeaderId == DataService.CurrentQuizSessionHeaderId)
        .Include("QuizSessionDetails")
        .FirstOrDefault();
        // No current session, for example after Index cleared it, sends the visitor back to the
        // intro.
        if (header == null)
        {
            return Redirect("Intro/Intro");
        }

        var candidate = _context.Candidates.Where(o => o.CandidateId == DataService.CurrentUserId).FirstOrDefault();

        var scoreVM = new ScoreViewModel();
        scoreVM.Candidate = candidate;

        scoreVM.Admin = admin;

        // Sequence numbers run from 1 to the header's question count. A question earns 1 mark if
        // any selected answer is a correct one, so ticking one right and one wrong answer still
        // scores 1.
        for (var i = 1; i <= header.NumberOfQuestions; i++)
        {

            var quizViewModel = new QuizViewModel(_context, DataService.CurrentQuizSessionHeaderId.Value,
            i);

            if (quizViewModel.AnswerHelperItems.Where(x => x.IsSelected && x.IsCorrect).Any())
            {
                scoreVM.ScoreViewModelItems.Add(new ScoreViewModelItem
                {
                    QuestionId = quizViewModel.Question.QuestionId,
                    Mark = 1,
                    QuestionLabel = quizViewModel.Question.Label,
                    QuestionText = quizViewModel.Question.QuestionText,
                    QuestionSequence = quizViewModel.CurrentSequenceNumber
                });
            }
            else
            {
                scoreVM.ScoreViewModelItems.Add(new ScoreViewModelItem
                {
                    QuestionId = quizViewModel.Question.QuestionId,
                    Mark = 0,
                    QuestionLabel = quizViewModel.Question.Label,
                    QuestionText = quizViewModel.Question.QuestionText,
                    QuestionSequence = quizViewModel.CurrentSequenceNumber
                });
            }


        }



        // The header is completed and saved before the pass check, so failed attempts are also
        // stored with their score and completion time.
        header.IsCompleted = true;
        header.Score = scoreVM.Mark;
        header.CompletionDate = DateTime.Now;
        _context.QuizSessionHeaders.Update(header);
        _context.SaveChanges();
        scoreVM.QuizSessionHeader = header;

        // Only passes reach the CSV report and certificate; a fail goes straight to the score
        // view.
        if(header.Score >= header.PassMark) {

            _logger.LogInformation("PASS");


        // The column header row is written only when the report file does not exist yet; every
        // later pass just appends.
        if (!System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\HotWork\UserFiles\hotworkreport.csv"))
        {
            var line = string.Format("{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{0}", Environment.NewLine,
             "CandidateId",
              "FirstName", "LastName", "PhotoUri", "Mark", "NumberOfAttempts", "Date",
              "Company",
              "Certificate",
              "Site Contact Telephone",
              "Number of Questions",
              "Pass Mark"
              );
            System.IO.File.AppendAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\HotWork\UserFiles\hotworkreport.csv", line);
        }


        // The attempt count is recorded one higher than NumberOfAttempts: after Index sets 0 the
        // first pass is recorded as 1, and after one TryAgain as 2. If the value is null, 0 is
        // written.
        var attempt = 0;
        if (DataService.NumberOfAttempts.HasValue)
        {
            attempt = DataService.NumberOfAttempts.Value + 1;
        }

        // CSV quoting for free-text fields: the value is wrapped in double quotes and inner quotes
        // are doubled, so O"Neil becomes "O""Neil"; null becomes "".
        Func<string, string> quoted = v => "\"" + v?.Replace("\"", "\"\"") + "\"";
        // Placeholders 1 to 12 fill the columns in the header's order, and placeholder 0 puts a
        // newline at the end of the line. The certificate column is the file name built below from
        // the candidate id.
        string reportLine = string.Format("{1},{2},{3},{4},{5},{6},{7},{8},certificate_{9}.jpg,{10},{11},{12},{0}", Environment.NewLine,
        scoreVM.Candidate.CandidateId,
        quoted(scoreVM.Candidate.FirstName),
        quoted(scoreVM.Candidate.LastName),
        scoreVM.Candidate.PhotoUri,
        scoreVM.Mark,
        attempt,
        DateTime.Now,
        quoted(scoreVM.Candidate.Company),
        scoreVM.Candidate.CandidateId,
        quoted(scoreVM.Candidate.UserName),
        DataService.NumberOfQuestions,
        DataService.PassMark

        );
        _logger.LogInformation("Writing to file....");
        System.IO.File.AppendAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\HotWork\UserFiles\hotworkreport.csv", reportLine);


        // Canvas size in pixels for the certificate, matching an A4 page at 150 dots per inch.
        int width = 1240, height = 1754;
        var certfile = ResourcesFilePath + "A4.jpeg";

        var logofile = ResourcesFilePath + DataService.InsurerLogoName;
        string candidateFilePath = "";
        // The certificate uses the candidate's photo from the userphoto folder, or the blank photo
        // when none was taken.
        if (scoreVM.Candidate.PhotoUri == null || scoreVM.Candidate.PhotoUri == string.Empty)
        {
            candidateFilePath = ResourcesFilePath + "PhotoBlank.jpg";
        }
        else
        {
            candidateFilePath = UserPhotoFilePath + scoreVM.Candidate.PhotoUri;
        }

        string companyFilePath = string.Empty;
        if (admin.CompanyLogo1 == string.Empty || admin.CompanyLogo1 == null)
        {
            companyFilePath = ResourcesFilePath + "Logo1.jpg";
        }
        else
        {
            companyFilePath = ResourcesFilePath + admin.CompanyLogo1;
        }

        var name = $"{scoreVM.Candidate.FirstName} {scoreVM.Candidate.LastName}";
        var signature = $"{admin.SiteContactName}";
        var company = $"{admin.CompanyName}";
        var site = $"{admin.Address3}";
        var siteTelephone = $"{admin.EmergencyTelephoneNumber}";
        var expiryMonths = admin.TestLifeSpanMonths;
        // The certificate is written to the shared UserFiles folder, then copied, overwriting,
        // into userphoto so the site can serve it; Index wipes that copy but not the UserFiles
        // one.
        var finalpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\HotWork\UserFiles\certificate_" + candidate.CandidateId.ToString() + ".jpg";
        var result = string.Empty;
        try
        {
            result = CertificateFactory.MakeCertificate(width, height, name, signature,
            company, site, siteTelephone, certfile, logofile,
            candidateFilePath, companyFilePath, expiryMonths, finalpath);
            System.IO.File.Copy(finalpath, UserPhotoFilePath + "certificate_" + candidate.CandidateId.ToString() + ".jpg", true);

        }
        catch (Exception err)
        {
            // A failure here is only logged, so the score view still appears without a
            // certificate.
            _logger.LogInformation(err.Message);
        }


        _logger.LogInformation("Certificate created " + result);
        }

        return View("Score/Score", scoreVM);
    }
    /// <summary>
    /// Builds the certificate view from the current session's header, its candidate and the first
    /// admin row. With no current session the header is null and reading its CandidateId throws,
    /// and this action has no error handler.
    /// </summary>
    public IActionResult Cert()
    {
        var CertificateViewModel = new CertificateViewModel();
        CertificateViewModel.QuizSessionHeader = _context.QuizSessionHeaders.Where(o => o.QuizSessionHeaderId == DataService.CurrentQuizSessionHeaderId).FirstOrDefault();
        CertificateViewModel.Candidate = _context.Candidates.Where(o => o.CandidateId == CertificateViewModel.QuizSessionHeader.CandidateId).FirstOrDefault();
        CertificateViewModel.Admin = _context.Admins.First();

        return View("Cert/Cert", CertificateViewModel);
    }

    public IActionResult Privacy()
    {
        return View();
    }

    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
    }

    /// <summary>
    /// Increments the shared attempt count; C# leaves a null count null. The redirect calls Quiz
    /// with no Id, which creates a new session for the same candidate.
    /// </summary>
    public IActionResult TryAgain()
    {
        DataService.NumberOfAttempts++;
        return Redirect("Quiz");
    }

    public IActionResult Photo()
    {
        _logger.LogInformation("Photo");
        var c = _context.Candidates.Where(o => o.CandidateId == DataService.CurrentUserId).FirstOrDefault();

        // The null-conditional covers a missing candidate as well as a missing photo, and both
        // show the blank placeholder.
        if (string.IsNullOrEmpty(c?.PhotoUri))
        {
            ViewData["PhotoUri"] = "~/resources/PhotoBlank.jpg";

        }
        else
        {
            ViewData["PhotoUri"] = c.PhotoUri;
        }


        return View("Photo/Photo");
    }

    /// <summary>
    /// Receives a captured photo as encoded text, crops it to 200 by 300 pixels around its centre,
    /// saves it as a JPEG in userphoto and stores the file name on the current candidate.
    /// </summary>
    [HttpPost]
    public IActionResult PhotoRelay(string p1)
    {
        _logger.LogInformation("PhotoRelay");
        if (string.IsNullOrEmpty(p1))
        {
            return Redirect("Photo/Photo");
        }
        else
        {

            try
            {

                // The first 23 characters are dropped and the rest decoded as base64; shorter or
                // malformed input throws and sends the visitor to the intro.
                var base64 = p1.Substring(23, p1.Length - 23);
                var bytes = Convert.FromBase64String(base64);
                if (bytes.Length > 0)
                {
                    Guid g = Guid.NewGuid();
                    var filename = $"{g}".Replace("{", "").Replace("}", "");


                    var candidate = _context.Candidates.Where(o => o.CandidateId == DataService.CurrentUserId).FirstOrDefault();


                    using (var stream = new MemoryStream(bytes))
                    {
                        var targetWidth = 200.0f;
                        var targetHeight = 300.00f;

                        using System.Drawing.Image image = System.Drawing.Image.FromStream(stream);

                        var width = image.Width;
                        var height = image.Height;

                        using var bitmap = new System.Drawing.Bitmap((int)targetWidth, (int)targetHeight);
                        var graphics = Graphics.FromImage(bitmap);


                        // Top-left corner of a centred crop. For a 640 by 480 capture, x = (640 −
                        // 200) / 2 = 220 and y = (480 − 300) / 2 = 90, so the source rectangle
                        // 220,90,200,300 is drawn at 0,0.
                        var p = new Point
                        {
                            x = ((width - targetWidth) / 2),
                            y = (height - targetHeight) / 2

                        };



                        try
                        {

                            graphics.DrawImage(image, 0, 0,
                             new System.Drawing.Rectangle(
                                Convert.ToInt32(p.x), Convert.ToInt32(p.y),
                                (int)targetWidth, (int)targetHeight),
                                GraphicsUnit.Pixel
                            );
                        }
                        catch (Exception e)
                        {
                            // A drawing failure is only logged, and the bitmap, with whatever was
                            // drawn, is still saved below as the candidate's photo.
                            graphics = Graphics.FromImage(bitmap);
                            _logger.LogInformation("-->" + e.Message);
                        }



                        graphics.Dispose();
                        // A new GUID name per capture; the previous photo file stays in userphoto
                        // until Index clears the folder.
                        candidate.PhotoUri = filename + ".jpg";
                        _logger.LogInformation(UserPhotoFilePath + filename + ".jpg");
                        bitmap.Save(UserPhotoFilePath + filename + ".jpg", ImageFormat.Jpeg);
                        _logger.LogInformation(UserPhotoFilePath + filename + ".jpgSAVED");

                    }
                    // If no current candidate exists, candidate is null, so setting PhotoUri
                    // throws and the catch below sends the visitor to the intro.
                    _context.Candidates.Update(candidate);
                    _context.SaveChanges();

                    Console.WriteLine("Saving to ... {0}  {1}", UserPhotoFilePath + filename + ".jpg", 
                    Environment.CurrentDirectory);

                }
            }
            catch (Exception e)
            {
                _logger.LogInformation("MESSAGE " + e.Message);
                return Redirect("Intro/Intro");
            }



            return Redirect("Photo/Photo");
        }


    }

    public IActionResult Index2()
    {

        return View("View");
    }


    /// <summary>
    /// Holds the fractional crop offset computed in PhotoRelay before it is converted to whole
    /// pixels.
    /// </summary>
    public class Point
    {
        public float x { get; set; }
        public float y { get; set; }
    }
}
