// Stand-in for the Spine runtime's SkeletonAnimation, SkeletonDataAsset, SkeletonData and
// Animation (the package is not here); animations only have names and durations.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; }
		public float Duration { get; }
	}

	public class SkeletonData
	{
		public List<Animation> Animations { get; } = new List<Animation>();
	}
}

/// <summary>The host fills animations; GetSkeletonData hands them out.</summary>
public class SkeletonDataAsset : Object
{
	readonly Spine.SkeletonData data = new Spine.SkeletonData();

	public List<Spine.Animation> animations { get { return data.Animations; } }

	public Spine.SkeletonData GetSkeletonData(bool quiet) => data;
}

public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string animationName;
	public bool loop;
}
