/*
 * Lets a button pop the current scene off MenuController's stack, either when clicked or when the
 * Android back button is reported and this instance is the handler allowed to act on it.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class BackButton : MonoBehaviour 
	{
	
		// Use this for initialization
		void Start () 
		{
		
		}
		
		void OnEnable()
		{
			MenuController.RegisterForBackButton(this);
		}

		void OnDisable()
		{
			MenuController.UnregisterForBackButton(this);
		}
		
		// Update is called once per frame
		void Update () 
		{
            if (UICustomKeyBinding.GlobalEnabled && MenuController.ShouldGoBack(this))
			{
				GoBack();
			}
		}
		
		void GoBack()
		{
			MenuController.PopViewController();
		}
		
		void OnClick()
		{
			GoBack();
		}
	}
}
