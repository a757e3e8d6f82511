/*
 * Actions a transaction can be broken into; values count from zero in declared order, so
 * Refund_Item is 5 and Close_Check is 15.
 */
namespace RestServer.Models.Enums
{
    public enum SOLLETIXActions
    {
        //0) ReopenCheck
        Reopen_Check,

        //1) AddCheck
        Add_Check,

        //2) AddItem
        Add_Item,

        //3) VoidItem
        Void_Item,

        //4) CancelItem
        Cancel_Item,

        Refund_Item,

        Add_Side_Item,

        Remove_Side_Item,

        Disc_Item,

        Disc_Order,

        Apply_Payment,

        Change_Due,

        Subtotal,

        Tax_Total,

        Total,

        Close_Check,
    }
}
