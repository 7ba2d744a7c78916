/*
 * Finds this logic's scene root, the object named "SceneRoot_" plus the Scene name, when the logic
 * starts. It destroys that root when the logic ends unless sceneRootDontDestroy is set. OnLoad
 * turns PlayPopupSound on.
 */
using UnityEngine;
using HarborMaster;
using Dralavia;

namespace HarborMaster
{	
	public class CLogicBase : CLogic 
	{
		private GameObject sceneRoot = null;
		private bool sceneRootDontDestroy;
		private bool mPlayPopupSound = false;
		protected bool PlayPopupSound
		{
			get { return mPlayPopupSound; }
			set { mPlayPopupSound = value; }
		}

		public override void OnLoad() {
			base.OnLoad();

			PlayPopupSound = true;
		}
		
		public override void OnStart() {
			base.OnStart();

			this.sceneRoot = GameObject.Find("SceneRoot_" + Scene);
		}

		public override void OnEnd() {
			base.OnEnd();
		
			if (sceneRootDontDestroy == false)
			{	// Remove SceneRoot
				GameObject.Destroy(sceneRoot);
			}
		}		
	}

}
