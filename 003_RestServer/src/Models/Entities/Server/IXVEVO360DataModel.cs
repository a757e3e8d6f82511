/*
 * One queued message: its data and source, an optional port number, and database type, connection
 * string and procedure name fields.
 */
namespace RestServer.Models.Entities.Server
{
    public class IXVEVO360DataModel
    {
        public int? ActualPort { get; set; }
        public string Data { get; set; }
        public string Source { get; set; }
        public string Type { get; set; }
        public string ConnectionString { get; set; }
        public string ProcedureName { get; set; }
    }
}
