/*
 * Writes Google Play Games sign-in success, sign-in failure and sign-out callbacks to the Unity
 * log. It subscribes in OnEnable and unsubscribes in OnDisable, so a disabled or destroyed
 * component leaves no handlers on the static GPGManager events.
 */
using UnityEngine;

public class GooglePlayGames_Android : MonoBehaviour
{

	void OnEnable(){
		// Listen to all events for illustration purposes
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.userSignedOutEvent += userSignedOutEvent;
	}


	void OnDisable(){
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		GPGManager.userSignedOutEvent -= userSignedOutEvent;
	}

	void authenticationSucceededEvent( string param )
	{
		Debug.Log( "authenticationSucceededEvent: " + param );
	}


	void authenticationFailedEvent( string error )
	{
		Debug.Log( "authenticationFailedEvent: " + error );
	}

	
	void userSignedOutEvent()
	{
		Debug.Log( "userSignedOutEvent" );
	}
}
