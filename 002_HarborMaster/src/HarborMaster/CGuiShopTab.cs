/*
 * Unity-serialized links for one shop tab: its list, root element, category name and button, and
 * title text id.
 */
using UnityEngine;


namespace HarborMaster
{
    public class CGuiShopTab : MonoBehaviour
    {
        public CGuiList ShopList = null;
        public CGuiElement RootElement = null;
        public string CategoryName = null;
        public CGuiButton CategoryButton = null;
        public int TitleLocaId = 0;
    }
}
