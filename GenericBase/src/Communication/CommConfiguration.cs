using System.Xml.Serialization;

namespace GenericBase.Communication
{
    public class CommConfiguration
    {
        // maximum nr of pending jobs (accepted blocks) is 10.
        uint _nMaxPendingJobs = 1;
        /// <summary>
        /// Values are clamped to the range 1 to 10. For example, 0 becomes 1, 25 becomes 10 and 4
        /// stays 4.
        /// </summary>
        public uint MaxPendingJobs { get { return _nMaxPendingJobs; } set { _nMaxPendingJobs = (uint)((value < 1) ? 1 : (value > 10) ? 10 : value); } }

        public bool DirectConnect { get; set; }
        public bool PerformTransactionsOnDisconnect { get; set; } = false; // indicates if DTM sends transactions on StartDisconnect (IPerformTransactionsOnStartDisconnect or CIP PerformTransactionsOnDisconnect mechanism). Default false.
    }
}
