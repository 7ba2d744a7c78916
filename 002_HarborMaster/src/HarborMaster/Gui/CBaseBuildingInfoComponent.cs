/*
 * Base for building info menu parts. Awake keeps the element hidden and disabled until Init stores
 * the menu and runs the subclass OnInit. building and desc read through that menu, so they need
 * Init first.
 */
namespace HarborMaster.Gui
{
  public abstract class CBaseBuildingInfoComponent : CGuiElement
  {
    protected CBuildingInfoMenu2 m_buildingInfoMenu;

    protected abstract void OnInit();

    public void Awake()
    {
      Enabled = false;
      RenderActive = false;
    }

    public CEntityBuilding building { get { return m_buildingInfoMenu.building; } }
    public CEntityDescriptionStationary desc { get { return m_buildingInfoMenu.desc; } }

    public CBaseBuildingInfoComponent Init(CBuildingInfoMenu2 _menu)
    {
      m_buildingInfoMenu = _menu;
      RenderActive = false;
      Enabled = false;
      OnInit();
      RenderActive = true;
      Enabled = true;
      return this;
    }
  }
}
