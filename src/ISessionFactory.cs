/// <summary>
/// Creates a session object from one parameter; the result type comes first.
/// </summary>
public interface ISessionFactory<TResult, TParam>
{
    TResult Create(TParam param);
}
