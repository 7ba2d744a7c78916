using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Json wrapper for quest data.
/// </summary>
public class CQuestChainsData
{
    /// <summary>
    /// Chain id mapped to its quest ids in chain order.
    /// </summary>
    private Dictionary<string, List<int>> m_Lists = new Dictionary<string, List<int>>();
    /// <summary>
    /// Initializes a new instance of the <see cref="CQuestChainsData"/> class.
    /// </summary>
    /// <param name="_data">The _data.</param>
    public CQuestChainsData(JSONNode _data)
    {
        ParseData(_data);
    }

    /// <summary>
    /// Determines whether the given quest is in the given chain.
    /// </summary>
    /// <param name="_questId">The _quest id.</param>
    /// <param name="_chainId">The _chain id.</param>
    /// <returns>
    ///   <c>true</c> if the specified _quest id is in chain; otherwise, <c>false</c>.
    /// </returns>
    public bool IsQuestInChain(int _questId, string _chainId)
    {
        // An unknown chain id makes the dictionary lookup throw KeyNotFoundException instead of
        // returning false; the same holds for the other lookups.
        return m_Lists[_chainId].Contains(_questId);
    }

    /// <summary>
    /// Gets the Index of the given quest in the given chain
    /// </summary>
    /// <param name="_questId"></param>
    /// <param name="_chainId"></param>
    /// <returns>Index or -1</returns>
    public int FindIndexOfQuestInChain(int _questId, string _chainId)
    {
        // Checked first, so a quest that is missing returns -1 without a scan; with duplicates,
        // the first index is returned.
        if(!IsQuestInChain(_questId, _chainId))
            return -1;

        List<int> chain = m_Lists[_chainId];
        for(int idx = 0; idx < chain.Count; ++idx)
        {
            if(chain[idx] == _questId)
                return idx;
        }
        return -1;  
    }

    /// <summary>
    /// Gets the amount of quests is the given chain.
    /// </summary>
    /// <param name="_chainId">The _chain id.</param>
    /// <returns></returns>
    public int GetChainLength(string _chainId)
    {
        return m_Lists[_chainId].Count;
    }

    /// <summary>
    /// Gets the quest from the given chain an the given index.
    /// </summary>
    /// <param name="_chainId">The _chain id.</param>
    /// <param name="_idx">The _idx.</param>
    /// <returns></returns>
    public int GetQuestOfChain(string _chainId, int _idx)
    {
        // Throws when _idx is outside 0 to the chain length minus 1.
        return m_Lists[_chainId][_idx];
    }

    /// <summary>
    /// Parses the data.
    /// </summary>
    /// <param name="_data">The _data.</param>
    void ParseData(JSONNode _data)
    {
        // Each top-level key is expected to be an array of quest ids; a repeated key replaces the
        // earlier list.
        foreach (string key in _data.Keys)
        {
            JSONArray array = _data[key].AsArray;
            m_Lists[key] = new List<int>();
            for (int idx = 0; idx < array.Count; ++idx)
                m_Lists[key].Add(array[idx].AsInt);
        }
    }
}
