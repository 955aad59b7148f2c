/*
 * Upload envelope with one launch record, the device header and a body; IExtensibleDataObject lets
 * the serializer keep unknown members on a round trip.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class Data<T> : IExtensibleDataObject
    {
        [DataMember(Name = "launch")]
        public List<Launch> Launches;

        [DataMember(Name = "header")]
        public Header Header;

        [DataMember(Name = "body")]
        public T Body;

        public ExtensionDataObject ExtensionData { get; set; }

        public Data(Launch launch, Header header, T body)
        {
            Launches = new List<Launch>() { launch };
            Header = header;
            Body = body;
        }
    }
}
