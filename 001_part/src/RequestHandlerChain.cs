/*
 * Tries handlers in the order they were added, stopping at the first that accepts a request, and
 * throws when none does.
 */
using System.Collections.Generic;
using System.Linq;

public class RequestHandlerChain<T>
{
	private readonly List<Handler<T>> _handlers;
	
	public RequestHandlerChain(params Handler<T>[] handlers)
	{
		_handlers = new List<Handler<T>>(handlers);
	}

	public void AddHandlers(params Handler<T>[] handlers)
	{
		_handlers.AddRange(handlers);
	}
	
	public void AddHandler(Handler<T> handler)
	{
		_handlers.Add(handler);
	}

	public void Handle(T request)
	{
		// FirstOrDefault stops at the first handler returning true; null means none accepted,
		// which includes an empty list.
		if (_handlers.FirstOrDefault(handle => handle(request)) == null)
		{
			throw new UnhandheldRequestException("No handler accepted this request : " + request);
		}
	}
}

public class UnhandheldRequestException : System.Exception
{
	public UnhandheldRequestException(string message) : base(message){ }
}
