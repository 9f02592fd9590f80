// Stand-in: the site's database was SQL Server (its first migration was written for it); here it runs on SQLite,
// through Mono's ADO.NET provider (Mono.Data.Sqlite), because System.Data.SQLite's native library is not usable here.
// EF finds this configuration in the assembly that holds the DbContext.
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using Mono.Data.Sqlite;

namespace ZenmeTix.Stubs.Sqlite
{
    public class SqliteDbConfiguration : DbConfiguration
    {
        public const string ProviderInvariantName = "Mono.Data.Sqlite";

        public SqliteDbConfiguration()
        {
            SetProviderFactory(ProviderInvariantName, SqliteFactory.Instance);
            SetProviderServices(ProviderInvariantName, SqliteProviderServices.Instance);
            SetMigrationSqlGenerator(ProviderInvariantName, () => new SqliteMigrationSqlGenerator());
            AddInterceptor(new ForeignKeysOn());
        }

        // SQLite enforces foreign keys (and their ON DELETE CASCADE, which SQL Server did for the site) only on
        // connections that ask for it, and Mono.Data.Sqlite has no connection string option for it (nor can a
        // StateChange handler run a command on a connection's first Open). So: right after EF opens a connection.
        private sealed class ForeignKeysOn : IDbConnectionInterceptor
        {
            public void Opened(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
            {
                if (connection is SqliteConnection && connection.State == ConnectionState.Open)
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "PRAGMA foreign_keys = ON";
                        command.ExecuteNonQuery();
                    }
                }
            }

            public void Opening(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
            public void BeginningTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext) { }
            public void BeganTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext) { }
            public void Closing(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
            public void Closed(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
            public void ConnectionStringGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void ConnectionStringGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void ConnectionStringSetting(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext) { }
            public void ConnectionStringSet(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext) { }
            public void ConnectionTimeoutGetting(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext) { }
            public void ConnectionTimeoutGot(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext) { }
            public void DatabaseGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void DatabaseGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void DataSourceGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void DataSourceGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void Disposing(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
            public void Disposed(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
            public void EnlistingTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext) { }
            public void EnlistedTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext) { }
            public void ServerVersionGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void ServerVersionGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
            public void StateGetting(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext) { }
            public void StateGot(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext) { }
        }
    }
}
