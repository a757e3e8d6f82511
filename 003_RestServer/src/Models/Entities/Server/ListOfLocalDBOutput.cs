/*
 * Database output group: the shared output fields plus the list of local database targets.
 */
using RestServer.Models.Abstraction;
using System.Collections.Generic;

namespace RestServer.Models.Entities.Server
{
    public class ListOfLocalDBOutput : OutputsAbstract
    {
        public List<LocalDBOutput> LocalDBOutputs { get; set; }
    }
}
