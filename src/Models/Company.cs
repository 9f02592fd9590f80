/*
 * Company entity, which may have developed games, published them, or both, plus biographies of
 * companies written by users. Games point to a company through two required keys, so each company
 * keeps two separate lists, and Portfolio merges them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ZenmeTix.Models
{
    /// <summary>
    /// Firma - vývojář nebo vydavatel
    /// </summary>
    public class Company
    {
        public int CompanyID { get; set; }                                      // ID
        [Display(Name = "Název"), Required(ErrorMessage = "Toto pole je povinné.")]
        public string Name { get; set; }                                        // název
        [Display(Name = "Domovská stránka")]
        public string Homepage { get; set; }                                    // domovská stránka
        [Display(Name = "Popis"), DataType(DataType.MultilineText)]
        public string Description { get; set; }                                 // popis
        [Display(Name = "Přidáno")]
        public DateTime DateAdded { get; set; }                                 // datum přidání

        public virtual List<Game> GamesDeveloped { get; set; }                  // vyvinuté hry
        public virtual List<Game> GamesPublished { get; set; }                  // vydané hry
        public virtual List<Biographer> Biographies { get; set; }               // biografie

        /// <summary>
        /// Dates are local time at construction; for a loaded row EF replaces them with the stored
        /// value.
        /// </summary>
        public Company()
        {
            DateAdded = DateTime.Now;
            GamesDeveloped = new List<Game>();
            GamesPublished = new List<Game>();
            Biographies = new List<Biographer>();
        }

        /// <summary>
        /// Portfolio - hry, které firma vyvinula nebo vydala
        /// </summary>
        public List<Game> Portfolio()
        {
            // Union keeps the developed games first and adds published ones not already present
            // under Game's default equality: developed {A, B} and published {B, C} give {A, B, C}.
            // Both lists are virtual, so they may be lazily loaded by this call.
            return this.GamesDeveloped.Union(this.GamesPublished).ToList();
        }
    }

    /// <summary>
    /// Biografie firmy od uživatele
    /// </summary>
    public class Biographer
    {
        /// <summary>
        /// A biography links one user, by string key, to one company, by int key; UserID is
        /// Required, so it can't be saved without an author.
        /// </summary>
        public int BiographerID { get; set; }                                   // ID
        [Required]
        public string UserID { get; set; }                                      // autor - ID
        public virtual ApplicationUser User { get; set; }                       // autor
        public int CompanyID { get; set; }                                      // firma - ID
        public virtual Company Company { get; set; }                            // firma
        [Display(Name = "Text"), Required(ErrorMessage = "Toto pole je povinné."), DataType(DataType.MultilineText)]
        public string Text { get; set; }                                        // text biografie
        [Display(Name = "Datum")]
        public DateTime Date { get; set; }                                      // datum

        public Biographer()
        {
            Date = DateTime.Now;
        }
    }
}
