/*
 * An Entity Framework Core context over SQLite, plus the three entity classes it stores: users,
 * their ads (TimeLine rows linked to a user by UserID) and contact messages. The connection string
 * and the admin password both come from the application configuration.
 */
using System.Configuration;
using Microsoft.EntityFrameworkCore;

namespace MvcApplication1.Models
{
    public class Database1Entities : DbContext
    {
        public DbSet<User> Users { get; set; }
        public DbSet<TimeLine> TimeLines { get; set; }
        public DbSet<Messages> Messages1 { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            // Runs for every new context; a missing Database1Entities connection string makes this
            // line throw NullReferenceException.
            options.UseSqlite(ConfigurationManager.ConnectionStrings["Database1Entities"].ConnectionString);
        }

        protected override void OnModelCreating(ModelBuilder model)
        {
            // Seeds one admin row with Id 1, storing the configured password through the same
            // salted Hash that sign-in checks, so EnsureCreated writes it when the database is
            // first created.
            model.Entity<User>().HasData(new User { Id = 1, Name = "admin", Email = "admin@classifieds.example", Password = accountImplementation.Hash(ConfigurationManager.AppSettings["adminPassword"]) });
        }
    }

    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class TimeLine
    {
        public int Id { get; set; }
        /// <summary>
        /// Id of the owning User; accountImplementation.timeline filters on it.
        /// </summary>
        public int UserID { get; set; }
        public string Company { get; set; }
        public string Description { get; set; }
        public string Phone { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string Prices { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Raw image bytes, returned as they are by GetImageFromDataBase.
        /// </summary>
        public byte[] Photo { get; set; }
    }

    public class Messages
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Subject { get; set; }
        public string Msg { get; set; }
        public bool seen { get; set; }
    }
}
