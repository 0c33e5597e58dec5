// Stand-in for the ad plug-in's AdvertisementHandler: it keeps the banner's settings and prints
// the banner instead of showing one. No ad service is rebuilt.
using UnityEngine;

public class AdvertisementHandler
{
	public enum AdvSize { BANNER }
	public enum AdvOrientation { HORIZONTAL }
	public enum Position { TOP, LEFT }
	public enum AnimationInType { SLIDE_IN_LEFT }
	public enum AnimationOutType { FADE_OUT }
	public enum LevelOfDebug { LOW }

	static string publisher;
	static AdvSize size;
	static Position vertical, horizontal;
	static bool enabled;

	public static void Instantiate(string publisherId, AdvSize advSize, AdvOrientation orientation, Position verticalPosition,
		Position horizontalPosition, bool testDevice, AnimationInType inType, AnimationOutType outType, LevelOfDebug debug)
	{
		publisher = publisherId;
		size = advSize;
		vertical = verticalPosition;
		horizontal = horizontalPosition;
	}

	public static void EnableAds() { enabled = true; }

	public static void ShowAds()
	{
		if (enabled) Debug.Log("(ad) " + size + " banner at " + vertical + " " + horizontal + " for " + publisher);
	}
}
