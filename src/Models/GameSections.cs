/*
 * Entities for the sections of a game page: ratings with comments, trivia and plot texts with
 * their authors, plus platforms, age ratings, videos, screenshots and page visits. Each type that
 * records a date sets it to local time in its constructor, and EF overwrites it with the stored
 * value when loading a row. The relations of Rating and Plot to users and games are configured in
 * the database context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ZenmeTix.Models
{
    /// <summary>
    /// Uživatelské hodnocení a komentář hry
    /// </summary>
    public class Rating
    {
        public int RatingID { get; set; }                                       // ID
        public int GameID { get; set; }                                         // hra - ID
        public virtual Game Game { get; set; }                                  // hra
        /// <summary>
        /// The user key is a required string, so a rating can't be saved without its author.
        /// </summary>
        [Required]
        public string UserID { get; set; }                                      // uživatel - ID
        public virtual ApplicationUser User { get; set; }                       // uživatel
        [Display(Name = "Hodnocení")]
        public int Rate { get; set; }                                           // -1 = nehodnoceno, jinak 1-5
        [Display(Name = "Komentář")]
        public string Commentary { get; set; }                                  // komentář
        [Display(Name = "Datum")]
        public DateTime Date { get; set; }                                      // datum
        /// <summary>
        /// Many-to-many with users, kept apart from the author relation by the context; its count
        /// is the number of thumbs up.
        /// </summary>
        public virtual List<ApplicationUser> ThumbsUpers { get; set; }         // kdo dal palec nahoru

        public Rating()
        {
            // Starts at -1, so a rating that holds only a commentary reads as unrated until a
            // score is set.
            Rate = -1;
            Date = DateTime.Now;
            ThumbsUpers = new List<ApplicationUser>();
        }
    }

    /// <summary>
    /// Zajímavost ke hře
    /// </summary>
    public class Interesting
    {
        public int InterestingID { get; set; }                                  // ID
        public int GameID { get; set; }                                         // hra - ID
        public virtual Game Game { get; set; }                                  // hra
        [Required]
        public string AuthorID { get; set; }                                    // autor - ID
        public virtual ApplicationUser Author { get; set; }                     // autor
        [Display(Name = "Text"), Required(ErrorMessage = "Toto pole je povinné."), DataType(DataType.MultilineText)]
        public string Text { get; set; }                                        // text
        [Display(Name = "Datum")]
        public DateTime Date { get; set; }                                      // datum

        public Interesting()
        {
            Date = DateTime.Now;
        }
    }

    /// <summary>
    /// Dějová zápletka hry
    /// </summary>
    public class Plot
    {
        public int PlotID { get; set; }                                         // ID
        /// <summary>
        /// Required owner game, paired with Game.Plots; the game may also point to one of its plots
        /// as the selected one.
        /// </summary>
        public int GameID { get; set; }                                         // hra - ID
        public virtual Game Game { get; set; }                                  // hra
        [Required]
        public string AuthorID { get; set; }                                    // autor - ID
        public virtual ApplicationUser Author { get; set; }                     // autor
        [Display(Name = "Text"), Required(ErrorMessage = "Toto pole je povinné."), DataType(DataType.MultilineText)]
        public string Text { get; set; }                                        // text
        [Display(Name = "Datum")]
        public DateTime Date { get; set; }                                      // datum

        public Plot()
        {
            Date = DateTime.Now;
        }
    }

    /// <summary>
    /// Herní platforma
    /// </summary>
    public class Platform
    {
        public int PlatformID { get; set; }
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Name { get; set; }
        public virtual List<Game> Games { get; set; }

        public Platform()
        {
            Games = new List<Game>();
        }
    }

    /// <summary>
    /// Věkové omezení
    /// </summary>
    public class AgeRestriction
    {
        public int AgeRestrictionID { get; set; }
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Video ke hře
    /// </summary>
    public class Video
    {
        public int VideoID { get; set; }                                        // ID
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Title { get; set; }                                       // název
        [Display(Name = "Odkaz"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Link { get; set; }                                        // odkaz na video
        [Display(Name = "Přidáno")]
        public DateTime Date { get; set; }                                      // datum přidání

        public Video()
        {
            Date = DateTime.Now;
        }
    }

    /// <summary>
    /// Obrázek ze hry, soubor ~/Content/ImagesDB/Screenshots/{ScreenshotID}.jpg
    /// </summary>
    public class Screenshot
    {
        /// <summary>
        /// The ID also names the image file, and the database assigns it on save, so the file can
        /// be written only after the entity is saved.
        /// </summary>
        public int ScreenshotID { get; set; }                                   // ID
        [Display(Name = "Popisek")]
        public string Title { get; set; }                                       // popisek
        [Display(Name = "Přidáno")]
        public DateTime Date { get; set; }                                      // datum přidání

        public Screenshot()
        {
            Date = DateTime.Now;
        }
    }

    /// <summary>
    /// Návštěva stránky hry
    /// </summary>
    public class Visit
    {
        public int VisitID { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// A visit is stamped at creation, so constructing one records the moment of the page view.
        /// </summary>
        public Visit()
        {
            Date = DateTime.Now;
        }

        /// <summary>
        /// Zda návštěva proběhla v posledních 7 dnech
        /// </summary>
        public bool isInLastWeek()
        {
            // True when Date is no more than 7 days before now, boundary included: with now at
            // noon on the 10th, a visit at noon on the 3rd counts and one a second earlier does
            // not. Both sides are local time.
            return this.Date >= DateTime.Now.AddDays(-7);
        }
    }
}
