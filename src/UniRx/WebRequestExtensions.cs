/*
 * Turns WebRequest's Begin/End asynchronous call pairs into observables. The request starts when
 * the observable is subscribed, and it is aborted if the subscription is disposed before End runs.
 * Both public extensions pass their own Begin/End pair and the request to one private helper. In
 * that helper, the End callback and the dispose action share one counter that decides whether an
 * abort happens.
 */
using System;
using System.Net;
using System.Threading;

namespace UniRx
{
    public static class WebRequestExtensions
    {
        private static IObservable<TResult> AbortableDeferredAsyncRequest<TResult>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end, WebRequest request)
        {
            var abortableRequest = Observable.Create<TResult>(observer =>
            {
                // The counter starts at -1, so whichever step increments it first sees 0. If End
                // runs first, a later dispose sees 1 and does not abort. If dispose comes first,
                // it sees 0 and aborts.
                int isCompleted = -1;

                // The Begin call is made inside Create, so every subscription makes its own Begin
                // call on the same request.
                var subscription = Observable.FromAsyncPattern(
                        begin, ar =>
                        {
                            try
                            {
                                Interlocked.Increment(ref isCompleted);
                                return end(ar);
                            }
                            catch (WebException webEx)
                            {
                                // After an abort, End throws with RequestCanceled, and that case
                                // returns default(TResult). Any other web error is rethrown.
                                if (webEx.Status == WebExceptionStatus.RequestCanceled)
                                    return default(TResult);
                                else
                                    throw;
                            }
                        }
                    )()
                    .Subscribe(observer);
                             
                return Disposable.Create(() =>
                {
                    if (Interlocked.Increment(ref isCompleted) == 0)
                    {
                        // The subscription is disposed first, and then the request is aborted.
                        subscription.Dispose();
                        request.Abort();
                    }
                });
            });
            return abortableRequest;
        }

        /// <summary>
        /// WebRequest's GetResponseAsObservable.
        /// When disposed and WebRequest is in progress, cancel the WebRequest.
        /// </summary>
        public static IObservable<WebResponse> GetResponseAsObservable(this WebRequest request)
        {
            return AbortableDeferredAsyncRequest(request.BeginGetResponse, request.EndGetResponse, request);
        }

        /// <summary>
        /// WebRequest's GetRequestStreamAsObservable.
        /// When disposed and WebRequest is in progress, cancel the WebRequest.
        /// </summary>
        public static IObservable<System.IO.Stream> GetRequestStreamAsObservable(this WebRequest request)
        {
            return AbortableDeferredAsyncRequest(request.BeginGetRequestStream, request.EndGetRequestStream, request);
        }
    }
}
