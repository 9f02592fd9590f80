namespace ZenmeTix.Migrations
{
    using System;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Initial : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(Initial));

        public override void Down()
        {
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
        
        System.String System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201503271701195_Initial"; }
        }
        
        System.String System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        System.String System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
