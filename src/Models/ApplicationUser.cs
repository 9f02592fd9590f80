/*
 * Holds an Identity user's profile fields and Entity Framework navigation lists, with helpers that
 * derive the user's age and avatar file name and build a cookie claims identity. The constructor
 * creates all eight lists empty, so callers can add to them without null checks. Age reads Born
 * against the local clock. getAvatarPathEnd depends on hasImage, which starts false.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace ZenmeTix.Models
{
    /// <summary>
    /// Uživatelský účet
    /// </summary>
    public class ApplicationUser : IdentityUser
    {
        public string RealName { get; set; }
        public int Cash { get; set; }
        public Nullable<DateTime> Born { get; set; }
        public Nullable<bool> Sex { get; set; }
        public string City { get; set; }
        public string Facebook { get; set; }
        public string Twitter { get; set; }
        public string Xbox { get; set; }
        public string Playstation { get; set; }
        public string Steam { get; set; }
        public bool ShowMail { get; set; }
        public string ProfileContent { get; set; }

        public virtual List<Article> Articles { get; set; }
        public virtual List<ApplicationUser> FollowedBy { get; set; }
        public virtual List<ApplicationUser> Following { get; set; }
        public virtual List<Rating> Ratings { get; set; }
        public virtual List<Interesting> Interestings { get; set; }
        public virtual List<Plot> Plots { get; set; }
        public virtual List<Biographer> Biographies { get; set; }
        public virtual List<Rating> ThumbUpped { get; set; }

        /// <summary>
        /// Starts false in the constructor, so getAvatarPathEnd returns "default" until this is
        /// set.
        /// </summary>
        public bool hasImage { get; set; }

        public ApplicationUser()
        {
            this.Articles = new List<Article>();
            this.FollowedBy = new List<ApplicationUser>();
            this.Following = new List<ApplicationUser>();
            this.Ratings = new List<Rating>();
            this.Interestings = new List<Interesting>();
            this.Plots = new List<Plot>();
            this.Biographies = new List<Biographer>();
            this.hasImage = false;
            this.ShowMail = false;

            // ThumbUpped is a second Rating list, separate from Ratings, and is also created
            // empty.
            this.ThumbUpped = new List<Rating>();
        }

        /// <summary>
        /// Vrací věk
        /// </summary>
        /// <returns>Stáří uživatele</returns>
        public int Age()
        {
            // A missing birth date gives -1, so callers must treat negative values as unknown
            // rather than as an age.
            if (!this.Born.HasValue) return -1;

            // Local time is used, so the birthday turns over at local midnight.
            DateTime now = DateTime.Now;
            DateTime born = this.Born.Value;

            // The year difference is one too high until this year's birthday passes. For example,
            // born 2000-05-20 and now 2024-05-10 gives 24. The month is equal and 10 < 20, so the
            // next check lowers it to 23.
            int age = now.Year - born.Year;
            if (now.Month < born.Month || (now.Month == born.Month && now.Day < born.Day))
                age--;

            return age;
        }

        /// <summary>
        /// Vrací respektivní cestu k obrázku na základě hasImage
        /// </summary>
        /// <returns>ID uživatele nebo "default"</returns>
        public string getAvatarPathEnd()
        {
            // The user Id is returned only when hasImage is true; otherwise the fixed name
            // "default" is returned.
            return this.hasImage ? this.Id : "default";
        }

        /// <summary>
        /// Generate user identity
        /// </summary>
        public async Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<ApplicationUser> manager)
        {
            // Note the authenticationType must match the one defined in CookieAuthenticationOptions.AuthenticationType
            var userIdentity = await manager.CreateIdentityAsync(this, DefaultAuthenticationTypes.ApplicationCookie);
            // Add custom user claims here
            return userIdentity;
        }
    }
}
