/*
 * Entity Framework Core context that exposes one table per entity set and stores them in a SQLite
 * file under the machine-wide public documents folder.
 */
using Microsoft.EntityFrameworkCore;
using System;

namespace Data
{
    public class HWDataContext : DbContext
    {
        public DbSet<QuizSessionHeader> QuizSessionHeaders { get; set; }
        public DbSet<QuizSessionDetail> QuizSessionDetails { get; set; }
        public DbSet<Candidate> Candidates { get; set; }
        public DbSet<QuizSessionDetailAnswer> QuizSessionDetailAnswers { get; set; }
        public DbSet<Question> Questions { get; set; }
        public DbSet<Answer> Answers { get; set; }
        public DbSet<Admin> Admins { get; set; }
        public DbSet<State> States { get; set; }
        /// <summary>
        /// Inside namespace Data this resolves to Data.Version, not System.Version.
        /// </summary>
        public DbSet<Version> Versions { get; set; }

        /// <summary>
        /// Every instance of this context uses this fixed database location.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            // C:/ProgramData is hidden
            var path = $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)}\\HotWork\\Data\\";

            // SQLite creates the database file if it is missing, but the HotWork\Data folder must
            // already exist for the connection to open.
            options.UseSqlite($"Data Source={path}\\{"HWData.db"}");
        }
    }
}
