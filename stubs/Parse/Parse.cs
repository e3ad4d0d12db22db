// Stand-in for the Parse backend SDK (Parse): objects, queries and analytics. There is no server:
// the backend is an in-memory store of this process. SaveAsync stores a copy of an object's data
// under its class name, queries find only what was saved (as new objects of the query's type), and
// analytics go nowhere.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>Names the backend class a ParseObject subclass stands for.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className)
        {
            this.ClassName = className;
        }

        public string ClassName { get; private set; }
    }

    public class ParseObject
    {
        /// <summary>The backend: class name -> object id -> saved data.</summary>
        internal static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> Store = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();

        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>For subclasses: the class name comes from their [ParseClassName], else their type name.</summary>
        protected ParseObject()
        {
            ParseClassNameAttribute attribute = (ParseClassNameAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(ParseClassNameAttribute));
            this.ClassName = attribute != null ? attribute.ClassName : this.GetType().Name;
        }

        public ParseObject(string className)
        {
            this.ClassName = className;
        }

        internal string ClassName { get; set; }

        /// <summary>Given by the backend on the first save; null before.</summary>
        public string ObjectId { get; internal set; }

        public object this[string key]
        {
            get { return this.data[key]; }
            set { this.data[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return this.data.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            return ConvertTo<T>(this.data[key]);
        }

        /// <summary>False when the key is absent; a value that cannot become a T throws.</summary>
        public bool TryGetValue<T>(string key, out T result)
        {
            object value;
            if (this.data.TryGetValue(key, out value))
            {
                result = ConvertTo<T>(value);
                return true;
            }
            result = default(T);
            return false;
        }

        private static T ConvertTo<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            if (typeof(T) == typeof(List<object>) && value is IEnumerable)
            {
                return (T)(object)((IEnumerable)value).Cast<object>().ToList();
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public Task SaveAsync()
        {
            lock (Store)
            {
                Dictionary<string, Dictionary<string, object>> table;
                if (!Store.TryGetValue(this.ClassName, out table))
                {
                    Store[this.ClassName] = table = new Dictionary<string, Dictionary<string, object>>();
                }
                if (this.ObjectId == null)
                {
                    this.ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
                }
                table[this.ObjectId] = new Dictionary<string, object>(this.data);
            }
            return Task.CompletedTask;
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string className;
        private readonly List<Func<ParseObject, bool>> constraints;
        private readonly int? limit;

        public ParseQuery(string className) : this(className, new List<Func<ParseObject, bool>>(), null)
        {
        }

        private ParseQuery(string className, List<Func<ParseObject, bool>> constraints, int? limit)
        {
            this.className = className;
            this.constraints = constraints;
            this.limit = limit;
        }

        private ParseQuery<T> Where(Func<ParseObject, bool> constraint)
        {
            return new ParseQuery<T>(this.className, new List<Func<ParseObject, bool>>(this.constraints) { constraint }, this.limit);
        }

        /// <summary>Objects whose value under key contains the given text, or, for a list, holds it.</summary>
        public ParseQuery<T> WhereContains(string key, string substring)
        {
            return this.Where(o =>
            {
                object value;
                o.data.TryGetValue(key, out value);
                if (value is string)
                {
                    return ((string)value).Contains(substring);
                }
                return value is IEnumerable && ((IEnumerable)value).Cast<object>().Any(e => Equals(e, substring));
            });
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value)
        {
            return this.Where(o =>
            {
                object field;
                return o.data.TryGetValue(key, out field) && field != null
                    && Comparer.Default.Compare(Convert.ChangeType(field, value.GetType(), CultureInfo.InvariantCulture), value) > 0;
            });
        }

        public ParseQuery<T> Limit(int count)
        {
            return new ParseQuery<T>(this.className, this.constraints, count);
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            List<T> results = new List<T>();
            lock (ParseObject.Store)
            {
                Dictionary<string, Dictionary<string, object>> table;
                if (ParseObject.Store.TryGetValue(this.className, out table))
                {
                    foreach (KeyValuePair<string, Dictionary<string, object>> saved in table)
                    {
                        T found = (T)Activator.CreateInstance(typeof(T), true);
                        found.ClassName = this.className;
                        found.ObjectId = saved.Key;
                        foreach (KeyValuePair<string, object> pair in saved.Value)
                        {
                            found.data[pair.Key] = pair.Value;
                        }
                        if (this.constraints.All(c => c(found)) && (this.limit == null || results.Count < this.limit))
                        {
                            results.Add(found);
                        }
                    }
                }
            }
            return Task.FromResult<IEnumerable<T>>(results);
        }
    }

    public static class ParseAnalytics
    {
        /// <summary>Analytics go nowhere.</summary>
        public static Task TrackAppOpenedAsync()
        {
            return Task.CompletedTask;
        }
    }

    public static class ParseTaskExtensions
    {
        /// <summary>
        /// The task whose continuations are meant for the main thread. There is no Unity main loop
        /// to hand them to here, so it is the task itself.
        /// </summary>
        public static Task<T> OnMainThread<T>(this Task<T> task)
        {
            return task;
        }
    }
}
