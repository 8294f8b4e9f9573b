/*
 * Records calls made on any interface through one remoting proxy: As casts the transparent proxy
 * to the interface wanted, Invoke queues each call's name and arguments, and Next or HasMore take
 * them off in arrival order, waiting for calls made on other threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// Test helper: an object that can be cast to any callback interface (IRestAPICallBacks, INemoServiceObserver,
    /// ...) and records each call with its arguments.
    /// </summary>
    public class RecordingCallbacks : RealProxy, IRemotingTypeInfo
    {
        private readonly BlockingCollection<KeyValuePair<string, object[]>> mCalls = new BlockingCollection<KeyValuePair<string, object[]>>();

        /// <summary>
        /// The base type only seeds the proxy; CanCastTo is what lets it pass as any interface.
        /// </summary>
        public RecordingCallbacks() : base(typeof(IDisposable))
        {
        }

        public T As<T>()
        {
            return (T)GetTransparentProxy();
        }

        /// <summary>The arguments of the next call, which must be the named one.</summary>
        public object[] Next(string name)
        {
            KeyValuePair<string, object[]> call;
            // The call is taken off the queue before its name is compared, so a test must read
            // callbacks in the order they came.
            Assert.True(mCalls.TryTake(out call, 10000), "no callback, expected " + name);
            Assert.Equal(name, call.Key);
            return call.Value;
        }

        public bool HasMore(int waitMs)
        {
            KeyValuePair<string, object[]> call;
            return mCalls.TryTake(out call, waitMs);
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            mCalls.Add(new KeyValuePair<string, object[]>(call.MethodName, call.Args));
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            // Value-type results get their zero-valued default so the caller can unbox them; void
            // and reference results get null.
            object result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsInterface;
        }
    }
}
