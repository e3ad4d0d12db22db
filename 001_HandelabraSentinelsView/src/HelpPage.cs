/*
 * An immutable help page read from one JSON object. It holds its id, title, owning section and an
 * atlas index taken from a JSON number.
 */
using UnityEngine;
using Boomlagoon.JSON;

namespace Handelabra.Sentinels.View
{
	public class HelpPage
	{
		public HelpPage(JSONObject jsonObject, HelpSection section)
		{
			Identifier = jsonObject.GetString("id");
			Title = jsonObject.GetString("title");
			Section = section;
			// The cast truncates toward zero, so 2.7 becomes 2.
			AtlasIndex = (int)jsonObject.GetNumber("atlas");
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

		public HelpSection Section
		{
			get;
			private set;
		}

		public int AtlasIndex
		{
			get;
			private set;
		}
	}
}
