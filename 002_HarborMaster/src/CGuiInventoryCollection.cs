/*
 * Displays one inventory collection and tracks which of its items the player owns. SetCollection
 * sets the title and optional description, adds an icon for each item the inventory manager lists
 * for the collection, and adds an icon for each reward table row, keeping only the item icons
 * together with their ids. UpdateCollection checks those ids against the inventory again. It
 * styles each item icon as owned or missing and enables or disables the collect button to match.
 * HasAllItems runs the same check without changing anything on screen, so SetCollection has to be
 * called first for either of them to see any items.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;

public class CGuiInventoryCollection : MonoBehaviour
{
	public MelveLio.CGuiResourceList ResourceList;
	public CGuiButton CollectButton;
	public MelveLio.CGuiResourceList RewardList;
	public CGuiTextBox TitleTextBox;
	public CGuiTextBox DescriptionTextBox;
	public CGuiElement RootElement;

	[HideInInspector()]
	private CInventoryCollection m_Collection;
	/// <summary>
	/// Item id and icon pairs in the order they were added. With an empty list, UpdateCollection
	/// and HasAllItems both treat the collection as complete.
	/// </summary>
	private List<KeyValuePair<int, CGuiResourceIcon>> m_Icons = new List<KeyValuePair<int, CGuiResourceIcon>>();

	public CInventoryCollection Collection
	{
		get
		{
			return m_Collection;
		}
	}

	public void SetCollection(CInventoryCollection collection)
	{
		// Each call adds to m_Icons and to both resource lists. Nothing here clears them first.
		m_Collection = collection;

		TitleTextBox.LocaId = collection.TitleLocaId;
		// The description box is optional, but the title box is used without a null check.
		if (DescriptionTextBox != null)
		{
			DescriptionTextBox.LocaId = collection.DescriptionLocaId;
		}


		List<CInventoryItemDescription> items = CInventoryManager.Instance.GetItemsForCollection(collection.CollectionId);

		foreach(CInventoryItemDescription item in items)
		{
			CGuiResourceIcon icon = ResourceList.AddResourceIcon(item);
			m_Icons.Add(new KeyValuePair<int, CGuiResourceIcon>(item.Id, icon));
		}

		// Reward icons are not recorded, so UpdateCollection never restyles them.
		for(int i=0; i<collection.Reward.GetNumRows(); i++)
		{
			CResourceTable.CTableRow row = collection.Reward.GetRow(i);
			CGuiResourceIcon icon = RewardList.AddResourceIcon(row);
		}
	}

	public void UpdateCollection()
	{
		bool MissingItems = false;

		foreach(KeyValuePair<int, CGuiResourceIcon> kvp in m_Icons)
		{
			CGuiResourceIcon icon = kvp.Value;

			// An owned item gets full saturation and alpha 1 on every image under its icon.
			if (CInventoryManager.Instance.Inventory.HasItem(kvp.Key))
			{
				CGuiImage[] images = CUnityUtils.GetScripts<CGuiImage>(icon.RootElement.gameObject);
				foreach(CGuiImage i in images)
				{
					Renderer[] rs = i.GetComponents<Renderer>();
					// In Unity, reading Renderer.material gives each renderer its own material
					// instance, so setting "_Saturation" affects only this icon.
					foreach(Renderer r in rs)
						r.material.SetFloat("_Saturation", 1.0f);

					Color c = i.gameObject.GetComponent<tk2dBaseSprite>().color;
					c.a = 1.0f;
					i.gameObject.GetComponent<tk2dBaseSprite>().color = c;
				}

				int itemCount =CInventoryManager.Instance.Inventory.GetItemCount(kvp.Key);
				// The count text is written only for a positive count. An owned item whose count
				// is 0 keeps whatever count text it already had.
				if (itemCount > 0)
				{
					CGuiTextBox txt = CUnityUtils.FindScript<CGuiTextBox>(icon.RootElement.gameObject, "TxtCount");
					txt.Text = "x" + itemCount.ToString();
				}
			}
			else
			{
				// One missing item is enough to mark the whole collection incomplete.
				MissingItems = true;
				CGuiImage[] images = CUnityUtils.GetScripts<CGuiImage>(icon.RootElement.gameObject);
				foreach(CGuiImage i in images)
				{
					Renderer[] rs = i.GetComponents<Renderer>();
					foreach(Renderer r in rs)
						r.material.SetFloat("_Saturation", 0.0f);

					Color c = i.gameObject.GetComponent<tk2dBaseSprite>().color;
					c.a = 0.5f;
					i.gameObject.GetComponent<tk2dBaseSprite>().color = c;
				}
			}
		}

		// NextState is assigned only when the button has to change. It becomes disabled while any
		// item is missing and goes back to normal once none are. A button that is not disabled
		// stays as it is while all items are present.
		if (MissingItems && CollectButton.State != CStateObjects.EState.STATE_DISABLED)
		{
			CollectButton.NextState = CStateObjects.EState.STATE_DISABLED;
		}
		else if (!MissingItems && CollectButton.State == CStateObjects.EState.STATE_DISABLED)
		{
			CollectButton.NextState = CStateObjects.EState.STATE_NORMAL;
		}

		// The element is only ever switched on here, never off.
		if (MissingItems == false)
		{
			GetComponent<CGuiElement>().Enabled = true;
		}
	}

	public bool HasAllItems()
	{
		foreach(KeyValuePair<int, CGuiResourceIcon> kvp in m_Icons)
		{
			CGuiResourceIcon icon = kvp.Value;
			// The loop stops at the first missing id. An empty list returns true.
			if (!CInventoryManager.Instance.Inventory.HasItem(kvp.Key))
			{
				return false;
			}
		}

		return true;
	}
}
