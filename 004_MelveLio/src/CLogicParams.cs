/// <summary>
/// Carries construction data to a logic through the command queue; CLogicManager hands it to the
/// logic's OnParams after the logic joins the chain. It holds only an identifier string, which the
/// constructor can set.
/// </summary>
public class CLogicParams
{
    #region Nested classes enums delegates

    #endregion

    #region Private constants

    #endregion

    #region Private members

    #endregion

    #region Public members

    public string m_Identifier;

    #endregion

    #region Constructor / Destructor

    public CLogicParams()
    {
    }

    public CLogicParams(string _Identifier)
    {
        m_Identifier = _Identifier;
    }
    #endregion

    #region Properties

    #endregion

    #region Public methods

    #endregion

    #region Private methods / Unity callbacks

    #endregion

    #region Public Methods

    #endregion
}
