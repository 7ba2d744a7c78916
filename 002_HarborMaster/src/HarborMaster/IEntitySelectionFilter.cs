/*
 * Decides whether an entity may be selected, given a release flag.
 */
using System;
using HarborMaster;


namespace HarborMaster
{
    public interface IEntitySelectionFilter
	{
		Boolean EntityAllowed(CEntity selected, Boolean release);
	}
}
