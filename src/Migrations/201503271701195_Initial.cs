/*
 * Builds the full relational schema for games, companies, articles, user ratings and the ASP.NET
 * Identity tables in one Entity Framework 6 code-based migration, and can tear it down again. Up
 * declares each table with its columns, primary key, foreign keys and indexes through the fluent
 * table builder. Down undoes this in three passes: all foreign keys first, then indexes, then
 * tables. The three explicit interface properties identify the migration to the migrations runner:
 * a fixed Id, no source model, and a target model snapshot read from embedded resources through
 * the Resources field. Up and Down must stay mirror images, because the runner calls Down to roll
 * back exactly what Up created.
 */
namespace ZenmeTix.Migrations
{
    using System;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Initial : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        /// <summary>
        /// Resolves resources embedded for this type, located by its full type name. Only the
        /// Target property reads from it, fetching the serialized model each time that property is
        /// read.
        /// </summary>
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(Initial));

        /// <summary>
        /// Runs when the runner moves the database to this migration. Each CreateTable call chains
        /// PrimaryKey, ForeignKey and Index onto the builder it returns. Those lambdas are typed
        /// against the anonymous column object, so renaming a column there breaks compilation until
        /// every chained lambda follows; Down must be changed by hand. Identity columns get their
        /// values from the database, so inserts must not supply them.
        /// </summary>
        public override void Up()
        {
            // Lookup table referenced from Games.AgeRestrictionID. The string length 2147483647
            // used throughout is int.MaxValue, so text columns carry no practical length bound.
            // nullable: false refuses null but still accepts an empty string.
            this.CreateTable(
                "dbo.AgeRestrictions",
                c => new
                    {
                        AgeRestrictionID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.AgeRestrictionID);
            
            // An article may point at one game it reviews. ReviewOfGame_GameID is nullable and its
            // key has no cascade, so the database refuses to delete a game while an article still
            // names it here. Date_Created is required but Date_Published may be null, so an
            // article row can exist with no publication date. Links to tags, users and games live
            // in join tables further down.
            this.CreateTable(
                "dbo.Articles",
                c => new
                    {
                        ArticleID = c.Int(nullable: false, identity: true),
                        Title = c.String(nullable: false, maxLength: 2147483647),
                        Annotation = c.String(maxLength: 2147483647),
                        Body = c.String(maxLength: 2147483647),
                        Date_Created = c.DateTime(nullable: false),
                        Date_Published = c.DateTime(),
                        ReviewOfGame_GameID = c.Int(),
                    })
                .PrimaryKey(t => t.ArticleID)
                .ForeignKey("dbo.Games", t => t.ReviewOfGame_GameID)
                .Index(t => t.ReviewOfGame_GameID);
            
            // Tags reach articles only through ArticleArticleTags. Nothing here makes Name unique,
            // so two tags with the same name can coexist.
            this.CreateTable(
                "dbo.ArticleTags",
                c => new
                    {
                        ArticleTagID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.ArticleTagID);
            
            // Identity users are keyed by a string Id of length 128, and every column elsewhere
            // that refers to a user is declared with that same length. UserName is required,
            // limited to 256 and unique through UserNameIndex, so inserting a second user with the
            // same name fails; Email has no such index. Cash is a required integer. Born and Sex
            // are nullable, so Sex has three states: true, false or null.
            this.CreateTable(
                "dbo.AspNetUsers",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        RealName = c.String(maxLength: 2147483647),
                        Cash = c.Int(nullable: false),
                        Born = c.DateTime(),
                        Sex = c.Boolean(),
                        City = c.String(maxLength: 2147483647),
                        Facebook = c.String(maxLength: 2147483647),
                        Twitter = c.String(maxLength: 2147483647),
                        Xbox = c.String(maxLength: 2147483647),
                        Playstation = c.String(maxLength: 2147483647),
                        Steam = c.String(maxLength: 2147483647),
                        ShowMail = c.Boolean(nullable: false),
                        ProfileContent = c.String(maxLength: 2147483647),
                        hasImage = c.Boolean(nullable: false),
                        UserName = c.String(nullable: false, maxLength: 256),
                        Email = c.String(maxLength: 256),
                        PasswordHash = c.String(maxLength: 2147483647),
                        SecurityStamp = c.String(maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.UserName, unique: true, name: "UserNameIndex");
            
            // Each row ties one user to one company with a required text and date. Both foreign
            // keys cascade, so deleting either the company or the user deletes these rows with it.
            this.CreateTable(
                "dbo.Biographers",
                c => new
                    {
                        BiographerID = c.Int(nullable: false, identity: true),
                        UserID = c.String(nullable: false, maxLength: 128),
                        CompanyID = c.Int(nullable: false),
                        Text = c.String(nullable: false, maxLength: 2147483647),
                        Date = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.BiographerID)
                .ForeignKey("dbo.Companies", t => t.CompanyID, cascadeDelete: true)
                .ForeignKey("dbo.AspNetUsers", t => t.UserID, cascadeDelete: true)
                .Index(t => t.UserID)
                .Index(t => t.CompanyID);
            
            // Companies are named by games as publisher and developer, and they own Biographers
            // rows. Deleting a company cascades to its Biographers rows. The database refuses the
            // delete while any game still names the company, because those two keys have no
            // cascade.
            this.CreateTable(
                "dbo.Companies",
                c => new
                    {
                        CompanyID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                        Homepage = c.String(maxLength: 2147483647),
                        Description = c.String(maxLength: 2147483647),
                        DateAdded = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.CompanyID);
            
            // Central table that most others reference. NameCz is as required as Name, so both
            // must be supplied on insert. AgeRestrictionID is optional, but PublisherID and
            // DeveloperID are required, so a game cannot be stored without both companies.
            // DLCOfGameID points back into Games, letting one game hang under another. TotalRating
            // is a plain stored double that the schema does not derive from Ratings. Only
            // SelectedPlot_PlotID carries a constraint to Plots, and Plots in turn references
            // Games, forming a cycle between the two tables.
            this.CreateTable(
                "dbo.Games",
                c => new
                    {
                        GameID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                        NameCz = c.String(nullable: false, maxLength: 2147483647),
                        DateCreated = c.DateTime(nullable: false),
                        DatePublishing = c.DateTime(),
                        AgeRestrictionID = c.Int(),
                        Singleplayer = c.Boolean(nullable: false),
                        Multiplayer = c.Boolean(nullable: false),
                        Coop = c.Boolean(nullable: false),
                        CzechLocalization = c.Boolean(nullable: false),
                        TotalRating = c.Double(nullable: false),
                        PublisherID = c.Int(nullable: false),
                        DeveloperID = c.Int(nullable: false),
                        Homepage = c.String(maxLength: 2147483647),
                        MinimalHardware = c.String(maxLength: 2147483647),
                        SelectedPlotID = c.Int(),
                        DLCOfGameID = c.Int(),
                        hasImage = c.Boolean(nullable: false),
                        SelectedPlot_PlotID = c.Int(),
                    })
                .PrimaryKey(t => t.GameID)
                .ForeignKey("dbo.AgeRestrictions", t => t.AgeRestrictionID)
                // firmy bez kaskády: SQL Server nedovolí dvě kaskádové cesty z Companies do Games
                .ForeignKey("dbo.Companies", t => t.DeveloperID)
                .ForeignKey("dbo.Games", t => t.DLCOfGameID)
                .ForeignKey("dbo.Companies", t => t.PublisherID)
                .ForeignKey("dbo.Plots", t => t.SelectedPlot_PlotID)
                .Index(t => t.AgeRestrictionID)
                .Index(t => t.PublisherID)
                .Index(t => t.DeveloperID)
                .Index(t => t.DLCOfGameID)
                .Index(t => t.SelectedPlot_PlotID);
            
            // Game tags, genres and platforms are plain name lists. They reach games only through
            // GameTagGames, GenreGames and PlatformGames.
            this.CreateTable(
                "dbo.GameTags",
                c => new
                    {
                        GameTagID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.GameTagID);
            
            this.CreateTable(
                "dbo.Genres",
                c => new
                    {
                        GenreID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.GenreID);
            
            // Interestings and Plots share one shape: a required game, author, text and date. Both
            // foreign keys cascade, so removing the game or the author removes these rows.
            this.CreateTable(
                "dbo.Interestings",
                c => new
                    {
                        InterestingID = c.Int(nullable: false, identity: true),
                        GameID = c.Int(nullable: false),
                        AuthorID = c.String(nullable: false, maxLength: 128),
                        Text = c.String(nullable: false, maxLength: 2147483647),
                        Date = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.InterestingID)
                .ForeignKey("dbo.AspNetUsers", t => t.AuthorID, cascadeDelete: true)
                .ForeignKey("dbo.Games", t => t.GameID, cascadeDelete: true)
                .Index(t => t.GameID)
                .Index(t => t.AuthorID);
            
            this.CreateTable(
                "dbo.Platforms",
                c => new
                    {
                        PlatformID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.PlatformID);
            
            // A plot references its game with cascade, while Games.SelectedPlot_PlotID references
            // a plot without cascade. As a result, the database refuses to delete a plot that some
            // game still lists as selected.
            this.CreateTable(
                "dbo.Plots",
                c => new
                    {
                        PlotID = c.Int(nullable: false, identity: true),
                        GameID = c.Int(nullable: false),
                        AuthorID = c.String(nullable: false, maxLength: 128),
                        Text = c.String(nullable: false, maxLength: 2147483647),
                        Date = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.PlotID)
                .ForeignKey("dbo.AspNetUsers", t => t.AuthorID, cascadeDelete: true)
                .ForeignKey("dbo.Games", t => t.GameID, cascadeDelete: true)
                .Index(t => t.GameID)
                .Index(t => t.AuthorID);
            
            // One row per score. Rate is a required integer with no range constraint in the
            // schema, and Commentary is optional. The key is RatingID alone, so the schema allows
            // several ratings from the same user for the same game. Both keys cascade, so a rating
            // disappears with its game or its author, and the RatingApplicationUsers cascade then
            // removes its link rows too.
            this.CreateTable(
                "dbo.Ratings",
                c => new
                    {
                        RatingID = c.Int(nullable: false, identity: true),
                        GameID = c.Int(nullable: false),
                        UserID = c.String(nullable: false, maxLength: 128),
                        Rate = c.Int(nullable: false),
                        Commentary = c.String(maxLength: 2147483647),
                        Date = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.RatingID)
                .ForeignKey("dbo.Games", t => t.GameID, cascadeDelete: true)
                .ForeignKey("dbo.AspNetUsers", t => t.UserID, cascadeDelete: true)
                .Index(t => t.GameID)
                .Index(t => t.UserID);
            
            // Screenshots, Videos and Visits each hang off Games through a nullable Game_GameID
            // with no cascade. A row may therefore exist with no game at all. Deleting a game is
            // refused while any of these rows still points at it.
            this.CreateTable(
                "dbo.Screenshots",
                c => new
                    {
                        ScreenshotID = c.Int(nullable: false, identity: true),
                        Title = c.String(maxLength: 2147483647),
                        Date = c.DateTime(nullable: false),
                        Game_GameID = c.Int(),
                    })
                .PrimaryKey(t => t.ScreenshotID)
                .ForeignKey("dbo.Games", t => t.Game_GameID)
                .Index(t => t.Game_GameID);
            
            // Unlike a screenshot, a video requires both Title and Link.
            this.CreateTable(
                "dbo.Videos",
                c => new
                    {
                        VideoID = c.Int(nullable: false, identity: true),
                        Title = c.String(nullable: false, maxLength: 2147483647),
                        Link = c.String(nullable: false, maxLength: 2147483647),
                        Date = c.DateTime(nullable: false),
                        Game_GameID = c.Int(),
                    })
                .PrimaryKey(t => t.VideoID)
                .ForeignKey("dbo.Games", t => t.Game_GameID)
                .Index(t => t.Game_GameID);
            
            // A visit stores only its date and an optional game. There is no user column, so a
            // visit row cannot be tied to who made it.
            this.CreateTable(
                "dbo.Visits",
                c => new
                    {
                        VisitID = c.Int(nullable: false, identity: true),
                        Date = c.DateTime(nullable: false),
                        Game_GameID = c.Int(),
                    })
                .PrimaryKey(t => t.VisitID)
                .ForeignKey("dbo.Games", t => t.Game_GameID)
                .Index(t => t.Game_GameID);
            
            // Claims, logins and user-role links all cascade from AspNetUsers, so deleting a user
            // clears them.
            this.CreateTable(
                "dbo.AspNetUserClaims",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserId = c.String(nullable: false, maxLength: 128),
                        ClaimType = c.String(maxLength: 2147483647),
                        ClaimValue = c.String(maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.AspNetUsers", t => t.UserId, cascadeDelete: true)
                .Index(t => t.UserId);
            
            // The key spans provider, provider key and user, so only that triple must be distinct.
            // The same provider and key recorded against a different user does not conflict on the
            // key.
            this.CreateTable(
                "dbo.AspNetUserLogins",
                c => new
                    {
                        LoginProvider = c.String(nullable: false, maxLength: 128),
                        ProviderKey = c.String(nullable: false, maxLength: 128),
                        UserId = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.LoginProvider, t.ProviderKey, t.UserId })
                .ForeignKey("dbo.AspNetUsers", t => t.UserId, cascadeDelete: true)
                .Index(t => t.UserId);
            
            // Many-to-many link between users and roles. The composite key means a user holds a
            // given role at most once, and deleting either side cascades to the link.
            this.CreateTable(
                "dbo.AspNetUserRoles",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 128),
                        RoleId = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.UserId, t.RoleId })
                .ForeignKey("dbo.AspNetUsers", t => t.UserId, cascadeDelete: true)
                .ForeignKey("dbo.AspNetRoles", t => t.RoleId, cascadeDelete: true)
                .Index(t => t.UserId)
                .Index(t => t.RoleId);
            
            // Events, Pages and TopNews stand alone, with no foreign keys in or out. An event's
            // Date may be null, while DateAdded is required.
            this.CreateTable(
                "dbo.Events",
                c => new
                    {
                        EventID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 2147483647),
                        Description = c.String(maxLength: 2147483647),
                        Date = c.DateTime(),
                        DateAdded = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.EventID);
            
            // A page requires a title, but its Text may be null.
            this.CreateTable(
                "dbo.Pages",
                c => new
                    {
                        PageID = c.Int(nullable: false, identity: true),
                        Title = c.String(nullable: false, maxLength: 2147483647),
                        Text = c.String(maxLength: 2147483647),
                    })
                .PrimaryKey(t => t.PageID);
            
            // Role names are unique through RoleNameIndex and limited to 256, like user names.
            this.CreateTable(
                "dbo.AspNetRoles",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 128),
                        Name = c.String(nullable: false, maxLength: 256),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Name, unique: true, name: "RoleNameIndex");
            
            // Both Title and Link are required for a news item.
            this.CreateTable(
                "dbo.TopNews",
                c => new
                    {
                        TopNewsID = c.Int(nullable: false, identity: true),
                        Title = c.String(nullable: false, maxLength: 2147483647),
                        Link = c.String(nullable: false, maxLength: 2147483647),
                        Date = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.TopNewsID);
            
            // Join tables from here on have no identity column. The composite primary key of the
            // two foreign keys is the whole row, so each pair can be linked only once. The
            // separate index on the second column serves lookups from that side, which the
            // composite key, ordered by its first column, does not.
            this.CreateTable(
                "dbo.ArticleArticleTags",
                c => new
                    {
                        Article_ArticleID = c.Int(nullable: false),
                        ArticleTag_ArticleTagID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Article_ArticleID, t.ArticleTag_ArticleTagID })
                .ForeignKey("dbo.Articles", t => t.Article_ArticleID, cascadeDelete: true)
                .ForeignKey("dbo.ArticleTags", t => t.ArticleTag_ArticleTagID, cascadeDelete: true)
                .Index(t => t.Article_ArticleID)
                .Index(t => t.ArticleTag_ArticleTagID);
            
            // Tag, genre and platform links cascade from both sides. Deleting a game removes its
            // links, and deleting a tag, genre or platform removes only its links, never the
            // games.
            this.CreateTable(
                "dbo.GameTagGames",
                c => new
                    {
                        GameTag_GameTagID = c.Int(nullable: false),
                        Game_GameID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.GameTag_GameTagID, t.Game_GameID })
                .ForeignKey("dbo.GameTags", t => t.GameTag_GameTagID, cascadeDelete: true)
                .ForeignKey("dbo.Games", t => t.Game_GameID, cascadeDelete: true)
                .Index(t => t.GameTag_GameTagID)
                .Index(t => t.Game_GameID);
            
            this.CreateTable(
                "dbo.GenreGames",
                c => new
                    {
                        Genre_GenreID = c.Int(nullable: false),
                        Game_GameID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Genre_GenreID, t.Game_GameID })
                .ForeignKey("dbo.Genres", t => t.Genre_GenreID, cascadeDelete: true)
                .ForeignKey("dbo.Games", t => t.Game_GameID, cascadeDelete: true)
                .Index(t => t.Genre_GenreID)
                .Index(t => t.Game_GameID);
            
            this.CreateTable(
                "dbo.PlatformGames",
                c => new
                    {
                        Platform_PlatformID = c.Int(nullable: false),
                        Game_GameID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Platform_PlatformID, t.Game_GameID })
                .ForeignKey("dbo.Platforms", t => t.Platform_PlatformID, cascadeDelete: true)
                .ForeignKey("dbo.Games", t => t.Game_GameID, cascadeDelete: true)
                .Index(t => t.Platform_PlatformID)
                .Index(t => t.Game_GameID);
            
            // A rating can link to many users and a user to many ratings, each pair once. Because
            // the user side has no cascade, the database refuses to delete a user who is still
            // linked here to a rating the user did not author.
            this.CreateTable(
                "dbo.RatingApplicationUsers",
                c => new
                    {
                        Rating_RatingID = c.Int(nullable: false),
                        ApplicationUser_Id = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.Rating_RatingID, t.ApplicationUser_Id })
                .ForeignKey("dbo.Ratings", t => t.Rating_RatingID, cascadeDelete: true)
                // uživatel bez kaskády: k palcům vede kaskáda už přes Ratings
                .ForeignKey("dbo.AspNetUsers", t => t.ApplicationUser_Id)
                .Index(t => t.Rating_RatingID)
                .Index(t => t.ApplicationUser_Id);
            
            // Self-referencing pairs of games. Neither side cascades, so deleting a game is
            // refused while it appears in any pair. Order within a pair matters to the key, so (1,
            // 2) and (2, 1) are distinct rows.
            this.CreateTable(
                "dbo.GameGames",
                c => new
                    {
                        Game_GameID = c.Int(nullable: false),
                        Game_GameID1 = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Game_GameID, t.Game_GameID1 })
                .ForeignKey("dbo.Games", t => t.Game_GameID)
                .ForeignKey("dbo.Games", t => t.Game_GameID1)
                .Index(t => t.Game_GameID)
                .Index(t => t.Game_GameID1);
            
            // Same pattern for pairs of users: there is no cascade on either side, and the ordered
            // pair (A, B) is a different row from (B, A).
            this.CreateTable(
                "dbo.ApplicationUserApplicationUsers",
                c => new
                    {
                        ApplicationUser_Id = c.String(nullable: false, maxLength: 128),
                        ApplicationUser_Id1 = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.ApplicationUser_Id, t.ApplicationUser_Id1 })
                .ForeignKey("dbo.AspNetUsers", t => t.ApplicationUser_Id)
                .ForeignKey("dbo.AspNetUsers", t => t.ApplicationUser_Id1)
                .Index(t => t.ApplicationUser_Id)
                .Index(t => t.ApplicationUser_Id1);
            
            // Article-user links cascade from both sides, unlike the user pairs above, so deleting
            // either a user or an article removes its link rows.
            this.CreateTable(
                "dbo.ArticleApplicationUsers",
                c => new
                    {
                        Article_ArticleID = c.Int(nullable: false),
                        ApplicationUser_Id = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => new { t.Article_ArticleID, t.ApplicationUser_Id })
                .ForeignKey("dbo.Articles", t => t.Article_ArticleID, cascadeDelete: true)
                .ForeignKey("dbo.AspNetUsers", t => t.ApplicationUser_Id, cascadeDelete: true)
                .Index(t => t.Article_ArticleID)
                .Index(t => t.ApplicationUser_Id);
            
            // Article-game links also cascade from both sides. This link is separate from
            // Articles.ReviewOfGame_GameID, which has no cascade.
            this.CreateTable(
                "dbo.ArticleGames",
                c => new
                    {
                        Article_ArticleID = c.Int(nullable: false),
                        Game_GameID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Article_ArticleID, t.Game_GameID })
                .ForeignKey("dbo.Articles", t => t.Article_ArticleID, cascadeDelete: true)
                .ForeignKey("dbo.Games", t => t.Game_GameID, cascadeDelete: true)
                .Index(t => t.Article_ArticleID)
                .Index(t => t.Game_GameID);
            
        }
        
        /// <summary>
        /// Reverses Up. Foreign keys go first because SQL Server will not drop a table that a
        /// constraint in another table still references. The cycle between Games and Plots means no
        /// table order alone could satisfy that. Indexes are dropped next and tables last, when
        /// their order no longer depends on constraints.
        /// </summary>
        public override void Down()
        {
            // Each call names the dependent table, its column and the principal table, and EF
            // rebuilds the constraint name from these. They must therefore match the ForeignKey
            // calls in Up exactly.
            this.DropForeignKey("dbo.AspNetUserRoles", "RoleId", "dbo.AspNetRoles");
            this.DropForeignKey("dbo.Articles", "ReviewOfGame_GameID", "dbo.Games");
            this.DropForeignKey("dbo.ArticleGames", "Game_GameID", "dbo.Games");
            this.DropForeignKey("dbo.ArticleGames", "Article_ArticleID", "dbo.Articles");
            this.DropForeignKey("dbo.ArticleApplicationUsers", "ApplicationUser_Id", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.ArticleApplicationUsers", "Article_ArticleID", "dbo.Articles");
            this.DropForeignKey("dbo.AspNetUserRoles", "UserId", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.AspNetUserLogins", "UserId", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.ApplicationUserApplicationUsers", "ApplicationUser_Id1", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.ApplicationUserApplicationUsers", "ApplicationUser_Id", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.AspNetUserClaims", "UserId", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.Biographers", "UserID", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.Visits", "Game_GameID", "dbo.Games");
            this.DropForeignKey("dbo.Videos", "Game_GameID", "dbo.Games");
            // Dropping this reference from Games to Plots breaks the cycle between the two tables,
            // so both can be dropped later.
            this.DropForeignKey("dbo.Games", "SelectedPlot_PlotID", "dbo.Plots");
            this.DropForeignKey("dbo.Screenshots", "Game_GameID", "dbo.Games");
            this.DropForeignKey("dbo.GameGames", "Game_GameID1", "dbo.Games");
            this.DropForeignKey("dbo.GameGames", "Game_GameID", "dbo.Games");
            this.DropForeignKey("dbo.Ratings", "UserID", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.RatingApplicationUsers", "ApplicationUser_Id", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.RatingApplicationUsers", "Rating_RatingID", "dbo.Ratings");
            this.DropForeignKey("dbo.Ratings", "GameID", "dbo.Games");
            this.DropForeignKey("dbo.Games", "PublisherID", "dbo.Companies");
            this.DropForeignKey("dbo.Plots", "GameID", "dbo.Games");
            this.DropForeignKey("dbo.Plots", "AuthorID", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.PlatformGames", "Game_GameID", "dbo.Games");
            this.DropForeignKey("dbo.PlatformGames", "Platform_PlatformID", "dbo.Platforms");
            this.DropForeignKey("dbo.Interestings", "GameID", "dbo.Games");
            this.DropForeignKey("dbo.Interestings", "AuthorID", "dbo.AspNetUsers");
            this.DropForeignKey("dbo.GenreGames", "Game_GameID", "dbo.Games");
            this.DropForeignKey("dbo.GenreGames", "Genre_GenreID", "dbo.Genres");
            this.DropForeignKey("dbo.GameTagGames", "Game_GameID", "dbo.Games");
            this.DropForeignKey("dbo.GameTagGames", "GameTag_GameTagID", "dbo.GameTags");
            this.DropForeignKey("dbo.Games", "DLCOfGameID", "dbo.Games");
            this.DropForeignKey("dbo.Games", "DeveloperID", "dbo.Companies");
            this.DropForeignKey("dbo.Games", "AgeRestrictionID", "dbo.AgeRestrictions");
            this.DropForeignKey("dbo.Biographers", "CompanyID", "dbo.Companies");
            this.DropForeignKey("dbo.ArticleArticleTags", "ArticleTag_ArticleTagID", "dbo.ArticleTags");
            this.DropForeignKey("dbo.ArticleArticleTags", "Article_ArticleID", "dbo.Articles");
            // Unnamed indexes are identified by their column list. EF derives from it the same
            // default name it used when creating them, so these column names must track Up.
            this.DropIndex("dbo.ArticleGames", new[] { "Game_GameID" });
            this.DropIndex("dbo.ArticleGames", new[] { "Article_ArticleID" });
            this.DropIndex("dbo.ArticleApplicationUsers", new[] { "ApplicationUser_Id" });
            this.DropIndex("dbo.ArticleApplicationUsers", new[] { "Article_ArticleID" });
            this.DropIndex("dbo.ApplicationUserApplicationUsers", new[] { "ApplicationUser_Id1" });
            this.DropIndex("dbo.ApplicationUserApplicationUsers", new[] { "ApplicationUser_Id" });
            this.DropIndex("dbo.GameGames", new[] { "Game_GameID1" });
            this.DropIndex("dbo.GameGames", new[] { "Game_GameID" });
            this.DropIndex("dbo.RatingApplicationUsers", new[] { "ApplicationUser_Id" });
            this.DropIndex("dbo.RatingApplicationUsers", new[] { "Rating_RatingID" });
            this.DropIndex("dbo.PlatformGames", new[] { "Game_GameID" });
            this.DropIndex("dbo.PlatformGames", new[] { "Platform_PlatformID" });
            this.DropIndex("dbo.GenreGames", new[] { "Game_GameID" });
            this.DropIndex("dbo.GenreGames", new[] { "Genre_GenreID" });
            this.DropIndex("dbo.GameTagGames", new[] { "Game_GameID" });
            this.DropIndex("dbo.GameTagGames", new[] { "GameTag_GameTagID" });
            this.DropIndex("dbo.ArticleArticleTags", new[] { "ArticleTag_ArticleTagID" });
            this.DropIndex("dbo.ArticleArticleTags", new[] { "Article_ArticleID" });
            // RoleNameIndex and UserNameIndex were given explicit names in Up, so they are dropped
            // by name rather than by column.
            this.DropIndex("dbo.AspNetRoles", "RoleNameIndex");
            this.DropIndex("dbo.AspNetUserRoles", new[] { "RoleId" });
            this.DropIndex("dbo.AspNetUserRoles", new[] { "UserId" });
            this.DropIndex("dbo.AspNetUserLogins", new[] { "UserId" });
            this.DropIndex("dbo.AspNetUserClaims", new[] { "UserId" });
            this.DropIndex("dbo.Visits", new[] { "Game_GameID" });
            this.DropIndex("dbo.Videos", new[] { "Game_GameID" });
            this.DropIndex("dbo.Screenshots", new[] { "Game_GameID" });
            this.DropIndex("dbo.Ratings", new[] { "UserID" });
            this.DropIndex("dbo.Ratings", new[] { "GameID" });
            this.DropIndex("dbo.Plots", new[] { "AuthorID" });
            this.DropIndex("dbo.Plots", new[] { "GameID" });
            this.DropIndex("dbo.Interestings", new[] { "AuthorID" });
            this.DropIndex("dbo.Interestings", new[] { "GameID" });
            this.DropIndex("dbo.Games", new[] { "SelectedPlot_PlotID" });
            this.DropIndex("dbo.Games", new[] { "DLCOfGameID" });
            this.DropIndex("dbo.Games", new[] { "DeveloperID" });
            this.DropIndex("dbo.Games", new[] { "PublisherID" });
            this.DropIndex("dbo.Games", new[] { "AgeRestrictionID" });
            this.DropIndex("dbo.Biographers", new[] { "CompanyID" });
            this.DropIndex("dbo.Biographers", new[] { "UserID" });
            this.DropIndex("dbo.AspNetUsers", "UserNameIndex");
            this.DropIndex("dbo.Articles", new[] { "ReviewOfGame_GameID" });
            // With all constraints already gone, join tables are dropped first and principal
            // tables such as Games, Companies and AspNetUsers near the end.
            this.DropTable("dbo.ArticleGames");
            this.DropTable("dbo.ArticleApplicationUsers");
            this.DropTable("dbo.ApplicationUserApplicationUsers");
            this.DropTable("dbo.GameGames");
            this.DropTable("dbo.RatingApplicationUsers");
            this.DropTable("dbo.PlatformGames");
            this.DropTable("dbo.GenreGames");
            this.DropTable("dbo.GameTagGames");
            this.DropTable("dbo.ArticleArticleTags");
            this.DropTable("dbo.TopNews");
            this.DropTable("dbo.AspNetRoles");
            this.DropTable("dbo.Pages");
            this.DropTable("dbo.Events");
            this.DropTable("dbo.AspNetUserRoles");
            this.DropTable("dbo.AspNetUserLogins");
            this.DropTable("dbo.AspNetUserClaims");
            this.DropTable("dbo.Visits");
            this.DropTable("dbo.Videos");
            this.DropTable("dbo.Screenshots");
            this.DropTable("dbo.Ratings");
            this.DropTable("dbo.Plots");
            this.DropTable("dbo.Platforms");
            this.DropTable("dbo.Interestings");
            this.DropTable("dbo.Genres");
            this.DropTable("dbo.GameTags");
            this.DropTable("dbo.Games");
            this.DropTable("dbo.Companies");
            this.DropTable("dbo.Biographers");
            this.DropTable("dbo.AspNetUsers");
            this.DropTable("dbo.ArticleTags");
            this.DropTable("dbo.Articles");
            this.DropTable("dbo.AgeRestrictions");
        }
        
        /// <summary>
        /// Identifies this migration to the runner. Once applied, the same string is recorded in
        /// the migrations history table, so changing it would make the runner treat the migration
        /// as not yet applied.
        /// </summary>
        System.String System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201503271701195_Initial"; }
        }
        
        /// <summary>
        /// Returning null means this class supplies no model snapshot for the state before the
        /// migration.
        /// </summary>
        System.String System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        /// <summary>
        /// Serialized model as of this migration, read from the resource named Target. The runner
        /// compares it with the current model to decide whether model changes are pending.
        /// </summary>
        System.String System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
