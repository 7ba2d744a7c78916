using UnityEngine;

/// <summary>
/// Internal script to animate the UV's of the arrow objects in the production nodes.
/// </summary>
public class CRArrowUVAnimation : MonoBehaviour
{
	/// <summary>
	/// Updates the UV's... boing.
	/// </summary>
	void Update()
	{	
		// Reading renderer.material gives this renderer its own material instance, so the scroll
		// does not affect other arrows that share the material.
		Vector2 currentOffset = renderer.material.mainTextureOffset;
		
		// Scrolls one texture unit per second on both axes; the offset grows without bound and
		// relies on the texture wrapping.
		currentOffset -= Vector2.one * Time.deltaTime;
		
		renderer.material.mainTextureOffset = currentOffset;
	}
}
