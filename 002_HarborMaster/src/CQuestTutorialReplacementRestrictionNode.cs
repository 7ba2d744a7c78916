/*
 * On trigger, adds one placement restriction rectangle to the current terrain, built from the
 * node's Position, Width and Height inputs.
 */
using Dralavia;
using Dralavia.Xml;
using UnityEngine;

/// <summary>
/// Adds a placement restriction rectangle to the terrain when triggered
/// </summary>
public class CQuestTutorialReplacementRestrictionNode : CQuestBooleanTriggerNode
{
	protected override void OnTrigger ()
	{
		base.OnTrigger ();

		CGenericNodeContactValue<SGridPos> posNode = GetInput("Position") as CGenericNodeContactValue<SGridPos>;
		CGenericNodeContactValue<int> widthNode = GetInput("Width") as CGenericNodeContactValue<int>;
		CGenericNodeContactValue<int> heightNode = GetInput("Height") as CGenericNodeContactValue<int>;

		// A missing input or one of another contact type casts to null, so nothing is added and
		// only an error is logged.
		if (posNode != null && widthNode != null && heightNode != null)
		{
			CTerrain.Current.AddPlacementRestrictionRectangle(posNode.Value, widthNode.Value, heightNode.Value);
		}
		else
		{
			CDralaviaDebug.Log ("Error in input setup of " + GetType ().Name);
		}
	}
}
