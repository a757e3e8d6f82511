/*
 * Contract that returns the action strategy chosen by a type string.
 */
using RestServer.Senders.ActionStrategies;

namespace RestServer.Services.Senders
{
    public interface IActionStrategyFactory
    {

        IActionStrategy GetActionStrategy(string type);

    }
}
