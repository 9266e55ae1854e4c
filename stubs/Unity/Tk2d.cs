// Stand-in for the tk2d (2D Toolkit) package's sprites, sprite animator, collection data and
// camera (the package is not here); nothing is drawn.
using UnityEngine;

public class tk2dSpriteCollectionData : Object { }

public class tk2dSpriteAnimationClip
{
	public string name;
}

/// <summary>A clip played here ends on the next frame, then AnimationCompleted is called.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	public System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	int playedFrame;
	bool playing;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }

	public void Play(string clipName)
	{
		CurrentClip = new tk2dSpriteAnimationClip { name = clipName };
		playing = true;
		playedFrame = Engine.frame;
	}

	void Update()
	{
		if (!playing || Engine.frame <= playedFrame) return;
		playing = false;
		AnimationCompleted?.Invoke(this, CurrentClip);
	}
}

public class tk2dSprite : MonoBehaviour
{
	public string CurrentSpriteName { get; private set; }

	public void SetSprite(tk2dSpriteCollectionData collection, string spriteName) => CurrentSpriteName = spriteName;

	public void SetSprite(string spriteName) => CurrentSpriteName = spriteName;
}

public class tk2dSlicedSprite : tk2dSprite { }

public class tk2dCamera : MonoBehaviour { }
