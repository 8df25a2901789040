/*
 * Generic callback that takes one value of type T and returns nothing.
 */
namespace alroVel
{
    public delegate void GenericValueAction<T>(T value);
}
