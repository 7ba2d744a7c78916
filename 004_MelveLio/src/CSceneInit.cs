/*
 * Component with an empty Awake; it performs no initialization.
 */
using UnityEngine;

public class CSceneInit : MonoBehaviour 
{	
	void Awake () 
	{	
	}
	

}
