namespace JALNERO.Service
{
    /// <summary>
    /// Older entry point to the per-type services; answers the same instance as
    /// JALNERO.Service&lt;T&gt;.GetInstance().
    /// </summary>
    public static class ServiceLocator
    {
        public static T GetInstance<T>()
            where T : class, new()
        {
            return JALNERO.Service<T>.GetInstance();
        }
    }
}
