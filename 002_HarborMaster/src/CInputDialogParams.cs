using UnityEngine;

/// <summary>
/// Input dialog parameters
/// get the result by registering in the delegate CInputDialog::delegateDialogResult the CInputDialogParams::identifier
/// give us the result if the dialog is closed
/// </summary>
public class CInputDialogParams : CLogicParams
{
    /// <summary>
    /// if not specified its -1 so no loca will be displayed
    /// </summary>
    public int titleLocaId = -1;
    /// <summary>
    /// paramaters to be filled into your given loca id out of titleLocaId
    /// </summary>
    public object[] TitleLocaParams = new object[0];

    /// <summary>
    /// if not specified its -1 so no loca will be displayed
    /// </summary>
    public int belowInfoLocaId = -1;
    /// <summary>
    /// paramaters to be filled into your given loca id out of belowInfoLocaId
    /// </summary>
    public object[] HeadLocaParams = new object[0];
        
    /// <summary>
    /// if not specified its -1 so no loca will be displayed
    /// </summary>
    public int aboveInfoLocaId = -1;
    /// <summary>
    /// paramaters to be filled into your given loca id out of aboveInfoLocaId
    /// </summary>
    public object[] DescriptionLocaParams = new object[0];

    /// <summary>
    /// The identifier to differnentiate between the result struct and your identifier send
    /// to the delegate system
    /// </summary>
    public string identifier;

    /// <summary>
    /// if not specified its -1 so no loca will be displayed
    /// </summary>
    public int buttonLocaId = -1;

    /// <summary>
    /// True of false: displays a cursor in the chatbox (can cause some problems if standardInput is too high
    /// because chatsize does not scale automatically yet
    /// </summary>
    public bool EnableCursor = false;

    /// <summary>
    /// The string you want to display in the chat by default
    /// "Cause player name is choosen this parameter" was added
    /// </summary>
    public string standardInput = string.Empty;

    /// <summary>
    /// Prepared for differnt chat types
    /// The maximum number of characters allowed in the inputfield
    /// </summary>
    public int maxChars = -1;

    /// <summary>
    /// Default constructor
    /// </summary>
    public CInputDialogParams()
    {
    }
}
