/*
 * Button that also triggers on back-key release by claiming top priority, forcing the pressed
 * state and raising a normal-state event before the regular update.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CGuiBackButton : CGuiButton
{
	public override void ScreenUpdate()
	{
		if(CInputManager.IsBackKeyReleased())
		{
			HighestPriority = float.MaxValue;
			HighestPriorityButton = this;
			SetMouseOver(true);
			State = CStateObjects.EState.STATE_PRESSED;
			OnGuiButtonEvent(this, CStateObjects.EState.STATE_NORMAL, EventIdentifier);
		}
		base.ScreenUpdate();
	}
}
