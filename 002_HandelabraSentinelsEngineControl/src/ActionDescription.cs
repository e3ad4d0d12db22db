namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// An flag used to specify an extra check of an action upon which a trigger is listening.
	/// </summary>
	public enum ActionDescription
	{
		/// <summary>
		/// A default denoting no extra check.
		/// </summary>
		Unspecified,
		/// <summary>
		/// Specifies that the damage being inflicted must have taken hit point damage in order for the trigger to count.
		/// </summary>
		DamageTaken
	}
}
