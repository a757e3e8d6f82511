/*
 * Numbered kinds of output that patterns are checked against.
 */
namespace RestServer.Models.Enums
{
    public enum OutputType
    {
        Database=0,
        SolvoTro=1,
        SerialPort=2,
        Rest=3
    }
}
