/*
 * Static helpers build GUI objects in the scene: each creates a named GameObject, attaches it
 * under the given parent's transform when one is passed (otherwise it stays at the scene root),
 * zeroes its local position, and adds one GUI component. CreateGuiScreen is the exception: it
 * builds a whole screen root with an orthographic camera, an empty child element, the CGuiScreen
 * component and a pixel-perfect helper. Other creators can then be called with that returned
 * screen as their parent, so new elements sit under its camera.
 */
using UnityEngine;
public class CGuiCreator
{
	/// <summary>
	/// Adds the text component only when the object lacks one, so repeated calls never stack
	/// duplicates.
	/// </summary>
	public static void CreateTextComponent(GameObject parent)
	{
		CGuiTextComponent textComponent = parent.GetComponent<CGuiTextComponent>();
		if(null == textComponent)
		{
			parent.AddComponent<CGuiTextComponent>();
		}
	}
	public static GameObject CreateGuiScreen(GameObject parent)
	{
		GameObject newScreen = new GameObject("GuiScreen");
		if(null != parent)
		{
			if(null != newScreen)
			{
				newScreen.transform.parent = parent.transform;
			}
		}
		// Orthographic size is half the visible height, so 384 gives a view 768 world units tall,
		// matching the 768 target heights set on the helper below; depth 20 draws this camera
		// after cameras with lower depth.
		newScreen.AddComponent<Camera>();
		Camera cam = newScreen.GetComponent<Camera>();
		cam.isOrthoGraphic = true;
		cam.orthographicSize = 384;
		cam.depth = 20;
		// A zero-size CGuiElement child placed 10 units along the camera's local z.
		GameObject nullObject = new GameObject("GuiNull");
		nullObject.transform.parent = newScreen.transform;
		nullObject.transform.localPosition = new Vector3(0, 0, 10);
		CGuiElement nullElement = nullObject.AddComponent<CGuiElement>();
		nullElement.Size = new Vector3(0, 0, 0);
		newScreen.AddComponent<CGuiScreen>();
		tk2dPixelPerfectHelper helperScript = newScreen.AddComponent<tk2dPixelPerfectHelper>();
		helperScript.collectionOrthoSize = 1;
		helperScript.collectionTargetHeight = 768;
        helperScript.targetResolutionHeight = 768.0f;
		return newScreen;
	}
	/// <summary>
	/// Runs after parenting in every creator, so the new object lands on its parent's origin; with
	/// no parent it lands on the world origin.
	/// </summary>
	public static void ZeroRelativePosition(GameObject go)
	{
		GameObject parent = go;
		if(null != parent.transform)
		{
			go.transform.localPosition = new Vector3(0, 0, 0);
		}
	}
	public static void CreateGuiElement(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiElement");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiElement element = newElement.AddComponent<CGuiElement>();
	}
	public static void CreateGuiList(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiElement");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiList element = newElement.AddComponent<CGuiList>();
	}
	public static GameObject CreateGuiImage(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiImage");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiImage element = newElement.AddComponent<CGuiImage>();
		return newElement;
	}
	public static void CreateGuiButton(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiButton");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiButton element = newElement.AddComponent<CGuiButton>();
	}
	public static void CreateGuiProductButton(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiProductButton");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiProductButton element = newElement.AddComponent<CGuiProductButton>();
	}
	public static void CreateGuiBackButton(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiBackButton");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiBackButton element = newElement.AddComponent<CGuiBackButton>();
	}
	public static GameObject CreateGuiTextBox(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiTextBox");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiTextBox element = newElement.AddComponent<CGuiTextBox>();
		return newElement;
	}
	public static GameObject CreateGuiButtonGroup(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiButtonGroup");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiButtonGroup element = newElement.AddComponent<CGuiButtonGroup>();
		return newElement;
	}
	public static GameObject CreateGuiImageSliced(GameObject parent)
	{
		GameObject newElement = new GameObject("GuiImageSliced");
		if(null != parent)
		{
			if(null != newElement)
			{
				newElement.transform.parent = parent.transform;
			}
		}
		ZeroRelativePosition(newElement);
		CGuiImageSliced element = newElement.AddComponent<CGuiImageSliced>();
		return newElement;
	}
}
