// Stand-in for the NatCorder recording library's work dispatcher interface.
using System;

namespace NatCorder.Internal
{
    public interface IDispatcher : IDisposable
    {
        void Dispatch(Action workload);
    }
}
