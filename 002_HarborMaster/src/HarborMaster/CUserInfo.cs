/*
 * Holds one user's ids, name and avatar URL, copied field by field from a CSerializedUserInfo by
 * DeSerialize.
 */
namespace HarborMaster 
{
	public class CUserInfo 
	{

		private string		userId;
		private string		imageUrl;
		private string		portalId;
		private string		username;
		
		//--------------------------------------------------------------------------------
		// Properties
		
		public bool IsAnonymous
		{
			// A user counts as anonymous only while PortalId is null; an empty string is not
			// anonymous.
			get{ return portalId == null; }
		}
		
		
		public string UserId
		{
			get{ return userId; }
			set{ userId = value; }
		}
		
		public string PortalId
		{
			get{ return portalId; }
			set{ portalId = value; }
		}
		
		public string Name
		{
			get{ return username; }
			set{ username = value; }
		}
		
		public string ImageUrl
		{
			get{ return imageUrl; }
			set{ imageUrl = value; }
		}
		
		
		//--------------------------------------------------------------------------------
		// Methods
		
		public void DeSerialize(CSerializedUserInfo _serialData)
		{
			// All four fields are overwritten, with nulls if the source holds them, so previous
			// values do not survive.
			userId = _serialData.userId;
			portalId = _serialData.portalId;
			username = _serialData.username;
			imageUrl = _serialData.imageUrl;
		}
	}
}
