/*
 * Collects changed entities of type T for sending and remembers the last sent state of each.
 * Enqueue keeps one waiting entry per uniqueId. BeginSyncTransaction moves the waiting entries
 * into an open transaction and returns one JSON diff per entry against the stored baseline.
 * CommitSyncTransaction or AbortSyncTransaction then closes the transaction. Commit makes the sent
 * objects the new baseline, or drops destroyed ones. Abort puts them back into the waiting list
 * without overwriting newer entries queued in the meantime. Each Begin should be closed by Commit
 * or Abort, and a second Begin aborts the open one first.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace HarborMaster.GameService
{
  public class CSyncQueue<T> where T : class, ISerializable, new()
  {
    /// <summary>
    /// Baseline of the last committed version per uniqueId: BeginSyncTransaction diffs against it
    /// and CommitSyncTransaction updates it.
    /// </summary>
    CSerializedEntityList<T> m_AlreadySynced = new CSerializedEntityList<T>();
    /// <summary>
    /// Holds at most one entry per uniqueId, because both Enqueue and AddOrUpdate look up an
    /// existing entry before adding.
    /// </summary>
    List<SLogEntry> m_WaitingForSync = new List<SLogEntry>();
    /// <summary>
    /// Entries sent by the current transaction; a non-empty list is what marks a transaction as
    /// open.
    /// </summary>
    List<SLogEntry> m_OngoingTransaction = new List<SLogEntry>();

    //-----------------------------------------------------------------------------------------------
    public void Clear()
    {
      // New collections replace the old ones, so an open transaction is dropped here without being
      // requeued.
      m_AlreadySynced = new CSerializedEntityList<T>();
      m_WaitingForSync = new List<SLogEntry>();
      m_OngoingTransaction = new List<SLogEntry>();
    }

    //-----------------------------------------------------------------------------------------------
    public bool IsEmpty()
    {
      // Only the waiting list counts, so the queue reports empty while a transaction is still
      // open.
      return m_WaitingForSync.Count == 0;
    }

    //-----------------------------------------------------------------------------------------------
    public bool IsSyncTransactionInProgress()
    {
      return m_OngoingTransaction.Count > 0;
    }

    //-----------------------------------------------------------------------------------------------
    public void Enqueue(T _serializable)
    {
      SLogEntry entry = new SLogEntry();
      entry.Serializable = _serializable;
      // Replaces in place instead of going through AddOrUpdate, so a second Enqueue within the
      // same UtcNow tick still wins; AddOrUpdate's strict comparison would keep the older object.
      SLogEntry existingEntry = GetLogEntry(_serializable.uniqueId);
      if (existingEntry != null)
      {
        existingEntry.Timestamp = entry.Timestamp;
        existingEntry.Serializable = _serializable;
        return;
      }
      AddOrUpdate(entry);
    }

    //-----------------------------------------------------------------------------------------------
    public JSONNode BeginSyncTransaction()
    {
      if (IsSyncTransactionInProgress())
      {
        CDralaviaDebug.LogWarning("CSyncQueue<" + typeof(T) + ">: transaction in progress. aborting it before beginning new one.");
        // Aborting first returns the open entries to the waiting list, so the loop below sends
        // them again together with the newly queued ones.
        AbortSyncTransaction();
      }

      for (int i = 0; i < m_WaitingForSync.Count; i++)
      {
        SLogEntry entry = m_WaitingForSync[i];
        // A destroyed entity with no baseline was never sent, so it is skipped here and then lost
        // from the waiting list by the Clear below.
        if (entry.Serializable.destroyed && m_AlreadySynced.GetByUID(entry.Serializable.uniqueId) == null)
        { // if an entity has once been synced and was then deleted, it always needs to be synced again (i.e. with destroyed==true)
          continue;
        }
        m_OngoingTransaction.Add(entry);
      }
      m_WaitingForSync.Clear();

      JSONNode jsonTransaction = new JSONArray();
      for (int i = 0; i < m_OngoingTransaction.Count; i++)
      {
        SLogEntry entry = m_OngoingTransaction[i];
        T alreadySynced = m_AlreadySynced.GetByUID(entry.Serializable.uniqueId);
        // An entity without a baseline gets null as the comparison object, so ToJSONDiff decides
        // what a first send contains.
        jsonTransaction.Add(entry.Serializable.ToJSONDiff(alreadySynced));
      }
      return jsonTransaction;
    }

    //-----------------------------------------------------------------------------------------------
    public void CommitSyncTransaction()
    {
      for (int i = 0; i < m_OngoingTransaction.Count; i++)
      {
        T item = m_OngoingTransaction[i].Serializable;
        if (item.destroyed)
        {
          // A committed destroy removes the baseline, so a later destroyed entry with the same
          // uniqueId is skipped by BeginSyncTransaction.
          m_AlreadySynced.RemoveByUID(item.uniqueId);
        }
        else
        {
          m_AlreadySynced.AddOrReplace(m_OngoingTransaction[i].Serializable);
        }
      }
      m_OngoingTransaction.Clear();
    }

    //-----------------------------------------------------------------------------------------------
    public void AbortSyncTransaction()
    {
      for (int i = 0; i < m_OngoingTransaction.Count; i++)
      {
        // Example: uid 7 is sent at t1 and enqueued again at t2 during the transaction; here the
        // t1 entry finds the t2 entry waiting and, since t1 < t2, leaves it, so the newer state is
        // kept.
        AddOrUpdate(m_OngoingTransaction[i]);
      }
      m_OngoingTransaction.Clear();
    }

    //-----------------------------------------------------------------------------------------------
    public void AddAsAlreadySynced(T _serializable)
    {
      // Sets a baseline without sending, so later diffs for that uniqueId are computed against it
      // and a destroy of it is no longer skipped.
      m_AlreadySynced.AddOrReplace(_serializable);
    }

    //-----------------------------------------------------------------------------------------------
    void AddOrUpdate(SLogEntry a)
    {
      SLogEntry existingEntry = GetLogEntry(a.Serializable.uniqueId);
      if (existingEntry != null)
      {
        // Only a strictly newer entry replaces the waiting one; on equal timestamps the waiting
        // one stays.
        if (existingEntry.Timestamp < a.Timestamp)
        {
          existingEntry.Timestamp = a.Timestamp;
          existingEntry.Serializable = a.Serializable;
        }
      }
      else
      {
        m_WaitingForSync.Add(a);
      }
    }

    //-----------------------------------------------------------------------------------------------
    SLogEntry GetLogEntry(int uniqueId)
    {
      // Linear scan, so each Enqueue and each requeue on abort costs time proportional to the
      // waiting list.
      for (int i = 0; i < m_WaitingForSync.Count; i++)
      {
        SLogEntry entry = m_WaitingForSync[i];
        if (entry.Serializable.uniqueId == uniqueId)
        {
          return entry;
        }
      }
      return null;
    }

    //-----------------------------------------------------------------------------------------------
    public void DebugPrintAlreadySynced()
    {
      string s = "CSyncQueue: " + typeof(T) + "\n";
      for (int i = 0; i < m_AlreadySynced.Count; i++)
      {
        T serializable = m_AlreadySynced[i];
        // Prints the full ToJSON output, not the diff a transaction would send.
        s += serializable.ToJSON().ToString() + "\n";
      }
      CDralaviaDebug.Log(s);
    }

    //-----------------------------------------------------------------------------------------------
    public void DebugPrintWaitingForSync()
    {
      string s = "CSyncQueue: " + typeof(T) + "\n";
      for (int i = 0; i < m_WaitingForSync.Count; i++)
      {
        SLogEntry entry = m_WaitingForSync[i];
        s += entry.Serializable.ToJSON().ToString() + "\n";
      }
      CDralaviaDebug.Log(s);
    }

    //-----------------------------------------------------------------------------------------------
    sealed class SLogEntry
    {
      public T Serializable;
      /// <summary>
      /// Set at construction; Enqueue and AddOrUpdate compare it to decide which version of the
      /// same uniqueId wins.
      /// </summary>
      public DateTime Timestamp = DateTime.UtcNow;
    }
  }
}
