// Stand-in for the maker's request center (outside code, not available): a small working
// replacement, called members only. Parts of the program register handlers for the requests that
// other parts of the host program send; the sending side is the host's and not part of this module.
using System;
using System.Collections.Generic;

namespace RequestCenter
{
    /// <summary>A request: a command name.</summary>
    public interface IRequest
    {
        string Command { get; }
    }

    /// <summary>Takes requests; returns true when it handled one and no later handler should see it.</summary>
    public interface IRequestHandler
    {
        bool HandleRequest(IRequest request);
    }

    /// <summary>The process-wide request manager, <see cref="Manager"/>; it keeps the handlers in registration order.</summary>
    public class RequestCenter
    {
        private readonly object _lock = new object();
        private readonly List<IRequestHandler> _handlers = new List<IRequestHandler>();

        public static RequestCenter Manager { get; } = new RequestCenter();

        public void RegisterHandler(IRequestHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            lock (_lock)
            {
                if (!_handlers.Contains(handler))
                {
                    _handlers.Add(handler);
                }
            }
        }
    }
}
