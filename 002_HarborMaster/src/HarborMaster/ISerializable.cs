/*
 * Contract for JSON round-tripping with a unique id, a destroyed flag, diffs against another
 * instance, and cloning.
 */
using System;

using SimpleJSON;

using Dralavia;


namespace HarborMaster
{
    public interface ISerializable
    {
        Int32 uniqueId { get; }
        Boolean destroyed { get; }

        void FromJSON(JSONNode _node, Boolean _bComplete);
        JSONNode ToJSON();
        JSONNode ToJSONDiff(ISerializable _other);

        ISerializable Clone();
    }
}
