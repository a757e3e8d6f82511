/*
 * Cloud output settings: the shared output fields plus a list of terminal-to-camera number pairs.
 */
using RestServer.Models.Abstraction;
using System.Collections.Generic;

namespace RestServer.Models.Entities.Server
{
    public class CloudOutput : OutputsAbstract
    {
        public List<CameraAssignment> CamerasAssignments { get; set; }
    }
}
