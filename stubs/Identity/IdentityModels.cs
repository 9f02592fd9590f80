// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.EntityFramework), which is not served here:
// the user, role and login entities and the context with the AspNet* tables, only what the site calls.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Annotations;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Has only the properties the site uses; ASP.NET Identity's user also carries e-mail
    /// confirmation, phone, two-factor and lockout fields, which this stub's AspNetUsers table
    /// lacks.
    /// </summary>
    public class IdentityUser
    {
        public virtual string Id { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Email { get; set; }
        public virtual string PasswordHash { get; set; }
        public virtual string SecurityStamp { get; set; }
        public virtual ICollection<IdentityUserRole> Roles { get; private set; }
        public virtual ICollection<IdentityUserClaim> Claims { get; private set; }
        public virtual ICollection<IdentityUserLogin> Logins { get; private set; }

        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
            Roles = new List<IdentityUserRole>();
            Claims = new List<IdentityUserClaim>();
            Logins = new List<IdentityUserLogin>();
        }

        public IdentityUser(string userName) : this()
        {
            UserName = userName;
        }
    }

    public class IdentityRole
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<IdentityUserRole> Users { get; private set; }

        public IdentityRole()
        {
            Id = Guid.NewGuid().ToString();
            Users = new List<IdentityUserRole>();
        }

        public IdentityRole(string name) : this()
        {
            Name = name;
        }
    }

    public class IdentityUserRole
    {
        public virtual string UserId { get; set; }
        public virtual string RoleId { get; set; }
    }

    public class IdentityUserClaim
    {
        public virtual int Id { get; set; }
        public virtual string UserId { get; set; }
        public virtual string ClaimType { get; set; }
        public virtual string ClaimValue { get; set; }
    }

    public class IdentityUserLogin
    {
        public virtual string LoginProvider { get; set; }
        public virtual string ProviderKey { get; set; }
        public virtual string UserId { get; set; }
    }

    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public DbSet<TUser> Users { get; set; }
        public DbSet<IdentityRole> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            var user = modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
            user.HasMany(u => u.Roles).WithRequired().HasForeignKey(r => r.UserId);
            user.HasMany(u => u.Claims).WithRequired().HasForeignKey(c => c.UserId);
            user.HasMany(u => u.Logins).WithRequired().HasForeignKey(l => l.UserId);
            user.Property(u => u.UserName).IsRequired().HasMaxLength(256)
                .HasColumnAnnotation("Index", new IndexAnnotation(new IndexAttribute("UserNameIndex") { IsUnique = true }));
            user.Property(u => u.Email).HasMaxLength(256);

            modelBuilder.Entity<IdentityUserRole>().HasKey(r => new { r.UserId, r.RoleId }).ToTable("AspNetUserRoles");
            modelBuilder.Entity<IdentityUserLogin>().HasKey(l => new { l.LoginProvider, l.ProviderKey, l.UserId }).ToTable("AspNetUserLogins");
            modelBuilder.Entity<IdentityUserClaim>().ToTable("AspNetUserClaims");

            var role = modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles");
            role.Property(r => r.Name).IsRequired().HasMaxLength(256)
                .HasColumnAnnotation("Index", new IndexAnnotation(new IndexAttribute("RoleNameIndex") { IsUnique = true }));
            role.HasMany(r => r.Users).WithRequired().HasForeignKey(r => r.RoleId);
        }
    }

    /// <summary>
    /// Only holds the context, which the UserManager stub queries directly; the library's UserStore
    /// also implements the user, password, role and claim store operations.
    /// </summary>
    public class UserStore<TUser> where TUser : IdentityUser
    {
        public DbContext Context { get; private set; }

        public UserStore(DbContext context)
        {
            Context = context;
        }
    }
}
