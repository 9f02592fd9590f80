/*
 * Configures Entity Framework migrations for the application context with automatic migrations
 * off, and adds a save helper that folds validation failures into one readable exception.
 */
namespace ZenmeTix.Migrations
{
    using ZenmeTix.Models;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Validation;
    using System.Text;

    internal sealed partial class Configuration : DbMigrationsConfiguration<ZenmeTix.Models.ApplicationDbContext>
    {
        public Configuration()
        {
            // With this off, schema changes must come from explicit migration classes.
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// Only validation failures are caught and rewritten; any other exception from the save
        /// propagates unchanged.
        /// </summary>
        private void SaveChanges(System.Data.Entity.DbContext context)
        {
            try
            {
                context.SaveChanges(); 
            }
            catch (DbEntityValidationException dbEx)
            {
                var msg = new StringBuilder();
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    msg.AppendFormat("{0} failed validation\n", validationErrors.Entry.Entity.GetType());

                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        msg.AppendFormat("- {0} : {1}", validationError.PropertyName, validationError.ErrorMessage);
                        msg.AppendLine();
                    }
                }

                // The caught exception is kept as the inner exception, so its structured
                // EntityValidationErrors stay reachable.
                throw new DbEntityValidationException("Entity Validation Failed - errors follow:\n" +
                                                      msg.ToString(), dbEx);
            }
        }
    }
}
