/*
 * Builds an in-memory catalog of store products (per-store identifiers, sizes, text) and game
 * expansions from a JSON document whose top-level "products" and "expansions" objects are keyed by
 * identifier. The ProductDataModel constructor parses the document once and passes each entry's
 * object to the Product or Expansion constructor. It stores the results in two dictionaries keyed
 * by the JSON key. Every query afterwards only reads those dictionaries, filtering or scanning
 * them on each call, and the expansion deck queries also check each identifier against the
 * DeckDefinition available sets. Apart from Expansion.DownloadedAssetBundleVersion, which callers
 * may set, Product and Expansion are filled only in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Model;
using IO = global::System.IO;

namespace Handelabra.Sentinels.View
{
	public class ProductDataModel
	{
		/// <summary>
		/// Any exception during parsing is logged rather than thrown, so the model can be left
		/// partly filled. Entries read before the failure stay; for example, if every product
		/// parses but the third expansion fails, the first two expansions are kept and the rest are
		/// absent.
		/// </summary>
		public ProductDataModel(string jsonText)
		{
			try
			{
				var jsonObject = JSONObject.Parse(jsonText);

				var productsJSON = jsonObject.GetObject("products");
				foreach (var kvp in productsJSON)
				{
					var product = new Product(kvp.Key, kvp.Value.Obj);
					// Indexer assignment, so a repeated key replaces the earlier Product instead
					// of throwing as Add would.
					_products[kvp.Key] = product;
				}

				var expansionsJSON = jsonObject.GetObject("expansions");
				foreach (var kvp in expansionsJSON)
				{
					var expansion = new Expansion(kvp.Key, kvp.Value.Obj);
					_expansions[kvp.Key] = expansion;
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}

		public IEnumerable<Product> AllProducts { get { return _products.Values; } }
		
		/// <summary>
		/// Evaluated lazily on each enumeration, filtering on the "available" flag each Product
		/// read from its JSON.
		/// </summary>
		public IEnumerable<Product> AvailableProducts { get { return AllProducts.Where(p => p.Available); } }
		
		public IEnumerable<Product> UnavailableProducts { get { return AllProducts.Where(p => !p.Available); } }
		
		public IEnumerable<Expansion> AllExpansions { get { return _expansions.Values; } }
		
		/// <summary>
		/// Same identifiers as AllExpansionIdentifiers, taken from each Expansion's Identifier,
		/// which the constructor set to its dictionary key.
		/// </summary>
		public IEnumerable<string> OrderedExpansionIdentifiers { get { return _expansions.Values.Select(e => e.Identifier); } }

		/// <summary>
		/// Union drops duplicates, so a deck listed by several expansions or categories appears
		/// once here, while the per-category properties below can repeat it.
		/// </summary>
		public IEnumerable<string> AllExpansionDeckIdentifiers { get { return AllExpansionHeroDeckIdentifiers.Union(AllExpansionVillainDeckIdentifiers).Union(AllExpansionTeamVillainDeckIdentifiers).Union(AllExpansionEnvironmentDeckIdentifiers); } }

		public IEnumerable<string> AllExpansionHeroDeckIdentifiers
		{
			get
			{
				var deckIdentifiers = new List<string>();
				foreach (var expansion in _expansions.Values)
				{
					// Keeps only heroes found in DeckDefinition.AvailableHeroes and builds a new
					// list on every call. Example: expansions listing [A, B] and [B, C], with all
					// three available, give A, B, B, C.
					deckIdentifiers.AddRange(expansion.HeroDeckIdentifiers.Where(d => DeckDefinition.AvailableHeroes.Contains(d)));
				}
				return deckIdentifiers;
			}
		}

		/// <summary>
		/// Same pattern as the hero list, filtered by AvailableVillains; the team-villain and
		/// environment properties below differ only in their source list and filter set.
		/// </summary>
		public IEnumerable<string> AllExpansionVillainDeckIdentifiers
		{
			get
			{
				var deckIdentifiers = new List<string>();
				foreach (var expansion in _expansions.Values)
				{
					deckIdentifiers.AddRange(expansion.VillainDeckIdentifiers.Where(d => DeckDefinition.AvailableVillains.Contains(d)));
				}
				return deckIdentifiers;
			}
		}

		public IEnumerable<string> AllExpansionTeamVillainDeckIdentifiers
		{
			get
			{
				var deckIdentifiers = new List<string>();
				foreach (var expansion in _expansions.Values)
				{
					deckIdentifiers.AddRange(expansion.TeamVillainDeckIdentifiers.Where(d => DeckDefinition.AvailableVillainTeamMembers.Contains(d)));
				}
				return deckIdentifiers;
			}
		}

		public IEnumerable<string> AllExpansionEnvironmentDeckIdentifiers
		{
			get
			{
				var deckIdentifiers = new List<string>();
				foreach (var expansion in _expansions.Values)
				{
					deckIdentifiers.AddRange(expansion.EnvironmentDeckIdentifiers.Where(d => DeckDefinition.AvailableEnvironments.Contains(d)));
				}
				return deckIdentifiers;
			}
		}

		public Product FindProduct(string productIdentifier)
		{
			Product result;
			// Leaves result null when no product has this key; a null key makes
			// Dictionary.TryGetValue throw ArgumentNullException.
			_products.TryGetValue(productIdentifier, out result);
			return result;
		}

		/// <summary>
		/// Linear scan over every product. A product is added at most once even if its list repeats
		/// the identifier, and an empty list comes back when none match.
		/// </summary>
		public IEnumerable<Product> FindProductsWithExpansion(string expansionIdentifier)
		{
			var result = new List<Product>();
			foreach (var product in _products.Values)
			{
				if (product.ExpansionIdentifiers.Contains(expansionIdentifier))
				{
					result.Add(product);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first product whose iOSProductID equals the argument, or null. Products
		/// without that JSON field hold a null ID, so passing null matches the first of them.
		/// </summary>
		public Product FindProductByiOSProductID(string iOSProductID)
		{
			return _products.Values.FirstOrDefault(p => p.iOSProductID == iOSProductID);
		}

		/// <summary>
		/// Compares against GoogleProductID, the same value UnibillIdentifier returns; null if
		/// nothing matches.
		/// </summary>
		public Product FindProductByUnibillerID(string unibillerID)
		{
			return _products.Values.FirstOrDefault(p => p.GoogleProductID == unibillerID);
		}

		public IEnumerable<string> AllExpansionIdentifiers { get { return _expansions.Keys; } }
		
		/// <summary>
		/// Returns the first expansion, in dictionary enumeration order, whose combined deck list
		/// contains the identifier, or null.
		/// </summary>
		public Expansion FindExpansionWithDeckIdentifier(string deckIdentifier)
		{
			foreach (var expansion in _expansions.Values)
			{
				if (expansion.DeckIdentifiers.Contains(deckIdentifier))
				{
					return expansion;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects each expansion sharing at least one deck with the argument. The argument is
		/// enumerated again for every deck checked, so a lazily built sequence is re-evaluated each
		/// time.
		/// </summary>
		public IEnumerable<Expansion> FindExpansionsWithDeckIdentifiers(IEnumerable<string> deckIdentifiers)
		{
			var result = new List<Expansion>();
			foreach (var expansion in _expansions.Values)
			{
				if (expansion.DeckIdentifiers.Any(d => deckIdentifiers.Contains(d)))
				{
					result.Add(expansion);
				}
			}
			return result;
		}

		/// <summary>
		/// NonSerialized keeps both lookup tables out of field serialization; their contents come
		/// only from the constructor.
		/// </summary>
		[NonSerialized]
		private Dictionary<string, Product> _products = new Dictionary<string, Product>();

		[NonSerialized]
		private Dictionary<string, Expansion> _expansions = new Dictionary<string, Expansion>();
	}

	public class Product
	{
		/// <summary>
		/// Reads "available" and "title" unconditionally; every other field is optional and stays
		/// null, or its list stays empty, when the key is absent. JSON numbers are cast straight to
		/// uint or int, which truncates fractions: 1.9 becomes 1.
		/// </summary>
		public Product(string identifier, JSONObject jsonObject)
		{
			Identifier = identifier;
			Available = jsonObject.GetBoolean("available");
			
			if (jsonObject.ContainsKey("expansionIdentifiers"))
			{
				var expansionIdentifiersJSON = jsonObject.GetArray("expansionIdentifiers");
				_expansionIdentifiers.AddRange(expansionIdentifiersJSON.Select(i => i.Str)); 
			}
			
			if (jsonObject.ContainsKey("steamAppID")) { SteamAppID = (uint)jsonObject.GetNumber("steamAppID"); }
			if (jsonObject.ContainsKey("steamPackageID")) { SteamPackageID = (uint)jsonObject.GetNumber("steamPackageID"); }
			
			if (jsonObject.ContainsKey("includedSteamAppIDs"))
			{
				var includedSteamAppIDsJSON = jsonObject.GetArray("includedSteamAppIDs");
				// Each array element is read as a number and cast to uint, one entry per element,
				// with duplicates kept.
				_includedSteamAppIDs.AddRange(includedSteamAppIDsJSON.Select(i => (uint)i.Number));
			}

			if (jsonObject.ContainsKey("iOSProductID")) { iOSProductID = jsonObject.GetString("iOSProductID"); }
			if (jsonObject.ContainsKey("iOSDownloadSize")) { iOSDownloadSize = (int)jsonObject.GetNumber("iOSDownloadSize"); }
			if (jsonObject.ContainsKey("iOSInstalledSize")) { iOSInstalledSize = (int)jsonObject.GetNumber("iOSInstalledSize"); }

			if (jsonObject.ContainsKey("googleProductID")) { GoogleProductID = jsonObject.GetString("googleProductID"); }
			if (jsonObject.ContainsKey("amazonSKU")) { AmazonSKU = jsonObject.GetString("amazonSKU"); }
			if (jsonObject.ContainsKey("androidDownloadSize")) { AndroidDownloadSize = (int)jsonObject.GetNumber("androidDownloadSize"); }
			if (jsonObject.ContainsKey("androidInstalledSize")) { AndroidInstalledSize = (int)jsonObject.GetNumber("androidInstalledSize"); }
			
			Title = jsonObject.GetString("title");
			if (jsonObject.ContainsKey("description")) { Description = jsonObject.GetString("description"); }
			if (jsonObject.ContainsKey("gameSetupDescription")) { GameSetupDescription = jsonObject.GetString("gameSetupDescription"); }
			if (jsonObject.ContainsKey("backgroundColor")) { BackgroundColor = jsonObject.GetString("backgroundColor"); }
		}

		public string Identifier { get; private set; }
		public IEnumerable<string> ExpansionIdentifiers { get { return _expansionIdentifiers; } }

		public uint? SteamAppID { get; private set; }
		public uint? SteamPackageID { get; private set; }
		public IEnumerable<uint> IncludedSteamAppIDs { get { return _includedSteamAppIDs; } }

		public string iOSProductID { get; private set; }
		public int? iOSDownloadSize { get; private set; }
		public int? iOSInstalledSize { get; private set; }

		public string GoogleProductID { get; private set; }
		public string AmazonSKU { get; private set; }
		public int? AndroidDownloadSize { get; private set; }
		public int? AndroidInstalledSize { get; private set; }

		public string Title { get; private set; }
		public string Description { get; private set; }
		public string GameSetupDescription { get; private set; }
		public bool Available { get; private set; }
		public string BackgroundColor { get; private set; }

		/// <summary>
		/// Null when the product has no UnibillIdentifier. Otherwise it asks Unibiller for the
		/// content path, and if that is null or empty it builds one under the persistent data path.
		/// For identifier "x" that gives &lt;persistentDataPath&gt;/unibill-content/x/content/.
		/// </summary>
		public string UnibillerDownloadPath { 
			get { 
				string unibillerContentPath = null;
				if (UnibillIdentifier != null) {
					unibillerContentPath = Unibiller.GetDownloadableContentPathFor(UnibillIdentifier);
					if (String.IsNullOrEmpty(unibillerContentPath)) {
						DebugLogger.LogForAmazon("Product: Using UnibillerDownloadPath workaround");
						unibillerContentPath = IO.Path.Combine(UnityEngine.Application.persistentDataPath, String.Format("unibill-content/{0}/content/", UnibillIdentifier));
					}
				}
				return unibillerContentPath;
			} 
		}
		
		/// <summary>
		/// Returns GoogleProductID unchanged, so it is null when the "googleProductID" key was
		/// absent.
		/// </summary>
		public string UnibillIdentifier {
			get {
				var productID = GoogleProductID as string;
				return productID;
			}
		}
		
		/// <summary>
		/// Returns AndroidDownloadSize without consulting the iOS size; InstalledSize below does
		/// the same with AndroidInstalledSize.
		/// </summary>
		public int? DownloadSize
		{
			get
			{
				int? result = null;
				result = AndroidDownloadSize;
				return result;
			}
		}
		
		public int? InstalledSize
		{
			get
			{
				int? result = null;
				result = AndroidInstalledSize;
				return result;
			}
		}
		
		public override string ToString()
		{
			return String.Format("[Product: Identifier={0}, UnibillIdentifier={1}]", Identifier, UnibillIdentifier);
		}

		private List<string> _expansionIdentifiers = new List<string>();
		private List<uint> _includedSteamAppIDs = new List<uint>();
	}

	public class Expansion
	{
		/// <summary>
		/// Requires "title" and "assetBundleVersion", and the version is truncated to int. The four
		/// deck lists are each optional and stay empty when their key is missing.
		/// </summary>
		public Expansion(string identifier, JSONObject jsonObject)
		{
			Identifier = identifier;
			Title = jsonObject.GetString("title");
			RequiredAssetBundleVersion = (int)jsonObject.GetNumber("assetBundleVersion");
			
			PopulateList(jsonObject, "heroes", _heroDeckIdentifiers);
			PopulateList(jsonObject, "villains", _villainDeckIdentifiers);
			PopulateList(jsonObject, "teamVillains", _teamVillainDeckIdentifiers);
			PopulateList(jsonObject, "environments", _environmentIdentifiers);
		}

		public string Identifier { get; private set; }
		public string Title { get; private set; }
		public int RequiredAssetBundleVersion { get; private set; }
		/// <summary>
		/// Publicly settable and left null by this class until a caller assigns it.
		/// </summary>
		public int? DownloadedAssetBundleVersion { get; set; }
		
		/// <summary>
		/// Union across the four lists drops duplicates, so a deck listed both as hero and as
		/// villain is yielded once. The sequence is rebuilt on every call.
		/// </summary>
		public IEnumerable<string> DeckIdentifiers { get { return HeroDeckIdentifiers.Union(VillainDeckIdentifiers).Union(TeamVillainDeckIdentifiers).Union(EnvironmentDeckIdentifiers); } }
		public IEnumerable<string> HeroDeckIdentifiers { get { return _heroDeckIdentifiers; } }
		public IEnumerable<string> VillainDeckIdentifiers { get { return _villainDeckIdentifiers; } }
		public IEnumerable<string> TeamVillainDeckIdentifiers { get { return _teamVillainDeckIdentifiers; } }
		public IEnumerable<string> EnvironmentDeckIdentifiers { get { return _environmentIdentifiers; } }

		/// <summary>
		/// Appends each array element's string value in JSON order; a missing key leaves the list
		/// unchanged.
		/// </summary>
		private void PopulateList(JSONObject jsonObject, string key, List<string> list)
		{
			if (jsonObject.ContainsKey(key))
			{
				var heroDecksJSON = jsonObject.GetArray(key);
				list.AddRange(heroDecksJSON.Select(i => i.Str));
			}
		}
		
		public override string ToString()
		{
			return String.Format("[Expansion: Identifier={0}, Title={1}, DeckIdentifiers={2}]", Identifier, Title, GenericListExtensions.ToRecursiveString(DeckIdentifiers));
		}
		
		private List<string> _heroDeckIdentifiers = new List<string>();
		private List<string> _villainDeckIdentifiers = new List<string>();
		private List<string> _teamVillainDeckIdentifiers = new List<string>();
		private List<string> _environmentIdentifiers = new List<string>();
	}
}
