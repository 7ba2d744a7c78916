/*
 * Shows a scaled popup for a selected stationary entity, with name, level and action buttons. The
 * constructor finds the button and text elements under the popup root by name and registers itself
 * as the static instance. UpdateMenu refreshes that instance, and CleanUp clears it. At fade-in
 * start the popup sets up buttons and labels, then decides which buttons are visible from the
 * entity's upgrade and placement state. Finally it lays out the visible buttons in a centred row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CRContextPopup : CRPopupObjectBase {
  public CEntityStationary GetTargetObject() {
    return m_TargetObject as CEntityStationary;
  }

  /// <summary>
  /// Not read anywhere in this class.
  /// </summary>
  static private readonly Vector3 upgradeButtonEmbighten = new Vector3(20, -30, 0);
  static private readonly Vector3 allButtonEmbighten = new Vector3(20, -30, 0);
  static private readonly Vector3 moveButtonEmbighten = new Vector3(84, 76, 0);

  public override void SetTargetObject(System.Object _Object) {
    base.SetTargetObject(_Object);       
  }

  protected override void OnUpdateAnim(float _fFadeValue) {
    base.OnUpdateAnim(_fFadeValue);
    // _fFadeValue scales the popup in x and y, so a value of 0 collapses it and 1 shows it at full
    // size.
    if (m_PopupRoot != null)
      m_PopupRoot.transform.localScale = new Vector3(_fFadeValue, _fFadeValue, 1);
    if (mAllButtonsRoot != null) {
      // The buttons slide from the popup root's position toward their original position; with a
      // fade of 0.5 they sit halfway between.
      Vector3 newPos = Vector3.Lerp (m_PopupRoot.transform.position, mAllButtonsRootOriginalPosition, _fFadeValue);
      mAllButtonsRoot.transform.position = newPos;
    }
  }

  protected override void OnFadeInStart() {
    SetupButtons();
    _SetupTextLabels ();
    UpdateButtonStates();
  }

  protected override void OnFadeInEnd() {
    base.OnFadeInEnd();
  }

  protected override void OnFadeOutDone() {
    base.OnFadeOutDone();
  }

  private Vector3 mAllButtonsRootOriginalPosition;

  public CRContextPopup(CGuiElement _PopupRoot)
    : base(_PopupRoot) {

    // The original position is read at once, so an "ElemBtnsRoot" child must exist when the popup
    // is built.
    mAllButtonsRoot = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "ElemBtnsRoot");
    mAllButtonsRootOriginalPosition = mAllButtonsRoot.transform.position;
    mTextRoot = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "ElemTextRoot");

    mButtonUpgrade = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Boost");
    mButtonFlip = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Flip");
    mButtonStart = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Upgrade");
    mButtonInfo = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Info");
    mButtonMove = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Place");
    mButtonRemove = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Remove");

    mGuiTextBox_SelectedName = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_SelectedName");
    mGuiTextBox_SelectedLevel = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_SelectedLevel");

    // Only the most recently built popup is kept; UpdateMenu acts on that instance.
    ms_Instance = this;
  }

  /// <summary>
  /// Refreshes the buttons and labels of the current popup, but does not recompute the button
  /// visibility states.
  /// </summary>
  static public void UpdateMenu() {
    if (ms_Instance != null) {
      ms_Instance.SetupButtons();
      ms_Instance._SetupTextLabels ();
    }
  }

  public void SetupButtons() {
  }

  public override void CleanUp() {
    base.CleanUp();
    ms_Instance = null;
  }

  private void _EnableButtonsShowAfterEachOther() {
    // Array order sets the order from left to right.
    CGuiButton[] buttonsToEnable = new CGuiButton[] { mButtonInfo, mButtonUpgrade, mButtonStart, mButtonFlip, mButtonRemove, mButtonMove };
    List<CGuiButton> activeButtons = new List<CGuiButton>(8);
    // find out how many buttons are visible (and enabled)
    for (int i = 0; i < buttonsToEnable.Length; ++i) {
      // A button is laid out only if it renders, and only if it is not settling into the disabled
      // state.
      if (buttonsToEnable[i].OwnRenderActive) {
        if ((buttonsToEnable[i].NextState == CStateObjects.EState.STATE_DISABLED && buttonsToEnable[i].State != CStateObjects.EState.STATE_DISABLED) ||
          (buttonsToEnable[i].NextState != CStateObjects.EState.STATE_DISABLED && buttonsToEnable[i].NextState != CStateObjects.EState.STATE_DISABLED )) {
          activeButtons.Add(buttonsToEnable[i]);

        }     
      }
    }

    // place them next to each other
    Vector3 origin = new Vector3(((activeButtons.Count % 2) != 0 ? 0 : (48)) + (activeButtons.Count / 2) * (-96), 0, 10);

    // Slots are 96 apart and centred on x = 0. Three buttons give an origin of -96 and positions
    // -96, 0, 96. Four give 48 - 192 = -144 and positions -144, -48, 48, 144. With no buttons
    // nothing is placed.
    for (int i = 0; i < activeButtons.Count; ++i) {
      Vector3 offset = new Vector3(96 * i, 0, 0);
      activeButtons[i].transform.localPosition = origin + offset;
    }
  }

  /// <summary>
  /// Visibility and interactivity are always set together, so a hidden button cannot be pressed.
  /// </summary>
  private void _SetButtonState(CGuiButton a, bool b) {
    a.RenderActive = b;
    a.Enabled = b;
  }

  public void UpdateButtonStates() {
    // GetTargetObject returns null when the target is not a CEntityStationary, which takes the
    // else branch.
    CEntityStationary entity = GetTargetObject();
    if (entity != null) {
      _SetButtonState(mButtonRemove, true);

      // While an upgrade runs, only the Boost button is offered. If the next stage cannot be
      // upgraded or the entity is not placed on the grid, neither button is offered. Otherwise the
      // upgrade-start button is offered.
      if (entity.IsUpgrading()) {
        _SetButtonState(mButtonStart, false);
        _SetButtonState(mButtonUpgrade, true);
      } else if (!entity.DescriptionContainer.StationaryDescription.IsUpgradable(entity.CurrentStage + 1) || !entity.IsPlacedOnGrid) {
        _SetButtonState(mButtonStart, false);
        _SetButtonState(mButtonUpgrade, false);
      } else {
        _SetButtonState(mButtonStart, true);
        _SetButtonState(mButtonUpgrade, false);
      }

      // Move is offered only while the entity is not placed on the grid.
      _SetButtonState(mButtonMove, !entity.IsPlacedOnGrid);
    } else {
      // Without an entity, only the two upgrade buttons are touched; Remove and Move keep their
      // earlier state.
      _SetButtonState(mButtonStart, false);
      _SetButtonState(mButtonUpgrade, false);
    }

    // Layout runs after the states are set, because it reads the visibility and disabled state
    // just assigned.
    _EnableButtonsShowAfterEachOther();
  }

  private CGuiTextBox mGuiTextBox_SelectedName;
  private CGuiTextBox mGuiTextBox_SelectedLevel;

  private  CGuiTextBox mDescriptionLabel;
  private  CGuiTextBox mPriceLabel;
  private  CGuiImage mDescriptionIcon;
  private  CGuiImage mDescriptionIconShadow;
  private  CGuiImage mDescriptionBubbleLeft;
  private  CGuiImage mDescriptionBubbleRight;

  private  CGuiButton mButtonUpgrade;
  private  CGuiButton mButtonFlip;
  private  CGuiButton mButtonStart;
  private  CGuiButton mButtonInfo;
  private  CGuiButton mButtonMove;
  private  CGuiButton mButtonRemove;

  private  CGuiElement mAllButtonsRoot;
  private  CGuiElement mTextRoot;

  private  static CRContextPopup ms_Instance;

  private float m_fMenuWidth;
 
  /// <summary>
  /// Fills the name from the entity's description loca id. The level box is shown only for
  /// buildings, with the current stage number, so other stationary entities show a name without a
  /// level. Nothing changes when there is no target.
  /// </summary>
  private void _SetupTextLabels() {
    CEntityStationary entity = GetTargetObject();
    if (entity != null) {
      mGuiTextBox_SelectedName.LocaId = entity.DescriptionContainer.StationaryDescription.m_LocaId;

      CEntityBuilding building = entity as CEntityBuilding;
      if(building != null) {
        int level = building.CurrentStage;
        mGuiTextBox_SelectedLevel.Text = level.ToString();
        mGuiTextBox_SelectedLevel.RenderActive = true;
      } else {
        mGuiTextBox_SelectedLevel.RenderActive = false;
      }
    }
  }
}
