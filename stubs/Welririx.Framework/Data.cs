// Stand-in for the Welririx data access layer, on SQLite (Mono.Data.Sqlite): each schema the code names is
// a database file in the data folder, attached under that name; its script (Config/Schema/NAME.sql) is applied
// on first use. Common-ID paths ("Task.Schedule.Server") resolve through the schemas' keys and foreign keys.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using Welririx.Core.ServerApplication;

namespace Welririx.Core.Data
{
    public enum ComparisonOperator { Equal, EqualsTo, Like, HasData, NotIn, GreaterThanOrEqual, LessThan }

    public enum OrderByDirection { Ascending, Descending }

    public enum DataType { STRING_TYPE, Timestamp }

    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
    }

    /// <summary>A filter, sort order or selected column named by a common ID (Table.Path.Column).</summary>
    public class IDOperativeByCommonID
    {
        public IDOperativeByCommonID(string productFamily, string commonID)
        {
            CommonID = commonID;
        }

        public IDOperativeByCommonID(string productFamily, string commonID, OrderByDirection direction)
            : this(productFamily, commonID)
        {
            Direction = direction;
        }

        public IDOperativeByCommonID(string productFamily, string commonID, ComparisonOperator op, object value)
            : this(productFamily, commonID)
        {
            Operator = op;
            Value = value;
        }

        public string CommonID { get; private set; }
        public ComparisonOperator? Operator { get; private set; }
        public object Value { get; private set; }
        public OrderByDirection? Direction { get; private set; }

        /// <summary>The rows the path does not lead to.</summary>
        internal bool Negated { get; set; }
    }

    public class DBSubQuery
    {
        public DBSubQuery(DBOperativeCollection operatives)
        {
            Operatives = operatives;
        }

        public DBOperativeCollection Operatives { get; private set; }
    }

    public class DBParameter
    {
        public DBParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    public class Dialect
    {
        public string CreateParameterName(string name) { return "@" + name; }
        public string RenderUpperFunction(string expression) { return "UPPER(" + expression + ")"; }
    }

    /// <summary>A table of an attached schema: its columns, key and foreign keys (column -> table).</summary>
    public class TableInfo
    {
        public string Schema;
        public string Name;
        public string Key;
        public Dictionary<string, string> Columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> ForeignKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string FullName { get { return Schema + "." + Name; } }

        public string Column(string name)
        {
            if (!Columns.ContainsKey(name))
                throw new ArgumentException("No column " + name + " in " + FullName);
            return Columns.Keys.First(c => c.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The database provider: one SQLite connection with every schema attached.</summary>
    public class CDBProvider
    {
        private static CDBProvider provider;
        private readonly Dictionary<string, TableInfo> tables = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
        private SqliteConnection connection;
        private SqliteTransaction transaction;
        private int depth;
        private bool rollback;

        public static CDBProvider Default
        {
            get
            {
                lock (typeof(CDBProvider))
                    return provider ?? (provider = new CDBProvider());
            }
        }

        public string Name { get { return "SQLite"; } }
        public Dialect Dialect { get { return new Dialect(); } }

        private SqliteConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    Directory.CreateDirectory(Settings.DataFolder);
                    SqliteConnection c = new SqliteConnection("Data Source=:memory:");
                    c.Open();
                    foreach (string script in Directory.GetFiles(Settings.ConfigFile("Schema"), "*.sql"))
                    {
                        string schema = Path.GetFileNameWithoutExtension(script);
                        string file = Path.Combine(Settings.DataFolder, schema + ".db");
                        using (SqliteConnection s = new SqliteConnection("Data Source=" + file))
                        {
                            s.Open();
                            Run(s, null, File.ReadAllText(script), null);
                        }
                        Run(c, null, "ATTACH DATABASE '" + file.Replace("'", "''") + "' AS " + schema, null);
                        foreach (DataRow t in Query(c, null, "SELECT name FROM " + schema + ".sqlite_master WHERE type = 'table' AND name <> 'sqlite_sequence'", null).Rows)
                            tables[(string)t[0]] = ReadTable(c, schema, (string)t[0]);
                    }
                    connection = c;
                }
                return connection;
            }
        }

        private static TableInfo ReadTable(SqliteConnection c, string schema, string name)
        {
            TableInfo table = new TableInfo { Schema = schema, Name = name };
            foreach (DataRow row in Query(c, null, "PRAGMA " + schema + ".table_info(" + name + ")", null).Rows)
            {
                table.Columns[(string)row["name"]] = ((string)row["type"]).ToUpperInvariant();
                if (Convert.ToInt32(row["pk"]) == 1)
                    table.Key = (string)row["name"];
            }
            foreach (DataRow row in Query(c, null, "PRAGMA " + schema + ".foreign_key_list(" + name + ")", null).Rows)
                table.ForeignKeys[(string)row["from"]] = (string)row["table"];
            return table;
        }

        public TableInfo Table(string name)
        {
            lock (this)
            {
                SqliteConnection c = Connection;
                TableInfo table;
                if (!tables.TryGetValue(name, out table))
                    throw new ArgumentException("No table " + name);
                return table;
            }
        }

        public DataTable Query(string sql, IEnumerable<DBParameter> parameters)
        {
            lock (this)
                return Query(Connection, transaction, sql, parameters);
        }

        public int Execute(string sql, IEnumerable<DBParameter> parameters)
        {
            lock (this)
                return Run(Connection, transaction, sql, parameters);
        }

        public object Scalar(string sql, IEnumerable<DBParameter> parameters)
        {
            DataTable result = Query(sql, parameters);
            return result.Rows.Count == 0 ? null : result.Rows[0][0];
        }

        /// <summary>Nested transactions: the outermost one is the database's; a rollback anywhere undoes it.</summary>
        public Result BeginTransaction()
        {
            lock (this)
            {
                if (depth++ == 0)
                {
                    transaction = Connection.BeginTransaction();
                    rollback = false;
                }
                return Result.Success;
            }
        }

        public Result CommitTransaction()
        {
            return EndTransaction(false);
        }

        public Result RollBackTransaction()
        {
            return EndTransaction(true);
        }

        private Result EndTransaction(bool undo)
        {
            lock (this)
            {
                if (depth == 0)
                    return Result.Success;
                rollback |= undo;
                if (--depth == 0)
                {
                    if (rollback) transaction.Rollback(); else transaction.Commit();
                    transaction = null;
                }
                return Result.Success;
            }
        }

        private static SqliteCommand Command(SqliteConnection c, SqliteTransaction t, string sql, IEnumerable<DBParameter> parameters)
        {
            SqliteCommand command = new SqliteCommand(sql, c, t);
            if (parameters != null)
                foreach (DBParameter p in parameters)
                    command.Parameters.AddWithValue(p.Name.StartsWith("@") ? p.Name : "@" + p.Name, ToDb(p.Value));
            return command;
        }

        private static DataTable Query(SqliteConnection c, SqliteTransaction t, string sql, IEnumerable<DBParameter> parameters)
        {
            using (SqliteCommand command = Command(c, t, sql, parameters))
            using (IDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        private static int Run(SqliteConnection c, SqliteTransaction t, string sql, IEnumerable<DBParameter> parameters)
        {
            using (SqliteCommand command = Command(c, t, sql, parameters))
                return command.ExecuteNonQuery();
        }

        /// <summary>Values as stored: booleans 'Y'/'N', dates as sortable text, enums as numbers.</summary>
        public static object ToDb(object value)
        {
            if (value == null || value.Equals(DateTime.MinValue)) return DBNull.Value;
            if (value is bool) return (bool)value ? "Y" : "N";
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is Enum) return Convert.ToInt32(value);
            return value;
        }
    }

    /// <summary>Turns operatives into SQL against one table.</summary>
    public class SqlBuilder
    {
        private readonly CDBProvider provider;
        private int aliases;

        public SqlBuilder(CDBProvider provider)
        {
            this.provider = provider;
            Parameters = new List<DBParameter>();
        }

        public List<DBParameter> Parameters { get; private set; }

        public string Where(TableInfo table, string alias, DBOperativeCollection operatives)
        {
            List<string> conditions = new List<string>();
            if (operatives != null)
                foreach (IDOperativeByCommonID op in operatives)
                    if (op.Operator.HasValue)
                        conditions.Add((op.Negated ? "NOT " : "") + "(" + Condition(table, alias, op) + ")");
            return string.Join(" AND ", conditions.ToArray());
        }

        public string OrderBy(TableInfo table, string alias, DBOperativeCollection operatives)
        {
            List<string> orders = new List<string>();
            if (operatives != null)
                foreach (IDOperativeByCommonID op in operatives)
                    if (op.Direction.HasValue)
                    {
                        string[] path = op.CommonID.Split('.');
                        orders.Add(alias + "." + table.Column(path[path.Length - 1])
                            + (op.Direction == OrderByDirection.Ascending ? " ASC" : " DESC"));
                    }
            return string.Join(", ", orders.ToArray());
        }

        private string Condition(TableInfo table, string alias, IDOperativeByCommonID op)
        {
            string[] path = op.CommonID.Split('.');
            TableInfo root = provider.Table(path[0]);
            string[] rest = path.Skip(1).ToArray();
            if (root == table)
                return Condition(table, alias, rest, op);
            string a = NewAlias();
            string link = table.ForeignKeys.Where(f => f.Value.Equals(root.Name, StringComparison.OrdinalIgnoreCase)).Select(f => f.Key).FirstOrDefault();
            if (link != null)
                return string.Format("{0}.{1} IN (SELECT {2}.{3} FROM {4} {2} WHERE {5})", alias, link, a, root.Key, root.FullName, Condition(root, a, rest, op));
            string back = ForeignKeyTo(root, table);
            return string.Format("{0}.{1} IN (SELECT {2}.{3} FROM {4} {2} WHERE {5})", alias, table.Key, a, back, root.FullName, Condition(root, a, rest, op));
        }

        private string Condition(TableInfo table, string alias, string[] path, IDOperativeByCommonID op)
        {
            if (path.Length == 1)
            {
                string column = alias + "." + table.Column(path[0]);
                return column + " " + Comparison(table.Columns[path[0]], op);
            }
            string a = NewAlias();
            string[] rest = path.Skip(1).ToArray();
            if (table.Columns.ContainsKey(path[0]))
            {
                TableInfo target = provider.Table(table.ForeignKeys[path[0]]);
                return string.Format("{0}.{1} IN (SELECT {2}.{3} FROM {4} {2} WHERE {5})", alias, table.Column(path[0]), a, target.Key, target.FullName, Condition(target, a, rest, op));
            }
            TableInfo child = provider.Table(path[0]);
            return string.Format("{0}.{1} IN (SELECT {2}.{3} FROM {4} {2} WHERE {5})", alias, table.Key, a, ForeignKeyTo(child, table), child.FullName, Condition(child, a, rest, op));
        }

        private string Comparison(string columnType, IDOperativeByCommonID op)
        {
            switch (op.Operator.Value)
            {
                case ComparisonOperator.HasData:
                    return "IS NOT NULL";
                case ComparisonOperator.NotIn:
                    return "NOT IN (" + Select(((DBSubQuery)op.Value).Operatives) + ")";
                case ComparisonOperator.Like:
                    return "LIKE " + Parameter(op.Value, columnType);
                case ComparisonOperator.GreaterThanOrEqual:
                    return ">= " + Parameter(op.Value, columnType);
                case ComparisonOperator.LessThan:
                    return "< " + Parameter(op.Value, columnType);
                default:
                    return "= " + Parameter(op.Value, columnType);
            }
        }

        /// <summary>The select form: the column the path ends at, joined from its first table.</summary>
        public string Select(DBOperativeCollection operatives)
        {
            string[] path = operatives[0].CommonID.Split('.');
            TableInfo table = provider.Table(path[0]);
            string alias = NewAlias();
            StringBuilder from = new StringBuilder(table.FullName + " " + alias);
            for (int i = 1; i < path.Length - 1; i++)
            {
                string a = NewAlias();
                if (table.Columns.ContainsKey(path[i]))
                {
                    TableInfo target = provider.Table(table.ForeignKeys[path[i]]);
                    from.AppendFormat(" JOIN {0} {1} ON {2}.{3} = {1}.{4}", target.FullName, a, alias, table.Column(path[i]), target.Key);
                    table = target;
                }
                else
                {
                    TableInfo child = provider.Table(path[i]);
                    from.AppendFormat(" JOIN {0} {1} ON {1}.{2} = {3}.{4}", child.FullName, a, ForeignKeyTo(child, table), alias, table.Key);
                    table = child;
                }
                alias = a;
            }
            return "SELECT " + alias + "." + table.Column(path[path.Length - 1]) + " FROM " + from;
        }

        private static string ForeignKeyTo(TableInfo from, TableInfo to)
        {
            foreach (KeyValuePair<string, string> fk in from.ForeignKeys)
                if (fk.Value.Equals(to.Name, StringComparison.OrdinalIgnoreCase))
                    return fk.Key;
            throw new ArgumentException("No key of " + from.FullName + " leads to " + to.FullName);
        }

        public string Parameter(object value, string columnType)
        {
            long number;
            if (value is string && columnType == "INTEGER" && long.TryParse((string)value, out number))
                value = number;
            string name = "@p" + Parameters.Count;
            Parameters.Add(new DBParameter(name, value));
            return name;
        }

        private string NewAlias()
        {
            return "t" + (++aliases);
        }
    }

    public class CDBSchema
    {
    }

    public class SchemaTable
    {
        public string Owner { get; set; }
        public string Name { get; set; }
    }

    public class SchemaLoader
    {
        private readonly CDBProvider provider;

        public SchemaLoader(CDBProvider provider)
        {
            this.provider = provider;
        }

        public Result GetTableInfo(string productFamily, string tableCommonID, out SchemaTable table)
        {
            TableInfo info = provider.Table(tableCommonID);
            table = new SchemaTable { Owner = info.Schema, Name = info.Name };
            return Result.Success;
        }

        public Result GenerateSchemaByCommonID(string productFamily, string tableCommonID, out CDBSchema schema)
        {
            schema = new CDBSchema();
            return Result.Success;
        }
    }

    public class DataSource
    {
        private CDBProvider provider;

        public Result Init(CDBSchema schema, CDBProvider provider)
        {
            this.provider = provider;
            return Result.Success;
        }

        public Result BeginTransaction(string name) { return provider.BeginTransaction(); }
        public Result Commit(string transactionName) { return provider.CommitTransaction(); }
        public Result Rollback(string transactionName) { return provider.RollBackTransaction(); }

        public Result ExecSQL(string sql)
        {
            try
            {
                provider.Execute(sql, null);
                return Result.Success;
            }
            catch (SqliteException e)
            {
                return new Result(-1, ResultSeverity.Error, e);
            }
        }
    }
}
