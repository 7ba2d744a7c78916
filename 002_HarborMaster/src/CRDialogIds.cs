/// <summary>
/// Holds the settings for a dialog: loca ids for the title, description and OK button, plus
/// optional raw texts, description format arguments, user data, a result callback and two behaviour
/// flags. The two shorter constructors chain to the four-argument one. The shortest sets the title
/// and description ids to 0, and both shorter ones use OK_BUTTON_LOCA_ID for the OK caption. The
/// identifier is stored in the inherited m_Identifier, and CRDialogResult carries this same object
/// back together with the OK flag.
/// </summary>
public class CRDialogIds : CLogicParams {

  public int TitleLocaId {
    get { return m_titleLocaId; }
    set { m_titleLocaId = value; }
  }
  private int m_titleLocaId;

  public int DescriptionLocaId {
    get { return m_descriptionLocaId; }
    set { m_descriptionLocaId = value; }
  }
  private int m_descriptionLocaId;

  public int OkButtonID {
    get { return m_okButtonID; }
    set { m_okButtonID = value; }
  }
  private int m_okButtonID;


  /// <summary>
  /// Optional callback that takes a CRDialogResult; nothing in this class invokes it.
  /// </summary>
  public CDralaviaGenericDelegate<System.Action<CRDialogResult>> delegateDialogResult;
  public string TitleText;
  public string DescriptionText;
  /// <summary>
  /// Defaults to an empty array, so the description can be formatted without arguments.
  /// </summary>
  public object[] DescriptionLocaParams = new object[0];
  public object userdata;
  /// <summary>
  /// Both flags default to true, and a caller must clear them explicitly.
  /// </summary>
  public bool bAllowExit = true;
  public bool bCloseOnOk = true;
  /// <summary>Loca id of the plain "OK" caption, used when a caller names no button text.</summary>
  public const int OK_BUTTON_LOCA_ID = 10061;
  public CRDialogIds(string _Identifier) : this(_Identifier, 0, 0, OK_BUTTON_LOCA_ID) {}
  public CRDialogIds(string _Identifier, int titleID, int descriptionID) : this(_Identifier, titleID, descriptionID, OK_BUTTON_LOCA_ID) {}
  /// <summary>
  /// All ids go through the property setters, so every constructor path sets the same fields.
  /// </summary>
  public CRDialogIds(string _Identifier, int titleID, int descriptionID, int okButtonID){
    m_Identifier = _Identifier;
    TitleLocaId = titleID;
    DescriptionLocaId = descriptionID;
    OkButtonID = okButtonID;

  }

}
