/*
 * One database target: connection string, stored procedure name, and Type, which DataProcess
 * passes as @Type.
 */
using RestServer.Models.Abstraction;

namespace RestServer.Models.Entities.Server
{
    public class LocalDBOutput : OutputsAbstract
    {
        public string Type { get; set; }
        public string ConnectionString { get; set; }
        public string ProcedureName { get; set; }
    }
}
