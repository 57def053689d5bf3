/*
 * Provides a WebRequest whose response arrives only when the test calls Answer. BeginGetResponse
 * keeps the callback and returns an unfinished task as its IAsyncResult. Answer completes that
 * task and invokes the callback. EndGetResponse then returns the fixed response, or throws a
 * cancelled WebException if Abort ran first.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>A web request that answers when the test says so and records an abort.</summary>
    public sealed class TestWebRequest : WebRequest
    {
        private AsyncCallback _callback;
        private readonly TaskCompletionSource<bool> _done = new TaskCompletionSource<bool>();
        public readonly WebResponse Response = new TestWebResponse();
        public bool Aborted { get; private set; }

        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            _callback = callback;
            return _done.Task;
        }

        public override WebResponse EndGetResponse(IAsyncResult asyncResult) => Aborted ? throw new WebException("aborted", WebExceptionStatus.RequestCanceled) : Response;

        public override void Abort() => Aborted = true;

        public void Answer()
        {
            _done.TrySetResult(true);
            _callback(_done.Task);
        }

        private sealed class TestWebResponse : WebResponse
        {
        }
    }
}
