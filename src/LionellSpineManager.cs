/*
 * Plays Spine animations for the character according to the loaded scene. Awake finds the
 * "success" and "stand" animations among the skeleton's animations. In Main it plays a random
 * animation once, then loops "stand" for 5 to 9 of its lengths, and repeats. In ResultSuccess or
 * ResultComplete it alternates "success" and "stand" forever; other scenes get no animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Animation = Spine.Animation;

public class LionellSpineManager : MonoBehaviour {
	private SkeletonAnimation lionellAnimation;
	private List<Animation> animations;

	private Animation stand;
	private Animation success;
	
	void Awake () 
	{
		lionellAnimation = GetComponent<SkeletonAnimation>();
		animations = lionellAnimation.skeletonDataAsset.GetSkeletonData(true).Animations;
		
		foreach (Animation animation in animations) 
		{
			if(animation.Name.Equals("success"))
			{
				success = animation;
			}
			else if(animation.Name.Equals("stand"))
			{
				stand = animation;
			}
		}
	}
	
	void Start ()
	{
		string loadSceneName = Application.loadedLevelName;
		if(loadSceneName.Equals("Main"))
		{
			StartCoroutine("playRandomAnimation");
		}
		else if(loadSceneName.Equals("ResultSuccess") || loadSceneName.Equals ("ResultComplete"))
		{
			StartCoroutine("playLoopSuccessAnimation");
		}
	}

	private IEnumerator playRandomAnimation()
	{
		// Any animation can be drawn, including "stand" and "success".
		Animation animation = animations[Random.Range(0, animations.Count)];
		lionellAnimation.animationName = animation.Name;
		yield return new WaitForSeconds(animation.Duration);
		
		lionellAnimation.loop = true;
		lionellAnimation.animationName = stand.Name;
		// The integer Random.Range excludes its upper bound, so stand repeats 5 to 9 times.
		yield return new WaitForSeconds(stand.Duration*Random.Range(5, 10));
		
		lionellAnimation.loop = false;
		// Restarts itself by name as a new coroutine, then this one ends.
		StartCoroutine("playRandomAnimation");
	}

	private IEnumerator playLoopSuccessAnimation()
	{
		GM.DebugLog("playLoopSuccessAnimation");
		lionellAnimation.animationName = success.Name;
		// A random 0.5 to 2.0 s is added after success, so the cycles drift apart in timing.
		yield return new WaitForSeconds(success.Duration + Random.Range(0.5f, 2.0f));
		
		lionellAnimation.animationName = stand.Name;
		yield return new WaitForSeconds(stand.Duration);
		StartCoroutine("playLoopSuccessAnimation");
	}
	
}
