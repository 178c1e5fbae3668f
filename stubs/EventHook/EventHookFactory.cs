// Stands in for EventHookFactory of the EventHook library (global Windows hooks; not served by any
// registry): hands out mouse watchers and stops them all when disposed.
using System;
using System.Collections.Generic;

namespace EventHook
{
    public class EventHookFactory : IDisposable
    {
        private readonly List<MouseWatcher> _watchers = new List<MouseWatcher>();

        public MouseWatcher GetMouseWatcher()
        {
            var watcher = new MouseWatcher();
            _watchers.Add(watcher);
            return watcher;
        }

        public void Dispose()
        {
            foreach (var watcher in _watchers)
            {
                watcher.Stop();
            }
            _watchers.Clear();
        }
    }
}
