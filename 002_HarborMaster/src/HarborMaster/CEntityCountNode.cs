/*
 * Quest value provider that counts stationary entities, excluding excavatables, and writes the
 * count to its Count output. Initialize caches the contacts by name. Each Update reads the filter
 * inputs into flags, resets the count and visits every stationary through the entity manager. With
 * no type filter on, every stationary counts. Otherwise a stationary counts when it matches any
 * enabled filter, after the optional max-upgrade check.
 */
using Dralavia.Xml;

namespace HarborMaster
{
    /// <summary>
    /// Node to count entities based on our filters.
    /// </summary>
    [NodeEditorAttribute("Stationary Count", "Value Provider/")]
    [NodeInputContactAttribute("Filter Max Upgraded", typeof(CBoolContact))]
    [NodeInputContactAttribute("Filter Decorations", typeof(CBoolContact))]
    [NodeInputContactAttribute("Entity Id", typeof(CIntContact))]
    [NodeInputContactAttribute("Filter Entity Id", typeof(CBoolContact))]
    [NodeInputContactAttribute("Filter Production Buildings", typeof(CBoolContact))]
    [NodeInputContactAttribute("Filter Storage Buildings", typeof(CBoolContact))]
    [NodeInputContactAttribute("Filter Dockable Buildings", typeof(CBoolContact))]
    [NodeOutputContactAttribute("Count", typeof(CIntContact))]
    public class CEntityCountNode : CQuestNode
    {
        /// <summary>
        /// The Id of the entity to count.
        /// </summary>
        private CIntContact m_EntityId = null;

        /// <summary>
        /// The result of the counting.
        /// </summary>
        private CIntContact m_OutputContact = null;

        /// <summary>
        /// If true, count the stationaries with the given entity Id.
        /// </summary>
        private CBoolContact m_StationaryWildcardContact = null;
        /// <summary>
        /// Missing inputs leave these null, and Update treats a null contact as false.
        /// </summary>
        private CBoolContact m_FilterDecorationsContact = null;
        private CBoolContact m_FilterMaxUpgradedContact = null;
        private CBoolContact m_FilterProductionBuildingsContact = null;
        private CBoolContact m_FilterDockableBuildingsContact = null;
        private CBoolContact m_FilterStorageBuildingsContact = null;

        private bool m_FilterEntityWithType = false;        
        private bool m_FilterDecorations = false;
        private bool m_FilterDockable = false;
        private bool m_FilterProduction = false;
        private bool m_FilterStorage = false;
        private bool m_AtLeastOneFilter = false;

        private bool m_CountMaxUpgraded = false;
        private int m_Count = 0;
        
        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

            // Update uses these cached contacts, so Initialize must run first; m_OutputContact is
            // used without a null check.
            m_EntityId = GetInput("Entity Id") as CIntContact;

            m_StationaryWildcardContact = GetInput("Filter Entity Id") as CBoolContact;
            m_FilterDecorationsContact = GetInput("Filter Decorations") as CBoolContact;
            m_FilterMaxUpgradedContact  = GetInput("Filter Max Upgraded") as CBoolContact;
            m_FilterProductionBuildingsContact = GetInput("Filter Production Buildings") as CBoolContact;
            m_FilterDockableBuildingsContact = GetInput("Filter Dockable Buildings") as CBoolContact;
            m_FilterStorageBuildingsContact = GetInput("Filter Storage Buildings") as CBoolContact;

            m_OutputContact = GetOutput("Count") as CIntContact;
        }

        public override void Update()
        {
            base.Update();

            // The entity id filter needs both the "Filter Entity Id" flag set and an "Entity Id"
            // contact present.
            m_FilterEntityWithType = m_StationaryWildcardContact != null && m_StationaryWildcardContact.Value && m_EntityId != null;
            m_FilterDecorations    = (m_FilterDecorationsContact   != null) ? m_FilterDecorationsContact.Value : false;
            m_FilterDockable       = (m_FilterDockableBuildingsContact   != null) ? m_FilterDockableBuildingsContact.Value : false;
            m_FilterProduction     = m_FilterProductionBuildingsContact != null && m_FilterProductionBuildingsContact.Value;
            m_FilterStorage        = m_FilterStorageBuildingsContact    != null && m_FilterStorageBuildingsContact.Value;               
            
            // Max Upgraded is not part of this check, so it narrows the count only while another
            // filter is on.
            m_AtLeastOneFilter     = m_FilterEntityWithType || m_FilterDecorations || m_FilterDockable || m_FilterProduction || m_FilterStorage;
            
            m_CountMaxUpgraded     = (m_FilterMaxUpgradedContact != null) ? m_FilterMaxUpgradedContact.Value : false;
            
            // Reset before each pass, because Visit adds to this shared field.
            m_Count = 0;
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationary>(Visit);
            m_OutputContact.Value = m_Count;
        }

        private void Visit(CEntityStationary stationary)
        {
            // Excavatables are never counted, whatever the filters say.
            if (stationary is CEntityExacavatable)
            {
                return;
            }

            if (!m_AtLeastOneFilter)
            {
                ++m_Count;
                return;
            }

            if (m_CountMaxUpgraded)
            {
                CEntityDescriptionStationary description = stationary.DescriptionContainer.StationaryDescription;
                int maxLevel = description.m_Stages.Length;
                // Stage indices run from 0 to Length-1, so with 3 stages only CurrentStage 2
                // passes as fully upgraded.
                bool notMaxUpgraded = (stationary.CurrentStage != maxLevel - 1);
                if (notMaxUpgraded)
                {
                    return;
                }
            }

            bool success      = false;
            bool decoration   = false;
            bool dockable     = false;
            bool production   = false;
            bool storage      = false;
            
            // Each match flag is computed only when its filter is on; disabled filters stay false
            // and cannot contribute.
            if (m_FilterEntityWithType)
            {
                success = (stationary.DescriptionContainer.Id == m_EntityId.Value);
            }

            if (m_FilterDecorations)
            {
                decoration = stationary as CEntityDecoration != null;
            }

            if (m_FilterDockable)
            {
                dockable = stationary as CEntityDockableBuilding != null;
            }

            if (m_FilterProduction)
            {
                production = stationary.GetProducerOrNull<CBuildingResourceProducer>() != null;
            }
            
            if (m_FilterStorage)
            {
                storage = stationary as CEntityStorage != null;
            }

            // Filters combine by OR, so a decoration counts under the decoration filter even when
            // its id differs from the requested one.
            if (success || decoration || dockable || storage || production)
            {
                ++m_Count;
            }
        }
    }
}
