/*
 * Logic parameters that also carry the sign-in data passed to the constructor.
 */
using UnityEngine;

using HarborMaster;

public class CGameLogicParams : CLogicParams
{
	public CSignInData signInData = null;

	//------------------------------------------
	//				CONSTRUCTORS

	public CGameLogicParams(CSignInData _signInData)
		: base()
	{
		signInData = _signInData;
	}
}
