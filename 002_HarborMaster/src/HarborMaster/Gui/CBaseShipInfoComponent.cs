/*
 * Base for ship info menu parts. Awake hides the element until Init stores the menu and runs
 * OnInit while it is still disabled. ship and desc read through that menu, so they need Init
 * first.
 */
namespace HarborMaster.Gui
{
  public abstract class CBaseShipInfoComponent : CGuiElement
  {
    protected CShipInfoMenu m_shipInfoMenu;

    protected abstract void OnInit();

    public void Awake()
    {
      Enabled = false;
      RenderActive = false;
    }

    public CEntityShip ship { get { return m_shipInfoMenu.ship; } }
    public CEntityDescriptionShip desc { get { return m_shipInfoMenu.desc; } }

    public CBaseShipInfoComponent Init(CShipInfoMenu _menu)
    {
      m_shipInfoMenu = _menu;
      RenderActive = false;
      Enabled = false;
      OnInit();
      RenderActive = true;
      Enabled = true;
      return this;
    }
  }
}
