/*
 * Describes another player as a friend entry: id, name, picture, XP, friendship state and help
 * actions. The picture is loaded through the inherited texture holder. Level is derived from XP on
 * demand, and changing help actions notifies delegateHelpActionsChanged.
 */
using System;
using UnityEngine;

namespace HarborMaster
{
	public class Friend : CAsyncTextureHolder
	{
		//================================================================================
		// Types
		
		public enum EState
		{
			/// <summary>
			/// NONE is -1, so the following states count up from 0; StateFromInt relies on these
			/// values when casting integers.
			/// </summary>
			NONE = -1,
			UNFRIENDED,
			FRIEND,
			SENT_REQUEST,
			RECEIVED_REQUEST,
			SENT_REJECTION,
			RECEIVED_REJECTION,
			
			// client internal
			SUGGEST_INVITE,
			SUGGEST_ADD,
			
		};
		
		//================================================================================
		// Members
		
		public CDralaviaGenericDelegate<System.Action<int> >	delegateHelpActionsChanged;
		
		EState	mState;
		
		string	mPlayerId;
		string	mName;
		int 	mXP;
		int 	mLevel = -1;
		int 	mHelpActions;
		
		//--------------------------------------------------------------------------------
		// GUI info
		
		public bool isRemovable = true;
		
		//================================================================================
		// Constructor/Destructor
		
		public Friend()
		{
		}
		
		//--------------------------------------------------------------------------------
		// Properties
		
		
		public string Id
		{
			get{ return mPlayerId; }			
			set{ mPlayerId = value; }
		}

		public string Name
		{
			get{ return mName; }			
			set{ mName = value; }
		}

		public string PictureUrl
		{
			get{ return m_PictureUrl; }
			set{ m_PictureUrl = value; }
		}

		public int XP
		{
			get{ return mXP; }
			set{ mXP = value; }
		}

		public int Level
		{
			get 
			{
				// Computed from the XP table on first read and then cached; changing XP afterwards
				// does not refresh it.
				if(mLevel == -1)
				{
					var levelTable = CRStaticDataManager.Instance.GetXPLevelTable();
					mLevel = levelTable.GetLevelByXP(mXP);
				}
				return mLevel;
			}
		}

		
		public int HelpActions
		{
			get{ return mHelpActions; }
			set
			{
				mHelpActions = value;
				// This class never creates the delegate field, so it is null until assigned
				// elsewhere; the event fires only when the delegate exists and is Valid.
				if(delegateHelpActionsChanged != null)
				{
					if(delegateHelpActionsChanged.Valid)
					{
						delegateHelpActionsChanged.Invoke(mHelpActions);
					}
				}
			}
		}

		public int HelpActionsLeft
		{
			get
			{
				int max = CRStaticDataManager.Instance.GetMaxForeignHarborHelpActions();
				// Example: with a maximum of 5, two actions done leave 3, while seven done give
				// -2, which is clamped to 0.
				int left = Mathf.Clamp(max - mHelpActions, 0, max);
				return left;
			}
		}


		public EState State
		{	
			get{ return mState; }
			set{ mState = value; }
		}
		
		//--------------------------------------------------------------------------------
		// API
		
		public void StateFromInt(int _State)
		{
			// No range check is made: any integer is cast, even one with no named state.
			mState = (EState)_State;
		}
		
		public void GetAvatarImageAsync(Action<Texture> _callback)
		{
			GetPictureAsync(_callback);
		}
		
		//--------------------------------------------------------------------------------
		// Debug
		
		override public string ToString()
		{
			string res = "Friend Id:'{0}' Name:'{1}' State:'{2}' Img:'{3}'";
			res = string.Format(res, Id, Name, State, PictureUrl);
			return res;
		}
	}
}
