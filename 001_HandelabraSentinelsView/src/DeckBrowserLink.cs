/*
 * Gives typed, read-only access to Parse objects of the class "DeckBrowserLinks": title,
 * identifiers, URL, description and kind. BaseParseObject supplies the lookups, so each property
 * reads the underlying Parse field by its key constant on every access.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using Boomlagoon.JSON;

namespace Handelabra.Sentinels.View
{
    public class BaseParseObject : ParseObject
    {
        /// <summary>
        /// Converts each element of the stored list with ToString, and a missing key yields an
        /// empty sequence rather than null. The projection is lazy, so elements are converted only
        /// as the result is enumerated.
        /// </summary>
        protected IEnumerable<string> GetStringList(string key)
        {
            IEnumerable<string> result = null;
            List<object> internalResult = null;
            if (this.TryGetValue(key, out internalResult))
            {
                result = internalResult.Select(o => o.ToString());
            }
            else
            {
                result = new List<string>();
            }
            return result;
        }

        protected T GetValue<T>(string key, T defaultValue = default(T))
        {
            T result = defaultValue;
            this.TryGetValue<T>(key, out result);
            return result;
        }
    }

    /// <summary>
    /// Names the remote Parse class that this subclass maps to.
    /// </summary>
    [ParseClassName("DeckBrowserLinks")]
    public class DeckBrowserLink : BaseParseObject
    {
        public const string TitleKey = "title";
        public const string IdentifiersKey = "identifiers";
        public const string URLKey = "url";
        public const string DescriptionKey = "description";
        public const string KindKey = "kind";

        public DeckBrowserLink() : base()
        {
        }

        public string Title
        {
            get { return this.GetValue<string>(TitleKey); }
        }

        public IEnumerable<string> Identifiers
        {
            get { return this.GetStringList(IdentifiersKey); }
        }

        public string URL
        {
            get { return this.GetValue<string>(URLKey); }
        }

        public string Description
        {
            get { return this.GetValue<string>(DescriptionKey); }
        }

        public string Kind
        {
            get { return this.GetValue<string>(KindKey); }
        }

        public override string ToString()
        {
            return string.Format("[DeckBrowserLink: Title={0}, Identifiers={1}, URL={2}, Description={3}, Kind={4}]", Title, Identifiers, URL, Description, Kind);
        }
    }
}
