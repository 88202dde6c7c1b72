using System;
using System.Collections.Generic;

namespace EvveVex
{
    /// <summary>
    /// Handlers called when a value changes. Remove takes the handler's owner, so an object
    /// drops all the handlers it added at once.
    /// </summary>
    public class ChangedList
    {
        private readonly List<Action> _handlers = new List<Action>();

        public void Add(Action handler)
        {
            if (handler != null)
                _handlers.Add(handler);
        }

        public void Remove(Action handler)
        {
            _handlers.Remove(handler);
        }

        public void Remove(object owner)
        {
            _handlers.RemoveAll(h => h.Target == owner);
        }

        public void Call()
        {
            foreach (Action handler in _handlers.ToArray())
                handler();
        }
    }
}
