using System;
using CalsaTo.Integrations.Common.ProtobufSerialization.Messages;
using Google.Protobuf;

namespace CalsaTo.Integrations.Common.ProtobufSerialization
{
    /// <summary>
    /// Converts a BIM viewpoint between its JSON form and CapturedView protobuf bytes. Created by
    /// <see cref="IsolatedServicesProvider"/> in its own AppDomain, so the plug-in's Google.Protobuf
    /// stays apart from the host's copy; only strings and bytes cross the boundary.
    /// </summary>
    public class BimViewpointSerializer : MarshalByRefObject
    {
        private static readonly JsonParser Parser = new JsonParser(JsonParser.Settings.Default.WithIgnoreUnknownFields(true));

        public byte[] Serialize(string bimViewpointJson)
        {
            return Parser.Parse<CapturedView>(bimViewpointJson).ToByteArray();
        }

        public string Deserialize(byte[] capturedView)
        {
            return JsonFormatter.Default.Format(CapturedView.Parser.ParseFrom(capturedView));
        }
    }
}
