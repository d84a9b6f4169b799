/*
 * Clears the social blinger flag on start and provides button actions to open the photobooth scene
 * or invite friends.
 */
using UnityEngine;

public class CoffeeShop : MonoBehaviour
{
	void Start()
	{
		CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kSocial, false);
	}

	public void GoToCoffeeShop()
	{
		SceneMgr.Instance.GoToScene("photobooth");
	}
	
	public void InviteFriends()
	{
		BeatniksFacebookMgr.Instance.InviteFriends();
	}
}
