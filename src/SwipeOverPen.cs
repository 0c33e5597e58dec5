using UnityEngine;

//Shoots the current player's pen in the direction of a mouse or touch swipe
public class SwipeOverPen : MonoBehaviour
{
	// A swipe shorter than this many pixels is a tap and shoots nothing.
	public const float MinSwipeLength = 10;
	// Impulse for each pixel of swipe and each point of the pen's Speed.
	public const float ForcePerPixel = 0.04f;

	public bool EnableSwipeFunctionality;
	private Vector3 swipeStart;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			swipeStart = Input.mousePosition;
		}
		if (!Input.GetMouseButtonUp(0) || !EnableSwipeFunctionality)
		{
			return;
		}
		GameModel model = GameModel.getInstance();
		Vector3 swipe = Input.mousePosition - swipeStart;
		if (swipe.magnitude < MinSwipeLength || !model.UserCanGiveForce || model.CurrentPlayer.PlayerType != PlayerTypes.LOCALPLAYER)
		{
			return;
		}
		// Screen y points up and the camera looks along z at the table, so the swipe on the screen
		// is the shot's direction on the table.
		model.ShootCurrentPen(swipe * (ForcePerPixel * model.CurrentPlayer.PlayerPen.Speed));
	}
}
