/*
 * Pairs an SDK observer with its handle; Release clears the observer and sets the handle to -1.
 */
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class SDKObserveData
    {
        public SDKObserveData(ISDKObserver pObserver, int hObserve)
        {
            Observer = pObserver;
            ObserverHandle = hObserve;
        }

        public ISDKObserver Observer { get; private set; }

        public int ObserverHandle { get; private set; }

        public void Release()
        {
            Observer = null;
            ObserverHandle = -1;
        }
    }
}
