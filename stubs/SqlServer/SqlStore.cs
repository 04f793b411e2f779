/*
 * Stand-in for the SQL Server databases behind the SQL Server stand-in (TdsServer.cs): in-memory
 * tables in their plainest form, the statements run against them (SqlStore.Procedures.cs) and
 * transactions kept as undo logs. One lock serialises all statements. Insert seeds a table the
 * way a DBA would load reference rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.Stubs.SqlServer
{
    /// <summary>A statement failure, sent to the client as an ERROR token.</summary>
    public sealed class SqlError : Exception
    {
        public SqlError(int number, byte severity, string message) : base(message)
        {
            Number = number;
            Class = severity;
        }

        public int Number { get; }

        public byte Class { get; }
    }

    public sealed class SqlParam
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool Output { get; set; }
        public bool UseDefault { get; set; }
    }

    /// <summary>The arguments of one procedure call (names with "@", any case) and its output values.</summary>
    public sealed class SqlCall
    {
        private readonly Dictionary<string, object> arguments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public SqlCall(string procedure, List<SqlParam> parameters)
        {
            Procedure = procedure;
            Parameters = parameters;
            foreach (var p in parameters.Where(p => !p.UseDefault))
            {
                arguments["@" + p.Name.TrimStart('@')] = p.Value;
            }
        }

        public string Procedure { get; }

        public List<SqlParam> Parameters { get; }

        public Dictionary<string, object> Outputs { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<KeyValuePair<string, object>> Arguments => arguments;

        internal void Add(string name, object value) => arguments[name] = value;

        public bool Has(string name) => arguments.ContainsKey(name) && !(arguments[name] is DBNull);

        /// <summary>The argument, else error 201 as SQL Server gives for a parameter not supplied.</summary>
        public T Get<T>(string name)
        {
            if (!arguments.TryGetValue(name, out var value))
            {
                throw new SqlError(201, 16, $"Procedure or function '{Procedure}' expects parameter '{name}', which was not supplied.");
            }
            var coerced = SqlStore.Coerce(value, typeof(T));
            return coerced is DBNull ? default(T) : (T)coerced;
        }

        public T Get<T>(string name, T fallback) => Has(name) ? Get<T>(name) : fallback;

        public void Set(string name, object value) => Outputs[name] = value;
    }

    public sealed class SqlColumn
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    public sealed class SqlResultSet
    {
        public List<SqlColumn> Columns { get; } = new List<SqlColumn>();

        public List<object[]> Rows { get; } = new List<object[]>();

        /// <summary>A result set with the columns of a spec such as "sellerID int, url str".</summary>
        public static SqlResultSet Of(string spec)
        {
            var set = new SqlResultSet();
            set.Columns.AddRange(SqlStore.ParseColumns(spec, out _));
            return set;
        }

        public SqlResultSet Add(params object[] values)
        {
            Rows.Add(values.Select((v, i) => SqlStore.Coerce(v, Columns[i].Type)).ToArray());
            return this;
        }
    }

    public sealed class SqlResult
    {
        public List<SqlResultSet> Sets { get; } = new List<SqlResultSet>();

        public int ReturnStatus { get; set; }
    }

    internal sealed class Row : Dictionary<string, object>
    {
        public Row() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class Table
    {
        public List<SqlColumn> Columns;
        public string Identity;
        public long NextIdentity = 1;
        public readonly List<Row> Rows = new List<Row>();
    }

    public sealed partial class SqlStore
    {
        internal static long TransactionCounter;
        private readonly object gate = new object();
        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);
        private List<Action> undo;

        public SqlStore()
        {
            foreach (var line in Schema.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                int colon = line.IndexOf(':');
                var table = new Table { Columns = ParseColumns(line.Substring(colon + 1), out var identity) };
                table.Identity = identity;
                tables.Add(line.Substring(0, colon).Trim(), table);
            }
            DefineProcedures();
        }

        private sealed class Procedure
        {
            public Func<SqlCall, SqlResult> Body;
            public string[] Positional;
        }

        /// <summary>Adds a row (properties of an anonymous object or a dictionary) to a table.</summary>
        public void Insert(string table, object values)
        {
            var dictionary = values as IDictionary<string, object>
                ?? values.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(values));
            lock (gate)
            {
                Add(table, dictionary);
            }
        }

        internal SqlResult Run(List<Action> transaction, Func<SqlResult> statement)
        {
            lock (gate)
            {
                undo = transaction;
                try
                {
                    return statement();
                }
                finally
                {
                    undo = null;
                }
            }
        }

        internal void Rollback(List<Action> log)
        {
            lock (gate)
            {
                for (int i = log.Count - 1; i >= 0; i--)
                {
                    log[i]();
                }
                log.Clear();
            }
        }

        internal SqlResult ExecuteProcedure(string name, SqlCall call)
        {
            string key = name.Split('.').Last().Trim('[', ']');
            if (!procedures.TryGetValue(key, out var procedure))
            {
                throw new SqlError(2812, 16, $"Could not find stored procedure '{name}'.");
            }
            return procedure.Body(call);
        }

        private static readonly Regex ExecShape = new Regex(@"^(?:exec(?:ute)?\s+)?(?<name>[\w\[\]]+(?:\.[\w\[\]]*)*)(?:\s+(?<args>.+))?$", RegexOptions.IgnoreCase);
        private static readonly Regex Argument = new Regex(@"\G\s*(?:(?<name>@\w+)\s*=\s*)?(?<value>N?'(?:[^']|'')*'|[-+]?\d+(?:\.\d+)?|@\w+|NULL)\s*(?:,|$)", RegexOptions.IgnoreCase);

        /// <summary>
        /// A text batch: one of the inline statements src sends, or "[EXEC] db.dbo.spName args"
        /// with literal or @variable arguments, positional or named.
        /// </summary>
        internal SqlResult ExecuteText(string text, SqlCall variables)
        {
            string normalized = Regex.Replace(text ?? string.Empty, @"\s+", " ").Trim();
            // Inline text runs only when it equals one of the fixed entries in statements, after
            // collapsing whitespace and ignoring case. SQL Server parses any valid T-SQL, but here
            // any other text must have the EXEC shape or it fails with error 102.
            foreach (var statement in statements)
            {
                if (string.Equals(Regex.Replace(statement.Key, @"\s+", " "), normalized, StringComparison.OrdinalIgnoreCase))
                {
                    return statement.Value(variables);
                }
            }
            var shape = ExecShape.Match(normalized);
            if (!shape.Success)
            {
                throw new SqlError(102, 15, $"The statement is not one the stand-in knows: {normalized}");
            }
            string name = shape.Groups["name"].Value;
            var call = new SqlCall(name, new List<SqlParam>());
            var positional = new List<object>();
            string args = shape.Groups["args"].Value;
            int at = 0;
            while (at < args.Length)
            {
                var m = Argument.Match(args, at);
                if (!m.Success || m.Length == 0)
                {
                    throw new SqlError(102, 15, $"Incorrect syntax near '{args.Substring(at)}'.");
                }
                at += m.Length;
                object value = Literal(m.Groups["value"].Value, variables);
                if (m.Groups["name"].Success)
                {
                    call.Add(m.Groups["name"].Value, value);
                }
                else
                {
                    positional.Add(value);
                }
            }
            string key = name.Split('.').Last().Trim('[', ']');
            // Named and positional arguments may be mixed in any order here, and the positional
            // ones fill the procedure's first names. SQL Server rejects a positional argument that
            // follows a named one (error 119).
            if (positional.Count > 0 && procedures.TryGetValue(key, out var procedure))
            {
                var names = procedure.Positional;
                if (positional.Count > names.Length)
                {
                    throw new SqlError(8144, 16, $"Procedure or function {key} has too many arguments specified.");
                }
                for (int i = 0; i < positional.Count; i++)
                {
                    call.Add(names[i], positional[i]);
                }
            }
            return ExecuteProcedure(name, call);
        }

        private static object Literal(string text, SqlCall variables)
        {
            if (text.StartsWith("@"))
            {
                var found = variables.Arguments.Where(a => string.Equals(a.Key, text, StringComparison.OrdinalIgnoreCase)).ToList();
                if (found.Count == 0)
                {
                    throw new SqlError(137, 15, $"Must declare the scalar variable \"{text}\".");
                }
                return found[0].Value;
            }
            if (text.EndsWith("'"))
            {
                int start = text.IndexOf('\'');
                return text.Substring(start + 1, text.Length - start - 2).Replace("''", "'");
            }
            if (string.Equals(text, "NULL", StringComparison.OrdinalIgnoreCase))
            {
                return DBNull.Value;
            }
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                return i;
            }
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
            {
                return l;
            }
            return decimal.Parse(text, CultureInfo.InvariantCulture);
        }

        // Table access for the statements (called under the lock).

        private Table T(string name) => tables[name];

        private IEnumerable<Row> Rows(string table) => T(table).Rows.ToList();

        private IEnumerable<Row> Where(string table, string column, object value) => Rows(table).Where(r => Same(r[column], value));

        private Row Add(string table, IDictionary<string, object> values)
        {
            var t = T(table);
            var row = new Row();
            // Each column left out becomes NULL. The stub has no column defaults and no NOT NULL
            // checks, while SQL Server applies both from the table definition.
            foreach (var c in t.Columns)
            {
                row[c.Name] = DBNull.Value;
            }
            foreach (var v in values)
            {
                var column = t.Columns.FirstOrDefault(c => string.Equals(c.Name, v.Key, StringComparison.OrdinalIgnoreCase))
                    ?? throw new SqlError(207, 16, $"Invalid column name '{v.Key}'.");
                row[column.Name] = Coerce(v.Value, column.Type);
            }
            // An explicit value for the identity column is accepted, and the counter moves past
            // it. SQL Server refuses such a value with error 544 unless IDENTITY_INSERT is on for
            // the table.
            if (t.Identity != null)
            {
                if (row[t.Identity] is DBNull)
                {
                    row[t.Identity] = Coerce(t.NextIdentity, t.Columns.First(c => c.Name == t.Identity).Type);
                }
                t.NextIdentity = Math.Max(t.NextIdentity, Convert.ToInt64(row[t.Identity]) + 1);
            }
            t.Rows.Add(row);
            undo?.Add(() => t.Rows.Remove(row));
            return row;
        }

        private Row Add(string table, params object[] nameValuePairs)
        {
            var values = new Dictionary<string, object>();
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                values[(string)nameValuePairs[i]] = nameValuePairs[i + 1];
            }
            return Add(table, values);
        }

        private void Set(Row row, string column, object value)
        {
            var type = tables.Values.First(t => t.Rows.Contains(row)).Columns.First(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase)).Type;
            var old = row[column];
            row[column] = Coerce(value, type);
            undo?.Add(() => row[column] = old);
        }

        private void Remove(string table, Row row)
        {
            var rows = T(table).Rows;
            int index = rows.IndexOf(row);
            if (index < 0)
            {
                return;
            }
            rows.RemoveAt(index);
            undo?.Add(() => rows.Insert(index, row));
        }

        /// <summary>Copies every argument whose name is a column of the table (less those skipped) onto the row.</summary>
        private void Assign(string table, Row row, SqlCall call, params string[] skip)
        {
            foreach (var a in call.Arguments)
            {
                string name = a.Key.TrimStart('@');
                if (!skip.Contains(name, StringComparer.OrdinalIgnoreCase) && T(table).Columns.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    Set(row, name, a.Value);
                }
            }
        }

        private Dictionary<string, object> Columns(string table, SqlCall call, params string[] skip)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var a in call.Arguments)
            {
                string name = a.Key.TrimStart('@');
                if (!skip.Contains(name, StringComparer.OrdinalIgnoreCase) && T(table).Columns.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    values[name] = a.Value;
                }
            }
            return values;
        }

        /// <summary>The rows as a result set with the table's columns (or those named).</summary>
        private SqlResultSet Select(string table, IEnumerable<Row> rows, params string[] columns)
        {
            var set = new SqlResultSet();
            set.Columns.AddRange(columns.Length == 0 ? T(table).Columns : columns.Select(n => T(table).Columns.First(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase))));
            foreach (var row in rows)
            {
                set.Rows.Add(set.Columns.Select(c => row[c.Name]).ToArray());
            }
            return set;
        }

        private static SqlResult Result(params SqlResultSet[] sets)
        {
            var result = new SqlResult();
            result.Sets.AddRange(sets);
            return result;
        }

        private static SqlResult Scalar(string spec, object value) => Result(SqlResultSet.Of(spec).Add(value));

        internal static bool Same(object a, object b)
        {
            if (a == null || b == null || a is DBNull || b is DBNull)
            {
                return false;
            }
            if (a is string || b is string)
            {
                return string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture).TrimEnd(), Convert.ToString(b, CultureInfo.InvariantCulture).TrimEnd(), StringComparison.OrdinalIgnoreCase);
            }
            if (a is Guid || b is Guid)
            {
                return Coerce(a, typeof(Guid)).Equals(Coerce(b, typeof(Guid)));
            }
            if (a is DateTime || b is DateTime)
            {
                return Convert.ToDateTime(a).Equals(Convert.ToDateTime(b));
            }
            return Convert.ToDecimal(a) == Convert.ToDecimal(b);
        }

        /// <summary>SQL Server's order of uniqueidentifier values.</summary>
        internal static int CompareGuid(object a, object b) => new SqlGuid((Guid)a).CompareTo(new SqlGuid((Guid)b));

        internal static object Coerce(object value, Type type)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            if (type == typeof(object) || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(Guid))
            {
                return new Guid(Convert.ToString(value));
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            // Only "1" and "true" (in any case) become true, and every other string becomes false.
            // In SQL Server a numeric string such as '2' converts to 1, and text it cannot convert
            // raises an error instead of giving false.
            if (type == typeof(bool) && value is string s)
            {
                return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static readonly Dictionary<string, Type> TypeNames = new Dictionary<string, Type>
        {
            ["int"] = typeof(int), ["bigint"] = typeof(long), ["tinyint"] = typeof(byte), ["bit"] = typeof(bool), ["str"] = typeof(string),
            ["guid"] = typeof(Guid), ["datetime"] = typeof(DateTime), ["decimal"] = typeof(decimal), ["float"] = typeof(double),
        };

        internal static List<SqlColumn> ParseColumns(string spec, out string identity)
        {
            identity = null;
            var columns = new List<SqlColumn>();
            foreach (var part in spec.Split(',').Select(p => p.Trim().Split(' ')))
            {
                columns.Add(new SqlColumn { Name = part[0], Type = TypeNames[part[1]] });
                if (part.Length > 2 && part[2] == "identity")
                {
                    identity = part[0];
                }
            }
            return columns;
        }
    }
}
