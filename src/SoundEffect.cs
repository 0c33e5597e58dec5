/*
 * Holds inspector-assigned references to the force, hit and button audio GameObjects.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour {
	public GameObject ForceAudio;
	public GameObject HitAudio;
    public GameObject ButtonSound;
}
