namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// An enumeration that represents the timing of a trigger.
	/// </summary>
	public enum TriggerTiming
	{
		/// <summary>
		/// Specifies that the trigger should fire before the action.
		/// </summary>
		Before,
		/// <summary>
		/// Specifies that the trigger should fire after the action.
		/// </summary>
		After
	}
}
