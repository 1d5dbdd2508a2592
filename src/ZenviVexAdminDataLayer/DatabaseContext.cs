/*
 * Exposes a DbSet for each stored entity. EF Core builds the tables from these sets and the types
 * they reach, and the services query and save through them.
 */
using Microsoft.EntityFrameworkCore;
using ZenviVexAdminModels.DatabaseModels;

namespace ZenviVexAdminDataLayer
{
    /// <summary>
    /// The catalogue's database. The caller picks the provider and connection through the options.
    /// </summary>
    public class DatabaseContext : DbContext
    {
        public DatabaseContext(DbContextOptions<DatabaseContext> options) : base(options)
        {
        }

        public DbSet<Authors> Authors { get; set; }
        public DbSet<Books> Books { get; set; }
        public DbSet<Countries> Countries { get; set; }
        public DbSet<Currencies> Currencies { get; set; }
        public DbSet<Enquiries> Enquiries { get; set; }
        public DbSet<ExcelLog> ExcelLog { get; set; }
        public DbSet<ExcelDetailLog> ExcelDetailLog { get; set; }
        public DbSet<Journals> Journals { get; set; }
        public DbSet<Publications> Publications { get; set; }
        public DbSet<Publishers> Publishers { get; set; }
        public DbSet<Subjects> Subjects { get; set; }
        /// <summary>
        /// By EF Core convention the set names become the table names, so these rows go to
        /// Registrations and ResetPasswordLinks rather than to the class names.
        /// </summary>
        public DbSet<Registration> Registrations { get; set; }
        public DbSet<ResetPasswordLink> ResetPasswordLinks { get; set; }
    }
}
