using UnityEngine;

/**
 * Data container that holds all neccessary information of a message
 * to display on screen using CMessageHUD and Co.
 */
public class CMessageHUDObject
{
	/// <summary>
	/// Defaults make a plain message that waits in the queue while another is showing.
	/// </summary>
	public MessageHUDType 		Type 		= MessageHUDType.MESSAGE;
	public MessageHUDBehaviour	Behaviour 	= MessageHUDBehaviour.QUEUED;
	
	public string			Headline;
	public string 			Message;
	public string 			AudioName;
	
	public CMessageHUDObject ()
	{
	}
	
	public CMessageHUDObject(MessageHUDType _type, MessageHUDBehaviour _behaviour)
	{
		Type = _type;
		Behaviour = _behaviour;
	}	

}
