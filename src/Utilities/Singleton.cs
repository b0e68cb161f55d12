namespace JALNERO.Utilities
{
    /// <summary>
    /// Older name of JALNERO.Service&lt;T&gt;: a class deriving from it is held by Service&lt;T&gt;,
    /// so Service&lt;T&gt;.GetInstance() answers its one instance.
    /// </summary>
    public abstract class Singleton<T> : JALNERO.Service<T>
        where T : class, new()
    {
    }
}
