/// <summary>
/// Implementers tear themselves down in Destroy, which returns nothing.
/// </summary>
public interface ISingleton
{
    // used to destroy itself.
    void Destroy();
}
