using System;
using UnityEngine;
using HarborMaster;

/// <summary>
/// Holds the signed-in user as the user info request delivered it, and the user's avatar.
/// </summary>
public class CUserInfoManager : CDralaviaManagerBase
{
	private static CUserInfoManager s_Instance;

	private CUserInfo m_UserInfo = new CUserInfo();
	private CAsyncTextureHolder m_Avatar = new CAsyncTextureHolder();

	public static CUserInfoManager Instance
	{
		get { return s_Instance; }
	}

	/// <summary>
	/// True when the user plays without a portal account.
	/// </summary>
	public bool IsAnonymous
	{
		get { return m_UserInfo.IsAnonymous; }
	}

	public string userId
	{
		get { return m_UserInfo.UserId; }
	}

	public string portalId
	{
		get { return m_UserInfo.PortalId; }
	}

	public string userName
	{
		get { return m_UserInfo.Name; }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_Instance = null;
	}

	/// <summary>
	/// Takes over a new user; the avatar of a former user is dropped.
	/// </summary>
	public void DeSerialize(CSerializedUserInfo _serialData)
	{
		m_UserInfo.DeSerialize(_serialData);
		m_Avatar = new CAsyncTextureHolder();
		m_Avatar.PictureUrl = m_UserInfo.ImageUrl;
	}

	public void GetAvatarImageAsync(Action<Texture> _callback)
	{
		m_Avatar.GetPictureAsync(_callback);
	}
}
