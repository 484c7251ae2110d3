/*
 * Internal record of a serializable object and the frame it was added on.
 */
namespace VeldeTra.ProjectHolo.Network
{
    internal struct FSerializableData
    {
        public ISerializable Serializable;
        public int FrameAdded;
    }
}
