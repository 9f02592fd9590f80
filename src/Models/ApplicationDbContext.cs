/*
 * Entity Framework context of the portal. It extends the Identity context, whose base mapping
 * supplies the user and role tables, adds one set per site entity, and configures the relations EF
 * conventions can't pair alone. The model is built from OnModelCreating, so any relation change
 * here changes the schema the database has to match.
 */
using System.Data.Entity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace ZenmeTix.Models
{
    /// <summary>
    /// Databázový kontext portálu
    /// </summary>
    public class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
        /// <summary>
        /// The connection is chosen by the name "DefaultConnection", so every instance works on the
        /// same configured database.
        /// </summary>
        public ApplicationDbContext()
            : base("DefaultConnection")
        {
        }

        public DbSet<Game> Games { get; set; }
        public DbSet<Platform> Platforms { get; set; }
        public DbSet<Genre> Genres { get; set; }
        public DbSet<AgeRestriction> AgeRestrictions { get; set; }
        public DbSet<Company> Companies { get; set; }
        public DbSet<GameTag> GameTags { get; set; }
        public DbSet<Rating> Ratings { get; set; }
        public DbSet<Article> Articles { get; set; }
        public DbSet<ArticleTag> ArticleTags { get; set; }
        public DbSet<Video> Videos { get; set; }
        public DbSet<Screenshot> Screenshots { get; set; }
        public DbSet<Interesting> Interestings { get; set; }
        public DbSet<Plot> Plots { get; set; }
        public DbSet<Biographer> Biographers { get; set; }
        public DbSet<Event> Events { get; set; }
        public DbSet<TopNews> TopNews { get; set; }
        public DbSet<Page> Pages { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Runs first so the base mapping of the user, role, claim and login tables is in place
            // before the relations to ApplicationUser below are added.
            base.OnModelCreating(modelBuilder);

            // vztahy, které konvence nedokážou spárovat nebo pojmenují jinak než první migrace
            modelBuilder.Entity<Game>().HasRequired(g => g.Publisher).WithMany(c => c.GamesPublished).HasForeignKey(g => g.PublisherID);
            modelBuilder.Entity<Game>().HasRequired(g => g.Developer).WithMany(c => c.GamesDeveloped).HasForeignKey(g => g.DeveloperID);
            // Optional self-reference: a null DLCOfGameID marks a stand-alone game, otherwise it
            // points to the game whose DLCs list this one.
            modelBuilder.Entity<Game>().HasOptional(g => g.DLCOfGame).WithMany(g => g.DLCs).HasForeignKey(g => g.DLCOfGameID);
            modelBuilder.Entity<Game>().HasMany(g => g.RelateGames).WithMany(g => g.RelatedGames);
            // No inverse collection, so this link to a chosen plot stays apart from the Plots
            // relation paired explicitly on the next line.
            modelBuilder.Entity<Game>().HasOptional(g => g.SelectedPlot).WithMany();
            modelBuilder.Entity<Plot>().HasRequired(p => p.Game).WithMany(g => g.Plots).HasForeignKey(p => p.GameID);
            // One-to-one with both ends optional and Article as the dependent, so the key column
            // lives in the Articles table and a game has at most one review.
            modelBuilder.Entity<Article>().HasOptional(a => a.ReviewOfGame).WithOptionalDependent(g => g.Review);
            modelBuilder.Entity<Article>().HasMany(a => a.RelatedGames).WithMany(g => g.Articles);
            modelBuilder.Entity<Article>().HasMany(a => a.Authors).WithMany(u => u.Articles);
            modelBuilder.Entity<Article>().HasMany(a => a.ArticleTags).WithMany(t => t.Articles);
            // Self-referencing many-to-many over users; EF keeps it in a join table, as with the
            // other HasMany–WithMany pairs here.
            modelBuilder.Entity<ApplicationUser>().HasMany(u => u.FollowedBy).WithMany(u => u.Following);
            modelBuilder.Entity<Rating>().HasRequired(r => r.User).WithMany(u => u.Ratings).HasForeignKey(r => r.UserID);
            // Rating has two relations to ApplicationUser, its author and these thumbs, so both
            // are configured explicitly to keep them apart.
            modelBuilder.Entity<Rating>().HasMany(r => r.ThumbsUpers).WithMany(u => u.ThumbUpped);
        }
    }
}
