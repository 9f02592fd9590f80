/*
 * Site-wide content entities not tied to a game: events, headline news whose image file is named
 * by its ID, and static pages. Creation dates default to local time when an object is constructed
 * and are replaced by the stored value when EF loads a row.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZenmeTix.Models
{
    /// <summary>
    /// Událost (herní akce, výstava, vydání)
    /// </summary>
    public class Event
    {
        public int EventID { get; set; }                                        // ID
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Name { get; set; }                                        // název
        [Display(Name = "Popis"), DataType(DataType.MultilineText)]
        public string Description { get; set; }                                 // popis
        /// <summary>
        /// Nullable so an event can be listed before its date is known; shown and edited as
        /// yyyy-MM-dd for HTML date inputs.
        /// </summary>
        [DataType(DataType.Date), Display(Name = "Datum konání"), DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}", ApplyFormatInEditMode = true)]
        public Nullable<DateTime> Date { get; set; }                            // datum konání
        [Display(Name = "Přidáno")]
        public DateTime DateAdded { get; set; }                                 // datum přidání

        public Event()
        {
            DateAdded = DateTime.Now;
        }
    }

    /// <summary>
    /// Hlavní novinka, obrázek ~/Content/ImagesDB/TopNews/{TopNewsID}.png
    /// </summary>
    public class TopNews
    {
        /// <summary>
        /// The database assigns this on save, and the headline image is looked up by it, so the
        /// file can be stored only after the entity is saved.
        /// </summary>
        public int TopNewsID { get; set; }                                      // ID
        [Display(Name = "Titulek"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Title { get; set; }                                       // titulek
        [Display(Name = "Odkaz"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Link { get; set; }                                        // odkaz
        [Display(Name = "Přidáno")]
        public DateTime Date { get; set; }                                      // datum přidání

        public TopNews()
        {
            Date = DateTime.Now;
        }
    }

    /// <summary>
    /// Statická stránka
    /// </summary>
    public class Page
    {
        /// <summary>
        /// Pages have no date and no relations; only Title is required, so a page may have empty
        /// Text.
        /// </summary>
        public int PageID { get; set; }
        [Display(Name = "Titulek"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Title { get; set; }
        [Display(Name = "Text"), DataType(DataType.MultilineText)]
        public string Text { get; set; }
    }
}
