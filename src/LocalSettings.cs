/*
 * A data-contract serializable settings object holding a default COM port name and a path, both
 * set to empty strings by the constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Miviro.SiriusConfig
{
    [DataContract(Namespace = "SIRIUScfg")]
    [Serializable]
    public class LocalSettings
    {
        [DataMember]
        public String DefaultComPort { get; set; }

        [DataMember]
        public String? Path { get; set; }

        public LocalSettings()
        {
            DefaultComPort = String.Empty;
            Path = String.Empty;
        }
    }
}
