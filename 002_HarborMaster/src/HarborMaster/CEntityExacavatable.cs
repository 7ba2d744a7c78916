namespace HarborMaster
{
    /// <summary>
    /// Entity class for resource gathering buildings.
    /// </summary>
    public class CEntityExacavatable : CEntityStationary
    {
        #region members

        /// <summary>
        /// Set only when production starts successfully, so a failed try allows another click.
        /// </summary>
        private bool m_bExcavationInProgress;

        #endregion members

        #region entity implementations

        protected override void OnInit()
        {
            base.OnInit();
        }


        /// <summary>
        /// Returns wether the entity is selectable.
        /// </summary>
        /// <returns></returns>
        public override bool IsCurrentlySelectable()
        {
            // Never selectable; clicks still reach OnClick.
            return false;
        }

        /// <summary>
        /// Called when the user clicks an entity.
        /// </summary>
        public override void OnClick()
        {
            if (!m_bExcavationInProgress)
            {
                // Once true, later clicks do nothing; nothing here resets it.
                m_bExcavationInProgress = TryStartResourceProduction();
            }
        }
        #endregion entity implementations
    }
}
