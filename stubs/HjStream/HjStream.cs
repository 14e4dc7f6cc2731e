// Stand-in for the HjStream body-tracking SDK's skeleton types that the app's player code uses.
namespace HjStream
{
    public enum ImiSkeletonTrackingState
    {
        NotTracked = 0,
        Tracked = 2,
        // The SDK's long names; the player code tests these, ImiDecive writes the short ones.
        IMI_SKELETON_TRACKING_STATE_ORIGINAL_NONE = NotTracked,
        IMI_SKELETON_TRACKING_STATE_TRACKED = Tracked,
    }

    public enum ImiSkeletonPositionTrackingState
    {
        NotTracked = 0,
        Tracked = 2,
        IMI_SKELETON_POSITION_TRACKED = Tracked,
    }

    public struct ImiVector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }

    /// <summary>
    /// One person: the body position and 20 joints with their tracking states.
    /// </summary>
    public struct ImiSkeletonData
    {
        public int trackingID;
        public ImiSkeletonTrackingState trackingState;
        public ImiVector4 position;
        public ImiVector4[] skeletonPositions;
        public ImiSkeletonPositionTrackingState[] skeletonPositionTrackingState;
    }

    public class ImiSkeletonFrame
    {
        public ImiSkeletonData[] skeletonData;
    }
}
