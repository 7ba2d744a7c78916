/*
 * Subclasses CGuiVisitInfoFriendsList with an empty body, inheriting all of its behaviour
 * unchanged.
 */
using MelveLio;

public class WrapperCGuiVisitInfoFriendsList : CGuiVisitInfoFriendsList
{
}
