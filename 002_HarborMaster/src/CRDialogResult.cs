/// <summary>
/// logik result ok with has an stored identifier
/// </summary>
public class CRDialogResult : CLogicResult {
  /// <summary>
  /// Holds the same params object that opened the dialog, so the receiver can read its identifier
  /// and userdata.
  /// </summary>
  public CRDialogIds m_DialogIds;
  public  bool  m_bOk;

  public CRDialogResult (CRDialogIds _DialogIds, bool _Ok){
    m_DialogIds = _DialogIds;
    m_bOk = _Ok;
  }
}
