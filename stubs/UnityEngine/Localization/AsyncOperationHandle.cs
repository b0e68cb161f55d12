// Stand-in for the Addressables' UnityEngine.ResourceManagement.AsyncOperations (AsyncOperationHandle, AsyncOperationStatus)
// (not the package's code). The handles given out here have already completed.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        public bool IsDone { get; private set; }
        public AsyncOperationStatus Status { get; private set; }
        public float PercentComplete { get; private set; }
        public Exception OperationException { get; private set; }
        public TObject Result { get; private set; }

        internal static AsyncOperationHandle<TObject> Completed(TObject result)
        {
            return new AsyncOperationHandle<TObject>
            {
                IsDone = true,
                Status = AsyncOperationStatus.Succeeded,
                PercentComplete = 1f,
                Result = result
            };
        }
    }
}
