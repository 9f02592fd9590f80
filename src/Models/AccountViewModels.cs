/*
 * Form models for signing in and registering. Their attributes give MVC model validation the Czech
 * labels and error messages, and registration adds an e-mail format check and a password
 * confirmation.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenmeTix.Models
{
    public class LoginViewModel
    {
        [Required(ErrorMessage = "Toto pole je povinné."), Display(Name = "Uživatelské jméno")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "Toto pole je povinné."), DataType(DataType.Password), Display(Name = "Heslo")]
        public string Password { get; set; }
    }

    public class RegisterViewModel
    {
        [Required(ErrorMessage = "Toto pole je povinné."), Display(Name = "Uživatelské jméno")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "Toto pole je povinné."), EmailAddress(ErrorMessage = "Neplatná e-mailová adresa."), Display(Name = "E-mail")]
        public string Email { get; set; }

        [Required(ErrorMessage = "Toto pole je povinné."), DataType(DataType.Password), Display(Name = "Heslo")]
        public string Password { get; set; }

        /// <summary>
        /// Not Required on its own. Compare finds the property named "Password" by string and fails
        /// whenever the two values differ, so an empty confirmation against "abc123" is rejected;
        /// renaming Password breaks the check.
        /// </summary>
        [DataType(DataType.Password), Display(Name = "Potvrzení hesla"), Compare("Password", ErrorMessage = "Hesla se neshodují.")]
        public string ConfirmPassword { get; set; }
    }
}
