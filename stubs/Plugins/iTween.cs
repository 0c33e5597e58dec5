// Stand-in for the iTween animation library: FadeFrom fades a GUIText from the given alpha back
// to its own over the given time, then sends the oncomplete message; Hash builds the arguments.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Hashtable args;
	GUIText target;
	float fromAlpha, toAlpha, startTime, duration;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void FadeFrom(GameObject target, Hashtable args)
	{
		var tween = (iTween)target.AddComponent(typeof(iTween));
		tween.args = args;
		tween.target = target.guiText;
		tween.toAlpha = tween.target.color.a;
		tween.fromAlpha = Convert.ToSingle(args["alpha"]);
		tween.duration = Convert.ToSingle(args["time"]);
		tween.startTime = Time.time + Convert.ToSingle(args["delay"] ?? 0);
		tween.SetAlpha(tween.fromAlpha);
	}

	void SetAlpha(float alpha)
	{
		Color c = target.color;
		c.a = alpha;
		target.color = c;
	}

	void Update()
	{
		float t = (Time.time - startTime) / duration;
		SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, t));
		if (t < 1) return;
		Destroy(this);
		if (args["oncomplete"] is string message && args["oncompletetarget"] is GameObject receiver)
			receiver.SendMessage(message);
	}
}
