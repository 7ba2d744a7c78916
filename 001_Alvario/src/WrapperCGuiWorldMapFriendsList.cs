/*
 * Subclasses CGuiWorldMapFriendsList with an empty body, inheriting all of its behaviour
 * unchanged.
 */
using MelveLio;

public class WrapperCGuiWorldMapFriendsList : CGuiWorldMapFriendsList
{
}
