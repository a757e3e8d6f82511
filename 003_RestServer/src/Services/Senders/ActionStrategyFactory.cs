/*
 * Maps an action name to a new strategy instance through an exact, case-sensitive switch over
 * thirteen names, returning null for anything else, including null or a name in other casing such
 * as "add_check".
 */
using RestServer.Senders.ActionStrategies;

namespace RestServer.Services.Senders
{
    /// <summary>
    /// Gives the strategy for an action name, or null for a name that has none.
    /// </summary>
    public class ActionStrategyFactory : IActionStrategyFactory
    {
        public IActionStrategy GetActionStrategy(string type)
        {
            // Each call builds a fresh strategy, so lookups share no state; names absent here,
            // such as Void_Item, fall to default, and callers must handle the null.
            switch (type)
            {
                case "Add_Check": return new AddCheckStrategy();
                case "Reopen_Check": return new ReopenCheckStrategy();
                case "Add_Item": return new AddItemStrategy();
                case "Apply_Payment": return new ApplyPaymentStrategy();
                case "Change_Due": return new ChangeDueStrategy();
                case "Subtotal": return new SubtotalStrategy();
                case "Close_Check": return new CloseCheckStrategy();
                case "Log_In": return new LogInStrategy();
                case "Log_Out": return new LogOutStrategy();
                case "No_Sale": return new NoSaleStrategy();
                case "Clear_Order": return new ClearOrderStrategy();
                case "Disc_Order": return new DiscOrderStrategy();
                case "Void_Discount": return new VoidDiscountStrategy();
                default: return null;
            }
        }
    }
}
