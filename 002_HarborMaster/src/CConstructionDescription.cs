/*
 * Holds the construction requirements parsed from XML: duration, minimum player and friendship
 * levels, resource costs, reward with an optional quest, and required buildings. CanConstruct
 * tests these in a fixed order and returns the first failure it meets. ConsumeResources then takes
 * one energy plus the costs. It does not re-test availability, so callers run CanConstruct first.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;
using HarborMaster;
using HarborMaster.KPI;

public class CConstructionDescription
{
	public int durationSeconds;
	public int requiredLevel;
	public int requiredFriendshipLevel;
	public CResourceTable resourceCosts;
	public CResourceTable resourceReward;
	public string rewardQuestId;
	public List<BuildingRequirement> requiredBuildings;
	
	/// <summary>
	/// One entry from the requirements list: a building id and the minimum stage it must reach.
	/// </summary>
	public class BuildingRequirement
	{
		public int buildingId;
		public int buildingStage;

		public BuildingRequirement(XmlNode _Node)
		{
			FromXML(_Node);
		}

		private void FromXML(XmlNode _Node)
		{
			XmlAttributeCollection attributes = _Node.Attributes;
			
			XmlNode NodeId = attributes.GetNamedItemSafe("id");
			// Int32.Parse throws if the text is not numeric, unlike the TryParse calls used for
			// the outer attributes.
			buildingId = Int32.Parse(NodeId.Text);

			XmlNode NodeStage = attributes.GetNamedItemSafe("stage");
			buildingStage = Int32.Parse(NodeStage.Text);
		}
	}

	public CConstructionDescription()
	{
	}

	public CConstructionDescription(XmlNode _Node)
	{
		FromXML(_Node);
	}

	private void FromXML(XmlNode _Node)
	{
		XmlNode node;

		XmlAttributeCollection attributes = _Node.Attributes;
		
		node = attributes.GetNamedItemSafe("duration");
		// TryParse sets durationSeconds to 0 if the text is not numeric.
		int.TryParse(node.Text, out durationSeconds);
		
		// level and f_level are optional, and when absent their requirements stay 0.
		node = attributes.GetNamedItem("level");
		if (node != null)
		{
			int.TryParse(node.Text, out requiredLevel);
		}

		node = attributes.GetNamedItem("f_level");
		if (node != null)
		{
			int.TryParse(node.Text, out requiredFriendshipLevel);
		}
		
		XmlNode nodeResources = _Node.ChildNodes.GetNamedItem("costs");
		if (nodeResources != null)
		{
			// Without a costs node, resourceCosts stays null, which skips the resource check and
			// the resource consumption.
			resourceCosts = new CResourceTable(nodeResources);
		}

		XmlNode nodeReward = _Node.ChildNodes.GetNamedItem("reward");
		if (nodeReward != null)
		{
			resourceReward = new CResourceTable(nodeReward);

			XmlNode nodeQuest = nodeReward.ChildNodes.GetNamedItem("quest");
			if (nodeQuest != null)
			{
				rewardQuestId = nodeQuest.Attributes.GetNamedItemSafe("id").Text;
			}
		}
		
		//<requirements>
		//	<building id="10" stage="2" />
		//	<building id="0" stage="2" />
		//</requirements>

		XmlElement xmlRequirements = (XmlElement)_Node.ChildNodes.GetNamedItem("requirements");
		if (xmlRequirements != null)
		{
			XmlNodeList buildings = xmlRequirements.GetChildElements("building");
			if(buildings.Count > 0)
			{
				// The list is created only when at least one building element exists, so otherwise
				// requiredBuildings stays null and the check is skipped.
				requiredBuildings = new List<BuildingRequirement>();
				for (int index = 0; index < buildings.Count; index++)
				{
					requiredBuildings.Add(new BuildingRequirement(buildings[index]));
				}
			}
		}
	}

    public CanConstructResultInfo CanConstruct()
	{
		// The default overload includes the energy test and uses no building context.
		return CanConstruct(true, null);
	}
	
	public CanConstructResultInfo CanConstruct(bool _includeEnergyTest, CEntityStationary _atBuilding)
	{
		// Order of checks: level, friendship level, required buildings, energy, resources.
		if(CPlayerManager.Instance.Level < requiredLevel)
		{
			return new CanConstructResultInfo(CanConstructResult.LevelTooLow);
		}

		if (CPlayerManager.Instance.FriendshipLevel < requiredFriendshipLevel)
		{
			return new CanConstructResultInfo(CanConstructResult.FriendshipLevelTooLow);
		}

		if (requiredBuildings != null)
		{
            for (int index = 0; index < this.requiredBuildings.Count; index++)
			{
				BuildingRequirement requirement = this.requiredBuildings[index];
				// Built before the checks so that both failure paths report the requirement's id
				// and stage.
				CanConstructResultInfo info = new CanConstructResultInfo(CanConstructResult.MissingRequiredBuilding);
				info.missingBuildingId = requirement.buildingId;
				info.missingBuildingStage = requirement.buildingStage;

				if(_atBuilding != null)
				{
                    // When the requirement names the building being checked from, its own stage is
                    // compared directly and no world search happens. With a required stage of 2
                    // and the building at stage 1, MissingRequiredBuilding is returned.
                    if (_atBuilding.EntityId == requirement.buildingId)
                    {
                        if (requirement.buildingStage > _atBuilding.CurrentStage)
                        {
                            // The building is constructed but the stage is wrong
                            return info;
                        }
                        else
                        {
                            // everything's fine
                            continue;
                        }
                    }
				}
				
				// Any building with this id at the required stage satisfies the requirement, and
				// an empty result fails it.
				List<CEntityStationary> stationaries = CEntityManager.Instance.FindStationaries(requirement.buildingId, requirement.buildingStage);
				if (stationaries.Count == 0)
				{
					return info;
				}
			}
		}

		// Requires at least 1 energy, the same amount ConsumeResources deducts.
		if (_includeEnergyTest && CPlayerManager.Instance.Energy < 1)
		{
			return new CanConstructResultInfo(CanConstructResult.NotEnoughEnergy);
		}
		
		if (resourceCosts != null)
		{
            // CheckResources returns the shortfall, so any row in it means at least one cost
            // cannot be paid, and that table goes into the result.
            CResourceTable missing = CPlayerManager.Instance.CheckResources(resourceCosts);
            if (missing.HasRows())
			{
				return new CanConstructResultInfo(CanConstructResult.NotEnoughResources, missing);
			}
		}
		
		return new CanConstructResultInfo(CanConstructResult.Success);
	}

	public void ConsumeResources(CResourceKPI _kpi)
	{
		// One energy is deducted on every construction, whether or not there are resource costs.
		CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.ENERGY, -1, true, _kpi);

		if(this.resourceCosts != null)
		{
			CPlayerManager.Instance.ConsumeResources(this.resourceCosts, _kpi);
		}
	}
}
