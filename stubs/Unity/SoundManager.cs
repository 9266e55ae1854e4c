// Stand-in for the SoundManager package's static sound-effect calls (the package is not here);
// nothing is heard, plays are counted.
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager
{
	/// <summary>The clips played since the last Stop, oldest first.</summary>
	public static readonly List<AudioClip> Played = new List<AudioClip>();

	public static void PlaySFX(AudioClip clip) => Played.Add(clip);

	public static void Stop() => Played.Clear();
}
