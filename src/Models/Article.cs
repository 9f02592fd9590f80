/*
 * Article entity and its tags. A new article stamps its creation time and stays unpublished while
 * Date_Published is null. Publish sets that date, and isPublishable tells whether the texts are
 * filled in. Authors, tags and related games are many-to-many relations set up in the database
 * context, and the lists start empty so items can be added before the first save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ZenmeTix.Models
{
    /// <summary>
    /// Článek nebo recenze
    /// </summary>
    public class Article
    {
        public int ArticleID { get; set; }                                      // ID
        [Display(Name = "Titulek"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Title { get; set; }                                       // titulek
        [Display(Name = "Anotace"), DataType(DataType.MultilineText)]
        public string Annotation { get; set; }                                  // anotace
        [Display(Name = "Tělo"), DataType(DataType.MultilineText)]
        public string Body { get; set; }                                        // tělo článku
        [Display(Name = "Vytvořeno")]
        public DateTime Date_Created { get; set; }                              // datum vytvoření
        [Display(Name = "Vydáno")]
        public Nullable<DateTime> Date_Published { get; set; }                  // datum vydání, null = nevydáno

        public virtual Game ReviewOfGame { get; set; }                          // recenzovaná hra
        public virtual List<ApplicationUser> Authors { get; set; }              // autoři
        public virtual List<ArticleTag> ArticleTags { get; set; }               // tagy
        public virtual List<Game> RelatedGames { get; set; }                    // související hry

        /// <summary>
        /// Runs for every new instance; when EF loads a row it sets the stored values afterwards,
        /// so the local-time stamp lasts only for articles not yet saved.
        /// </summary>
        public Article()
        {
            Date_Created = DateTime.Now;
            Authors = new List<ApplicationUser>();
            ArticleTags = new List<ArticleTag>();
            RelatedGames = new List<Game>();
        }

        /// <summary>
        /// Zda lze článek vydat: musí mít titulek, anotaci a tělo
        /// </summary>
        public bool isPublishable()
        {
            // Text made only of whitespace counts as missing, so a Body of "  " keeps the article
            // unpublishable.
            return !string.IsNullOrWhiteSpace(this.Title) && !string.IsNullOrWhiteSpace(this.Annotation) && !string.IsNullOrWhiteSpace(this.Body);
        }

        /// <summary>
        /// Vydání s aktuálním časem
        /// </summary>
        public void Publish()
        {
            this.Publish(DateTime.Now);
        }

        /// <summary>
        /// Vydání k danému času
        /// </summary>
        public void Publish(DateTime date)
        {
            this.Date_Published = date;
        }
    }

    /// <summary>
    /// Tag článku
    /// </summary>
    public class ArticleTag
    {
        public int ArticleTagID { get; set; }
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Name { get; set; }
        public virtual List<Article> Articles { get; set; }

        public ArticleTag()
        {
            Articles = new List<Article>();
        }
    }
}
