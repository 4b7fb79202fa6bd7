// Stand-in for the Welririx business component layer: a component's properties map to the columns of one
// table; collections load with common-ID filters and sort orders. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public abstract class BusinessComponent : IDisposable
    {
        private readonly string tableName;
        private readonly Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, BusinessComponent> references = new Dictionary<string, BusinessComponent>(StringComparer.OrdinalIgnoreCase);

        protected BusinessComponent(string table)
        {
            tableName = table;
            State = "new";
        }

        public IAccessUser User { get; set; }
        public bool AutoLoad { get; set; }
        public string State { get; private set; }

        protected internal CDBProvider Provider { get { return (User ?? AccessUser.Current).GetProvider(); } }
        public TableInfo Table { get { return Provider.Table(tableName); } }

        public int Key
        {
            get { return GetInt(Table.Key); }
            set { Set(Table.Key, value); }
        }

        protected object Get(string column)
        {
            object value;
            row.TryGetValue(column, out value);
            return value is DBNull ? null : value;
        }

        protected string GetString(string column) { return Get(column) == null ? NullDefault.StringDefault : Convert.ToString(Get(column)); }
        protected int GetInt(string column) { return Get(column) == null ? 0 : Convert.ToInt32(Get(column)); }
        protected bool GetBool(string column) { return "Y".Equals(Get(column)); }

        protected DateTime GetDate(string column)
        {
            return Get(column) == null ? DateTime.MinValue : DateTime.Parse(GetString(column), CultureInfo.InvariantCulture);
        }

        protected DateTime? GetNullableDate(string column)
        {
            return Get(column) == null ? (DateTime?)null : GetDate(column);
        }

        protected void Set(string column, object value)
        {
            row[column] = CDBProvider.ToDb(value);
        }

        /// <summary>The component the foreign key column points at; loaded on first use after it has a key.</summary>
        protected T Reference<T>(string column) where T : BusinessComponent, new()
        {
            BusinessComponent reference;
            if (!references.TryGetValue(column, out reference))
            {
                reference = new T { User = User };
                reference.Key = GetInt(column);
                references[column] = reference;
            }
            if (reference.State == "new" && reference.Key > NullDefault.IntDefault)
                reference.LoadByKey();
            return (T)reference;
        }

        /// <summary>Takes every value (the key too) of another component of the same table.</summary>
        protected void CopyValues(BusinessComponent source)
        {
            Clear();
            foreach (KeyValuePair<string, object> value in source.row)
                row[value.Key] = value.Value;
            State = source.State;
        }

        /// <summary>Points the foreign key column at the component given.</summary>
        protected void SetReference(string column, BusinessComponent reference)
        {
            references[column] = reference;
            Set(column, reference.Key);
        }

        internal void LoadFrom(DataRow data)
        {
            Clear();
            foreach (DataColumn column in data.Table.Columns)
                row[column.ColumnName] = data[column];
            State = "loaded";
        }

        public virtual Result LoadByKey()
        {
            TableInfo table = Table;
            DataTable data = Provider.Query("SELECT * FROM " + table.FullName + " WHERE " + table.Key + " = @key",
                new[] { new DBParameter("@key", Key) });
            if (data.Rows.Count == 0)
                return Result.NoDataFound;
            LoadFrom(data.Rows[0]);
            return Result.Success;
        }

        private List<string> SavedColumns(TableInfo table)
        {
            foreach (KeyValuePair<string, BusinessComponent> reference in references)
                row[reference.Key] = reference.Value.Key > NullDefault.IntDefault ? (object)reference.Value.Key : DBNull.Value;
            return table.Columns.Keys.Where(c => c != table.Key && row.ContainsKey(c)).ToList();
        }

        public virtual Result Add()
        {
            TableInfo table = Table;
            List<string> columns = SavedColumns(table);
            List<DBParameter> parameters = columns.Select(c => new DBParameter("@" + c, row[c])).ToList();
            Provider.BeginTransaction();
            try
            {
                // The highest key the table ever had (AUTOINCREMENT keeps it), so a deleted row's key is not given again.
                Key = Convert.ToInt32(Provider.Scalar("SELECT MAX(2, IFNULL(MAX(seq), 0) + 1) FROM " + table.Schema + ".sqlite_sequence WHERE name = @name",
                    new[] { new DBParameter("@name", table.Name) }));
                parameters.Add(new DBParameter("@" + table.Key, Key));
                columns.Add(table.Key);
                Provider.Execute("INSERT INTO " + table.FullName + " (" + string.Join(", ", columns.ToArray()) + ") VALUES ("
                    + string.Join(", ", columns.Select(c => "@" + c).ToArray()) + ")", parameters);
                Provider.CommitTransaction();
            }
            catch (Exception e)
            {
                Provider.RollBackTransaction();
                return new Result(-1, ResultSeverity.Error, e);
            }
            State = "loaded";
            return Result.Success;
        }

        public virtual Result Update()
        {
            TableInfo table = Table;
            List<string> columns = SavedColumns(table);
            List<DBParameter> parameters = columns.Select(c => new DBParameter("@" + c, row[c])).ToList();
            parameters.Add(new DBParameter("@key", Key));
            Provider.Execute("UPDATE " + table.FullName + " SET " + string.Join(", ", columns.Select(c => c + " = @" + c).ToArray())
                + " WHERE " + table.Key + " = @key", parameters);
            return Result.Success;
        }

        public virtual Result Delete()
        {
            TableInfo table = Table;
            Provider.Execute("DELETE FROM " + table.FullName + " WHERE " + table.Key + " = @key", new[] { new DBParameter("@key", Key) });
            State = "delete";
            return Result.Success;
        }

        public virtual Result Clear()
        {
            row.Clear();
            references.Clear();
            State = "new";
            return Result.Success;
        }

        public Result BeginTransaction(string name) { return Provider.BeginTransaction(); }
        public Result CommitTransaction(string name) { return Provider.CommitTransaction(); }
        public Result RollBackTransaction(string name) { return Provider.RollBackTransaction(); }

        public void Dispose()
        {
        }
    }

    /// <summary>Components of one table, loaded with column filters and common-ID operatives.</summary>
    public abstract class BusinessCollection<T> : IEnumerable, IDisposable where T : BusinessComponent, new()
    {
        protected readonly List<T> Items = new List<T>();
        protected readonly Dictionary<string, object> Filters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public IAccessUser User { get; set; }
        public bool AutoLoad { get; set; }
        public int Count { get { return Items.Count; } }
        public object First { get { return Items.Count == 0 ? null : Items[0]; } }

        protected T New()
        {
            return new T { User = User };
        }

        public Result Load()
        {
            return Load(null, null);
        }

        public Result Load(DBOperativeCollection where)
        {
            return Load(where, null);
        }

        public Result Load(DBOperativeCollection where, DBOperativeCollection orderBy)
        {
            T prototype = New();
            SqlBuilder builder = new SqlBuilder(prototype.Provider);
            string sql = "SELECT t0.* FROM " + prototype.Table.FullName + " t0" + WhereClause(builder, prototype.Table, where);
            string order = builder.OrderBy(prototype.Table, "t0", orderBy);
            sql += " ORDER BY " + (order.Length > 0 ? order : "t0." + prototype.Table.Key);
            Items.Clear();
            foreach (DataRow data in prototype.Provider.Query(sql, builder.Parameters).Rows)
            {
                T item = New();
                item.LoadFrom(data);
                Items.Add(item);
            }
            return Items.Count == 0 ? Result.NoDataFound : Result.Success;
        }

        public Result GetDatabaseCount(ref int count)
        {
            T prototype = New();
            SqlBuilder builder = new SqlBuilder(prototype.Provider);
            string sql = "SELECT COUNT(*) FROM " + prototype.Table.FullName + " t0" + WhereClause(builder, prototype.Table, null);
            count = Convert.ToInt32(prototype.Provider.Scalar(sql, builder.Parameters));
            return Result.Success;
        }

        private string WhereClause(SqlBuilder builder, TableInfo table, DBOperativeCollection where)
        {
            List<string> conditions = Filters.Select(f => "t0." + table.Column(f.Key) + " = " + builder.Parameter(f.Value, table.Columns[f.Key])).ToList();
            string operatives = builder.Where(table, "t0", where);
            if (operatives.Length > 0)
                conditions.Add(operatives);
            return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions.ToArray());
        }

        public Result Clear()
        {
            Items.Clear();
            Filters.Clear();
            return Result.Success;
        }

        public object NewChild()
        {
            T child = New();
            Items.Add(child);
            return child;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>One failure of a bulk update: its result.</summary>
    public class BulkUpdateError
    {
        public BulkUpdateError(Result result, object component)
        {
            Result = result;
        }

        public Result Result { get; private set; }
    }
}

namespace Welririx.Core.Ebd
{
    /// <summary>Sets named properties of a condition object from text.</summary>
    public class ObjectConditionBuilder<T>
    {
        private T condition;

        public void BuildFor(T condition)
        {
            this.condition = condition;
        }

        public void Apply(string propertyName, string value)
        {
            System.Reflection.PropertyInfo property = condition.GetType().GetProperty(propertyName,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
            if (property != null)
                property.SetValue(condition, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture), null);
        }

        public T GetCondition()
        {
            return condition;
        }
    }
}

namespace Welririx.Core.Configuration
{
    /// <summary>The values of an enumeration and their display texts (words of the name).</summary>
    public class EnumerationUtil : IEnumerable
    {
        private readonly Type enumType;

        public EnumerationUtil(Type enumType)
        {
            this.enumType = enumType;
        }

        public string GetDisplayText(Enum value)
        {
            return Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        public IEnumerator GetEnumerator()
        {
            return Enum.GetValues(enumType).GetEnumerator();
        }

        /// <summary>The enumeration a bound property (Component.Property) of a component has.</summary>
        public static Result GetEnumerationTypeInfo(string moniker, string bind, out Type enumType, out bool isFlags)
        {
            enumType = null;
            isFlags = false;
            Type component = Welririx.Core.ServerApplication.ComponentFactory.FindType(moniker);
            System.Reflection.PropertyInfo property = component.GetProperty(bind.Substring(bind.LastIndexOf('.') + 1));
            if (property == null || !property.PropertyType.IsEnum)
                return Result.NoDataFound;
            enumType = property.PropertyType;
            isFlags = enumType.IsDefined(typeof(FlagsAttribute), false);
            return Result.Success;
        }
    }
}
