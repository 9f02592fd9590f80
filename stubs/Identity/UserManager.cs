// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity), which is not served here:
// users found and created with PBKDF2-hashed passwords, roles, and the claims identity of a signed-in user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";
    }

    public static class IdentityExtensions
    {
        /// <summary>
        /// ID přihlášeného uživatele (claim NameIdentifier), null pro nepřihlášeného
        /// </summary>
        public static string GetUserId(this IIdentity identity)
        {
            var claim = (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier);
            return claim?.Value;
        }
    }

    public class IdentityResult
    {
        public bool Succeeded { get; private set; }
        public IEnumerable<string> Errors { get; private set; }

        public IdentityResult(params string[] errors)
        {
            Errors = errors;
            Succeeded = errors.Length == 0;
        }

        public static IdentityResult Success
        {
            get { return new IdentityResult(); }
        }
    }

    public class UserManager<TUser> where TUser : IdentityUser
    {
        private const int MinimalPasswordLength = 6;
        private readonly UserStore<TUser> store;

        public UserManager(UserStore<TUser> store)
        {
            this.store = store;
        }

        public IQueryable<TUser> Users
        {
            get { return store.Context.Set<TUser>(); }
        }

        private IQueryable<IdentityRole> Roles
        {
            get { return store.Context.Set<IdentityRole>(); }
        }

        public TUser FindById(string userId)
        {
            return userId == null ? null : store.Context.Set<TUser>().Find(userId);
        }

        public TUser FindByName(string userName)
        {
            return Users.FirstOrDefault(u => u.UserName == userName);
        }

        /// <summary>
        /// Uživatel podle jména a hesla, null při neshodě
        /// </summary>
        public TUser Find(string userName, string password)
        {
            var user = FindByName(userName);
            return user != null && VerifyPassword(user.PasswordHash, password) ? user : null;
        }

        public IdentityResult Create(TUser user, string password)
        {
            if (string.IsNullOrWhiteSpace(user.UserName))
                return new IdentityResult("Jméno nesmí být prázdné.");
            if (FindByName(user.UserName) != null)
                return new IdentityResult("Jméno " + user.UserName + " je již obsazené.");
            if (password == null || password.Length < MinimalPasswordLength)
                return new IdentityResult("Heslo musí mít alespoň " + MinimalPasswordLength + " znaků.");

            user.PasswordHash = HashPassword(password);
            user.SecurityStamp = Guid.NewGuid().ToString();
            store.Context.Set<TUser>().Add(user);
            store.Context.SaveChanges();
            return IdentityResult.Success;
        }

        public bool IsInRole(string userId, string role)
        {
            return Roles.Any(r => r.Name == role && r.Users.Any(u => u.UserId == userId));
        }

        /// <summary>
        /// Returns a failed result for an unknown role and Success when the user already has it;
        /// ASP.NET Identity throws for an unknown role and fails with an "already in role" error.
        /// </summary>
        public IdentityResult AddToRole(string userId, string role)
        {
            var found = Roles.FirstOrDefault(r => r.Name == role);
            if (found == null)
                return new IdentityResult("Role " + role + " neexistuje.");
            if (!IsInRole(userId, role))
            {
                store.Context.Set<IdentityUserRole>().Add(new IdentityUserRole { UserId = userId, RoleId = found.Id });
                store.Context.SaveChanges();
            }
            return IdentityResult.Success;
        }

        /// <summary>
        /// Succeeds even when the user isn't in the role, where ASP.NET Identity returns a failure.
        /// </summary>
        public IdentityResult RemoveFromRole(string userId, string role)
        {
            var userRole = store.Context.Set<IdentityUserRole>().FirstOrDefault(ur => ur.UserId == userId && Roles.Any(r => r.Id == ur.RoleId && r.Name == role));
            if (userRole != null)
            {
                store.Context.Set<IdentityUserRole>().Remove(userRole);
                store.Context.SaveChanges();
            }
            return IdentityResult.Success;
        }

        /// <summary>
        /// Identita s ID, jménem a rolemi uživatele
        /// </summary>
        public Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            // Adds only ID, name and role claims; ASP.NET Identity also adds an identity-provider
            // claim and the security stamp.
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            foreach (var role in Roles.Where(r => r.Users.Any(u => u.UserId == user.Id)).Select(r => r.Name).ToList())
                identity.AddClaim(new Claim(ClaimTypes.Role, role));
            return Task.FromResult(identity);
        }

        /// <summary>
        /// Stores salt plus a 32-byte PBKDF2 key at 10000 iterations with no leading format byte,
        /// unlike the library's default hasher (0 byte, salt, 1000 iterations), so hashes from one
        /// don't verify in the other.
        /// </summary>
        private static string HashPassword(string password)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
                return Convert.ToBase64String(salt.Concat(pbkdf2.GetBytes(32)).ToArray());
        }

        private static bool VerifyPassword(string passwordHash, string password)
        {
            if (string.IsNullOrEmpty(passwordHash) || password == null)
                return false;
            var stored = Convert.FromBase64String(passwordHash);
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, stored.Take(16).ToArray(), 10000))
                return pbkdf2.GetBytes(32).SequenceEqual(stored.Skip(16));
        }
    }
}
