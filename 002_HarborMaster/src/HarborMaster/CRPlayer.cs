/*
 * Holds the player's currencies and resources, XP and friendship points with their levels, and
 * cached caps for harbor values. XP and FP each go through a CPlayerLevel built from a static
 * level table in Init. Init must run before Clear, the XP and FP properties or DeSerialize,
 * because those use the level objects. Harbor caps are computed lazily: DeSerialize or
 * SetHarborValuesDirty mark them dirty, and the next cap query sums the stationary entities'
 * contributions and clamps them to the caps for the level.
 */
using System;
using System.Collections.Generic;

namespace HarborMaster
{
    public class CRPlayer
    {
        public CDralaviaGenericDelegate<Action> delegateLevelUp = null;
        public CDralaviaGenericDelegate<Action<int, float>> delegateXPChanged = null;
        public CDralaviaGenericDelegate<Action> delegateFriendshipLevelUp = null;
        public CDralaviaGenericDelegate<Action<int, float>> delegateFPChanged = null;

        // Currency
        public int VC = 0;          // 'Standard' currency, earned gradually over gameplay
        public int RC = 0;          // Premium currency, hard to come by for end users, directly deposited by developers
        public int Energy = 0;
        public int Wood = 0;
        public int Coal = 0;
        public int Oil = 0;
        public int Ore = 0;
        
        CEnergySpawner m_energySpawner = new CEnergySpawner();

        /* Interface methods
         */

        // Constructor

        public CRPlayer()
        {
        }


        public void Init()
        {
            CLevelTable table = CRStaticDataManager.Instance.GetXPLevelTable();
            m_PlayerXPLevel = new CPlayerLevel(table);

            CLevelTable table2 = CRStaticDataManager.Instance.GetFPLevelTable();
            m_PlayerFPLevel = new CPlayerLevel(table2);

            // Zeroes everything once the level objects exist; Clear writes Xp directly, so no
            // delegates fire.
            Clear();
        }


        public void Clear()
        {
            VC = 0;
            RC = 0;
            Energy = 0;
            Wood = 0;
            Coal = 0;
            Oil = 0;
            Ore = 0;
            
            m_PlayerXPLevel.Xp = 0;
            m_PlayerFPLevel.Xp = 0;
        }


        public CEnergySpawner energySpawner
        {
            get { return m_energySpawner; }
        }


        public int XP
        {
            get
            {
                return m_PlayerXPLevel.Xp;
            }
            set
            {
                // Level-up fires at most once per set, even when the new value crosses several
                // levels, and not at all when the level stays or drops. The changed delegate fires
                // on every set, passing the new XP and PercentLevelDone.
                int oldLevel = m_PlayerXPLevel.Level;
                m_PlayerXPLevel.Xp = value;
                if ( m_PlayerXPLevel.Level > oldLevel )
                {
                    if ( delegateLevelUp != null && delegateLevelUp.Valid )
                    {
                        delegateLevelUp.Invoke();
                    }
                }
                if ( delegateXPChanged != null && delegateXPChanged.Valid )
                {
                    delegateXPChanged.Invoke( m_PlayerXPLevel.Xp, m_PlayerXPLevel.PercentLevelDone );
                }
            }
        }


        public int Level
        {
            get
            {
                return m_PlayerXPLevel.Level;
            }
        }


        public int FP
        {
            get
            {
                return m_PlayerFPLevel.Xp;
            }
            set
            {
                // Same rule as XP, using the friendship level object and its delegates.
                int oldLevel = m_PlayerFPLevel.Level;
                m_PlayerFPLevel.Xp = value;
                if ( m_PlayerFPLevel.Level > oldLevel )
                {
                    if ( delegateFriendshipLevelUp != null && delegateFriendshipLevelUp.Valid )
                    {
                        delegateFriendshipLevelUp.Invoke();
                    }
                }
                if ( delegateFPChanged != null && delegateFPChanged.Valid )
                {
                    delegateFPChanged.Invoke( m_PlayerFPLevel.Xp, m_PlayerFPLevel.PercentLevelDone );
                }
            }
        }


        public int FriendshipLevel
        {
            get
            {
                return m_PlayerFPLevel.Level;
            }
        }


        // Serialization

        public CSerializedPlayer Serialize()
        {
            CSerializedPlayer data = new CSerializedPlayer();
            data.vc = VC;
            data.rc = RC;
            data.energy = Energy;
            data.wood = Wood;
            data.coal = Coal;
            data.oil = Oil;
            data.ore = Ore;
            data.xp = m_PlayerXPLevel.Xp;
            data.fp = m_PlayerFPLevel.Xp;
            // level and friendLevel are written for the save, but they are derived from the
            // points; DeSerialize ignores them and the levels follow from xp and fp.
            data.level = m_PlayerXPLevel.Level;
            data.friendLevel = m_PlayerFPLevel.Level;
            return data;
        }


        public void DeSerialize( CSerializedPlayer _data )
        {
            VC = _data.vc;
            RC = _data.rc;
            Energy = _data.energy;
            Wood = _data.wood;
            Coal = _data.coal;
            Oil = _data.oil;
            Ore = _data.ore;
            // Points are set directly, bypassing the XP and FP setters, so loading fires no
            // delegates.
            m_PlayerXPLevel.Xp = _data.xp;
            m_PlayerFPLevel.Xp = _data.fp;
            // Forces the harbor caps to be recomputed on the next query.
            m_bHarborValuesDirty = true;
        }


        internal int GetHarborValueCap( CRTypes.EHarborValue harborValueEnum )
        {
            // The cast truncates toward zero, so a cap of 12.9 reads as 12.
            return (int)GetHarborValueCapFloat( harborValueEnum );
        }


        internal float GetHarborValueCapFloat( CRTypes.EHarborValue harborValueEnum )
        {
            // Recomputes only when marked dirty; otherwise the cached results are returned.
            if ( m_bHarborValuesDirty )
            {
                ComputeHarborValueCaps();
            }

            // A value that was never filled in reads as 0. That is possible when the first computation
            // returns early for a foreign harbor, because the dictionary stays empty.
            float value;
            if ( m_HarborValuesCurrent.TryGetValue( harborValueEnum, out value ) )
            {
                return value;
            }
            return 0;
        }


        public void SetHarborValuesDirty()
        {
            m_bHarborValuesDirty = true;
        }


        private void ComputeHarborValueCaps()
        {
            if ( CEntityManager.Instance.isForeignHarborLoaded )
            {
                // Leaves the dirty flag set and the cached values as they were, so the next query
                // tries again.
                return;
            }
            foreach ( CRTypes.EHarborValue harborValueEnum in (CRTypes.EHarborValue[])Enum.GetValues( typeof( CRTypes.EHarborValue ) ) )
            {
                if ( harborValueEnum == CRTypes.EHarborValue.NONE )
                {
                    continue;
                }
                // Every value except NONE is reset to 0 first, because the entities add their
                // contributions onto these entries.
                m_HarborValuesCurrent[ harborValueEnum ] = 0;
            }

            CEntityManager.Instance.ForEachEntityOfType<CEntityStationary>(AddHarborValuesFromStationaryEntities);

            // apply overall cap for each value
            {
                // Caps come from static data for CPlayerManager.Instance.Level.
                CHarborValuesDescription data = CRStaticDataManager.Instance.GetHarborValuesCaps( CPlayerManager.Instance.Level );

                foreach (CRTypes.EHarborValue harborValueEnum in (CRTypes.EHarborValue[])Enum.GetValues(typeof(CRTypes.EHarborValue)))
                {
                    if (harborValueEnum == CRTypes.EHarborValue.NONE)
                    {
                        continue;
                    }
                    // When GetHarborValue yields no cap, the summed value is left as it is,
                    // without the lower bound of 0 either.
                    float cap = float.MaxValue;
                    if (data.GetHarborValue(harborValueEnum, ref cap))
                    {
                        // Example: stations summing to 140 with a cap of 100 give 100, and a
                        // negative sum gives 0.
                        m_HarborValuesCurrent[harborValueEnum] = UnityEngine.Mathf.Clamp(m_HarborValuesCurrent[harborValueEnum], 0, cap);
                    }
                }
                // Cleared only after the full pass, so an exception earlier leaves the caps dirty
                // for the next call.
                m_bHarborValuesDirty = false;
            }
        }


        private void AddHarborValuesFromStationaryEntities( CEntityStationary entity )
        {
            // Each entity writes its contributions into the shared dictionary being summed.
            entity.CollectHarborValues( m_HarborValuesCurrent );
        }


        // Private member data

        public CPlayerLevel m_PlayerXPLevel; // encapsulates access to XP and player level relation
        public CPlayerLevel m_PlayerFPLevel;

        private bool m_bHarborValuesDirty = true;
        private Dictionary<CRTypes.EHarborValue, float> m_HarborValuesCurrent = new Dictionary<CRTypes.EHarborValue, float>();
    }
}
