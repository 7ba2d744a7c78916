/*
 * Keeps an ordered chain of CLogic objects and drives them once per manager update. Adds and
 * removals are queued as CLogicCommand entries and applied at the start of the next
 * OnUpdateManager; a command that returns false is held back, together with every command after
 * it, for another frame. Each logic is started on the first update after it joins itsLogics. It is
 * then updated either with all the others or, while itsExclusiveStack is non-empty, only when it
 * is the top exclusive logic, alongside the persistent-update list; PostUpdate follows for all
 * started logics. Removal walks the chain backwards so children end before parents, and listeners
 * hear ADD, START and END.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// A single instance registers itself in Instance through OnAddManager. The order of itsLogics is
/// the parent chain, so a logic's parent is the entry just before it.
/// </summary>
public class CLogicManager : CDralaviaManagerBase
{
    #region Nested classes enums delegates

    /// <summary>
    /// Event kinds passed to listeners: ADD when a logic is queued, before it is in itsLogics;
    /// START right after its OnStart; END after its OnEnd during removal.
    /// </summary>
    public enum EAction
    {
        ADD      = 0,
        START    = 1,
        END      = 2
    }

    public delegate void LogicManagerListener( CLogic _Logic, EAction _Action );

    #endregion

    #region Private constants

    #endregion

    #region Private members

    /// <summary>
    /// Set by OnAddManager and cleared at the end of OnRemoveManager, so Instance is null outside
    /// that window.
    /// </summary>
    static CLogicManager itsInstance;
    /// <summary>
    /// Active logics in the order they were added; a REMOVE command ends the target and every logic
    /// after it.
    /// </summary>
    LinkedList< CLogic > itsLogics;
    /// <summary>
    /// Logics added with ADD_EXCLUSIVE; while the stack is non-empty only its last entry gets
    /// OnUpdate, and the newest push is the one that counts.
    /// </summary>
    LinkedList< CLogic > itsExclusiveStack;
    /// <summary>
    /// Pending commands, filled by the AddLogic and Remove methods and drained at the top of
    /// OnUpdateManager.
    /// </summary>
    List< CLogicCommand > itsDelayedCommands;
    /// <summary>
    /// Raised while a removal runs so that nested removals are logged; the nested call still
    /// proceeds after logging.
    /// </summary>
    bool itsRemovingLogicFlag;
    List<string> itsLogicInstance;
    LogicManagerListener DelegateLogicManager;

    /// <summary>
    /// Set by BlockManager; while true, ProcessCommand drops commands after a warning and the
    /// Type-based AddLogic returns null.
    /// </summary>
    bool itsBlockedFlag;

    /// <summary>
    /// Reused snapshot of itsLogics for each update. It holds at most 128 logics; with more, CopyTo
    /// throws and the outer catch in OnUpdateManager logs it, skipping that frame's logic updates.
    /// </summary>
    CLogic[] itsLogicUpdate = new CLogic[128];

    /// <summary>
    /// Extra logics updated only while itsExclusiveStack is non-empty; they are never started or
    /// post-updated from this list.
    /// </summary>
    List< CLogic > itsPersistentUpdate = new List< CLogic >( 4 );

    #endregion

    #region Public members

    /// <summary>
    /// Called by LogError with each caught exception, when it is set and Valid.
    /// </summary>
    public CDralaviaGenericDelegate< Action< Exception > > DelegateErrorOccured;

    #endregion

    #region Constructor / Destructor

    public CLogicManager()
    {
        itsLogics                  = new LinkedList< CLogic >();
        itsExclusiveStack          = new LinkedList< CLogic >();
        itsDelayedCommands         = new List< CLogicCommand >();
        itsLogicInstance           = new List<string>();
    }

    #endregion

    #region Properties

    public LinkedList<CLogic> LogicList
    {
        get
        {
            return this.itsLogics;
        }
    }

    /// <summary>
    /// Removing first keeps one listener from being subscribed twice; Synchronized locks on this
    /// instance for the call.
    /// </summary>
    [MethodImpl( MethodImplOptions.Synchronized )]
    public void AddListener( LogicManagerListener _Listener )
    {
        DelegateLogicManager -= _Listener;
        DelegateLogicManager += _Listener;
    }

    [MethodImpl( MethodImplOptions.Synchronized )]
    public void RemoveListener( LogicManagerListener _Listener )
    {
        DelegateLogicManager -= _Listener;
    }

    public void RemoveAllListeners()
    {
        DelegateLogicManager = null;
    }

    public void RemoveAllListeners( object _ListenersFrom )
    {
        CUtils.RemoveAllHandlers( this, _ListenersFrom );
    }

    /// <summary>
    /// Duplicates are allowed, so a logic added twice updates twice per exclusive frame.
    /// </summary>
    public void AddPersistentUpdate( CLogic _Logic )
    {
        this.itsPersistentUpdate.Add( _Logic );
    }

    /// <summary>
    /// Removes only the first occurrence; the result is not used, so an absent logic changes
    /// nothing.
    /// </summary>
    public void RemovePersistentUpdate( CLogic _Logic )
    {
        bool success = this.itsPersistentUpdate.Remove( _Logic );
    }

    public static CLogicManager Instance
    {
        get
        {
            return itsInstance;
        }
    }
    public int NumLogics
    {
        get
        {
            return this.itsLogics.Count;
        }
    }
    public int NumExclusiveLogics
    {
        get
        {
            return this.itsExclusiveStack.Count;
        }
    }



    public List<string> LogicInstances
    {
        get
        {
            return itsLogicInstance;
        }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Lists itsLogics one per line, using each logic's ToString, with indentation that grows by
    /// one space per entry starting at two; for three logics the lines begin with 2, 3 and 4
    /// spaces.
    /// </summary>
    public string GetInfo()
    {
        string info = "Active Logics:"+"\n";
        int offset = 2;
        foreach( CLogic logic in itsLogics )
        {
            for( int index = 0; index < offset; index++ )
            {
                info += " ";
            }
            info += logic + "\n";
            offset++;
        }
        return info;
    }
    
    #endregion

    #region Private methods / Unity callbacks

    protected override void OnAddManager()
    {
        itsInstance = this;
    }

    protected override void OnRemoveManager()
    {
        // RemoveAllLogics only queues REMOVE_ALL; the pump below runs it along with any other
        // queued commands, and each pass also updates the remaining logics.
        RemoveAllLogics();

        // This loop stops once a pass leaves the queue no shorter, for example while the debug
        // logger window is visible or a logic has m_bScreenInit false.
        int pendingCount = itsDelayedCommands.Count;
        while( pendingCount > 0 )
        {
            OnUpdateManager( 0.0f );
            if( itsDelayedCommands.Count >= pendingCount )
            {
                break;
            }
            pendingCount = itsDelayedCommands.Count;
        }

        itsInstance = null;
    }

    protected override void OnUpdateManager( float aTimeElapsed )
    {
        // While the debug logger window is shown nothing runs: no commands, starts, updates or
        // post-updates.
        if( KGFDebugGUI.itsInstance != null )
        {
            if( KGFDebugGUI.itsInstance.itsDataModuleGUILogger.itsVisible == true )
            {
                return;
            }
        }

        // Reset every frame before any logic updates, so values from the previous frame never
        // carry over.
        CGuiButton.HighestPriority = Single.MinValue;
        CGuiButton.HighestPriorityButton = null;

        if( itsDelayedCommands.Count > 0 )
        {
            // Commands are copied and the queue cleared first. Commands queued during processing
            // therefore land in a fresh queue and wait for the next frame instead of changing this
            // loop.
            CLogicCommand[] commands = new CLogicCommand[itsDelayedCommands.Count];
            itsDelayedCommands.CopyTo( commands );
            itsDelayedCommands.Clear();
            for( int commandIdx = 0; commandIdx < commands.Length; commandIdx++ )
            {
                // False means the command is not ready yet. It and all later commands go back on
                // the queue in their order, after anything queued during this pass, and are
                // retried next frame.
                if( !ProcessCommand( commands[ commandIdx ] ) )
                {
                    for( int cmdIdx = commandIdx; cmdIdx < commands.Length; cmdIdx++ )
                    {
                        itsDelayedCommands.Add( commands[ cmdIdx ] );
                    }
                    break;
                }
            }
        }
        try
        {
            CLogic logic;
            int logicIdx;

            int logicLen = itsLogics.Count;
            // Iterating a copy keeps callbacks that change itsLogics from breaking the loop; only
            // the first logicLen slots are read, so stale entries left from larger earlier frames
            // are ignored.
            itsLogics.CopyTo( itsLogicUpdate, 0 );

            // True means no exclusive logic exists, so every started logic gets OnUpdate; when
            // false, only the top of itsExclusiveStack and itsPersistentUpdate are updated.
            bool exclusiveModeUpdate = (itsExclusiveStack.Count == 0);
            for( logicIdx = 0; logicIdx < logicLen; logicIdx++ )
            {
                logic = itsLogicUpdate[logicIdx];
                if( logic == null )
                {
                    continue;
                }
                // Starting is deferred while a level is loading. m_bStarted is set before OnStart,
                // so a throwing OnStart is logged once and not retried, and the logic still
                // updates from this frame on.
                if( logic.m_bStarted == false && Application.isLoadingLevel == false )
                {
                    try
                    {
                        logic.m_bStarted = true;
                        logic.OnStart();
                        if( DelegateLogicManager != null )
                        {
                            DelegateLogicManager( logic, EAction.START );
                        }
                    }
                    catch( Exception exception )
                    {
                        this.LogError( exception );
                    }
                }
                // A logic started just above also updates in the same frame.
                if( logic.m_bStarted )
                {
                    if( exclusiveModeUpdate )
                    {
                        logic.OnUpdate();
                    }
                }
            }
            if( exclusiveModeUpdate == false )
            {
                // Only the newest exclusive logic updates; older exclusive logics and all normal
                // ones pause until it leaves the stack.
                if( itsExclusiveStack.Last.Value.m_bStarted )
                {
                    itsExclusiveStack.Last.Value.OnUpdate();
                }

                foreach( CLogic logicPersistentUpdate in this.itsPersistentUpdate )
                {
                    logicPersistentUpdate.OnUpdate();
                }
            }
            // PostUpdate runs for every started logic in the snapshot, exclusive mode or not,
            // after all OnUpdate calls.
            for( logicIdx = 0; logicIdx < logicLen; logicIdx++ )
            {
                logic = itsLogicUpdate[logicIdx];
                if( logic != null && logic.m_bStarted )
                {
                    logic.PostUpdate();
                }
            }
        }
        catch( Exception exception )
        {
            // An exception from any OnUpdate or PostUpdate ends the rest of this frame's pass; the
            // next frame starts over.
            this.LogError( exception );
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Always logs, and forwards to DelegateErrorOccured only when it is set and Valid.
    /// </summary>
    public void LogError( Exception e )
    {
        CDralaviaDebug.LogError("CLogicManager::LogError: " + e);
        if( DelegateErrorOccured != null && DelegateErrorOccured.Valid )
        {
            DelegateErrorOccured.Invoke( e );
        }
    }

    public CLogic GetLogic( string _LogicName )
    {
        return GetLogic< CLogic >( _LogicName );
    }

    /// <summary>
    /// Matches the exact runtime type, so subclasses of T are not returned; GetLogics&lt;T&gt;
    /// below matches subclasses too.
    /// </summary>
    public T GetLogic< T >( ) where T : CLogic
    {
        CLogic logic = null;

        foreach( CLogic l in itsLogics )
        {
            logic = l;
            if( logic.GetType() == typeof( T ) )
            {
                return logic as T;
            }
        }

        return null;
    }

    /// <summary>
    /// Collects every logic assignable to T in chain order, and returns an empty list when there
    /// are none.
    /// </summary>
    public List< T > GetLogics< T >( ) where T : CLogic
    {
        CLogic logic = null;

        List< T > result = new List<T>(4);

        foreach( CLogic l in itsLogics )
        {
            logic = l;
            if( (logic as T) == null )
            {
                continue;
            }
            result.Add( logic as T );
        }

        return result;
    }

    /// <summary>
    /// Matches by ToString. If the first match is not a T, the cast yields null and later logics
    /// are not searched.
    /// </summary>
    public T GetLogic< T >( string _LogicName ) where T : CLogic
    {
        CLogic logic = null;

        foreach( CLogic l in itsLogics )
        {
            logic = l;
            if( logic.ToString() == _LogicName )
            {
                return logic as T;
            }
        }

        return null;
    }

    public CLogic GetLogicBySceneName( string _LogicName )
    {
        return GetLogicBySceneName< CLogic >( _LogicName );
    }

    /// <summary>
    /// Uses the same first-match rule as the name lookup, comparing Scene instead.
    /// </summary>
    public T GetLogicBySceneName< T >( string _SceneName ) where T : CLogic
    {
        CLogic logic = null;

        foreach( CLogic l in itsLogics )
        {
            logic = l;
            if( logic.Scene == _SceneName )
            {
                return logic as T;
            }
        }

        return null;
    }

    public CLogic GetLogicByIdentifier( string _LogicName )
    {
        return GetLogicByIdentifier< CLogic >( _LogicName );
    }

    /// <summary>
    /// Uses the same first-match rule as the name lookup, comparing Identifier instead.
    /// </summary>
    public T GetLogicByIdentifier< T >( string _Identifier ) where T : CLogic
    {
        CLogic logic = null;

        foreach( CLogic l in itsLogics )
        {
            logic = l;
            if( logic.Identifier == _Identifier )
            {
                return logic as T;
            }
        }

        return null;
    }

    public T AddLogic< T >( ) where T : CLogic, new()
    {
        return AddLogic< T >( null, false );
    }

    public T AddLogic< T >( CLogicParams _Params ) where T : CLogic, new()
    {
        return AddLogic< T >( _Params, false );
    }

    /// <summary>
    /// The logic is constructed and OnPostConstruct runs now, but it joins itsLogics only when the
    /// queued command is processed, so the Get methods cannot find it until then. Listeners get ADD
    /// immediately, and this overload does not check itsBlockedFlag.
    /// </summary>
    public T AddLogic< T >( CLogicParams _Params, bool _bExclusive ) where T : CLogic, new()
    {
        CLogic logic = new T();

        logic.OnPostConstruct();

        CLogicCommand command = new CLogicCommand();
        command.Logic = logic;
        command.Param = _Params;
        command.Command = _bExclusive==true?CLogicCommand.ECommand.ADD_EXCLUSIVE:CLogicCommand.ECommand.ADD;
        itsDelayedCommands.Add( command );
        if( DelegateLogicManager != null )
        {
            DelegateLogicManager( logic, EAction.ADD );
        }
       
        return logic as T;
    }

    /// <summary>
    /// Refuses while blocked and returns null when the created object is not a CLogic. Unlike the
    /// generic overload, it queues the command before OnPostConstruct.
    /// </summary>
    public CLogic AddLogic(Type logicType, CLogicParams _Params, bool _bExclusive)
    {
        if (itsBlockedFlag == true)
        {
            CDralaviaDebug.LogError("AddLogic Blocked " + logicType + "Exclusive: " + _bExclusive);
            return null;
        }
        CLogic logic = System.Activator.CreateInstance(logicType) as CLogic;
        if (logic == null)
        {
            return null;
        }
        CLogicCommand command = new CLogicCommand();
        command.Logic = logic;
        command.Param = _Params;
        command.Command = _bExclusive == true ? CLogicCommand.ECommand.ADD_EXCLUSIVE : CLogicCommand.ECommand.ADD;
        itsDelayedCommands.Add(command);
        logic.OnPostConstruct();
        if (DelegateLogicManager != null)
        {
            DelegateLogicManager(logic, EAction.ADD);
        }

        return logic;
    }

    /// <summary>
    /// Applies one command and returns false only when it must wait, which makes OnUpdateManager
    /// re-queue it; true means the command is done or dropped. While blocked, every command is
    /// dropped with a warning and true is returned.
    /// </summary>
    public bool ProcessCommand( CLogicCommand _Command )
    {
        if( itsBlockedFlag == false )
        {
            if( _Command.Command == CLogicCommand.ECommand.ADD ||
                _Command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE )
            {
                if( _Command.Logic == null )
                {
                    CDralaviaDebug.LogError( "Trying to create a \"null\"-logic",  CDralaviaLogType.LOGIC ); 
                    return false;
                }

                // During an update this queue holds only commands queued since OnUpdateManager
                // cleared it. A pending command for the same logic makes the ADD return false, so
                // it is retried next frame.
                foreach (CLogicCommand command in itsDelayedCommands)
                {
                    if ( command.Logic == _Command.Logic)
                    {
                        CDralaviaDebug.LogError("Logic: " + _Command.Logic + " already in creation!", CDralaviaLogType.LOGIC);
                        return false;
                    }
                }

                // The logic enters the chain before OnParams and OnLoad, so those callbacks
                // already see it as the tail and GetParentLogic returns the previous tail.
                itsLogics.AddLast( _Command.Logic );
                _Command.Logic.OnParams( _Command.Param );
                _Command.Logic.OnLoad();

                if( _Command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE )
                {
                    SetLogicExclusive( _Command.Logic );
                }
            }
            else if( _Command.Command == CLogicCommand.ECommand.REMOVE )
            {
                // Removal waits until the logic's screen is initialised.
                if( _Command.Logic.m_bScreenInit == false )
                {
                    return false;
                }

                // GC.Collect and UnloadUnusedAssets run after removal unless the target is on the
                // exclusive stack.
                bool optimize = true;
                if( itsExclusiveStack.Contains( _Command.Logic ) )
                {
                    optimize = false;
                }

                // False means a later logic in the chain was not ready. Some logics may already
                // have been ended, and the command is retried next frame.
                if( RemoveLogicIntern( _Command.Logic ) == false )
                {
                    return false;
                }

                if( optimize )
                {
                    System.GC.Collect();
                    Resources.UnloadUnusedAssets();
                }
            }
            else if (_Command.Command == CLogicCommand.ECommand.REMOVE_SINGLE)
            {
                // Single removal also waits until the logic has started.
                if (_Command.Logic.m_bScreenInit == false || _Command.Logic.m_bStarted == false)
                {
                    return false;
                }

                bool optimize = true;
                if (itsExclusiveStack.Contains(_Command.Logic))
                {
                    optimize = false;
                }

                if (RemoveSingleLogicIntern(_Command.Logic) == false)
                {
                    return false;
                }

                if (optimize)
                {
                    System.GC.Collect();
                    Resources.UnloadUnusedAssets();
                }
            }
            else if( _Command.Command == CLogicCommand.ECommand.REMOVE_ALL )
            {
                // Nothing is removed until every logic's screen is initialised.
                foreach( CLogic logic in itsLogics )
                {
                    if( logic.m_bScreenInit == false )
                    {
                        return false;
                    }
                }

                RemoveAllLogicsIntern();

                System.GC.Collect();
                Resources.UnloadUnusedAssets();
            }
            else
            {
                // Unknown commands are logged and consumed, not retried.
                CDralaviaDebug.LogError( "Error: unknown command: " + _Command.Command,  CDralaviaLogType.LOGIC ); 
            }
        }
        else
        {
            CDralaviaDebug.LogWarning( "Warning CLogicManager is blocked. Cannot execute command: " + _Command.Command + " Logic: " + _Command.Logic, CDralaviaLogType.LOGIC );   
        }
        return true;
    }

    // Adds a logic exclusive for the update.
    // The currently running non exclusive logic will not update. Useful for quick update logic like popup screens etc..
    public T AddLogicExclusive< T >( ) where T : CLogic, new()
    {
        return AddLogic< T >( null, true );
    }

    // Adds a logic exclusive for the update passing logic params
    // The currently running non exclusive logic will not update. Useful for quick update logic like popup screens etc..
    public T AddLogicExclusive< T >( CLogicParams _Params ) where T : CLogic, new()
    {
        return AddLogic< T >( _Params, true );
    }

    public void SetLogicExclusive( CLogic _Logic )
    {
        LinkedListNode<CLogic> logicNode = itsExclusiveStack.AddLast( _Logic );
    }

    public T ChangeLogic< T >( System.Type _oldLogicType ) where T : CLogic, new()
    {
        return ChangeLogic< T >( _oldLogicType, null );
    }

    /// <summary>
    /// Queues REMOVE for every logic of exactly the old type, then the ADD, and they are processed
    /// in that order. The new logic joins after the old ones and their children are gone; if a
    /// removal has to wait, the ADD waits with it.
    /// </summary>
    public T ChangeLogic< T >( System.Type _oldLogicType, CLogicParams _newLogicParams ) where T : CLogic, new()
    {
        RemoveLogic( _oldLogicType );
        return AddLogic< T >( _newLogicParams);
    }

    /// <summary>
    /// Returns true whenever a match exists, even if a removal was already pending.
    /// </summary>
    public bool RemoveLogicByIdentifier( string _Identifier )
    {
        CLogic logic = GetLogicByIdentifier( _Identifier );
        if( logic != null )
        {
            RemoveLogic( logic );
            return true;
        }
        return false;
    }

    /// <summary>
    /// Skipped when a REMOVE or REMOVE_SINGLE for the same logic is already queued; a pending ADD
    /// does not prevent queuing.
    /// </summary>
    public void RemoveLogic( CLogic _Logic )
    {
        CLogicCommand command = new CLogicCommand();

        foreach( CLogicCommand c in itsDelayedCommands )
        {
            if( c.Logic != _Logic )
            {
                continue;
            }
            if( c.Command == CLogicCommand.ECommand.REMOVE ||
                c.Command == CLogicCommand.ECommand.REMOVE_SINGLE)
            {
                return;
            }
        }
        command.Logic = _Logic;
        command.Command = CLogicCommand.ECommand.REMOVE;
        itsDelayedCommands.Add( command );
    }

    /// <summary>
    /// Queues removal of only this logic and leaves the logics after it in the chain; it uses the
    /// same duplicate check as RemoveLogic.
    /// </summary>
    public void RemoveSingleLogic(CLogic _Logic)
    {
        CLogicCommand command = new CLogicCommand();

        foreach (CLogicCommand c in itsDelayedCommands)
        {
            if (c.Logic != _Logic)
            {
                continue;
            }
            if (c.Command == CLogicCommand.ECommand.REMOVE ||
                c.Command == CLogicCommand.ECommand.REMOVE_SINGLE)
            {
                return;
            }
        }
        command.Logic = _Logic;
        command.Command = CLogicCommand.ECommand.REMOVE_SINGLE;
        itsDelayedCommands.Add(command);
    }

    /// <summary>
    /// Queues a REMOVE for the logic right after _Logic, which also ends everything after that;
    /// with A,B,C,D, RemoveLogicAfter(B) removes C and D. The duplicate check looks only at _Logic,
    /// and an error is logged when _Logic is absent or last.
    /// </summary>
    public void RemoveLogicAfter( CLogic _Logic )
    {
        CLogicCommand command = new CLogicCommand();

        foreach( CLogicCommand c in itsDelayedCommands )
        {
            if( c.Logic == _Logic && c.Command == CLogicCommand.ECommand.REMOVE )
            {
                return;
            }
        }
        LinkedListNode<CLogic> node = itsLogics.Find( _Logic );
        if( node != null )
        {
            if( node.Next != null )
            {
                command.Logic = node.Next.Value;
                command.Command = CLogicCommand.ECommand.REMOVE;
                itsDelayedCommands.Add( command );
                return;
            }
        }
        CDralaviaDebug.LogError( "Did not found logic " + _Logic.Identifier );
    }


    /// <summary>
    /// Ends just this logic: its predecessor gets OnChildLogicRemoved with the OnRemove result,
    /// then OnEnd runs and the logic leaves both lists. Returns true whether or not it was found.
    /// </summary>
    bool RemoveSingleLogicIntern(CLogic a)
    {
        if (itsRemovingLogicFlag)
        {
            CDralaviaDebug.LogError("You may not remove a logic inside a remove logic call!!!", CDralaviaLogType.LOGIC);
        }

        LinkedListNode<CLogic> logicNodeToRemove;
        itsRemovingLogicFlag = true;

        bool found = false;
        foreach (CLogic l in itsLogics)
        {
            if (l == a)
            {
                found = true;
                break;
            }
        }

        if (found)
        {
            CLogicResult result = null;

            logicNodeToRemove = itsLogics.Find(a);
            if (logicNodeToRemove != null)
            {
                result = a.OnRemove();

                if (logicNodeToRemove.Previous != null)
                {
                    logicNodeToRemove.Previous.Value.OnChildLogicRemoved(result);
                }

                a.OnEnd();

                itsExclusiveStack.Remove(a);
                itsLogics.Remove(a);
            }
        }

        itsRemovingLogicFlag = false;

        return true;
    }
    
    /// <summary>
    /// Ends the chain from the tail back to a, inclusive, with each logic notifying its
    /// predecessor, so children end before parents. Returns false when it reaches a logic whose
    /// screen is not initialised.
    /// </summary>
    bool RemoveLogicIntern( CLogic a )
    {
        LinkedListNode<CLogic> logicNodeToRemove;
        bool success = false;

        if( itsRemovingLogicFlag )
        {
            CDralaviaDebug.LogError( "You may not remove a logic inside a remove logic call!!!", CDralaviaLogType.LOGIC );
        }

        itsRemovingLogicFlag = true;

        bool found = false;
        foreach( CLogic l in itsLogics )
        {
            if( l == a )
            {
                found = true;
                break;
            }
        }

        if( found )
        {
            // Nodes are collected and unlinked after the walk, because unlinking a node clears the
            // Previous link that the walk follows.
            List< LinkedListNode<CLogic> > nodesToRemove = new List<LinkedListNode<CLogic>>();

            CLogicResult result = null;

            for( logicNodeToRemove = itsLogics.Last; logicNodeToRemove != null; logicNodeToRemove = logicNodeToRemove.Previous )
            {
                if( logicNodeToRemove.Value != a )
                {
                    // Stopping here leaves this logic and everything before it, while logics
                    // already ended after it are still removed below. With A,B,C,D, removing B
                    // while C is not ready ends and removes D and returns false; the retry next
                    // frame ends C and B.
                    if (logicNodeToRemove.Value.m_bScreenInit == false)
                    {
                        success = true;
                        break;
                    }

                    result = logicNodeToRemove.Value.OnRemove();

                    if( logicNodeToRemove.Previous != null )
                    {
                        logicNodeToRemove.Previous.Value.OnChildLogicRemoved( result );
                    }

                    logicNodeToRemove.Value.OnEnd();

                    if( DelegateLogicManager != null )
                    {
                        DelegateLogicManager( logicNodeToRemove.Value, EAction.END );
                    }

                    nodesToRemove.Add( logicNodeToRemove );
                    continue;
                }

                result = logicNodeToRemove.Value.OnRemove();

                if( logicNodeToRemove.Previous != null )
                {
                    logicNodeToRemove.Previous.Value.OnChildLogicRemoved( result );
                }

                logicNodeToRemove.Value.OnEnd();

                if( DelegateLogicManager != null )
                {
                    DelegateLogicManager( logicNodeToRemove.Value, EAction.END );
                }

                nodesToRemove.Add( logicNodeToRemove );
                break;

            }
            foreach( LinkedListNode<CLogic> node in nodesToRemove )
            {
                // Remove(value) drops the first matching exclusive entry and changes nothing for
                // normal logics.
                itsExclusiveStack.Remove( node.Value );
                itsLogics.Remove( node );
            }
        }

        itsRemovingLogicFlag = false;

        if( success )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Queues a removal for each logic of exactly this type. The first one processed also takes the
    /// later logics, so the later commands find nothing and complete.
    /// </summary>
    public void RemoveLogic( Type _logicType)
    {
        CLogic logic = null;

        foreach (CLogic l in itsLogics)
        {
            logic = l;
            if (logic.GetType() == _logicType)
            {
                RemoveLogic(logic);
            }            
        }
    }

    /// <summary>
    /// Acts only on the first logic of exactly that type.
    /// </summary>
    public void RemoveLogicAfter(Type _logicType)
    {
        CLogic logic = null;

        foreach (CLogic l in itsLogics)
        {
            logic = l;
            if (logic.GetType() == _logicType)
            {
                RemoveLogicAfter(logic);
                return;
            }
        }

        CDralaviaDebug.LogError("Did not found logic " + _logicType);
    }

    /// <summary>
    /// Does not check for a REMOVE_ALL that is already pending.
    /// </summary>
    public void RemoveAllLogics()
    {
        CLogicCommand command = new CLogicCommand();
        command.Logic = null;
        command.Command = CLogicCommand.ECommand.REMOVE_ALL;
        itsDelayedCommands.Add( command );
    }

    /// <summary>
    /// Ends every logic from tail to head, each notifying its predecessor, then clears both lists
    /// at once and clears the colour and depth buffers to grey.
    /// </summary>
    void RemoveAllLogicsIntern()
    {
        if( itsRemovingLogicFlag )
        {
            CDralaviaDebug.LogError( "You may not nest a remove-logic call inside a remove logic call!!!", CDralaviaLogType.LOGIC );
        }
        itsRemovingLogicFlag = true;

        CLogicResult result = null;

        for( LinkedListNode<CLogic> logicNode = itsLogics.Last; logicNode != null; logicNode = logicNode.Previous )
        {
            result = logicNode.Value.OnRemove();
            if( logicNode.Previous != null )
            {
                logicNode.Previous.Value.OnChildLogicRemoved( result );
            }
            logicNode.Value.OnEnd();
            if( DelegateLogicManager != null )
            {
                DelegateLogicManager( logicNode.Value, EAction.END );
            }
        }

        itsLogics.Clear();
        itsExclusiveStack.Clear();
        GL.Clear( true, true, Color.gray );

        itsRemovingLogicFlag = false;
    }

    /// <summary>
    /// Returns the entry before _Logic in the chain, or null when _Logic is first or not present.
    /// </summary>
    public CLogic GetParentLogic( CLogic _Logic )
    {
        for( LinkedListNode<CLogic> GetLogicNode = itsLogics.Last; GetLogicNode != null; GetLogicNode = GetLogicNode.Previous )
        {
            if( _Logic == GetLogicNode.Value )
            {
                if( GetLogicNode.Previous != null )
                {
                    return GetLogicNode.Previous.Value;
                }
                return null;
            }
        }
        return null;
    }

	/// <summary>
	/// CLogicShowError uses this to hold back all commands while it is shown; it also gates the
	/// Type-based AddLogic.
	/// </summary>
	public void BlockManager (bool _bBlock)
	{
        itsBlockedFlag = _bBlock;
	}

    #endregion
}
