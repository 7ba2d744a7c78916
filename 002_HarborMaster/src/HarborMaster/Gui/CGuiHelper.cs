using UnityEngine;

namespace HarborMaster.Gui {
    //-----------------------------------------------------------------------------------------------
    public static class CGuiHelper {
		
		/// <summary>
		/// Each material is loaded on its first read and then cached. If Resources.Load finds
		/// nothing, or the asset is not a Material, the field stays null and every later read tries
		/// the load again.
		/// </summary>
		private static Material _redTextMaterial = null;
		private static Material _greenTextMaterial = null;
        private static Material _greenOutlineTextMaterial = null;
		
		//-----------------------------------------------------------------------------------------------
		public static Material RedTextMaterial {
			get {
				if ( _redTextMaterial == null )
					return _redTextMaterial = Resources.Load("Font/Tungamaterial_red", typeof(Material)) as Material;
				return _redTextMaterial;
			}
		}
		
		//-----------------------------------------------------------------------------------------------
		public static Material GreenTextMaterial {
			get {
				if ( _greenTextMaterial == null )
					return _greenTextMaterial = Resources.Load("Font/Tungamaterial_green", typeof(Material)) as Material;
				return _greenTextMaterial;
			}
		}

        public static Material GreenOutlineTextMaterial {
            get {
                if ( _greenOutlineTextMaterial == null )
                    return _greenOutlineTextMaterial = Resources.Load("Font/Tunga_OutlineMat_green", typeof(Material)) as Material;

                return _greenOutlineTextMaterial;
            }
        }

		//-----------------------------------------------------------------------------------------------
		public static void SetSaturation( GameObject _GameObject, float _Saturation ) {
			// GetComponentsInChildren includes this object's own renderer. By default it skips
			// inactive children, so they keep their old saturation.
			foreach (Renderer r in _GameObject.GetComponentsInChildren<Renderer>()) {
				if ( r != null ) {
					// Renderer.material gives each renderer its own material instance, so shared
					// materials on other objects are not touched.
					r.material.SetFloat( "_Saturation", _Saturation );
				}
			}
		}

        //-----------------------------------------------------------------------------------------------
        /* ATTENTION: If values other than 1024 are being returned or you get a shaky
         * GUI with unwanted x-disaligned GUI elements, then there may be some conflict
         * with an unwanted additional Unity SafeArea script attached to the main camera!
         */
        public static Vector2 WorldToGuiPosition( Vector3 _worldPos ) {
            // Maps viewport 0..1 onto a 1024x768 reference size, then subtracts half so the origin
            // sits at screen centre. With both factors 1, viewport (0.5, 0.5) gives (0, 0) and (1,
            // 1) gives (512, 384). Depth is dropped, so nothing here marks points behind the
            // camera.
            Vector2 result = Camera.main.WorldToViewportPoint( _worldPos );
            result.x *= 1024f * CGuiManager.Instance.BaseCorrectionFactor.x * CGuiManager.Instance.TargetGuiScalingFactor.x;
            result.y *= 768f * CGuiManager.Instance.BaseCorrectionFactor.y * CGuiManager.Instance.TargetGuiScalingFactor.x; // <- deliberately using the x(!) scalefactor here, to decouple the aspectratio
            result.x -= 1024f * CGuiManager.Instance.BaseCorrectionFactor.x * CGuiManager.Instance.TargetGuiScalingFactor.x / 2f;
            result.y -= 768f * CGuiManager.Instance.BaseCorrectionFactor.y * CGuiManager.Instance.TargetGuiScalingFactor.x / 2f;
			return result;
		}

        //-----------------------------------------------------------------------------------------------
        public static Vector2 GridToGuiPosition( SGridPos _gridPos ) {
            // Same scaling and centring as WorldToGuiPosition, starting from a tile's viewport
            // position; keep both methods in step.
            Vector2 result = CTerrain.TileMap.GetViewportPositionOfTile( Camera.main, _gridPos.x, _gridPos.y );
            result.x *= 1024f * CGuiManager.Instance.BaseCorrectionFactor.x * CGuiManager.Instance.TargetGuiScalingFactor.x;
            result.y *= 768f * CGuiManager.Instance.BaseCorrectionFactor.y * CGuiManager.Instance.TargetGuiScalingFactor.x; // <- deliberately using the x(!) scalefactor here, to decouple the aspectratio
            result.x -= 1024f * CGuiManager.Instance.BaseCorrectionFactor.x * CGuiManager.Instance.TargetGuiScalingFactor.x / 2f;
            result.y -= 768f * CGuiManager.Instance.BaseCorrectionFactor.y * CGuiManager.Instance.TargetGuiScalingFactor.x / 2f;
            return result;
        }

        //-----------------------------------------------------------------------------------------------
        public static string GetResourceIconSpriteName( CResourceTable.CTableRow _row ) {
            return GetResourceIconSpriteName( _row.type, _row.subResourceType );
        }

        //-----------------------------------------------------------------------------------------------
        public static string GetResourceIconSpriteName( CResourceItemData _data ) {
            return GetResourceIconSpriteName( _data.type, _data.subResourceType );
        }

        //-----------------------------------------------------------------------------------------------
        public static string GetResourceIconSpriteName( CRTypes.EResourceType _type, int _subResourceType ) {
            // for (worldmap-)icons of type COLLECTABLE we have to look into the inventory for the correct
            // icon, because collectables are mapped to different icons then!
            if ( _type == CRTypes.EResourceType.COLLECTABLE ) {
                // Collectables take their sprite from the inventory description of the sub-type,
                // so -1 (no sub-type) is asserted against.
                CDralaviaDebug.Assert( _subResourceType != -1, "For icons of type COLLECTABLE a _subResourceType must be given!" );
                return CInventoryManager.Instance.GetDescription( _subResourceType ).Spritename;
            }
            
            // The name is built from the enum member name, so a member X looks up "icon_X".
            // Renaming a member changes which sprite is requested.
            return "icon_" + _type;
        }

        //-----------------------------------------------------------------------------------------------
        /// <summary>
        /// Returns the resource icon name for a harbor value. It expects the harbor string prefix "icon_" to be
        /// concatenated with the harbor enum value.
        /// </summary>
        public static string GetResourceIconSpriteName( CRTypes.EHarborValue _harborValue ) {
            // Renaming an EHarborValue member changes the sprite name looked up.
            return "icon_" + _harborValue;
        }



    }
}
