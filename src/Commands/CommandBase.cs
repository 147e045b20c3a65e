/*
 * Runs a command against a freshly created result object, so Success stays false unless the
 * command body sets it; a ValidationException becomes Success false plus its Errors, while any
 * other exception reaches the caller.
 */
using dormeLio.SAT.Updater.Manual.Commands.Errors;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands
{
    public abstract class CommandBase<TResult>
        where TResult : CommandResult, new()
    {
        public virtual async Task<TResult> ExecuteAsync()
        {
            TResult result = new TResult();

            try
            {
                await ExecuteCoreAsync(result);
            }
            catch (ValidationException ex)
            {
                result.Success = false;
                result.Errors = ex.Errors;
            }

            return result;
        }

        protected abstract Task ExecuteCoreAsync(TResult result);
    }
}
