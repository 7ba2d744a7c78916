/*
 * Fills the general ship info panel: title, an owner or origin line, description text, shop image,
 * and tourist icon. It also draws resource bars from the unloader's output table and shows travel
 * time from the offshore producer. OnInit first registers six resource rows hidden through AddRow.
 * FillRowsFromTable then reveals only the rows present in the table, stacking them downward in its
 * own fixed order. Each row shows up to nine segments. Travel time is shown only when there is no
 * ship or the local player owns it, and only if an offshore producer description exists.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster.Gui;
using HarborMaster;

namespace MelveLio
{
	/// <summary>
	/// Contains info about general properties of a ship.
	/// </summary>
	[dralaviaCreateWrapper]
	public class CShipInfoComponentGeneral : CBaseShipInfoComponent
	{
		/// <summary>
		/// Segments per bar, named TYPE_01 to TYPE_09 under each row.
		/// </summary>
		public const int NUM_STEPS_PER_RESOURCE_BAR = 9;
		public const float RESOURCE_BAR_ROWS_OFFSET_Y = -42.0f;
		
		/// <summary>
		/// Vertical slot of the next row revealed, reset by FillRowsFromTable.
		/// </summary>
		private int m_RowIndex = 0;
		private Dictionary<CRTypes.EResourceType, CGuiElement> m_Rows = new Dictionary<CRTypes.EResourceType, CGuiElement>();

		protected override void OnInit()
		{
			// title
			{
				CGuiTextBox textBox = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Titel");
				// desc supplies the texts even when ship is null.
				textBox.LocaId = desc.m_LocaId;
			}

			// set owner
			{
				CGuiTextBox textBox = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TxtOwner");

				// Priority order: no ship or a foreign harbor hides the line, then another owner,
				// then quest ship, then cargo origin. If none of these apply, the line is hidden.
				if (ship == null || ship.isResidingOnForeignHarbor)
				{
					textBox.Enabled = false;
					textBox.RenderActive = false;
				}
				else if (ship.IsOwnerOtherPlayer())
				{
					string playerName = CFriendsManager.GetInstance().GetFriendNameFromID(ship.ownerPortalId);
					
					textBox.Text = CDralaviaLocaManager.GetInstance().Get(21103, playerName);
					textBox.Enabled = true;
					textBox.RenderActive = true;
				}
				else if (ship.IsQuestShip())
				{
					string questTitle = CQuestManager.Instance.GetActiveQuestTitle(ship.questId);
					
					textBox.Text = CDralaviaLocaManager.GetInstance().Get(21201, questTitle);
					textBox.Enabled = true;
					textBox.RenderActive = true;
				}
				else if (ship.cargo > CRTypes.EWorldLocation.NONE)
				{
					int cargoLocaId = CRTypes.GetLocaIdForLocation(ship.cargo);
                    string cargoString = CDralaviaLocaManager.GetInstance().Get(cargoLocaId);
                    
					textBox.Text = CDralaviaLocaManager.GetInstance().Get(21101,cargoString);
					textBox.Enabled = true;
					textBox.RenderActive = true;
				}
				else
				{
					textBox.Enabled = false;
					textBox.RenderActive = false;
				}
				
			}

			
			// set ship info text
			{
				CGuiTextBox textBox = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "ObjectInfoTxt");
				textBox.LocaId = desc.m_DescriptionLocaId;
			}

			// set the image
			tk2dBaseSprite objectImage = CUnityUtils.FindScript<CGuiImage>(gameObject, "ObjectImage").Sprite as tk2dBaseSprite;
			// The shop image sprite is looked up by the prefab name plus "_shopImage".
			int spriteId = objectImage.GetSpriteIdByName(desc.PrefabName + "_shopImage");
			objectImage.spriteId = spriteId;
			
			// show the tourist ship icon, if this is a tourist ship
			CGuiElement touristIcon = CUnityUtils.FindScript<CGuiImage>(gameObject, "Icon_ShipType");
			bool showTouristIcon = desc.type == CRTypes.EShipType.TOURIST;
			touristIcon.RenderActive = showTouristIcon;
			touristIcon.Enabled = showTouristIcon;
			
			// set the resources
			AddRow(CRTypes.EResourceType.WOOD);
			AddRow(CRTypes.EResourceType.ORE);
			AddRow(CRTypes.EResourceType.COAL);
			AddRow(CRTypes.EResourceType.OIL);
			AddRow(CRTypes.EResourceType.VC);
            AddRow(CRTypes.EResourceType.XP);
			
			// static data may already have some information
			CProducerDescription mergedDescription = desc.GetProducerDescription<CShipUnloader>();
			
			// fill ship rows
			if (mergedDescription != null)
			{
				// Without an unloader description, every resource row stays hidden.
				FillRowsFromTable(mergedDescription.m_outTable);
			}

			// set the travel time
			bool travelTimeValid = false;
			CGuiElement travelGui = CUnityUtils.FindScript<CGuiElement>(gameObject, "TravelTime");
			
			if(ship == null || ship.IsOwnerLocalPlayer())
			{
				CProducerDescription mergedCargoShipDescription = desc.GetProducerDescription<COffshoreProducer>();
				
				if (mergedCargoShipDescription != null)
				{
					// m_Time is cast to int, so any fraction is dropped.
					SRTimeSpan builder = new SRTimeSpan((int)mergedCargoShipDescription.m_Time);
					
					string timeStr = builder.GetTimeString();
					
					CGuiTextBox travelText = CUnityUtils.FindScript<CGuiTextBox>(travelGui.gameObject, "TxtTravelTime");
					travelText.Text = timeStr;
					
					travelTimeValid = true;
				}
			}
			
			travelGui.Enabled = travelTimeValid;
			travelGui.RenderActive = travelTimeValid;
		}
		
		private void AddRow(CRTypes.EResourceType type)
		{
			// Each row's GameObject is named after the enum value's ToString, for example "WOOD".
			CGuiElement rowGui = CUnityUtils.FindScript<CGuiElement>(gameObject, type.ToString());
			CDralaviaDebug.Assert(rowGui != null, "ResourceBar root missing: " + type);
			rowGui.Enabled = false;
			rowGui.RenderActive = false;
			
			m_Rows[type] = rowGui;
		}
		
		private void FillRowsFromTable(CResourceTable resTable)
		{
			// Starting at 0 puts the first row shown at y 0, and table rows of types missing from
			// this method stay hidden.
			m_RowIndex = 0;

            // ARTIST: order of the rows here is the same as the ordering in the UI.

			// VC
			CResourceTable.CTableRow rowVC = resTable.GetRowByType(CRTypes.EResourceType.VC);
			if (rowVC != null)
			{
				AddRowValues(rowVC);
			}

            // XP
            CResourceTable.CTableRow rowXP = resTable.GetRowByType(CRTypes.EResourceType.XP);
            if (rowXP != null)
            {
                AddRowValues(rowXP);
            }

			// WOOD
			CResourceTable.CTableRow rowWood = resTable.GetRowByType(CRTypes.EResourceType.WOOD);
			if (rowWood != null)
			{
				AddRowValues(rowWood);
			}

			// COAL
			CResourceTable.CTableRow rowCoal = resTable.GetRowByType(CRTypes.EResourceType.COAL);
			if (rowCoal != null)
			{
				AddRowValues(rowCoal);
			}

			// ORE
			CResourceTable.CTableRow rowOre = resTable.GetRowByType(CRTypes.EResourceType.ORE);
			if (rowOre != null)
			{
				AddRowValues(rowOre);
			}

			// OIL
			CResourceTable.CTableRow rowOil = resTable.GetRowByType(CRTypes.EResourceType.OIL);
			if (rowOil != null)
			{
				AddRowValues(rowOil);
			}
		}
		
		private void AddRowValues(CResourceTable.CTableRow row)
		{
			int displayValue = -1;

			if (row != null)
			{
				// The cast truncates, so a displayValue of 3.7 gives 3.
				displayValue = (int)row.displayValue;
			}
			CRTypes.EResourceType type = row.type;
			
			CGuiElement rowGui = m_Rows[type];
			CDralaviaDebug.Assert(rowGui != null, "ResourceBar root icon for " + row.type + " is missing!");
			
			for (int step=0; step < NUM_STEPS_PER_RESOURCE_BAR; step++)
			{
				// Step 0 gives the suffix "_01", so WOOD uses WOOD_01 to WOOD_09.
				string objectName = type.ToString() + string.Format("_{0:00}",step+1);
				CGuiElement gui = CUnityUtils.FindScript<CGuiElement>(rowGui.gameObject, objectName);
				CDralaviaDebug.Assert((gui!=null), "GameObject " + objectName + " is missing!");
				
				// A segment shows when its index is below the value. With 3, segments 01 to 03
				// show, any value of 9 or more shows all nine, and 0 or less shows none.
				bool enabled = step < displayValue;
				gui.Enabled = enabled;
				gui.RenderActive = enabled;
			}
			
			// update row position
            Vector3 pos = rowGui.transform.localPosition;
            // Rows step down by 42, so the second row shown sits at -42 and the third at -84.
            pos.y = m_RowIndex * RESOURCE_BAR_ROWS_OFFSET_Y;
            rowGui.transform.localPosition = pos;
			m_RowIndex++;

			// show row
			rowGui.Enabled = true;
			rowGui.RenderActive = true;
		}
		
	}
}
