/*
 * Makes random room names of the form "Title #N". The comic titles are loaded lazily, once, into
 * static fields. They come from JSONText if it was set before the first call, or else from the
 * flavour references on cards in the available deck definitions. One draw picks a single issue
 * uniformly across all titles, so a title's chance grows with its issue count. A title whose
 * expansions are neither empty nor both purchased and downloaded is rejected, and the code draws
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public static class RoomNameGenerator
	{
		/// <summary>
		/// Read only while the titles are still unloaded; later changes have no effect.
		/// </summary>
		public static string JSONText = null;
		private static List<ComicTitle> _comicTitles = null;
		/// <summary>
		/// Sum of NumIssues over _comicTitles; it is the range of the random draw.
		/// </summary>
		private static int _totalIssueNumbers = 0;

		public static string GetRandomName()
		{
			if (_comicTitles == null)
			{
				if (JSONText == null)
				{
					InitializeComicTitlesFromDeckDefinitions();
				}
				else
				{
					InitializeComicTitlesFromJSON(JSONText);
				}
			}
			
			string result = null;
			// Loops until a permitted title is drawn (for ever if none is permitted); with no title
			// loaded there is nothing to draw, and the fallback below names the room.
			while (result == null && _totalIssueNumbers > 0)
			{
				// The integer Range excludes its maximum, so idx runs from 1 to _totalIssueNumbers
				// inclusive.
				int idx = UnityEngine.Random.Range(1, _totalIssueNumbers + 1);

				// Walks the titles, subtracting each title's issue count until idx fits. For
				// example, with A at 3 issues and B at 5, a draw of 5 skips A (5 > 3), leaves idx
				// 2, and picks B's second issue.
				foreach (ComicTitle comic in _comicTitles)
				{
					if (idx <= comic.NumIssues)
					{
						// disallow comics that we don't even have
						if (comic.ExpansionIdentifiers.Count() == 0 || comic.ExpansionIdentifiers.Any(e => DLCHelper.IsExpansionPurchased(e) && DLCHelper.IsExpansionDownloaded(e)))
						{
							// Maps the 1-based position onto the title's range, e.g. min 10 and
							// idx 2 give issue 11.
							int issueNumber = idx + comic.MinIssueNumber - 1;
							result = comic.Name + " #" + issueNumber;
						}
						else
						{
							Debug.LogWarning("Not allowed to use " + comic.Name);
						}
						// Stops after the first matching title whether it was allowed or not; a
						// rejection leaves result null, so the while loop draws again.
						break;
					}

					idx -= comic.NumIssues;
				}
			}

			// Reached only when no issues are loaded, since the loop otherwise runs until it gets
			// a name.
			if (result == null)
			{
				// should never happen, but just in case...
				result = "Handelabra Comics #" + UnityEngine.Random.Range(1, _totalIssueNumbers + 1);
			}

			return result;
		}


		private static void InitializeComicTitlesFromJSON(string jsonText)
		{
			_comicTitles = new List<ComicTitle>();
			// Reset here so that a parse failure leaves the count matching the titles that were
			// added before the exception.
			_totalIssueNumbers = 0;

			try
			{
				JSONArray titles = JSONArray.Parse(jsonText);
				foreach (JSONValue titleVal in titles)
				{
					JSONObject title = titleVal.Obj;

					string name = title.GetString("name");
					// JSON numbers are doubles; the cast truncates them.
					int minIssueNumber = (int)title.GetNumber("min");
					int maxIssueNumber = (int)title.GetNumber("max");
					string expansionString = title.GetString("expansions");
					IEnumerable<string> expansions;
					if(string.IsNullOrEmpty(expansionString))
					{
						expansions = new List<string>();
					}
					else
					{
						// Split does not trim, so spaces around commas stay in the identifiers.
						expansions = expansionString.Split(',');
					}
					ComicTitle comic = new ComicTitle(name, maxIssueNumber, minIssueNumber, expansions);
					_comicTitles.Add(comic);
					_totalIssueNumbers += comic.NumIssues;
				}


			}
			catch (Exception ex)
			{
				// The exception is logged rather than thrown, and any titles parsed before it stay
				// in use.
				Debug.LogException(ex);
			}
		}

		private static void InitializeComicTitlesFromDeckDefinitions()
		{
			// get all available Sentinels decks and environments
            var decks = DeckDefinition.AvailableHeroes.Concat(DeckDefinition.AvailableVillains).Concat(DeckDefinition.AvailableEnvironments);

			// gather comic names
        	Dictionary<string, int> comicNames = new Dictionary<string, int>();
        	Dictionary<string, HashSet<string>> comicExpansions = new Dictionary<string, HashSet<string>>();
        	foreach(string deck in decks)
        	{
				var def = Handelabra.Sentinels.Engine.Model.DeckDefinitionCache.GetDeckDefinition(deck);
	            foreach(var card in def.CardDefinitions)
	            {
					string flavor = card.FlavorReference;
					if(!String.IsNullOrEmpty(flavor))
					{
						// Parses flavour such as "X, Foo #3": ", " is at index 1, so nameStart is
						// 3 and "#" is at 7. The name length is 7 - 3 - 1 = 3, giving "Foo", and
						// issue 3 is read from the text after "#".
						int nameStart = 0;
						if(flavor.IndexOf(", ") != -1)
						{
							nameStart = flavor.IndexOf(", ") + 2;
						}

						int nameEnd = flavor.Length - nameStart;
						int numberStart = flavor.IndexOf("#");
						// Flavour with no "#", or with "#" before the name start, is skipped.
						if(numberStart >= nameStart)
						{
							// nameEnd holds a length for Substring, not an end index.
							nameEnd = numberStart - nameStart - 1;

							string comicName = flavor.Substring(nameStart, nameEnd);
							// Int32.Parse throws if the text after "#" is not an integer, which
							// ends the whole initialisation.
							int comicIssueNumber = Int32.Parse(flavor.Substring(numberStart+1)); // probably 1, but you never know
							if(comicNames.ContainsKey(comicName))
							{
								// Keeps the highest issue number seen for each comic across all
								// cards.
								comicIssueNumber = Math.Max(comicIssueNumber, comicNames[comicName]);
							}
							comicNames[comicName] = comicIssueNumber;
							if(!comicExpansions.ContainsKey(comicName))
							{
								comicExpansions[comicName] = new HashSet<string>();
							}
							// Decks with no expansion identifier are recorded as "base".
							if(def.ExpansionIdentifier != null)
							{
								comicExpansions[comicName].Add(def.ExpansionIdentifier);
							}
							else
							{
								comicExpansions[comicName].Add("base");
							}
						}
					}
	            }
        	}

			// load/generate the comic names
        	_comicTitles = new List<ComicTitle>();
			_totalIssueNumbers = 0;
			foreach(string name in comicNames.Keys.OrderBy(k => k)) // order alphabetically
			{
				IEnumerable<string> expansions;
				HashSet<string> set = comicExpansions[name];
				int maxIssue = comicNames[name];

				if(set.Contains("base"))
				{
					expansions = new List<string>(); // using base.  make empty to indicate this comic is always allowed in games
				}
				else
				{
					expansions = set;
				}
				// Titles from deck data always start at issue 1, so they cover issues 1 through
				// the highest issue seen.
				ComicTitle comic = new ComicTitle(name, maxIssue, 1, expansions);
				_comicTitles.Add(comic);
				_totalIssueNumbers += comic.NumIssues;
			}
		}
	}

	/// <summary>
	/// Holds one comic's name, inclusive issue range and the expansions that permit it; an empty
	/// expansion list means no expansion is required.
	/// </summary>
	public class ComicTitle
	{
		private List<string> _expansionIdentifiers;

		public ComicTitle(string name, int maxIssueNumber, int minIssueNumber, IEnumerable<string> expansions)
		{
			Name = name;
			MaxIssueNumber = maxIssueNumber;
			MinIssueNumber = minIssueNumber;
			// Copied into a list, so later changes to the source set are not seen.
			_expansionIdentifiers = expansions.ToList();
		}
		
		public string Name { get; private set; }
		public int MaxIssueNumber { get; private set; }
		public int MinIssueNumber { get; private set; }
		
		/// <summary>
		/// Inclusive count, e.g. min 10 and max 12 give 3.
		/// </summary>
		public int NumIssues { get { return MaxIssueNumber - MinIssueNumber + 1; } }
		public IEnumerable<string> ExpansionIdentifiers { get { return _expansionIdentifiers; } }
		
		public override string ToString ()
		{
			return string.Format ("[ComicTitle: Name={0}, MaxIssueNumber={1}, MinIssueNumber={2}, NumIssues={3}, ExpansionIdentifiers={4}]", Name, MaxIssueNumber, MinIssueNumber, NumIssues, ExpansionIdentifiers);
		}
	}
}
