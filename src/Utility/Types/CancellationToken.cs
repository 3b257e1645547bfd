namespace Utility.Types
{
    /// <summary>
    /// Tells a script to run no more of its queued actions
    /// </summary>
    public class CancellationToken
    {
        public bool IsCancellationRequested { get; private set; }

        public void Cancel()
        {
            IsCancellationRequested = true;
        }
    }
}
