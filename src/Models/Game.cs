using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;


namespace ZenmeTix.Models
{
    /// <summary>
    /// Videohra
    /// </summary>
    public class Game
    {
        // základní info
        public int GameID { get; set; }                                 // ID
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Name { get; set; }                                // název
        [Display(Name = "Český název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string NameCz { get; set; }                              // název v češtině
        [Display(Name = "Přidáno")]
        public DateTime DateCreated { get; set; }                       // datum vytvoření
        [DataType(DataType.Date), Display(Name = "Vydáno"), DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}", ApplyFormatInEditMode = true)]
        public Nullable<DateTime> DatePublishing { get; set; }          // datum vydání          
        public Nullable<int> AgeRestrictionID { get; set; }             // věkové omezení
        public virtual AgeRestriction AgeRestriction { get; set; }      // věkové omezení - objekt
        [Required(ErrorMessage = "Toto pole je povinné.")]
        public bool Singleplayer { get; set; }                          // singleplayer
        [Required(ErrorMessage = "Toto pole je povinné.")]
        public bool Multiplayer { get; set; }                           // multiplayer
        [Required(ErrorMessage = "Toto pole je povinné.")]
        public bool Coop { get; set; }                                  // kooperativní mpd
        [Required(ErrorMessage = "Toto pole je povinné.")]
        public bool CzechLocalization { get; set; }                     // česká lokalizace
        [Required]
        public double TotalRating { get; set; }                         // celkové ratingové skóre 0-100
        [Required]
        public int PublisherID { get; set; }                            // Vydavatel - ID
        public virtual Company Publisher { get; set; }                  // Vydavatel - prvek
        [Required]
        public int DeveloperID { get; set; }                            // Vývojář - ID
        public virtual Company Developer { get; set; }                  // Vývojář - prvek
        public string Homepage { get; set; }                            // Domovská stránka
        public string MinimalHardware { get; set; }                     // Minimální konfigurace
        public Nullable<int> SelectedPlotID { get; set; }               // Vybraná zápletka - ID
        public virtual Plot SelectedPlot { get; set; }                  // Vybraná zápletka - prvek
        public virtual List<Plot> Plots { get; set; }                   // Zápletky
        /// <summary>
        /// This is null for a standalone game; otherwise it holds the ID of the game this DLC
        /// belongs to.
        /// </summary>
        public Nullable<int> DLCOfGameID { get; set; }                  // ID hry, které toto DLC patří
        public virtual Game DLCOfGame { get; set; }                     // Hra, které toto DLC patří

        // foreign keys
        public virtual Article Review { get; set; }                     // recenze
        public virtual List<Platform> Platforms { get; set; }           // platformy
        public virtual List<GameTag> GameTags { get; set; }             // tagy
        /// <summary>
        /// RelateGames and RelatedGames are the two directions of one many-to-many relation between
        /// games.
        /// </summary>
        public virtual List<Game> RelateGames { get; set; }             // uživatelem určené související hry
        public virtual List<Game> RelatedGames { get; set; }            // uživatelem určené inverzní související hry
        public virtual List<Game> DLCs { get; set; }                    // DLC této hry
        public virtual List<Genre> Genres { get; set; }                 // žánry
        public virtual List<Article> Articles { get; set; }             // články
        public virtual List<Rating> Ratings { get; set; }               // uživatelská hodnocení
        public virtual List<Video> Videos { get; set; }                 // videa
        public virtual List<Screenshot> Screenshots { get; set; }       // obrázky
        public virtual List<Interesting> Interestings { get; set; }     // zajímavosti
        public virtual List<Visit> Visits { get; set; }

        public bool hasImage { get; set; }                              // Stažený titulní obrázek

        public Game()
        {
            // This is local time at construction. Entity Framework overwrites it with the stored
            // value when loading an existing game.
            DateCreated = DateTime.Now;
            // -1 marks a game with no computed score yet; real scores fall between 0 and 100.
            TotalRating = -1;
            // Collections start empty so the Count checks in the methods below never hit null on a
            // new game.
            DLCs = new List<Game>();
            Platforms = new List<Platform>();
            RelatedGames = new List<Game>();
            RelateGames = new List<Game>();
            Genres = new List<Genre>();
            Articles = new List<Article>();
            Screenshots = new List<Screenshot>();
            Videos = new List<Video>();
            Interestings = new List<Interesting>();
            GameTags = new List<GameTag>();
            Plots = new List<Plot>();
            Ratings = new List<Rating>();
            Visits = new List<Visit>();
            hasImage = false;
        }

        /// <summary>
        /// Zda je hra v tomhle případě vydaná
        /// </summary>
        public bool isPublished()
        {
            // A missing release date means unreleased. A date equal to now already counts as
            // released.
            return this.DatePublishing.HasValue && this.DatePublishing.Value <= DateTime.Now;
        }

        /// <summary>
        /// Počty návštěv za posledních 7 dní
        /// </summary>
        public int lastWeekVisits()
        {
            // Every visit is enumerated and filtered in memory, so the cost grows with the whole
            // visit history.
            return this.Visits.Where(a => a.isInLastWeek()).Count();
        }

        /// <summary>
        /// Počet hodnocení
        /// </summary>
        public int numberOfRatings()
        {
            return this.Ratings.Count;
        }

        /// <summary>
        /// Zda má hra dost hodnocení aby byla ohodnocena
        /// </summary>
        public bool hasEnoughRatings()
        {
            // Ratings with Rate -1 carry no score and are ignored. A single scored rating is
            // enough.
            return this.Ratings.Where(a => a.Rate != -1).Count() > 0;
        }

        /// <summary>
        /// Datum vydání ve slovním vyjádření
        /// </summary>
        public string getStringPublishDate()
        {
            // Day and month are written without leading zeros; an unknown date gives "neznámé".
            return this.DatePublishing.HasValue ? this.DatePublishing.Value.ToString("d.M.yyyy") : "neznámé";
        }

        /// <summary>
        /// Název první sekce
        /// </summary>
        public string getFirstSection()
        {
            // Sections are tried in this fixed order and the first one with content wins. Because
            // hasCommentaries is true for every released game, the later branches are reached only
            // for unreleased or undated games without written commentary. With nothing present, it
            // still falls back to comments.
            if (this.hasCommentaries()) return "Komentáře";
            else if (this.hasArticles()) return "Články";
            else if (this.hasScreenshots()) return "Screeny";
            else if (this.hasVideos()) return "Videa";
            else if (this.hasInterestings()) return "Zajímavosti";
            else return "Komentáře";
        }

        /// <summary>
        /// Přiřadí hře barvu na základě hodnocení
        /// </summary>
        /// <returns>Vrací barvu: subtile/light_grey, blue, dark_grey, red</returns>
        public string getColor()
        {
            // A game stays grey when its release date is now or later, or when no rating carries a
            // score. An unknown release date alone does not force grey.
            if ((this.DatePublishing.HasValue && this.DatePublishing.Value.CompareTo(DateTime.Now) >= 0) || !this.hasEnoughRatings()) return "light_grey";
            else
            {
                // The bands are 70 and above red, 35 up to just under 70 blue, and below 35 dark
                // grey. For example, 69.9 gives blue.
                if (this.TotalRating >= 70) // red
                {
                    return "red";
                }
                else if (this.TotalRating >= 35) // blue
                {
                    return "blue";
                }
                else // dark_grey
                {
                    return "dark_grey";
                }
            }
        }

        /// <summary>
        /// Zda je hra DLC jiné hry
        /// </summary>
        public bool isDLC()
        {
            // This tests the navigation property rather than DLCOfGameID, so it relies on
            // DLCOfGame being loaded.
            return this.DLCOfGame != null;
        }

        /// <summary>
        /// Zda hra má nějaké DLC
        /// </summary>
        public bool hasDLCs()
        {
            return this.DLCs.Count > 0;
        }

        /// <summary>
        /// Zda hra má nějaký komentář
        /// </summary>
        public bool hasCommentaries()
        {
            // Every released game counts as having comments, even with no written commentary. So
            // the comments section is always offered once the release date has passed.
            return this.Ratings.Where(a => !string.IsNullOrEmpty(a.Commentary)).Count() > 0 || (this.isPublished() && this.DatePublishing.Value <= DateTime.Now);
        }

        /// <summary>
        /// Zda má hra nějaké články
        /// </summary>
        public bool hasArticles()
        {
            return this.Articles.Count > 0;
        }

        /// <summary>
        /// Zda má hra recenzi.
        /// </summary>
        public bool hasReview()
        {
            // A review counts only once it has a publish date that is not in the future.
            return this.Review != null && this.Review.Date_Published.HasValue && this.Review.Date_Published.Value <= DateTime.Now;
        }

        /// <summary>
        /// Zda se má vypsat sekce s obrázky
        /// </summary>
        /// <returns>vrátí true, pokud se má obrázek zobrazit</returns>
        public bool hasScreenshots()
        {
            return this.Screenshots.Count > 0;
        }

        /// <summary>
        /// Zda se má vypsat sekce Videa u hry
        /// </summary>
        /// <returns>vrátí true, pokud se mají vypsat videa</returns>
        public bool hasVideos()
        {
            return this.Videos.Count > 0;
        }

        /// <summary>
        /// Zda se mají vypsat zajímavosti pro hru
        /// </summary>
        /// <returns>vrátí true pokud existuje zajímavost</returns>
        public bool hasInterestings()
        {
            return this.Interestings.Count > 0;
        }

        public string getPicPathEnd()
        {
            // Only the flag decides the path. An image named by GameID has to exist whenever
            // hasImage is true.
            return this.hasImage ? this.GameID + "" : "default";
        }

        /// <summary>
        /// Zkrácení názvu
        /// </summary>
        /// <param name="maxLength">Maximální délka</param>
        /// <returns>Zkrácený název nebo normální (pokud nepřesahuje maximální délku)</returns>
        public string getTruncatedName(int maxLength)
        {
            // The result can be up to maxLength + 3 characters long. A 10-character name with
            // maxLength 6 gives 6 characters plus "...", 9 in total. A negative maxLength or a
            // null Name throws.
            return (this.Name.Length <= maxLength ? this.Name : this.Name.Substring(0, maxLength) + "...");
        }
    }

    /// <summary>
    /// Tag
    /// </summary>
    public class GameTag
    {
        public int GameTagID { get; set; }
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Name { get; set; }
        public virtual List<Game> Games { get; set; }
        public GameTag()
        {
            Games = new List<Game>();
        }
    }

    /// <summary>
    /// Žánr hry
    /// </summary>
    public class Genre
    {
        public int GenreID { get; set; }                    // genreid      INT
        [Required(ErrorMessage = "Toto pole je povinné."), Display(Name = "Název")]
        public string Name { get; set; }                    // name         string
        public virtual List<Game> Games { get; set; }       // games        list

        public Genre()
        {

        }
    }
}
