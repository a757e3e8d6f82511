/*
 * Writes one message to each enabled local database target by calling its stored procedure with
 * the process id, the message data and source, and the target's type. Queues calls it to drain
 * overflow, and RunProcess gives one to ApiProcess. Each target gets its own connection, and a
 * failure on one target is logged without stopping the rest.
 */
using RestServer.Models.Entities.Server;
using RestServer.Services.Logging;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RestServer.Services.Process
{
    public class DataProcess
    {
        private readonly ConfigModel _config;

        public DataProcess(ConfigModel config)
        {
            _config = config;
        }
    
        public void ProcessData(IXVEVO360DataModel ez360Model)
        {
            //Insert into local database
            Logger.Trace("Trying to insert to db: ");
            // DBOutput and its list must be non-null; a null here throws outside the try block and
            // reaches the caller.
            foreach (var db in _config.Outputs.DBOutput.LocalDBOutputs.Distinct())
            {
                if (db.Enabled.Equals(true))
                {
                    var connectionString = db.ConnectionString;
                    try
                    {
                        using (var sqlConn = new SqlConnection(connectionString))
                        {
                            var sqlComm = new SqlCommand(db.ProcedureName, sqlConn)
                            {
                                CommandType = CommandType.StoredProcedure
                            };

                            // AddWithValue first stores the SqlDbType enum as the value; assigning
                            // .Value replaces it, so each parameter's SQL type is inferred from
                            // the real value (an int ProcessId goes as Int, strings as NVarChar).
                            sqlComm.Parameters.AddWithValue("@CreatedBy", SqlDbType.BigInt).Value = _config.ProcessId;
                            sqlComm.Parameters.AddWithValue("@Data", SqlDbType.VarChar).Value = ez360Model.Data;
                            sqlComm.Parameters.AddWithValue("@Source", SqlDbType.VarChar).Value = ez360Model.Source;
                            sqlComm.Parameters.AddWithValue("@Type", SqlDbType.VarChar).Value = db.Type;

                            // The connection opens only after the parameters are bound; the using
                            // block closes it even if ExecuteNonQuery throws.
                            sqlConn.Open();
                            sqlComm.ExecuteNonQuery();
                            sqlComm.Dispose();
                            Logger.Info("Message have been succesfully inserted into DB");
                            Logger.Trace($"Inserted message to database: {ez360Model.Data}");
                        }
                    }
                    catch (Exception e)
                    {

                        // The failure is only logged; the message is not retried for this target.
                        Logger.Error(e);
                    }
                }
            }
        }
    }
}
