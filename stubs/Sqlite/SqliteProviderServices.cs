// Stand-in: the site's database was SQL Server (its first migration was written for it); here it runs on SQLite.
// System.Data.SQLite's native library can't be used on this platform, so the SQL and the provider manifest come
// from System.Data.SQLite.EF6 while the commands run on Mono's ADO.NET provider, Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using Mono.Data.Sqlite;

namespace ZenmeTix.Stubs.Sqlite
{
    public sealed class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

        // System.Data.SQLite.EF6's own provider services (an internal class).
        private static readonly DbProviderServices Inner = (DbProviderServices)((IServiceProvider)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance)
            .GetService(typeof(DbProviderServices));

        private SqliteProviderServices()
        {
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "ISO8601";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return Inner.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(new Command(CreateCommand(providerManifest, commandTree)));
        }

        // The SQL and parameters that System.Data.SQLite.EF6 makes for the tree, in a Mono.Data.Sqlite command.
        internal static SqliteCommand CreateCommand(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand source = Inner.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            // last_rows_affected() exists only in System.Data.SQLite's native library; SQLite's changes() is the same.
            var command = new SqliteCommand(source.CommandText.Replace("last_rows_affected()", "changes()"));
            command.CommandType = source.CommandType;
            foreach (DbParameter p in source.Parameters)
            {
                command.Parameters.Add(new SqliteParameter(p.ParameterName, p.DbType)
                {
                    Direction = p.Direction,
                    IsNullable = p.IsNullable,
                    Size = p.Size,
                    Value = p.Value
                });
            }
            return command;
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return File.Exists(FilePath(connection));
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            string path = FilePath(connection);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // An empty file is an empty SQLite database; the tables come from the migrations.
            File.Create(path).Dispose();
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            File.Delete(FilePath(connection));
        }

        // The file that "Data Source" names, with |DataDirectory| expanded as Mono.Data.Sqlite does it:
        // AppDomain's "DataDirectory" (App_Data in a web site), else the application's base directory.
        private static string FilePath(DbConnection connection)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connection.ConnectionString };
            string path = (string)builder["Data Source"];
            const string dataDirectory = "|DataDirectory|";
            if (path.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
            {
                string directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(directory))
                {
                    directory = AppDomain.CurrentDomain.BaseDirectory;
                }
                path = Path.Combine(directory, path.Substring(dataDirectory.Length).TrimStart('/', '\\'));
            }
            return Path.GetFullPath(path);
        }

        // Passes everything on to Mono's SqliteCommand, except Transaction = null on a command that has no connection yet:
        // EF's update pipeline sets it so when there is no transaction (e.g. for the migration history rows), before it
        // sets the connection, and Mono's SqliteCommand throws a NullReferenceException for it.
        private sealed class Command : DbCommand, ICloneable
        {
            private readonly SqliteCommand inner;

            public Command(SqliteCommand inner)
            {
                this.inner = inner;
            }

            public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
            public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
            public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
            public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
            public override bool DesignTimeVisible { get { return inner.DesignTimeVisible; } set { inner.DesignTimeVisible = value; } }
            protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (SqliteConnection)value; } }
            protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }

            protected override DbTransaction DbTransaction
            {
                get { return inner.Transaction; }
                set
                {
                    if (value != null || inner.Connection != null)
                    {
                        inner.Transaction = (SqliteTransaction)value;
                    }
                }
            }

            public override void Cancel() { inner.Cancel(); }
            public override int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
            public override object ExecuteScalar() { return inner.ExecuteScalar(); }
            public override void Prepare() { inner.Prepare(); }
            protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return inner.ExecuteReader(behavior); }
            public object Clone() { return new Command((SqliteCommand)inner.Clone()); }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    inner.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
