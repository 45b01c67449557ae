// Stand-in for the RSG promise library (RSG.Promise): a promise without a value, settled once by its
// resolver, with Then and Catch. Handlers added after settling run at once.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public class Promise : IPromise
    {
        private enum State { Pending, Resolved, Rejected }

        private State state = State.Pending;
        private Exception rejection;
        private readonly List<Action> resolveHandlers = new List<Action>();
        private readonly List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();

        public Promise()
        {
        }

        /// <summary>The resolver runs at once; an exception it throws rejects the promise.</summary>
        public Promise(Action<Action, Action<Exception>> resolver)
        {
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception e)
            {
                Reject(e);
            }
        }

        public void Resolve()
        {
            if (state != State.Pending)
            {
                throw new InvalidOperationException("Attempt to resolve a promise that is already in state: " + state);
            }
            state = State.Resolved;
            foreach (Action handler in resolveHandlers)
            {
                handler();
            }
            resolveHandlers.Clear();
            rejectHandlers.Clear();
        }

        public void Reject(Exception ex)
        {
            if (state != State.Pending)
            {
                throw new InvalidOperationException("Attempt to reject a promise that is already in state: " + state);
            }
            state = State.Rejected;
            rejection = ex;
            foreach (Action<Exception> handler in rejectHandlers)
            {
                handler(ex);
            }
            resolveHandlers.Clear();
            rejectHandlers.Clear();
        }

        private void AddHandlers(Action onResolved, Action<Exception> onRejected)
        {
            if (state == State.Resolved)
            {
                onResolved();
            }
            else if (state == State.Rejected)
            {
                onRejected(rejection);
            }
            else
            {
                resolveHandlers.Add(onResolved);
                rejectHandlers.Add(onRejected);
            }
        }

        /// <summary>
        /// The returned promise resolves after onResolved has run; a rejection passes through to it.
        /// </summary>
        public IPromise Then(Action onResolved)
        {
            Promise result = new Promise();
            AddHandlers(
                () => { try { onResolved(); } catch (Exception e) { result.Reject(e); return; } result.Resolve(); },
                result.Reject);
            return result;
        }

        /// <summary>
        /// The returned promise resolves after onRejected has handled a rejection, or when this one resolves.
        /// </summary>
        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise result = new Promise();
            AddHandlers(
                result.Resolve,
                ex => { try { onRejected(ex); } catch (Exception e) { result.Reject(e); return; } result.Resolve(); });
            return result;
        }
    }
}
