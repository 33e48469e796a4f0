using System.Windows.Threading;
using System;

namespace TalviTra
{
    /// <summary>
    /// Helpers that run delegates on the thread that owns a DispatcherObject.
    /// </summary>
    public static class Extensions
    {
        #region 在UI线程上运行
        /// <summary>
        /// invokes func on the Dispatcher if called from a non UI thread
        /// </summary>
        /// <typeparam name="T">the type of the return value</typeparam>
        /// <param name="dispatcherObject">the calling DispatcherObject,normally "this"</param>
        /// <param name="func">the function that has to be invoked on the UI thread</param>
        /// <returns>the return value of the func function</returns>
        public static T Invoke<T>(this DispatcherObject dispatcherObject, Func<T> func)
        {
            // Both arguments are checked before the Dispatcher is touched, so a null fails here
            // with ArgumentNullException rather than deeper in the call.
            if (dispatcherObject == null)
            {
                throw new ArgumentNullException(nameof(dispatcherObject));
            }
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            // On the owning thread the function runs inline. From any other thread,
            // Dispatcher.Invoke blocks the caller until the function has run there, and its
            // exception reaches the caller.
            if (dispatcherObject.Dispatcher.CheckAccess())
            {
                return func();
            }

            return dispatcherObject.Dispatcher.Invoke(func);
        }
        /// <summary>
        /// Invokes a specified Action synchronously on the Dispatcher thread.
        /// This method should be used when setting properties that are associated
        /// with user interface (UI) elements.
        /// </summary>
        /// <param name="dispatcherObject">
        /// This object.
        /// </param>
        /// <param name="invokeAction">
        /// A delegate that contains a method to be called in the context of this thread's dispatcher.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <c>dispatcherObject</c> or <c>invokeAction</c> is set to null.
        /// </exception>
        public static void Invoke(this DispatcherObject dispatcherObject, Action invokeAction)
        {
            if (dispatcherObject == null)
            {
                throw new ArgumentNullException(nameof(dispatcherObject));
            }
            if (invokeAction == null)
            {
                throw new ArgumentNullException(nameof(invokeAction));
            }

            // Same rule as the Func overload: inline on the owning thread, otherwise a blocking
            // hand-off.
            if (dispatcherObject.Dispatcher.CheckAccess())
            {
                invokeAction();
                return;
            }
            dispatcherObject.Dispatcher.Invoke(invokeAction);
        }
        ///<summary>
        /// Invokes a specified Action asynchronously on the Dispatcher thread using a specified priority.
        /// This method should be used when the operation should occur with a specific priority.
        /// </summary>
        /// <param name="dispatcherObject">
        /// This object.
        /// </param>
        /// <param name="invokeAction">
        /// A specified Action.
        /// </param>
        /// <param name="priority">
        /// Identifies the priority to use when setting the property value
        /// e.g. <c>DispatcherPriority.Background</c>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <c>dispatcherObject</c> or <c>invokeAction</c> is set to null.
        /// </exception>
        public static void BeginInvoke(
            this DispatcherObject dispatcherObject, Action invokeAction, DispatcherPriority priority = DispatcherPriority.Background)
        {
            if (dispatcherObject == null)
            {
                throw new ArgumentNullException(nameof(dispatcherObject));
            }
            if (invokeAction == null)
            {
                throw new ArgumentNullException(nameof(invokeAction));
            }
            // Always queues, even from the UI thread, and returns at once. With the default
            // Background priority the action runs after pending input and rendering, and its
            // exceptions surface on the dispatcher, not here.
            dispatcherObject.Dispatcher.BeginInvoke(priority, invokeAction);
        }
        #endregion 
    }

}
