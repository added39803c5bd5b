using UnityEngine;

namespace MinoLix.Net
{
    /// <summary>
    /// Yield instruction for coroutines: `yield return new AsyncNetOp(op)` waits until the network
    /// job has finished. A null job does not wait.
    /// </summary>
    public class AsyncNetOp : CustomYieldInstruction
    {
        private NetOperationBase m_Operation;

        public AsyncNetOp(NetOperationBase operation)
        {
            m_Operation = operation;
        }

        public override bool keepWaiting
        {
            get
            {
                return m_Operation != null && !m_Operation.IsFinished();
            }
        }
    }
}
