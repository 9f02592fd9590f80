/*
 * Form model for editing a user's profile. The second constructor fills it from an ApplicationUser
 * for display, and the posted form brings back the edited values and an optional uploaded image.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace ZenmeTix.Models
{
    /// <summary>
    /// Úprava profilu uživatele
    /// </summary>
    public class EditProfileViewModel
    {
        [Display(Name = "Jméno")]
        public string RealName { get; set; }
        /// <summary>
        /// ISO format also in edit mode, which an HTML date input needs in order to show the stored
        /// value.
        /// </summary>
        [DataType(DataType.Date), Display(Name = "Narozen"), DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}", ApplyFormatInEditMode = true)]
        public Nullable<DateTime> Born { get; set; }
        [Display(Name = "Muž")]
        public Nullable<bool> Sex { get; set; }
        [Display(Name = "Město")]
        public string City { get; set; }
        [Display(Name = "Zobrazit e-mail")]
        public bool ShowMail { get; set; }
        public string Facebook { get; set; }
        public string Twitter { get; set; }
        public string Xbox { get; set; }
        public string Playstation { get; set; }
        public string Steam { get; set; }
        [Display(Name = "O mně"), DataType(DataType.MultilineText)]
        public string ProfileContent { get; set; }
        [Display(Name = "Obrázek (PNG)")]
        public HttpPostedFileBase File { get; set; }

        /// <summary>
        /// Needed by MVC model binding, which creates the model before filling it from the form.
        /// </summary>
        public EditProfileViewModel()
        {
        }

        /// <summary>
        /// Copies every editable field except File, which exists only on upload; a null user throws
        /// NullReferenceException.
        /// </summary>
        public EditProfileViewModel(ApplicationUser user)
        {
            RealName = user.RealName;
            Born = user.Born;
            Sex = user.Sex;
            City = user.City;
            ShowMail = user.ShowMail;
            Facebook = user.Facebook;
            Twitter = user.Twitter;
            Xbox = user.Xbox;
            Playstation = user.Playstation;
            Steam = user.Steam;
            ProfileContent = user.ProfileContent;
        }
    }
}
