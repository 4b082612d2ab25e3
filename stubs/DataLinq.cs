// Stand-in for the phone's local database (LINQ to SQL over SQL CE in isolated storage) behind
// System.Data.Linq. Rows live in memory for the life of the process, one database per connection
// string; queries run with LINQ to Objects over the stored rows. Only the members the app calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Data.Linq.Mapping;

namespace System.Data.Linq
{
    public class DataContext : IDisposable
    {
        private static readonly Dictionary<string, Dictionary<Type, IList>> databases = new Dictionary<string, Dictionary<Type, IList>>();
        private static readonly Dictionary<IList, int> lastIds = new Dictionary<IList, int>();

        private readonly string connectionString;
        private readonly List<KeyValuePair<IList, object>> inserts = new List<KeyValuePair<IList, object>>();
        private readonly List<KeyValuePair<IList, object>> deletes = new List<KeyValuePair<IList, object>>();

        public DataContext(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public bool DatabaseExists()
        {
            return databases.ContainsKey(connectionString);
        }

        public void CreateDatabase()
        {
            if (databases.ContainsKey(connectionString))
            {
                throw new InvalidOperationException("Database already exists: " + connectionString);
            }
            databases[connectionString] = new Dictionary<Type, IList>();
        }

        public Table<T> GetTable<T>() where T : class
        {
            Dictionary<Type, IList> tables;
            if (!databases.TryGetValue(connectionString, out tables))
            {
                throw new InvalidOperationException("Database does not exist: " + connectionString);
            }
            IList rows;
            if (!tables.TryGetValue(typeof(T), out rows))
            {
                rows = new List<T>();
                tables[typeof(T)] = rows;
            }
            return new Table<T>(this, (List<T>)rows);
        }

        internal void AddChange(bool insert, IList rows, object entity)
        {
            (insert ? inserts : deletes).Add(new KeyValuePair<IList, object>(rows, entity));
        }

        /// <summary>
        /// Query results are the stored objects themselves, shared by every DataContext on the same
        /// connection string, so an edited row is seen at once without SubmitChanges, unlike LINQ
        /// to SQL, which writes edits only on SubmitChanges.
        /// </summary>
        public void SubmitChanges()
        {
            foreach (var change in deletes)
            {
                change.Key.Remove(change.Value);
            }
            foreach (var change in inserts)
            {
                var key = change.Value.GetType().GetProperties().FirstOrDefault(p =>
                {
                    var column = p.GetCustomAttribute<ColumnAttribute>();
                    return column != null && column.IsPrimaryKey && column.IsDbGenerated;
                });
                if (key != null)
                {
                    // Like an identity column: the next value of the table's counter, never reused.
                    int last;
                    lastIds.TryGetValue(change.Key, out last);
                    lastIds[change.Key] = last + 1;
                    key.SetValue(change.Value, last + 1);
                }
                change.Key.Add(change.Value);
            }
            inserts.Clear();
            deletes.Clear();
        }

        /// <summary>
        /// Nothing is released and rows outlive the context, unlike LINQ to SQL, which disposes its
        /// connection.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class Table<T> : IQueryable<T> where T : class
    {
        private readonly DataContext context;
        private readonly List<T> rows;

        internal Table(DataContext context, List<T> rows)
        {
            this.context = context;
            this.rows = rows;
        }

        public void InsertOnSubmit(T entity)
        {
            context.AddChange(true, rows, entity);
        }

        public void DeleteOnSubmit(T entity)
        {
            context.AddChange(false, rows, entity);
        }

        public void DeleteAllOnSubmit(IEnumerable<T> entities)
        {
            foreach (var entity in entities.ToList())
            {
                DeleteOnSubmit(entity);
            }
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        // Queries are LINQ to Objects over the rows stored when they are enumerated.
        public Expression Expression
        {
            get { return ((IQueryable<T>)new EnumerableQuery<T>(StoredRows())).Expression; }
        }

        public IQueryProvider Provider
        {
            // Any .NET method works inside a query here, while LINQ to SQL throws
            // NotSupportedException for methods it cannot translate to SQL.
            get { return new EnumerableQuery<T>(StoredRows()); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return StoredRows().GetEnumerator();
        }

        private IEnumerable<T> StoredRows()
        {
            foreach (var row in rows.ToList())
            {
                yield return row;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Has no members, unlike LINQ to SQL's Binary, which wraps a byte array.
    /// </summary>
    public sealed class Binary
    {
    }
}

namespace System.Data.Linq.Mapping
{
    public enum AutoSync
    {
        OnInsert
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public string DbType { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
        public bool IsVersion { get; set; }
    }
}
