// Stand-in for the maker's request center (outside code, not available): a small working
// replacement, called members only. Parts of the program register handlers; a request sent to the
// manager goes to them in the order they registered.
using System;
using System.Collections.Generic;

namespace RequestCenter
{
    /// <summary>A request: a command name and an optional argument.</summary>
    public interface IRequest
    {
        string Command { get; }

        object Argument { get; }
    }

    /// <summary>Takes requests; returns true when it handled one and no later handler should see it.</summary>
    public interface IRequestHandler
    {
        bool HandleRequest(IRequest request);
    }

    public class Request : IRequest
    {
        public Request(string command, object argument = null)
        {
            Command = command ?? throw new ArgumentNullException(nameof(command));
            Argument = argument;
        }

        public string Command { get; }

        public object Argument { get; }
    }

    /// <summary>The process-wide request manager, <see cref="Manager"/>.</summary>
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

        /// <summary>
        /// Gives the request to the handlers in registration order until one returns true; returns
        /// whether one did.
        /// </summary>
        public bool SendRequest(IRequest request)
        {
            IRequestHandler[] handlers;
            lock (_lock)
            {
                handlers = _handlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                if (handler.HandleRequest(request))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
