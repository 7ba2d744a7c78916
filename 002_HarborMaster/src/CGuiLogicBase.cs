/*
 * GUI logic base that reports popup activation to the logic queue manager and manages claim icons.
 * SpawnClaimIcon creates an icon for a resource item under RootElementClaimIcons, plays its jump
 * animation and claims it. Once RemoveAfterClaimIconsFinished has been called, OnUpdate polls
 * every spawned icon each frame. When all of them are marked for removal, it calls the
 * OnAllClaimIconAnimationsFinished hook and removes this logic from the logic manager. From that
 * point on, button events are ignored, and RootElementClaimIcons must be set before any icon is
 * spawned.
 */
using System.Collections.Generic;
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;

public class CGuiLogicBase : CLogicGui {
    public bool IsPopup {
        get { return _isPopup; }
        set { _isPopup = value; }
    }

    public CGuiElement RootElementClaimIcons {
        get { return _rootElementClaimIcons; }
        set { _rootElementClaimIcons = value; }
    }

	/// <summary>
	/// Defaults to true, so a logic counts as a popup unless it is told otherwise.
	/// </summary>
	private bool _isPopup = true;
    private CGuiElement _rootElementClaimIcons;
    /// <summary>
    /// Every icon spawned is kept in this list and never removed from it, so OnUpdate's check
    /// always covers all of them.
    /// </summary>
    private List<CClaimIcon2> claimIcons = new List<CClaimIcon2>();
    /// <summary>
    /// Set only by RemoveAfterClaimIconsFinished and never reset here. It both starts the finish
    /// polling and blocks button events.
    /// </summary>
    private bool m_WasAllValidFinished = false;

    public CGuiLogicBase() {
    }

    public CGuiLogicBase(string _scene) {
        Scene = _scene;
    }

    public void PopUp(string _rootElementName) {
    }

    public void PopOut(string _rootElementName) {
    }

    /// <summary>
    /// Fades the named element's sprite to alpha 0 over 0.5 seconds with an ease-in-back curve. The
    /// element must exist and must carry a tk2dSprite.
    /// </summary>
    public void UnDim(string _dimElementName) {
        CGuiElement rootElement = FindElement(_dimElementName);
        CDralaviaDebug.Assert(rootElement != null, "UnDim() rootElement " + _dimElementName + " was not found.");

        tk2dSprite dimSprite = rootElement.GetComponent<tk2dSprite>();
        Color fadeUp = dimSprite.color;
        fadeUp.a = 0f;
        HOTween.To(dimSprite, 0.5f, new TweenParms().Prop("color", new PlugColor(fadeUp)).Ease(EaseType.EaseInBack));
    }

    public void SpawnClaimIcon(CResourceItemData _itemData, Vector3 _position) {
        CDralaviaDebug.Assert(_rootElementClaimIcons != null, "m_RootElementClaimIcons must be set!");

        var icon = CGuiFactory.CreateClaimIcon(_itemData);

        // The local scale is captured before reparenting and restored at the end. Without this,
        // Unity would adjust localScale when the parent changes in order to keep the world scale.
        Vector3 originalScale = icon.transform.localScale;

        icon.transform.parent = _rootElementClaimIcons.transform;
        // Takes the layer of the first GUI screen, so the icon renders with this GUI.
        CUnityUtils.SetLayerRecursive(icon.gameObject, GuiScreens[0].Layer);

        icon.PlayJumpAnim();
        // Placed 0.1 units along negative z from the given position.
        icon.transform.position = _position + new Vector3(0, 0, -0.1f);
        icon.Claim(false);
        claimIcons.Add(icon);

        icon.transform.localScale = originalScale;
    }

    public void RemoveAfterClaimIconsFinished() {
        m_WasAllValidFinished = true;
    }

    public override void OnStart() {
        if (IsPopup) {
            // Paired with PopupLogicDeactivated in OnEnd. That call happens only when m_bStarted
            // is set and the queue manager still exists.
            CLogicQueueManager.Instance.PopupLogicActivated();
        }

        base.OnStart();
    }

    public override void OnEnd() {
        base.OnEnd();

        if (m_bStarted) {
            if (IsPopup && CLogicQueueManager.Instance != null) {
                CLogicQueueManager.Instance.PopupLogicDeactivated();
            }
        }
    }

    public override void OnUpdate() {
        base.OnUpdate();

        // Example: with three icons and two of them marked, it keeps waiting. With no icons at
        // all, it finishes on the first update after the flag is set.
        if (m_WasAllValidFinished) {
            var areAllClaimIconAnimationsValidFinished = true;
            for (int i = 0; i < claimIcons.Count; i++) {
                if (claimIcons[i].markedForRemoval == false) {
                    areAllClaimIconAnimationsValidFinished = false;
                }
            }

            if (areAllClaimIconAnimationsValidFinished) {
                OnAllClaimIconAnimationsFinished();
                // The hook runs in the same frame, just before this logic is removed.
                CLogicManager.Instance.RemoveLogic(this);
            }
        }
    }

    protected virtual void OnAllClaimIconAnimationsFinished() {
    }

    public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier) {
        // Once finishing has begun, button events are swallowed instead of reaching the base
        // handler.
        if (m_WasAllValidFinished) {
            return;
        } else {
            base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
        }
    }
}
