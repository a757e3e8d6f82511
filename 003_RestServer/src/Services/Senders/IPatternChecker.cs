/*
 * Contract that decides whether a data model matches the patterns of an output kind, or of one
 * REST output.
 */
using RestServer.Models.Entities.Server;
using RestServer.Models.Enums;

namespace RestServer.Services.Senders
{
    public interface IPatternChecker
    {
        bool CheckPattern(IXVEVO360DataModel ixvevo360Model, OutputType outputType);
        bool CheckRestPattern(IXVEVO360DataModel ixvevo360Model,RestOutput output);
    }
}
