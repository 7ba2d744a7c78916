/*
 * Declares a hook for converting a non-primitive object, returning a bool alongside the converted
 * output.
 */
namespace Prime31
{
    public interface IJsonSerializerStrategy
    {
        bool serializeNonPrimitiveObject( object input, out object output );
    }
}
