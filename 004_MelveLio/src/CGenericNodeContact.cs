/// <summary>
/// Typed node contact whose type is T; GetValueAsObject always returns null.
/// </summary>
public class CGenericNodeContact<T> : CTypedNodeContact
{
    public CGenericNodeContact() : base()
    {
        myType = typeof(T);
    }
    public override object GetValueAsObject()
    {
        return null;
    }
}
