/*
 * Shows a row or column of resource icons, each a sprite with text. Awake hides the template and
 * any pre-placed child named after a resource sprite. Every AddResourceIcon overload works out a
 * sprite name and a collectable flag and ends in GetOrCreateResourceIcon. That method reuses a
 * matching named child, brings back a hidden clone, or clones the template, then places each
 * counted icon one iconDistance step further and can shift the root to center the group.
 * ClearResourceList hides the clones and resets the count and centering, so the next list starts
 * again at the first slot.
 */
using HarborMaster;
using HarborMaster.Gui;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MelveLio
{
    [dralaviaCreateWrapperAttribute]
    public class CGuiResourceList : CGuiElement
    {
        /// <summary>
        /// When set, each added icon recomputes the root's offset on that axis, and
        /// ClearResourceList restores the axis to its start value.
        /// </summary>
        public bool centerHorizontal;
        public bool centerVertical;

        /// <summary>
        /// Both references must be assigned before Awake, which asserts them.
        /// </summary>
        public CGuiResourceIcon m_iconTemplate;
        public CGuiElement m_resourceListRoot;

        public Vector2 iconDistance = new Vector2(50.0f, 0.0f);
        /// <summary>
        /// Icons in the current list. Its count is the slot index for the next icon and drives
        /// centering.
        /// </summary>
        private List<CGuiResourceIcon> m_resourceListIcons = new List<CGuiResourceIcon>();
        /// <summary>
        /// Every clone made from the template. ClearResourceList hides them rather than destroying
        /// them, so GetOrCreateResourceIcon can reuse them by name.
        /// </summary>
        private List<GameObject> m_addedIcons = new List<GameObject>();
        /// <summary>
        /// Root position read in Awake and restored on the centered axes whenever the list is
        /// cleared.
        /// </summary>
        private Vector3 m_rootStartPosition;
				
        public void Awake ()
        {
            CDralaviaDebug.Assert (m_resourceListRoot != null, "ResListRoot missing");
            CDralaviaDebug.Assert (m_iconTemplate != null, "TemplateIcon missing");
            m_rootStartPosition = m_resourceListRoot.transform.localPosition;
            m_iconTemplate.GetComponent<CGuiElement> ().Enabled = false;
            m_iconTemplate.GetComponent<CGuiElement> ().RenderActive = false;
            // Hides the pre-placed child for each resource type except COLLECTABLE, found by its
            // sprite name with sub type -1, so that only icons added later show.
            var values = Enum.GetValues (typeof(CRTypes.EResourceType));
            foreach(CRTypes.EResourceType type in values){
                if (type == CRTypes.EResourceType.COLLECTABLE)
                    continue;

                CRTypes.EResourceType resourceType = type;
                string resource = CGuiHelper.GetResourceIconSpriteName (resourceType,-1);
                GameObject iconTemplate = CUnityUtils.FindGameObject(gameObject, resource );
                if(iconTemplate != null)
                {
                    iconTemplate.GetComponent<CGuiElement>().Enabled = false;
                    iconTemplate.GetComponent<CGuiElement>().RenderActive = false;
                }
            }
        }


        /// <summary>
        /// Convenience method to add a icon for the given resource. 
        /// </summary>
        /// <param name="_row">The resource</param>
        public CGuiResourceIcon AddResourceIcon (CResourceTable.CTableRow _row)
        {
            return AddResourceIcon (_row, null);
        }

        public CGuiResourceIcon AddResourceIcon (CResourceTable.CTableRow _row, Material _textMaterial)
        {
            string resource = CGuiHelper.GetResourceIconSpriteName (_row);
            int amount = _row.amount;
            // The collectable flag comes from the row's type, and the amount becomes the text.
            return AddResourceIcon(resource, amount.ToString(), _textMaterial, _row.type == CRTypes.EResourceType.COLLECTABLE);
        }

        /// <summary>
        /// Convenience method to add a icon for the given resource. 
        /// </summary>
        /// <param name="_data">The resource</param>
        public CGuiResourceIcon AddResourceIcon (CResourceItemData _data)
        {
            return AddResourceIcon (_data, null);
        }

        public CGuiResourceIcon AddResourceIcon (CResourceItemData _data, Material _textMaterial)
        {
            string resource = CGuiHelper.GetResourceIconSpriteName (_data);
            return AddResourceIcon(resource, _data.amount.ToString(), _textMaterial, _data.type == CRTypes.EResourceType.COLLECTABLE);
        }

        public CGuiResourceIcon AddResourceIcon (CRTypes.EHarborValue _harborValue, string _text)
        {
            string resource = CGuiHelper.GetResourceIconSpriteName (_harborValue);
            // Harbor values never get the collectable image.
            return AddResourceIcon(resource, _text, null, false);
        }
			
        /// <summary>
        /// Convenience method to add a icon for the given resource type and sub resource type. 
        /// </summary>
        public CGuiResourceIcon AddResourceIcon (CRTypes.EResourceType _type, int _subResourceType, string _text)
        {
            return AddResourceIcon (_type, _subResourceType, _text, null);
        }

        public CGuiResourceIcon AddResourceIcon (CRTypes.EResourceType _type, int _subResourceType, string _text, Material _textMaterial)
        {
            string resource = CGuiHelper.GetResourceIconSpriteName (_type, _subResourceType);
            return AddResourceIcon(resource, _text, _textMaterial, _type == CRTypes.EResourceType.COLLECTABLE);
        }
			
        public CGuiResourceIcon AddResourceIcon(string _spriteName, string _text)
        {
            return AddResourceIcon(_spriteName, _text, null, false);
        }

        public CGuiResourceIcon AddResourceIcon(string _spriteName, string _text, Material _textMaterial, bool _isCollectable)
        {
            CGuiResourceIcon resicon = GetOrCreateResourceIcon (_spriteName, _isCollectable);
            resicon.SetText (_text);
            if (_textMaterial != null && resicon.ResourceTextBox != null) {
                resicon.ResourceTextBox.renderer.material = _textMaterial;
            }
            return resicon;
        }

        public CGuiResourceIcon AddResourceIcon(CInventoryItemDescription desc)
        {
            // Inventory items always use the collectable image. Saturation 0 greys out items
            // missing from the inventory and 1 shows the rest in full color. The title
            // localization id is set instead of plain text.
            var resicon = GetOrCreateResourceIcon (desc.Spritename, true);
            if (!CInventoryManager.Instance.Inventory.HasItem (desc.Id)) {
                resicon.GetResourceImage ().Sprite.renderer.material.SetFloat ("Saturation", 0.0f);
            } else {
                resicon.GetResourceImage ().Sprite.renderer.material.SetFloat ("Saturation", 1.0f);
            }
            if (resicon.ResourceTextBox != null) {
                resicon.ResourceTextBox.LocaId = desc.TitleLocaId;
            }
            return resicon;
        }

        private CGuiResourceIcon GetOrCreateResourceIcon (string _spriteName, bool _isCollectable)
        {
            string resource = _spriteName;

            CGuiResourceIcon resourceIcon = null;

            // A child whose name matches the sprite name is reused as is and not counted in
            // m_resourceListIcons, so it does not shift later icons. A hidden clone from
            // m_addedIcons is placed and counted again like a new icon.
            GameObject icon = CUnityUtils.FindGameObject (this.gameObject, resource );
            bool reuseClone = icon != null && m_addedIcons.Contains (icon) && !m_resourceListIcons.Contains (icon.GetComponent<CGuiResourceIcon> ());
            // Named children that aren't clones, and clones already counted in this list, are
            // returned as they are, with no new position. Adding the same sprite name twice before
            // a clear therefore returns the first icon again, and the later text overwrites it.
            if (icon != null && !reuseClone)
            {
                resourceIcon = icon.GetComponent<CGuiResourceIcon>();
                CDralaviaDebug.Assert(resourceIcon != null, "The game object " + resource + " is missing a CGuiResourceIcon component.");
                resourceIcon.GetComponent<CGuiElement>().Enabled = true;
                resourceIcon.GetComponent<CGuiElement>().RenderActive = true;
                return resourceIcon;
            }

            // Init and the switch to the collectable image run only when a clone is made, so a
            // reused clone keeps the setup from its first use.
            GameObject m_iconSpriteInstance = reuseClone ? icon : (GameObject)UnityEngine.Object.Instantiate(m_iconTemplate.gameObject);
            if (!reuseClone)
                m_addedIcons.Add (m_iconSpriteInstance);
            CDralaviaDebug.Assert (m_iconSpriteInstance != null);

            m_iconSpriteInstance.GetComponent<CGuiElement>().Enabled = true;
            m_iconSpriteInstance.GetComponent<CGuiElement>().RenderActive = true;

            m_iconSpriteInstance.name = resource;
            resourceIcon = m_iconSpriteInstance.GetComponent<CGuiResourceIcon>();
            if (!reuseClone)
                resourceIcon.Init();
            if (_isCollectable && !reuseClone) {
                resourceIcon.SwitchResourceImageToCollectable ();
            }

            CGuiImage image = resourceIcon.GetResourceImage ();
            CDralaviaDebug.Assert (image != null, "CGuiResource must have a CGuiImage set!");

            int spriteId = image.Sprite.GetSpriteIdByName(_spriteName);
            image.Sprite.spriteId = spriteId;

            m_iconSpriteInstance.transform.parent = m_resourceListRoot.transform;
            // Slot position from the count before this icon. Example: with iconDistance (50, 0),
            // the third icon (count 2) sits at x 100.
            m_iconSpriteInstance.transform.localPosition = new Vector3(m_resourceListIcons.Count * iconDistance.x, m_resourceListIcons.Count * iconDistance.y, -1.0f);
            m_iconSpriteInstance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            if(m_resourceListIcons.Count > 0)
            {
                // Moves the root back by half the span up to this icon. Adding that third icon
                // gives width 100 and root x -50, so icons at 0, 50 and 100 end up at -50, 0 and
                // 50. A first icon leaves the root where it is.
                if(centerHorizontal)
                {
                    float width = m_resourceListIcons.Count * iconDistance.x;
                    Vector3 pos = m_resourceListRoot.transform.localPosition;
                    pos.x = -width / 2.0f;
                    m_resourceListRoot.transform.localPosition = pos;
                }

                if(centerVertical)
                {
                    float height = m_resourceListIcons.Count * iconDistance.y;
                    Vector3 pos = m_resourceListRoot.transform.localPosition;
                    pos.y = -height / 2.0f;
                    m_resourceListRoot.transform.localPosition = pos;
                }
            }

            m_resourceListIcons.Add(resourceIcon);
            return resourceIcon;
        }

        /// <summary>
        /// Removes all available resource icons.
        /// </summary>
        public void ClearResourceList ()
        {
            // Only clones in m_addedIcons are hidden. Named children that were enabled through
            // reuse stay as they are.
            m_resourceListIcons.Clear ();
            Vector3 rootPos = m_resourceListRoot.transform.localPosition;
            if (centerHorizontal)
                rootPos.x = m_rootStartPosition.x;
            if (centerVertical)
                rootPos.y = m_rootStartPosition.y;
            m_resourceListRoot.transform.localPosition = rootPos;
            foreach (var go in m_addedIcons) {
                var el = go.GetComponent<CGuiElement> ();
                el.RenderActive = false;
                el.Enabled = false;
            }
        }
    }
}
