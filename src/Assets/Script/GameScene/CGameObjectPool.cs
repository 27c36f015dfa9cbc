using System.Collections.Generic;

// A pool of effects made in advance and used again and again: pop takes one (making one when the pool is empty), push gives it back.
public class CGameObjectPool<T>
{
	public delegate T Create();

	Stack<T> _pool;
	Create _create;

	public CGameObjectPool(int in_capacity, Create in_create)
	{
		_pool = new Stack<T>(in_capacity);
		_create = in_create;
		for (int i = 0; i < in_capacity; i++)
			_pool.Push(in_create());
	}

	public T pop()
	{
		return _pool.Count > 0 ? _pool.Pop() : _create();
	}

	public void push(T in_obj)
	{
		_pool.Push(in_obj);
	}
}
