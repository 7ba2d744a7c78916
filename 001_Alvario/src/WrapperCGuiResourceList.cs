/*
 * Subclasses CGuiResourceList with an empty body, inheriting all of its behaviour unchanged.
 */
using MelveLio;

public class WrapperCGuiResourceList : CGuiResourceList
{
}
