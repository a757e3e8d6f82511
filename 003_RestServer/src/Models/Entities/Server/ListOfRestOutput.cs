/*
 * REST output group: the shared output fields plus the list of REST targets.
 */
using RestServer.Models.Abstraction;
using System.Collections.Generic;

namespace RestServer.Models.Entities.Server
{
    public class ListOfRestOutput : OutputsAbstract
    {
        public List<RestOutput> RestOutputs { get; set; }
    }
}
