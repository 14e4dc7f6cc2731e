// Stand-in for the NatCorder recording library's clock interface.
namespace NatCorder.Clocks
{
    public interface IClock
    {
        /// <summary>Current media time in nanoseconds.</summary>
        long Timestamp { get; }
    }
}
