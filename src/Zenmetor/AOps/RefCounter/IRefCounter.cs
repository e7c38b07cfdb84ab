/*
 * Covariant contract whose GetRef hands out a reference of type T.
 */
namespace Zenmetor.AOps.RefCounter
{
    public interface IRefCounter<out T>
    {
        T GetRef();
    }
}
