/*
 * Builds one help section from JSON. It reads the id and title and creates a HelpPage, in order,
 * for each entry in the pages array. Pages whose standaloneOnly flag is true are skipped, so a
 * section can end up with no pages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace Handelabra.Sentinels.View
{
	public class HelpSection
	{
		private List<HelpPage> _pages = new List<HelpPage>();

		public HelpSection(JSONObject jsonObject)
		{
			Identifier = jsonObject.GetString("id");
			Title = jsonObject.GetString("title");

			var pages = jsonObject.GetArray("pages");
			foreach (var page in pages)
			{
				var includePage = true;
				// The key is checked first, so entries without the flag are included.
				if (page.Obj.ContainsKey("standaloneOnly") && page.Obj.GetBoolean("standaloneOnly"))
				{
					includePage = false;
				}

				if (includePage)
				{
					var helpPage = new HelpPage(page.Obj, this);
					_pages.Add(helpPage);
				}
			}
		}

		public string Identifier
		{
			get;
			private set;
		}

		public string Title
		{
			get;
			private set;
		}

		public IEnumerable<HelpPage> Pages
		{
			get
			{
				return _pages;
			}
		}
	}
}
