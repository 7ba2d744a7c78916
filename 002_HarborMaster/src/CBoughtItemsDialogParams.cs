using UnityEngine;
using HarborMaster;
using System.Collections.Generic;



/// <summary>
/// Parameters used by <see cref="CBoughtItemsDialog"/>.
/// </summary>
public class CBoughtItemsDialogParams : CLogicParams
{
	/// <summary>
	/// Entities to list; empty by default, never null unless replaced.
	/// </summary>
	public List<CGarageEntity> entities = new List<CGarageEntity>();
}
