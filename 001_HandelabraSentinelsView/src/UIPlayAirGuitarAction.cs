using System.Collections;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Plays the Guise music when Air Guitar is performed; the effect runs without blocking the
	/// action.
	/// </summary>
	public class UIPlayAirGuitarAction : UIGameAction
	{
		// this is a quick hack to add some GUISE music to our game so that we can call it perfunctorily
		// should be the LAST ACTION PLAYED BY AIR GUITAR
		public override bool ImplementsWillPerformAction => true;
		public override IEnumerator WillPerformAction()
		{
			StartCoroutine(EffectsHelper.PlayGuiseEffect("Guise-AirGuitar"));
			yield return null;
		}
	}
}
