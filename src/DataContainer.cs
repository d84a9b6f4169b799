/// <summary>
/// A box that carries a value out of a coroutine or an async callback: the caller keeps the
/// container and reads data once the work is done.
/// </summary>
public class DataContainer<T>
{
	public T data;
}
