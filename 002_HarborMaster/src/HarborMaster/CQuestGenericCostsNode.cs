/*
 * Cost node that, when resources are adjusted, turns the input-built resource table into a list of
 * resource items exposed as CostsData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster
{	public class CQuestGenericCostsNode : CQuestDynamicResourcesNode
    {
		private List<CResourceItemData> m_CostsData;
		public List<CResourceItemData> CostsData
		{
			get { return this.m_CostsData; }
		}
		
        protected override void AdjustResources()
        {
            m_CostsData = ResourceTable.GenerateResourceItems();
        }
    }
}
