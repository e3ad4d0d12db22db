/*
 * Parses help JSON into an ordered list of sections and moves between pages across sections,
 * wrapping around at the ends. A parse failure is only logged, so the model keeps whatever
 * sections were added before the error, possibly none. Page navigation moves within a section. At
 * either end of a section it steps to the neighbouring section, wrapping from last to first and
 * from first to last.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.View
{
	public class HelpDataModel
	{
		[NonSerialized]
		private List<HelpSection> _sections = new List<HelpSection>();

		public HelpDataModel(string jsonText)
		{
			try
			{
				var json = JSONObject.Parse(jsonText);
				var sections = json.GetArray("sections");
				foreach (var section in sections)
				{
					var helpSection = new HelpSection(section.Obj);
					var includeSection = true;
					if (includeSection)
					{
						_sections.Add(helpSection);
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		public IEnumerable<HelpSection> Sections
		{
			get
			{
				return _sections;
			}
		}

		public HelpPage FindNextPage(HelpPage page)
		{
			var index = page.Section.Pages.IndexOf(page).Value;
			// On a section's last page, the result is the next section's first page. For example,
			// with two sections, the last page of section two leads to the first page of section
			// one. First throws if that section has no pages.
			if (index == page.Section.Pages.Count() - 1)
			{
				var nextSection = FindNextSection(page.Section);
				return nextSection.Pages.First();
			}
			else
			{
				return page.Section.Pages.ElementAt(index + 1);
			}
		}

		public HelpPage FindPreviousPage(HelpPage page)
		{
			var index = page.Section.Pages.IndexOf(page).Value;
			if (index == 0)
			{
				var previousSection = FindPreviousSection(page.Section);
				return previousSection.Pages.Last();
			}
			else
			{
				return page.Section.Pages.ElementAt(index - 1);
			}
		}

		public HelpSection FindNextSection(HelpSection section)
		{
			// A section that is not in the list gives IndexOf -1, so this returns the first
			// section.
			var index = _sections.IndexOf(section) + 1;
			// Moving past the end wraps to 0. With three sections, the section at index 2 leads to
			// index 0.
			if (index >= _sections.Count)
			{
				index = 0;
			}
			return _sections.ElementAt(index);
		}

		public HelpSection FindPreviousSection(HelpSection section)
		{
			// Index 0 gives -1 and wraps to the last section. A section that is not in the list
			// gives -2, which also wraps to the last section.
			var index = _sections.IndexOf(section) - 1;
			if (index < 0)
			{
				index = _sections.Count - 1;
			}
			return _sections.ElementAt(index);
		}
	}
}
