using UnityEngine;

/// <summary>
/// 이름으로 자식 Transform 을 깊이 우선으로 찾는다.
/// </summary>
public static class TransformEx
{
	public static Transform Search(this Transform target, string name)
	{
		if (target.name == name)
			return target;

		for (int i = 0; i < target.childCount; i++)
		{
			Transform found = Search(target.GetChild(i), name);
			if (found != null)
				return found;
		}
		return null;
	}
}
