/*
 * Builds a popup that shows actions for the friends-list element it targets. OnInit looks up the
 * buttons root and registers each action button, starting it hidden and disabled. On each fade-in,
 * the popup moves to the target element's position. UpdateButtons then hides every button and
 * shows only the actions that apply, placing each one 75 units to the right of the previous one.
 * CenterButtons then shifts the shared root so the visible row is centred.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster
{
	internal sealed class FriendActionPopup : CRPopupObjectBase
	{
		private enum EButton
		{
			Visit = 0,
			Remove = 1
		}

		private CGuiElement buttonsRoot;

		private Dictionary<EButton, CGuiElement> buttons = new Dictionary<EButton, CGuiElement>();

		/// <summary>
		/// Number of buttons shown by the current UpdateButtons pass. ShowButton uses it as the
		/// slot index, and CenterButtons uses it for the row width.
		/// </summary>
		private int visibleButtonCount;

		public FriendActionPopup(CGuiElement popupRoot)
			: base(popupRoot)
		{
		}

		protected override void OnInit()
		{
			buttonsRoot = CUnityUtils.FindScript<CGuiElement>(base.PopupRoot.gameObject, "ButtonsRoot");
			this.RegisterButton(EButton.Visit, "GuiButton_Visit");
			this.RegisterButton(EButton.Remove, "GuiButton_Remove");
		}

		private void RegisterButton(EButton button, string elementName)
		{
			// The element is looked up by name under the popup root. The assert only reports a
			// missing element, so the lines after it still run on a null result.
			CGuiElement cGuiElement = CUnityUtils.FindScript<CGuiElement>(base.PopupRoot.gameObject, elementName);
			CDralaviaDebug.Assert(cGuiElement != null, elementName + "is missing!");
			cGuiElement.Enabled = false;
			cGuiElement.RenderActive = false;
			this.buttons[button] = cGuiElement;
		}

		public MelveLio.CGuiFriendsElement GetFriendElement()
		{
			return m_TargetObject as MelveLio.CGuiFriendsElement;
		}

		protected override void OnUpdateAnim(float scale)
		{
			base.OnUpdateAnim(scale);
			if (m_PopupRoot != null)
			{
				m_PopupRoot.transform.localScale = new Vector3(scale, scale, 1f);
			}
		}

		protected override void OnFadeInStart()
		{
			base.OnFadeInStart();
			MelveLio.CGuiFriendsElement cGuiFriendsElement = m_TargetObject as MelveLio.CGuiFriendsElement;
			// Without a friends element as target, position and buttons are left as they were.
			if (!(cGuiFriendsElement == null))
			{
				m_PopupRoot.transform.position = cGuiFriendsElement.transform.position;
				this.UpdateButtons();
			}
		}

		/// <summary>
		/// Resets every button before choosing, so a button shown for a previous target cannot stay
		/// visible. Visit needs the FRIEND state. Remove needs a removable friend while no foreign
		/// harbor is loaded.
		/// </summary>
		private void UpdateButtons()
		{
			this.visibleButtonCount = 0;
			foreach (EButton key in buttons.Keys)
			{
				buttons[key].RenderActive = false;
				buttons[key].Enabled = false;
			}
			MelveLio.CGuiFriendsElement cGuiFriendsElement = m_TargetObject as MelveLio.CGuiFriendsElement;
			if (cGuiFriendsElement.Friend.State == Friend.EState.FRIEND)
			{
				this.ShowButton(EButton.Visit);
			}
			if (!CEntityManager.Instance.isForeignHarborLoaded && cGuiFriendsElement.Friend.isRemovable)
			{
				this.ShowButton(EButton.Remove);
			}
			this.CenterButtons();
		}

		private void ShowButton(EButton button)
		{
			CGuiElement cGuiElement = buttons[button];
			cGuiElement.Enabled = true;
			cGuiElement.RenderActive = true;
			Vector3 localPosition = cGuiElement.transform.localPosition;
			// Slot position: the first shown button sits at x 0, the second at 75.
			localPosition.x = (float)visibleButtonCount * 75f;
			cGuiElement.transform.localPosition = localPosition;
			visibleButtonCount++;
		}

		private void CenterButtons()
		{
			Vector3 localPosition = buttonsRoot.transform.localPosition;
			// Offsets the root by half the row width. With two buttons the root moves to -37.5,
			// putting them at -37.5 and 37.5. With one button it stays at 0. With none the formula
			// gives 37.5.
			localPosition.x = (0f - (75f * (float)(visibleButtonCount - 1))) / 2f;
			buttonsRoot.transform.localPosition = localPosition;
		}
	}
}
