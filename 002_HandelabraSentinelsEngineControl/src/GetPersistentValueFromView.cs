using System;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// Represents a function delegate used to pull persistent values from a game view.
	/// </summary>
	/// <param name="key">The persistent value key.</param>
	/// <param name="type">The expected return type of the value.</param>
	/// <returns>The persisted value.</returns>
	public delegate object GetPersistentValueFromView(string key, Type type);
}
