/*
 * Registers MVC controllers with views and the data context, then builds the request pipeline.
 * Before any request is handled, it records the shared Common Documents folder in DataService and
 * makes sure the database and its question bank exist.
 * URLs with no controller or action fall back to Home/Index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Data;
using Hotwork;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace HotWork
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllersWithViews();
            // Registered with no options passed here.
            services.AddDbContext<HWDataContext>();
            // The admin's login is kept in the session.
            services.AddDistributedMemoryCache();
            services.AddSession();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // CommonDocuments is a folder shared by all users of the machine, not a per-user
            // folder.
            string baseFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            DataService.BaseFolderPath = baseFolderPath;
            // The folder of the database file must exist before the first connection, and Index and
            // Score write to UserFiles. Where the paths hold no folder (backslashes on Linux), the
            // files lie in the working folder. A new database gets its schema and the question bank
            // from questions.json.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(baseFolderPath + @"\HotWork\Data\HWData.db"))!);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(baseFolderPath + @"\HotWork\UserFiles\hotworkreport.csv"))!);
            using (var scope = app.ApplicationServices.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<HWDataContext>();
                if (context.Database.EnsureCreated())
                {
                    var questionsFile = Path.Combine(env.ContentRootPath, "questions.json");
                    context.Questions.AddRange(JsonSerializer.Deserialize<List<Question>>(File.ReadAllText(questionsFile))!);
                    context.SaveChanges();
                }
            }
            // Development shows detailed error pages; every other environment sends errors to
            // /Home/Error and adds HSTS.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
                app.UseHsts();
            }
            app.UseHttpsRedirection();
            // Static files are served before routing, so they never reach a controller.
            // Authorization sits between routing and endpoints so it can see the matched route.
            app.UseStaticFiles();
            app.UseRouting();
            app.UseSession();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                // For example, "/" runs HomeController.Index, and "/Quiz/Question/3" runs Question
                // on QuizController with id 3.
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller=Home}/{action=Index}/{id?}");
            });
        }
    }
}
