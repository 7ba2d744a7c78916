/*
 * Subclasses CGuiFriendsElement with an empty body, inheriting all of its behaviour unchanged.
 */
using UnityEngine;
using MelveLio;

public class WrapperCGuiFriendsElement : CGuiFriendsElement
{
}
