namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// Represents a function delegate use to update the game view persistent storage.
	/// </summary>
	/// <param name="key">The persistent view key.</param>
	/// <param name="value">The persisted value.</param>
    public delegate void SetPersistentValueInView(string key, object value);
}
