/*
 * Derives level and progress figures from a total XP value using a CLevelTable. The figures are
 * computed lazily. Setting Xp marks them stale by putting m_PlayerLevel back to -1. The next read
 * of any derived property then runs CalcLevel once and caches all four values.
 */
using HarborMaster;
public class CPlayerLevel
{
    CLevelTable m_LevelTable;
    int m_Xp;
    /// <summary>
    /// -1 marks the cached values as stale and in need of recomputation.
    /// </summary>
    int m_PlayerLevel = -1;
    int m_XpThisLevel = -1;
    int m_XpNeededThisLevel = -1;
    int m_XpTotalNeededNextLevel = -1;

    public CPlayerLevel(CLevelTable _table)
    {
        m_LevelTable = _table;
    }

    void CalcLevel(int _xp)
    {
        int level;
        // Stops at the first level whose next threshold is above the XP, capped at the maximum
        // level. With thresholds 100, 250 and 500 for levels 1 to 3 and 180 XP, the loop ends at
        // level 1.
        for(level = 0; level < m_LevelTable.GetMaxLevel() && _xp >= m_LevelTable.GetXPRequiredForLevel(level + 1); level++);

        if(level < m_LevelTable.GetMaxLevel())
        {
            int levelStart = m_LevelTable.GetXPRequiredForLevel(level);
            m_XpTotalNeededNextLevel = m_LevelTable.GetXPRequiredForLevel(level + 1);
            // In that example the start is 100, the next total is 250, needed is 150 and progress
            // is 80, so PercentLevelDone is about 0.53.
            m_XpNeededThisLevel = m_XpTotalNeededNextLevel - levelStart;
            m_XpThisLevel = _xp - levelStart;
        }
        else
        {
            // At the maximum level there is no next step, so progress and needed are both 0 and
            // the total is the table's maximum XP.
            m_XpTotalNeededNextLevel = m_LevelTable.GetMaxXP();
            m_XpNeededThisLevel = 0;
            m_XpThisLevel = 0;
        }

        m_PlayerLevel = level;
    }

    public int XpTotalNeededNextLevel
    {
        get
        {
            if (m_PlayerLevel < 0)
                CalcLevel(m_Xp);

            return m_XpTotalNeededNextLevel;
        }
    }

    public int XpThisLevel
    {
        get
        {
            if (m_PlayerLevel < 0)
                CalcLevel(m_Xp);

            return m_XpThisLevel;
        }
    }

    public int XpNeededThisLevel
    {
        get 
        {
            if (m_PlayerLevel < 0)
                CalcLevel(m_Xp);

            return m_XpNeededThisLevel;
        }
    }

    public float PercentLevelDone
    {
        get { return XpThisLevel / ((float)XpNeededThisLevel); }
    }

    public int Xp
    {
        get { return m_Xp; }
        set
        {
            m_PlayerLevel = -1;
            m_Xp = value;
        }
    }

    public int Level
    {
        get
        {
            if (m_PlayerLevel < 0)
                CalcLevel(m_Xp);

            return m_PlayerLevel;
        }
    }
}
