using System.Threading.Tasks;

namespace ThunderboltControlApp.Activation
{
    /// <summary>
    /// Handles one kind of activation; ActivationService asks each handler in turn.
    /// </summary>
    internal abstract class ActivationHandler
    {
        public abstract bool CanHandle(object args);

        public abstract Task HandleAsync(object args);
    }

    /// <summary>
    /// A handler for activation arguments of type T; other arguments are not its own.
    /// </summary>
    internal abstract class ActivationHandler<T> : ActivationHandler
        where T : class
    {
        protected abstract Task HandleInternalAsync(T args);

        public override async Task HandleAsync(object args)
        {
            await HandleInternalAsync(args as T);
        }

        public override bool CanHandle(object args)
        {
            return args is T && CanHandleInternal(args as T);
        }

        protected virtual bool CanHandleInternal(T args)
        {
            return true;
        }
    }
}
