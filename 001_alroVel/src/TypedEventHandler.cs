/*
 * A delegate for events typed by both sender and arguments.
 */
namespace alroVel
{
    public delegate void TypedEventHandler<TSender, TArgs>(TSender sender, TArgs args);
}
