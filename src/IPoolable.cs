/// <summary>
/// 缓存池接口
/// </summary>
public interface IPoolable
{
    /// <summary>
    /// Arguments are untyped, so implementers and callers must agree on their order and types.
    /// </summary>
    void OnNew(params object[] args);
    void OnStore();
}
