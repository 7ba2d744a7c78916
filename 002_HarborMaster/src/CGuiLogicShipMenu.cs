/*
 * Keeps a full-screen ship menu in step with the entity manager. On start it locks input,
 * subscribes to entity add and remove events, and clones a hidden template button into the shop
 * list for each ship showing on radar. Removal is deferred: a removed ship only flags its button,
 * and OnUpdate detaches flagged buttons after its loop, then sorts the list at most once per frame
 * when anything was added, removed or changed state. A reject or call-in sets a closing flag,
 * which ends the menu on the next update only if no buttons remain. OnEnd unsubscribes and
 * releases the input lock.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using HarborMaster;
using Dralavia;


internal sealed class CGuiLogicShipMenu : CGuiLogicBase
{
    #region members
    /// <summary>
    /// Found by name in OnStart; every created button is appended to it and takes its layer, and it
    /// performs the sorting.
    /// </summary>
    MelveLio.CRShopList m_ShipList;
    List<CShipMenuButton> m_Buttons;
    /// <summary>
    /// Scratch list filled while m_Buttons is being looped over, so that the buttons are removed
    /// afterwards rather than mid-iteration.
    /// </summary>
    List<CShipMenuButton> m_AddToRemoveList;
    /// <summary>
    /// Hidden source object that every ship button is cloned from.
    /// </summary>
    CGuiElement m_TemplateButton;
    /// <summary>
    /// Placeholder element that is shown only while no ship buttons exist.
    /// </summary>
    CGuiElement m_RootElement;

    /// <summary>
    /// Set by add, remove and state change, so several changes in one frame cost a single sort.
    /// </summary>
    bool m_bResortNeeded;
    /// <summary>
    /// Set when a button reports a reject or call-in; OnUpdate consumes it and resets it every
    /// frame.
    /// </summary>
    bool m_bClosing;
    #endregion

    #region construction / override base
    public CGuiLogicShipMenu()
    {
        IsPopup = false;
        Scene = "ShipMenu";

        m_Buttons = new List<CShipMenuButton>();
        m_AddToRemoveList = new List<CShipMenuButton>();
    }

    public override void OnStart()
    {
        base.OnStart();

        CEntityManager.Instance.LockInput();
        CEntityManager.Instance.OnEntityAdded += OnEntityAdded;
        CEntityManager.Instance.OnEntityRemoved += OnEntityRemoved;

        m_ShipList = FindElement("ShopList") as MelveLio.CRShopList;
        CDralaviaDebug.Assert(m_ShipList != null);

        // Must follow the lookup of m_ShipList, because each button created here is appended to
        // that list and copies its layer.
        Init();
        m_RootElement = FindElement("TB_Empty");

        PopUp("MenuBG");
    }

    /// <summary>
    /// Detaches the handlers hooked in OnStart, so the entity manager stops calling into this menu
    /// after it ends, and releases the input lock taken there.
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();

        CEntityManager.Instance.OnEntityAdded -= OnEntityAdded;
        CEntityManager.Instance.OnEntityRemoved -= OnEntityRemoved;
        CEntityManager.Instance.UnlockInput();
    }
    #endregion

    #region instance button management
    /// <summary>
    /// Creates a button for every ship visible on radar at start. It then hides and disables the
    /// template and moves it out to x = 10000, so that only clones remain visible.
    /// </summary>
    void Init()
    {
        // get template
        m_TemplateButton = FindElement("ShipMenuButtonTemplate");
        CDralaviaDebug.Assert(m_TemplateButton != null);

        CEntityManager entmngr = CEntityManager.Instance;
        for (int i = 0; i < entmngr.GetNumShips(); i++)
        {
            CEntityShip ship = entmngr.GetShip(i);
            if (ship.IsShowingUpOnRadar())
                AddShipMenuButton(ship);
        }

        m_TemplateButton.RenderActive = false;
        m_TemplateButton.Enabled = false;
        m_TemplateButton.transform.position = new Vector3(10000.0f, 0.0f, 0.0f);
    }

    /// <summary>
    /// The clone takes the list's layer and is appended and enabled immediately, while sorting
    /// waits for the next OnUpdate. For example, a ship with uid 7 gives an element named ship_7.
    /// </summary>
    CShipMenuButton AddShipMenuButton(CEntityShip _Ship)
    {
        GameObject instance = (GameObject)GameObject.Instantiate(m_TemplateButton.gameObject);
        CShipMenuButton button = instance.GetComponent<CShipMenuButton>();
        button.Configure(_Ship);
        button.rootElement.name = "ship_" + _Ship.uid.ToString();

        button.delegateStateChanged += OnButtonStateChanged;
        button.delegateShipRejected += OnButtonShipRejected;
        button.delegateShipCalledIn += OnButtonShipCalledIn;

        CUnityUtils.SetLayerRecursive(button.rootElement.gameObject, m_ShipList.gameObject.layer);
        m_ShipList.AppendElement(button.rootElement);

        m_Buttons.Add(button);

        button.rootElement.RenderActive = true;
        button.rootElement.Enabled = true;

        button.UpdateState();

        m_bResortNeeded = true;

        return button;
    }

    /// <summary>
    /// Reverses AddShipMenuButton's event hooks and list entries. It is called only from OnUpdate
    /// after the button loop, so m_Buttons never changes while it is being iterated.
    /// </summary>
    void RemoveShipMenuButton(CShipMenuButton _Button)
    {
        _Button.delegateStateChanged -= OnButtonStateChanged;
        _Button.delegateShipRejected -= OnButtonShipRejected;
        _Button.delegateShipCalledIn -= OnButtonShipCalledIn;

        m_Buttons.Remove(_Button);
        m_ShipList.RemoveElement(_Button.rootElement);

        m_bResortNeeded = true;
    }

    /// <summary>
    /// Linear search by ship reference; returns null when the ship has no button, such as a ship
    /// that was not on radar when added.
    /// </summary>
    CShipMenuButton FindButtonForShip(CEntityShip _Ship)
    {
        for (int i = 0; i < m_Buttons.Count; ++i)
        {
            CShipMenuButton button = m_Buttons[i];
            if (button.ship == _Ship)
                return button;
        }
        return null;
    }
    #endregion

    #region compare / sort
    /// <summary>
    /// Orders list elements first by button state value, ascending. Ties in READY_TO_ENTER_HARBOR
    /// are broken by running visit producer, then remaining time, then cargo. Ties in any other
    /// state are broken by offshore time remaining. Both branches end with the higher uid first.
    /// Every element must carry a CShipMenuButton.
    /// </summary>
    public sealed class ShipButtonCompare : IComparer<CGuiElement>
    {
        public int Compare(CGuiElement a, CGuiElement b)
        {
            CShipMenuButton buttonA = a.GetComponent<CShipMenuButton>();
            CShipMenuButton buttonB = b.GetComponent<CShipMenuButton>();

            // if state differs we are done
            int iDiff = (int)buttonA.state - (int)buttonB.state;
            // For example, state values 1 and 3 give -2, so the lower state sorts first.
            if (iDiff != 0) return iDiff;

            // state is the same
            if (buttonA.state == CShipMenuButton.EState.READY_TO_ENTER_HARBOR)
            {
                // both working differentiate them by returning remaining crafttime

                // producers are inactive if they are not running
                CTimeLimitedVisitProducer producerA = buttonA.ship.GetProducerOrNull<CTimeLimitedVisitProducer>();
                CTimeLimitedVisitProducer producerB = buttonB.ship.GetProducerOrNull<CTimeLimitedVisitProducer>();
                // A producer that exists but is not running is treated the same as having none.
                if (producerA != null && false == producerA.IsRunning) producerA = null;
                if (producerB != null && false == producerB.IsRunning) producerB = null;
                // Ships with a running visit producer come first: if only A runs, this is 0 - 1 =
                // -1.
                iDiff = (producerB == null ? 0 : 1) - (producerA == null ? 0 : 1);
                if (iDiff != 0) return iDiff;

                if (producerA != null && producerB != null)
                {
                    // Less time remaining sorts first; for example, 30 s against 90 s returns -60.
                    SRTimeSpan timespanA = producerA.GetTimeRemain();

                    // both running - differentiate by remaining time
                    return timespanA.SecondsTotal - producerB.GetTimeRemain().SecondsTotal;
                }

                // fall through to next decider
                // different cargo (none first)
                iDiff = (buttonB.ship.cargo != CRTypes.EWorldLocation.NONE ? 0 : 1) - (buttonA.ship.cargo != CRTypes.EWorldLocation.NONE ? 0 : 1);
                // If A has cargo and B does not, this gives 1 - 0 = 1, so B sorts ahead.
                if (iDiff != 0) return iDiff;

                // check if both have cargo
                if (buttonA.ship.cargo != CRTypes.EWorldLocation.NONE)
                    return (int)buttonA.ship.cargo - (int)buttonB.ship.cargo;

                // we are done
                return buttonB.ship.uid - buttonA.ship.uid;
            }
            else
            {
                // both offshore - differentiate them by checking offshore timeremaining
                COffshoreProducer producerA = buttonA.ship.GetProducer<COffshoreProducer>();
                // Ships in any other state are expected to have an offshore producer; the asserts
                // check this in both.
                CDralaviaDebug.Assert(producerA != null);
                COffshoreProducer producerB = buttonB.ship.GetProducer<COffshoreProducer>();
                CDralaviaDebug.Assert(producerB != null);

                SRTimeSpan timespanA = producerA.GetTimeRemain();
                // Less offshore time sorts first; equal times fall to uid, where uids 3 and 8 give
                // 8 - 3 = 5, putting 8 ahead.
                Int32 iDiffSecs = timespanA.SecondsTotal - producerB.GetTimeRemain().SecondsTotal;
                if (iDiffSecs != 0)
                    return iDiffSecs;

                // we are done
                return buttonB.ship.uid - buttonA.ship.uid;
            }
        }
    }
    #endregion

    #region update
    /// <summary>
    /// Runs each frame. It updates the buttons and collects flagged ones, removes them after the
    /// loop, sorts once if needed, then handles the empty case.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        // update button
        int i;
        for (i = 0; i < m_Buttons.Count; ++i)
        {
            CShipMenuButton button = m_Buttons[i];
            button.OnUpdate();

            // Removal is collected here rather than done inline, so the loop over m_Buttons is not
            // disturbed.
            if (button.markedForRemoval)
                m_AddToRemoveList.Add(button);
        }

        // remove deleted buttons
        if (m_AddToRemoveList.Count > 0)
        {
            for (i = 0; i < m_AddToRemoveList.Count; i++)
            {
                CShipMenuButton button = m_AddToRemoveList[i];
                RemoveShipMenuButton(button);
            }
            m_AddToRemoveList.Clear();
        }

        // sort buttons
        if (m_bResortNeeded)
        {
            CDralaviaDebug.Log("reSorting ship buttons");
            // A new comparer is created per sort; it keeps no state between calls.
            m_ShipList.SortElements(new ShipButtonCompare());
            m_bResortNeeded = false;
        }

        // empty check
        bool bEmpty = m_Buttons.Count == 0;
        // The menu closes itself only when it is empty and a reject or call-in arrived since the
        // last frame; an empty list on its own just shows the placeholder.
        if (bEmpty)
        {
            if (m_bClosing)
            {
                // we need to close it
                CLogicManager.Instance.RemoveLogic(this);
            }
        }
        // Cleared every frame, so a closing request that does not meet an empty list in this
        // update is dropped.
        m_bClosing = false;
        // The placeholder's visibility, rendering and input all follow emptiness together.
        m_RootElement.gameObject.SetActive(bEmpty);
        m_RootElement.RenderActive = bEmpty;
        m_RootElement.Enabled = bEmpty;
    }
    /// <summary>
    /// Both close messages end this logic. Every other message goes to the ship list, which handles
    /// its own buttons.
    /// </summary>
    public override void OnGuiButtonReleased(CGuiButton _Button, string _strMessage)
    {
        base.OnGuiButtonReleased(_Button, _strMessage);

        switch (_strMessage)
        {
            case "BtnClose":
            case "BtnBGClose":
                {
                    CLogicManager.Instance.RemoveLogic(this);
                    break;
                }
            default:
                {
                    // pass to list
                    m_ShipList.OnGuiButtonReleased(_Button, _strMessage);
                    break;
                }
        }
    }

    #region events
    void OnButtonStateChanged(CShipMenuButton _Button)
    {
        // A changed state can move the button in the ordering, so a sort is requested.
        m_bResortNeeded = true;
    }

    void OnButtonShipRejected(CShipMenuButton _Button)
    {
        // The menu may close at the next update once it is empty.
        m_bClosing = true;
    }

    void OnButtonShipCalledIn(CShipMenuButton _Button)
    {
        // Treated the same as a reject: the menu closes at the next update only if it is empty by
        // then.
        m_bClosing = true;
    }

    // entity manager events
    void OnEntityAdded(CEntity _Entity)
    {
        // Non-ship entities and ships not showing on radar get no button.
        CEntityShip ship = _Entity as CEntityShip;
        if (ship != null)
        {
            if (ship.IsShowingUpOnRadar())
                AddShipMenuButton(ship);
        }
    }

    /// <summary>
    /// Only flags the matching button; the actual removal happens in the next OnUpdate. Ships
    /// without a button are ignored.
    /// </summary>
    void OnEntityRemoved(CEntity _Entity)
    {
        CEntityShip ship = _Entity as CEntityShip;
        if (ship != null)
        {
            // remove ship button
            CShipMenuButton button = FindButtonForShip(ship);
            if (button != null)
                button.markedForRemoval = true;
        }
    }
    #endregion

    #endregion
}
