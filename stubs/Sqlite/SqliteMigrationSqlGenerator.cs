// Stand-in: the site's first migration was written for SQL Server; here it runs on SQLite, for which
// System.Data.SQLite.EF6 has no migration SQL generator. This one covers what an initial migration and
// EF's history table need: CREATE TABLE (with the foreign keys, which SQLite can't add later), CREATE INDEX,
// and the history rows. SQLite has no schemas, so "dbo." (any schema) is dropped from names.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenmeTix.Stubs.Sqlite
{
    public class SqliteMigrationSqlGenerator : MigrationSqlGenerator
    {
        /// <summary>
        /// Handles only table creation, foreign keys of tables created in the same batch, index
        /// creation and history rows, and throws NotSupportedException on anything else; EF's SQL
        /// Server generator also emits drops, column changes, renames and raw SQL.
        /// </summary>
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            DbProviderManifest providerManifest = SqliteProviderServices.Instance.GetProviderManifest(providerManifestToken);
            List<MigrationOperation> operations = migrationOperations.ToList();
            List<AddForeignKeyOperation> foreignKeys = operations.OfType<AddForeignKeyOperation>().ToList();
            var createdTables = new HashSet<string>(operations.OfType<CreateTableOperation>().Select(t => Name(t.Name)));
            var statements = new List<string>();

            foreach (MigrationOperation operation in operations)
            {
                if (operation is CreateTableOperation)
                {
                    var table = (CreateTableOperation)operation;
                    statements.Add(CreateTable(table, foreignKeys.Where(fk => Name(fk.DependentTable) == Name(table.Name))));
                }
                else if (operation is AddForeignKeyOperation)
                {
                    // Written into the dependent table's CREATE TABLE.
                    var foreignKey = (AddForeignKeyOperation)operation;
                    // EF's SQL Server generator writes each foreign key as its own ALTER TABLE ADD
                    // CONSTRAINT; here keys are folded unnamed into CREATE TABLE, so one for a
                    // table not created in this batch throws.
                    if (!createdTables.Contains(Name(foreignKey.DependentTable)))
                    {
                        throw new NotSupportedException("SQLite can't add a foreign key to an existing table: " + foreignKey.DependentTable);
                    }
                }
                else if (operation is CreateIndexOperation)
                {
                    statements.Add(CreateIndex((CreateIndexOperation)operation));
                }
                else if (operation is HistoryOperation)
                {
                    foreach (var commandTree in ((HistoryOperation)operation).CommandTrees)
                    {
                        statements.Add(InlineParameters(SqliteProviderServices.CreateCommand(providerManifest, commandTree)));
                    }
                }
                else
                {
                    throw new NotSupportedException("This SQLite migration SQL generator has no support for " + operation.GetType().Name);
                }
            }

            return statements.Select(sql => new MigrationStatement { Sql = sql });
        }

        private static string CreateTable(CreateTableOperation table, IEnumerable<AddForeignKeyOperation> foreignKeys)
        {
            var lines = new List<string>();
            List<string> keyColumns = table.PrimaryKey == null ? new List<string>() : table.PrimaryKey.Columns.ToList();

            foreach (ColumnModel column in table.Columns)
            {
                var line = new StringBuilder(Quote(column.Name) + " ");
                // Only a single-column Int32 or Int64 identity key becomes SQLite's auto-numbered
                // key, where SQL Server would use IDENTITY for any such column; other identity
                // columns get a plain type here.
                if (column.IsIdentity && (column.Type == PrimitiveTypeKind.Int32 || column.Type == PrimitiveTypeKind.Int64)
                    && keyColumns.Count == 1 && keyColumns[0] == column.Name)
                {
                    // Only this exact form makes SQLite number the rows itself (Mono.Data.Sqlite reads it as Int64; EF copes).
                    line.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
                    keyColumns.Clear();
                }
                else
                {
                    line.Append(ColumnType(column));
                }
                if (column.IsNullable == false)
                {
                    line.Append(" NOT NULL");
                }
                if (column.DefaultValue != null)
                {
                    line.Append(" DEFAULT " + Literal(column.DefaultValue));
                }
                else if (!string.IsNullOrEmpty(column.DefaultValueSql))
                {
                    line.Append(" DEFAULT (" + column.DefaultValueSql + ")");
                }
                lines.Add(line.ToString());
            }

            if (keyColumns.Count > 0)
            {
                lines.Add("PRIMARY KEY (" + QuoteList(keyColumns) + ")");
            }

            foreach (AddForeignKeyOperation foreignKey in foreignKeys)
            {
                string principalColumns = foreignKey.PrincipalColumns.Count == 0 ? "" : " (" + QuoteList(foreignKey.PrincipalColumns) + ")";
                lines.Add("FOREIGN KEY (" + QuoteList(foreignKey.DependentColumns) + ") REFERENCES " + Quote(Name(foreignKey.PrincipalTable))
                    + principalColumns + (foreignKey.CascadeDelete ? " ON DELETE CASCADE" : ""));
            }

            return "CREATE TABLE " + Quote(Name(table.Name)) + " (\n    " + string.Join(",\n    ", lines) + "\n)";
        }

        // SQLite index names are global to the database, so the table name is put in front.
        private static string CreateIndex(CreateIndexOperation index)
        {
            string table = Name(index.Table);
            // SQL Server uses the index name as given; here it is prefixed with the table, so
            // index "IX_A" on "dbo.T" becomes "T_IX_A".
            return "CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + Quote(table + "_" + index.Name)
                + " ON " + Quote(table) + " (" + QuoteList(index.Columns) + ")";
        }

        // The declared types are the ones Mono.Data.Sqlite reads back as the CLR type the entity property has
        // (e.g. "int" gives Int32, "integer" Int64, "real" Single, "float" Double, "bit" Boolean, "datetime" DateTime).
        private static string ColumnType(ColumnModel column)
        {
            switch (column.Type)
            {
                case PrimitiveTypeKind.Boolean: return "bit";
                case PrimitiveTypeKind.Byte: return "tinyint";
                case PrimitiveTypeKind.Int16: return "smallint";
                case PrimitiveTypeKind.Int32: return "int";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Single: return "real";
                case PrimitiveTypeKind.Double: return "float";
                case PrimitiveTypeKind.Decimal: return "decimal";
                case PrimitiveTypeKind.DateTime: return "datetime";
                case PrimitiveTypeKind.Guid: return "uniqueidentifier";
                case PrimitiveTypeKind.Binary: return "blob";
                case PrimitiveTypeKind.String:
                    return column.MaxLength.HasValue ? "nvarchar(" + column.MaxLength.Value + ")" : "nvarchar";
                default:
                    throw new NotSupportedException("No SQLite column type for " + column.Type);
            }
        }

        // MigrationStatement carries no parameters, so their values are written into the SQL.
        private static string InlineParameters(DbCommand command)
        {
            var values = command.Parameters.Cast<DbParameter>().ToDictionary(p => p.ParameterName.TrimStart('@'), p => p.Value);
            return Regex.Replace(command.CommandText, @"@(\w+)", m => values.ContainsKey(m.Groups[1].Value) ? Literal(values[m.Groups[1].Value]) : m.Value);
        }

        private static string Literal(object value)
        {
            if (value == null || value is DBNull) return "NULL";
            if (value is string) return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is bool) return (bool)value ? "1" : "0";
            if (value is byte[]) return "X'" + BitConverter.ToString((byte[])value).Replace("-", "") + "'";
            // The text Mono.Data.Sqlite writes for a DateTime parameter (ISO8601).
            if (value is DateTime) return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
            if (value.GetType().IsPrimitive || value is decimal) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return "'" + value.ToString().Replace("'", "''") + "'";
        }

        private static string Name(string name)
        {
            return name.Substring(name.IndexOf('.') + 1);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static string QuoteList(IEnumerable<string> names)
        {
            return string.Join(", ", names.Select(Quote));
        }
    }
}
