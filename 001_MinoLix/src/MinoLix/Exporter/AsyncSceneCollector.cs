using UnityEngine;

namespace MinoLix.Exporter
{
    /// <summary>
    /// Yield instruction for coroutines: `yield return new AsyncSceneCollector(op)` waits until op
    /// has finished. A null op does not wait.
    /// </summary>
    public class AsyncSceneCollector : CustomYieldInstruction
    {
        private AsyncBase m_Operation;

        public AsyncSceneCollector(AsyncBase operation)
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
